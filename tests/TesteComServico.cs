/*
 * Base for tests that run plugin_centi2 against a local ServicoCenti. The constructor creates a
 * unique temporary folder and makes it the current directory. It then picks a free loopback port,
 * starts the service there with fixed credentials and loads a PFX certificate from the test output
 * folder. Dispose stops the service, restores the previous directory and deletes the folder.
 * Helpers build requests that share one CNPJ and one set of credentials, Url points the plugin's
 * URL templates at the local service, and Xml and Texto read the responses.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using nfsecomum;
using nfsetipos;
using plugins;
using servico_centi;

namespace testes
{
    // Cada teste tem o seu serviço Centi de testes numa porta livre e a sua pasta de trabalho.
    public abstract class TesteComServico : IDisposable
    {
        /// <summary>
        /// Prestador uses this fixed CNPJ, so every request built here identifies the same
        /// provider.
        /// </summary>
        protected const string CNPJ = "11222333000181";
        protected readonly IPluginSolucao plugin = new plugin_centi2();
        protected readonly ServicoCenti servico;
        protected readonly X509Certificate2 certificado;
        private readonly string endereco;
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the directory from
        /// before the switch to the temporary folder, and Dispose restores it.
        /// </summary>
        private readonly string pastaAnterior = Directory.GetCurrentDirectory();
        /// <summary>
        /// The GUID in "N" form is 32 hex digits without hyphens, which gives each test instance
        /// its own folder under the temp path.
        /// </summary>
        private readonly string pasta = Path.Combine(Path.GetTempPath(), "plugin_centi2_" + Guid.NewGuid().ToString("N"));

        protected TesteComServico()
        {
            Directory.CreateDirectory(pasta);
            Directory.SetCurrentDirectory(pasta);
            // Binding to port 0 makes the system assign a free port. The listener is stopped once
            // the number is read, so that the service can bind the port itself.
            TcpListener livre = new TcpListener(IPAddress.Loopback, 0);
            livre.Start();
            endereco = "http://127.0.0.1:" + ((IPEndPoint)livre.LocalEndpoint).Port;
            livre.Stop();
            // The service gets the base address with a trailing slash, plus the same user and
            // password that Credenciais sends.
            servico = new ServicoCenti(endereco + "/", "usuario", "senha");
            servico.Inicia();
            // BaseDirectory is the test output folder, so the certificate is still found after the
            // current directory has moved to the temporary folder.
            certificado = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "certificado.pfx"), "1234");
        }

        public void Dispose()
        {
            // The previous directory is restored before the delete, so the process is not left in
            // a directory that has been removed.
            servico.Para();
            Directory.SetCurrentDirectory(pastaAnterior);
            Directory.Delete(pasta, true);
        }

        // URL do plug-in para o ambiente, com o serviço de testes no lugar do host da Centi.
        protected string Url(string ambiente)
        {
            string producao = null, homologacao = null;
            plugin.RetornaURLs(ref producao, ref homologacao);
            return (ambiente == "h" ? homologacao : producao).Replace("https://api.centi.com.br", endereco);
        }

        protected static tcCredenciais Credenciais()
        {
            return new tcCredenciais { Usuario = "usuario", Senha = "senha" };
        }

        protected static tcIdentificacaoPrestador Prestador()
        {
            return new tcIdentificacaoPrestador { CpfCnpj = new tcCpfCnpj { ItemElementName = ItemChoiceType.Cnpj, Item = CNPJ }, InscricaoMunicipal = "12345" };
        }

        protected static BeltaroEnviarLoteRpsEnvio Lote(string numero, sbyte exigibilidadeIss)
        {
            // Only the number and the exigibilidade vary between calls. For example, numero "15"
            // gives Rps.Id "RPS15" and IdentificacaoRps.Numero "15", series "A", type 1.
            tcInfDeclaracaoPrestacaoServico declaracao = new tcInfDeclaracaoPrestacaoServico
            {
                Rps = new tcInfRps
                {
                    Id = "RPS" + numero,
                    IdentificacaoRps = new tcIdentificacaoRps { Numero = numero, Serie = "A", Tipo = 1 },
                    DataEmissao = new DateTime(2026, 12, 1),
                    Status = 1
                },
                Servico = new tcDadosServico
                {
                    Valores = new tcValoresDeclaracaoServico { ValorServicos = 1000.00m, ValorPis = 6.50m, ValorPisSpecified = true, Aliquota = 2.00m },
                    IssRetido = 2,
                    ItemListaServico = "01.01",
                    Discriminacao = "Manutenção de sistemas",
                    CodigoMunicipio = 3550308,
                    ExigibilidadeISS = exigibilidadeIss
                },
                Prestador = Prestador(),
                Tomador = new tcDadosTomador
                {
                    IdentificacaoTomador = new tcIdentificacaoTomador { CpfCnpj = new tcCpfCnpj { ItemElementName = ItemChoiceType.Cpf, Item = "12345678909" } },
                    RazaoSocial = "Tomador de Testes",
                    Endereco = new tcEndereco { Endereco = "Rua das Flores", Numero = "10", Bairro = "Centro", CodigoMunicipio = 3550308, CodigoMunicipioSpecified = true, Uf = "SP", Cep = "01001000" },
                    Contato = new tcContato { Telefone = "1133334444", Email = "tomador@example.com" }
                },
                OptanteSimplesNacional = 2,
                IncentivoFiscal = 2
            };
            // Every lot built here is sent as production ("p") with lot number 7 and exactly one
            // RPS.
            return new BeltaroEnviarLoteRpsEnvio
            {
                Ambiente = "p",
                Credenciais = Credenciais(),
                EnviarLoteRpsEnvio = new EnviarLoteRpsEnvio { LoteRps = new tcLoteRps { NumeroLote = "7", ListaRps = new[] { new tcDeclaracaoPrestacaoServico { InfDeclaracaoPrestacaoServico = declaracao } } } }
            };
        }

        protected string Emite(string numero)
        {
            string resposta = null;
            // Issuing always uses exigibilidade 1 and the production URL of the local service.
            plugin.BeltaroEnviarLoteRps(Lote(numero, 1), Url("p"), certificado, ref resposta);
            return resposta;
        }

        // Consulta pelo RPS 15 no ambiente, que grava o cache da NFS-e quando ela existe.
        protected string ConsultaRps(string ambiente)
        {
            string resposta = null;
            // The static overload is called with RPS number 15. The same ambiente sets both the
            // request's Ambiente and the URL, so "h" sends a homologation request to the
            // homologation path.
            plugin.BeltaroConsultarNfseRps(ConsultaRps(ambiente, "15"), Url(ambiente), certificado, ref resposta);
            return resposta;
        }

        protected static BeltaroConsultarNfseRpsEnvio ConsultaRps(string ambiente, string numero)
        {
            return new BeltaroConsultarNfseRpsEnvio
            {
                Ambiente = ambiente,
                Credenciais = Credenciais(),
                ConsultarNfseRpsEnvio = new ConsultarNfseRpsEnvio { IdentificacaoRps = new tcIdentificacaoRps { Numero = numero, Serie = "A", Tipo = 1 }, Prestador = Prestador() }
            };
        }

        // Número da NFS-e no integrador: o ano e o número da prefeitura com zeros à esquerda.
        protected static BeltaroConsultarNfseEnvio ConsultaNfse(string numero)
        {
            // Only NumeroNfseInicial is set and no final number is given. The caller passes the
            // number already formatted.
            return new BeltaroConsultarNfseEnvio
            {
                Ambiente = "p",
                Credenciais = Credenciais(),
                ConsultarNfseFaixaEnvio = new ConsultarNfseFaixaEnvio { Prestador = Prestador(), Faixa = new ConsultarNfseFaixaEnvioFaixa { NumeroNfseInicial = numero } }
            };
        }

        protected static XmlDocument Xml(string texto)
        {
            XmlDocument doc = new XmlDocument();
            // LoadXml throws XmlException on text that is not well-formed XML, so a response that
            // is not XML fails the test at this point.
            doc.LoadXml(texto);
            return doc;
        }

        protected static string Texto(XmlDocument doc, string nome)
        {
            // The "*" namespace matches the local name in any namespace, so qualified and
            // unqualified elements are both found. Only the first match's text is returned, or
            // null when there is none.
            XmlNodeList nos = doc.GetElementsByTagName(nome, "*");
            return nos.Count == 0 ? null : nos[0].InnerText;
        }
    }
}
