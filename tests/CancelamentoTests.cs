/*
 * Cancels NFS-e through the plug-in against the test service and checks both the answer and the
 * service's state. Each success case first emits RPS 15 and consults it in production, which
 * writes the cache file the cancellation reads. Without that step the plug-in answers E99 before
 * sending any request.
 */
using System.IO;
using System.Xml;
using nfsecomum;
using nfsetipos;
using Xunit;

namespace testes
{
    public class CancelamentoTests : TesteComServico
    {
        /// <summary>
        /// Builds a cancellation of NFS-e 202600000000001 with cancellation code 2; with assinado
        /// false no certificate is passed, so the pedido goes unsigned.
        /// </summary>
        private XmlDocument Cancela(bool assinado = true)
        {
            BeltaroCancelarNfseEnvio envio = new BeltaroCancelarNfseEnvio
            {
                Ambiente = "p",
                Credenciais = Credenciais(),
                CancelarNfseEnvio = new CancelarNfseEnvio
                {
                    Pedido = new tcPedidoCancelamento
                    {
                        InfPedidoCancelamento = new tcInfPedidoCancelamento
                        {
                            IdentificacaoNfse = new tcIdentificacaoNfse { Numero = "202600000000001", CpfCnpj = Prestador().CpfCnpj, InscricaoMunicipal = "12345", CodigoMunicipio = 3550308 },
                            CodigoCancelamento = 2
                        }
                    }
                }
            };
            string resposta = null;
            plugin.BeltaroCancelarNfse(envio, Url("p"), assinado ? certificado : null, ref resposta);
            return Xml(resposta);
        }

        [Fact]
        public void CancelarNfseComIdECodigoDoCache()
        {
            Emite("15");
            ConsultaRps("p");
            XmlDocument resposta = Cancela();

            // O serviço só cancela com Numero, Id e CodigoVerificacao que conferem e a assinatura válida.
            Assert.True(servico.Emitidas[0].Cancelada);
            Assert.Equal("CancelarNfseResposta", resposta.DocumentElement.LocalName);
            Assert.Equal("RetCancelamento", resposta.DocumentElement.FirstChild.LocalName);
            // The answer carries Numero 1, the number the service issued, while the identification
            // fields and code 2 match what this request sent.
            Assert.Equal("1", Texto(resposta, "Numero"));
            Assert.Equal(CNPJ, Texto(resposta, "Cnpj"));
            Assert.Equal("12345", Texto(resposta, "InscricaoMunicipal"));
            Assert.Equal("3550308", Texto(resposta, "CodigoMunicipio"));
            Assert.Equal("2", Texto(resposta, "CodigoCancelamento"));
            Assert.NotEmpty(Texto(resposta, "DataHora"));
        }

        [Fact]
        public void CancelarComCacheIncompletoConsultaAntes()
        {
            Emite("15");
            ConsultaRps("p");
            string arquivo = Path.Combine("lotes", CNPJ, "1");
            // Leaves the cache with only the RPS lines, without Id and CodigoVerificacao; the five
            // lines afterwards show the plug-in consulted the RPS again before cancelling.
            File.WriteAllLines(arquivo, new[] { "15", "A", "1" });

            Assert.Equal("RetCancelamento", Cancela().DocumentElement.FirstChild.LocalName);
            Assert.Equal(5, File.ReadAllLines(arquivo).Length);
            Assert.True(servico.Emitidas[0].Cancelada);
        }

        [Fact]
        public void CancelarSemCertificadoSegueSemAssinatura()
        {
            Emite("15");
            ConsultaRps("p");

            // The service checks only the Signature elements that are present, so an unsigned
            // pedido is still accepted.
            Assert.Equal("RetCancelamento", Cancela(false).DocumentElement.FirstChild.LocalName);
        }

        [Fact]
        public void CancelarDeNovoDaE99ComOMotivoDoServico()
        {
            Emite("15");
            ConsultaRps("p");
            Cancela();
            XmlDocument resposta = Cancela();

            // The service refuses with E0 and then E11; the plug-in answers E99 and carries the
            // service's reason, not the generic first message.
            Assert.Equal("E99", Texto(resposta, "Codigo"));
            Assert.Equal("NFS-e já cancelada", Texto(resposta, "Mensagem"));
        }

        [Fact]
        public void CancelarSemCacheDaE99SemEnviar()
        {
            XmlDocument resposta = Cancela();

            Assert.Equal("E99", Texto(resposta, "Codigo"));
            Assert.StartsWith("Arquivo não encontrado", Texto(resposta, "Mensagem"));
            // No request reached the service, because the missing cache file stops the
            // cancellation first.
            Assert.Equal(0, servico.Pedidos);
        }
    }
}
