namespace nfse_centi {
    using System.Xml.Serialization;

    /// <summary>
    /// The XML digital signature element. The plug-in never reads a signature's parts, so the
    /// serializer skips its content; AssinadorXml writes it into the document itself.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.w3.org/2000/09/xmldsig#")]
    [System.Xml.Serialization.XmlRootAttribute("Signature", Namespace="http://www.w3.org/2000/09/xmldsig#", IsNullable=false)]
    public class SignatureType {
    }
}
