/*
 * A substitution record with its SubstituicaoNfse content and a versao attribute. Unlike tcNfse,
 * it takes several Signature elements, one per array entry, written as siblings.
 */
namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    public class tcSubstituicaoNfse {
        
        public tcInfSubstituicaoNfse SubstituicaoNfse;
        
        [System.Xml.Serialization.XmlElementAttribute("Signature", Namespace="http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType[] Signature;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="token")]
        public string versao;
    }
}
