/*
 * Pairs a cancellation Pedido with a timestamp and an Id attribute; DataHora has no Specified
 * flag, so it is always written, even at its default.
 */
namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    public class tcConfirmacaoCancelamento {
        
        public tcPedidoCancelamento Pedido;
        
        public System.DateTime DataHora;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id;
    }
}
