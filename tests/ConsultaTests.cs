/*
 * Consults emitted NFS-e through the plug-in's RPS, lote and number queries against the test
 * service. Consulting an RPS in production writes a cache file under lotes/<CNPJ>/ holding the RPS
 * number, series and type and the service's Id and verification code. The query by NFS-e number
 * depends on that file; without it, it answers E99 and sends nothing. Refusals from the service
 * come back as return messages in the answer.
 */
using System;
using System.IO;
using System.Xml;
using nfsecomum;
using nfsetipos;
using servico_centi;
using Xunit;

namespace testes
{
    public class ConsultaTests : TesteComServico
    {
        [Fact]
        public void ConsultarNfseRpsEmProducaoDevolveANfseEGravaOCache()
        {
            Emite("15");
            XmlDocument resposta = Xml(ConsultaRps("p"));

            NfseEmitida nfse = servico.Emitidas[0];
            Assert.Equal("ConsultarNfseRpsResposta", resposta.DocumentElement.LocalName);
            XmlElement inf = (XmlElement)resposta.GetElementsByTagName("InfNfse", "*")[0];
            // InfNfse sits in Nfse inside CompNfse, so its grandparent is the wrapper element.
            Assert.Equal("CompNfse", inf.ParentNode.ParentNode.LocalName);
            Assert.Equal(nfse.Id, inf.GetAttribute("Id"));
            Assert.Equal("1", Texto(resposta, "Numero"));
            Assert.Equal("993.50", Texto(resposta, "ValorLiquidoNfse"));
            // Prestador holds only the CNPJ and the inscrição municipal 12345, so removing the
            // latter leaves the CNPJ.
            Assert.Equal(CNPJ, resposta.GetElementsByTagName("Prestador", "*")[0].InnerText.Replace("12345", ""));
            Assert.Equal(CNPJ, Texto(resposta, "Cnpj"));
            Assert.Equal("Tomador de Testes", Texto(resposta, "RazaoSocial"));
            Assert.Equal("Manutenção de sistemas", Texto(resposta, "Discriminacao"));
            // Cache file lotes/<CNPJ>/1 for NFS-e 1: RPS number, series and type, then the Id and
            // verification code the service issued.
            Assert.Equal(new[] { "15", "A", "1", nfse.Id, nfse.CodigoVerificacao }, File.ReadAllLines(Path.Combine("lotes", CNPJ, "1")));
        }

        [Fact]
        public void ConsultarNfseRpsEmHomologacaoDevolveSoAIdentificacao()
        {
            Emite("15");
            XmlDocument resposta = Xml(ConsultaRps("h"));

            // The service returns the whole CompNfse on the homologação path too, so the Id 0 and
            // the missing declaration come from the plug-in.
            Assert.Equal("0", ((XmlElement)resposta.GetElementsByTagName("InfNfse", "*")[0]).GetAttribute("Id"));
            Assert.Equal("1", Texto(resposta, "Numero"));
            Assert.Equal(servico.Emitidas[0].CodigoVerificacao, Texto(resposta, "CodigoVerificacao"));
            Assert.Equal("NFS-e emitida pelo serviço de testes", Texto(resposta, "OutrasInformacoes"));
            Assert.Null(Texto(resposta, "DeclaracaoPrestacaoServico"));
        }

        [Fact]
        public void ConsultarNfseRpsDeRpsNaoEmitidoDevolveAsMensagens()
        {
            XmlDocument resposta = Xml(ConsultaRps("p"));

            Assert.Equal("ListaMensagemRetorno", resposta.DocumentElement.FirstChild.LocalName);
            Assert.Contains("RPS não encontrado", resposta.DocumentElement.InnerText);
            // A refused consultation writes no cache, not even the lotes folder.
            Assert.False(Directory.Exists("lotes"));
        }

        private XmlDocument ConsultaLote()
        {
            BeltaroConsultarLoteRpsEnvio envio = new BeltaroConsultarLoteRpsEnvio
            {
                Ambiente = "p",
                Credenciais = Credenciais(),
                ConsultarLoteRpsEnvio = new ConsultarLoteRpsEnvio { Prestador = Prestador(), Protocolo = "15.A.1" }
            };
            string resposta = null;
            plugin.BeltaroConsultarLoteRps(envio, Url("p"), certificado, ref resposta);
            return Xml(resposta);
        }

        [Fact]
        public void ConsultarLoteRpsPeloProtocoloDaSituacao4ComANfse()
        {
            Emite("15");
            XmlDocument resposta = ConsultaLote();

            Assert.Equal("ConsultarLoteRpsResposta", resposta.DocumentElement.LocalName);
            // Situação 4 comes with the NFS-e inside ListaNfse; the next case gets 3 with the
            // service's messages instead.
            Assert.Equal("4", Texto(resposta, "Situacao"));
            Assert.Equal("ListaNfse", resposta.GetElementsByTagName("CompNfse", "*")[0].ParentNode.LocalName);
            Assert.Equal("1", Texto(resposta, "Numero"));
        }

        [Fact]
        public void ConsultarLoteRpsDeRpsNaoEmitidoDaSituacao3ComAMensagem()
        {
            XmlDocument resposta = ConsultaLote();

            Assert.Equal("ConsultarLoteRpsResposta", resposta.DocumentElement.LocalName);
            Assert.Equal("3", Texto(resposta, "Situacao"));
            Assert.Contains("RPS não encontrado", Texto(resposta, "ListaMensagemRetorno"));
        }

        [Fact]
        public void ConsultarNfsePeloNumeroUsaOCacheDaConsultaPorRps()
        {
            Emite("15");
            ConsultaRps("p");
            string resposta = null;
            // NFS-e 202600000000001 is found through cache file 1, written by the ConsultaRps call
            // above.
            plugin.BeltaroConsultarNfse(ConsultaNfse("202600000000001"), Url("p"), certificado, ref resposta);
            XmlDocument doc = Xml(resposta);

            Assert.Equal("ConsultarNfseFaixaResposta", doc.DocumentElement.LocalName);
            Assert.Equal("ListaNfse", doc.GetElementsByTagName("CompNfse", "*")[0].ParentNode.LocalName);
            Assert.Equal(servico.Emitidas[0].CodigoVerificacao, Texto(doc, "CodigoVerificacao"));
        }

        [Fact]
        public void ConsultarNfseSemCacheDaE99ComOArquivo()
        {
            string resposta = null;
            plugin.BeltaroConsultarNfse(ConsultaNfse("202600000000001"), Url("p"), certificado, ref resposta);
            XmlDocument doc = Xml(resposta);

            Assert.Equal("E99", Texto(doc, "Codigo"));
            // The message names the missing cache path, showing that number 202600000000001 maps
            // to file 1 under the prestador's CNPJ.
            Assert.Equal("Arquivo não encontrado: " + Path.Combine("lotes", CNPJ, "1"), Texto(doc, "Mensagem"));
            Assert.Equal(0, servico.Pedidos);
        }

        [Fact]
        public void CaminhoDoCacheForaDaPastaLotesERecusado()
        {
            BeltaroConsultarNfseEnvio envio = ConsultaNfse("202600000000001");
            // A CNPJ of .. would put the cache path outside lotes; the plug-in throws
            // ArgumentException rather than reading there.
            envio.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.Item = "..";
            string resposta = null;

            Assert.Throws<ArgumentException>(() => plugin.BeltaroConsultarNfse(envio, Url("p"), certificado, ref resposta));
        }
    }
}
