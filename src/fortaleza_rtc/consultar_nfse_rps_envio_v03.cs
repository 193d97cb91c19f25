// GINFES v3: envio da consulta de NFS-e por RPS (servico_consultar_nfse_rps_envio_v03.xsd).
using System.Xml.Serialization;

namespace consultar_nfse_rps_envio_v03
{
    [XmlRoot(Namespace = "http://www.ginfes.com.br/servico_consultar_nfse_rps_envio_v03.xsd", IsNullable = false)]
    public partial class ConsultarNfseRpsEnvio
    {
        /// <summary>
        /// IdentificacaoRps is written before Prestador, following declaration order, and either
        /// one is left out when null.
        /// </summary>
        public tcIdentificacaoRps IdentificacaoRps;
        public tcIdentificacaoPrestador Prestador;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcIdentificacaoRps
    {
        public string Numero;
        public string Serie;
        /// <summary>
        /// Tipo is an sbyte with no Specified flag, so it is always written, as 0 when unset.
        /// </summary>
        public sbyte Tipo;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcIdentificacaoPrestador
    {
        public string Cnpj;
        public string InscricaoMunicipal;
    }
}
