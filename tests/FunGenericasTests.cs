/*
 * Checks the FunGenericas helpers, one group per test: lookups in the integrator configuration
 * keyed by CNPJ, shortening of ABRASF NFS-e numbers, a Crip/Descrip round trip, and the rewriting
 * of cancellation and CompNfse XML into the ABRASF form. Of the two CNPJ constants, only CNPJ has
 * the numeroNotaPrefeitura setting "s", so most outcomes depend on which constant is passed. Every
 * XML check reads node texts through Xml.Valores, with a: bound to the ABRASF namespace.
 */
using System;
using Funcoes;
using Xunit;
using static tests.Xml;

namespace tests
{
    public class FunGenericasTests
    {
        /// <summary>
        /// CNPJ gets "s" for numeroNotaPrefeitura and keeps full prefeitura numbers, while
        /// OUTRO_CNPJ has no such tag and gets shortened numbers.
        /// </summary>
        private const string CNPJ = "11222333000181";
        private const string OUTRO_CNPJ = "99999999000199";

        [Fact]
        public void BuscasPorCnpjNoIntegrador()
        {
            Assert.True(FunGenericas.CarregaParamNumeroNotaPrefeitura(CNPJ));
            Assert.False(FunGenericas.CarregaParamNumeroNotaPrefeitura(OUTRO_CNPJ));
            Assert.Equal("s", FunGenericas.CarregaTagIntegrador_nfse(CNPJ, "numeroNotaPrefeitura"));
            Assert.Equal("", FunGenericas.CarregaTagIntegrador_nfse(OUTRO_CNPJ, "numeroNotaPrefeitura"));
            // The tag name matches in either case ("codigomunicipio" and "CodigoMunicipio"), and
            // the key "cnpj_integrador" finds the same value as CNPJ; an unknown tag gives an
            // empty string rather than an exception.
            Assert.Equal("2304400", FunGenericas.BuscaComplementosConfigurador(CNPJ, "codigomunicipio"));
            Assert.Equal("2304400", FunGenericas.BuscaComplementosConfigurador("cnpj_integrador", "CodigoMunicipio"));
            Assert.Equal("", FunGenericas.BuscaComplementosConfigurador(CNPJ, "Inexistente"));
        }

        [Fact]
        public void NumeroDaNfse()
        {
            // An ABRASF number is a four-digit year followed by eleven digits, so 202600000000123
            // keeps only 123. A short numeric value loses its leading zeros (00042 becomes 42),
            // and a non-numeric value such as A1 comes back as it is.
            Assert.Equal("123", FunGenericas.retornaNumeroNfse("202600000000123"));
            Assert.Equal("42", FunGenericas.retornaNumeroNfse("00042"));
            Assert.Equal("A1", FunGenericas.retornaNumeroNfse("A1"));
            // With numeroNotaPrefeitura "s" the full number is kept, and without it the result is
            // the same as retornaNumeroNfse.
            Assert.Equal("202600000000123", FunGenericas.VerificaNumeroNfseParam(CNPJ, "202600000000123"));
            Assert.Equal("123", FunGenericas.VerificaNumeroNfseParam(OUTRO_CNPJ, "202600000000123"));
            // An empty number gives the current year followed by eleven zeros, the ABRASF form
            // with a sequence of 0.
            Assert.Equal(DateTime.Now.Year + "00000000000", FunGenericas.NumeroNotaPadraoAbrasf(""));
        }

        [Fact]
        public void CriptografiaAes()
        {
            // The key is the Base64 of a fresh Guid's 16 bytes, so the round trip cannot depend on
            // any fixed key.
            string chave = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            string texto = "senha do certificado";

            // Crip and Descrip replace texto in place through ref, so the same variable carries
            // the cipher text into Descrip.
            FunGenericas.Crip(chave, ref texto);
            Assert.NotEqual("senha do certificado", texto);
            FunGenericas.Descrip(chave, ref texto);
            Assert.Equal("senha do certificado", texto);
        }

        [Fact]
        public void XmlDeCancelamento()
        {
            // The input error has no namespace and its own code E79. The result sits in the ABRASF
            // namespace, with the code replaced by EZZZCANCEL, the message kept, and the empty
            // Correcao filled with "Verficar erro encontrado!", spelled as the code spells it.
            string erro = FunGenericas.MontaXmlCancelamento("<CancelarNfseResposta><ListaMensagemRetorno><MensagemRetorno><Codigo>E79</Codigo>"
                + "<Mensagem>NFS-e não encontrada</Mensagem><Correcao></Correcao></MensagemRetorno></ListaMensagemRetorno></CancelarNfseResposta>");
            Assert.Equal(new[] { "EZZZCANCEL" }, Valores(erro, "//a:MensagemRetorno/a:Codigo"));
            Assert.Equal(new[] { "NFS-e não encontrada" }, Valores(erro, "//a:MensagemRetorno/a:Mensagem"));
            Assert.Equal(new[] { "Verficar erro encontrado!" }, Valores(erro, "//a:MensagemRetorno/a:Correcao"));

            // A bare Cancelamento element becomes a RetCancelamento confirmation, with Numero 7
            // placed under IdentificacaoNfse and DataHora copied unchanged.
            string confirmado = FunGenericas.MontaXmlCancelamento("<Cancelamento><Numero>7</Numero><Cnpj>" + CNPJ + "</Cnpj><InscricaoMunicipal>123456</InscricaoMunicipal>"
                + "<CodigoMunicipio>2304400</CodigoMunicipio><CodigoCancelamento>1</CodigoCancelamento><DataHora>2026-12-10T10:00:00</DataHora></Cancelamento>");
            Assert.Equal(new[] { "7" }, Valores(confirmado, "//a:RetCancelamento//a:IdentificacaoNfse/a:Numero"));
            Assert.Equal(new[] { "2026-12-10T10:00:00" }, Valores(confirmado, "//a:Confirmacao/a:DataHora"));
        }

        [Fact]
        public void CompNfseDaResposta()
        {
            string nfse = "<CompNfse><Nfse><InfNfse><Numero>202600000000005</Numero><CodigoVerificacao>ABC</CodigoVerificacao><DataEmissao>2026-12-10T10:00</DataEmissao>"
                + "<IdentificacaoRps><Numero>9</Numero><Serie>A</Serie><Tipo>1</Tipo></IdentificacaoRps><DataEmissaoRps>2026-12-09</DataEmissaoRps><Competencia>2026-12-01</Competencia>"
                + "<Servico><Valores><ValorServicos>100.00</ValorServicos><ValorLiquidoNfse>95.00</ValorLiquidoNfse></Valores><ItemListaServico>01.07</ItemListaServico>"
                + "<Discriminacao>Suporte &amp; manutenção &lt;24h&gt;</Discriminacao><CodigoMunicipio>2304400</CodigoMunicipio></Servico><OrgaoGerador><CodigoMunicipio>2304400</CodigoMunicipio><Uf>CE</Uf></OrgaoGerador>"
                + "</InfNfse></Nfse></CompNfse>";
            // MontaCompNfse fills this through ref with the full number 202600000000005, while
            // InfNfse/Numero gets the short form 5 because OUTRO_CNPJ lacks numeroNotaPrefeitura.
            string numeroPrefeitura = "";

            // The wrapper gives the returned fragment one root, and gives any element left without
            // a namespace the ABRASF default that the a: paths query.
            string comp = "<r xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" + FunGenericas.MontaCompNfse(nfse, OUTRO_CNPJ, ref numeroPrefeitura) + "</r>";

            Assert.Equal("202600000000005", numeroPrefeitura);
            Assert.Equal(new[] { "5" }, Valores(comp, "//a:InfNfse/a:Numero"));
            // A time without seconds gains ":00", and the date-only DataEmissaoRps and Competencia
            // gain "T00:00:00".
            Assert.Equal(new[] { "2026-12-10T10:00:00" }, Valores(comp, "//a:InfNfse/a:DataEmissao"));
            // InnerText joins the children of IdentificacaoRps, so "9A1" is Numero 9, Serie A and
            // Tipo 1 placed under Rps.
            Assert.Equal(new[] { "9A1" }, Valores(comp, "//a:Rps/a:IdentificacaoRps"));
            Assert.Equal(new[] { "2026-12-09T00:00:00" }, Valores(comp, "//a:Rps/a:DataEmissao"));
            Assert.Equal(new[] { "2026-12-01T00:00:00" }, Valores(comp, "//a:Competencia"));
            // ValorLiquidoNfse moves from Servico/Valores to its own ValoresNfse group.
            Assert.Equal(new[] { "95.00" }, Valores(comp, "//a:ValoresNfse/a:ValorLiquidoNfse"));
            // InnerText decodes the entities, so matching the plain text shows the output escapes
            // "&" and "<" once, not twice.
            Assert.Equal(new[] { "Suporte & manutenção <24h>" }, Valores(comp, "//a:Servico/a:Discriminacao"));
            Assert.Equal(new[] { "CE" }, Valores(comp, "//a:OrgaoGerador/a:Uf"));
        }
    }
}
