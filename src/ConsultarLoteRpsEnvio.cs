namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd", IsNullable=false)]
    public class ConsultarLoteRpsEnvio {
        
        public tcIdentificacaoPrestador Prestador;
        
        /// <summary>
        /// The receipt returned when the batch was sent.
        /// </summary>
        public string Protocolo;
    }
}
