// GINFES v3: envio do cancelamento de NFS-e (servico_cancelar_nfse_envio_v03.xsd).
using System.Xml.Serialization;

namespace cancelar_nfse_envio_v03
{
    [XmlRoot(Namespace = "http://www.ginfes.com.br/servico_cancelar_nfse_envio_v03.xsd", IsNullable = false)]
    public partial class CancelarNfseEnvio
    {
        /// <summary>
        /// Nested types are in the tipos_v03 namespace, unlike the root. XmlSerializer writes
        /// fields in declaration order, so moving a field changes the element order.
        /// </summary>
        public tcPedidoCancelamento Pedido;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcPedidoCancelamento
    {
        public tcInfPedidoCancelamento InfPedidoCancelamento;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcInfPedidoCancelamento
    {
        public tcIdentificacaoNfse IdentificacaoNfse;
        public string CodigoCancelamento;
        /// <summary>
        /// Id is written as an attribute of InfPedidoCancelamento, not as a child element.
        /// </summary>
        [XmlAttribute]
        public string Id;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcIdentificacaoNfse
    {
        public string Numero;
        public string Cnpj;
        public string InscricaoMunicipal;
        /// <summary>
        /// CodigoMunicipio is an int with no Specified flag, so it is always written, as 0 when
        /// unset.
        /// </summary>
        public int CodigoMunicipio;
    }
}
