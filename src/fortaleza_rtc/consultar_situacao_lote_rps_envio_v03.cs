// GINFES v3: envio da consulta de situação do lote de RPS (servico_consultar_situacao_lote_rps_envio_v03.xsd).
using System.Xml.Serialization;

namespace consultar_situacao_lote_rps_envio_v03
{
    [XmlRoot(Namespace = "http://www.ginfes.com.br/servico_consultar_situacao_lote_rps_envio_v03.xsd", IsNullable = false)]
    public partial class ConsultarSituacaoLoteRpsEnvio
    {
        public tcIdentificacaoPrestador Prestador;
        /// <summary>
        /// Protocolo is kept as a string, so it goes out exactly as given and is left out when
        /// null. Prestador is written first.
        /// </summary>
        public string Protocolo;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcIdentificacaoPrestador
    {
        public string Cnpj;
        public string InscricaoMunicipal;
    }
}
