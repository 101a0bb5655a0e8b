/*
 * Wraps the batch's ListaRps element, which in this class holds a single Rps entry.
 */
namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    public class tcLoteRpsListaRps {
        
        public tcDeclaracaoPrestacaoServico Rps;
    }
}
