namespace nfse_centi {
    using System.Xml.Serialization;

    /// <summary>
    /// Names the element that tcCpfCnpj.Item is written under.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.centi.com.br/files/nfse.xsd", IncludeInSchema=false)]
    public enum ItemChoiceType {
        
        Cpf,
        
        Cnpj,
    }
}
