namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd", IsNullable=false)]
    public class CancelarNfseResposta {
        
        /// <summary>
        /// Item holds the cancellation receipt or the message list, as the element name says.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
        [System.Xml.Serialization.XmlElementAttribute("RetCancelamento", typeof(RetCancelamento))]
        public object Item;
    }
}
