/*
 * Sends RPS lotes through the plug-in to the test service and checks what the service stored. The
 * service keeps the declaration elements of each RPS, so the stored CompNfse shows what the
 * plug-in sent. Invalid RPS are stopped by schema validation before any request. An HTTPS address
 * with no certificate still opens a connection.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Schema;
using nfsecomum;
using servico_centi;
using Xunit;

namespace testes
{
    public class EnvioTests : TesteComServico
    {
        /// <summary>
        /// XML-DSig namespace, used to find the Signature copied into the stored NFS-e.
        /// </summary>
        private const string DSIG = "http://www.w3.org/2000/09/xmldsig#";

        [Fact]
        public void EnviarLoteRpsEmiteANfseAssinada()
        {
            XmlDocument resposta = Xml(Emite("15"));

            Assert.Equal("EnviarLoteRpsResposta", resposta.DocumentElement.LocalName);
            Assert.Equal("http://www.abrasf.org.br/nfse.xsd", resposta.DocumentElement.NamespaceURI);
            Assert.Equal("7", Texto(resposta, "NumeroLote"));
            Assert.NotEmpty(Texto(resposta, "DataRecebimento"));
            // Protocolo 15.A.1 carries the same RPS number, series and type as the service's key
            // 15/A/1.
            Assert.Equal("15.A.1", Texto(resposta, "Protocolo"));
            // O serviço só emite depois de conferir a assinatura, que segue InfDeclaracaoPrestacaoServico.
            NfseEmitida nfse = Assert.Single(servico.Emitidas);
            Assert.Equal("15/A/1", nfse.Rps);
            Assert.Equal("Manutenção de sistemas", nfse.CompNfse.GetElementsByTagName("Discriminacao", ServicoCenti.NAMESPACE)[0].InnerText);
            XmlNode assinatura = nfse.CompNfse.GetElementsByTagName("Signature", DSIG)[0];
            Assert.Equal("InfDeclaracaoPrestacaoServico", assinatura.PreviousSibling.LocalName);
            // The reference URI #RPS15 points at the Id of RPS 15.
            Assert.Equal("#RPS15", ((XmlElement)assinatura).GetElementsByTagName("Reference", DSIG)[0].Attributes["URI"].Value);
        }

        [Fact]
        public void RpsForaDoSchemaERecusadoSemEnvio()
        {
            Assert.ThrowsAny<XmlSchemaException>(() =>
            {
                string resposta = null;
                // Number 15A does not fit the schema, so validation throws before anything is
                // sent, leaving Pedidos at 0.
                plugin.BeltaroEnviarLoteRps(Lote("15A", 1), Url("p"), certificado, ref resposta);
            });
            Assert.Equal(0, servico.Pedidos);
        }

        [Fact]
        public void MunicipioIncidenciaSoSegueComExigibilidade1_6_7()
        {
            string resposta = null;
            plugin.BeltaroEnviarLoteRps(Lote("15", 1), Url("p"), certificado, ref resposta);
            plugin.BeltaroEnviarLoteRps(Lote("16", 2), Url("p"), certificado, ref resposta);

            Assert.Equal("3550308", servico.Emitidas[0].CompNfse.GetElementsByTagName("MunicipioIncidencia", ServicoCenti.NAMESPACE)[0].InnerText);
            // The second RPS, with ExigibilidadeISS 2, reaches the service without
            // MunicipioIncidencia.
            Assert.Equal(0, servico.Emitidas[1].CompNfse.GetElementsByTagName("MunicipioIncidencia", ServicoCenti.NAMESPACE).Count);
            Assert.Equal("2", servico.Emitidas[1].CompNfse.GetElementsByTagName("ExigibilidadeISS", ServicoCenti.NAMESPACE)[0].InnerText);
        }

        [Fact]
        public void TomadorSemIdentificacaoEEmitido()
        {
            BeltaroEnviarLoteRpsEnvio lote = Lote("15", 1);
            // Without IdentificacaoTomador the RPS is still emitted, and the tomador's name still
            // reaches the service.
            lote.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador.IdentificacaoTomador = null;
            string resposta = null;
            plugin.BeltaroEnviarLoteRps(lote, Url("p"), certificado, ref resposta);

            Assert.Equal("Tomador de Testes", Assert.Single(servico.Emitidas).CompNfse.GetElementsByTagName("RazaoSocial", ServicoCenti.NAMESPACE)[0].InnerText);
        }

        [Fact]
        public void DiscriminacaoComBarraChegaIntacta()
        {
            BeltaroEnviarLoteRpsEnvio lote = Lote("15", 1);
            lote.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Discriminacao = "Suporte C:\\sistemas";
            string resposta = null;
            plugin.BeltaroEnviarLoteRps(lote, Url("p"), certificado, ref resposta);

            // Backslashes in Discriminacao arrive unchanged.
            Assert.Equal("Suporte C:\\sistemas", Assert.Single(servico.Emitidas).CompNfse.GetElementsByTagName("Discriminacao", ServicoCenti.NAMESPACE)[0].InnerText);
        }

        [Fact]
        public async Task HttpsSemCertificadoSegueParaOEnvio()
        {
            // Port 0 lets the system choose a free port; only a bare TCP socket listens, with no
            // TLS.
            TcpListener https = new TcpListener(IPAddress.Loopback, 0);
            https.Start();
            string url = "https://127.0.0.1:" + ((IPEndPoint)https.LocalEndpoint).Port + "/nfe/operacao/UF/MUNICIPIO";
            Task envio = Task.Run(() => { string resposta = null; plugin.BeltaroEnviarLoteRps(Lote("15", 1), url, null, ref resposta); });
            Task<TcpClient> conexao = https.AcceptTcpClientAsync();

            // O plug-in abre a conexão; fechada sem TLS, a resposta de erro não é XML.
            Assert.Same(conexao, await Task.WhenAny(conexao, Task.Delay(TimeSpan.FromSeconds(30))));
            (await conexao).Close();
            https.Stop();
            // ThrowsAnyAsync passes for InvalidOperationException or any exception derived from
            // it.
            await Assert.ThrowsAnyAsync<InvalidOperationException>(() => envio);
        }
    }
}
