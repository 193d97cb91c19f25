// Stand-in for the integrator's shared library nfsetipos (the host program's, not this project's):
// the ABRASF 2.0x layout with its IBS/CBS group and the Beltaro envelopes the host reads the ERP's
// requests into, as xsd.exe would write them, with only the members the plug-in uses.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace nfsetipos
{
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public partial class BeltaroEnviarLoteRpsEnvio
    {
        public string Ambiente;
        public EnviarLoteRpsEnvio EnviarLoteRpsEnvio;
        public tcComplementoLote ComplementoLote;
        [XmlElement("ComplementoRps")]
        public tcComplementoRps[] ComplementoRps;
        [XmlElement("ComplementoServicos")]
        public tcComplementoServicos[] ComplementoServicos;
    }

    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public partial class BeltaroConsultarLoteRpsEnvio
    {
        public string Ambiente;
        public ConsultarLoteRpsEnvio ConsultarLoteRpsEnvio;
    }

    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public partial class BeltaroConsultarNfseRpsEnvio
    {
        public string Ambiente;
        public ConsultarNfseRpsEnvio ConsultarNfseRpsEnvio;
    }

    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public partial class BeltaroConsultarNfseFaixaEnvio
    {
        public string Ambiente;
        public ConsultarNfseFaixaEnvio ConsultarNfseFaixaEnvio;
    }

    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public partial class BeltaroCancelarNfseEnvio
    {
        public string Ambiente;
        public CancelarNfseEnvio CancelarNfseEnvio;
    }

    public partial class tcComplemento
    {
        public string Nome;
        public string Valor;
    }

    public partial class tcComplementoLote
    {
        [XmlElement("Complemento")]
        public tcComplemento[] Complemento;
        public tcDadosPrestador DadosPrestador;
    }

    public partial class tcDadosPrestador
    {
        public tcEndereco Endereco;
    }

    public partial class tcComplementoRps
    {
        public tcIdentificacaoRps IdentificacaoRps;
        [XmlElement("Complemento")]
        public tcComplemento[] Complemento;
    }

    public partial class tcComplementoServicos
    {
        public tcIdentificacaoRps IdentificacaoRps;
        public string SeqServico;
        [XmlElement("Complemento")]
        public tcComplemento[] Complemento;
    }

    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public partial class EnviarLoteRpsEnvio
    {
        public tcLoteRps LoteRps;
    }

    public partial class tcLoteRps
    {
        public string NumeroLote;
        public tcCpfCnpj CpfCnpj;
        public string InscricaoMunicipal;
        public int QuantidadeRps;
        [XmlArrayItem("Rps", IsNullable = false)]
        public tcDeclaracaoPrestacaoServico[] ListaRps;
        [XmlAttribute]
        public string Id;
    }

    public partial class tcDeclaracaoPrestacaoServico
    {
        /// <summary>
        /// No Signature member here, so XmlSerializer drops a dsig:Signature element when it reads
        /// a Rps. In the ABRASF layout each Rps can carry one after InfDeclaracaoPrestacaoServico.
        /// </summary>
        public tcInfDeclaracaoPrestacaoServico InfDeclaracaoPrestacaoServico;
    }

    public partial class tcInfDeclaracaoPrestacaoServico
    {
        public tcInfRps Rps;
        [XmlElement(DataType = "date")]
        public DateTime Competencia;
        public tcDadosServico Servico;
        public tcIdentificacaoPrestador Prestador;
        public tcDadosTomador Tomador;
        public tcDadosIntermediario Intermediario;
        /// <summary>
        /// tcDadosConstrucaoCivil has no members in this stub, so CodigoObra and Art in a
        /// ConstrucaoCivil group are lost on read. In the ABRASF layout that group carries both.
        /// </summary>
        public tcDadosConstrucaoCivil ConstrucaoCivil;
        public sbyte RegimeEspecialTributacao;
        [XmlIgnore]
        public bool RegimeEspecialTributacaoSpecified;
        public sbyte OptanteSimplesNacional;
        public sbyte IncentivoFiscal;
        public tcIBSCBS IBSCBS;
    }

    public partial class tcInfRps
    {
        public tcIdentificacaoRps IdentificacaoRps;
        [XmlElement(DataType = "date")]
        public DateTime DataEmissao;
        public sbyte Status;
        public tcIdentificacaoRps RpsSubstituido;
        [XmlAttribute]
        public string Id;
    }

    public partial class tcIdentificacaoRps
    {
        public string Numero;
        public string Serie;
        public sbyte Tipo;
    }

    public partial class tcDadosServico
    {
        public tcValoresDeclaracaoServico Valores;
        public sbyte IssRetido;
        public sbyte ResponsavelRetencao;
        [XmlIgnore]
        public bool ResponsavelRetencaoSpecified;
        public string ItemListaServico;
        public int CodigoCnae;
        [XmlIgnore]
        public bool CodigoCnaeSpecified;
        public string CodigoTributacaoMunicipio;
        public string CodigoNbs;
        public string Discriminacao;
        public int CodigoMunicipio;
        public string CodigoPais;
        public sbyte ExigibilidadeISS;
        public int MunicipioIncidencia;
        [XmlIgnore]
        public bool MunicipioIncidenciaSpecified;
        public string NumeroProcesso;
    }

    public partial class tcValoresDeclaracaoServico
    {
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
        public decimal OutrasRetencoes;
        [XmlIgnore]
        public bool OutrasRetencoesSpecified;
        public decimal ValorIss;
        [XmlIgnore]
        public bool ValorIssSpecified;
        public decimal Aliquota;
        [XmlIgnore]
        public bool AliquotaSpecified;
        public decimal DescontoIncondicionado;
        [XmlIgnore]
        public bool DescontoIncondicionadoSpecified;
        public decimal DescontoCondicionado;
        [XmlIgnore]
        public bool DescontoCondicionadoSpecified;
    }

    public partial class tcIdentificacaoPrestador
    {
        public tcCpfCnpj CpfCnpj;
        public string InscricaoMunicipal;
    }

    public partial class tcCpfCnpj
    {
        [XmlElement("Cnpj", typeof(string))]
        [XmlElement("Cpf", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item;
        [XmlIgnore]
        public ItemChoiceType ItemElementName;
    }

    [XmlType(IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        Cnpj,
        Cpf,
    }

    public partial class tcDadosTomador
    {
        public tcIdentificacaoTomador IdentificacaoTomador;
        public string RazaoSocial;
        public tcEndereco Endereco;
        public tcContato Contato;
    }

    public partial class tcIdentificacaoTomador
    {
        public tcCpfCnpj CpfCnpj;
        public string InscricaoMunicipal;
    }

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
        public string CodigoPais;
        [XmlIgnore]
        public bool CodigoPaisSpecified;
        public string Cep;
    }

    public partial class tcContato
    {
        public string Telefone;
        public string Email;
    }

    public partial class tcDadosIntermediario
    {
        public tcIdentificacaoIntermediario IdentificacaoIntermediario;
        public string RazaoSocial;
    }

    public partial class tcIdentificacaoIntermediario
    {
        public tcCpfCnpj CpfCnpj;
        public string InscricaoMunicipal;
    }

    public partial class tcDadosConstrucaoCivil
    {
    }

    public partial class tcIBSCBS
    {
        public string finNFSe;
        public string indFinal;
        public string cIndOp;
        public string tpOper;
        public tcRefNFSe gRefNFSe;
        public string tpEnteGov;
        public string indDest;
        public tcInfoPessoa dest;
        public tcImovel imovel;
        public tcValoresIBSCBS valores;
    }

    public partial class tcRefNFSe
    {
        [XmlElement("refNFSe")]
        public List<string> refNFSe;
    }

    public partial class tcInfoPessoa
    {
        [XmlElement("Cnpj", typeof(string))]
        [XmlElement("Cpf", typeof(string))]
        [XmlElement("Nif", typeof(string))]
        [XmlElement("CpfCnpjNaoNif", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item;
        [XmlIgnore]
        public tcTipoDocumentoIdentificacao ItemElementName;
        public string xNome;
        public tcEnderecoIBSCBS end;
        public string fone;
        public string email;
    }

    [XmlType(IncludeInSchema = false)]
    public enum tcTipoDocumentoIdentificacao
    {
        Cnpj,
        Cpf,
        Nif,
        CpfCnpjNaoNif,
    }

    public partial class tcEnderecoIBSCBS
    {
        public string CEP;
        public string xLgr;
        public string nro;
        public string xCpl;
        public string xBairro;
    }

    public partial class tcImovel
    {
        public string inscImobFisc;
        public string cCIB;
        public tcEnderecoIBSCBS end;
    }

    public partial class tcValoresIBSCBS
    {
        public tcReeRepRes gReeRepRes;
        public tcTribIBSCBS trib;
    }

    public partial class tcReeRepRes
    {
        [XmlElement("documentos")]
        public tcDocumentos[] documentos;
    }

    public partial class tcDocumentos
    {
        [XmlElement("DFe", typeof(tcDFeNacional))]
        [XmlElement("Doc", typeof(tcDocFiscalOutro))]
        [XmlElement("Outros", typeof(tcDocOutro))]
        [XmlChoiceIdentifier("ItemElementName")]
        public object Item;
        [XmlIgnore]
        public tcDocumentosChoiceType ItemElementName;
        public tcInfoPessoa fornec;
        public string dtEmiDoc;
        public string dtCompDoc;
        public string tpReeRepRes;
        public string xTpReeRepRes;
        public decimal vlrReeRepRes;
    }

    [XmlType(IncludeInSchema = false)]
    public enum tcDocumentosChoiceType
    {
        DFe,
        Doc,
        Outros,
    }

    public partial class tcDFeNacional
    {
        public string tipoChaveDFe;
        public string xTipoChaveDFe;
        public string chaveDFe;
    }

    public partial class tcDocFiscalOutro
    {
        public string cMunDocFiscal;
        public string nDocFiscal;
        public string xDocFiscal;
    }

    public partial class tcDocOutro
    {
        public string nDoc;
        public string xDoc;
    }

    public partial class tcTribIBSCBS
    {
        public tcGIBSCBS gIBSCBS;
    }

    public partial class tcGIBSCBS
    {
        public string CST;
        public string cClassTrib;
        public string cCredPres;
        public tcTribRegular gTribRegular;
        public tcDiferimento gDif;
    }

    public partial class tcTribRegular
    {
        public string CSTReg;
        public string cClassTribReg;
    }

    public partial class tcDiferimento
    {
        public decimal pDifUF;
        public decimal pDifMun;
        public decimal pDifCBS;
    }

    public partial class tcInfNfse
    {
        public string Numero;
        public string CodigoVerificacao;
        public DateTime DataEmissao;
        public string NfseSubstituida;
        public string OutrasInformacoes;
        public tcValoresNfse ValoresNfse;
        public decimal ValorCredito;
        [XmlIgnore]
        public bool ValorCreditoSpecified;
        public tcEndereco EnderecoPrestadorServico;
        public tcIdentificacaoOrgaoGerador OrgaoGerador;
        public tcDeclaracaoPrestacaoServico DeclaracaoPrestacaoServico;
        [XmlAttribute]
        public string Id;
    }

    public partial class tcValoresNfse
    {
        public decimal BaseCalculo;
        [XmlIgnore]
        public bool BaseCalculoSpecified;
        public decimal Aliquota;
        [XmlIgnore]
        public bool AliquotaSpecified;
        public decimal ValorIss;
        [XmlIgnore]
        public bool ValorIssSpecified;
        public decimal ValorLiquidoNfse;
    }

    public partial class tcIdentificacaoOrgaoGerador
    {
        public int CodigoMunicipio;
        public string Uf;
    }

    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public partial class EnviarLoteRpsResposta
    {
        [XmlElement("DataRecebimento", typeof(DateTime))]
        [XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
        [XmlElement("NumeroLote", typeof(string))]
        [XmlElement("Protocolo", typeof(string))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items;
        [XmlIgnore]
        public ItemsChoiceType3[] ItemsElementName;
    }

    [XmlType(IncludeInSchema = false)]
    public enum ItemsChoiceType3
    {
        DataRecebimento,
        ListaMensagemRetorno,
        NumeroLote,
        Protocolo,
    }

    public partial class ListaMensagemRetorno
    {
        [XmlElement("MensagemRetorno")]
        public tcMensagemRetorno[] MensagemRetorno;
    }

    public partial class tcMensagemRetorno
    {
        public string Codigo;
        public string Mensagem;
        public string Correcao;
    }

    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public partial class ConsultarLoteRpsEnvio
    {
        public tcIdentificacaoPrestador Prestador;
        public string Protocolo;
    }

    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public partial class ConsultarLoteRpsResposta
    {
    }

    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public partial class ConsultarNfseRpsEnvio
    {
        public tcIdentificacaoRps IdentificacaoRps;
        public tcIdentificacaoPrestador Prestador;
    }

    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public partial class ConsultarNfseRpsResposta
    {
    }

    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public partial class ConsultarNfseFaixaEnvio
    {
        public tcIdentificacaoPrestador Prestador;
        public tcFaixaNfse Faixa;
    }

    public partial class tcFaixaNfse
    {
        /// <summary>
        /// Only NumeroNfseInicial is kept, so NumeroNfseFinal in the request is dropped on read.
        /// The ABRASF tcFaixaNfse has both, and the ABRASF ConsultarNfseFaixaEnvio also has a
        /// Pagina element that this stub's envelope lacks.
        /// </summary>
        public string NumeroNfseInicial;
    }

    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public partial class ConsultarNfseFaixaResposta
    {
    }

    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public partial class CancelarNfseEnvio
    {
        public tcPedidoCancelamento Pedido;
    }

    public partial class tcPedidoCancelamento
    {
        /// <summary>
        /// No Signature member here, so a dsig:Signature after InfPedidoCancelamento is dropped
        /// when XmlSerializer reads the request. The ABRASF tcPedidoCancelamento carries one.
        /// </summary>
        public tcInfPedidoCancelamento InfPedidoCancelamento;
    }

    public partial class tcInfPedidoCancelamento
    {
        public tcIdentificacaoNfse IdentificacaoNfse;
        public string CodigoCancelamento;
        [XmlAttribute]
        public string Id;
    }

    public partial class tcIdentificacaoNfse
    {
        public string Numero;
        public tcCpfCnpj CpfCnpj;
        public string InscricaoMunicipal;
        public int CodigoMunicipio;
    }

    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public partial class CancelarNfseResposta
    {
    }
}
