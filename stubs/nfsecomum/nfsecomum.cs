// Stand-in for the integrator's shared library nfsecomum (the host program's, not this project's):
// the plug-in interface the host calls and the helpers the plug-ins use.
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using nfsetipos;

namespace nfsecomum
{
    public interface IPluginSolucao
    {
        void Versao(ref string versao);
        void RetornaURLs(ref string producao, ref string homologacao);
        void BeltaroEnviarLoteRps(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
        void BeltaroEnviarLoteRpsSincrono(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, int tentativas, int intervalo, ref string resposta);
        void BeltaroConsultarLoteRps(BeltaroConsultarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
        void BeltaroConsultarNfsePorRps(BeltaroConsultarNfseRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
        void BeltaroConsultarNfsePorFaixa(BeltaroConsultarNfseFaixaEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
        void BeltaroCancelarNfse(BeltaroCancelarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
    }

    public static class Log
    {
        private static readonly object trava = new object();

        public static void WriteLine(string texto)
        {
            lock (trava)
            {
                File.AppendAllText("integrador_nfse.log", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + texto + Environment.NewLine);
            }
        }
    }

    public static class Rotinas
    {
        public static string LoteNaoProcessado()
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><ConsultarLoteRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno><MensagemRetorno><Codigo>E92</Codigo><Mensagem>Lote ainda não processado pela prefeitura.</Mensagem><Correcao>Consulte o lote novamente mais tarde.</Correcao></MensagemRetorno></ListaMensagemRetorno></ConsultarLoteRpsResposta>";
        }
    }

    public static class enumErros
    {
        public enum CodigosErroCancelamento
        {
            EZZZCANCEL
        }
    }
}
