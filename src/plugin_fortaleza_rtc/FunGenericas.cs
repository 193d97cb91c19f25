/*
 * Static helpers for an NFS-e integration plugin. They read per-CNPJ settings from
 * integrador_nfse.xml, find named complement values in a lot-send request, rebuild city response
 * XML into CompNfse and CancelarNfseResposta strings, and provide small string, number, hashing
 * and AES utilities. The config readers reload the file on every call and walk the second
 * top-level node, whose children are client entries keyed by their first child's text. The
 * MontaCompNfse overloads and VerificaNumeroNfseParam read the numeroNotaPrefeitura setting to
 * decide whether the city's note number is kept as-is or shortened by retornaNumeroNfse. Crip and
 * Descrip wrap the nested CriptografaAES class, which uses the class-level bIV array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using nfsetipos;
using nfsecomum;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Funcoes {
   /// <summary>
   /// Holds no instance state; apart from the config file, the log and the clock in
   /// NumeroNotaPadraoAbrasf, results depend only on the arguments.
   /// </summary>
   public static class FunGenericas {
      /// <summary>
      /// Método para carregar parametro que define se irá ser usado o número da nota da prefeitura ou o número da nota recebido
      /// </summary>
      public static bool CarregaParamNumeroNotaPrefeitura(string cnpj) {
         // The file is reloaded on every call, so edits to it take effect on the next call without
         // a restart.
         XmlDocument xmlDoc = new XmlDocument();
         // A relative path resolves against the process's current directory; a missing or
         // malformed file throws here, and this method has no catch, so the caller sees the
         // exception.
         xmlDoc.Load("integrador_nfse.xml");
         // Requires exactly one node, normally the XML declaration, before the element that holds
         // the client entries; otherwise a different node is walked.
         XmlNode rootChave = xmlDoc.FirstChild.NextSibling;
         string param = "";
         //procura cnpj no integrador
         foreach (XmlNode cliente in rootChave) {
            // Each client entry must have at least one child, and that first child's text is
            // compared to the cnpj exactly and case-sensitively.
            XmlNode child = cliente.FirstChild;
            if (child.InnerText.Equals(cnpj)) {
               child = child.NextSibling;
               while (child != null) {
                  // The loops never break, so if the tag repeats, or several entries share the
                  // CNPJ, the last occurrence in file order wins.
                  if (child.LocalName.Equals("numeroNotaPrefeitura"))
                     param = child.InnerText;
                  child = child.NextSibling;
               }
            }
         }
         // Only the exact lowercase text "s" gives true; "S", "sim", an empty tag or a missing tag
         // all give false.
         return (param.Equals("s")) ? true : false;
      }

      /// <summary>
      /// Same lookup as CarregaParamNumeroNotaPrefeitura, with the tag name supplied by the caller;
      /// the tag is matched case-sensitively by local name, the last match wins, and "" comes back
      /// when nothing is found.
      /// </summary>
      public static string CarregaTagIntegrador_nfse(string cnpj, string tag) {
         XmlDocument xmlDoc = new XmlDocument();
         xmlDoc.Load("integrador_nfse.xml");
         XmlNode rootChave = xmlDoc.FirstChild.NextSibling;
         string param = "";
         //procura cnpj no integrador
         foreach (XmlNode cliente in rootChave) {
            XmlNode child = cliente.FirstChild;
            if (child.InnerText.Equals(cnpj)) {
               child = child.NextSibling;
               while (child != null) {
                  if (child.LocalName.Equals(tag))
                     param = child.InnerText;
                  child = child.NextSibling;
               }
            }
         }
         return param;
      }

      /// <summary>
      /// Scans the lot-level complements for the name "chaveconfigurador", ignoring case, and keeps
      /// the last match. Returns "" when ComplementoLote is null or no entry has that name.
      /// </summary>
      public static string BuscaChaveConfigurador(BeltaroEnviarLoteRpsEnvio envio) {
         string ChavePrestador = "";
         if (envio.ComplementoLote != null) {
            for (int j = 0; j < envio.ComplementoLote.Complemento.Length; j++) {
               if (envio.ComplementoLote.Complemento[j].Nome.ToLower() == "chaveconfigurador") {
                  ChavePrestador = envio.ComplementoLote.Complemento[j].Valor;
                  Log.WriteLine("Chave no Configurador: " + ChavePrestador);
               }
            }
         }
         return ChavePrestador;
      }

      /// <summary>
      /// File-based counterpart of the overload above: returns the "chave" tag of the matching
      /// client entry, with the same last-match rule, or "" when there is none.
      /// </summary>
      public static string BuscaChaveConfigurador(string cnpj) {
         XmlDocument xmlDoc = new XmlDocument();
         xmlDoc.Load("integrador_nfse.xml");
         XmlNode rootChave = xmlDoc.FirstChild.NextSibling;
         string ChavePrestador = "";
         foreach (XmlNode cliente in rootChave) {
            XmlNode child = cliente.FirstChild;
            if (child.InnerText.Equals(cnpj)) {
               child = child.NextSibling;
               while (child != null) {
                  if (child.LocalName.Equals("chave"))
                     ChavePrestador = child.InnerText;
                  child = child.NextSibling;
               }
            }
         }
         return ChavePrestador;
      }

      /// <summary>
      /// Recupera um parametro de acordo com o nome do tag.
      /// </summary>
      /// <param name="cnpj">Caso o cnpj seja "cnpj_integrador" o método buscará de acordo com a tag do integrador, e ignorará o cnpj.</param>
      public static string BuscaComplementosConfigurador(string cnpj, string nomeParametro) {
         string param = "";
         try {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load("integrador_nfse.xml");
            XmlNode rootChave = xmlDoc.FirstChild.NextSibling;

            foreach (XmlNode cliente in rootChave) {
               XmlNode child = cliente.FirstChild;
               // With "cnpj_integrador" the test passes for every client entry, so the first
               // complement with that name anywhere in the file, in file order, is returned.
               if (child.InnerText.Equals(cnpj) || cnpj.Equals("cnpj_integrador")) {
                  child = child.NextSibling;
                  while (child != null) {
                     // A complement's first child is read as its name and its last child as its
                     // value; a complement with a single child makes n and v the same node.
                     if (child.LocalName.ToUpper().Equals("COMPLEMENTO")) {
                        XmlNode n = child.FirstChild;
                        XmlNode v = child.LastChild;
                        // Names are compared case-insensitively, and the method returns on the
                        // first match, unlike the config readers above, which keep the last.
                        if (n.InnerText.ToUpper().Equals(nomeParametro.ToUpper())) {
                           param = v.InnerText;
                           Log.WriteLine("Complemento do Configurador: " + nomeParametro + " = " + param);
                           return param;
                        }
                     }
                     child = child.NextSibling;
                  }
               }
            }
         } catch (Exception ex) {
            // Every failure, such as a missing file or a client entry without children, is logged
            // and turned into "", so a caller cannot tell an error from an absent parameter.
            Log.WriteLine("ERRO BuscaComplementosConfigurador(): " + ex.ToString());
            param = "";
         }
         return param;
      }

      /// <summary>
      /// Requires envio.ComplementoRps to be non-null. An entry is chosen when its number, series
      /// and type all match exactly; the field name is then matched ignoring case. If a matching
      /// entry lacks the field, the search moves on to later entries with the same identification.
      /// </summary>
      public static string BuscaCampoComplementoRps(BeltaroEnviarLoteRpsEnvio envio, string campo, string numeroRps, string serieRps, SByte tipo) {
         string valor = "";
         for (int j = 0; j < envio.ComplementoRps.Length; j++) {
            if (envio.ComplementoRps[j].IdentificacaoRps.Numero.Equals(numeroRps) && envio.ComplementoRps[j].IdentificacaoRps.Serie.Equals(serieRps) && envio.ComplementoRps[j].IdentificacaoRps.Tipo.Equals(tipo)) {
               // A matching entry with no complement array stops the search at once and logs an
               // error, even if a later entry could hold the field.
               if (envio.ComplementoRps[j].Complemento == null) {
                  Log.WriteLine("ERRO: Complemento do ComplementoRps não encontrado: " + campo);
                  return "";
               }
               for (int i = 0; i < envio.ComplementoRps[j].Complemento.Length; i++) {
                  if (envio.ComplementoRps[j].Complemento[i].Nome.ToLower() == campo.ToLower()) {
                     valor = envio.ComplementoRps[j].Complemento[i].Valor;
                     Log.WriteLine("Complemento Rps: " + campo + " = " + valor);
                     return valor;
                  }
               }
            }
         }
         return valor;
      }

      /// <summary>
      /// Same search as BuscaCampoComplementoRps, keyed additionally by seqServico, so each service
      /// line of an RPS can carry its own values; requires envio.ComplementoServicos to be
      /// non-null.
      /// </summary>
      public static string BuscaCampoComplementoServicos(BeltaroEnviarLoteRpsEnvio envio, string campo, string numeroRps, string serieRps, SByte tipo, string seqServico) {
         string valor = "";
         for (int j = 0; j < envio.ComplementoServicos.Length; j++) {
            if (envio.ComplementoServicos[j].IdentificacaoRps.Numero.Equals(numeroRps) && envio.ComplementoServicos[j].IdentificacaoRps.Serie.Equals(serieRps) && envio.ComplementoServicos[j].IdentificacaoRps.Tipo.Equals(tipo) && envio.ComplementoServicos[j].SeqServico.Equals(seqServico)) {
               if (envio.ComplementoServicos[j].Complemento == null) {
                  Log.WriteLine("ERRO: Complemento do ComplementoServicos não encontrado: " + campo);
                  return "";
               }
               for (int i = 0; i < envio.ComplementoServicos[j].Complemento.Length; i++) {
                  if (envio.ComplementoServicos[j].Complemento[i].Nome.ToLower() == campo.ToLower()) {
                     valor = envio.ComplementoServicos[j].Complemento[i].Valor;
                     Log.WriteLine("Complemento ComplementoServicos seq(" + seqServico + "): " + campo + " = " + valor);
                     return valor;
                  }
               }
            }
         }
         return valor;
      }

      /// <summary>
      /// Truncates to at most piTam characters, e.g. "ABCDEF" with 4 gives "ABCD"; shorter strings
      /// come back unchanged. psString must be non-null and piTam non-negative.
      /// </summary>
      public static string AlfaTamanhoMax(string psString, int piTam) {
         if (psString.Length > piTam) {
            return psString.Substring(0, piTam);
         } else {
            return psString;
         }
      }

      /// <summary>
      /// Tax as a percentage of the base, rounded to two decimals. The value is formatted with "N2"
      /// and parsed back under the current culture, e.g. base 1000 with tax 33.333 gives 3.3333,
      /// then "3.33", then 3.33. A zero or negative tax gives 0.00.
      /// </summary>
      public static decimal calculaAliquota(decimal vlrBase, decimal vlrImposto) {
         Decimal aliquota = 0.00m;

         if (vlrImposto > 0) {
            aliquota = Convert.ToDecimal((vlrImposto * 100 / vlrBase).ToString("N2"));
         }
         return aliquota;
      }

      /// <summary>
      /// Keeps each character that parses as an integer on its own, e.g. "12.345.678/0001-90" gives
      /// "12345678000190"; an empty input or one without digits gives "".
      /// </summary>
      public static string SoNumero(string psValor) {
         int liNum = 0;
         string lsConteudo = "";
         for (int i = 0; i < psValor.Length; i++) {
            if (int.TryParse(psValor[i].ToString(), out liNum)) {
               lsConteudo += psValor[i];
            }
         }
         return lsConteudo;
      }

      /// <summary>
      /// Monta o Xml de retorno quando o parametro do número de nota não é passado.
      /// </summary>
      public static string MontaCompNfse(string respPrefeitura) {
         // Builds a minimal CompNfse from a city response string; LoadXml throws on malformed
         // input.
         XmlDocument doc = new XmlDocument();
         doc.LoadXml(respPrefeitura);
         // Index [0] is the first Numero in document order, in any namespace, so the response must
         // place the note number before any other Numero element.
         XmlNodeList numeroNfse = doc.GetElementsByTagName("Numero", "*");
         // Without a namespace argument, the match is on the qualified name, so only unprefixed
         // IdentificacaoRps elements are found.
         XmlNodeList identificacaoRps = doc.GetElementsByTagName("IdentificacaoRps");
         XmlNodeList infDeclaracao = doc.GetElementsByTagName("InfDeclaracaoPrestacaoServico");
         XmlNodeList dataEmissaoRps = doc.GetElementsByTagName("DataEmissaoRps");
         XmlNodeList competencias = doc.GetElementsByTagName("Competencia", "*");
         XmlNodeList optanteSimplesNacional = doc.GetElementsByTagName("OptanteSimplesNacional", "*");
         XmlNodeList incentivoFiscal = null;
         string numeroRps = "";
         string serieRps = "";
         string tipoRps = "";
         string dataEmissao = "";
         if (identificacaoRps.Count > 0) {
            // Children are read by position: 0 is the number, 1 the series and 2 the type.
            numeroRps = identificacaoRps[0].ChildNodes[0].InnerText;
            serieRps = identificacaoRps[0].ChildNodes[1].InnerText;
            tipoRps = identificacaoRps[0].ChildNodes[2].InnerText;
         }
         if ((infDeclaracao != null) && (infDeclaracao.Count > 0)) {
            // The second child of InfDeclaracaoPrestacaoServico is taken as the RPS date;
            // DataEmissaoRps is used only when that element is absent.
            dataEmissao = infDeclaracao[0].ChildNodes[1].InnerText;
         } else if ((dataEmissaoRps != null) && (dataEmissaoRps.Count > 0)) {
            dataEmissao = dataEmissaoRps[0].InnerText;
         }
         // A date-only value such as "YYYY-MM-DD" (10 characters) gets "T00:00:00" appended; an
         // empty value becomes "T00:00:00" alone.
         if (dataEmissao.Length < 12) dataEmissao += "T00:00:00";
         XmlNodeList dataEmissaoNfse = doc.GetElementsByTagName("DataEmissao", "*");
         XmlNodeList codigoVerificacao = doc.GetElementsByTagName("CodigoVerificacao", "*");
         if ((incentivoFiscal != null) && (incentivoFiscal.Count > 0))
            incentivoFiscal = doc.GetElementsByTagName("IncentivoFiscal", "*");

         // Numero, CodigoVerificacao and DataEmissao are indexed without a count check, so the
         // response must contain all three or an exception is thrown. Values are inserted without
         // escaping.
         string retorno = "<CompNfse><Nfse><InfNfse><Numero>" + numeroNfse[0].InnerText +
                               "</Numero><CodigoVerificacao>" +
                               codigoVerificacao[0].InnerText +
                               "</CodigoVerificacao><DataEmissao>" +
                               dataEmissaoNfse[0].InnerText +
                               "</DataEmissao>";
         // The RPS block is written only when the response carried an IdentificacaoRps.
         if (identificacaoRps.Count > 0) {
            retorno += "<DeclaracaoPrestacaoServico><InfDeclaracaoPrestacaoServico><Rps><IdentificacaoRps><Numero>" +
                     numeroRps +
                     "</Numero><Serie>" +
                     serieRps +
                     "</Serie><Tipo>" +
                     tipoRps +
                     "</Tipo></IdentificacaoRps><DataEmissao>" +
                     dataEmissao +
                     "</DataEmissao> <Status>1</Status></Rps></InfDeclaracaoPrestacaoServico></DeclaracaoPrestacaoServico>";
         }
         retorno += "</InfNfse></Nfse></CompNfse>";
         return retorno;
      }

      /// <summary>
      /// Fuller CompNfse builder that adds values, the generating municipality, service data and
      /// optional tags. Through the ref parameter it hands back the city's raw note number,
      /// whatever the numeroNotaPrefeitura setting is.
      /// </summary>
      public static string MontaCompNfse(string respPrefeitura, string cnpj, ref string psNumeroNfsePrefeitura) {
         XmlDocument doc = new XmlDocument();
         doc.LoadXml(respPrefeitura);

         XmlNodeList numeroNfse = doc.GetElementsByTagName("Numero", "*");
         XmlNodeList identificacaoRps = doc.GetElementsByTagName("IdentificacaoRps");
         XmlNodeList infDeclaracao = doc.GetElementsByTagName("InfDeclaracaoPrestacaoServico");
         XmlNodeList dataEmissaoRps = doc.GetElementsByTagName("DataEmissaoRps");
         XmlNodeList competencias = doc.GetElementsByTagName("Competencia", "*");
         XmlNodeList optanteSimplesNacional = doc.GetElementsByTagName("OptanteSimplesNacional", "*");
         XmlNodeList incentivoFiscal = null;
         XmlNodeList nfseSubstituida = doc.GetElementsByTagName("NfseSubstituida", "*");
         XmlNodeList vlrLiquidoNfse = doc.GetElementsByTagName("ValorLiquidoNfse", "*");
         XmlNodeList vlrServicos = doc.GetElementsByTagName("ValorServicos", "*");
         XmlNodeList codigoMunicipio = doc.GetElementsByTagName("CodigoMunicipio", "*");
         XmlNodeList codigoUf = doc.GetElementsByTagName("Uf", "*");
         XmlNodeList itemListaServico = doc.GetElementsByTagName("ItemListaServico", "*");
         XmlNodeList discriminacao = doc.GetElementsByTagName("Discriminacao", "*");
         XmlNodeList razaoSocial = doc.GetElementsByTagName("RazaoSocial", "*");
         XmlNodeList idPrestador = doc.GetElementsByTagName("IdentificacaoPrestador", "*");

         string numeroRps = "";
         // "xx" remains the series when IdentificacaoRps has no second child: the indexer then
         // yields null, and the resulting exception is swallowed below.
         string serieRps = "xx";
         string tipoRps = "";
         string dataEmissao = "";
         if (identificacaoRps.Count > 0) {
            numeroRps = identificacaoRps[0].ChildNodes[0].InnerText;
            try {
               serieRps = identificacaoRps[0].ChildNodes[1].InnerText;
            } catch {
            }
            tipoRps = identificacaoRps[0].ChildNodes[2].InnerText;
         }
         string numeroNfseRetorno = "";
         string competencia = "";
         // ValorServicos, CodigoMunicipio, Uf, ItemListaServico and Discriminacao are all
         // required, since each is read at index [0] without a check.
         string valorServicos = vlrServicos[0].InnerText;
         // The net value defaults to the service value when the response has no ValorLiquidoNfse.
         string vlrLiquido = valorServicos;
         if ((vlrLiquidoNfse != null) && (vlrLiquidoNfse.Count > 0)) {
            vlrLiquido = vlrLiquidoNfse[0].InnerText;
         }

         string codigoMun = codigoMunicipio[0].InnerText;
         string codigoUF = codigoUf[0].InnerText;
         string codigoItemListaServico = itemListaServico[0].InnerText;
         // Discriminacao is the only value escaped (&, <, >, quotes) before it is concatenated;
         // the other values go in raw.
         string discriminacaoXML = System.Security.SecurityElement.Escape(discriminacao[0].InnerText);

         // Setting off: the number is shortened by retornaNumeroNfse. Setting on: the city's
         // number is kept. The config file is read again on each call.
         if (!CarregaParamNumeroNotaPrefeitura(cnpj)) {
            numeroNfseRetorno = retornaNumeroNfse(numeroNfse[0].InnerText);
         } else {
            numeroNfseRetorno = numeroNfse[0].InnerText;
         }
         psNumeroNfsePrefeitura = numeroNfse[0].InnerText;

         XmlNodeList dataEmissaoNfse = doc.GetElementsByTagName("DataEmissao", "*");
         XmlNodeList codigoVerificacao = doc.GetElementsByTagName("CodigoVerificacao", "*");

         if ((infDeclaracao != null) && (infDeclaracao.Count > 0)) {
            dataEmissao = infDeclaracao[0].ChildNodes[1].InnerText;
         } else {
            if ((dataEmissaoRps != null) && (dataEmissaoRps.Count > 0)) {
               dataEmissao = dataEmissaoRps[0].InnerText;
            }
         }
         string incentivoFiscalVal = "2";

         string dtEmissao = "";
         if ((dataEmissaoNfse != null) && (dataEmissaoNfse.Count > 0))
            dtEmissao = dataEmissaoNfse[0].InnerText;
         // A date-time of 16 to 18 characters, such as "YYYY-MM-DDTHH:MM", gets ":00" appended.
         if (dtEmissao.Length > 15 && dtEmissao.Length < 19) dtEmissao += ":00";

         // When the response has no RPS date, the NFS-e emission date is used for the RPS too; it
         // is then padded like any other date.
         if (dataEmissao == "") dataEmissao = dtEmissao;

         if (dataEmissao.Length < 12) dataEmissao += "T00:00:00";
         if ((competencias != null) && (competencias.Count > 0)) competencia = competencias[0].InnerText;
         // Competencia gets the same padding; when the element is missing, the result is
         // "T00:00:00".
         if (competencia.Length < 12) competencia += "T00:00:00";
         if ((incentivoFiscal != null) && (incentivoFiscal.Count > 0))
            incentivoFiscal = doc.GetElementsByTagName("IncentivoFiscal", "*");

         // The outer DataEmissao comes from the response's first DataEmissao element, after the
         // seconds padding above.
         string retorno = "<CompNfse><Nfse versao=\"2.00\"><InfNfse><Numero>" + numeroNfseRetorno +
                                 "</Numero><CodigoVerificacao>" +
                                 codigoVerificacao[0].InnerText +
                                 "</CodigoVerificacao><DataEmissao>" +
                                 dtEmissao +
                                 "</DataEmissao>";

         // InnerText joins the text of all descendants, so a structured NfseSubstituida is
         // flattened into one text value.
         if ((nfseSubstituida != null) && (nfseSubstituida.Count > 0)) {
            retorno += "<NfseSubstituida>" + nfseSubstituida[0].InnerText + "</NfseSubstituida>";
         }

         // EnderecoPrestadorServico and Prestador are written empty; the municipality code is
         // reused for both OrgaoGerador and Servico.
         retorno += "<ValoresNfse><ValorLiquidoNfse>" + vlrLiquido + "</ValorLiquidoNfse>" +
                     "</ValoresNfse><EnderecoPrestadorServico />" +
                     "<OrgaoGerador><CodigoMunicipio>" + codigoMun +
                     "</CodigoMunicipio><Uf>" + codigoUF + 
                     "</Uf></OrgaoGerador><DeclaracaoPrestacaoServico><InfDeclaracaoPrestacaoServico>";
         if (identificacaoRps.Count > 0) {
            retorno += "<Rps><IdentificacaoRps><Numero>" +
                     numeroRps +
                     "</Numero><Serie>" +
                     serieRps +
                     "</Serie><Tipo>" +
                     tipoRps +
                     "</Tipo></IdentificacaoRps><DataEmissao>" +
                     dataEmissao +
                     "</DataEmissao><Status>1</Status></Rps>";
         }
         // IssRetido and ExigibilidadeISS are written as the fixed value 2, whatever the response
         // holds.
         retorno += "<Competencia>" + competencia +
                     "</Competencia><Servico><Valores><ValorServicos>" + valorServicos +
                     "</ValorServicos></Valores><IssRetido>2</IssRetido><ItemListaServico>" + codigoItemListaServico +
                     "</ItemListaServico><Discriminacao>" + discriminacaoXML +
                     "</Discriminacao><CodigoMunicipio>" + codigoMun +
                     "</CodigoMunicipio><ExigibilidadeISS>2</ExigibilidadeISS></Servico><Prestador />";
         if ((optanteSimplesNacional != null) && (optanteSimplesNacional.Count > 0)) {
            retorno += "<OptanteSimplesNacional>" + optanteSimplesNacional[0].InnerText + "</OptanteSimplesNacional>";
         }
         // IncentivoFiscal is always written with incentivoFiscalVal; it is not read from the
         // response.
         retorno += "<IncentivoFiscal>" + incentivoFiscalVal + "</IncentivoFiscal>";
         retorno += "</InfDeclaracaoPrestacaoServico></DeclaracaoPrestacaoServico></InfNfse></Nfse></CompNfse>";
         return retorno;
      }

      /// <summary>
      /// Convenience overload that discards the raw city number returned by the three-argument
      /// version.
      /// </summary>
      public static string MontaCompNfse(string respPrefeitura, string cnpj) {
         string psNumeroNfsePrefeitura = "0";
         return MontaCompNfse(respPrefeitura, cnpj, ref psNumeroNfsePrefeitura);
      }

      /// <summary>
      /// Numbers longer than 11 characters after trimming lose their first four characters, and the
      /// rest is parsed, e.g. "999900000000123" gives "123". Shorter ones are only stripped of
      /// leading zeros, e.g. "000123" gives "123". On a parse failure, such as non-digits or Int64
      /// overflow, the input comes back unchanged; a null input returns null through the catch.
      /// </summary>
      public static string retornaNumeroNfse(string numeroNfse) {
         try {
            if (numeroNfse.Trim().Length > 11) {
               numeroNfse = Int64.Parse(numeroNfse.Substring(4)).ToString();
            } else {
               if (numeroNfse != null && numeroNfse != "") {
                  numeroNfse = Int64.Parse(numeroNfse).ToString();
               }
            }
            return numeroNfse;
         } catch {
            return numeroNfse;
         }
      }

      /// <summary>
      /// Applies the same numeroNotaPrefeitura choice as MontaCompNfse to a number supplied by the
      /// caller.
      /// </summary>
      public static string VerificaNumeroNfseParam(string psCnpj, string psNumeroNfse) {
         if (CarregaParamNumeroNotaPrefeitura(psCnpj)) {
            return psNumeroNfse;
         } else {
            return retornaNumeroNfse(psNumeroNfse);
         }
      }

      /// <summary>
      /// Each '\n' becomes a space and one trailing space is always added, e.g. "a\nb" gives "a b
      /// "; '\r' characters are kept.
      /// </summary>
      public static string retiraQuebraLinha(string str) {
         string[] str2 = str.Split('\n');
         string resp = "";
         foreach (string element in str2)
            resp += element + " ";
         return resp;
      }

      /// <summary>
      /// Null and empty text are left as they are; otherwise texto is replaced by Base64
      /// ciphertext, or by "" if encryption fails.
      /// </summary>
      public static void Crip(string chave, ref string texto) {
         if (texto != null && !texto.Equals("")) {
            texto = CriptografaAES.Cifra_Mensagem(chave, texto);
         }
      }

      /// <summary>
      /// The text is trimmed before decryption, so "   " reaches Descifra_Mensagem as "" and texto
      /// comes back null; a decryption failure gives "".
      /// </summary>
      public static void Descrip(string chave, ref string texto) {
         if (texto != null && !texto.Equals("")) {
            texto = CriptografaAES.Descifra_Mensagem(chave, texto.Trim());
         }
      }

      /// <summary>
      /// Passed as the IV to both CreateEncryptor and CreateDecryptor; both methods set ECB mode,
      /// where the IV does not affect the result.
      /// </summary>
      private static byte[] bIV = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

      public static class CriptografaAES {
         public static string Cifra_Mensagem(string chave, string texto) {
            try {
               if (!string.IsNullOrEmpty(texto)) {
                  // The key is decoded from Base64 and also passed straight to CreateEncryptor, so
                  // it must decode to a valid AES key length; otherwise the catch below returns
                  // "".
                  byte[] bKey = Convert.FromBase64String(chave);
                  // The plaintext is taken as UTF-8 bytes, and the ciphertext is returned as
                  // Base64, so Descifra_Mensagem must reverse both steps.
                  byte[] inputByteArray = (new System.Text.UTF8Encoding()).GetBytes(texto);
                  System.Security.Cryptography.Rijndael rijndael = new System.Security.Cryptography.RijndaelManaged();
                  rijndael.KeySize = 128;
                  rijndael.Key = bKey;
                  rijndael.Mode = CipherMode.ECB;
                  System.IO.MemoryStream mStream = new System.IO.MemoryStream();
                  System.Security.Cryptography.CryptoStream cStream = new System.Security.Cryptography.CryptoStream(mStream, rijndael.CreateEncryptor(bKey, bIV),
                                                                                                            System.Security.Cryptography.CryptoStreamMode.Write);
                  cStream.Write(inputByteArray, 0, inputByteArray.Length);
                  // FlushFinalBlock pads and writes the last block; without it, the final partial
                  // block would be missing from mStream.
                  cStream.FlushFinalBlock();
                  return Convert.ToBase64String(mStream.ToArray());
               }
               // Null or empty plaintext gives "" without touching the key.
               return "";
            } catch (Exception e) {
               Log.WriteLine("Erro ao criptografar:" + e);
               return "";
            }
         }

         public static string Descifra_Mensagem(string chave, string texto) {
            try {
               if (!string.IsNullOrEmpty(texto)) {
                  byte[] bKey = Convert.FromBase64String(chave);
                  // Throws, and is caught, when texto is not valid Base64 or its length is not a
                  // whole number of blocks.
                  byte[] inputByteArray = Convert.FromBase64String(texto);
                  System.Security.Cryptography.Rijndael rijndael = new System.Security.Cryptography.RijndaelManaged();
                  rijndael.KeySize = 128;
                  rijndael.Mode = CipherMode.ECB;
                  System.IO.MemoryStream mStream = new System.IO.MemoryStream();
                  System.Security.Cryptography.CryptoStream cStream = new System.Security.Cryptography.CryptoStream(mStream, rijndael.CreateDecryptor(bKey, bIV),
                                                                                                            System.Security.Cryptography.CryptoStreamMode.Write);
                  cStream.Write(inputByteArray, 0, inputByteArray.Length);
                  cStream.FlushFinalBlock();
                  System.Text.UTF8Encoding utf8encoder = new System.Text.UTF8Encoding();
                  return utf8encoder.GetString(mStream.ToArray());
               }
               // Null or empty ciphertext gives null here, whereas encryption of empty text gives
               // "".
               return null;
            } catch (Exception e) {
               // Any failure, such as a wrong key or bad padding, is logged with the ciphertext
               // and returns "".
               Log.WriteLine("Erro ao descriptografar (" + texto + "):" + e);
               return "";
            }
         }
      }

      /// <summary>
      /// Hashes the bytes of Encoding.Default, whose code page depends on the runtime and machine,
      /// and returns the 20-byte digest as 28 Base64 characters.
      /// </summary>
      public static string CriptografaSHA1(string dado) {
         SHA1 sha = new SHA1CryptoServiceProvider();
         // Converte o texto em byte[]
         Byte[] textoPuro = System.Text.Encoding.Default.GetBytes(dado);
         Byte[] textoCriptografado = sha.ComputeHash(textoPuro);
         // Converte o byte[] para string e retorna
         return Convert.ToBase64String(textoCriptografado);
      }

      /// <summary>
      /// Produces a lowercase 64-character hex SHA-256 digest, then Base64-encodes those hex
      /// characters as UTF-8, giving 88 characters. Any error is rethrown as a plain Exception that
      /// carries the original message.
      /// </summary>
      public static string CriptografaSHA256(string dado) {
         byte[] data;
         try {
            using (SHA256 sha256 = SHA256.Create()) {
               data = sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(dado));

               var sBuilder = new System.Text.StringBuilder();

               for (int i = 0; i < data.Length; i++) {
                  sBuilder.Append(data[i].ToString("x2"));
               }
               data = System.Text.Encoding.UTF8.GetBytes(sBuilder.ToString());
            };
         } catch (Exception e) {
            throw new Exception("Erro na geração da chave de segurança. Verificar Log para identificar o erro! (" + e.Message + ")");
         }
         return Convert.ToBase64String(data);
      }

      /// <summary>
      /// Solução temporária para eliminar caracterer BOM (byte order mark)
      /// A solução definitiva é identificar a origem do caracterer e elimina-lo assim que acontece a geração
      /// do mesmo.
      /// </summary>
      public static string RetiraCaracterBOM(string dado) {
         // Elimina o caracter BOM (byte order mark)
         string caracterBOM = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
         // When StartsWith reports a match, Remove drops the first caracterBOM.Length characters,
         // which is a single character; only one leading occurrence is removed.
         if (dado.StartsWith(caracterBOM)) {
            dado = dado.Remove(0, caracterBOM.Length);
         }
         return dado;
      }

      /// <summary>
      /// Codes 1 to 5 map to their own descriptions; any other value, e.g. 0 or 9, gets the same
      /// text as code 1.
      /// </summary>
      public static string DescJustificativaCancelamento(int piCodigoCancelamento) {
         switch (piCodigoCancelamento) {
            case 1:
               return "Erro na emissão";
            case 2:
               return "Serviço não prestado";
            case 3:
               return "Erro de assinatura";
            case 4:
               return "Duplicidade da nota";
            case 5:
               return "Erro de processamento";
            default:
               return "Erro na emissão";
         }
      }

      /// <summary>
      /// Turns a cancellation reply into a CancelarNfseResposta. If any ListaMensagemRetorno
      /// exists, an error list is built; otherwise a confirmation is built from the reply's
      /// cancellation data.
      /// </summary>
      public static string MontaXmlCancelamento(string xml) {
         
         XmlDocument doc = CriaXmlDocument(xml);
         XmlNodeList listadeerros = doc.GetElementsByTagName("ListaMensagemRetorno", "*");
         XmlNodeList mensagemRetorno = doc.GetElementsByTagName("MensagemRetorno", "*");
         XmlNodeList mensagem = doc.GetElementsByTagName("Mensagem", "*");
         XmlNodeList correcao = doc.GetElementsByTagName("Correcao", "*");

         if ((listadeerros != null) && (listadeerros.Count > 0)) {
            string nomes = "";
            string msg = "";
            string correc = "";

            foreach (XmlNode msgRetorno in mensagemRetorno) {
               // The second and third children of each MensagemRetorno are read as message and
               // correction by position; missing or blank ones get placeholder text.
               msg = (msgRetorno.ChildNodes.Item(1) != null ? msgRetorno.ChildNodes.Item(1).InnerText : "");
               correc = (msgRetorno.ChildNodes.Item(2) != null ? msgRetorno.ChildNodes.Item(2).InnerText : "");
               if (msg.Trim().Equals("")) msg = "Não foi retornada mensagem de retorno!";
               if (correc.Trim().Equals("")) correc = "Verficar erro encontrado!";

               // Every error gets the fixed code EZZZCANCEL; the reply's own code in the first
               // child is not carried over. Text is inserted unescaped.
               nomes += "<MensagemRetorno><Codigo>" + enumErros.CodigosErroCancelamento.EZZZCANCEL + "</Codigo><Mensagem>" + msg + "</Mensagem><Correcao>" + correc + "</Correcao></MensagemRetorno>";
            }

            string resposta = "<?xml version=\"1.0\" encoding=\"iso-8859-1\"?><CancelarNfseResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno>" + nomes + "</ListaMensagemRetorno></CancelarNfseResposta>";
            
            return resposta;
         } else {
            XmlNodeList numeroNfse = doc.GetElementsByTagName("Numero", "*");
            XmlNodeList cnpj = doc.GetElementsByTagName("Cnpj", "*");
            XmlNodeList im = doc.GetElementsByTagName("InscricaoMunicipal", "*");
            XmlNodeList codigoMunicipio = doc.GetElementsByTagName("CodigoMunicipio", "*");
            XmlNodeList codCancelamento = doc.GetElementsByTagName("CodigoCancelamento", "*");
            XmlNodeList dataHora = doc.GetElementsByTagName("DataHora", "*");

            // All six tags are read at index [0] without checks, so the reply must contain each of
            // them or an exception is thrown.
            string resposta = "<?xml version=\"1.0\" ?><CancelarNfseResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><RetCancelamento><NfseCancelamento versao=\"2.00\"><Confirmacao><Pedido><InfPedidoCancelamento><IdentificacaoNfse><Numero>" + numeroNfse[0].InnerText + "</Numero><CpfCnpj><Cnpj>" + cnpj[0].InnerText + "</Cnpj></CpfCnpj><InscricaoMunicipal>" + im[0].InnerText + "</InscricaoMunicipal><CodigoMunicipio>" + codigoMunicipio[0].InnerText + "</CodigoMunicipio></IdentificacaoNfse><CodigoCancelamento>" + codCancelamento[0].InnerText + "</CodigoCancelamento></InfPedidoCancelamento></Pedido><DataHora>" + dataHora[0].InnerText + "</DataHora></Confirmacao></NfseCancelamento></RetCancelamento></CancelarNfseResposta>";
         
            return resposta;
         }
      }

      /// <summary>
      /// LoadXml throws XmlException on malformed input; no catch is applied here.
      /// </summary>
      public static XmlDocument CriaXmlDocument(string xmlString) {
         XmlDocument doc = new XmlDocument();
         doc.LoadXml(xmlString);
         return doc;
      }

      /// <summary>
      /// Numbers of at most 8 characters are zero-padded to 11 and prefixed with the current
      /// four-digit year, e.g. "123" gives "YYYY00000000123". An empty input gives the year plus
      /// eleven zeros. Inputs of 9 or more characters are returned unchanged.
      /// </summary>
      public static string NumeroNotaPadraoAbrasf(string psNumero) {
         string ano = DateTime.Now.Year.ToString();
         if (psNumero == "") {
            psNumero = (ano + "0".PadLeft(11, '0'));
         } else {
            if (psNumero.Length < 9) {
               psNumero = (ano + psNumero.PadLeft(11, '0'));
            }
         }
         return psNumero;
      }

      /// <summary>
      /// Maps the two-digit numeric state codes listed below to their state abbreviations; any
      /// other code gives two spaces, which keeps a fixed two-character width.
      /// </summary>
      public static string RetornaUF(int codigo) {
         if (codigo.Equals(11)) return "RO";
         else if (codigo.Equals(12)) return "AC";
         else if (codigo.Equals(13)) return "AM";
         else if (codigo.Equals(14)) return "RR";
         else if (codigo.Equals(15)) return "PA";
         else if (codigo.Equals(16)) return "AP";
         else if (codigo.Equals(17)) return "TO";
         else if (codigo.Equals(21)) return "MA";
         else if (codigo.Equals(22)) return "PI";
         else if (codigo.Equals(23)) return "CE";
         else if (codigo.Equals(24)) return "RN";
         else if (codigo.Equals(25)) return "PB";
         else if (codigo.Equals(26)) return "PE";
         else if (codigo.Equals(27)) return "AL";
         else if (codigo.Equals(28)) return "SE";
         else if (codigo.Equals(29)) return "BA";
         else if (codigo.Equals(31)) return "MG";
         else if (codigo.Equals(32)) return "ES";
         else if (codigo.Equals(33)) return "RJ";
         else if (codigo.Equals(35)) return "SP";
         else if (codigo.Equals(41)) return "PR";
         else if (codigo.Equals(42)) return "SC";
         else if (codigo.Equals(43)) return "RS";
         else if (codigo.Equals(50)) return "MS";
         else if (codigo.Equals(51)) return "MT";
         else if (codigo.Equals(52)) return "GO";
         else if (codigo.Equals(53)) return "DF";
         else if (codigo.Equals(99)) return "EX";
         else return "  ";
      }

      /// <summary>
      /// Expects the MensagemRetorno nodes themselves, not their ListaMensagemRetorno parent, since
      /// it reads each node's children 0, 1 and 2 as code, message and correction. Blank values get
      /// defaults (E99 for the code). It returns the concatenated fragment without a wrapper
      /// element, and an empty list gives "".
      /// </summary>
      public static string ConverteListaMensagemRetorno(XmlNodeList listadeerros) {
         string nomes = "";
         string cod = "";
         string msg = "";
         string correc = "";
         
         foreach (XmlNode msgRetorno in listadeerros) {
            cod = (msgRetorno.ChildNodes.Item(0) != null ? msgRetorno.ChildNodes.Item(0).InnerText : "");
            msg = (msgRetorno.ChildNodes.Item(1) != null ? msgRetorno.ChildNodes.Item(1).InnerText : "");
            correc = (msgRetorno.ChildNodes.Item(2) != null ? msgRetorno.ChildNodes.Item(2).InnerText : "");
            if (cod.Trim().Equals("")) cod = "E99";
            if (msg.Trim().Equals("")) msg = "Não foi retornada mensagem de retorno!";
            if (correc.Trim().Equals("")) correc = "Verficar erro encontrado!";

            nomes += "<MensagemRetorno><Codigo>" + cod + "</Codigo><Mensagem>" + msg + "</Mensagem><Correcao>" + correc + "</Correcao></MensagemRetorno>";
         }

         return nomes;
      }

      /// <summary>
      /// Null or empty input gives a fixed explanatory text inside NfseXml. Otherwise the XML is
      /// wrapped in a CDATA section, so its markup reaches the caller unparsed.
      /// </summary>
      public static string  MontaTagNfseXml(string xml) {
         if (xml == null) xml = "";
         StringBuilder sb = new StringBuilder();
         sb.Append("<NfseXml>");
         if (string.IsNullOrEmpty(xml)) {
            sb.Append("Necessário efetuar consulta do protocolo para obter conteúdo da NFSe"); 
            sb.Append("</NfseXml>");
            return sb.ToString();
         } else {
            sb.Append("<![CDATA[" + xml + "]]>");
            sb.Append("</NfseXml>");
            return sb.ToString();
         }         
      }

      /// <summary>
      /// Null or empty input gives an empty ChaveNfse element; any other key is inserted as-is,
      /// without escaping.
      /// </summary>
      public static string MontaTagChaveNfse(string chaveNfse) {
         if (chaveNfse == null) chaveNfse = "";
         StringBuilder sb = new StringBuilder();
         sb.Append("<ChaveNfse>");
         if (string.IsNullOrEmpty(chaveNfse)) {
            sb.Append("</ChaveNfse>");
            return sb.ToString();
         } else {
            sb.Append(chaveNfse);
            sb.Append("</ChaveNfse>");
            return sb.ToString();
         }
      }
   }
}
