/*
 * Describes a cancellation through its Confirmacao data, an XML-DSig Signature and a versao
 * attribute; any null reference member is omitted when serialized.
 */
namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    public class tcCancelamentoNfse {
        
        public tcConfirmacaoCancelamento Confirmacao;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="token")]
        public string versao;
    }
}
