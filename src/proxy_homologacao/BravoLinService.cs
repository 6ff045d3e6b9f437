using System;
using System.Web.Services;

namespace proxy_homologacao
{
    /// <summary>
    /// Web-reference proxy of the city's SOAP service (homologation): the same operations as the
    /// production proxy, at the homologation address.
    /// </summary>
    [System.Web.Services.WebServiceBindingAttribute(Name = "BravoLinBinding", Namespace = "urn:BravoLin")]
    public class BravoLinService : proxy_prod_semporta.BravoLinService
    {

        public BravoLinService()
        {
            this.Url = "http://nfse.evbevex.rs.gov.br:82/webservice/index/homologacao?wsdl";
        }
    }
}
