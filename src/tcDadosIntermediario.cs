/*
 * Data for an intermediary, made of its IdentificacaoIntermediario block and RazaoSocial, either
 * of which is omitted when null.
 */
namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    public class tcDadosIntermediario {
        
        public tcIdentificacaoIntermediario IdentificacaoIntermediario;
        
        public string RazaoSocial;
    }
}
