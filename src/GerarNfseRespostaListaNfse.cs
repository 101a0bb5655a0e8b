namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    public class GerarNfseRespostaListaNfse {
        
        /// <summary>
        /// This wrapper holds a single CompNfse element, not an array.
        /// </summary>
        public tcCompNfse CompNfse;
    }
}
