/*
 * Root CompNfse element grouping an Nfse with its optional cancellation and substitution records;
 * members left null are not written.
 */
namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("CompNfse", Namespace="http://www.centi.com.br/files/nfse.xsd", IsNullable=false)]
    public class tcCompNfse {
        
        public tcNfse Nfse;
        
        public tcCancelamentoNfse NfseCancelamento;
        
        public tcSubstituicaoNfse NfseSubstituicao;
    }
}
