// Stand-in for Centi's NFS-e web service: answers POST requests whose JSON body is
// {"xml","usuario","senha"} on the paths the plug-in builds (/nfe/gerar/..., /nfe/consultar/rps/...,
// /nfe/consultar/homologacao/rps/..., /nfe/cancelar/...). It accepts only the credentials it was
// started with, checks every Signature present, and keeps the NFS-e it issues in memory while it
// runs. Every answer is XML in Centi's namespace, errors included.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Xml;

namespace servico_centi
{
    [DataContract]
    public class Pedido
    {
        [DataMember] public string xml;
        [DataMember] public string usuario;
        [DataMember] public string senha;
    }

    public class NfseEmitida
    {
        public string Numero;
        public string Id;
        public string CodigoVerificacao;
        public string Rps;
        public bool Cancelada;
        public XmlElement CompNfse;
    }

    public class ServicoCenti
    {
        public const string NAMESPACE = "http://www.centi.com.br/files/nfse.xsd";

        private readonly HttpListener listener = new HttpListener();
        private readonly string usuario;
        private readonly string senha;
        private readonly XmlDocument notas = new XmlDocument();
        public readonly List<NfseEmitida> Emitidas = new List<NfseEmitida>();
        public int Pedidos;

        public ServicoCenti(string endereco, string usuario, string senha)
        {
            listener.Prefixes.Add(endereco);
            this.usuario = usuario;
            this.senha = senha;
        }

        public static void Main(string[] args)
        {
            string endereco = args.Length > 0 ? args[0] : "http://127.0.0.1:8080/";
            ServicoCenti servico = new ServicoCenti(endereco, args.Length > 1 ? args[1] : "usuario", args.Length > 2 ? args[2] : "senha");
            servico.Inicia();
            Console.WriteLine("Serviço Centi de testes em " + endereco + " (Ctrl+C encerra)");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Inicia()
        {
            listener.Start();
            Thread thread = new Thread(delegate()
            {
                while (listener.IsListening)
                {
                    try { Atende(listener.GetContext()); }
                    catch (HttpListenerException) { }
                    catch (ObjectDisposedException) { }
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void Para()
        {
            listener.Close();
        }

        private void Atende(HttpListenerContext contexto)
        {
            string caminho = contexto.Request.Url.AbsolutePath;
            string resposta;
            lock (Emitidas)
            {
                Pedidos++;
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " POST " + caminho);
                resposta = Responde(caminho, contexto.Request.InputStream);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(resposta);
            contexto.Response.ContentType = "application/xml; charset=utf-8";
            contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
            contexto.Response.Close();
        }

        private string Responde(string caminho, Stream corpo)
        {
            string raiz = caminho.StartsWith("/nfe/gerar/") ? "GerarNfseResposta" :
                caminho.StartsWith("/nfe/cancelar/") ? "CancelarNfseResposta" : "ConsultarNfseRpsResposta";
            Pedido pedido;
            XmlDocument doc = new XmlDocument();
            try
            {
                pedido = (Pedido)new DataContractJsonSerializer(typeof(Pedido)).ReadObject(corpo);
                doc.PreserveWhitespace = true;
                doc.LoadXml(pedido.xml);
            }
            catch (Exception ex)
            {
                return Recusa(raiz, "E1", "Pedido inválido: " + ex.Message);
            }
            if (pedido.usuario != usuario || pedido.senha != senha)
            {
                return Recusa(raiz, "E2", "Usuário ou senha inválidos");
            }
            foreach (XmlElement assinatura in doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl))
            {
                SignedXml signedXml = new SignedXml(doc);
                signedXml.LoadXml(assinatura);
                if (!signedXml.CheckSignature())
                {
                    return Recusa(raiz, "E3", "Assinatura inválida");
                }
            }

            if (caminho.StartsWith("/nfe/gerar/"))
            {
                return Gera(doc, caminho.Split('/'));
            }
            if (caminho.StartsWith("/nfe/consultar/rps/") || caminho.StartsWith("/nfe/consultar/homologacao/rps/"))
            {
                NfseEmitida nfse = Emitidas.Find(n => n.Rps == ChaveRps(doc));
                if (nfse == null)
                {
                    return Recusa(raiz, "E4", "RPS não encontrado");
                }
                return Resposta("GerarNfseResposta", "ListaNfse", nfse.CompNfse);
            }
            if (caminho.StartsWith("/nfe/cancelar/"))
            {
                return Cancela(doc);
            }
            return Recusa(raiz, "E5", "Operação desconhecida: " + caminho);
        }

        private string Gera(XmlDocument doc, string[] partes)
        {
            XmlElement declaracao = (XmlElement)doc.GetElementsByTagName("Rps", NAMESPACE)[0];
            XmlElement servico = (XmlElement)doc.GetElementsByTagName("Servico", NAMESPACE)[0];
            if (declaracao == null || servico == null)
            {
                return Recusa("GerarNfseResposta", "E6", "RPS sem declaração do serviço");
            }
            string rps = ChaveRps(doc);
            if (Emitidas.Exists(n => n.Rps == rps))
            {
                return Recusa("GerarNfseResposta", "E7", "RPS já emitido: " + rps);
            }

            NfseEmitida nfse = new NfseEmitida();
            nfse.Numero = (Emitidas.Count + 1).ToString();
            nfse.Id = "NFSe" + nfse.Numero;
            nfse.CodigoVerificacao = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            nfse.Rps = rps;
            nfse.CompNfse = notas.CreateElement("CompNfse", NAMESPACE);
            XmlElement nota = Filho(nfse.CompNfse, "Nfse", null);
            nota.SetAttribute("versao", "2.00");
            XmlElement inf = Filho(nota, "InfNfse", null);
            inf.SetAttribute("Id", nfse.Id);
            Filho(inf, "Numero", nfse.Numero);
            Filho(inf, "CodigoVerificacao", nfse.CodigoVerificacao);
            Filho(inf, "DataEmissao", XmlConvert.ToString(DateTime.Now, "yyyy-MM-ddTHH:mm:ss"));
            Filho(inf, "OutrasInformacoes", "NFS-e emitida pelo serviço de testes");
            XmlElement orgao = Filho(inf, "OrgaoGerador", null);
            Filho(orgao, "CodigoMunicipio", Texto(servico, "CodigoMunicipio"));
            Filho(orgao, "Uf", partes[partes.Length - 2]);
            XmlElement declarada = Filho(inf, "DeclaracaoPrestacaoServico", null);
            foreach (XmlNode no in declaracao.ChildNodes)
            {
                declarada.AppendChild(notas.ImportNode(no, true));
            }
            Emitidas.Add(nfse);
            return Resposta("GerarNfseResposta", "ListaNfse", nfse.CompNfse);
        }

        private string Cancela(XmlDocument doc)
        {
            XmlElement identificacao = (XmlElement)doc.GetElementsByTagName("IdentificacaoNfse", NAMESPACE)[0];
            if (identificacao == null)
            {
                return Recusa("CancelarNfseResposta", "E8", "Pedido sem IdentificacaoNfse");
            }
            NfseEmitida nfse = Emitidas.Find(n => n.Numero == Texto(identificacao, "Numero"));
            if (nfse == null)
            {
                return Recusa("CancelarNfseResposta", "E9", "NFS-e não encontrada");
            }
            if (nfse.Id != Texto(identificacao, "Id") || nfse.CodigoVerificacao != Texto(identificacao, "CodigoVerificacao"))
            {
                return Recusa("CancelarNfseResposta", "E10", "Id ou código de verificação não confere");
            }
            if (nfse.Cancelada)
            {
                return Recusa("CancelarNfseResposta", "E11", "NFS-e já cancelada");
            }
            nfse.Cancelada = true;
            XmlElement cancelamento = Filho(nfse.CompNfse, "NfseCancelamento", null);
            cancelamento.SetAttribute("versao", "2.00");
            Filho(Filho(cancelamento, "Confirmacao", null), "DataHora", XmlConvert.ToString(DateTime.Now, "yyyy-MM-ddTHH:mm:ss"));
            return Resposta("CancelarNfseResposta", null, nfse.CompNfse);
        }

        // Numero/Serie/Tipo do primeiro IdentificacaoRps do pedido.
        private static string ChaveRps(XmlDocument doc)
        {
            XmlElement identificacao = (XmlElement)doc.GetElementsByTagName("IdentificacaoRps", NAMESPACE)[0];
            if (identificacao == null) return "";
            return Texto(identificacao, "Numero") + "/" + Texto(identificacao, "Serie") + "/" + Texto(identificacao, "Tipo");
        }

        private static string Texto(XmlElement pai, string nome)
        {
            XmlNode no = pai.GetElementsByTagName(nome, NAMESPACE)[0];
            return no == null ? null : no.InnerText;
        }

        private static XmlElement Filho(XmlElement pai, string nome, string texto)
        {
            XmlElement filho = pai.OwnerDocument.CreateElement(nome, NAMESPACE);
            if (texto != null) filho.InnerText = texto;
            pai.AppendChild(filho);
            return filho;
        }

        private static string Resposta(string raiz, string lista, XmlElement compNfse)
        {
            XmlDocument resposta = new XmlDocument();
            XmlElement pai = resposta.CreateElement(raiz, NAMESPACE);
            resposta.AppendChild(pai);
            if (lista != null) pai = Filho(pai, lista, null);
            pai.AppendChild(resposta.ImportNode(compNfse, true));
            return resposta.OuterXml;
        }

        // Recusa: a primeira mensagem diz que o pedido foi recusado, a segunda o motivo.
        private static string Recusa(string raiz, string codigo, string motivo)
        {
            XmlDocument resposta = new XmlDocument();
            XmlElement lista = Filho((XmlElement)resposta.AppendChild(resposta.CreateElement(raiz, NAMESPACE)), "ListaMensagemRetorno", null);
            XmlElement mensagem = Filho(lista, "MensagemRetorno", null);
            Filho(mensagem, "Codigo", "E0");
            Filho(mensagem, "Mensagem", "Pedido recusado");
            mensagem = Filho(lista, "MensagemRetorno", null);
            Filho(mensagem, "Codigo", codigo);
            Filho(mensagem, "Mensagem", motivo);
            return resposta.OuterXml;
        }
    }
}
