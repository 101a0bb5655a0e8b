/*
 * Exercises plugin_centi2 through IPluginSolucao without starting any service: it checks the
 * version string, the production and homologation URL templates, and the error response that the
 * synchronous batch send returns. Each test passes a null string by ref and asserts on what the
 * plugin writes back. Parallel test runs are switched off for the assembly because TesteComServico
 * changes the process-wide current directory for each test.
 */
using nfsecomum;
using plugins;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace testes
{
    public class PluginTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own plugin
        /// object.
        /// </summary>
        private readonly IPluginSolucao plugin = new plugin_centi2();

        [Fact]
        public void VersaoDa2()
        {
            string versao = null;
            plugin.Versao(ref versao);
            Assert.Equal("2", versao);
        }

        [Fact]
        public void RetornaURLsDeProducaoEHomologacao()
        {
            string producao = null, homologacao = null;
            plugin.RetornaURLs(ref producao, ref homologacao);
            Assert.Equal("https://api.centi.com.br/nfe/operacao/UF/MUNICIPIO", producao);
            Assert.Equal("https://api.centi.com.br/nfe/operacao/homologacao/UF/MUNICIPIO", homologacao);
        }

        [Fact]
        public void EnvioSincronoDaOperacaoNaoImplementada()
        {
            string resposta = null;
            // No service is running here, so the assertions only show that the plugin writes a
            // response for this call.
            plugin.BeltaroEnviarLoteRpsSincrono(new BeltaroEnviarLoteRpsEnvio(), "", null, 1, 1, ref resposta);
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml(resposta);
            Assert.Equal("EnviarLoteRpsSincronoResposta", doc.DocumentElement.LocalName);
            Assert.Equal("http://www.abrasf.org.br/nfse.xsd", doc.DocumentElement.NamespaceURI);
            // The code is read from the first Codigo element anywhere in the document, so the test
            // does not depend on where the error list sits in the response.
            Assert.Equal("E99", doc.GetElementsByTagName("Codigo")[0].InnerText);
            Assert.Contains("EnviarLoteRpsSincrono", doc.GetElementsByTagName("Mensagem")[0].InnerText);
        }
    }
}
