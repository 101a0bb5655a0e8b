/*
 * Root header element that carries two version strings, versao as an attribute on the element and
 * versaoDados as a child element, both typed as XML tokens.
 */
namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd", IsNullable=false)]
    public class cabecalho {
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string versaoDados;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="token")]
        public string versao;
    }
}
