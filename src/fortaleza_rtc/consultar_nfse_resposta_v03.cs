// GINFES v3: resposta da consulta de NFS-e (servico_consultar_nfse_resposta_v03.xsd).
using System.Xml.Serialization;

namespace consultar_nfse_resposta_v03
{
    [XmlRoot(Namespace = "http://www.ginfes.com.br/servico_consultar_nfse_resposta_v03.xsd", IsNullable = false)]
    public partial class ConsultarNfseResposta
    {
    }
}
