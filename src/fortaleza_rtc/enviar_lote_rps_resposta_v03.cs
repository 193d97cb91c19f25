// GINFES v3: resposta do envio de lote de RPS (servico_enviar_lote_rps_resposta_v03.xsd).
using System;
using System.Xml.Serialization;

namespace enviar_lote_rps_resposta_v03
{
    [XmlRoot(Namespace = "http://www.ginfes.com.br/servico_enviar_lote_rps_resposta_v03.xsd", IsNullable = false)]
    public partial class EnviarLoteRpsResposta
    {
        public string NumeroLote;
        public DateTime DataRecebimento;
        /// <summary>
        /// Item holds either the Protocolo string or a ListaMensagemRetorno, and ItemElementName
        /// records which element was read. The plug-in checks it to tell a lot that got a protocol
        /// from one that got messages.
        /// </summary>
        [XmlElement("Protocolo", typeof(string))]
        [XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno), Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
        [XmlChoiceIdentifier("ItemElementName")]
        public object Item;
        [XmlIgnore]
        public ItemChoiceType ItemElementName;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/servico_enviar_lote_rps_resposta_v03.xsd", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        Protocolo,
        /// <summary>
        /// ListaMensagemRetorno is in tipos_v03 while the root is in the service namespace. XmlEnum
        /// gives its choice name the namespace-qualified form that the serializer matches on.
        /// </summary>
        [XmlEnum("http://www.ginfes.com.br/tipos_v03.xsd:ListaMensagemRetorno")]
        ListaMensagemRetorno,
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class ListaMensagemRetorno
    {
        /// <summary>
        /// XmlElement on the array writes each entry as a sibling MensagemRetorno, with no wrapper
        /// element.
        /// </summary>
        [XmlElement("MensagemRetorno")]
        public tcMensagemRetorno[] MensagemRetorno;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcMensagemRetorno
    {
        public string Codigo;
        public string Mensagem;
        public string Correcao;
    }
}
