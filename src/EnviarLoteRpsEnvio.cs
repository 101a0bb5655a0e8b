/*
 * Root request element that wraps one LoteRps batch and its optional Signature, with the Signature
 * placed in the XML-DSig namespace instead of the nfse one.
 */
namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd", IsNullable=false)]
    public class EnviarLoteRpsEnvio {
        
        public tcLoteRps LoteRps;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature;
    }
}
