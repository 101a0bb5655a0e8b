/*
 * Content of a cancellation request: the IdentificacaoNfse to cancel, a CodigoCancelamento written
 * only when CodigoCancelamentoSpecified is true, and an Id attribute.
 */
namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    public class tcInfPedidoCancelamento {
        
        public tcIdentificacaoNfse IdentificacaoNfse;
        
        public sbyte CodigoCancelamento;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CodigoCancelamentoSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id;
    }
}
