/*
 * Contact data made of Telefone and Email, both optional strings that are omitted when null.
 */
namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    public class tcContato {
        
        public string Telefone;
        
        public string Email;
    }
}
