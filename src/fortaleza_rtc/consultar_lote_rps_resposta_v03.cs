// GINFES v3: resposta da consulta de lote de RPS (servico_consultar_lote_rps_resposta_v03.xsd).
using System;
using System.Xml.Serialization;

namespace consultar_lote_rps_resposta_v03
{
    [XmlRoot(Namespace = "http://www.ginfes.com.br/servico_consultar_lote_rps_resposta_v03.xsd", IsNullable = false)]
    public partial class ConsultarLoteRpsResposta
    {
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcInfNfse
    {
        /// <summary>
        /// Fields are read and written in declaration order, so their order here must follow the
        /// schema's sequence.
        /// </summary>
        public string Numero;
        public string CodigoVerificacao;
        public DateTime DataEmissao;
        public tcIdentificacaoRps IdentificacaoRps;
        /// <summary>
        /// DataType date maps this DateTime to an xs:date, so only the date part is written and the
        /// time of day is dropped.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime DataEmissaoRps;
        /// <summary>
        /// These sbyte codes have no Specified flag and are always written, as 0 when not set. They
        /// hold only values from -128 to 127.
        /// </summary>
        public sbyte NaturezaOperacao;
        public sbyte OptanteSimplesNacional;
        public sbyte IncentivadorCultural;
        public DateTime Competencia;
        public tcDadosServico Servico;
        public tcDadosPrestador PrestadorServico;
        public tcDadosTomador TomadorServico;
        /// <summary>
        /// Reference-typed members such as these are left out of the XML when null.
        /// </summary>
        public tcIdentificacaoIntermediarioServico IntermediarioServico;
        public tcIdentificacaoOrgaoGerador OrgaoGerador;
        [XmlAttribute]
        public string Id;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcIdentificacaoRps
    {
        public string Numero;
        public string Serie;
        public sbyte Tipo;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcDadosServico
    {
        public tcValores Valores;
        public string ItemListaServico;
        public int CodigoCnae;
        /// <summary>
        /// When a bool named after a member plus Specified exists, XmlSerializer writes that member
        /// only while the flag is true, and it sets the flag to true when the element is read.
        /// XmlIgnore keeps the flag itself out of the XML.
        /// </summary>
        [XmlIgnore]
        public bool CodigoCnaeSpecified;
        public string CodigoTributacaoMunicipio;
        public string Discriminacao;
        public int CodigoMunicipio;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcValores
    {
        /// <summary>
        /// ValorServicos and IssRetido have no Specified flag and are always written. Each other
        /// value is written only when its flag is set.
        /// </summary>
        public decimal ValorServicos;
        public decimal ValorPis;
        [XmlIgnore]
        public bool ValorPisSpecified;
        public decimal ValorCofins;
        [XmlIgnore]
        public bool ValorCofinsSpecified;
        public decimal ValorInss;
        [XmlIgnore]
        public bool ValorInssSpecified;
        public decimal ValorIr;
        [XmlIgnore]
        public bool ValorIrSpecified;
        public decimal ValorCsll;
        [XmlIgnore]
        public bool ValorCsllSpecified;
        public sbyte IssRetido;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcDadosPrestador
    {
        public tcIdentificacaoPrestador IdentificacaoPrestador;
        public tcEndereco Endereco;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcIdentificacaoPrestador
    {
        public string Cnpj;
        public string InscricaoMunicipal;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcDadosTomador
    {
        public tcIdentificacaoTomador IdentificacaoTomador;
        public string RazaoSocial;
        public tcEndereco Endereco;
        public tcContato Contato;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcIdentificacaoTomador
    {
        public tcCpfCnpj CpfCnpj;
        public string InscricaoMunicipal;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcCpfCnpj
    {
        /// <summary>
        /// XmlChoiceIdentifier makes ItemElementName pick the element name for Item. With Item set
        /// to a digit string and ItemElementName set to Cpf, the output is a Cpf element holding
        /// those digits. Reading sets ItemElementName from the element found.
        /// </summary>
        [XmlElement("Cnpj", typeof(string))]
        [XmlElement("Cpf", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item;
        /// <summary>
        /// Left unset, ItemElementName is Cnpj, the enum's first value, so a Cpf value must set it
        /// explicitly.
        /// </summary>
        [XmlIgnore]
        public ItemChoiceType ItemElementName;
    }

    /// <summary>
    /// IncludeInSchema false keeps this helper enum out of any generated schema. Its member names
    /// must match the element names listed on Item.
    /// </summary>
    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        Cnpj,
        Cpf,
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcEndereco
    {
        public string Endereco;
        public string Numero;
        public string Complemento;
        public string Bairro;
        public int CodigoMunicipio;
        [XmlIgnore]
        public bool CodigoMunicipioSpecified;
        public string Uf;
        /// <summary>
        /// Cep has no Specified flag here and is always written, as 0 when unset.
        /// </summary>
        public int Cep;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcContato
    {
        public string Telefone;
        public string Email;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcIdentificacaoIntermediarioServico
    {
        public string RazaoSocial;
        public tcCpfCnpj CpfCnpj;
        public string InscricaoMunicipal;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcIdentificacaoOrgaoGerador
    {
        public int CodigoMunicipio;
        public string Uf;
    }
}
