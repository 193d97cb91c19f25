/*
 * Converts the program's common NFS-e request and response types into the municipal web service's
 * v3 schema types and back, talks to that service through two generated proxies, and builds some
 * reply XML by hand with string concatenation. Sending a lot synchronously follows one path:
 * BeltaroEnviarLoteRps posts the lot, the Protocolo value is cut out of the reply text, the lot
 * status is polled through ConsultarSituacaoLoteRps, and BeltaroConsultarLoteRps fetches the final
 * result. Whether NFS-e numbers pass through unchanged or go through retornaNumeroNfse depends on
 * the numeroNotaPrefeitura setting that CarregaParamNumeroNotaPrefeitura reads from
 * integrador_nfse.xml for each CNPJ. MontaRetCancelamento and MontaCompNfse both write the raw
 * note number into the instance field gsNumeroNota.
 */
using System;
using System.IO;
using System.Threading;
using System.Web;
using System.Data;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Schema;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using Funcoes;
using nfsecomum;
using nfsetipos;

namespace plugins
{
    public partial class plugin_fortaleza_rtc: IPluginSolucao
    {

        /// <summary>
        /// Versao returns this value, and VersaoFormatada prefixes it with "v", so the two always
        /// report the same version.
        /// </summary>
        private const string VERSAONOVA = "1";
        private String gsXmlPrefeitura = "";

        private const string NAMESPACE = "http://www.ginfes.com.br/";

        /// <summary>
        /// Holds the raw note number, before any normalization, from the most recent
        /// MontaRetCancelamento or MontaCompNfse call on this instance.
        /// </summary>
        private string gsNumeroNota = "";
 
        /// <summary>
        /// Both the production and homologation proxies receive this header XML as the first
        /// argument of ConsultarSituacaoLoteRpsV3.
        /// </summary>
        private const string CABECALHO = "<ns2:cabecalho versao=\"3\" xmlns:ns2=\"http://www.ginfes.com.br/cabecalho_v03.xsd\"><versaoDados>3</versaoDados></ns2:cabecalho>";

        public void Versao(ref string versao)
        {
            // Only writes the caller's ref argument. Nothing is read and no state changes.
            versao = VERSAONOVA;
        }

        public static string VersaoFormatada()
        {
            // Uses the last write time of the executing assembly file as the stamp. An example
            // result is "v1 " followed by the day/month/year and 24-hour time. Each logged entry
            // point prints this, so every log section shows which binary produced it.
            var dataCompilacao = File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location);
            return string.Format("v{0} {1}", VERSAONOVA, dataCompilacao.ToString("dd/MM/yyyy HH:mm:ss"));
        }

		public void RetornaURLs(ref string producao, ref string homologacao)
        {
            // Production is https and homologation is plain http. ConsultarSituacaoLoteRps
            // attaches the client certificate only when the URL starts with "https", so the
            // homologation address is called without it.
            producao = "https://iss.fortaleza.ce.gov.br/grpfor-iss/ServiceGinfesImplService?wsdl";
			homologacao = "http://isshomo.sefin.fortaleza.ce.gov.br/grpfor-iss/ServiceGinfesImplService?wsdl";
		}

        private static bool ValidaCertificado(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
            System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // The signature matches .NET's RemoteCertificateValidationCallback. It logs the
            // certificate subject and accepts only when SslPolicyErrors is None, so a name
            // mismatch, a chain error or a missing certificate rejects the connection.
            Log.WriteLine("Validando certificado: " + certificate.GetName());
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }
/*--------------------------------------Inicio RPS---------------------------------------------------*/		
		public void BeltaroEnviarLoteRpsSincrono(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, int tentativas, int intervalo, ref string resposta)
		{
            // Turns the asynchronous send-then-query protocol into one blocking call. When the
            // method returns, resposta holds a failure reply, a not-processed reply, or the result
            // of the final lot query.
            Log.WriteLine("plugin_fortaleza_rtc BeltaroEnviarLoteRpsSincrono " + VersaoFormatada());

			// BeltaroEnviarLoteRps fills resposta. Everything below scans that string as plain
			// text and does not parse it as XML.
			BeltaroEnviarLoteRps(envio, url, certificado, ref resposta);
			
			// When the reply has no Protocolo element, it is returned at once with every
			// occurrence of the send-response root name replaced by the consult-response name. For
			// example, "<EnviarLoteRpsResposta>" becomes "<ConsultarLoteRpsResposta>", so callers
			// always get the consult shape.
			if(!resposta.Contains("<Protocolo>"))
			{
				resposta = resposta.Replace("EnviarLoteRpsResposta", "ConsultarLoteRpsResposta");
				return;
			}
			
			// 11 is the length of "<Protocolo>", so ii lands on the first character of the value.
			// For example, "<Protocolo>987</Protocolo>" yields "987". Only the first occurrence in
			// the reply is used.
			int ii = resposta.IndexOf("<Protocolo>") + 11;
			int jj = resposta.IndexOf("</Protocolo>");
			string protocolo = resposta.Substring(ii, jj - ii);
			
			// Builds the consult request from the original lot: provider CPF/CNPJ value and
			// element name, municipal registration, and the extracted protocol. Ambiente is copied
			// so the polling and the final query both choose the same proxy branch.
			BeltaroConsultarLoteRpsEnvio envioLote = new BeltaroConsultarLoteRpsEnvio();
			envioLote.Ambiente = envio.Ambiente;
			envioLote.ConsultarLoteRpsEnvio = new ConsultarLoteRpsEnvio();
			envioLote.ConsultarLoteRpsEnvio.Prestador = new tcIdentificacaoPrestador();
			envioLote.ConsultarLoteRpsEnvio.Prestador.CpfCnpj = new tcCpfCnpj();
            envioLote.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item = envio.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.Item;
			envioLote.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.ItemElementName = envio.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.ItemElementName;
			envioLote.ConsultarLoteRpsEnvio.Prestador.InscricaoMunicipal = envio.EnviarLoteRpsEnvio.LoteRps.InscricaoMunicipal;
			envioLote.ConsultarLoteRpsEnvio.Protocolo = protocolo;
			
			// Starts at "1" so that when tentativas is zero or negative, the loop never runs and
			// the check after it reports the lot as not processed.
			string situacao = "1";
			
			// Each attempt queries the status once. A reply without Situacao ends the method, "3"
			// or "4" stops polling, and any other value waits intervalo seconds. With tentativas 3
			// and intervalo 5 there are at most three queries and 15 s of sleep, because the sleep
			// also follows the last attempt.
			for(int i = 0; i < tentativas; i++)
			{
				resposta = ConsultarSituacaoLoteRps(envioLote, url, certificado);
				
				if(!resposta.Contains("<Situacao>"))
				{
					// MontaResposta receives the raw status reply and the provider's CPF/CNPJ
					// value. Its result becomes the method's answer.
					resposta = MontaResposta("ConsultarLoteRpsResposta", "ListaNfse", resposta, envioLote.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item);
					return;
				}
				
				// 10 is the length of "<Situacao>". The value is extracted the same way as the
				// protocol, from the first occurrence.
				ii = resposta.IndexOf("<Situacao>") + 10;
				jj = resposta.IndexOf("</Situacao>");
				situacao = resposta.Substring(ii, jj - ii);

				Log.WriteLine("Situacao: " + situacao);
				
				if(situacao.Equals("3") || situacao.Equals("4"))
				{
				
					break;
				}
				
				Thread.Sleep(intervalo * 1000);
			}
			
			// After the loop, "1" or "2" (including the unpolled default) yields
			// Rotinas.LoteNaoProcessado. Any other value goes on to the full lot query, whether it
			// ended the loop ("3", "4") or was still present when the attempts ran out.
			if(situacao.Equals("1") || situacao.Equals("2"))
			{
				resposta = Rotinas.LoteNaoProcessado();
				return;
			}
			
			// The final lot query reuses the same request, URL and certificate, and writes its
			// answer into resposta.
			BeltaroConsultarLoteRps(envioLote, url, certificado, ref resposta);
		}


        /// <summary>
        /// Maps the common consult request onto the v03 status-query schema, serializes it to an
        /// XML string, sends it through the proxy chosen by Ambiente, and returns the service's
        /// reply string unchanged. Both the request and the reply are logged.
        /// </summary>
        private string ConsultarSituacaoLoteRps(BeltaroConsultarLoteRpsEnvio envio, string url, X509Certificate2 certificado)
        {
           
            consultar_situacao_lote_rps_envio_v03.ConsultarSituacaoLoteRpsEnvio envioLoteServ = new consultar_situacao_lote_rps_envio_v03.ConsultarSituacaoLoteRpsEnvio();
            envioLoteServ.Prestador = new consultar_situacao_lote_rps_envio_v03.tcIdentificacaoPrestador();
            // The schema has only a Cnpj slot, so the CpfCnpj value goes there whatever
            // ItemElementName says.
            envioLoteServ.Prestador.Cnpj = envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item;
            
            envioLoteServ.Prestador.InscricaoMunicipal = envio.ConsultarLoteRpsEnvio.Prestador.InscricaoMunicipal;
            envioLoteServ.Protocolo = envio.ConsultarLoteRpsEnvio.Protocolo;
            
			
			// 512000 is only the initial capacity. After serialization ms.Length is the real byte
			// count, so buf holds exactly the serialized XML.
			Stream ms = new MemoryStream(512000);
			XmlSerializer ser = new XmlSerializer(typeof(consultar_situacao_lote_rps_envio_v03.ConsultarSituacaoLoteRpsEnvio));
			ser.Serialize(ms, envioLoteServ);
			ms.Seek(0, SeekOrigin.Begin);		
			byte[] buf = new byte[ms.Length];
			ms.Read(buf, 0, (int) (ms.Length));
			// The bytes are decoded as UTF-8, and the text goes to the service as a string
			// argument, not as an object.
			string xml = System.Text.Encoding.UTF8.GetString(buf);
			
			Log.WriteLine("ENVIO CONSULTA SITUACAO" + "\r\n" + xml);

            string respPref = "";
            // Only the exact lowercase "p" selects the production proxy. Every other value, such
            // as "P" or "h", uses the homologation proxy.
            if (envio.Ambiente.Equals("p"))
            {
                proxy_fortaleza.ServiceGinfesImplServiceService prod = new proxy_fortaleza.ServiceGinfesImplServiceService();
                // The url argument overrides the proxy's built-in address, so the caller decides
                // the endpoint and Ambiente only decides which proxy class is used.
                prod.Url = url;
                if (url.StartsWith("https"))
                {
                    // The certificate is attached only for https URLs, where TLS client
                    // authentication can take place.
                    prod.ClientCertificates.Add(certificado);
                }
                respPref = prod.ConsultarSituacaoLoteRpsV3(CABECALHO, xml);
            }
            else
            {
                proxyh_fortaleza.ServiceGinfesImplServiceService homolog = new proxyh_fortaleza.ServiceGinfesImplServiceService();
                homolog.Url = url;
                if (url.StartsWith("https"))
                {
                    homolog.ClientCertificates.Add(certificado);
                }
                respPref = homolog.ConsultarSituacaoLoteRpsV3(CABECALHO, xml);
            }

            Log.WriteLine("RESPOSTA CONSULTA SITUACAO" + "\r\n" + respPref);

            return respPref;
            
        }

        /// <summary>
        /// Copies every RPS of the lot from the common model to the municipal schema. On the way it
        /// derives the nature of the operation from municipality and ISS exigibility, computes the
        /// tax base and the net value, and translates the optional IBS/CBS group.
        /// ComplementoLote.DadosPrestador.Endereco must be set, because each RPS reads the
        /// provider's municipality from it.
        /// </summary>
        nfse_fortaleza.EnviarLoteRpsEnvio ConverteEnviarLoteRpsEnvio(BeltaroEnviarLoteRpsEnvio envio)
        {
            Log.WriteLine("plugin_fortaleza_rtc ConverteEnviarLoteRpsEnvio " + VersaoFormatada());

            EnviarLoteRpsEnvio enviar = envio.EnviarLoteRpsEnvio;

            nfse_fortaleza.EnviarLoteRpsEnvio dest = new nfse_fortaleza.EnviarLoteRpsEnvio
            {
                LoteRps = new nfse_fortaleza.tcLoteRps
                {
                    Id = enviar.LoteRps.Id,
                    NumeroLote = enviar.LoteRps.NumeroLote,
                    Cnpj = enviar.LoteRps.CpfCnpj.Item,
                    InscricaoMunicipal = enviar.LoteRps.InscricaoMunicipal,
                    QuantidadeRps = enviar.LoteRps.QuantidadeRps
                }
            };
			
			// The array is sized from QuantidadeRps, not from the source list. The source list
			// needs at least that many entries, and any extra entries are ignored. A count of 0
			// gives an empty array.
			dest.LoteRps.ListaRps = new nfse_fortaleza.tcRps[dest.LoteRps.QuantidadeRps];
			
			for(int i = 0; i < dest.LoteRps.QuantidadeRps; i++)
			{
				dest.LoteRps.ListaRps[i] = new nfse_fortaleza.tcRps();
				dest.LoteRps.ListaRps[i].InfRps = new nfse_fortaleza.tcInfRps();
				nfse_fortaleza.tcInfRps infrpsdest = dest.LoteRps.ListaRps[i].InfRps;
				// The RPS identification comes from the Rps nested inside the declaration.
				// Provider, service and tax flags come from the declaration itself.
				tcInfRps infrpsorig = enviar.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Rps;
				tcInfDeclaracaoPrestacaoServico inforig = enviar.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico;

				infrpsdest.Servico = new nfse_fortaleza.tcDadosServico();
				nfse_fortaleza.tcDadosServico servicodest = infrpsdest.Servico;
				tcDadosServico servicoorig = inforig.Servico;

				infrpsdest.Id = infrpsorig.Id;
				infrpsdest.IdentificacaoRps = new nfse_fortaleza.tcIdentificacaoRps();
				infrpsdest.IdentificacaoRps.Numero = infrpsorig.IdentificacaoRps.Numero;
				infrpsdest.IdentificacaoRps.Serie = infrpsorig.IdentificacaoRps.Serie;
				infrpsdest.IdentificacaoRps.Tipo = infrpsorig.IdentificacaoRps.Tipo;
				infrpsdest.DataEmissao = infrpsorig.DataEmissao;
				
				// The provider's municipality code from the lot complement is compared with the
				// municipality where the service was rendered.
				int codMunEntrada = envio.ComplementoLote.DadosPrestador.Endereco.CodigoMunicipio;
				int codMunServico = inforig.Servico.CodigoMunicipio;
				
				// With ExigibilidadeISS 1, equal codes give nature 1 and different codes give 2.
				// Any other exigibility first gets 1 here, and the switch below then overrides 2,
				// 3, 5, 6 and 7. Exigibility 4, for example, stays at 1. The switch must run after
				// this block.
				if(codMunEntrada == codMunServico && servicoorig.ExigibilidadeISS == 1)
				{		
					infrpsdest.NaturezaOperacao = 1; // Tributacao no Municipio.
				}
				else if(codMunEntrada != codMunServico && servicoorig.ExigibilidadeISS == 1)
				{
					infrpsdest.NaturezaOperacao = 2; // Tributacao fora do Municipio.
				}else{
				    infrpsdest.NaturezaOperacao = 1; 
				}
				
				// Maps the remaining exigibility codes to their nature codes. Values not listed
				// keep whatever the if/else above assigned.
				switch (servicoorig.ExigibilidadeISS)
				{	
					case 2:
						infrpsdest.NaturezaOperacao = 7; // Isenção.
						break;
					case 3:
						infrpsdest.NaturezaOperacao = 3; // Imune.
						break;
					case 5:
						infrpsdest.NaturezaOperacao = 4; // Export.
						break;
					case 6:
						infrpsdest.NaturezaOperacao = 5; // Susp. Judicialmente.
						break;
					case 7:
						infrpsdest.NaturezaOperacao = 6; // Susp. Administrativamente.
						break;
				}

				// The Specified flag is copied together with the value, so an unspecified regime
				// is left out of the serialized request.
				infrpsdest.RegimeEspecialTributacaoSpecified = inforig.RegimeEspecialTributacaoSpecified;
				infrpsdest.RegimeEspecialTributacao = inforig.RegimeEspecialTributacao;
				infrpsdest.OptanteSimplesNacional = inforig.OptanteSimplesNacional;
				// The destination's IncentivadorCultural takes the source's IncentivoFiscal value
				// unchanged.
				infrpsdest.IncentivadorCultural = inforig.IncentivoFiscal;
				infrpsdest.Status = infrpsorig.Status;
				
				// The substituted RPS is copied only when present. Otherwise the destination field
				// stays null and is not emitted.
				if(infrpsorig.RpsSubstituido != null)
				{
					infrpsdest.RpsSubstituido = new nfse_fortaleza.tcIdentificacaoRps();
					infrpsdest.RpsSubstituido.Numero = infrpsorig.RpsSubstituido.Numero;
					infrpsdest.RpsSubstituido.Serie = infrpsorig.RpsSubstituido.Serie;
					infrpsdest.RpsSubstituido.Tipo = infrpsorig.RpsSubstituido.Tipo;
				}

				servicodest.Valores = new nfse_fortaleza.tcValores();
				nfse_fortaleza.tcValores valdest = servicodest.Valores;
				tcValoresDeclaracaoServico valorig = servicoorig.Valores;

				valdest.ValorServicos = valorig.ValorServicos;
				valdest.ValorDeducoes = valorig.ValorDeducoes;
				valdest.ValorDeducoesSpecified = valorig.ValorDeducoesSpecified;
				valdest.ValorPis = valorig.ValorPis;
				valdest.ValorPisSpecified = valorig.ValorPisSpecified;
				valdest.ValorCofins = valorig.ValorCofins;
				valdest.ValorCofinsSpecified = valorig.ValorCofinsSpecified;
				valdest.ValorInss = valorig.ValorInss;
				valdest.ValorInssSpecified = valorig.ValorInssSpecified;
				valdest.ValorIr = valorig.ValorIr;
				valdest.ValorIrSpecified = valorig.ValorIrSpecified;
				valdest.ValorCsll = valorig.ValorCsll;
				valdest.ValorCsllSpecified = valorig.ValorCsllSpecified;
				// IssRetido is read from the service in the source model but stored on the Valores
				// object in the destination.
				servicodest.Valores.IssRetido = servicoorig.IssRetido;
				valdest.ValorIss = valorig.ValorIss;
				valdest.ValorIssSpecified = valorig.ValorIssSpecified;
				valdest.OutrasRetencoes = valorig.OutrasRetencoes;
				valdest.OutrasRetencoesSpecified = valorig.OutrasRetencoesSpecified;
				// BaseCalculo is always marked specified. It starts at ValorServicos and subtracts
				// deductions and unconditional discount only when their flags are set. For
				// example, 1000 − 100 − 50 = 850. The conditional discount never reduces the base.
				valdest.BaseCalculoSpecified = true;
				valdest.BaseCalculo = valorig.ValorServicos;

                if (valorig.ValorDeducoesSpecified)
                {
                    valdest.BaseCalculo -= valorig.ValorDeducoes;
                }
                if (valorig.DescontoIncondicionadoSpecified)
                {
                    valdest.BaseCalculo -= valorig.DescontoIncondicionado;
                }

                // The source rate is divided by 100, so 5 becomes 0.05. The source is therefore
                // expected as a percentage.
                valdest.Aliquota = valorig.Aliquota / 100;
				valdest.AliquotaSpecified = valorig.AliquotaSpecified;

                // The retained ISS is the ValorIss copied earlier into valdest, so that copy must
                // come before this block. IssRetido other than 1 sends 0, flagged unspecified.
                if (servicoorig.IssRetido == 1)
                {
                    valdest.ValorIssRetidoSpecified = true;
                    valdest.ValorIssRetido = valdest.ValorIss;
                }
                else
                {
                    valdest.ValorIssRetidoSpecified = false;
                    valdest.ValorIssRetido = 0;
                }

				valdest.ValorLiquidoNfseSpecified = true;

				// The net value is ValorServicos minus retained ISS, each specified federal tax,
				// other retentions and both discounts. Deductions are not subtracted. For example,
				// 1000 with retained ISS 50 and only PIS 6.50 specified gives 943.50. It reads
				// valdest.ValorIssRetido, so it must follow the block above.
				valdest.ValorLiquidoNfse = valorig.ValorServicos - valdest.ValorIssRetido;
				if (valorig.ValorPisSpecified)
				{
					valdest.ValorLiquidoNfse -= valorig.ValorPis;
				}
				if (valorig.ValorCofinsSpecified)
				{
					valdest.ValorLiquidoNfse -= valorig.ValorCofins;
				}
				if (valorig.ValorInssSpecified)
				{
					valdest.ValorLiquidoNfse -= valorig.ValorInss;
				}
				if (valorig.ValorIrSpecified)
				{
					valdest.ValorLiquidoNfse -= valorig.ValorIr;
				}
				if (valorig.ValorCsllSpecified)
				{
					valdest.ValorLiquidoNfse -= valorig.ValorCsll;
				}
				if (valorig.OutrasRetencoesSpecified)
				{
					valdest.ValorLiquidoNfse -= valorig.OutrasRetencoes;
				}
				if (valorig.DescontoIncondicionadoSpecified)
				{
					valdest.ValorLiquidoNfse -= valorig.DescontoIncondicionado;
				}
				if (valorig.DescontoCondicionadoSpecified)
				{
					valdest.ValorLiquidoNfse -= valorig.DescontoCondicionado;
				}

				// Discounts are copied after the net computation, which read them from the source,
				// so this order does not affect the total.
				valdest.DescontoCondicionado = valorig.DescontoCondicionado;
				valdest.DescontoCondicionadoSpecified = valorig.DescontoCondicionadoSpecified;
				valdest.DescontoIncondicionado = valorig.DescontoIncondicionado;
				valdest.DescontoIncondicionadoSpecified = valorig.DescontoIncondicionadoSpecified;

				servicodest.ItemListaServico = servicoorig.ItemListaServico;
				servicodest.CodigoCnaeSpecified = servicoorig.CodigoCnaeSpecified;
				servicodest.CodigoCnae = servicoorig.CodigoCnae;
				servicodest.CodigoTributacaoMunicipio = servicoorig.CodigoTributacaoMunicipio;
				servicodest.Discriminacao = servicoorig.Discriminacao;
				servicodest.CodigoMunicipio = servicoorig.CodigoMunicipio;
				servicodest.CodigoNbs = servicoorig.CodigoNbs;

				// The provider's CPF/CNPJ value goes into the Cnpj slot whatever its type.
				infrpsdest.Prestador = new nfse_fortaleza.tcIdentificacaoPrestador();
				infrpsdest.Prestador.Cnpj = inforig.Prestador.CpfCnpj.Item;
				infrpsdest.Prestador.InscricaoMunicipal = inforig.Prestador.InscricaoMunicipal;

				// A Tomador object is always created, so the element is serialized even when the
				// source has no tomador; it is then empty.
				infrpsdest.Tomador = new nfse_fortaleza.tcDadosTomador();
			
				if (inforig.Tomador != null)
				{
					nfse_fortaleza.tcDadosTomador tomdest = infrpsdest.Tomador;
					tcDadosTomador tomorig = inforig.Tomador;
				
					if (tomorig.IdentificacaoTomador != null) {
					    tomdest.IdentificacaoTomador = new nfse_fortaleza.tcIdentificacaoTomador();
					    if (tomorig.IdentificacaoTomador.CpfCnpj != null )
					    {
					        tomdest.IdentificacaoTomador.CpfCnpj = new nfse_fortaleza.tcCpfCnpj();
					        // A Cnpj element name maps to Cnpj. Any other name maps to Cpf.
					        tomdest.IdentificacaoTomador.CpfCnpj.ItemElementName = tomorig.IdentificacaoTomador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cnpj ? nfse_fortaleza.ItemChoiceType.Cnpj : nfse_fortaleza.ItemChoiceType.Cpf;
					        tomdest.IdentificacaoTomador.CpfCnpj.Item = tomorig.IdentificacaoTomador.CpfCnpj.Item;
					    }
					    if (tomorig.IdentificacaoTomador.InscricaoMunicipal != null) tomdest.IdentificacaoTomador.InscricaoMunicipal = tomorig.IdentificacaoTomador.InscricaoMunicipal;
					}
					
					if(tomorig.RazaoSocial != null) tomdest.RazaoSocial = tomorig.RazaoSocial;
					
					if(tomorig.Endereco != null) {
					    tomdest.Endereco = new nfse_fortaleza.tcEndereco();
					    if(tomorig.Endereco.Endereco != null) tomdest.Endereco.Endereco = tomorig.Endereco.Endereco;
					    if(tomorig.Endereco.Numero != null) tomdest.Endereco.Numero = tomorig.Endereco.Numero;
					    if(tomorig.Endereco.Complemento != null) tomdest.Endereco.Complemento = tomorig.Endereco.Complemento;
					    if(tomorig.Endereco.Bairro != null) tomdest.Endereco.Bairro = tomorig.Endereco.Bairro;
					    // The municipality code is copied only when positive, and its Specified
					    // flag then follows the source.
					    if(tomorig.Endereco.CodigoMunicipio > 0) 
					    {
					        tomdest.Endereco.CodigoMunicipioSpecified = tomorig.Endereco.CodigoMunicipioSpecified;
					        tomdest.Endereco.CodigoMunicipio = tomorig.Endereco.CodigoMunicipio;
					    }
					    if(tomorig.Endereco.Uf != null) tomdest.Endereco.Uf = tomorig.Endereco.Uf;
                        if(tomorig.Endereco.Cep != null) {
                            tomdest.Endereco.CepSpecified = true;
                            // The CEP becomes an int, so leading zeros are dropped ("01310100"
                            // becomes 1310100). Text with a hyphen or letters makes int.Parse
                            // throw, and the exception leaves the conversion.
                            tomdest.Endereco.Cep = int.Parse(tomorig.Endereco.Cep);
                        }
					}
					
					if(tomorig.Contato != null) {
					    tomdest.Contato = new nfse_fortaleza.tcContato();
					    if(tomorig.Contato.Telefone != null) tomdest.Contato.Telefone = tomorig.Contato.Telefone;
					    if(tomorig.Contato.Email != null) tomdest.Contato.Email = tomorig.Contato.Email;
					}
				}
				
				// The intermediary is always sent as null, whatever the source holds.
				infrpsdest.IntermediarioServico = null;

                // IBS/CBS
                if (inforig.IBSCBS != null)
                {
                    // Built only when the source has an IBSCBS group. Numeric codes arrive as
                    // strings and are parsed to sbyte, and each Specified flag is set only when
                    // its value was parsed.
                    nfse_fortaleza.tcDadosIbsCbs ibsCbsDest = new nfse_fortaleza.tcDadosIbsCbs();
                    tcIBSCBS ibsCbsOrig = inforig.IBSCBS;

                    // Informações básicas
                    if (!string.IsNullOrEmpty(ibsCbsOrig.finNFSe))
                    {
                        // sbyte.Parse accepts -128 to 127. A non-numeric or out-of-range code
                        // throws and ends the conversion of the whole lot.
                        ibsCbsDest.CodigoIndicadorFinalidadeNFSe = sbyte.Parse(ibsCbsOrig.finNFSe);
                        ibsCbsDest.CodigoIndicadorFinalidadeNFSeSpecified = true;
                    }

                    // Only null is skipped here, so an empty string reaches sbyte.Parse, which
                    // throws FormatException.
                    if (ibsCbsOrig.indFinal != null)
                    {
                        ibsCbsDest.CodigoIndicadorOperacaoUsoConsumoPessoal = sbyte.Parse(ibsCbsOrig.indFinal);
                        ibsCbsDest.CodigoIndicadorOperacaoUsoConsumoPessoalSpecified = true;
                    }

                    if (!string.IsNullOrEmpty(ibsCbsOrig.cIndOp))
                    {
                        // cIndOp stays a string and needs no Specified flag.
                        ibsCbsDest.CodigoIndicadorOperacao = ibsCbsOrig.cIndOp;
                    }

                    if (!string.IsNullOrEmpty(ibsCbsOrig.tpOper))
                    {
                        ibsCbsDest.TipoOp = sbyte.Parse(ibsCbsOrig.tpOper);
                        ibsCbsDest.TipoOpSpecified = true;
                    }

                    // NFSe Referenciada
                    if (ibsCbsOrig.gRefNFSe != null && ibsCbsOrig.gRefNFSe.refNFSe != null)
                    {
                        // ToArray copies the list into a new array, so later changes to the source
                        // list do not reach the request.
                        ibsCbsDest.GrupoNFSeReferenciada = ibsCbsOrig.gRefNFSe.refNFSe.ToArray();
                    }

                    // Informações de entes governamentais
                    if (!string.IsNullOrEmpty(ibsCbsOrig.tpEnteGov))
                    {
                        ibsCbsDest.TipoEnteGovernamental = sbyte.Parse(ibsCbsOrig.tpEnteGov);
                        ibsCbsDest.TipoEnteGovernamentalSpecified = true;
                    }

                    // Indicador de destinatário
                    if (!string.IsNullOrEmpty(ibsCbsOrig.indDest))
                    {
                        ibsCbsDest.IndDest = sbyte.Parse(ibsCbsOrig.indDest);
                        ibsCbsDest.IndDestSpecified = true;
                    }

                    // Destinatário
                    var destOrig = ibsCbsOrig.dest;
                    // The recipient is copied only when dest exists and the parsed IndDest is 1.
                    // If indDest was empty, IndDest keeps its default 0 and the recipient is
                    // skipped.
                    if (destOrig != null && ibsCbsDest.IndDest == 1)
                    {
                        nfse_fortaleza.tcDestinatario destinatario = new nfse_fortaleza.tcDestinatario();

                        // CPF/CNPJ/NIF/NaoNIF
                        switch (inforig.IBSCBS.dest.ItemElementName)
                        {
                            // A Nif value goes to Nif with NaoNif 0. CpfCnpjNaoNif parses the item
                            // text as the NaoNif code. Anything else goes to CpfCnpj, typed Cnpj
                            // only for the Cnpj element name and Cpf otherwise.
                            case tcTipoDocumentoIdentificacao.Nif:
                                destinatario.Nif = destOrig.Item;
                                destinatario.NaoNif = 0;
                                break;
                            case tcTipoDocumentoIdentificacao.CpfCnpjNaoNif:
                                destinatario.NaoNif = sbyte.Parse(destOrig.Item);
                                break;
                            default:
                                destinatario.CpfCnpj = new nfse_fortaleza.tcCpfCnpj();
                                destinatario.CpfCnpj.Item = destOrig.Item;
                                destinatario.CpfCnpj.ItemElementName = inforig.IBSCBS.dest.ItemElementName == tcTipoDocumentoIdentificacao.Cnpj ? nfse_fortaleza.ItemChoiceType.Cnpj : nfse_fortaleza.ItemChoiceType.Cpf;
                                destinatario.NaoNif = 0;
                                break;
                        }

                        destinatario.Nome = destOrig.xNome;

                        // Contato is always created for the recipient, even when both email and
                        // phone are null.
                        destinatario.Contato = new nfse_fortaleza.tcContato();
                        destinatario.Contato.Email = destOrig.email;
                        destinatario.Contato.Telefone = destOrig.fone;
                        
                        // Only street, number, complement and district are carried over. The
                        // recipient's municipality and CEP are not copied.
                        if(destOrig.end != null)
                        {
                            destinatario.Endereco = new nfse_fortaleza.tcEndereco();
                            destinatario.Endereco.Endereco = destOrig.end.xLgr;
                            destinatario.Endereco.Numero = destOrig.end.nro;
                            destinatario.Endereco.Complemento = destOrig.end.xCpl;
                            destinatario.Endereco.Bairro = destOrig.end.xBairro;
                        }

                        ibsCbsDest.Destinatario = destinatario;
                    }

                    // Imóvel
                    if (inforig.IBSCBS.imovel != null)
                    {
                        ibsCbsDest.Imovel = new nfse_fortaleza.tcImovel();
                        // The property registration is copied as-is. The CIB code and the CEP are
                        // set only when non-empty.
                        ibsCbsDest.Imovel.InscImobFisc = ibsCbsOrig.imovel.inscImobFisc;
                        
                        if (!string.IsNullOrEmpty(ibsCbsOrig.imovel.cCIB))
                        {
                            ibsCbsDest.Imovel.CodigoCIB = ibsCbsOrig.imovel.cCIB;
                        }

                        if (ibsCbsOrig.imovel.end != null)
                        {
                            nfse_fortaleza.tcEndereco endereco = new nfse_fortaleza.tcEndereco();
                            endereco.Endereco = ibsCbsOrig.imovel.end.xLgr;
                            endereco.Numero = ibsCbsOrig.imovel.end.nro;
                            endereco.Complemento = ibsCbsOrig.imovel.end.xCpl;
                            endereco.Bairro = ibsCbsOrig.imovel.end.xBairro;

                            if (!string.IsNullOrEmpty(ibsCbsOrig.imovel.end.CEP))
                            {
                                // Parsed like the tomador CEP: leading zeros are lost, and
                                // non-digit text throws.
                                endereco.Cep = int.Parse(ibsCbsOrig.imovel.end.CEP);
                                endereco.CepSpecified = true;
                            }

                            ibsCbsDest.Imovel.Endereco = endereco;
                        }
                    }

                    // Valores
                    if (inforig.IBSCBS.valores != null)
                    {
                        ibsCbsDest.Valores = new nfse_fortaleza.tcValoresIbsCbs();

                        // Grupo Reembolso/Repasse/Ressarcimento (Documentos)
                        if (inforig.IBSCBS.valores.gReeRepRes != null && inforig.IBSCBS.valores.gReeRepRes.documentos != null)
                        {
                            // Each source document becomes one entry, in the same order.
                            var documentos = new List<nfse_fortaleza.tcDocumentos>();

                            foreach (var doc in inforig.IBSCBS.valores.gReeRepRes.documentos)
                            {
                                nfse_fortaleza.tcDocumentos documento = new nfse_fortaleza.tcDocumentos();

                                // Documentos Fiscais Eletrônicos
                                if (doc.ItemElementName == tcDocumentosChoiceType.DFe)
                                {
                                    // The cast must match ItemElementName. An Item of another type
                                    // throws InvalidCastException. TipoChaveDFe is parsed with
                                    // sbyte.Parse below.
                                    nfsetipos.tcDFeNacional dfe = (nfsetipos.tcDFeNacional)doc.Item;
                                    documento.DocumentosFiscaisEletronicos = new nfse_fortaleza.tcDocumentosFiscaisEletronicos
                                    {
                                        TipoChaveDFe = sbyte.Parse(dfe.tipoChaveDFe),
                                        DescTipoChaveDFe = dfe.xTipoChaveDFe,
                                        ChaveDFe = dfe.chaveDFe
                                    };
                                }
                                // Documentos Fiscais Outros
                                else if (doc.ItemElementName == tcDocumentosChoiceType.Doc)
                                {
                                    // The other-fiscal-document fields map one to one, with
                                    // xDocFiscal going into the DescTipoChaveDFe slot.
                                    nfsetipos.tcDocFiscalOutro docFiscalOutro = (nfsetipos.tcDocFiscalOutro)doc.Item;
                                    documento.DocumentosFiscaisOutro = new nfse_fortaleza.tcDocumentosFiscaisOutro
                                    {
                                        CodigoMunicipioDocFiscal = docFiscalOutro.cMunDocFiscal,
                                        NumeroDocumentoFiscal = docFiscalOutro.nDocFiscal,
                                        DescTipoChaveDFe = docFiscalOutro.xDocFiscal
                                    };
                                }
                                // Documentos Outros
                                else if (doc.ItemElementName == tcDocumentosChoiceType.Outros)
                                {
                                    nfsetipos.tcDocOutro docOutro = (nfsetipos.tcDocOutro)doc.Item;
                                    documento.DocumentosOutro = new nfse_fortaleza.tcDocumentosOutro
                                    {
                                        NumeroDocumentoOutro = docOutro.nDoc,
                                        DescDocumentoOutro = docOutro.xDoc
                                    };
                                }

                                // Fornecedor (opcional)
                                if (doc.fornec != null)
                                {
                                    // The supplier name is always copied, and the identification
                                    // follows the same Nif / NaoNif / CPF-CNPJ switch as the
                                    // recipient.
                                    documento.Fornecedor = new nfse_fortaleza.tcFornecedor();
                                    documento.Fornecedor.Nome = doc.fornec.xNome;

                                    switch (doc.fornec.ItemElementName)
                                    {
                                        case tcTipoDocumentoIdentificacao.Nif:
                                            documento.Fornecedor.Nif = doc.fornec.Item;
                                            documento.Fornecedor.NaoNif = 0;
                                            break;
                                        case tcTipoDocumentoIdentificacao.CpfCnpjNaoNif:
                                            documento.Fornecedor.NaoNif = sbyte.Parse(doc.fornec.Item);
                                            break;
                                        default:
                                            documento.Fornecedor.CpfCnpj = new nfse_fortaleza.tcCpfCnpj();
                                            documento.Fornecedor.CpfCnpj.Item = doc.fornec.Item;
                                            documento.Fornecedor.CpfCnpj.ItemElementName = doc.fornec.ItemElementName == tcTipoDocumentoIdentificacao.Cnpj ? nfse_fortaleza.ItemChoiceType.Cnpj : nfse_fortaleza.ItemChoiceType.Cpf;
                                            documento.Fornecedor.NaoNif = 0;
                                            break;
                                    }
                                }

                                // Data de emissão/competência do documento (opcional)
                                if (doc.dtEmiDoc != null)
                                {
                                    // DateTime.Parse uses the current culture. Text it cannot
                                    // recognise throws.
                                    documento.DataEmissaoDocumento = DateTime.Parse(doc.dtEmiDoc);
                                    documento.DataEmissaoDocumentoSpecified = true;
                                }

                                if (doc.dtCompDoc != null)
                                {
                                    documento.DataCompetenciaDocumento = DateTime.Parse(doc.dtCompDoc);
                                    documento.DataCompetenciaDocumentoSpecified = true;
                                }

                                // Tipo e valor do reembolso/repasse/ressarcimento
                                documento.TipoReeRepRes = doc.tpReeRepRes;
                                documento.DescTipoReeRepRes = doc.xTpReeRepRes;
                                // Type, description and amount are copied for every document, with
                                // no check.
                                documento.ValorReeRepRes = doc.vlrReeRepRes;

                                documentos.Add(documento);
                            }

                            // Assigned only when the source list exists. An empty list gives an
                            // empty array.
                            ibsCbsDest.Valores.GrupoReeRepRes = documentos.ToArray();
                        }

                        // Tributos IBS/CBS
                        if (inforig.IBSCBS.valores.trib != null && inforig.IBSCBS.valores.trib.gIBSCBS != null)
                        {
                            // The tribute group is created only when both trib and gIBSCBS exist.
                            // Each code below is copied only when non-empty.
                            ibsCbsDest.Valores.TributosIbsCbs = new nfse_fortaleza.tcTributosIbsCbs();
                            var gIBSCBS = inforig.IBSCBS.valores.trib.gIBSCBS;
                            ibsCbsDest.Valores.TributosIbsCbs.GrupoIbsCbs = new nfse_fortaleza.tcGrupoIbsCbs();

                            // CST 
                            if (!string.IsNullOrEmpty(gIBSCBS.CST))
                            {
                                ibsCbsDest.Valores.TributosIbsCbs.GrupoIbsCbs.CST = gIBSCBS.CST;
                            }

                            // Código de Classificação Tributária
                            if (!string.IsNullOrEmpty(gIBSCBS.cClassTrib))
                            {
                                ibsCbsDest.Valores.TributosIbsCbs.GrupoIbsCbs.CodigoClassTrib = gIBSCBS.cClassTrib;
                            }

                            // Código de Crédito Presumido
                            if (!string.IsNullOrEmpty(gIBSCBS.cCredPres)) // Zero à esquerda
                            {
                                // Pads to at least two digits: "5" becomes "05", while "12" and
                                // longer values stay unchanged.
                                ibsCbsDest.Valores.TributosIbsCbs.GrupoIbsCbs.CodigoCreditoPresumido = gIBSCBS.cCredPres.PadLeft(2, '0');
                            }

                            // Grupo de informações da tributação regular
                            if (gIBSCBS.gTribRegular != null)
                            {
                                ibsCbsDest.Valores.TributosIbsCbs.GrupoIbsCbs.GrupoInfoTributacaoRegular = new nfse_fortaleza.tcGrupoInfoTributacaoRegular();

                                // Código de classificação tributária regular
                                if (!string.IsNullOrEmpty(gIBSCBS.gTribRegular.cClassTribReg))
                                {
                                    ibsCbsDest.Valores.TributosIbsCbs.GrupoIbsCbs.GrupoInfoTributacaoRegular.CodigoClassTribReg = gIBSCBS.gTribRegular.cClassTribReg;
                                }

                                // CST Regular
                                if (!string.IsNullOrEmpty(gIBSCBS.gTribRegular.CSTReg))
                                {
                                    ibsCbsDest.Valores.TributosIbsCbs.GrupoIbsCbs.GrupoInfoTributacaoRegular.CodigoSitTribReg = gIBSCBS.gTribRegular.CSTReg;
                                }
                            }

                            // Grupo de diferimentos
                            if (gIBSCBS.gDif != null)
                            {
                                // Each deferral percentage is marked specified only when nonzero,
                                // so a 0 is left out instead of being sent.
                                var grupoDiferimento = new nfse_fortaleza.tcGrupoDiferimento();

                                if (gIBSCBS.gDif.pDifUF != 0)
                                {
                                    grupoDiferimento.PercentualDiferimentoIbsUf = gIBSCBS.gDif.pDifUF;
                                    grupoDiferimento.PercentualDiferimentoIbsUfSpecified = true;
                                }

                                if (gIBSCBS.gDif.pDifMun != 0)
                                {
                                    grupoDiferimento.PercentualDiferimentoIbsMun = gIBSCBS.gDif.pDifMun;
                                    grupoDiferimento.PercentualDiferimentoIbsMunSpecified = true;
                                }

                                if (gIBSCBS.gDif.pDifCBS != 0)
                                {
                                    grupoDiferimento.PercentualDiferimentoCbs = gIBSCBS.gDif.pDifCBS;
                                    grupoDiferimento.PercentualDiferimentoCbsSpecified = true;
                                }

                                ibsCbsDest.Valores.TributosIbsCbs.GrupoIbsCbs.GrupoDiferimento = grupoDiferimento;
                            }
                        }

                        // Attached after all subgroups are filled. Without a valores group, the
                        // IBS/CBS data still carries the basic fields.
                        infrpsdest.IbsCbs = ibsCbsDest;
                    }
                }
			}
			
			// Reached only when every RPS converted without an exception.
			Log.WriteLine("plugin_fortaleza_rtc ConverteEnviarLoteRpsEnvio concluído com sucesso!");

            return dest;
        }

        private EnviarLoteRpsResposta ConverteEnviarLoteRpsResposta(enviar_lote_rps_resposta_v03.EnviarLoteRpsResposta orig)
        {
            // The result has a single item slot. Only a ListaMensagemRetorno reply fills it; any
            // other choice leaves the slot and its element name at their defaults.
            EnviarLoteRpsResposta dest = new EnviarLoteRpsResposta
            {
                Items = new object[1],
                ItemsElementName = new ItemsChoiceType3[1],
            };

            if (orig.ItemElementName == enviar_lote_rps_resposta_v03.ItemChoiceType.ListaMensagemRetorno)
            {
                dest.ItemsElementName[0] = ItemsChoiceType3.ListaMensagemRetorno;
                dest.Items[0] = new ListaMensagemRetorno();
                ConverteListaMensagemRetorno((enviar_lote_rps_resposta_v03.ListaMensagemRetorno)orig.Item, (ListaMensagemRetorno)dest.Items[0]);
            }

            return dest;
        }

        /*---------------------------Consultar as RPS enviadas -------------------------------*/
        public consultar_lote_rps_envio_v03.ConsultarLoteRpsEnvio ConverteConsultarLoteRpsEnvio(ConsultarLoteRpsEnvio orig)
        {
            // Cnpj receives the CPF/CNPJ value whatever its type. Protocol and municipal
            // registration are copied as-is.
            consultar_lote_rps_envio_v03.ConsultarLoteRpsEnvio dest = new consultar_lote_rps_envio_v03.ConsultarLoteRpsEnvio();
            dest.Prestador = new consultar_lote_rps_envio_v03.tcIdentificacaoPrestador();
            dest.Prestador.Cnpj = orig.Prestador.CpfCnpj.Item;
           
            dest.Prestador.InscricaoMunicipal = orig.Prestador.InscricaoMunicipal;
            dest.Protocolo = orig.Protocolo;

            return dest;
        }

        public ConsultarLoteRpsResposta ConverteConsultarLoteRpsResposta(consultar_lote_rps_resposta_v03.ConsultarLoteRpsResposta orig)
        {
            ConsultarLoteRpsResposta dest = new ConsultarLoteRpsResposta();

            return dest;
        }

        /*-------------------------Consultar uma NFS-e pelo numero do RPS--------------*/

        public consultar_nfse_rps_envio_v03.ConsultarNfseRpsEnvio ConverteConsultarNfseRpsEnvio(ConsultarNfseRpsEnvio orig)
        {
            // Besides the provider, it copies the RPS number, series and type that identify the
            // note being queried.
            consultar_nfse_rps_envio_v03.ConsultarNfseRpsEnvio dest = new consultar_nfse_rps_envio_v03.ConsultarNfseRpsEnvio();
            dest.Prestador = new consultar_nfse_rps_envio_v03.tcIdentificacaoPrestador();
            dest.Prestador.Cnpj = orig.Prestador.CpfCnpj.Item;
            dest.Prestador.InscricaoMunicipal = orig.Prestador.InscricaoMunicipal;
            dest.IdentificacaoRps = new consultar_nfse_rps_envio_v03.tcIdentificacaoRps();
            dest.IdentificacaoRps.Numero = orig.IdentificacaoRps.Numero;
            dest.IdentificacaoRps.Serie = orig.IdentificacaoRps.Serie;
            dest.IdentificacaoRps.Tipo = orig.IdentificacaoRps.Tipo;
         
            return dest;
        }

        public ConsultarNfseRpsResposta ConverteConsultarNfseRpsResposta(consultar_nfse_rps_resposta_v03.ConsultarNfseRpsResposta orig)
        {
            ConsultarNfseRpsResposta dest = new ConsultarNfseRpsResposta();

            return dest;
        }

        /*-----------------------Consultar NFS-e-------------------------------*/

        public consultar_nfse_envio_v03.ConsultarNfseEnvio ConverteConsultarNfseEnvio(ConsultarNfseFaixaEnvio orig)
        {
            consultar_nfse_envio_v03.ConsultarNfseEnvio dest = new consultar_nfse_envio_v03.ConsultarNfseEnvio();
            dest.Prestador = new consultar_nfse_envio_v03.tcIdentificacaoPrestador();
            // Only the initial number of the range is sent, normalized through retornaNumeroNfse.
            dest.Prestador.Cnpj = orig.Prestador.CpfCnpj.Item;
            dest.Prestador.InscricaoMunicipal = orig.Prestador.InscricaoMunicipal;
            // Normalization shortens long numbers, for example "000100000123" to "123". See
            // retornaNumeroNfse.
            dest.NumeroNfse = retornaNumeroNfse(orig.Faixa.NumeroNfseInicial);
          
            return dest;
        }

		
		public ConsultarNfseFaixaResposta ConverteConsultarNfseResposta(consultar_nfse_resposta_v03.ConsultarNfseResposta orig)
        {
            ConsultarNfseFaixaResposta dest = new ConsultarNfseFaixaResposta();

            return dest;
        }

        /*---------------------cancelar nota---------------------------*/
        public cancelar_nfse_envio_v03.CancelarNfseEnvio ConverteCancelarNfseEnvio(CancelarNfseEnvio orig)
        {
            // Copies the cancel request. The NFS-e number is normalized through retornaNumeroNfse,
            // and the numeric cancel code becomes a string.
            cancelar_nfse_envio_v03.CancelarNfseEnvio dest = new cancelar_nfse_envio_v03.CancelarNfseEnvio();
            
            dest.Pedido = new cancelar_nfse_envio_v03.tcPedidoCancelamento();
            dest.Pedido.InfPedidoCancelamento = new cancelar_nfse_envio_v03.tcInfPedidoCancelamento();
            dest.Pedido.InfPedidoCancelamento.Id = orig.Pedido.InfPedidoCancelamento.Id;
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse = new cancelar_nfse_envio_v03.tcIdentificacaoNfse();
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Cnpj = orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item;
            
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal = orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal;
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = retornaNumeroNfse(orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero);
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio = orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio;
          
            dest.Pedido.InfPedidoCancelamento.CodigoCancelamento = orig.Pedido.InfPedidoCancelamento.CodigoCancelamento.ToString();
            
            return dest;
        }

        public CancelarNfseResposta ConverteCancelarNfseResposta(cancelar_nfse_resposta_v03.CancelarNfseResposta orig)
        {
            CancelarNfseResposta dest = new CancelarNfseResposta();
            
            return dest;
        }


        /*------------------------MÉTODOS INTERNOS-------------------------------*/
        private void ConverteListaMensagemRetorno(enviar_lote_rps_resposta_v03.ListaMensagemRetorno orig, ListaMensagemRetorno dest)
        {
            // Null or empty input leaves dest.MensagemRetorno untouched. Otherwise each message
            // maps to one entry with code, text and correction.
            if (orig.MensagemRetorno == null || orig.MensagemRetorno.Length == 0) return;
            dest.MensagemRetorno = new tcMensagemRetorno[orig.MensagemRetorno.Length];
            for (int i = 0; i < orig.MensagemRetorno.Length; i++)
            {
                dest.MensagemRetorno[i] = new tcMensagemRetorno();
                dest.MensagemRetorno[i].Codigo = orig.MensagemRetorno[i].Codigo;
                dest.MensagemRetorno[i].Mensagem = orig.MensagemRetorno[i].Mensagem;
                dest.MensagemRetorno[i].Correcao = orig.MensagemRetorno[i].Correcao;
            }
        }

        /// <summary>
        /// Builds a common NFS-e from a lot-query reply. Many optional flags are forced false, the
        /// RPS status is fixed at 1, and nature of operation is translated back into ISS
        /// exigibility. nfseOrig.Servico must not be null, because its fields are read
        /// unconditionally further down.
        /// </summary>
        private void ConverteNfse(consultar_lote_rps_resposta_v03.tcInfNfse nfseOrig, tcInfNfse nfseDest)
        {
            // informações da nota
            nfseDest.Id = nfseOrig.Id;
            nfseDest.Numero = nfseOrig.Numero;
            nfseDest.CodigoVerificacao = nfseOrig.CodigoVerificacao;
            nfseDest.DataEmissao = nfseOrig.DataEmissao;
            nfseDest.NfseSubstituida = null;
            nfseDest.OutrasInformacoes = null;
            if (nfseOrig.Servico != null && nfseOrig.Servico.Valores != null)
            {
                nfseDest.ValoresNfse = new tcValoresNfse();
                nfseDest.ValoresNfse.BaseCalculoSpecified = false;
                nfseDest.ValoresNfse.AliquotaSpecified = false;
                nfseDest.ValoresNfse.ValorIssSpecified = false;
                // The net value is ValorServicos minus each specified PIS, COFINS, INSS, IR and
                // CSLL. For example, 1000 with only IR 15 specified gives 985. Retained ISS and
                // discounts are not subtracted here.
                nfseDest.ValoresNfse.ValorLiquidoNfse = nfseOrig.Servico.Valores.ValorServicos
                    - (nfseOrig.Servico.Valores.ValorPisSpecified == true ? nfseOrig.Servico.Valores.ValorPis : 0)
                    - (nfseOrig.Servico.Valores.ValorCofinsSpecified == true ? nfseOrig.Servico.Valores.ValorCofins : 0)
                    - (nfseOrig.Servico.Valores.ValorInssSpecified == true ? nfseOrig.Servico.Valores.ValorInss : 0)
                    - (nfseOrig.Servico.Valores.ValorIrSpecified == true ? nfseOrig.Servico.Valores.ValorIr : 0)
                    - (nfseOrig.Servico.Valores.ValorCsllSpecified == true ? nfseOrig.Servico.Valores.ValorCsll : 0);
            }
            nfseDest.ValorCreditoSpecified = false;
            if (nfseOrig.PrestadorServico != null && nfseOrig.PrestadorServico.Endereco != null)
            {
                nfseDest.EnderecoPrestadorServico = new tcEndereco();
                nfseDest.EnderecoPrestadorServico.Endereco = nfseOrig.PrestadorServico.Endereco.Endereco;
                nfseDest.EnderecoPrestadorServico.Numero = nfseOrig.PrestadorServico.Endereco.Numero;
                nfseDest.EnderecoPrestadorServico.Complemento = nfseOrig.PrestadorServico.Endereco.Complemento;
                nfseDest.EnderecoPrestadorServico.Bairro = nfseOrig.PrestadorServico.Endereco.Bairro;
                nfseDest.EnderecoPrestadorServico.CodigoMunicipioSpecified = nfseOrig.PrestadorServico.Endereco.CodigoMunicipioSpecified;
                nfseDest.EnderecoPrestadorServico.CodigoMunicipio = nfseOrig.PrestadorServico.Endereco.CodigoMunicipio;
                nfseDest.EnderecoPrestadorServico.Uf = nfseOrig.PrestadorServico.Endereco.Uf;
                nfseDest.EnderecoPrestadorServico.CodigoPaisSpecified = false;
                // The numeric CEP becomes text, and leading zeros are not restored.
                nfseDest.EnderecoPrestadorServico.Cep = nfseOrig.PrestadorServico.Endereco.Cep.ToString();
            }
            if (nfseOrig.OrgaoGerador != null)
            {
                nfseDest.OrgaoGerador = new tcIdentificacaoOrgaoGerador();
                nfseDest.OrgaoGerador.CodigoMunicipio = nfseOrig.OrgaoGerador.CodigoMunicipio;
                nfseDest.OrgaoGerador.Uf = nfseOrig.OrgaoGerador.Uf;
            }

            // informaçoes da declaração de serviço
            nfseDest.DeclaracaoPrestacaoServico = new tcDeclaracaoPrestacaoServico();
            nfseDest.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico = new tcInfDeclaracaoPrestacaoServico();
            tcInfDeclaracaoPrestacaoServico infDest = nfseDest.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico;

            infDest.Rps = new tcInfRps();
            if (nfseOrig.IdentificacaoRps != null)
            {
                infDest.Rps.IdentificacaoRps = new tcIdentificacaoRps();
                infDest.Rps.IdentificacaoRps.Numero = nfseOrig.IdentificacaoRps.Numero;
                infDest.Rps.IdentificacaoRps.Serie = nfseOrig.IdentificacaoRps.Serie;
                infDest.Rps.IdentificacaoRps.Tipo = nfseOrig.IdentificacaoRps.Tipo;
            }
            infDest.Rps.DataEmissao = nfseOrig.DataEmissaoRps;
            // The status is always 1, whatever the reply says.
            infDest.Rps.Status = 1;
            infDest.Rps.RpsSubstituido = null;
            infDest.Competencia = nfseOrig.Competencia;

            infDest.Servico = new tcDadosServico();
            consultar_lote_rps_resposta_v03.tcDadosServico servOrig = nfseOrig.Servico;
            tcDadosServico servDest = infDest.Servico;

            // When Valores is null, the destination values and IssRetido stay unset. Only
            // ValorServicos is copied, and every other value is flagged unspecified.
            if (servOrig.Valores != null)
            {
                infDest.Servico.Valores = new tcValoresDeclaracaoServico();
                consultar_lote_rps_resposta_v03.tcValores valOrig = servOrig.Valores;
                tcValoresDeclaracaoServico valDest = servDest.Valores;

                valDest.ValorServicos = valOrig.ValorServicos;
                valDest.ValorDeducoesSpecified = false;
                valDest.ValorPisSpecified = false;
                valDest.ValorCofinsSpecified = false;
                valDest.ValorInssSpecified = false;
                valDest.ValorIrSpecified = false;
                valDest.ValorCsllSpecified = false;
                valDest.OutrasRetencoesSpecified = false;
                valDest.ValorIssSpecified = false;
                valDest.AliquotaSpecified = false;
                valDest.DescontoIncondicionadoSpecified = false;
                valDest.DescontoCondicionadoSpecified = false;
                servDest.IssRetido = servOrig.Valores.IssRetido;
            }
            servDest.ResponsavelRetencaoSpecified = false;
            servDest.ItemListaServico = servOrig.ItemListaServico;
            servDest.CodigoCnaeSpecified = servOrig.CodigoCnaeSpecified;
            servDest.CodigoCnae = servOrig.CodigoCnae;
            servDest.CodigoTributacaoMunicipio = servOrig.CodigoTributacaoMunicipio;
            servDest.Discriminacao = servOrig.Discriminacao;
            servDest.CodigoMunicipio = servOrig.CodigoMunicipio;
            servDest.CodigoPais = "1058";
            // Reverse mapping: 1 or 2 become 1, 3 becomes 3, 4 becomes 5, 5 becomes 6 and 6
            // becomes 7. Other values leave ExigibilidadeISS at its default.
            switch (nfseOrig.NaturezaOperacao)
            {
                case 1:
                case 2:
                    servDest.ExigibilidadeISS = 1;
                    break;
                case 3:
                    servDest.ExigibilidadeISS = 3;
                    break;
                case 4:
                    servDest.ExigibilidadeISS = 5;
                    break;
                case 5:
                    servDest.ExigibilidadeISS = 6;
                    break;
                case 6:
                    servDest.ExigibilidadeISS = 7;
                    break;
            }
            servDest.MunicipioIncidenciaSpecified = false;
            servDest.NumeroProcesso = null;

            if (nfseOrig.PrestadorServico != null)
            {
                infDest.Prestador = new tcIdentificacaoPrestador();
                infDest.Prestador.CpfCnpj = new tcCpfCnpj();
                // The provider is always typed Cnpj, since the reply carries only a Cnpj field.
                infDest.Prestador.CpfCnpj.ItemElementName = nfsetipos.ItemChoiceType.Cnpj;
                infDest.Prestador.CpfCnpj.Item = nfseOrig.PrestadorServico.IdentificacaoPrestador.Cnpj;
                infDest.Prestador.InscricaoMunicipal = nfseOrig.PrestadorServico.IdentificacaoPrestador.InscricaoMunicipal;
            }

            if (nfseOrig.TomadorServico != null)
            {
                infDest.Tomador = new tcDadosTomador();
                infDest.Tomador.IdentificacaoTomador = new tcIdentificacaoTomador();
                infDest.Tomador.IdentificacaoTomador.CpfCnpj = new tcCpfCnpj();
                // A Cnpj element name maps to Cnpj, and any other name maps to Cpf.
                infDest.Tomador.IdentificacaoTomador.CpfCnpj.ItemElementName = nfseOrig.TomadorServico.IdentificacaoTomador.CpfCnpj.ItemElementName == consultar_lote_rps_resposta_v03.ItemChoiceType.Cnpj ? nfsetipos.ItemChoiceType.Cnpj : nfsetipos.ItemChoiceType.Cpf;
                infDest.Tomador.IdentificacaoTomador.CpfCnpj.Item = nfseOrig.TomadorServico.IdentificacaoTomador.CpfCnpj.Item;
                infDest.Tomador.IdentificacaoTomador.InscricaoMunicipal = nfseOrig.TomadorServico.IdentificacaoTomador.InscricaoMunicipal;
                infDest.Tomador.RazaoSocial = nfseOrig.TomadorServico.RazaoSocial;
                if (nfseOrig.TomadorServico.Endereco != null)
                {
                    infDest.Tomador.Endereco = new tcEndereco();
                    infDest.Tomador.Endereco.Endereco = nfseOrig.TomadorServico.Endereco.Endereco;
                    infDest.Tomador.Endereco.Numero = nfseOrig.TomadorServico.Endereco.Numero;
                    infDest.Tomador.Endereco.Complemento = nfseOrig.TomadorServico.Endereco.Complemento;
                    infDest.Tomador.Endereco.Bairro = nfseOrig.TomadorServico.Endereco.Bairro;
                    infDest.Tomador.Endereco.CodigoMunicipioSpecified = nfseOrig.TomadorServico.Endereco.CodigoMunicipioSpecified;
                    infDest.Tomador.Endereco.CodigoMunicipio = nfseOrig.TomadorServico.Endereco.CodigoMunicipio;
                    infDest.Tomador.Endereco.Uf = nfseOrig.TomadorServico.Endereco.Uf;
                    infDest.Tomador.Endereco.CodigoPaisSpecified = false;
                    infDest.Tomador.Endereco.Cep = nfseOrig.TomadorServico.Endereco.Cep.ToString();
                }
                if (nfseOrig.TomadorServico.Contato != null)
                {
                    infDest.Tomador.Contato = new tcContato();
                    infDest.Tomador.Contato.Email = nfseOrig.TomadorServico.Contato.Email;
                    infDest.Tomador.Contato.Telefone = nfseOrig.TomadorServico.Contato.Telefone;
                }
            }

            if (nfseOrig.IntermediarioServico != null)
            {
                infDest.Intermediario = new tcDadosIntermediario();
                infDest.Intermediario.IdentificacaoIntermediario = new tcIdentificacaoIntermediario();
                infDest.Intermediario.IdentificacaoIntermediario.CpfCnpj = new tcCpfCnpj();
                // Uses the same Cnpj-or-Cpf mapping as the tomador.
                infDest.Intermediario.IdentificacaoIntermediario.CpfCnpj.ItemElementName = nfseOrig.IntermediarioServico.CpfCnpj.ItemElementName == consultar_lote_rps_resposta_v03.ItemChoiceType.Cnpj ? nfsetipos.ItemChoiceType.Cnpj : nfsetipos.ItemChoiceType.Cpf;
                infDest.Intermediario.IdentificacaoIntermediario.CpfCnpj.Item = nfseOrig.IntermediarioServico.CpfCnpj.Item;
                infDest.Intermediario.IdentificacaoIntermediario.InscricaoMunicipal = nfseOrig.IntermediarioServico.InscricaoMunicipal;
                infDest.Intermediario.RazaoSocial = nfseOrig.IntermediarioServico.RazaoSocial;
            }

            infDest.ConstrucaoCivil = null;
            infDest.RegimeEspecialTributacaoSpecified = false;
            infDest.OptanteSimplesNacional = nfseOrig.OptanteSimplesNacional;
            infDest.IncentivoFiscal = nfseOrig.IncentivadorCultural;



		}
		
		/// <summary>
		/// Unless the configuration marks this CNPJ with "s", the first Numero element in any
		/// namespace is normalized with FunGenericas.retornaNumeroNfse. A reply without Numero
		/// comes back unchanged.
		/// </summary>
		public string verificaNumeroNfse(string resp, String cnpj){
		if(FunGenericas.CarregaParamNumeroNotaPrefeitura(cnpj) == false){
				XmlDocument xmlDoc = new XmlDocument();
				// A null resolver keeps LoadXml from fetching external DTDs or entities.
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(resp);
				XmlNodeList nodes = xmlDoc.GetElementsByTagName("Numero", "*");
				if(nodes != null && nodes.Count > 0)
				{
				String rn = nodes[0].InnerText;
				String rn2 = FunGenericas.retornaNumeroNfse(rn);
				// The replacement is textual and matches only the unprefixed
				// "<Numero>value</Numero>" form. Every occurrence with the same value is
				// rewritten, not just the first.
				resp = resp.Replace("<Numero>"+rn+"</Numero>", "<Numero>"+rn2+"</Numero>");
				}
			}
			return resp;
		}

		/// <summary>
		/// Builds the common cancel response from the service reply. Success uses data from the
		/// request, failure copies the service's messages, and any exception produces a fixed E99
		/// message.
		/// </summary>
		public String ConverteCancelarNfseRespostaOrig(String respPref, BeltaroCancelarNfseEnvio envio)
		{
			String res = "";
			try
			{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			XmlNodeList nodes = null;
			xmlDoc.LoadXml(respPref);
			nodes = xmlDoc.GetElementsByTagName("Sucesso", "*");
			// "Sucesso" is compared after ToUpper, so "true" and "True" both count. The success
			// body comes from MontaRetCancelamento, which reads the request, not the reply.
			if(nodes != null && nodes.Count > 0 && nodes[0].InnerText.ToUpper().Equals("TRUE")){
			    res = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><CancelarNfseResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +MontaRetCancelamento(respPref, envio)+ "</CancelarNfseResposta>";
			} else {
				nodes = xmlDoc.GetElementsByTagName("MensagemRetorno", "*");
				String msg = "";
				foreach (XmlNode node in nodes)
              	{
					// Children are read by position: first is the code, second the message, third
					// the correction. A missing child gives an empty string.
					String cod = node.ChildNodes.Item(0) != null ? node.ChildNodes.Item(0).InnerText : "";
					String mensagem = node.ChildNodes.Item(1) != null ? node.ChildNodes.Item(1).InnerText : "";
					String correc = node.ChildNodes.Item(2) != null ? node.ChildNodes.Item(2).InnerText : "";
			    msg = msg + "<MensagemRetorno><Codigo>"+cod+"</Codigo><Mensagem>"+mensagem+"</Mensagem><Correcao>"+correc+"</Correcao></MensagemRetorno>";
				}
				res = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><CancelarNfseResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno>"+msg+"</ListaMensagemRetorno></CancelarNfseResposta>";
			}
			}
			catch
			{
				Log.WriteLine("Nota com erro 2: catch");
				// Any exception ends here, including malformed reply XML or a null part of envio,
				// and the caller gets a fixed E99 response instead.
				res = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><CancelarNfseResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno><MensagemRetorno><Codigo>E99</Codigo><Mensagem>Erro de exceção no plugin_lanronexws</Mensagem><Correcao>Verficiar Log do integrador para identificar erro.</Correcao></MensagemRetorno></ListaMensagemRetorno></CancelarNfseResposta>";
			}
			return res;
			
		}
		
		/// <summary>
		/// Builds the cancel confirmation from the first Cnpj, DataHora, Numero, InscricaoMunicipal
		/// and CodigoCancelamento in the reply, with only the municipality taken from the request.
		/// A missing element makes the [0] lookup return null, and reading InnerText then throws.
		/// </summary>
		public static String MontaRetCancelamentoV3(String respPrefeitura, BeltaroCancelarNfseEnvio envio)
		{
		
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(respPrefeitura);
				XmlNodeList nodeCnpj = xmlDoc.GetElementsByTagName("Cnpj", "*");
				XmlNodeList nodeDataHora = xmlDoc.GetElementsByTagName("DataHora", "*");
				XmlNodeList nodeNumero = xmlDoc.GetElementsByTagName("Numero", "*");
				XmlNodeList nodeInscricaoMunicipal = xmlDoc.GetElementsByTagName("InscricaoMunicipal", "*");
				XmlNodeList nodeCodigoCancelamento = xmlDoc.GetElementsByTagName("CodigoCancelamento", "*");
				// xmlns="" resets the default namespace, so the fragment does not inherit one when
				// embedded in a parent element.
				String res = "<RetCancelamento xmlns=\"\"><NfseCancelamento versao=\"2.01\"><Confirmacao><Pedido><InfPedidoCancelamento><IdentificacaoNfse><Numero>"+nodeNumero[0].InnerText+"</Numero>"
							+"<CpfCnpj><Cnpj>"+nodeCnpj[0].InnerText+"</Cnpj></CpfCnpj>"
							+"<InscricaoMunicipal>"+nodeInscricaoMunicipal[0].InnerText+"</InscricaoMunicipal>"
							+"<CodigoMunicipio>"+envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio+"</CodigoMunicipio>"
							+"</IdentificacaoNfse>"
							+"<CodigoCancelamento>"+nodeCodigoCancelamento[0].InnerText+"</CodigoCancelamento></InfPedidoCancelamento>"
							+"</Pedido><DataHora>"+nodeDataHora[0].InnerText+"</DataHora></Confirmacao></NfseCancelamento></RetCancelamento>";
			
			return res;
		}
		
		public String MontaRetCancelamento(String respPrefeitura, BeltaroCancelarNfseEnvio envio)
		{
			// Every value in the confirmation comes from the request, not from the service reply.
			String numeroNota = envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero;
			String cnpj = envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item;
			// Local clock time without an offset.
			String strDate = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");

      	    
			
			String numeroNFSe = "";
			// The number is normalized unless the configuration marks this CNPJ with "s".
			if(!CarregaParamNumeroNotaPrefeitura(cnpj))
		    {
		        numeroNFSe = retornaNumeroNfse(numeroNota);
		    }else
		    numeroNFSe = numeroNota;
		    
		    // Records the raw number before normalization in the shared field.
		    gsNumeroNota = numeroNota;
            // The cancel code is always "2" here, whatever code was requested.
            String res = "<RetCancelamento><NfseCancelamento versao=\"2.01\"><Confirmacao><Pedido><InfPedidoCancelamento><IdentificacaoNfse><Numero>"+numeroNFSe+"</Numero>"
							+"<CpfCnpj><Cnpj>"+cnpj+"</Cnpj></CpfCnpj><InscricaoMunicipal>"+envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal+"</InscricaoMunicipal>"
							+"<CodigoMunicipio>"+envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio+"</CodigoMunicipio></IdentificacaoNfse><CodigoCancelamento>2</CodigoCancelamento>"
							+"</InfPedidoCancelamento></Pedido><DataHora>"+strDate+"</DataHora></Confirmacao></NfseCancelamento></RetCancelamento>";
			
			return res;
		}
		
		/// <summary>
		/// Builds a CompNfse fragment from the first matching elements of a service reply. Empty
		/// RPS fields get defaults, and dates are padded to full date-time form. CodigoVerificacao
		/// and at least one Numero must exist, or the [0] lookups throw.
		/// </summary>
		public String MontaCompNfse(String respPrefeitura, String cnpj)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(respPrefeitura);
			// Takes the first Numero in document order, whichever element it belongs to.
			XmlNodeList nodeNumero = xmlDoc.GetElementsByTagName("Numero", "*");
			
			XmlNodeList nodeIdentificacaoRps = xmlDoc.GetElementsByTagName("IdentificacaoRps", "*");
			XmlNodeList nodeInfDeclaracaoPrestacaoServico = xmlDoc.GetElementsByTagName("InfDeclaracaoPrestacaoServico", "*");
			XmlNodeList nodeDataEmissaoRps = xmlDoc.GetElementsByTagName("DataEmissaoRps", "*");
			
			XmlNodeList nodeOptanteSimpNacional = xmlDoc.GetElementsByTagName("OptanteSimplesNacional", "*");
			
			XmlNodeList nodeNfseSubstituidora = xmlDoc.GetElementsByTagName("NfseSubstituidora", "*");
			
			// Reads the first IdentificacaoRps children by position: 0 is number, 1 is series, 2
			// is type. Missing nodes give empty strings, which later default to "0", "0" and "1".
			String numeroRps 			= nodeIdentificacaoRps != null && nodeIdentificacaoRps.Count > 0 ? nodeIdentificacaoRps[0].ChildNodes[0].InnerText : "";
			String serie 				= nodeIdentificacaoRps != null && nodeIdentificacaoRps.Count > 0 ? nodeIdentificacaoRps[0].ChildNodes[1].InnerText : "";
			String tipoRps 				= nodeIdentificacaoRps != null && nodeIdentificacaoRps.Count > 0 ? nodeIdentificacaoRps[0].ChildNodes[2].InnerText : "";
			String dataEmissao 			= "";
			
			String numeroNFSe = "";
			if(!CarregaParamNumeroNotaPrefeitura(cnpj))
		    {
		        numeroNFSe = retornaNumeroNfse(nodeNumero[0].InnerText);
		    }else
		    numeroNFSe = nodeNumero[0].InnerText;
		    
		    // Records the raw number before normalization in the shared field.
		    gsNumeroNota = nodeNumero[0].InnerText;
			
			if(nodeInfDeclaracaoPrestacaoServico != null && nodeInfDeclaracaoPrestacaoServico.Count > 0) {
				// The second child of the declaration is taken as the RPS date. A standalone
				// DataEmissaoRps is used only when no declaration exists.
				dataEmissao = nodeInfDeclaracaoPrestacaoServico[0].ChildNodes[1].InnerText;
			} else if(nodeDataEmissaoRps != null && nodeDataEmissaoRps.Count > 0) {
				dataEmissao = nodeDataEmissaoRps[0].InnerText;
			}
			
			String incFiscal = "2"; // não é incentivador
			
			XmlNodeList nodeDataEmissao 		= xmlDoc.GetElementsByTagName("DataEmissao", "*");
			XmlNodeList nodeCodigoVerificacao 	= xmlDoc.GetElementsByTagName("CodigoVerificacao", "*");
			
			String dataEmissaoNota 				= "";
			if(nodeDataEmissao != null && nodeDataEmissao.Count > 0)
				dataEmissaoNota = nodeDataEmissao[0].InnerText;
			
			// Lengths 16 to 18 get seconds appended, for example "yyyy-MM-ddTHH:mm" (16) becomes
			// 19 characters.
			if(dataEmissaoNota.Length>15 && dataEmissaoNota.Length<19)
				dataEmissaoNota += ":00";
			

			// Without an RPS date, the note date is used instead.
			if(dataEmissao.Equals(""))
				dataEmissao = dataEmissaoNota;
			// Short values get midnight appended, so "yyyy-MM-dd" becomes "yyyy-MM-ddT00:00:00".
			// This runs first, so such a result (19) skips the next check.
			if(dataEmissao.Length < 12)
				dataEmissao += "T00:00:00";
			
			// Lengths 16 to 18 without a "T" keep only the first 10 characters plus midnight,
			// dropping the time. With a "T" they stay unchanged, without the seconds padding the
			// note date got.
			if(dataEmissao.Length>15 && dataEmissao.Length<19)
			{
				if(!dataEmissao.Contains("T"))
				{
				    dataEmissao = dataEmissao.Substring(0, 10) + "T00:00:00";
				}
			}
			
			
        			
		 // Values are inserted as text with no escaping. Competencia below reuses the RPS date.
		 String resp = "<CompNfse><Nfse versao=\"2.00\"><InfNfse><Numero>"+numeroNFSe+"</Numero><CodigoVerificacao>" + nodeCodigoVerificacao[0].InnerText + "</CodigoVerificacao>" +
			"<DataEmissao>"+dataEmissaoNota+"</DataEmissao>";
			
			
			
		 // NfseSubstituida appears only when the reply has NfseSubstituidora.
		 if(nodeNfseSubstituidora != null && nodeNfseSubstituidora.Count > 0){
                resp += "<NfseSubstituida>"+nodeNfseSubstituidora[0].InnerText+"</NfseSubstituida>"; 
	    }
            
            resp += "<DeclaracaoPrestacaoServico><InfDeclaracaoPrestacaoServico><Rps><IdentificacaoRps><Numero>"+(numeroRps.Trim() != "" ? numeroRps : "0")+"</Numero><Serie>"+(serie.Trim() != "" ? serie : "0")+"</Serie>" +
			"<Tipo>"+(tipoRps.Trim() != "" ? tipoRps : "1")+"</Tipo></IdentificacaoRps><DataEmissao>"+dataEmissao+"</DataEmissao><Status>1</Status></Rps><Competencia>"+dataEmissao+"</Competencia>";
			
		   if(nodeOptanteSimpNacional != null && nodeOptanteSimpNacional.Count > 0)
				resp +=  "<OptanteSimplesNacional>"+nodeOptanteSimpNacional[0].InnerText+"</OptanteSimplesNacional>";
			
            // Always "2", the value set in incFiscal.
            resp += "<IncentivoFiscal>"+incFiscal+"</IncentivoFiscal>";	
             			
			resp += "</InfDeclaracaoPrestacaoServico></DeclaracaoPrestacaoServico></InfNfse></Nfse></CompNfse>";
				
			return resp;
		
		}

		/// <summary>
		/// Returns true only when integrador_nfse.xml has numeroNotaPrefeitura "s" for this CNPJ;
		/// callers then keep NFS-e numbers unchanged. The file is reloaded on every call.
		/// </summary>
		public static Boolean CarregaParamNumeroNotaPrefeitura(String cnpj)
		{
		    XmlDocument doc = new XmlDocument();
    	    // A relative path, resolved against the current working directory. A missing or
    	    // malformed file throws.
    	    doc.Load("integrador_nfse.xml");
    
            // The second top-level node, which is the root element when the file starts with an
            // XML declaration.
            XmlNode node = doc.FirstChild.NextSibling;
    
            String numeroNotapref = "";
            XmlNode n;
            foreach(XmlNode n1 in node)
            {
                n = n1.FirstChild;
                // Each company entry's first child holds its CNPJ, and the following siblings are
                // scanned for numeroNotaPrefeitura. If several entries match, the last one wins.
                if (n.InnerText.Equals(cnpj)) { 
                    n = n.NextSibling;
                    while (n != null) { //Buscando primeiro na configuração da empresa
                        if (n.LocalName.Equals("numeroNotaPrefeitura")) 
                            numeroNotapref = n.InnerText;
                        n = n.NextSibling;
                    }
                }  
            }
            // Only an exact lowercase "s" counts. An absent setting gives false.
            return (numeroNotapref.Equals("s"))? true:false;
		}

		/// <summary>
		/// Normalizes an NFS-e number to plain digits without leading zeros. Null or empty gives
		/// "0".
		/// </summary>
		public static String retornaNumeroNfse(String numeroNfse)
		{
		   int result = 0;
		    // A trimmed length over 11 drops the first four characters before parsing as long. For
		    // example, "000100000123" becomes "00000123" and then "123".
		    if(numeroNfse != null && numeroNfse.Trim().Length>11){
                numeroNfse = long.Parse(numeroNfse.Substring(4)).ToString();
            }
    		if((numeroNfse != null) && (numeroNfse != "")){
              // If int.Parse fails, it retries without the first character, so "X123" gives 123
              // and "2147483648" gives 147483648. If the retry also fails, the exception leaves
              // the method.
              try{
                result = int.Parse(numeroNfse);
              }catch{
                result = int.Parse(numeroNfse.Substring(1));
              }
    		}	
	        // Null or empty input never enters the parse, so the result is "0".
	        return result.ToString();
		} 
	}
}
