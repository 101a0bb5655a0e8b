/*
 * Identifies an issued NFS-e by Numero, CpfCnpj, InscricaoMunicipal and a municipality code.
 * Numero is kept as text, so long numbers keep every digit.
 */
namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    public class tcIdentificacaoNfse {
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string Numero;
        
        public tcCpfCnpj CpfCnpj;
        
        public string InscricaoMunicipal;
        
        public int CodigoMunicipio;
    }
}
