// Referência web ao serviço ServiceGinfesImplService da prefeitura de Fortaleza (homologação):
// o mesmo contrato da produção, em outro endereço.
using System.Web.Services;

namespace proxyh_fortaleza
{
    [WebServiceBinding(Name = "ServiceGinfesImplServiceSoapBinding", Namespace = "http://producao.issfortaleza.com.br")]
    public partial class ServiceGinfesImplServiceService : proxy_fortaleza.ServiceGinfesImplServiceService
    {
    }
}
