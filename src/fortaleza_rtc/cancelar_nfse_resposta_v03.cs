// GINFES v3: resposta do cancelamento de NFS-e (servico_cancelar_nfse_resposta_v03.xsd).
using System.Xml.Serialization;

namespace cancelar_nfse_resposta_v03
{
    [XmlRoot(Namespace = "http://www.ginfes.com.br/servico_cancelar_nfse_resposta_v03.xsd", IsNullable = false)]
    public partial class CancelarNfseResposta
    {
    }
}
