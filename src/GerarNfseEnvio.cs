namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd", IsNullable=false)]
    public class GerarNfseEnvio {
        
        /// <summary>
        /// One declaration per request; its Signature follows InfDeclaracaoPrestacaoServico.
        /// </summary>
        public tcDeclaracaoPrestacaoServico Rps;
    }
}
