// The integrator's part, in its shortest form: reads the ERP's envelope, calls the plug-in through
// IPluginSolucao and prints the answer the integrator hands back to the ERP.
using System;
using System.IO;
using System.Xml.Serialization;
using nfsecomum;
using nfsetipos;

namespace integrador
{
    public static class Program
    {
        /// <summary>
        /// Returns 2 with a usage line on standard error when no operation is given. Otherwise it
        /// prints what Executa returns and returns 0, and an exception from Executa or the plug-in
        /// is not caught here.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("uso: integrador.exe <versao|urls|enviar|sincrono|consultarlote|consultarrps|consultarnfse|cancelar> [envelope.xml] [url]");
                return 2;
            }
            // The envelope path defaults to null and the URL to an empty string when their
            // arguments are missing, so versao and urls run with the operation name alone.
            Console.WriteLine(Executa(args[0], args.Length > 1 ? args[1] : null, args.Length > 2 ? args[2] : ""));
            return 0;
        }

        public static string Executa(string operacao, string envelope, string url)
        {
            // The plug-in is reached only through IPluginSolucao, and every call below passes null
            // as the certificate.
            IPluginSolucao plugin = new plugins.plugin_fortaleza_rtc();
            string resposta = "", homologacao = "";
            switch (operacao)
            {
                case "versao":
                    plugin.Versao(ref resposta);
                    break;
                case "urls":
                    plugin.RetornaURLs(ref resposta, ref homologacao);
                    // Both strings filled by RetornaURLs are printed, the second on its own line.
                    resposta += Environment.NewLine + homologacao;
                    break;
                case "enviar":
                    plugin.BeltaroEnviarLoteRps(Le<BeltaroEnviarLoteRpsEnvio>(envelope), url, null, ref resposta);
                    break;
                case "sincrono":
                    plugin.BeltaroEnviarLoteRpsSincrono(Le<BeltaroEnviarLoteRpsEnvio>(envelope), url, null, 3, 1, ref resposta);
                    break;
                case "consultarlote":
                    plugin.BeltaroConsultarLoteRps(Le<BeltaroConsultarLoteRpsEnvio>(envelope), url, null, ref resposta);
                    break;
                case "consultarrps":
                    plugin.BeltaroConsultarNfsePorRps(Le<BeltaroConsultarNfseRpsEnvio>(envelope), url, null, ref resposta);
                    break;
                case "consultarnfse":
                    plugin.BeltaroConsultarNfsePorFaixa(Le<BeltaroConsultarNfseFaixaEnvio>(envelope), url, null, ref resposta);
                    break;
                case "cancelar":
                    plugin.BeltaroCancelarNfse(Le<BeltaroCancelarNfseEnvio>(envelope), url, null, ref resposta);
                    break;
                default:
                    // An unknown operation name throws instead of printing an empty answer.
                    throw new ArgumentException("operação desconhecida: " + operacao);
            }
            return resposta;
        }

        /// <summary>
        /// Opens the file at the given path and deserializes it as T, with a new XmlSerializer on
        /// each call. A null path throws, so every operation that reads an envelope needs the
        /// second argument. The using block closes the file even when deserialization fails.
        /// </summary>
        public static T Le<T>(string envelope)
        {
            using (StreamReader leitor = new StreamReader(envelope))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(leitor);
            }
        }
    }
}
