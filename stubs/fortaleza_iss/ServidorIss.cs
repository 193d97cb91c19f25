// Stand-in for Fortaleza's ISS web service ServiceGinfesImplService (GINFES v3 over SOAP 1.1), which cannot
// be reached from here: an HttpListener on 127.0.0.1 that keeps lotes and NFS-e in memory and answers the
// operations the plug-in calls with GINFES v3 XML, unprefixed, in the default namespace.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace fortaleza_iss
{
    public class ServidorIss
    {
        private const string TIPOS = "http://www.ginfes.com.br/tipos_v03.xsd";

        private class Lote
        {
            public string Cnpj, NumeroLote;
            public int Situacao;
            public List<string> Mensagens = new List<string>();
            public List<Nota> Notas = new List<Nota>();
        }

        private class Nota
        {
            public string Cnpj, Numero, Rps;
            public XmlElement InfNfse;
            public bool Cancelada;
        }

        private readonly HttpListener ouvinte = new HttpListener();
        private readonly XmlDocument banco = new XmlDocument();
        private readonly Dictionary<string, Lote> lotes = new Dictionary<string, Lote>();
        private readonly List<Nota> notas = new List<Nota>();
        private int ultimoProtocolo, ultimaNota;

        /// <summary>Os dados de cada pedido recebido, na ordem de chegada.</summary>
        public readonly List<string> Recebidos = new List<string>();

        public static void Main(string[] args)
        {
            string prefixo = args.Length > 0 ? args[0] : "http://127.0.0.1:8089/grpfor-iss/ServiceGinfesImplService/";
            new ServidorIss().Inicia(prefixo);
            Console.WriteLine("fortaleza_iss atendendo em " + prefixo);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Inicia(string prefixo)
        {
            ouvinte.Prefixes.Add(prefixo);
            ouvinte.Start();
            new Thread(Atende) { IsBackground = true }.Start();
        }

        public void Para()
        {
            ouvinte.Close();
        }

        private void Atende()
        {
            while (ouvinte.IsListening)
            {
                HttpListenerContext contexto;
                try
                {
                    contexto = ouvinte.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Responde(contexto);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    contexto.Response.StatusCode = 500;
                    contexto.Response.Close();
                }
            }
        }

        private void Responde(HttpListenerContext contexto)
        {
            XmlDocument soap = new XmlDocument();
            soap.Load(contexto.Request.InputStream);
            XmlNode operacao = soap.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0].FirstChild;
            // arg1 (dados) depois do cabeçalho; CancelarNfse só tem arg0
            string retorno = Executa(operacao.LocalName, operacao.LastChild.InnerText);
            string corpo = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><"
                + operacao.LocalName + "Response xmlns=\"" + operacao.NamespaceURI + "\"><return xmlns=\"\">" + SecurityElement.Escape(retorno)
                + "</return></" + operacao.LocalName + "Response></soap:Body></soap:Envelope>";
            byte[] bytes = Encoding.UTF8.GetBytes(corpo);
            contexto.Response.ContentType = "text/xml; charset=utf-8";
            contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
            contexto.Response.Close();
        }

        protected virtual string Executa(string operacao, string dados)
        {
            // RecepcionarLoteRpsV3 -> EnviarLoteRpsResposta em servico_enviar_lote_rps_resposta_v03.xsd, e assim por diante
            Recebidos.Add(dados);
            string servico = operacao.Replace("V3", "").Replace("Recepcionar", "Enviar").Replace("Por", "");
            XmlDocument resposta = new XmlDocument();
            XmlElement raiz = resposta.CreateElement(servico + "Resposta", "http://www.ginfes.com.br/servico_" + Regex.Replace(servico, "(?<=.)([A-Z])", "_$1").ToLower() + "_resposta_v03.xsd");
            resposta.AppendChild(raiz);

            XmlDocument envio = new XmlDocument();
            try
            {
                // Only well-formedness is checked before the request is used. The GINFES service
                // also validates each request against its XML Schema and checks the XML digital
                // signature the prestador must apply. This stub does neither, so an unsigned or
                // schema-invalid lote is accepted as long as it parses.
                envio.LoadXml(dados.TrimStart('\uFEFF'));
            }
            catch (XmlException e)
            {
                Mensagens(raiz, "E160", "Arquivo em desacordo com o XML Schema: " + e.Message, "Envie um XML bem formado.");
                return resposta.OuterXml;
            }

            XmlElement pedido = envio.DocumentElement;
            string cnpj = Valor(pedido, "Prestador", "Cnpj");
            switch (operacao)
            {
                case "RecepcionarLoteRpsV3":
                    RecebeLote(No(pedido, "LoteRps"), raiz);
                    break;
                case "ConsultarSituacaoLoteRpsV3":
                case "ConsultarLoteRpsV3":
                    Lote lote;
                    if (!lotes.TryGetValue(Valor(pedido, "Protocolo"), out lote) || lote.Cnpj != cnpj)
                        Mensagens(raiz, "E86", "Protocolo não encontrado para o prestador.", "Informe o protocolo recebido no envio do lote.");
                    else if (operacao == "ConsultarSituacaoLoteRpsV3")
                    {
                        Filho(raiz, "NumeroLote", lote.NumeroLote);
                        Filho(raiz, "Situacao", lote.Situacao.ToString());
                    }
                    else if (lote.Situacao == 3)
                        Mensagens(raiz, lote.Mensagens.ToArray());
                    else
                        ListaNfse(raiz, lote.Notas);
                    break;
                case "ConsultarNfsePorRpsV3":
                    Nota nota = notas.Find(n => n.Cnpj == cnpj && n.Rps == Rps(No(pedido, "IdentificacaoRps")));
                    if (nota == null)
                        Mensagens(raiz, "E10", "RPS não encontrado para o prestador.", "Informe um RPS já convertido em NFS-e.");
                    else
                        CompNfse(raiz, nota);
                    break;
                case "ConsultarNfseV3":
                    List<Nota> encontradas = notas.FindAll(n => n.Cnpj == cnpj && n.Numero == Valor(pedido, "NumeroNfse"));
                    if (encontradas.Count == 0)
                        Mensagens(raiz, "E78", "NFS-e não encontrada para o prestador.", "Informe o número de uma NFS-e emitida.");
                    else
                        ListaNfse(raiz, encontradas);
                    break;
                case "CancelarNfse":
                    XmlElement identificacao = No(No(No(pedido, "Pedido"), "InfPedidoCancelamento"), "IdentificacaoNfse");
                    Nota cancelar = notas.Find(n => n.Cnpj == Valor(identificacao, "Cnpj") && n.Numero == Valor(identificacao, "Numero"));
                    Filho(raiz, "Sucesso", (cancelar != null && !cancelar.Cancelada) ? "true" : "false");
                    if (cancelar == null)
                        Mensagens(raiz, "E79", "NFS-e não encontrada para o prestador.", "Informe o número de uma NFS-e emitida.");
                    else if (cancelar.Cancelada)
                        Mensagens(raiz, "E80", "NFS-e já cancelada.", "Informe uma NFS-e não cancelada.");
                    else
                    {
                        cancelar.Cancelada = true;
                        Filho(raiz, "DataHora", DateTime.Now.ToString("s"));
                    }
                    break;
            }
            return resposta.OuterXml;
        }

        private void RecebeLote(XmlElement loteRps, XmlElement raiz)
        {
            List<XmlElement> listaRps = new List<XmlElement>();
            if (No(loteRps, "ListaRps") != null)
            {
                foreach (XmlNode rps in No(loteRps, "ListaRps").ChildNodes)
                    listaRps.Add(No(rps, "InfRps"));
            }
            int quantidade;
            if (Valor(loteRps, "Cnpj") == "")
            {
                Mensagens(raiz, "E46", "CNPJ do prestador não informado.", "Informe o Cnpj do lote.");
                return;
            }
            if (!int.TryParse(Valor(loteRps, "QuantidadeRps"), out quantidade) || quantidade != listaRps.Count)
            {
                Mensagens(raiz, "E69", "Quantidade de RPS diferente da informada no lote.", "Informe em QuantidadeRps o número de RPS do lote.");
                return;
            }

            Lote lote = new Lote { Cnpj = Valor(loteRps, "Cnpj"), NumeroLote = Valor(loteRps, "NumeroLote") };
            List<string> recebidos = new List<string>();
            foreach (XmlElement inf in listaRps)
            {
                string rps = Rps(No(inf, "IdentificacaoRps"));
                if (recebidos.Contains(rps) || notas.Exists(n => n.Cnpj == lote.Cnpj && n.Rps == rps))
                    lote.Mensagens.AddRange(new[] { "E10", "RPS " + rps + " já informado.", "Envie um RPS ainda não convertido em NFS-e." });
                if (Decimal(Valor(inf, "Servico", "Valores", "ValorServicos")) <= 0)
                    lote.Mensagens.AddRange(new[] { "E33", "RPS " + rps + ": valor dos serviços deve ser maior que zero.", "Informe ValorServicos maior que zero." });
                recebidos.Add(rps);
            }
            // The lote is processed as soon as it arrives, so a later ConsultarSituacaoLoteRpsV3
            // only ever sees Situacao 3 or 4. The GINFES service processes lotes asynchronously
            // and can answer 2 (não processado) for some time; this stub never returns that.
            lote.Situacao = lote.Mensagens.Count > 0 ? 3 : 4;
            if (lote.Situacao == 4)
            {
                foreach (XmlElement inf in listaRps)
                    lote.Notas.Add(GeraNota(lote.Cnpj, inf));
                notas.AddRange(lote.Notas);
            }

            string protocolo = (++ultimoProtocolo).ToString();
            lotes[protocolo] = lote;
            Filho(raiz, "NumeroLote", lote.NumeroLote);
            Filho(raiz, "DataRecebimento", DateTime.Now.ToString("s"));
            Filho(raiz, "Protocolo", protocolo);
        }

        private Nota GeraNota(string cnpj, XmlElement rps)
        {
            Nota nota = new Nota { Cnpj = cnpj, Numero = (++ultimaNota).ToString(), Rps = Rps(No(rps, "IdentificacaoRps")) };
            XmlElement inf = nota.InfNfse = banco.CreateElement("InfNfse", TIPOS);
            Filho(inf, "Numero", nota.Numero);
            Filho(inf, "CodigoVerificacao", Guid.NewGuid().ToString("N").Substring(0, 9).ToUpper());
            Filho(inf, "DataEmissao", DateTime.Now.ToString("s"));
            Copia(inf, rps, "IdentificacaoRps");
            string dataEmissao = Valor(rps, "DataEmissao");
            Filho(inf, "DataEmissaoRps", dataEmissao.Substring(0, Math.Min(10, dataEmissao.Length)));
            Copia(inf, rps, "NaturezaOperacao");
            Copia(inf, rps, "RegimeEspecialTributacao");
            Copia(inf, rps, "OptanteSimplesNacional");
            Copia(inf, rps, "IncentivadorCultural");
            Filho(inf, "Competencia", dataEmissao);

            XmlElement valores = No(Copia(inf, rps, "Servico"), "Valores");
            XmlElement valorIss = No(valores, "ValorIss") ?? (XmlElement)valores.InsertAfter(banco.CreateElement("ValorIss", TIPOS), No(valores, "IssRetido"));
            valorIss.InnerText = Math.Round(Decimal(Valor(valores, "BaseCalculo")) * Decimal(Valor(valores, "Aliquota")), 2).ToString("0.00", CultureInfo.InvariantCulture);

            Copia(Filho(inf, "PrestadorServico"), rps, "Prestador", "IdentificacaoPrestador");
            Copia(inf, rps, "Tomador", "TomadorServico");
            return nota;
        }

        private static void ListaNfse(XmlElement raiz, List<Nota> lista)
        {
            XmlElement listaNfse = Filho(raiz, "ListaNfse");
            foreach (Nota nota in lista)
                CompNfse(listaNfse, nota);
        }

        private static void CompNfse(XmlElement pai, Nota nota)
        {
            XmlElement comp = (XmlElement)pai.AppendChild(pai.OwnerDocument.CreateElement("CompNfse", TIPOS));
            Filho(comp, "Nfse").AppendChild(pai.OwnerDocument.ImportNode(nota.InfNfse, true));
        }

        private static void Mensagens(XmlElement raiz, params string[] mensagens)
        {
            XmlElement lista = (XmlElement)raiz.AppendChild(raiz.OwnerDocument.CreateElement("ListaMensagemRetorno", TIPOS));
            for (int i = 0; i < mensagens.Length; i += 3)
            {
                XmlElement mensagem = Filho(lista, "MensagemRetorno");
                Filho(mensagem, "Codigo", mensagens[i]);
                Filho(mensagem, "Mensagem", mensagens[i + 1]);
                Filho(mensagem, "Correcao", mensagens[i + 2]);
            }
        }

        private static XmlElement Filho(XmlElement pai, string nome, string texto = null)
        {
            XmlElement filho = pai.OwnerDocument.CreateElement(nome, pai.NamespaceURI);
            if (texto != null)
                filho.InnerText = texto;
            pai.AppendChild(filho);
            return filho;
        }

        private static XmlElement Copia(XmlElement destino, XmlElement origem, string nome, string novoNome = null)
        {
            XmlElement de = No(origem, nome);
            if (de == null)
                return null;
            XmlElement para = Filho(destino, novoNome ?? nome);
            foreach (XmlNode filho in de.ChildNodes)
                para.AppendChild(destino.OwnerDocument.ImportNode(filho, true));
            return para;
        }

        private static XmlElement No(XmlNode pai, string nome)
        {
            if (pai != null)
            {
                foreach (XmlNode filho in pai.ChildNodes)
                    if (filho.LocalName == nome)
                        return (XmlElement)filho;
            }
            return null;
        }

        private static string Valor(XmlNode pai, params string[] caminho)
        {
            foreach (string nome in caminho)
                pai = No(pai, nome);
            return pai == null ? "" : pai.InnerText.Trim();
        }

        private static string Rps(XmlElement identificacao)
        {
            return Valor(identificacao, "Numero") + "/" + Valor(identificacao, "Serie") + "/" + Valor(identificacao, "Tipo");
        }

        private static decimal Decimal(string valor)
        {
            decimal numero;
            return decimal.TryParse(valor, NumberStyles.Number, CultureInfo.InvariantCulture, out numero) ? numero : 0;
        }
    }
}
