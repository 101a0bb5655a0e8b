namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd", IsNullable=false)]
    public class GerarNfseResposta {
        
        /// <summary>
        /// A reply carries either the issued invoice or the message list; the absent one stays null.
        /// </summary>
        public GerarNfseRespostaListaNfse ListaNfse;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("MensagemRetorno", IsNullable=false)]
        public tcMensagemRetorno[] ListaMensagemRetorno;
    }
}
