/*
 * Wraps the city's four SOAP operations: each public method passes its one request string to
 * SoapHttpClientProtocol.Invoke under the operation's name and casts the first returned value back
 * to string. The SOAP action and the request and response namespaces come from each method's
 * attribute. The endpoint comes from Url, which the constructor sets to the production address;
 * the homologation class derives from this one and replaces only that address.
 */
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace proxy_prod_semporta
{
    /// <summary>
    /// Web-reference proxy of the city's SOAP service (production). Each operation takes the
    /// request text and returns the reply text.
    /// </summary>
    [System.Web.Services.WebServiceBindingAttribute(Name = "BravoLinBinding", Namespace = "urn:BravoLin")]
    public class BravoLinService : System.Web.Services.Protocols.SoapHttpClientProtocol
    {

        public BravoLinService()
        {
            this.Url = "http://nfse.evbevex.rs.gov.br/webservice/index/producao?wsdl";
        }

        /// <summary>
        /// With document/literal wrapped style, the xml argument travels as escaped text inside a
        /// child of an element named after the operation in urn:BravoLin, not as embedded markup.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:BravoLin#RecepcionarLoteRps", RequestNamespace = "urn:BravoLin", ResponseNamespace = "urn:BravoLin", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string RecepcionarLoteRps(string xml)
        {
            // Invoke returns the reply's result values in order, so index 0 is the operation's
            // Result text.
            return (string)this.Invoke("RecepcionarLoteRps", new object[] { xml })[0];
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:BravoLin#ConsultarLoteRps", RequestNamespace = "urn:BravoLin", ResponseNamespace = "urn:BravoLin", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string ConsultarLoteRps(string xml)
        {
            return (string)this.Invoke("ConsultarLoteRps", new object[] { xml })[0];
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:BravoLin#ConsultarNfsePorRps", RequestNamespace = "urn:BravoLin", ResponseNamespace = "urn:BravoLin", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string ConsultarNfsePorRps(string xml)
        {
            return (string)this.Invoke("ConsultarNfsePorRps", new object[] { xml })[0];
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:BravoLin#CancelarNfse", RequestNamespace = "urn:BravoLin", ResponseNamespace = "urn:BravoLin", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string CancelarNfse(string xml)
        {
            return (string)this.Invoke("CancelarNfse", new object[] { xml })[0];
        }
    }
}
