// GINFES v3: resposta da consulta de NFS-e por RPS (servico_consultar_nfse_rps_resposta_v03.xsd).
using System.Xml.Serialization;

namespace consultar_nfse_rps_resposta_v03
{
    [XmlRoot(Namespace = "http://www.ginfes.com.br/servico_consultar_nfse_rps_resposta_v03.xsd", IsNullable = false)]
    public partial class ConsultarNfseRpsResposta
    {
    }
}
