// Exemplo de host: faz a parte do integrador que carrega o plug-in pela interface IPluginSolucao,
// lê o pedido ABRASF de um arquivo, chama a operação e imprime a resposta.
using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using nfsecomum;
using nfsetipos;
using plugins;

namespace example
{
    /// <summary>
    /// Each operation goes through the IPluginSolucao interface, so only this constructor ties the
    /// host to a particular plug-in.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The first argument picks the operation and the optional second argument is the path of
        /// the request file. The method returns 0 after printing the reply, and 1 when the
        /// operation is missing or unknown.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("uso: mono example.exe <versao|urls|enviar|sincrono|consultarlote|consultarrps|consultarnfse|cancelar> [pedido.xml]");
                return 1;
            }
            IPluginSolucao plugin = new plugin_centi2();
            string ambiente = ConfigurationManager.AppSettings["ambiente"];
            // An absent usuario or senha setting leaves that field null, and nothing here checks
            // for it.
            tcCredenciais credenciais = new tcCredenciais { Usuario = ConfigurationManager.AppSettings["usuario"], Senha = ConfigurationManager.AppSettings["senha"] };
            string producao = null, homologacao = null;
            // Both variables start null, and the plug-in fills them through ref.
            plugin.RetornaURLs(ref producao, ref homologacao);
            // The endereco setting must be present. Only the path of the plug-in's URL is kept and
            // appended to endereco with its trailing slashes removed, so the request reaches
            // another host on the same path. Ambiente "h" takes the homologação URL and any other
            // value, null included, takes produção; new Uri needs that URL to be absolute.
            string url = ConfigurationManager.AppSettings["endereco"].TrimEnd('/') + new Uri(ambiente == "h" ? homologacao : producao).AbsolutePath;
            string arquivo = ConfigurationManager.AppSettings["certificado"];
            // An empty or absent certificado setting passes a null certificate to the plug-in.
            // Otherwise the file is opened with senhaCertificado as its password.
            X509Certificate2 certificado = string.IsNullOrEmpty(arquivo) ? null : new X509Certificate2(arquivo, ConfigurationManager.AppSettings["senhaCertificado"]);
            // Without a second argument pedido is null, and Le then yields no request.
            string pedido = args.Length > 1 ? args[1] : null;

            string resposta = null;
            switch (args[0])
            {
                case "versao":
                    plugin.Versao(ref resposta);
                    break;
                case "urls":
                    // This prints the plug-in's own two URLs, one per line, not the rewritten url.
                    resposta = producao + Environment.NewLine + homologacao;
                    break;
                case "enviar":
                    plugin.BeltaroEnviarLoteRps(new BeltaroEnviarLoteRpsEnvio { Ambiente = ambiente, Credenciais = credenciais, EnviarLoteRpsEnvio = Le<EnviarLoteRpsEnvio>(pedido) }, url, certificado, ref resposta);
                    break;
                case "sincrono":
                    // This passes 3 as tentativas and 1000 as intervalo to the plug-in.
                    plugin.BeltaroEnviarLoteRpsSincrono(new BeltaroEnviarLoteRpsEnvio { Ambiente = ambiente, Credenciais = credenciais, EnviarLoteRpsEnvio = Le<EnviarLoteRpsEnvio>(pedido) }, url, certificado, 3, 1000, ref resposta);
                    break;
                case "consultarlote":
                    plugin.BeltaroConsultarLoteRps(new BeltaroConsultarLoteRpsEnvio { Ambiente = ambiente, Credenciais = credenciais, ConsultarLoteRpsEnvio = Le<ConsultarLoteRpsEnvio>(pedido) }, url, certificado, ref resposta);
                    break;
                case "consultarrps":
                    plugin.BeltaroConsultarNfseRps(new BeltaroConsultarNfseRpsEnvio { Ambiente = ambiente, Credenciais = credenciais, ConsultarNfseRpsEnvio = Le<ConsultarNfseRpsEnvio>(pedido) }, url, certificado, ref resposta);
                    break;
                case "consultarnfse":
                    plugin.BeltaroConsultarNfse(new BeltaroConsultarNfseEnvio { Ambiente = ambiente, Credenciais = credenciais, ConsultarNfseFaixaEnvio = Le<ConsultarNfseFaixaEnvio>(pedido) }, url, certificado, ref resposta);
                    break;
                case "cancelar":
                    plugin.BeltaroCancelarNfse(new BeltaroCancelarNfseEnvio { Ambiente = ambiente, Credenciais = credenciais, CancelarNfseEnvio = Le<CancelarNfseEnvio>(pedido) }, url, certificado, ref resposta);
                    break;
                // An unknown operation writes only to standard error and prints nothing to
                // standard output.
                default:
                    Console.Error.WriteLine("operação desconhecida: " + args[0]);
                    return 1;
            }
            // The reply is printed unchanged, and a null reply prints an empty line.
            Console.WriteLine(resposta);
            return 0;
        }

        // Pedido ABRASF lido do arquivo; sem arquivo, nenhum pedido.
        private static T Le<T>(string arquivo)
        {
            // Every request class read here is a reference type, so default(T) is null and the
            // operation gets a wrapper whose ABRASF payload is null.
            if (arquivo == null) return default(T);
            using (FileStream stream = File.OpenRead(arquivo))
            {
                // The file's root element must match T's XmlRoot name and ABRASF namespace, or
                // Deserialize throws. The using block closes the file even then.
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
