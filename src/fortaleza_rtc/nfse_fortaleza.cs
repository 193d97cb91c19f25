// Layout RTC (com o grupo IBS/CBS) do envio de lote de RPS da prefeitura de Fortaleza, no padrão GINFES v3.
using System;
using System.Xml.Serialization;

namespace nfse_fortaleza
{
    [XmlRoot(Namespace = "http://www.ginfes.com.br/servico_enviar_lote_rps_envio_v03.xsd", IsNullable = false)]
    public partial class EnviarLoteRpsEnvio
    {
        /// <summary>
        /// The root is in the service namespace and every nested type is in tipos_v03.
        /// XmlSerializer writes fields in declaration order, so reordering any field here changes
        /// the element order the prefeitura receives.
        /// </summary>
        public tcLoteRps LoteRps;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcLoteRps
    {
        public string NumeroLote;
        public string Cnpj;
        public string InscricaoMunicipal;
        /// <summary>
        /// QuantidadeRps is an int that is set on its own and always written. Nothing in these
        /// classes ties it to the length of ListaRps.
        /// </summary>
        public int QuantidadeRps;
        /// <summary>
        /// ListaRps is written as a ListaRps element holding one Rps element per array entry.
        /// </summary>
        [XmlArrayItem("Rps", IsNullable = false)]
        public tcRps[] ListaRps;
        /// <summary>
        /// Id goes out as an attribute of LoteRps rather than as a child element.
        /// </summary>
        [XmlAttribute]
        public string Id;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcRps
    {
        public tcInfRps InfRps;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcInfRps
    {
        /// <summary>
        /// A value-typed field with no Specified flag, such as DataEmissao, NaturezaOperacao or
        /// Status, is always written. A null reference such as RpsSubstituido or
        /// IntermediarioServico is left out.
        /// </summary>
        public tcIdentificacaoRps IdentificacaoRps;
        public DateTime DataEmissao;
        public sbyte NaturezaOperacao;
        public sbyte RegimeEspecialTributacao;
        /// <summary>
        /// RegimeEspecialTributacao is written only while this flag is true, and the flag is set to
        /// true when the element is read. XmlIgnore keeps the flag out of the XML.
        /// </summary>
        [XmlIgnore]
        public bool RegimeEspecialTributacaoSpecified;
        public sbyte OptanteSimplesNacional;
        public sbyte IncentivadorCultural;
        public sbyte Status;
        public tcIdentificacaoRps RpsSubstituido;
        public tcDadosServico Servico;
        public tcIdentificacaoPrestador Prestador;
        public tcDadosTomador Tomador;
        public tcIdentificacaoIntermediarioServico IntermediarioServico;
        /// <summary>
        /// IbsCbs is the last child of InfRps and is left out when null.
        /// </summary>
        public tcDadosIbsCbs IbsCbs;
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
        /// CodigoCnae is written only while this flag is true, whereas CodigoMunicipio always goes
        /// out, as 0 when unset.
        /// </summary>
        [XmlIgnore]
        public bool CodigoCnaeSpecified;
        public string CodigoTributacaoMunicipio;
        public string Discriminacao;
        public int CodigoMunicipio;
        /// <summary>
        /// CodigoNbs follows CodigoMunicipio and is omitted when null.
        /// </summary>
        public string CodigoNbs;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcValores
    {
        /// <summary>
        /// Only ValorServicos and IssRetido are always written in this group. Every other value
        /// needs its Specified flag set, so a computed ValorIss of 12.50 with ValorIssSpecified
        /// left false never reaches the XML.
        /// </summary>
        public decimal ValorServicos;
        public decimal ValorDeducoes;
        [XmlIgnore]
        public bool ValorDeducoesSpecified;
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
        /// <summary>
        /// IssRetido is an sbyte code with no Specified flag, written as 0 when not set.
        /// </summary>
        public sbyte IssRetido;
        public decimal ValorIss;
        [XmlIgnore]
        public bool ValorIssSpecified;
        public decimal ValorIssRetido;
        [XmlIgnore]
        public bool ValorIssRetidoSpecified;
        public decimal OutrasRetencoes;
        [XmlIgnore]
        public bool OutrasRetencoesSpecified;
        public decimal BaseCalculo;
        [XmlIgnore]
        public bool BaseCalculoSpecified;
        public decimal Aliquota;
        [XmlIgnore]
        public bool AliquotaSpecified;
        public decimal ValorLiquidoNfse;
        [XmlIgnore]
        public bool ValorLiquidoNfseSpecified;
        public decimal DescontoIncondicionado;
        [XmlIgnore]
        public bool DescontoIncondicionadoSpecified;
        public decimal DescontoCondicionado;
        [XmlIgnore]
        public bool DescontoCondicionadoSpecified;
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
        /// ItemElementName chooses whether Item is written as Cnpj or Cpf. Left unset it is Cnpj,
        /// the enum's first value, and reading a Cpf element sets it to Cpf.
        /// </summary>
        [XmlElement("Cnpj", typeof(string))]
        [XmlElement("Cpf", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item;
        [XmlIgnore]
        public ItemChoiceType ItemElementName;
    }

    /// <summary>
    /// IncludeInSchema false keeps this helper enum out of generated schemas. Its member names must
    /// match the element names declared on Item.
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
        public int Cep;
        /// <summary>
        /// Cep, like CodigoMunicipio, is written only while its flag is true.
        /// </summary>
        [XmlIgnore]
        public bool CepSpecified;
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
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcDadosIbsCbs
    {
        /// <summary>
        /// Most codes in this group are optional sbytes paired with Specified flags.
        /// CodigoIndicadorOperacao is a string and is written whenever it is not null.
        /// </summary>
        public sbyte CodigoIndicadorFinalidadeNFSe;
        [XmlIgnore]
        public bool CodigoIndicadorFinalidadeNFSeSpecified;
        public sbyte CodigoIndicadorOperacaoUsoConsumoPessoal;
        [XmlIgnore]
        public bool CodigoIndicadorOperacaoUsoConsumoPessoalSpecified;
        public string CodigoIndicadorOperacao;
        public sbyte TipoOp;
        [XmlIgnore]
        public bool TipoOpSpecified;
        /// <summary>
        /// GrupoNFSeReferenciada goes out as one wrapper holding a ChaveNFSe element per string,
        /// and a null array omits the wrapper.
        /// </summary>
        [XmlArrayItem("ChaveNFSe", IsNullable = false)]
        public string[] GrupoNFSeReferenciada;
        public sbyte TipoEnteGovernamental;
        [XmlIgnore]
        public bool TipoEnteGovernamentalSpecified;
        public sbyte IndDest;
        [XmlIgnore]
        public bool IndDestSpecified;
        /// <summary>
        /// Destinatario, Imovel and Valores close the group in this order, and each is omitted when
        /// null.
        /// </summary>
        public tcDestinatario Destinatario;
        public tcImovel Imovel;
        public tcValoresIbsCbs Valores;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcDestinatario
    {
        public tcCpfCnpj CpfCnpj;
        public string Nif;
        /// <summary>
        /// NaoNif has no Specified flag, so it is always written, as 0 when unset, alongside any
        /// Nif value.
        /// </summary>
        public sbyte NaoNif;
        public string Nome;
        public tcEndereco Endereco;
        public tcContato Contato;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcImovel
    {
        /// <summary>
        /// Imovel reuses tcEndereco, so its address follows the same CodigoMunicipio and Cep flag
        /// rules.
        /// </summary>
        public string InscImobFisc;
        public string CodigoCIB;
        public tcEndereco Endereco;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcValoresIbsCbs
    {
        /// <summary>
        /// GrupoReeRepRes is written as a wrapper with one Documentos element per entry.
        /// </summary>
        [XmlArrayItem("Documentos", IsNullable = false)]
        public tcDocumentos[] GrupoReeRepRes;
        public tcTributosIbsCbs TributosIbsCbs;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcDocumentos
    {
        public tcDocumentosFiscaisEletronicos DocumentosFiscaisEletronicos;
        public tcDocumentosFiscaisOutro DocumentosFiscaisOutro;
        public tcDocumentosOutro DocumentosOutro;
        public tcFornecedor Fornecedor;
        /// <summary>
        /// Both document dates use DataType date, so only the date part is written, and only while
        /// the matching Specified flag is true.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime DataEmissaoDocumento;
        [XmlIgnore]
        public bool DataEmissaoDocumentoSpecified;
        [XmlElement(DataType = "date")]
        public DateTime DataCompetenciaDocumento;
        [XmlIgnore]
        public bool DataCompetenciaDocumentoSpecified;
        public string TipoReeRepRes;
        public string DescTipoReeRepRes;
        /// <summary>
        /// ValorReeRepRes has no Specified flag and is always written, as 0 when unset.
        /// </summary>
        public decimal ValorReeRepRes;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcDocumentosFiscaisEletronicos
    {
        /// <summary>
        /// TipoChaveDFe is an sbyte code that is always written.
        /// </summary>
        public sbyte TipoChaveDFe;
        public string DescTipoChaveDFe;
        public string ChaveDFe;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcDocumentosFiscaisOutro
    {
        /// <summary>
        /// CodigoMunicipioDocFiscal is a string here, unlike the int municipality codes elsewhere,
        /// so leading zeros are kept as given.
        /// </summary>
        public string CodigoMunicipioDocFiscal;
        public string NumeroDocumentoFiscal;
        public string DescTipoChaveDFe;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcDocumentosOutro
    {
        public string NumeroDocumentoOutro;
        public string DescDocumentoOutro;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcFornecedor
    {
        public tcCpfCnpj CpfCnpj;
        public string Nif;
        /// <summary>
        /// As in tcDestinatario, NaoNif here is always written.
        /// </summary>
        public sbyte NaoNif;
        public string Nome;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcTributosIbsCbs
    {
        public tcGrupoIbsCbs GrupoIbsCbs;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcGrupoIbsCbs
    {
        /// <summary>
        /// Each code in this group is a string, written as given and left out when null.
        /// </summary>
        public string CST;
        public string CodigoClassTrib;
        public string CodigoCreditoPresumido;
        public tcGrupoInfoTributacaoRegular GrupoInfoTributacaoRegular;
        public tcGrupoDiferimento GrupoDiferimento;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcGrupoInfoTributacaoRegular
    {
        public string CodigoSitTribReg;
        public string CodigoClassTribReg;
    }

    [XmlType(Namespace = "http://www.ginfes.com.br/tipos_v03.xsd")]
    public partial class tcGrupoDiferimento
    {
        /// <summary>
        /// Each deferral percentage is written only while its flag is true, so a percentage of 0
        /// can still be sent by setting the flag.
        /// </summary>
        public decimal PercentualDiferimentoIbsUf;
        [XmlIgnore]
        public bool PercentualDiferimentoIbsUfSpecified;
        public decimal PercentualDiferimentoIbsMun;
        [XmlIgnore]
        public bool PercentualDiferimentoIbsMunSpecified;
        public decimal PercentualDiferimentoCbs;
        [XmlIgnore]
        public bool PercentualDiferimentoCbsSpecified;
    }
}
