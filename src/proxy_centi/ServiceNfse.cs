namespace proxy_centi {
    using System.Web.Services;

    /// <summary>
    /// Centi's SOAP client proxy. The plug-in sets only its Url and ClientCertificates and posts
    /// through Transmite, so it has no web method.
    /// </summary>
    [System.Web.Services.WebServiceBindingAttribute(Name="ServiceNfseSoap", Namespace="http://www.centi.com.br/files/nfse.xsd")]
    public class ServiceNfse : System.Web.Services.Protocols.SoapHttpClientProtocol {
    }
}
