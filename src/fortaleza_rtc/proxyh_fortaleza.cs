// Referência web ao serviço ServiceGinfesImplService da prefeitura de Fortaleza (homologação):
// o mesmo contrato da produção, em outro endereço.
namespace proxyh_fortaleza
{
    public partial class ServiceGinfesImplServiceService : proxy_fortaleza.ServiceGinfesImplServiceService
    {
    }
}
