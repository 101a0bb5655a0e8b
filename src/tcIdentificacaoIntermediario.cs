/*
 * Identifies an intermediary by its CpfCnpj block and an optional InscricaoMunicipal string.
 */
namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    public class tcIdentificacaoIntermediario {
        
        public tcCpfCnpj CpfCnpj;
        
        public string InscricaoMunicipal;
    }
}
