// GINFES v3: envio da consulta de NFS-e (servico_consultar_nfse_envio_v03.xsd).
using System.Xml.Serialization;

namespace consultar_nfse_envio_v03
{
    [XmlRoot(Namespace = "http://www.ginfes.com.br/servico_consultar_nfse_envio_v03.xsd", IsNullable = false)]
    public partial class ConsultarNfseEnvio
    {
        /// <summary>
        /// Prestador is written before NumeroNfse because XmlSerializer writes fields in
        /// declaration order.
        /// </summary>
        public tcIdentificacaoPrestador Prestador;
        /// <summary>
        /// NumeroNfse is a string, so it is omitted when null and otherwise written with no numeric
        /// formatting.
        /// </summary>
        public string NumeroNfse;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcIdentificacaoPrestador
    {
        public string Cnpj;
        public string InscricaoMunicipal;
    }
}
