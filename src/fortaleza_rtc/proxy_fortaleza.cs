// Referência web ao serviço ServiceGinfesImplService da prefeitura de Fortaleza (produção), como o wsdl.exe a gera.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace proxy_fortaleza
{
    [WebServiceBinding(Name = "ServiceGinfesImplServiceSoapBinding", Namespace = "http://producao.issfortaleza.com.br")]
    public partial class ServiceGinfesImplServiceService : SoapHttpClientProtocol
    {
        /// <summary>
        /// The wrapped document style sends arg0 and arg1 inside a RecepcionarLoteRpsV3 element in
        /// the RequestNamespace, with the action URI given here as SOAPAction. The arguments and
        /// the return element are unqualified, so they carry no namespace.
        /// </summary>
        [SoapDocumentMethod("http://producao.issfortaleza.com.br/ServiceGinfes/RecepcionarLoteRpsV3", RequestNamespace = "http://producao.issfortaleza.com.br", ResponseNamespace = "http://producao.issfortaleza.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string RecepcionarLoteRpsV3([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
        {
            // Invoke posts to the Url set on the instance, and the array it returns holds the
            // return value first, so results[0] is the prefeitura's XML reply.
            object[] results = this.Invoke("RecepcionarLoteRpsV3", new object[] { arg0, arg1 });
            return ((string)(results[0]));
        }

        /// <summary>
        /// Same shape as lot sending: two unqualified string arguments and one string reply,
        /// differing only in operation name and action.
        /// </summary>
        [SoapDocumentMethod("http://producao.issfortaleza.com.br/ServiceGinfes/ConsultarSituacaoLoteRpsV3", RequestNamespace = "http://producao.issfortaleza.com.br", ResponseNamespace = "http://producao.issfortaleza.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarSituacaoLoteRpsV3([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
        {
            // Only the name passed to Invoke and the action above tie this method to its remote
            // operation, so both must change together.
            object[] results = this.Invoke("ConsultarSituacaoLoteRpsV3", new object[] { arg0, arg1 });
            return ((string)(results[0]));
        }

        /// <summary>
        /// BeltaroConsultarLoteRps calls this with CABECALHO as arg0 and the serialized query as
        /// arg1.
        /// </summary>
        [SoapDocumentMethod("http://producao.issfortaleza.com.br/ServiceGinfes/ConsultarLoteRpsV3", RequestNamespace = "http://producao.issfortaleza.com.br", ResponseNamespace = "http://producao.issfortaleza.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarLoteRpsV3([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
        {
            object[] results = this.Invoke("ConsultarLoteRpsV3", new object[] { arg0, arg1 });
            return ((string)(results[0]));
        }

        /// <summary>
        /// BeltaroConsultarNfsePorRps calls this, again with CABECALHO as arg0.
        /// </summary>
        [SoapDocumentMethod("http://producao.issfortaleza.com.br/ServiceGinfes/ConsultarNfsePorRpsV3", RequestNamespace = "http://producao.issfortaleza.com.br", ResponseNamespace = "http://producao.issfortaleza.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarNfsePorRpsV3([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
        {
            // Invoke is synchronous, so each of these methods blocks until the SOAP reply arrives.
            object[] results = this.Invoke("ConsultarNfsePorRpsV3", new object[] { arg0, arg1 });
            return ((string)(results[0]));
        }

        /// <summary>
        /// BeltaroConsultarNfsePorFaixa calls this for the range query.
        /// </summary>
        [SoapDocumentMethod("http://producao.issfortaleza.com.br/ServiceGinfes/ConsultarNfseV3", RequestNamespace = "http://producao.issfortaleza.com.br", ResponseNamespace = "http://producao.issfortaleza.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarNfseV3([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
        {
            object[] results = this.Invoke("ConsultarNfseV3", new object[] { arg0, arg1 });
            return ((string)(results[0]));
        }

        /// <summary>
        /// Unlike the other operations, CancelarNfse takes a single argument, so the plug-in sends
        /// the cancellation XML without CABECALHO.
        /// </summary>
        [SoapDocumentMethod("http://producao.issfortaleza.com.br/ServiceGinfes/CancelarNfse", RequestNamespace = "http://producao.issfortaleza.com.br", ResponseNamespace = "http://producao.issfortaleza.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string CancelarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0)
        {
            // Invoke gets a one-element argument array that matches the single parameter.
            object[] results = this.Invoke("CancelarNfse", new object[] { arg0 });
            return ((string)(results[0]));
        }
    }
}
