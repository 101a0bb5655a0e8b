// Stand-in for the NFS-e integrator's plug-in library (namespace nfsecomum): the interface that
// the integrator loads a plug-in through, the requests it hands on, and the helpers a plug-in
// calls. Only the members that the plug-in and the example call are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Schema;

namespace nfsecomum
{
    public interface IPluginSolucao
    {
        void Versao(ref string versao);
        void RetornaURLs(ref string producao, ref string homologacao);
        void BeltaroEnviarLoteRps(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
        void BeltaroEnviarLoteRpsSincrono(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, int tentativas, int intervalo, ref string resposta);
        void BeltaroConsultarLoteRps(BeltaroConsultarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
        void BeltaroConsultarNfseRps(BeltaroConsultarNfseRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
        void BeltaroConsultarNfse(BeltaroConsultarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
        void BeltaroCancelarNfse(BeltaroCancelarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
    }

    // Cada pedido do integrador: Ambiente "h" é homologação, qualquer outro valor produção.
    public class BeltaroEnviarLoteRpsEnvio
    {
        public string Ambiente;
        public nfsetipos.tcCredenciais Credenciais;
        public nfsetipos.EnviarLoteRpsEnvio EnviarLoteRpsEnvio;
    }

    public class BeltaroConsultarLoteRpsEnvio
    {
        public string Ambiente;
        public nfsetipos.tcCredenciais Credenciais;
        public nfsetipos.ConsultarLoteRpsEnvio ConsultarLoteRpsEnvio;
    }

    public class BeltaroConsultarNfseRpsEnvio
    {
        public string Ambiente;
        public nfsetipos.tcCredenciais Credenciais;
        public nfsetipos.ConsultarNfseRpsEnvio ConsultarNfseRpsEnvio;
    }

    public class BeltaroConsultarNfseEnvio
    {
        public string Ambiente;
        public nfsetipos.tcCredenciais Credenciais;
        public nfsetipos.ConsultarNfseFaixaEnvio ConsultarNfseFaixaEnvio;
    }

    public class BeltaroCancelarNfseEnvio
    {
        public string Ambiente;
        public nfsetipos.tcCredenciais Credenciais;
        public nfsetipos.CancelarNfseEnvio CancelarNfseEnvio;
    }

    public static class Log
    {
        // Acrescenta a linha, com data e hora, ao arquivo de log da pasta de trabalho.
        public static void WriteLine(string texto)
        {
            File.AppendAllText("nfse.log", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " " + texto + Environment.NewLine);
        }
    }

    public static class Rotinas
    {
        // Resposta ABRASF <{operacao}Resposta> dizendo, com o código E99, que a operação não existe.
        public static string OperacaoNaoImplementada(string operacao)
        {
            return "<" + operacao + "Resposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno><MensagemRetorno>" +
                "<Codigo>E99</Codigo><Mensagem>Operação " + operacao + " não implementada</Mensagem>" +
                "</MensagemRetorno></ListaMensagemRetorno></" + operacao + "Resposta>";
        }
    }

    public static class AssinadorXml
    {
        // Assinatura XML-DSig envelopada (RSA-SHA1) do primeiro elemento "tag" que tem o atributo
        // atributoId, referenciado como "#" + valor; sem atributo, a referência é o documento
        // inteiro (""). A Signature vai logo depois do elemento tagAnterior, ou do assinado.
        public static void AssinaXML(X509Certificate2 certificado, string tag, string atributoId, string tagAnterior, ref XmlDocument doc)
        {
            XmlElement assinado = null;
            foreach (XmlElement elemento in doc.GetElementsByTagName(tag, "*"))
            {
                if (atributoId == null || elemento.HasAttribute(atributoId))
                {
                    assinado = elemento;
                    break;
                }
            }
            if (assinado == null)
            {
                throw new ArgumentException("Elemento a assinar não encontrado: " + tag);
            }

            SignedXml signedXml = new SignedXml(doc);
            signedXml.SigningKey = certificado.PrivateKey;
            signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;
            Reference referencia = new Reference(atributoId == null ? "" : "#" + assinado.GetAttribute(atributoId));
            referencia.DigestMethod = SignedXml.XmlDsigSHA1Url;
            referencia.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            referencia.AddTransform(new XmlDsigC14NTransform());
            signedXml.AddReference(referencia);
            signedXml.KeyInfo = new KeyInfo();
            signedXml.KeyInfo.AddClause(new KeyInfoX509Data(certificado));
            signedXml.ComputeSignature();

            XmlNode anterior = tagAnterior == null ? assinado : doc.GetElementsByTagName(tagAnterior, "*")[0];
            anterior.ParentNode.InsertAfter(doc.ImportNode(signedXml.GetXml(), true), anterior);
        }
    }

    public static class ValidadorXml
    {
        // Valida o documento contra o schema da pasta "schemas" ao lado do programa; lança
        // exceção com os erros quando o documento não confere, e assim nada é enviado.
        public static void ValidaXML(string ns, string arquivo, XmlDocument doc)
        {
            XmlSchemaSet schemas = new XmlSchemaSet();
            schemas.Add(ns, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schemas", arquivo));
            List<string> erros = new List<string>();
            doc.Schemas = schemas;
            doc.Validate(delegate(object sender, ValidationEventArgs e) { erros.Add(e.Message); });
            if (erros.Count > 0)
            {
                throw new XmlSchemaValidationException("XML inválido (" + arquivo + "): " + string.Join(" | ", erros));
            }
        }
    }
}
