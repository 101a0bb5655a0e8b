namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd", IsNullable=false)]
    public class ConsultarNfseRpsEnvio {
        
        /// <summary>
        /// IdentificacaoRps comes first, so its Numero, Serie and Tipo are the first of the document.
        /// </summary>
        public tcIdentificacaoRps IdentificacaoRps;
        
        public tcIdentificacaoPrestador Prestador;
    }
}
