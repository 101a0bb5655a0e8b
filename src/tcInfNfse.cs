/*
 * Body of an issued NFS-e: Numero, CodigoVerificacao, DataEmissao, the replaced note's number,
 * ValoresNfse, ValorCredito, provider address, OrgaoGerador, the declaration it came from, and an
 * Id attribute.
 */
namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    public class tcInfNfse {
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string Numero;
        
        public string CodigoVerificacao;
        
        /// <summary>
        /// DataEmissao has no Specified flag and is always written, while ValorCredito is written
        /// only when ValorCreditoSpecified is true.
        /// </summary>
        public System.DateTime DataEmissao;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string NfseSubstituida;
        
        public string OutrasInformacoes;
        
        public tcValoresNfse ValoresNfse;
        
        public decimal ValorCredito;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValorCreditoSpecified;
        
        public tcEndereco EnderecoPrestadorServico;
        
        public tcIdentificacaoOrgaoGerador OrgaoGerador;
        
        public tcDeclaracaoPrestacaoServico DeclaracaoPrestacaoServico;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id;
    }
}
