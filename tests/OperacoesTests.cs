/*
 * Drives each plug-in operation, through Program.Executa or straight through IPluginSolucao,
 * against a ServidorIss started on a free loopback port. xUnit builds a new instance for every
 * test and calls Dispose after it, so every test starts with an empty server. This is why the
 * query and cancel tests first send enviar.xml, which yields protocol 1 and NFS-e 1 and 2.
 * Responses are checked in the ABRASF namespace, and the lots the server received are checked in
 * the GINFES tipos namespace.
 */
using System;
using System.Net;
using System.Net.Sockets;
using fortaleza_iss;
using integrador;
using nfsecomum;
using nfsetipos;
using Xunit;
using static tests.Xml;

namespace tests
{
    /// <summary>Cada operação do plug-in como o integrador a chama, contra o serviço de Fortaleza (stand-in) recém-iniciado.</summary>
    public class OperacoesTests : IDisposable
    {
        /// <summary>
        /// Recebidos holds the lots the server was sent, in order, and ConversaoDoLote reads them
        /// back to see the converted XML.
        /// </summary>
        private readonly ServidorIss servidor = new ServidorIss();
        private readonly string url;
        /// <summary>
        /// Used directly by tests that change an envelope after loading it, which Program.Executa,
        /// taking only a file path, cannot do.
        /// </summary>
        private readonly IPluginSolucao plugin = new plugins.plugin_fortaleza_rtc();

        public OperacoesTests()
        {
            // Binding to port 0 lets the OS pick a free port; the listener is stopped only to
            // release that port for ServidorIss.
            TcpListener livre = new TcpListener(IPAddress.Loopback, 0);
            livre.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)livre.LocalEndpoint).Port + "/grpfor-iss/ServiceGinfesImplService";
            livre.Stop();
            servidor.Inicia(url + "/");
        }

        /// <summary>
        /// Stopping the server after each test frees its port and drops its state, such as sent
        /// lots and cancelled NFS-e.
        /// </summary>
        public void Dispose()
        {
            servidor.Para();
        }

        private string Executa(string operacao, string envelope)
        {
            // For versao and urls the envelope is null, and concatenation turns it into just
            // "example/".
            return Program.Executa(operacao, "example/" + envelope, url);
        }

        [Fact]
        public void Versao()
        {
            Assert.Equal("1", Executa("versao", null));
        }

        [Fact]
        public void URLs()
        {
            // The production URL comes first and the homologation URL second, on separate lines,
            // following the order of RetornaURLs' parameters.
            Assert.Equal("https://iss.fortaleza.ce.gov.br/grpfor-iss/ServiceGinfesImplService?wsdl" + Environment.NewLine
                + "http://isshomo.sefin.fortaleza.ce.gov.br/grpfor-iss/ServiceGinfesImplService?wsdl", Executa("urls", null));
        }

        [Fact]
        public void EnviarLote()
        {
            string resposta = Executa("enviar", "enviar.xml");

            // On a fresh server the first lot gets protocol 1 and lot number 1.
            Assert.Contains("<Protocolo>1</Protocolo>", resposta);
            Assert.Equal(new[] { "1" }, Valores(resposta, "/a:EnviarLoteRpsResposta/a:NumeroLote"));
            Assert.Single(Valores(resposta, "/a:EnviarLoteRpsResposta/a:DataRecebimento"));
        }

        [Fact]
        public void EnviarLoteSincrono()
        {
            // The synchronous call sends and then polls, so it returns a ConsultarLoteRpsResposta
            // holding both NFS-e from the two RPS in enviar.xml.
            string resposta = Executa("sincrono", "enviar.xml");

            Assert.Equal(new[] { "1", "2" }, Valores(resposta, "/a:ConsultarLoteRpsResposta/a:ListaNfse/a:CompNfse/a:Nfse/a:InfNfse/a:Numero"));
            // Each IdentificacaoRps text joins Numero, Serie and Tipo, so "1A1" is RPS 1, series
            // A, type 1.
            Assert.Equal(new[] { "1A1", "2A1" }, Valores(resposta, "//a:IdentificacaoRps"));
        }

        [Fact]
        public void ConsultarLote()
        {
            Executa("enviar", "enviar.xml");
            string resposta = Executa("consultarlote", "consultar_lote.xml");

            Assert.Equal(new[] { "1", "2" }, Valores(resposta, "/a:ConsultarLoteRpsResposta/a:ListaNfse/a:CompNfse/a:Nfse/a:InfNfse/a:Numero"));
            Assert.Equal(new[] { "1A1", "2A1" }, Valores(resposta, "//a:IdentificacaoRps"));
            // The predicate counts only non-empty codes, so both NFS-e must carry a verification
            // code.
            Assert.Equal(2, Valores(resposta, "//a:InfNfse/a:CodigoVerificacao[string-length() > 0]").Length);
        }

        [Fact]
        public void ConsultarNfsePorRps()
        {
            Executa("enviar", "enviar.xml");
            string resposta = Executa("consultarrps", "consultar_rps.xml");

            Assert.Equal(new[] { "1" }, Valores(resposta, "/a:ConsultarNfseRpsResposta/a:CompNfse/a:Nfse/a:InfNfse/a:Numero"));
            Assert.Equal(new[] { "1A1" }, Valores(resposta, "//a:IdentificacaoRps"));
        }

        [Fact]
        public void ConsultarNfsePorNumero()
        {
            Executa("enviar", "enviar.xml");
            string resposta = Executa("consultarnfse", "consultar_nfse.xml");

            // consultar_nfse.xml asks only for NFS-e 2, and the answer comes in the Faixa response
            // shape.
            Assert.Equal(new[] { "2" }, Valores(resposta, "/a:ConsultarNfseFaixaResposta/a:ListaNfse/a:CompNfse/a:Nfse/a:InfNfse/a:Numero"));
            Assert.Equal(new[] { "2A1" }, Valores(resposta, "//a:IdentificacaoRps"));
        }

        [Fact]
        public void CancelarNfse()
        {
            Executa("enviar", "enviar.xml");
            string resposta = Executa("cancelar", "cancelar.xml");

            string confirmacao = "/a:CancelarNfseResposta/a:RetCancelamento/a:NfseCancelamento/a:Confirmacao";
            Assert.Equal(new[] { "1" }, Valores(resposta, confirmacao + "/a:Pedido/a:InfPedidoCancelamento/a:IdentificacaoNfse/a:Numero"));
            // The confirmation repeats the prestador CNPJ, which is also the CNPJ configured with
            // numeroNotaPrefeitura "s".
            Assert.Equal(new[] { "11222333000181" }, Valores(resposta, "//a:IdentificacaoNfse/a:CpfCnpj/a:Cnpj"));
            Assert.Single(Valores(resposta, confirmacao + "/a:DataHora"));

            // numeroNotaPrefeitura "s": a confirmação traz o número da prefeitura como o ERP o mandou
            BeltaroCancelarNfseEnvio envio = Program.Le<BeltaroCancelarNfseEnvio>("example/cancelar.xml");
            // 202600000000002 is the ABRASF form of NFS-e 2, which is still not cancelled, so this
            // second cancel succeeds.
            envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = "202600000000002";
            // A null certificate is passed because the local server is plain HTTP.
            plugin.BeltaroCancelarNfse(envio, url, null, ref resposta);
            Assert.Equal(new[] { "202600000000002" }, Valores(resposta, confirmacao + "/a:Pedido/a:InfPedidoCancelamento/a:IdentificacaoNfse/a:Numero"));
        }

        [Fact]
        public void LoteRecusadoPeloServico()
        {
            BeltaroEnviarLoteRpsEnvio envio = Program.Le<BeltaroEnviarLoteRpsEnvio>("example/enviar.xml");
            // An empty prestador CNPJ makes the service refuse the lot at sending. The refusal
            // comes back in the same ConsultarLoteRpsResposta shape as a poll result, without any
            // protocol.
            envio.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.Item = "";
            string resposta = "";

            // Three attempts with an interval of 0, so polls follow each other without waiting.
            plugin.BeltaroEnviarLoteRpsSincrono(envio, url, null, 3, 0, ref resposta);

            Assert.Equal(new[] { "E46" }, Valores(resposta, "/a:ConsultarLoteRpsResposta/a:ListaMensagemRetorno/a:MensagemRetorno/a:Codigo"));
            Assert.DoesNotContain("<Protocolo>", resposta);
        }

        [Fact]
        public void LoteProcessadoComErro()
        {
            BeltaroEnviarLoteRpsEnvio envio = Program.Le<BeltaroEnviarLoteRpsEnvio>("example/enviar.xml");
            // A zero service value in the second RPS fails the whole lot: E33 names RPS 2/A/1, and
            // no NFS-e is issued for the first RPS either.
            envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[1].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorServicos = 0;
            string resposta = "";

            plugin.BeltaroEnviarLoteRpsSincrono(envio, url, null, 3, 0, ref resposta);

            Assert.Equal(new[] { "E33" }, Valores(resposta, "/a:ConsultarLoteRpsResposta/a:ListaMensagemRetorno/a:MensagemRetorno/a:Codigo"));
            Assert.Contains("RPS 2/A/1", resposta);
            Assert.Empty(Valores(resposta, "//a:CompNfse"));
        }

        /// <summary>O serviço de Fortaleza que recebe o lote mas responde à consulta de situação só com a lista de mensagens.</summary>
        private class ServidorSemSituacao : ServidorIss
        {
            /// <summary>
            /// Only the situation query is replaced; every other operation still reaches the normal
            /// server.
            /// </summary>
            protected override string Executa(string operacao, string dados)
            {
                return operacao != "ConsultarSituacaoLoteRpsV3" ? base.Executa(operacao, dados)
                    : "<ConsultarSituacaoLoteRpsResposta xmlns=\"http://www.ginfes.com.br/servico_consultar_situacao_lote_rps_resposta_v03.xsd\"><ListaMensagemRetorno xmlns=\"http://www.ginfes.com.br/tipos_v03.xsd\">"
                        + "<MensagemRetorno><Codigo>E86</Codigo><Mensagem>Protocolo não encontrado.</Mensagem><Correcao /></MensagemRetorno></ListaMensagemRetorno></ConsultarSituacaoLoteRpsResposta>";
            }
        }

        [Fact]
        public void SituacaoSoComMensagens()
        {
            ServidorSemSituacao servico = new ServidorSemSituacao();
            // This server listens under a path below the main url, so the plug-in is pointed at
            // url + "Mensagens".
            servico.Inicia(url + "Mensagens/");
            string resposta = "";

            plugin.BeltaroEnviarLoteRpsSincrono(Program.Le<BeltaroEnviarLoteRpsEnvio>("example/enviar.xml"), url + "Mensagens", null, 3, 0, ref resposta);
            servico.Para();

            // E86 from the GINFES situation response reaches the caller as an ABRASF
            // ConsultarLoteRpsResposta error.
            Assert.Equal(new[] { "E86" }, Valores(resposta, "/a:ConsultarLoteRpsResposta/a:ListaMensagemRetorno/a:MensagemRetorno/a:Codigo"));
        }

        [Fact]
        public void LoteSemTentativasNaoProcessado()
        {
            string resposta = "";

            // With zero attempts there is no poll at all, and the result is exactly the fixed
            // not-processed response.
            plugin.BeltaroEnviarLoteRpsSincrono(Program.Le<BeltaroEnviarLoteRpsEnvio>("example/enviar.xml"), url, null, 0, 0, ref resposta);

            Assert.Equal(Rotinas.LoteNaoProcessado(), resposta);
        }

        [Fact]
        public void ConversaoDoLote()
        {
            BeltaroEnviarLoteRpsEnvio envio = Program.Le<BeltaroEnviarLoteRpsEnvio>("example/enviar.xml");
            string resposta = "";
            plugin.BeltaroEnviarLoteRps(envio, url, null, ref resposta);
            // Only the prestador's city and the first RPS's regular-taxation group change, so
            // Recebidos[1] differs from Recebidos[0] in nothing else.
            envio.ComplementoLote.DadosPrestador.Endereco.CodigoMunicipio = 2303709;
            envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.IBSCBS.valores.trib.gIBSCBS.gTribRegular = null;
            plugin.BeltaroEnviarLoteRps(envio, url, null, ref resposta);
            string lote = servidor.Recebidos[0];

            // ExigibilidadeISS 1 no município do prestador, 1 fora dele, 6 (suspensa por decisão judicial)
            Assert.Equal(new[] { "1", "5" }, Valores(lote, "//t:InfRps/t:NaturezaOperacao"));
            // Moving the prestador to another city turns the first RPS, ExigibilidadeISS 1, from
            // nature 1 into 2, while the suspended one stays 5.
            Assert.Equal(new[] { "2", "5" }, Valores(servidor.Recebidos[1], "//t:InfRps/t:NaturezaOperacao"));
            // serviços - deduções - desconto incondicionado; serviços - ISS retido - PIS - COFINS - desconto
            Assert.Equal(new[] { "850.00", "500.00" }, Valores(lote, "//t:Valores/t:BaseCalculo"));
            Assert.Equal(new[] { "913.50", "475.00" }, Valores(lote, "//t:Valores/t:ValorLiquidoNfse"));
            Assert.Equal(new[] { "0.05", "0.05" }, Valores(lote, "//t:Valores/t:Aliquota"));
            // One node for two RPS: ValorIssRetido is left out of the RPS without retained ISS.
            Assert.Equal(new[] { "25.00" }, Valores(lote, "//t:Valores/t:ValorIssRetido"));
            Assert.Equal(new[] { "52998224725" }, Valores(lote, "//t:Tomador/t:IdentificacaoTomador/t:CpfCnpj/t:Cpf"));

            string ibsCbs = "//t:InfRps/t:IbsCbs/";
            // Each IbsCbs path yields one value, so only one of the two RPS carries the IBS/CBS
            // group.
            Assert.Equal(new[] { "1" }, Valores(lote, ibsCbs + "t:IndDest"));
            Assert.Equal(new[] { "44555666000199" }, Valores(lote, ibsCbs + "t:Destinatario/t:CpfCnpj/t:Cnpj"));
            Assert.Equal(new[] { "60165081" }, Valores(lote, ibsCbs + "t:Imovel/t:Endereco/t:Cep"));
            string documentos = ibsCbs + "t:Valores/t:GrupoReeRepRes/t:Documentos/";
            Assert.Equal(new[] { "230440021144477700016100000000000000126120000000007" }, Valores(lote, documentos + "t:DocumentosFiscaisEletronicos/t:ChaveDFe"));
            Assert.Equal(new[] { "123" }, Valores(lote, documentos + "t:DocumentosFiscaisOutro/t:NumeroDocumentoFiscal"));
            Assert.Equal(new[] { "REC-9" }, Valores(lote, documentos + "t:DocumentosOutro/t:NumeroDocumentoOutro"));
            Assert.Equal(new[] { "11444777000161" }, Valores(lote, documentos + "t:Fornecedor/t:CpfCnpj/t:Cnpj"));
            string grupo = ibsCbs + "t:Valores/t:TributosIbsCbs/t:GrupoIbsCbs/";
            Assert.Equal(new[] { "01" }, Valores(lote, grupo + "t:CodigoCreditoPresumido"));
            // The code travels as text, so its leading zeros stay.
            Assert.Equal(new[] { "000" }, Valores(lote, grupo + "t:GrupoInfoTributacaoRegular/t:CodigoSitTribReg"));
            Assert.Equal(new[] { "10.00", "5.00", "2.50" }, Valores(lote, grupo + "t:GrupoDiferimento/*"));
            // o diferimento vai também sem o grupo de tributação regular
            Assert.Empty(Valores(servidor.Recebidos[1], grupo + "t:GrupoInfoTributacaoRegular"));
            Assert.Equal(new[] { "10.00", "5.00", "2.50" }, Valores(servidor.Recebidos[1], grupo + "t:GrupoDiferimento/*"));
        }

        [Fact]
        public void RpsNaoEncontrado()
        {
            // A fresh server has no lots, so asking for RPS 1 without sending first gives E10.
            string resposta = Executa("consultarrps", "consultar_rps.xml");

            Assert.Equal(new[] { "E10" }, Valores(resposta, "/a:ConsultarNfseRpsResposta/a:ListaMensagemRetorno/a:MensagemRetorno/a:Codigo"));
        }

        [Fact]
        public void CancelarDuasVezes()
        {
            Executa("enviar", "enviar.xml");
            Executa("cancelar", "cancelar.xml");
            string resposta = Executa("cancelar", "cancelar.xml");

            // The second cancel of the same NFS-e is refused with E80, and no confirmation block
            // is returned.
            Assert.Equal(new[] { "E80" }, Valores(resposta, "/a:CancelarNfseResposta/a:ListaMensagemRetorno/a:MensagemRetorno/a:Codigo"));
            Assert.Empty(Valores(resposta, "//a:RetCancelamento"));
        }
    }
}
