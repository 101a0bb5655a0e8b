/*
 * A batch of RPS identified by NumeroLote, CpfCnpj and InscricaoMunicipal, with Id and versao
 * written as attributes rather than elements.
 */
namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    public class tcLoteRps {
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string NumeroLote;
        
        public tcCpfCnpj CpfCnpj;
        
        public string InscricaoMunicipal;
        
        /// <summary>
        /// QuantidadeRps is a plain int set by the caller; nothing here derives it from ListaRps.
        /// </summary>
        public int QuantidadeRps;
        
        public tcLoteRpsListaRps ListaRps;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="token")]
        public string versao;
    }
}
