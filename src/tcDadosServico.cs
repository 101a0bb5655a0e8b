/*
 * Service data for a declaration: Valores, tax flags and codes, Discriminacao text and
 * municipality. Optional numeric fields are paired with a Specified flag that XmlSerializer checks
 * before writing and sets to true when it reads the element.
 */
namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    public class tcDadosServico {
        
        public tcValoresDeclaracaoServico Valores;
        
        public sbyte IssRetido;
        
        /// <summary>
        /// If this flag is false, IssRetido is omitted even when it holds a value, so set it to
        /// true whenever IssRetido is assigned.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IssRetidoSpecified;
        
        public sbyte ResponsavelRetencao;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ResponsavelRetencaoSpecified;
        
        public string ItemListaServico;
        
        public int CodigoCnae;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CodigoCnaeSpecified;
        
        public string CodigoTributacaoMunicipio;
        
        public string Discriminacao;
        
        /// <summary>
        /// CodigoMunicipio has no Specified flag, so it is always written, as 0 if it was never
        /// set.
        /// </summary>
        public int CodigoMunicipio;
        
        public string CodigoPais;
        
        public sbyte ExigibilidadeISS;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExigibilidadeISSSpecified;
        
        public int MunicipioIncidencia;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MunicipioIncidenciaSpecified;
        
        public string NumeroProcesso;
    }
}
