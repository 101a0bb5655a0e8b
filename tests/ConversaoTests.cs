/*
 * Runs the plug-in's public conversions from Centi's response classes to the common ones directly,
 * with no service call. Centi XML is deserialized with XmlSerializer and converted. Where element
 * placement matters, the result is serialized again and reparsed so the tests can inspect names
 * and parents. The cases cover where CompNfse ends up, missing optional elements, the net-value
 * calculation, the number setting read from a parametros file, and cancellation and lote answers.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using plugins;
using Xunit;

namespace testes
{
    // As conversões públicas do plug-in e as regras de ConverteNfse que as consultas usam.
    public class ConversaoTests : TesteComServico
    {
        /// <summary>
        /// A Centi NFS-e answer with Numero 000042, verification code ABC123, services of 1000.00
        /// and retained PIS of 6.50; tests reshape it with string replacements.
        /// </summary>
        private const string NFSE_CENTI =
            "<GerarNfseResposta xmlns='http://www.centi.com.br/files/nfse.xsd'><ListaNfse><CompNfse><Nfse><InfNfse Id='N42'>" +
            "<Numero>000042</Numero><CodigoVerificacao>ABC123</CodigoVerificacao><DataEmissao>2026-12-01T10:00:00</DataEmissao>" +
            "<OutrasInformacoes>teste</OutrasInformacoes><DeclaracaoPrestacaoServico><InfDeclaracaoPrestacaoServico><Servico>" +
            "<Valores><ValorServicos>1000.00</ValorServicos><ValorPis>6.50</ValorPis><Aliquota>2</Aliquota></Valores>" +
            "<CodigoMunicipio>3550308</CodigoMunicipio></Servico><Prestador><CpfCnpj><Cnpj>" + CNPJ + "</Cnpj></CpfCnpj></Prestador>" +
            "</InfDeclaracaoPrestacaoServico></DeclaracaoPrestacaoServico></InfNfse></Nfse></CompNfse></ListaNfse></GerarNfseResposta>";

        private static T Le<T>(string xml)
        {
            return (T)new XmlSerializer(typeof(T)).Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
        }

        private static nfsetipos.tcInfNfse ConverteNfse(nfse_centi.GerarNfseResposta nfse)
        {
            // Goes through ConverteConsultarNfseResposta and takes the first CompNfse; the cast
            // fails with InvalidCastException if the result holds messages instead of a NFS-e
            // list.
            return ((nfsetipos.ConsultarLoteRpsRespostaListaNfse)new plugin_centi2().ConverteConsultarNfseResposta(nfse).Item).CompNfse[0].Nfse.InfNfse;
        }

        private static XmlDocument Escreve(object resposta)
        {
            StringWriter texto = new StringWriter();
            new XmlSerializer(resposta.GetType()).Serialize(texto, resposta);
            // Serializes the converted object back to XML so the tests can check element names and
            // parents rather than properties.
            return Xml(texto.ToString());
        }

        [Fact]
        public void RespostasComNfseSaemComCompNfse()
        {
            plugin_centi2 conversor = new plugin_centi2();
            XmlDocument rps = Escreve(conversor.ConverteConsultarNfseRpsResposta(Le<nfse_centi.ConsultarNfseRpsResposta>(
                NFSE_CENTI.Replace("GerarNfseResposta", "ConsultarNfseRpsResposta").Replace("<ListaNfse>", "").Replace("</ListaNfse>", "")), "p"));
            XmlDocument faixa = Escreve(conversor.ConverteConsultarNfseResposta(Le<nfse_centi.GerarNfseResposta>(NFSE_CENTI)));

            // The RPS answer keeps CompNfse directly under its root, while the faixa answer places
            // it inside ListaNfse.
            Assert.Equal("ConsultarNfseRpsResposta", rps.GetElementsByTagName("CompNfse", "*")[0].ParentNode.LocalName);
            Assert.Equal("N42", ((XmlElement)rps.GetElementsByTagName("InfNfse", "*")[0]).GetAttribute("Id"));
            Assert.Equal("ListaNfse", faixa.GetElementsByTagName("CompNfse", "*")[0].ParentNode.LocalName);
            Assert.Equal("N42", ((XmlElement)faixa.GetElementsByTagName("InfNfse", "*")[0]).GetAttribute("Id"));
        }

        [Fact]
        public void NfseSemOutrasInformacoesConverte()
        {
            nfsetipos.tcInfNfse nfse = ConverteNfse(Le<nfse_centi.GerarNfseResposta>(NFSE_CENTI.Replace("<OutrasInformacoes>teste</OutrasInformacoes>", "")));

            // A missing OutrasInformacoes gives null and does not stop the other fields from
            // converting.
            Assert.Null(nfse.OutrasInformacoes);
            Assert.Equal("ABC123", nfse.CodigoVerificacao);
        }

        [Fact]
        public void ValorLiquidoDescontaSoAsRetencoesPresentes()
        {
            nfse_centi.GerarNfseResposta nfse = Le<nfse_centi.GerarNfseResposta>(NFSE_CENTI);
            nfse_centi.tcValoresDeclaracaoServico valores = nfse.ListaNfse.CompNfse.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Servico.Valores;
            valores.ValorCofins = 10.00m;
            // ValorCofinsSpecified false marks Cofins as absent, so its 10.00 must not be
            // deducted.
            valores.ValorCofinsSpecified = false;

            // 1000.00 minus the only retention present, PIS 6.50, gives 993.50; Aliquota 2 is not
            // deducted.
            Assert.Equal(993.50m, ConverteNfse(nfse).ValoresNfse.ValorLiquidoNfse);
        }

        [Fact]
        public void NumeroNotaPrefeituraMantemONumeroRecebido()
        {
            // By default the number loses its leading zeros, so 000042 becomes 42.
            Assert.Equal("42", ConverteNfse(Le<nfse_centi.GerarNfseResposta>(NFSE_CENTI)).Numero);

            Directory.CreateDirectory("parametros");
            // With NumeroNotaPrefeitura=S in the prestador's parametros/<CNPJ>.ini, the number is
            // kept as received.
            File.WriteAllText(Path.Combine("parametros", CNPJ + ".ini"), "[Prestador]\nNumeroNotaPrefeitura=S\n");
            Assert.Equal("000042", ConverteNfse(Le<nfse_centi.GerarNfseResposta>(NFSE_CENTI)).Numero);
        }

        [Fact]
        public void ConversoesPublicasDeRespostasDaCenti()
        {
            plugin_centi2 conversor = new plugin_centi2();
            nfsetipos.CancelarNfseResposta cancelamento = conversor.ConverteCancelarNfseResposta(Le<nfse_centi.CancelarNfseResposta>(
                "<CancelarNfseResposta xmlns='http://www.centi.com.br/files/nfse.xsd'><RetCancelamento><NfseCancelamento versao='2.00'>" +
                "<Confirmacao><Pedido><InfPedidoCancelamento Id='C1'><IdentificacaoNfse><Numero>42</Numero><CpfCnpj><Cnpj>" + CNPJ + "</Cnpj></CpfCnpj>" +
                "<InscricaoMunicipal>12345</InscricaoMunicipal><CodigoMunicipio>3550308</CodigoMunicipio></IdentificacaoNfse>" +
                "<CodigoCancelamento>2</CodigoCancelamento></InfPedidoCancelamento></Pedido><DataHora>2026-12-01T10:00:00</DataHora>" +
                "</Confirmacao></NfseCancelamento></RetCancelamento></CancelarNfseResposta>"));
            nfsetipos.tcCancelamentoNfse nfseCancelamento = Assert.Single(((nfsetipos.RetCancelamento)cancelamento.Item).NfseCancelamento);
            Assert.Equal("2.00", nfseCancelamento.versao);
            Assert.Equal("C1", nfseCancelamento.Confirmacao.Pedido.InfPedidoCancelamento.Id);
            Assert.Equal("42", nfseCancelamento.Confirmacao.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero);
            // The CpfCnpj choice records which element the value came from, here Cnpj.
            Assert.Equal(nfsetipos.ItemChoiceType.Cnpj, nfseCancelamento.Confirmacao.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.ItemElementName);
            Assert.Equal(CNPJ, nfseCancelamento.Confirmacao.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item);
            Assert.Equal("12345", nfseCancelamento.Confirmacao.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal);
            Assert.Equal(3550308, nfseCancelamento.Confirmacao.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio);
            Assert.Equal(new System.DateTime(2026, 12, 1, 10, 0, 0), nfseCancelamento.Confirmacao.DataHora);

            nfsetipos.ConsultarLoteRpsResposta lote = conversor.ConverteConsultarLoteRpsResposta(Le<nfse_centi.ConsultarLoteRpsResposta>(
                "<ConsultarLoteRpsResposta xmlns='http://www.centi.com.br/files/nfse.xsd'><ListaMensagemRetornoLote><MensagemRetorno>" +
                "<IdentificacaoRps><Numero>15</Numero><Serie>A</Serie><Tipo>1</Tipo></IdentificacaoRps><Codigo>E10</Codigo>" +
                "<Mensagem>RPS já informado</Mensagem></MensagemRetorno></ListaMensagemRetornoLote></ConsultarLoteRpsResposta>"));
            // A lote answer with ListaMensagemRetornoLote converts to Situação 3, with its
            // messages moved into a ListaMensagemRetorno.
            Assert.Equal(3, lote.Situacao);
            nfsetipos.tcMensagemRetorno mensagem = Assert.Single(((nfsetipos.ListaMensagemRetorno)lote.Item).MensagemRetorno);
            Assert.Equal("E10", mensagem.Codigo);
            Assert.Equal("RPS já informado", mensagem.Mensagem);
        }
    }
}
