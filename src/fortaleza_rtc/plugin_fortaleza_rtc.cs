/*
 * Carries out the plug-in's calls to the Fortaleza GINFES v3 service. Each public Beltaro method
 * logs its name and version, converts the incoming envelope into the prefeitura's layout, sends it
 * through ChamaPrefeitura and puts the answer in resposta. ChamaPrefeitura serializes the request
 * with Serializa and logs it. It then picks a proxy from ambiente, points it at url and runs the
 * delegate that names the SOAP operation, and finally logs and returns the raw reply. The query
 * methods rebuild an ABRASF answer with MontaResposta, lot sending deserializes the reply into the
 * v03 response class, and cancellation hands the raw reply to ConverteCancelarNfseRespostaOrig.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Xml.Serialization;
using Funcoes;
using nfsecomum;
using nfsetipos;

namespace plugins
{
    public partial class plugin_fortaleza_rtc
    {
        public void BeltaroEnviarLoteRps(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            Log.WriteLine("plugin_fortaleza_rtc BeltaroEnviarLoteRps " + VersaoFormatada());

            // Every call except CancelarNfse passes CABECALHO as the first SOAP argument and the
            // serialized request as the second.
            string respPref = ChamaPrefeitura("LOTE", ConverteEnviarLoteRpsEnvio(envio), envio.Ambiente, url, certificado, (servico, xml) => servico.RecepcionarLoteRpsV3(CABECALHO, xml));

            XmlSerializer ser = new XmlSerializer(typeof(enviar_lote_rps_resposta_v03.EnviarLoteRpsResposta));
            enviar_lote_rps_resposta_v03.EnviarLoteRpsResposta orig = (enviar_lote_rps_resposta_v03.EnviarLoteRpsResposta)ser.Deserialize(new StringReader(respPref));
            EnviarLoteRpsResposta dest = ConverteEnviarLoteRpsResposta(orig);
            // Only a reply carrying Protocolo gets Items replaced with NumeroLote, DataRecebimento
            // and Protocolo. The two arrays are parallel, so an entry added to one needs its name
            // at the same index in the other. A reply with ListaMensagemRetorno keeps what
            // ConverteEnviarLoteRpsResposta produced.
            if (orig.ItemElementName == enviar_lote_rps_resposta_v03.ItemChoiceType.Protocolo)
            {
                dest.Items = new object[] { orig.NumeroLote, orig.DataRecebimento, orig.Item };
                dest.ItemsElementName = new ItemsChoiceType3[] { ItemsChoiceType3.NumeroLote, ItemsChoiceType3.DataRecebimento, ItemsChoiceType3.Protocolo };
            }
            resposta = Serializa(dest);
        }

        public void BeltaroConsultarLoteRps(BeltaroConsultarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            Log.WriteLine("plugin_fortaleza_rtc BeltaroConsultarLoteRps " + VersaoFormatada());

            string respPref = ChamaPrefeitura("CONSULTA LOTE", ConverteConsultarLoteRpsEnvio(envio.ConsultarLoteRpsEnvio), envio.Ambiente, url, certificado, (servico, xml) => servico.ConsultarLoteRpsV3(CABECALHO, xml));
            // The cnpj given to MontaResposta is the Prestador's CpfCnpj Item, so the envelope
            // must carry Prestador with CpfCnpj or this line throws NullReferenceException.
            resposta = MontaResposta("ConsultarLoteRpsResposta", "ListaNfse", respPref, envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item);
        }

        public void BeltaroConsultarNfsePorRps(BeltaroConsultarNfseRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            Log.WriteLine("plugin_fortaleza_rtc BeltaroConsultarNfsePorRps " + VersaoFormatada());

            string respPref = ChamaPrefeitura("CONSULTA RPS", ConverteConsultarNfseRpsEnvio(envio.ConsultarNfseRpsEnvio), envio.Ambiente, url, certificado, (servico, xml) => servico.ConsultarNfsePorRpsV3(CABECALHO, xml));
            // A null lista places each CompNfse directly under the root, with no ListaNfse
            // wrapper.
            resposta = MontaResposta("ConsultarNfseRpsResposta", null, respPref, envio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item);
        }

        public void BeltaroConsultarNfsePorFaixa(BeltaroConsultarNfseFaixaEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            Log.WriteLine("plugin_fortaleza_rtc BeltaroConsultarNfsePorFaixa " + VersaoFormatada());

            string respPref = ChamaPrefeitura("CONSULTA NFSE", ConverteConsultarNfseEnvio(envio.ConsultarNfseFaixaEnvio), envio.Ambiente, url, certificado, (servico, xml) => servico.ConsultarNfseV3(CABECALHO, xml));
            resposta = MontaResposta("ConsultarNfseFaixaResposta", "ListaNfse", respPref, envio.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.Item);
        }

        public void BeltaroCancelarNfse(BeltaroCancelarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            Log.WriteLine("plugin_fortaleza_rtc BeltaroCancelarNfse " + VersaoFormatada());

            string respPref = ChamaPrefeitura("CANCELAMENTO", ConverteCancelarNfseEnvio(envio.CancelarNfseEnvio), envio.Ambiente, url, certificado, (servico, xml) => servico.CancelarNfse(xml));
            resposta = ConverteCancelarNfseRespostaOrig(respPref, envio);
        }

        private string ChamaPrefeitura(string operacao, object envioServ, string ambiente, string url, X509Certificate2 certificado, Func<proxy_fortaleza.ServiceGinfesImplServiceService, string, string> chamada)
        {
            string xml = Serializa(envioServ);
            Log.WriteLine("ENVIO " + operacao + "\r\n" + xml);

            // ambiente must not be null, and any value other than p selects the proxyh_fortaleza
            // type.
            proxy_fortaleza.ServiceGinfesImplServiceService servico = ambiente.Equals("p") ? new proxy_fortaleza.ServiceGinfesImplServiceService() : new proxyh_fortaleza.ServiceGinfesImplServiceService();
            servico.Url = url;
            // The client certificate is attached only when url begins with https, and that test is
            // case-sensitive.
            if (url.StartsWith("https"))
            {
                servico.ClientCertificates.Add(certificado);
            }
            string respPref = chamada(servico, xml);

            Log.WriteLine("RESPOSTA " + operacao + "\r\n" + respPref);
            return respPref;
        }

        private static string Serializa(object obj)
        {
            // The stream starts with a capacity of 512000 bytes and grows if needed. The
            // serializer's output, XML declaration included, is read back into a buffer of the
            // written length and decoded as UTF-8.
            Stream ms = new MemoryStream(512000);
            // The serializer is built from the runtime type of obj, so a null obj throws here.
            XmlSerializer ser = new XmlSerializer(obj.GetType());
            ser.Serialize(ms, obj);
            ms.Seek(0, SeekOrigin.Begin);
            byte[] buf = new byte[ms.Length];
            ms.Read(buf, 0, (int)(ms.Length));
            return System.Text.Encoding.UTF8.GetString(buf);
        }

        /// <summary>
        /// Monta a resposta ABRASF com um CompNfse para cada NFS-e da resposta da prefeitura, ou com as mensagens de retorno.
        /// </summary>
        private string MontaResposta(string raiz, string lista, string respPref, string cnpj)
        {
            XmlDocument doc = FunGenericas.CriaXmlDocument(respPref);
            // The wildcard namespace matches CompNfse elements in any namespace, wherever they sit
            // in the reply.
            XmlNodeList compNfse = doc.GetElementsByTagName("CompNfse", "*");
            string corpo = "";
            foreach (XmlNode comp in compNfse)
            {
                corpo += MontaCompNfse(comp.OuterXml, cnpj);
            }
            // With no CompNfse, the body becomes the converted MensagemRetorno list, which is
            // empty when the reply has neither element. With two CompNfse and lista set to
            // ListaNfse, the body is a ListaNfse element wrapping both converted elements in reply
            // order.
            if (compNfse.Count == 0)
            {
                corpo = "<ListaMensagemRetorno>" + FunGenericas.ConverteListaMensagemRetorno(doc.GetElementsByTagName("MensagemRetorno", "*")) + "</ListaMensagemRetorno>";
            }
            else if (lista != null)
            {
                corpo = "<" + lista + ">" + corpo + "</" + lista + ">";
            }
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><" + raiz + " xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" + corpo + "</" + raiz + ">";
        }
    }
}
