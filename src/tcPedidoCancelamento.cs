/*
 * Provider-namespace cancellation request that, unlike its ABRASF counterpart, has room for a
 * signature.
 */
namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    public class tcPedidoCancelamento {
        
        /// <summary>
        /// The Signature of the request follows InfPedidoCancelamento.
        /// </summary>
        public tcInfPedidoCancelamento InfPedidoCancelamento;
        
        /// <summary>
        /// This serializes Signature in the XML-DSig namespace instead of the class's own
        /// namespace.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature;
    }
}
