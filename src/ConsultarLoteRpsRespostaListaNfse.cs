namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    public class ConsultarLoteRpsRespostaListaNfse {
        
        /// <summary>
        /// The repeated CompNfse elements sit directly under ListaNfse.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("CompNfse")]
        public tcCompNfse[] CompNfse;
    }
}
