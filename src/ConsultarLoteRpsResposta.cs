namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd", IsNullable=false)]
    public class ConsultarLoteRpsResposta {
        
        /// <summary>
        /// The element name read decides the type of Item: the invoice list or one of the two
        /// message lists.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
        [System.Xml.Serialization.XmlElementAttribute("ListaMensagemRetornoLote", typeof(ListaMensagemRetornoLote))]
        [System.Xml.Serialization.XmlElementAttribute("ListaNfse", typeof(ConsultarLoteRpsRespostaListaNfse))]
        public object Item;
    }
}
