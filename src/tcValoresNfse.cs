/*
 * Values of an issued NFS-e, namely BaseCalculo, Aliquota, ValorIss and ValorLiquidoNfse, all
 * decimals that are written on every serialization.
 */
namespace nfse_centi {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd")]
    public class tcValoresNfse {
        
        public decimal BaseCalculo;
        
        public decimal Aliquota;
        
        public decimal ValorIss;
        
        public decimal ValorLiquidoNfse;
    }
}
