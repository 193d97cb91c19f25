using System.Linq;
using System.Xml;

namespace tests
{
    public static class Xml
    {
        /// <summary>Os textos dos nós do caminho XPath; a: é o namespace ABRASF, t: o de tipos do GINFES v3.</summary>
        public static string[] Valores(string xml, string caminho)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // XPath has no default namespace, so namespaced elements match only through these
            // prefixes.
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("a", "http://www.abrasf.org.br/nfse.xsd");
            ns.AddNamespace("t", "http://www.ginfes.com.br/tipos_v03.xsd");
            // No match gives an empty array.
            return doc.SelectNodes(caminho, ns).Cast<XmlNode>().Select(n => n.InnerText).ToArray();
        }
    }
}
