namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd", IsNullable=false)]
    public class ConsultarNfseRpsResposta {
        
        /// <summary>
        /// Either the invoice or the message list is present; the absent one stays null.
        /// </summary>
        public tcCompNfse CompNfse;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("MensagemRetorno", IsNullable=false)]
        public tcMensagemRetorno[] ListaMensagemRetorno;
    }
}
