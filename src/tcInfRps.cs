/*
 * Content of an RPS: its IdentificacaoRps, DataEmissao, Status, the RpsSubstituido it replaces if
 * any, and an Id attribute. DataEmissao and Status are always written.
 */
namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    public class tcInfRps {
        
        public tcIdentificacaoRps IdentificacaoRps;
        
        public System.DateTime DataEmissao;
        
        public sbyte Status;
        
        public tcIdentificacaoRps RpsSubstituido;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id;
    }
}
