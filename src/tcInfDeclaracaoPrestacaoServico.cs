/*
 * Content of a service declaration: the Rps, Competencia date, Servico, Prestador, Tomador,
 * Intermediario, ConstrucaoCivil and tax regime flags. Nested references are omitted when null,
 * and the date and sbyte flags are omitted unless their Specified flag is true.
 */
namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    public class tcInfDeclaracaoPrestacaoServico {
        
        public tcInfRps Rps;
        
        public System.DateTime Competencia;
        
        /// <summary>
        /// Set CompetenciaSpecified to true when assigning Competencia, or the date is dropped from
        /// the output without any error.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CompetenciaSpecified;
        
        public tcDadosServico Servico;
        
        public tcIdentificacaoPrestador Prestador;
        
        public tcDadosTomador Tomador;
        
        public tcDadosIntermediario Intermediario;
        
        public tcDadosConstrucaoCivil ConstrucaoCivil;
        
        public sbyte RegimeEspecialTributacao;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RegimeEspecialTributacaoSpecified;
        
        public sbyte OptanteSimplesNacional;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OptanteSimplesNacionalSpecified;
        
        public sbyte IncentivoFiscal;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncentivoFiscalSpecified;
    }
}
