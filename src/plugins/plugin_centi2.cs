/*
 * Bridges the integrator's nfsetipos request and reply objects to the provider's nfse_centi XML.
 * Each operation converts its input, serializes it, optionally signs it and checks it against the
 * schema, posts it as a JSON body through Transmite, and converts the provider's reply back into
 * an nfsetipos XML string handed out through the ref resposta parameter. Sending handles only the
 * first RPS of a batch and answers with a receipt built from that RPS's Numero, Serie and Tipo,
 * which the batch query later splits to run an RPS query. State is shared through small text files
 * under the lotes folder, named by CPF/CNPJ and NFS-e number: a successful RPS query writes one,
 * and the range query and cancellation read it back by line position. Cancellation depends on that
 * order, running a range query, and through it an RPS query, to fill a file that lacks its Id line
 * before reading it again.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using nfse_centi;
using proxy_centi;
using nfsetipos;
using nfsecomum;

namespace plugins
{
    /// <summary>
    /// Implements IPluginSolucao with no instance fields, so an instance carries no state between
    /// calls. Each Beltaro* operation returns its answer by assigning the ref resposta string. What
    /// persists between calls lives only in the lotes files and in the process-wide
    /// ServicePointManager settings changed along the way. The batch query, the range query and
    /// cancellation can all end up in BeltaroConsultarNfseRps.
    /// </summary>
    public class plugin_centi2 : IPluginSolucao
    {
		/// <summary>
		/// Value reported by Versao; VERSAO below is only appended to log lines and never handed to
		/// the caller.
		/// </summary>
		private const string VERSAONOVA = "2";
        private const string VERSAO = "v2 30/07/2020";
        /// <summary>
        /// Handed, together with the schema file name nfse_centi2.xsd, to ValidadorXml.ValidaXML
        /// when checking the generation and RPS query requests; the cancellation request is signed
        /// but never passed to it.
        /// </summary>
        private const string NAMESPACE = "http://www.centi.com.br/files/nfse.xsd";

        /// <summary>
        /// Reports the plugin version by overwriting the ref argument with VERSAONOVA; any value
        /// passed in is discarded.
        /// </summary>
        public void Versao(ref string versao)
        {
            versao = VERSAONOVA;
        }

        /// <summary>
        /// Server-certificate callback registered by BeltaroConsultarNfseRps. It logs the
        /// certificate name and accepts the connection only when SslPolicyErrors is None, so a name
        /// mismatch or an untrusted chain ends the handshake and Transmite returns its error text.
        /// The sender and chain arguments are not consulted. Because it is set on
        /// ServicePointManager, it stays in effect for every later HTTPS request in the process,
        /// including sends and cancellations made after the first RPS query.
        /// </summary>
        private static bool ValidaCertificado(object sender, X509Certificate certificate,
               X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            Log.WriteLine("Validando certificado> " + certificate.GetName());
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Supplies the two base URLs through the ref arguments. Both contain the segment operacao,
        /// which each operation swaps for gerar, consultar or cancelar before posting; the UF and
        /// MUNICIPIO segments are not replaced anywhere in this class.
        /// </summary>
        public void RetornaURLs(ref string producao, ref string homologacao)
        {
            producao = "https://api.centi.com.br/nfe/operacao/UF/MUNICIPIO";
            homologacao = "https://api.centi.com.br/nfe/operacao/homologacao/UF/MUNICIPIO";
        }

        /// <summary>
        /// Sends a batch by converting only its first RPS into a generation request, so any further
        /// RPS in ListaRps are not transmitted. The request is serialized, signed when a
        /// certificate is given, schema-checked and posted. The provider's reply must deserialize
        /// as GerarNfseResposta. The answer handed back carries the batch number, the local current
        /// time and a receipt that BeltaroConsultarLoteRps later splits.
        /// </summary>
        public void BeltaroEnviarLoteRps(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            Log.WriteLine("plugin_centi2 BeltaroEnviarLoteRps " + VERSAO);

            //Converte EnviarLoteRpsEnvio em GerarNfseEnvio
            nfse_centi.GerarNfseEnvio enviarLoteRpsEnvioCentiGeraNfse = ConverteGerarNfseEnvio(envio.EnviarLoteRpsEnvio, envio);
            // Kept so the answer echoes the caller's own batch number; the provider's reply is not
            // read for it.
            string idlote = envio.EnviarLoteRpsEnvio.LoteRps.NumeroLote;

            //Serializa o envio em XML
            System.IO.Stream stream = new MemoryStream(512000);
            XmlSerializer serializer = new XmlSerializer(typeof(nfse_centi.GerarNfseEnvio));
            serializer.Serialize(stream, enviarLoteRpsEnvioCentiGeraNfse);
            // Rewinds to the start, since serialization leaves the position at the end and the
            // Read below would otherwise copy nothing.
            stream.Seek(0, SeekOrigin.Begin);

            //Carrega o XML em string
            byte[] bytes = new byte[stream.Length];
            // The buffer is sized to the whole stream, so one Read copies the complete serialized
            // document.
            stream.Read(bytes, 0, (int)stream.Length);
            // Decoded as UTF-8, the encoding XmlSerializer writes by default when given a bare
            // Stream.
            string xml = System.Text.Encoding.UTF8.GetString(bytes);			
            Log.WriteLine("ENVIO convertido\r\n" + xml);

            //Assina XML
            xml = xml.Replace("\"", "'");
            XmlDocument dtoXml = new XmlDocument();
            // XmlDocument accepts single-quoted attributes, so the quote swap just above does not
            // affect loading; the document form is what both AssinaXML and ValidaXML take.
            dtoXml.LoadXml(xml);
            if (certificado != null)
            {
                // A tag Rps está dentro de lote
                // ela está sendo assinada com o xmlns.
                AssinadorXml.AssinaXML(certificado, "Rps", "Id", "InfDeclaracaoPrestacaoServico", ref dtoXml);
            }
            // Read back only after AssinaXML returns, since the document is handed to it by ref
            // and the text must reflect whatever it did to it.
            xml = dtoXml.OuterXml;
			// OuterXml writes attributes with double quotes again, so the swap to single quotes is
			// repeated before logging and posting.
			xml = xml.Replace("\"", "'");
            Log.WriteLine("ENVIO assinado\r\n" + xml);            
            // Validation runs on the signed document, and it runs whether or not a certificate was
            // supplied.
            ValidadorXml.ValidaXML(NAMESPACE, "nfse_centi2.xsd", dtoXml);

            //Envia mensagem e recebe resposta
            string RetornoXML = "";            
            ServiceNfse servUri = new ServiceNfse();
            servUri.Url = url;
            if (url.StartsWith("https") && (certificado != null))
            {
                // The client certificate is added only for https URLs, and only when there is one:
                // without it the request goes on unsigned, as above.
                servUri.ClientCertificates.Add(certificado);
            }
            // Builds the generation endpoint, for example .../nfe/operacao/UF/MUNICIPIO becomes
            // .../nfe/gerar/UF/MUNICIPIO and the homologacao URL becomes
            // .../nfe/gerar/homologacao/UF/MUNICIPIO. String.Replace changes every occurrence, so
            // operacao must appear only in that segment.
            url = url.Replace("operacao", "gerar");
            // The user name and password travel inside the JSON body built by Transmite, not as
            // HTTP headers.
            RetornoXML = Transmite(url, xml, envio.Credenciais.Usuario, envio.Credenciais.Senha);
            Log.WriteLine("RESPOSTA\r\n" + RetornoXML);

            //Converte a resposta
            stream = new System.IO.MemoryStream(512000);
            byte[] byteArray = Encoding.UTF8.GetBytes(RetornoXML);
            stream.Write(byteArray, 0, byteArray.Length);
            stream.Seek(0, SeekOrigin.Begin);
            XmlSerializer serializer2 = new XmlSerializer(typeof(nfse_centi.GerarNfseResposta));
            // Deserializing requires the reply to be GerarNfseResposta XML; a reply with another
            // root element, or the plain error text Transmite returns on a failed request, makes
            // Deserialize throw InvalidOperationException before any receipt is produced.
            nfse_centi.GerarNfseResposta GeraNfseResposta = (nfse_centi.GerarNfseResposta)serializer2.Deserialize(stream);

            // The receipt is "Numero.Serie.Tipo" of the first RPS in the batch, for example
            // "15.A.1". BeltaroConsultarLoteRps splits it on '.', so Numero and Serie must not
            // contain a dot. An empty ListaRps throws here.
            string protocolo = envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Numero + "." +
                               envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Serie + "." +
                               envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Tipo;
            // Builds the three-item answer from idlote and protocolo.
            nfsetipos.EnviarLoteRpsResposta EnviaLoteRpsResposta = ConverteEnviarLoteRpsResposta(GeraNfseResposta, idlote, protocolo);

            //Serializa o resposta em XML
            stream = new System.IO.MemoryStream(512000);
            // The answer is serialized the same way as the request, into a fresh stream, and
            // decoded as UTF-8 into resposta.
            serializer = new XmlSerializer(typeof(nfsetipos.EnviarLoteRpsResposta));
            serializer.Serialize(stream, EnviaLoteRpsResposta);
            stream.Seek(0, SeekOrigin.Begin);

            //Carrega o XML em string
            bytes = new byte[stream.Length];
            stream.Read(bytes, 0, (int)stream.Length);
            resposta = System.Text.Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Makes no request: resposta is filled with whatever Rotinas.OperacaoNaoImplementada
        /// returns for the operation name EnviarLoteRpsSincrono, and the retry count and interval
        /// are not read.
        /// </summary>
        public void BeltaroEnviarLoteRpsSincrono(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, int tentativas, int intervalo, ref string resposta)
        {
            Log.WriteLine("plugin_centi2 BeltaroEnviarLoteRpsSincrono " + VERSAO);
            resposta = Rotinas.OperacaoNaoImplementada("EnviarLoteRpsSincrono");
        }

        /// <summary>
        /// The answer is the RPS query's reply turned into ConsultarLoteRpsResposta form by plain
        /// string replacement. That rewriting depends on BeltaroConsultarNfseRps emitting
        /// unprefixed CompNfse and ListaMensagemRetorno tags.
        /// </summary>
        public void BeltaroConsultarLoteRps(BeltaroConsultarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            Log.WriteLine("plugin_centi2 BeltaroConsultarLoteRps " + VERSAO);

            // A batch query is answered by an RPS query. The Numero, Serie and Tipo are recovered
            // from the receipt returned by BeltaroEnviarLoteRps.
            BeltaroConsultarNfseRpsEnvio beltaroConsultarNfseRpsEnvio = new BeltaroConsultarNfseRpsEnvio();
            beltaroConsultarNfseRpsEnvio.Ambiente = envio.Ambiente;
            beltaroConsultarNfseRpsEnvio.ConsultarNfseRpsEnvio = new nfsetipos.ConsultarNfseRpsEnvio();
            beltaroConsultarNfseRpsEnvio.ConsultarNfseRpsEnvio.IdentificacaoRps = new nfsetipos.tcIdentificacaoRps();

            // Expects the "Numero.Serie[.Tipo]" receipt produced by BeltaroEnviarLoteRps. With
            // fewer than two parts, protocolo[1] throws IndexOutOfRangeException. A third part
            // must parse as SByte (-128 to 127).
            string[] protocolo = envio.ConsultarLoteRpsEnvio.Protocolo.Split('.');
            beltaroConsultarNfseRpsEnvio.ConsultarNfseRpsEnvio.IdentificacaoRps.Numero = protocolo[0];
            beltaroConsultarNfseRpsEnvio.ConsultarNfseRpsEnvio.IdentificacaoRps.Serie = protocolo[1];
            // For the receipt 15.A.1, Numero becomes 15, Serie A and Tipo 1; for 15.A, Tipo falls
            // back to 1 below.
            if (protocolo.Length > 2)
			{
                beltaroConsultarNfseRpsEnvio.ConsultarNfseRpsEnvio.IdentificacaoRps.Tipo = SByte.Parse(protocolo[2]);
            }
            else
			{
                beltaroConsultarNfseRpsEnvio.ConsultarNfseRpsEnvio.IdentificacaoRps.Tipo = 1;
            }
            // Only the provider data is copied over. Its CpfCnpj Item also names the lotes
            // subfolder where the RPS query saves its cache file, so a value that would resolve
            // outside lotes makes CaminhoLote throw during that save.
            beltaroConsultarNfseRpsEnvio.ConsultarNfseRpsEnvio.Prestador = new nfsetipos.tcIdentificacaoPrestador();
            beltaroConsultarNfseRpsEnvio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj = new nfsetipos.tcCpfCnpj();
            beltaroConsultarNfseRpsEnvio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item = envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item;
            beltaroConsultarNfseRpsEnvio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.ItemElementName = envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.ItemElementName;
            beltaroConsultarNfseRpsEnvio.ConsultarNfseRpsEnvio.Prestador.InscricaoMunicipal = envio.ConsultarLoteRpsEnvio.Prestador.InscricaoMunicipal;
            // The caller's credentials are passed through so the nested query posts with the same
            // user and password.
            beltaroConsultarNfseRpsEnvio.Credenciais = new nfsetipos.tcCredenciais();
            beltaroConsultarNfseRpsEnvio.Credenciais.Usuario = envio.Credenciais.Usuario;
            beltaroConsultarNfseRpsEnvio.Credenciais.Senha = envio.Credenciais.Senha;
            // resposta is overwritten by the nested call and then edited in place below.
            BeltaroConsultarNfseRps(beltaroConsultarNfseRpsEnvio, url, certificado, ref resposta);
            // Renames the root on both its opening and closing tags, since Replace hits every
            // occurrence of the name.
            resposta = resposta.Replace("ConsultarNfseRpsResposta", "ConsultarLoteRpsResposta");
            // The presence of CodigoVerificacao anywhere in the text is taken to mean the reply
            // carries an NFS-e.
            if (resposta.Contains("CodigoVerificacao"))
            {
                // Inserts Situacao 4 and a ListaNfse wrapper: <CompNfse>…</CompNfse> becomes
                // <Situacao>4</Situacao><ListaNfse><CompNfse>…</CompNfse></ListaNfse>.
                resposta = resposta.Replace("<CompNfse>", "<Situacao>4</Situacao><ListaNfse><CompNfse>");
                resposta = resposta.Replace("</CompNfse>", "</CompNfse></ListaNfse>");
            }
            else
            {
                // Without CodigoVerificacao, Situacao 3 goes in front of the message list; a reply
                // with neither CodigoVerificacao nor ListaMensagemRetorno passes through with only
                // its root renamed.
                resposta = resposta.Replace("<ListaMensagemRetorno>", "<Situacao>3</Situacao><ListaMensagemRetorno>");
            }
        }

        /// <summary>
        /// Runs one RPS query and is the common end point of the batch, range and cancel paths. The
        /// request is converted and serialized, its Numero, Serie and Tipo nodes are captured, and
        /// after validation the XML is flattened to one line and posted to the consultar/rps
        /// endpoint. The reply gets the request's RPS identification injected, is deserialized by
        /// its root element and converted. On the GerarNfseResposta path with an NFS-e, that
        /// conversion also writes the lotes cache file that BeltaroConsultarNfse and
        /// BeltaroCancelarNfse read.
        /// </summary>
        public void BeltaroConsultarNfseRps(BeltaroConsultarNfseRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            Log.WriteLine("plugin_centi2 BeltaroConsultarNfseRps " + VERSAO);

            //Converte o envio
            nfse_centi.ConsultarNfseRpsEnvio consultaNfseRPSCenti = ConverteConsultarNfseRpsEnvio(envio.ConsultarNfseRpsEnvio);

            //Serializa o envio em XML
            System.IO.Stream stream = new MemoryStream(512000);
            XmlSerializer serializer = new XmlSerializer(typeof(nfse_centi.ConsultarNfseRpsEnvio));
            serializer.Serialize(stream, consultaNfseRPSCenti);
            stream.Seek(0, SeekOrigin.Begin);

            //Carrega o XML em string
            byte[] bytes = new byte[stream.Length];
            stream.Read(bytes, 0, (int)stream.Length);
            string xml = System.Text.Encoding.UTF8.GetString(bytes);
            Log.WriteLine("ENVIO convertido\r\n" + xml);
            // The document is used to pick out the identification nodes and to run the schema
            // check; the string xml, not this document, is what gets posted.
            XmlDocument dtoXml = new XmlDocument();

            //Converte em xmldocument
            dtoXml.LoadXml(xml);

            //Seleciona o elemento que será usado na URL GET
            // GetElementsByTagName searches the whole request document. Indexes [0] below assume
            // the first Numero, Serie and Tipo elements are those of IdentificacaoRps, which holds
            // as long as Prestador contains no element with these names.
            XmlNodeList NumeroRps = dtoXml.GetElementsByTagName("Numero", "*");
            XmlNodeList SerieRps = dtoXml.GetElementsByTagName("Serie", "*");
            XmlNodeList TipoRps = dtoXml.GetElementsByTagName("Tipo", "*");

            //Valida o XML
            ValidadorXml.ValidaXML(NAMESPACE, "nfse_centi2.xsd", dtoXml);

            //Envia mensagem e recebe resposta
            string RetornoXML = "";
            ServiceNfse servUri = new ServiceNfse();
            servUri.Url = url;
            //Validação do certificado SSL do servidor
            ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(ValidaCertificado);
            // The server-certificate callback registered just above is assigned on every call and
            // is process-wide, so from then on every HTTPS request made through
            // ServicePointManager uses ValidaCertificado, not only this one.
            if (url.StartsWith("https") && (certificado != null)) servUri.ClientCertificates.Add(certificado);
            // Nothing in the query is signed, so the quote swap here only shapes the posted text.
            xml = xml.Replace("\"", "'");
            // The body goes out as one line: retiraQuebraLinha runs first and the explicit Replace
            // calls then clear any \r or \n still left.
            xml = Funcoes.FunGenericas.retiraQuebraLinha(xml).Replace("\r\n", "").Replace("\n", "").Replace("\r", "");
            // Endpoint example: .../nfe/operacao/UF/MUNICIPIO becomes
            // .../nfe/consultar/UF/MUNICIPIO and then .../nfe/consultar/rps/UF/MUNICIPIO; with
            // Ambiente h, .../nfe/operacao/homologacao/UF/MUNICIPIO becomes
            // .../nfe/consultar/homologacao/rps/UF/MUNICIPIO.
            url = url.Replace("operacao", "consultar");
            // The choice follows Ambiente, not the URL: with h the rps segment is added only if
            // the URL contains homologacao, and with any other value it is added after consultar.
            if (envio.Ambiente == "h")
            {
                url = url.Replace("homologacao", "homologacao/rps");
            }
            else
            {
                url = url.Replace("consultar", "consultar/rps");
            }
            // resposta is not touched until the reply has been converted, so an exception from
            // here on leaves the caller's value as it was.
            RetornoXML = Transmite(url, xml, envio.Credenciais.Usuario, envio.Credenciais.Senha);

            // The reply is patched so its InfDeclaracaoPrestacaoServico starts with the RPS
            // identification taken from the request, which ConverteNfse later copies into the
            // answer. Replace affects every unprefixed, attribute-free
            // <InfDeclaracaoPrestacaoServico> opening tag and none written with a prefix or
            // attributes.
            string strInfDeclaracaoPrestacaoServico = "<InfDeclaracaoPrestacaoServico><Rps><IdentificacaoRps>" +
                "<Numero>" + NumeroRps[0].InnerText + "</Numero>" +
                "<Serie>" + SerieRps[0].InnerText + "</Serie>" +
                "<Tipo>" + TipoRps[0].InnerText + "</Tipo></IdentificacaoRps></Rps>";
            RetornoXML = RetornoXML.Replace("<InfDeclaracaoPrestacaoServico>", strInfDeclaracaoPrestacaoServico);
            Log.WriteLine("RESPOSTA\r\n" + RetornoXML);

            //Converte a resposta
            if (RetornoXML.Contains("GerarNfseResposta"))
            {
                // The provider answers this query with either root. A GerarNfseResposta reply goes
                // through the overload that also saves the cache file, and anything else is read
                // as ConsultarNfseRpsResposta, which saves nothing. The test is a substring check
                // on the whole text, so the name appearing anywhere selects this branch.
                stream = new System.IO.MemoryStream(512000);
                byte[] byteArray = Encoding.UTF8.GetBytes(RetornoXML);
                stream.Write(byteArray, 0, byteArray.Length);
                stream.Seek(0, SeekOrigin.Begin);
                XmlSerializer serializer2 = new XmlSerializer(typeof(nfse_centi.GerarNfseResposta));
                nfse_centi.GerarNfseResposta GeraNfseResposta = (nfse_centi.GerarNfseResposta)serializer2.Deserialize(stream);
                // envio is passed so the conversion can name the cache folder and file and record
                // the request's RPS identification in it.
                nfsetipos.ConsultarNfseRpsResposta ConsultaNfseRpsResposta = ConverteConsultarNfseRpsResposta(envio, GeraNfseResposta, envio.Ambiente);

                //Serializa o resposta em XML
                stream = new System.IO.MemoryStream(512000);
                serializer = new XmlSerializer(typeof(nfsetipos.ConsultarNfseRpsResposta));
                serializer.Serialize(stream, ConsultaNfseRpsResposta);
                stream.Seek(0, SeekOrigin.Begin);

                //Carrega o XML em string
                bytes = new byte[stream.Length];
                stream.Read(bytes, 0, (int)stream.Length);
                resposta = System.Text.Encoding.UTF8.GetString(bytes);
            }
            else
            {
                // The 512000 given to MemoryStream is only its starting capacity; a larger reply
                // makes it grow, so it is not a size limit.
                stream = new System.IO.MemoryStream(512000);
                byte[] byteArray = Encoding.UTF8.GetBytes(RetornoXML);
                stream.Write(byteArray, 0, byteArray.Length);
                stream.Seek(0, SeekOrigin.Begin);
                // The error text Transmite returns on a failed request lands in this branch and
                // makes Deserialize throw InvalidOperationException.
                XmlSerializer serializer2 = new XmlSerializer(typeof(nfse_centi.ConsultarNfseRpsResposta));
                nfse_centi.ConsultarNfseRpsResposta consultarNfseRpsResposta = (nfse_centi.ConsultarNfseRpsResposta)serializer2.Deserialize(stream);
                // No envio is passed here, so this path writes no lotes file.
                nfsetipos.ConsultarNfseRpsResposta ConsultaNfseRpsResposta = ConverteConsultarNfseRpsResposta(consultarNfseRpsResposta, envio.Ambiente);

                //Serializa o resposta em XML
                stream = new System.IO.MemoryStream(512000);
                serializer = new XmlSerializer(typeof(nfsetipos.ConsultarNfseRpsResposta));
                serializer.Serialize(stream, ConsultaNfseRpsResposta);
                stream.Seek(0, SeekOrigin.Begin);

                //Carrega o XML em string
                bytes = new byte[stream.Length];
                stream.Read(bytes, 0, (int)stream.Length);
                resposta = System.Text.Encoding.UTF8.GetString(bytes);
            }			

            Log.WriteLine("RESPOSTA convertida\r\n" + resposta);
        }

        /// <summary>
        /// Answers a range query from the lotes cache: only NumeroNfseInicial is used, the cached
        /// RPS Numero, Serie and Tipo are read, and an RPS query is run with them. Without a cache
        /// file no request is made and a ConsultarNfseFaixaResposta with message E99 naming the
        /// path is returned.
        /// </summary>
        public void BeltaroConsultarNfse(BeltaroConsultarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            Log.WriteLine("plugin_centi2 BeltaroConsultarNfse " + VERSAO);

            // Procura o arquivo na pasta lotes\[cpfCnpj da ConsultarNfseFaixa]\[ID]
            string nomearquivo = CaminhoLote(
                envio.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.Item,
                long.Parse(envio.ConsultarNfseFaixaEnvio.Faixa.NumeroNfseInicial.Substring(5)).ToString());

            // The file checked is named by the NFS-e number without its first five characters and
            // leading zeros: ABCDE00042 gives Substring(5) 00042, long.Parse 42, so the path is
            // lotes/<CpfCnpj>/42. A number of five characters or fewer, or a remainder that is not
            // a whole number, throws before this test. The name must equal the Numero under which
            // ConverteConsultarNfseRpsResposta saved the file.
            if (File.Exists(nomearquivo))
            {
                // Only the first three lines are read here; the Id and CodigoVerificacao lines are
                // left for BeltaroCancelarNfse.
                StreamReader arq = new StreamReader(nomearquivo);
                string numeroRps = arq.ReadLine();
                // Line 1 of the cache file is the RPS Numero and line 2 is the RPS Serie. ReadLine
                // returns null when the file has fewer lines.
                string serieRps = arq.ReadLine();
                string tipo = arq.ReadLine();

                arq.Close();

                BeltaroConsultarNfseRpsEnvio beltaroConsultarNfseRpsEnvio = new BeltaroConsultarNfseRpsEnvio();
                beltaroConsultarNfseRpsEnvio.Ambiente = envio.Ambiente;
                beltaroConsultarNfseRpsEnvio.ConsultarNfseRpsEnvio = new nfsetipos.ConsultarNfseRpsEnvio();
                beltaroConsultarNfseRpsEnvio.ConsultarNfseRpsEnvio.IdentificacaoRps = new nfsetipos.tcIdentificacaoRps();
                beltaroConsultarNfseRpsEnvio.ConsultarNfseRpsEnvio.IdentificacaoRps.Numero = numeroRps;
                beltaroConsultarNfseRpsEnvio.ConsultarNfseRpsEnvio.IdentificacaoRps.Serie = serieRps;

                // An empty third line falls back to Tipo 1. A file with only two lines gives null
                // instead, which SByte.Parse rejects with ArgumentNullException, and a value
                // outside -128 to 127 throws OverflowException.
                if (tipo == "") tipo = "1";
                beltaroConsultarNfseRpsEnvio.ConsultarNfseRpsEnvio.IdentificacaoRps.Tipo = SByte.Parse(tipo);
                beltaroConsultarNfseRpsEnvio.ConsultarNfseRpsEnvio.Prestador = new nfsetipos.tcIdentificacaoPrestador();
                beltaroConsultarNfseRpsEnvio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj = new nfsetipos.tcCpfCnpj();
                beltaroConsultarNfseRpsEnvio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item = envio.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.Item;
                beltaroConsultarNfseRpsEnvio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.ItemElementName =
                    envio.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.ItemElementName;
                beltaroConsultarNfseRpsEnvio.ConsultarNfseRpsEnvio.Prestador.InscricaoMunicipal = envio.ConsultarNfseFaixaEnvio.Prestador.InscricaoMunicipal;
                beltaroConsultarNfseRpsEnvio.Credenciais = new nfsetipos.tcCredenciais();
                beltaroConsultarNfseRpsEnvio.Credenciais.Usuario = envio.Credenciais.Usuario;
                beltaroConsultarNfseRpsEnvio.Credenciais.Senha = envio.Credenciais.Senha;
                // When the reply is a GerarNfseResposta carrying an NFS-e, the nested query
                // rewrites the same cache file with all five lines; BeltaroCancelarNfse relies on
                // that to obtain the Id and CodigoVerificacao.
                BeltaroConsultarNfseRps(beltaroConsultarNfseRpsEnvio, url, certificado, ref resposta);
                // Same renaming as in BeltaroConsultarLoteRps, but with no Situacao, since the
                // range reply has none. An error reply keeps its message list unchanged.
                resposta = resposta.Replace("ConsultarNfseRpsResposta", "ConsultarNfseFaixaResposta");
                if (resposta.Contains("CodigoVerificacao"))
                {
                    // Wraps the CompNfse in ListaNfse, the same text edit the batch query makes.
                    resposta = resposta.Replace("<CompNfse>", "<ListaNfse><CompNfse>");
                    resposta = resposta.Replace("</CompNfse>", "</CompNfse></ListaNfse>");
                }
            }
            else
            {
                // Built as literal text; the message names the path that was looked up, relative
                // to the working directory.
                resposta = "<ConsultarNfseFaixaResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                "<ListaMensagemRetorno><MensagemRetorno><Codigo>E99</Codigo><Mensagem>Arquivo não encontrado: " + nomearquivo + "</Mensagem>" +
                "</MensagemRetorno></ListaMensagemRetorno></ConsultarNfseFaixaResposta>";
			}
            Log.WriteLine("RESPOSTA \r\n" + resposta);
        }
        
        /// <summary>
        /// Cancels one NFS-e. The provider request needs the NFS-e's Id and CodigoVerificacao,
        /// which the caller's request lacks, so they come from lines four and five of the lotes
        /// cache file, running a range query first when those lines are absent. Once found they are
        /// spliced into the serialized request, which is then signed and posted to the cancelar
        /// endpoint. The provider's reply is reduced to either an E99 message or a confirmation
        /// built from a few of its elements.
        /// </summary>
        public void BeltaroCancelarNfse(BeltaroCancelarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            Log.WriteLine("plugin_centi2 BeltaroCancelarNfse " + VERSAO);

            //Converte o envio
            nfse_centi.CancelarNfseEnvio cancelarNfseEnvioCenti = ConverteCancelarNfseEnvio(envio.CancelarNfseEnvio);

            //Serializa o envio em XML
            System.IO.Stream stream = new MemoryStream(512000);
            XmlSerializer serializer = new XmlSerializer(typeof(nfse_centi.CancelarNfseEnvio));
            serializer.Serialize(stream, cancelarNfseEnvioCenti);
            stream.Seek(0, SeekOrigin.Begin);

            //Carrega o XML em string
            byte[] bytes = new byte[stream.Length];
            stream.Read(bytes, 0, (int)stream.Length);

            // Removes the xsi and xsd namespace declarations that XmlSerializer adds to the root;
            // the match is on this exact text with xsi first, so any other order leaves them in
            // place.
            string xml = System.Text.Encoding.UTF8.GetString(bytes).
                Replace(" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"", "");
            Log.WriteLine("ENVIO convertido\r\n" + xml);

            // Procura o id e codigoVerificacao das consultas de faixa
            string nomearquivo = CaminhoLote(
                envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item,
                long.Parse(envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero.Substring(5)).ToString());
            // Same file-name rule as BeltaroConsultarNfse, the Numero without its first five
            // characters as a whole number, and ConverteCancelarNfseEnvio trims the Numero sent to
            // the provider the same way, so the request and the file agree.
            string id = "";
            string codigoVerificacao = "";
            if (File.Exists(nomearquivo))
            {
                StreamReader arq = new StreamReader(nomearquivo);
                // Read by position: lines one to three hold the RPS identification, and the Id and
                // CodigoVerificacao follow on lines four and five.
                string numeroRps = arq.ReadLine();
                string serieRps = arq.ReadLine();
                string tipo = arq.ReadLine();
                // ReadLine returns null at the end of the file instead of throwing, so a
                // three-line file leaves id and codigoVerificacao null; the catch handles read
                // errors only by logging, keeping whatever was read so far.
                try
                {
                    id = arq.ReadLine();
                    codigoVerificacao = arq.ReadLine();
                }
                catch
                {
                    Log.WriteLine("Erro ao ler id e codigoVerificacao do arquivo: " + nomearquivo);
                }
                // The reader is closed before the range query so the nested save can open the same
                // file for writing.
                arq.Close();

                // When the cache file has no Id line, a range query is run first. That query goes
                // through BeltaroConsultarNfseRps, which rewrites this same file with all five
                // lines, and the file is then read again. The query has to finish before the
                // re-read, or the second read sees the old contents.
                if (id == null || id.Trim() == "")
                {
                    BeltaroConsultarNfseEnvio beltaroConsultarNfseEnvio = new BeltaroConsultarNfseEnvio();
                    beltaroConsultarNfseEnvio.Ambiente = envio.Ambiente;
                    beltaroConsultarNfseEnvio.ConsultarNfseFaixaEnvio = new nfsetipos.ConsultarNfseFaixaEnvio();
                    beltaroConsultarNfseEnvio.ConsultarNfseFaixaEnvio.Faixa = new nfsetipos.ConsultarNfseFaixaEnvioFaixa();
                    nfsetipos.tcIdentificacaoNfse tcidentificacaoNfse = envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse;
                    beltaroConsultarNfseEnvio.ConsultarNfseFaixaEnvio.Faixa.NumeroNfseInicial = tcidentificacaoNfse.Numero;
                    beltaroConsultarNfseEnvio.ConsultarNfseFaixaEnvio.Prestador = new nfsetipos.tcIdentificacaoPrestador();
                    beltaroConsultarNfseEnvio.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj = new nfsetipos.tcCpfCnpj();
                    beltaroConsultarNfseEnvio.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.Item = tcidentificacaoNfse.CpfCnpj.Item;
                    beltaroConsultarNfseEnvio.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.ItemElementName = tcidentificacaoNfse.CpfCnpj.ItemElementName;
                    beltaroConsultarNfseEnvio.ConsultarNfseFaixaEnvio.Prestador.InscricaoMunicipal = tcidentificacaoNfse.InscricaoMunicipal;
                    beltaroConsultarNfseEnvio.Credenciais = new nfsetipos.tcCredenciais();
                    beltaroConsultarNfseEnvio.Credenciais.Usuario = envio.Credenciais.Usuario;
                    beltaroConsultarNfseEnvio.Credenciais.Senha = envio.Credenciais.Senha;
                    // The range query receives this method's url unchanged; strings are passed by
                    // value, so its own operacao replacement does not affect the cancelar
                    // replacement made later here. resposta is overwritten by the range reply, and
                    // every branch below assigns it again.
                    BeltaroConsultarNfse(beltaroConsultarNfseEnvio, url, certificado, ref resposta);

                    // Re-reading after the nested query sees its rewrite if one happened; a file
                    // still without a fourth line leaves id null.
                    arq = new StreamReader(nomearquivo);
                    numeroRps = arq.ReadLine();
                    serieRps = arq.ReadLine();
                    tipo = arq.ReadLine();
                    try
                    {
                        id = arq.ReadLine();
                        codigoVerificacao = arq.ReadLine();
                    }
                    catch
                    {
                        Log.WriteLine("Erro ao ler id e codigoVerificacao do arquivo(2): " + nomearquivo);
                    }
                    arq.Close();
                }
            }
            // id stays "" when the cache file does not exist, and null when the file is still short
            // after the re-read. In both cases the "file not found" reply below is returned
            // without contacting the provider.
            if ((id != null) && (id != ""))
            {
                // Ajuste no xml do envio com id e codigoVerificação
                xml = xml.Replace("<IdentificacaoNfse>", "<IdentificacaoNfse><Id>" + id + "</Id>");
                // Both insertions work on the serialized text: Id goes first inside
                // IdentificacaoNfse and CodigoVerificacao right after CodigoMunicipio. They match
                // only unprefixed tags, so a request with no CodigoMunicipio gets no
                // CodigoVerificacao, and a null codigoVerificacao concatenates as empty, giving an
                // empty element.
                xml = xml.Replace("</CodigoMunicipio>", "</CodigoMunicipio><CodigoVerificacao>" + codigoVerificacao + "</CodigoVerificacao>");

                //Assina XML
                xml = xml.Replace("\"", "'");
                XmlDocument dtoXml = new XmlDocument();
                dtoXml.LoadXml(xml);
                if (certificado != null)
                {
                    // Only InfPedidoCancelamento is signed, with null for the two further
                    // arguments that the send path fills.
                    AssinadorXml.AssinaXML(certificado, "InfPedidoCancelamento", null, null, ref dtoXml);
                }
                xml = dtoXml.OuterXml;
                // OuterXml restores double quotes, so they are swapped again before logging and
                // posting.
                xml = xml.Replace("\"", "'");
                Log.WriteLine("ENVIO assinado\r\n" + xml);

                //Envia mensagem e recebe resposta
                string RetornoXML = "";			
                ServiceNfse servUri = new ServiceNfse();
                servUri.Url = url;
                if (url.StartsWith("https") && (certificado != null))
                {
                    servUri.ClientCertificates.Add(certificado);
                }
            	// Gives the cancelar endpoint, for example .../nfe/cancelar/UF/MUNICIPIO; Ambiente
            	// plays no part here.
            	url = url.Replace("operacao", "cancelar");
                RetornoXML = Transmite(url, xml, envio.Credenciais.Usuario, envio.Credenciais.Senha);
                // The log shows the raw reply. Next, only a leading byte-order mark followed by
                // exactly this declaration, with double quotes and lower-case utf-8, is removed; a
                // declaration written any other way is left for LoadXml to parse.
                Log.WriteLine("RESPOSTA\r\n" + RetornoXML);

                // Retira \uFEFF de dentro do retorno que interfere na serialização
                RetornoXML = RetornoXML.Replace("\uFEFF<?xml version=\"1.0\" encoding=\"utf-8\"?>", "");

                // Se retornar erro poph a resposta já no formato do integrador
                XmlDocument dtoXmlResp = new XmlDocument();
                // With XmlResolver set to null, loading the reply does not fetch any external DTD
                // or entity it may reference.
                dtoXmlResp.XmlResolver = null;
                // LoadXml throws XmlException when the reply is not XML, which includes the error
                // text Transmite returns on a failed request.
                dtoXmlResp.LoadXml(RetornoXML);
                // Numero and Mensagem are searched in any namespace and anywhere in the reply.
                XmlNodeList numeroNodeResp = dtoXmlResp.GetElementsByTagName("Numero", "*");
                XmlNodeList msgsNodeResp = dtoXmlResp.GetElementsByTagName("Mensagem", "*");

                // A reply with no Numero element at all is treated as a rejection.
                if (numeroNodeResp.Count == 0)
                {
                    // The message text comes from the second Mensagem element; a reply with fewer
                    // than two makes msgsNodeResp[1] null, and reading InnerText then throws
                    // NullReferenceException.
                    resposta = "<CancelarNfseResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                    "<ListaMensagemRetorno><MensagemRetorno><Codigo>E99</Codigo><Mensagem>" + msgsNodeResp[1].InnerText + "</Mensagem>" +
                    "</MensagemRetorno></ListaMensagemRetorno></CancelarNfseResposta>";
                }
                else
                {
                    // On success the answer is rebuilt from the first Numero, Cnpj,
                    // InscricaoMunicipal, CodigoMunicipio and DataEmissao found in the reply. The
                    // last two are matched by qualified name only, so a prefixed element does not
                    // match, while the others accept any namespace. If any is absent, indexing [0]
                    // yields null and the next access throws.
                    XmlNodeList cnpjNode = dtoXmlResp.GetElementsByTagName("Cnpj", "*");
                    XmlNodeList inscricaoMunicipalNode = dtoXmlResp.GetElementsByTagName("InscricaoMunicipal", "*");
                    XmlNodeList codigoMunicipioNode = dtoXmlResp.GetElementsByTagName("CodigoMunicipio");
                    XmlNodeList dataEmissaoNode = dtoXmlResp.GetElementsByTagName("DataEmissao");
                    // Strips dots, slashes and hyphens from the CNPJ, for example
                    // 11.222.333/0001-44 becomes 11222333000144.
                    cnpjNode[0].InnerText = cnpjNode[0].InnerText.Replace(".", "").Replace("/", "").Replace("-", "");
                    // The confirmation is literal text with CodigoCancelamento fixed at 2 and
                    // DataHora taken from the reply's DataEmissao.
                    resposta = "<?xml version=\"1.0\" ?><CancelarNfseResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><RetCancelamento><NfseCancelamento versao=\"2.00\">" +
                        "<Confirmacao><Pedido><InfPedidoCancelamento>" +
                        "<IdentificacaoNfse><Numero>" + numeroNodeResp[0].InnerText + "</Numero>" +
                        "<CpfCnpj><Cnpj>" + cnpjNode[0].InnerText + "</Cnpj></CpfCnpj>" +
                        "<InscricaoMunicipal>" + inscricaoMunicipalNode[0].InnerText + "</InscricaoMunicipal>" +
                        "<CodigoMunicipio>" + codigoMunicipioNode[0].InnerText + "</CodigoMunicipio></IdentificacaoNfse>" +
                        "<CodigoCancelamento>2</CodigoCancelamento></InfPedidoCancelamento></Pedido>" +
                        "<DataHora>" + dataEmissaoNode[0].InnerText + "</DataHora></Confirmacao></NfseCancelamento></RetCancelamento></CancelarNfseResposta>";
                }
            }
            else
            {
                // The not-found answer carries a Correcao naming the absent Id and
                // CodigoVerificacao, whether the file was missing or only short.
                resposta = "<CancelarNfseResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">"
                 + "<ListaMensagemRetorno><MensagemRetorno><Codigo>E99</Codigo><Mensagem>Arquivo não encontrado: " + nomearquivo + "</Mensagem>"
                 + "<Correcao>Não encontrado id e CodigoVerificacao no arquivo</Correcao></MensagemRetorno></ListaMensagemRetorno></CancelarNfseResposta>";
            }
        }

        #region Funções auxiliares

        //Converte EnviarLoteRpsEnvio em GerarNfseEnvio
        private nfse_centi.GerarNfseEnvio ConverteGerarNfseEnvio(nfsetipos.EnviarLoteRpsEnvio orig, BeltaroEnviarLoteRpsEnvio envio)
        {
            // Builds a single-RPS generation request from ListaRps[0]; an empty list throws here.
            // XmlSerializer emits a value-type element only when its Specified flag is true, so
            // ExigibilidadeISS, OptanteSimplesNacional, IncentivoFiscal and IssRetido are always
            // sent, even when the source left them at zero, while the monetary fields keep the
            // source's own flags.
            nfse_centi.GerarNfseEnvio dest = new nfse_centi.GerarNfseEnvio();
            dest.Rps = new nfse_centi.tcDeclaracaoPrestacaoServico();
            dest.Rps.InfDeclaracaoPrestacaoServico = new nfse_centi.tcInfDeclaracaoPrestacaoServico();
            nfse_centi.tcInfDeclaracaoPrestacaoServico infRPSdest = dest.Rps.InfDeclaracaoPrestacaoServico;
            infRPSdest.Rps = new nfse_centi.tcInfRps();
            nfse_centi.tcInfRps infRPSdest_rps = infRPSdest.Rps;
            nfsetipos.tcInfRps infRPSorig_rps = orig.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps;
            nfsetipos.tcInfDeclaracaoPrestacaoServico infRPSorig = orig.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico;
            infRPSdest.Servico = new nfse_centi.tcDadosServico();
            nfse_centi.tcDadosServico infRPSdest_servico = infRPSdest.Servico;
            nfsetipos.tcDadosServico infRPSorig_servico = infRPSorig.Servico;
            infRPSdest_rps.Id = infRPSorig_rps.Id;
            infRPSdest_rps.IdentificacaoRps = new nfse_centi.tcIdentificacaoRps();
            infRPSdest_rps.IdentificacaoRps.Numero = infRPSorig_rps.IdentificacaoRps.Numero;
            infRPSdest_rps.IdentificacaoRps.Serie = infRPSorig_rps.IdentificacaoRps.Serie;
            infRPSdest_rps.IdentificacaoRps.Tipo = infRPSorig_rps.IdentificacaoRps.Tipo;
            infRPSdest_rps.DataEmissao = infRPSorig_rps.DataEmissao;
            infRPSdest_servico.ExigibilidadeISS = infRPSorig_servico.ExigibilidadeISS;
            infRPSdest_servico.ExigibilidadeISSSpecified = true;
            // MunicipioIncidencia is sent only when ExigibilidadeISS is 1, 6 or 7, and then takes
            // the service's CodigoMunicipio; for any other value the flag stays false and the
            // element is left out.
            infRPSdest_servico.MunicipioIncidenciaSpecified = false;
            if ((infRPSorig_servico.ExigibilidadeISS == 1) || (infRPSorig_servico.ExigibilidadeISS == 6) || (infRPSorig_servico.ExigibilidadeISS == 7))
			{
                infRPSdest_servico.MunicipioIncidenciaSpecified = true;
                infRPSdest_servico.MunicipioIncidencia = infRPSorig_servico.CodigoMunicipio;
            }
            // RegimeEspecialTributacao keeps the source's Specified flag, so it is sent only when
            // the caller marked it.
            infRPSdest.RegimeEspecialTributacaoSpecified = infRPSorig.RegimeEspecialTributacaoSpecified;
            infRPSdest.RegimeEspecialTributacao = infRPSorig.RegimeEspecialTributacao;
            infRPSdest.OptanteSimplesNacional = infRPSorig.OptanteSimplesNacional;
            infRPSdest.OptanteSimplesNacionalSpecified = true;
            infRPSdest.IncentivoFiscal = infRPSorig.IncentivoFiscal;
            infRPSdest.IncentivoFiscalSpecified = true;
            infRPSdest_rps.Status = infRPSorig_rps.Status;
            // RpsSubstituido is built only when the source has one; otherwise it stays null and is
            // not serialized.
            if (infRPSorig_rps.RpsSubstituido != null)
			{
                infRPSdest_rps.RpsSubstituido = new nfse_centi.tcIdentificacaoRps();
                infRPSdest_rps.RpsSubstituido.Numero = infRPSorig_rps.RpsSubstituido.Numero;
                infRPSdest_rps.RpsSubstituido.Serie = infRPSorig_rps.RpsSubstituido.Serie;
                infRPSdest_rps.RpsSubstituido.Tipo = infRPSorig_rps.RpsSubstituido.Tipo;
            }
            infRPSdest_servico.Valores = new nfse_centi.tcValoresDeclaracaoServico();
            nfse_centi.tcValoresDeclaracaoServico valoresDest = infRPSdest_servico.Valores;
            nfsetipos.tcValoresDeclaracaoServico valoresOrig = infRPSorig_servico.Valores;
            valoresDest.ValorServicos = valoresOrig.ValorServicos;
            valoresDest.ValorDeducoes = valoresOrig.ValorDeducoes;
            valoresDest.ValorDeducoesSpecified = valoresOrig.ValorDeducoesSpecified;
            valoresDest.ValorPis = valoresOrig.ValorPis;
            valoresDest.ValorPisSpecified = valoresOrig.ValorPisSpecified;
            valoresDest.ValorCofins = valoresOrig.ValorCofins;
            valoresDest.ValorCofinsSpecified = valoresOrig.ValorCofinsSpecified;
            valoresDest.ValorInss = valoresOrig.ValorInss;
            valoresDest.ValorInssSpecified = valoresOrig.ValorInssSpecified;
            valoresDest.ValorIr = valoresOrig.ValorIr;
            valoresDest.ValorIrSpecified = valoresOrig.ValorIrSpecified;
            valoresDest.ValorCsll = valoresOrig.ValorCsll;
            valoresDest.ValorCsllSpecified = valoresOrig.ValorCsllSpecified;
            valoresDest.ValorIss = valoresOrig.ValorIss;
            valoresDest.ValorIssSpecified = valoresOrig.ValorIssSpecified;
            valoresDest.OutrasRetencoes = valoresOrig.OutrasRetencoes;
            valoresDest.OutrasRetencoesSpecified = valoresOrig.OutrasRetencoesSpecified;
            infRPSdest_servico.IssRetido = infRPSorig_servico.IssRetido;
            infRPSdest_servico.IssRetidoSpecified = true;
            valoresDest.DescontoCondicionado = valoresOrig.DescontoCondicionado;
            valoresDest.DescontoCondicionadoSpecified = valoresOrig.DescontoCondicionadoSpecified;
            valoresDest.DescontoIncondicionado = valoresOrig.DescontoIncondicionado;
            valoresDest.DescontoIncondicionadoSpecified = valoresOrig.DescontoIncondicionadoSpecified;
            valoresDest.Aliquota = valoresOrig.Aliquota;
            infRPSdest_servico.ItemListaServico = infRPSorig_servico.ItemListaServico;
            infRPSdest_servico.CodigoCnaeSpecified = infRPSorig_servico.CodigoCnaeSpecified;
            infRPSdest_servico.CodigoCnae = infRPSorig_servico.CodigoCnae;
            infRPSdest_servico.CodigoTributacaoMunicipio = infRPSorig_servico.CodigoTributacaoMunicipio;
            infRPSdest_servico.Discriminacao = infRPSorig_servico.Discriminacao;
            infRPSdest_servico.CodigoMunicipio = infRPSorig_servico.CodigoMunicipio;
            infRPSdest.Prestador = new nfse_centi.tcIdentificacaoPrestador();
            infRPSdest.Prestador.CpfCnpj = new nfse_centi.tcCpfCnpj();
            // Any choice other than Cpf maps to Cnpj, so the two enums need not share numeric
            // values.
            infRPSdest.Prestador.CpfCnpj.ItemElementName = infRPSorig.Prestador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cpf ? nfse_centi.ItemChoiceType.Cpf : nfse_centi.ItemChoiceType.Cnpj;
            infRPSdest.Prestador.CpfCnpj.Item = infRPSorig.Prestador.CpfCnpj.Item;
            infRPSdest.Prestador.InscricaoMunicipal = infRPSorig.Prestador.InscricaoMunicipal;
            // Tomador and each of its parts are copied only when present in the source, so an
            // absent taker, address or contact is left out of the request rather than sent empty.
            if (infRPSorig.Tomador != null)
			{
                infRPSdest.Tomador = new nfse_centi.tcDadosTomador();
                nfse_centi.tcDadosTomador tomadorDest = infRPSdest.Tomador;
                nfsetipos.tcDadosTomador tomadorOrig = infRPSorig.Tomador;
                if (tomadorOrig.IdentificacaoTomador != null)
                {
                    tomadorDest.IdentificacaoTomador = new nfse_centi.tcIdentificacaoTomador();
                    if (tomadorOrig.IdentificacaoTomador.CpfCnpj != null)
				    {
                        tomadorDest.IdentificacaoTomador.CpfCnpj = new nfse_centi.tcCpfCnpj();
                        tomadorDest.IdentificacaoTomador.CpfCnpj.ItemElementName = tomadorOrig.IdentificacaoTomador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cpf ? nfse_centi.ItemChoiceType.Cpf : nfse_centi.ItemChoiceType.Cnpj;
                        tomadorDest.IdentificacaoTomador.CpfCnpj.Item = tomadorOrig.IdentificacaoTomador.CpfCnpj.Item;
                    }
                    // InscricaoMunicipal is copied even when the taker has no CpfCnpj.
                    tomadorDest.IdentificacaoTomador.InscricaoMunicipal = tomadorOrig.IdentificacaoTomador.InscricaoMunicipal;
                }
                tomadorDest.RazaoSocial = tomadorOrig.RazaoSocial;
                if (tomadorOrig.Endereco != null)
			    {
                    tomadorDest.Endereco = new nfse_centi.tcEndereco();
                    tomadorDest.Endereco.Endereco = tomadorOrig.Endereco.Endereco;
                    tomadorDest.Endereco.Numero = tomadorOrig.Endereco.Numero;
                    tomadorDest.Endereco.Complemento = tomadorOrig.Endereco.Complemento;
                    tomadorDest.Endereco.Bairro = tomadorOrig.Endereco.Bairro;
                    tomadorDest.Endereco.CodigoMunicipioSpecified = tomadorOrig.Endereco.CodigoMunicipioSpecified;
                    tomadorDest.Endereco.CodigoMunicipio = tomadorOrig.Endereco.CodigoMunicipio;
                    tomadorDest.Endereco.Uf = tomadorOrig.Endereco.Uf;
                    tomadorDest.Endereco.Cep = tomadorOrig.Endereco.Cep;
                }
                if (tomadorOrig.Contato != null)
			    {
                    tomadorDest.Contato = new nfse_centi.tcContato();
                    tomadorDest.Contato.Telefone = tomadorOrig.Contato.Telefone;
                    tomadorDest.Contato.Email = tomadorOrig.Contato.Email;
                }
            }
            return dest;
        }

        //Converte EnviarLoteRpsEnvio em EnviarLoteRpsEnvio
        private nfse_centi.EnviarLoteRpsEnvio ConverteEnviarLoteRpsEnvio(nfsetipos.EnviarLoteRpsEnvio orig)
        {
            nfse_centi.EnviarLoteRpsEnvio dest = new nfse_centi.EnviarLoteRpsEnvio();
            dest.LoteRps = new nfse_centi.tcLoteRps();
            dest.LoteRps.Id = orig.LoteRps.Id;
            dest.LoteRps.versao = "1.00";
            dest.LoteRps.NumeroLote = orig.LoteRps.NumeroLote;
            dest.LoteRps.CpfCnpj.ItemElementName = orig.LoteRps.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cpf ? nfse_centi.ItemChoiceType.Cpf : nfse_centi.ItemChoiceType.Cnpj;
            dest.LoteRps.CpfCnpj.Item = orig.LoteRps.CpfCnpj.Item;
            dest.LoteRps.InscricaoMunicipal = orig.LoteRps.InscricaoMunicipal;
            dest.LoteRps.QuantidadeRps = orig.LoteRps.QuantidadeRps;

            for (int i = 0; i < dest.LoteRps.QuantidadeRps; i++)
			{
                dest.LoteRps.ListaRps = new nfse_centi.tcLoteRpsListaRps();
                dest.LoteRps.ListaRps.Rps = new nfse_centi.tcDeclaracaoPrestacaoServico();
                dest.LoteRps.ListaRps.Rps.InfDeclaracaoPrestacaoServico = new nfse_centi.tcInfDeclaracaoPrestacaoServico();
                nfse_centi.tcInfDeclaracaoPrestacaoServico infRPSdest = dest.LoteRps.ListaRps.Rps.InfDeclaracaoPrestacaoServico;
                infRPSdest.Rps = new nfse_centi.tcInfRps();
                nfse_centi.tcInfRps infRPSdest_rps = infRPSdest.Rps;
                nfsetipos.tcInfRps infRPSorig_rps = orig.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Rps;
                nfsetipos.tcInfDeclaracaoPrestacaoServico infRPSorig = orig.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico;
                infRPSdest.Servico = new nfse_centi.tcDadosServico();
                nfse_centi.tcDadosServico infRPSdest_servico = infRPSdest.Servico;
                nfsetipos.tcDadosServico infRPSorig_servico = infRPSorig.Servico;
                infRPSdest_rps.Id = infRPSorig_rps.Id;
                infRPSdest_rps.IdentificacaoRps = new nfse_centi.tcIdentificacaoRps();
                infRPSdest_rps.IdentificacaoRps.Numero = infRPSorig_rps.IdentificacaoRps.Numero;
                infRPSdest_rps.IdentificacaoRps.Serie = infRPSorig_rps.IdentificacaoRps.Serie;
                infRPSdest_rps.IdentificacaoRps.Tipo = infRPSorig_rps.IdentificacaoRps.Tipo;
                infRPSdest_rps.DataEmissao = infRPSorig_rps.DataEmissao;
                infRPSdest_servico.ExigibilidadeISS = infRPSorig_servico.ExigibilidadeISS;
                infRPSdest_servico.MunicipioIncidenciaSpecified = false;
                if ((infRPSorig_servico.ExigibilidadeISS == 1) || (infRPSorig_servico.ExigibilidadeISS == 6) || (infRPSorig_servico.ExigibilidadeISS == 7))
				{
                    infRPSdest_servico.MunicipioIncidenciaSpecified = true;
                    infRPSdest_servico.MunicipioIncidencia = infRPSorig_servico.CodigoMunicipio;
                }
                infRPSdest.RegimeEspecialTributacaoSpecified = infRPSorig.RegimeEspecialTributacaoSpecified;
                infRPSdest.RegimeEspecialTributacao = infRPSorig.RegimeEspecialTributacao;
                infRPSdest.OptanteSimplesNacional = infRPSorig.OptanteSimplesNacional;
                infRPSdest.IncentivoFiscal = infRPSorig.IncentivoFiscal;
                infRPSdest_rps.Status = infRPSorig_rps.Status;
                if (infRPSorig_rps.RpsSubstituido != null)
				{
                    infRPSdest_rps.RpsSubstituido = new nfse_centi.tcIdentificacaoRps();
                    infRPSdest_rps.RpsSubstituido.Numero = infRPSorig_rps.RpsSubstituido.Numero;
                    infRPSdest_rps.RpsSubstituido.Serie = infRPSorig_rps.RpsSubstituido.Serie;
                    infRPSdest_rps.RpsSubstituido.Tipo = infRPSorig_rps.RpsSubstituido.Tipo;
                }
                infRPSdest_servico.Valores = new nfse_centi.tcValoresDeclaracaoServico();
                nfse_centi.tcValoresDeclaracaoServico valoresDest = infRPSdest_servico.Valores;
                nfsetipos.tcValoresDeclaracaoServico valoresOrig = infRPSorig_servico.Valores;
                valoresDest.ValorServicos = valoresOrig.ValorServicos;
                valoresDest.ValorDeducoes = valoresOrig.ValorDeducoes;
                valoresDest.ValorDeducoesSpecified = valoresOrig.ValorDeducoesSpecified;
                valoresDest.ValorPis = valoresOrig.ValorPis;
                valoresDest.ValorPisSpecified = valoresOrig.ValorPisSpecified;
                valoresDest.ValorCofins = valoresOrig.ValorCofins;
                valoresDest.ValorCofinsSpecified = valoresOrig.ValorCofinsSpecified;
                valoresDest.ValorInss = valoresOrig.ValorInss;
                valoresDest.ValorInssSpecified = valoresOrig.ValorInssSpecified;
                valoresDest.ValorIr = valoresOrig.ValorIr;
                valoresDest.ValorIrSpecified = valoresOrig.ValorIrSpecified;
                valoresDest.ValorCsll = valoresOrig.ValorCsll;
                valoresDest.ValorCsllSpecified = valoresOrig.ValorCsllSpecified;
                valoresDest.ValorIss = valoresOrig.ValorIss;
                valoresDest.ValorIssSpecified = valoresOrig.ValorIssSpecified;
                valoresDest.OutrasRetencoes = valoresOrig.OutrasRetencoes;
                valoresDest.OutrasRetencoesSpecified = valoresOrig.OutrasRetencoesSpecified;
                infRPSdest_servico.IssRetido = infRPSorig_servico.IssRetido;
                valoresDest.DescontoCondicionado = valoresOrig.DescontoCondicionado;
                valoresDest.DescontoCondicionadoSpecified = valoresOrig.DescontoCondicionadoSpecified;
                valoresDest.DescontoIncondicionado = valoresOrig.DescontoIncondicionado;
                valoresDest.DescontoIncondicionadoSpecified = valoresOrig.DescontoIncondicionadoSpecified;
                infRPSdest_servico.ItemListaServico = infRPSorig_servico.ItemListaServico;
                infRPSdest_servico.CodigoCnaeSpecified = infRPSorig_servico.CodigoCnaeSpecified;
                infRPSdest_servico.CodigoCnae = infRPSorig_servico.CodigoCnae;
                infRPSdest_servico.CodigoTributacaoMunicipio = infRPSorig_servico.CodigoTributacaoMunicipio;
                infRPSdest_servico.Discriminacao = infRPSorig_servico.Discriminacao;
                infRPSdest_servico.CodigoMunicipio = infRPSorig_servico.CodigoMunicipio;
                infRPSdest.Prestador = new nfse_centi.tcIdentificacaoPrestador();
                infRPSdest.Prestador.CpfCnpj = new nfse_centi.tcCpfCnpj();
                infRPSdest.Prestador.CpfCnpj.ItemElementName = infRPSorig.Prestador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cpf ? nfse_centi.ItemChoiceType.Cpf : nfse_centi.ItemChoiceType.Cnpj;
                infRPSdest.Prestador.CpfCnpj.Item = infRPSorig.Prestador.CpfCnpj.Item;
                infRPSdest.Prestador.InscricaoMunicipal = infRPSorig.Prestador.InscricaoMunicipal;
                infRPSdest.Tomador = new nfse_centi.tcDadosTomador();
                nfse_centi.tcDadosTomador tomadorDest = infRPSdest.Tomador;
                nfsetipos.tcDadosTomador tomadorOrig = infRPSorig.Tomador;
                if (tomadorOrig.IdentificacaoTomador != null)
				{
                    tomadorDest.IdentificacaoTomador = new nfse_centi.tcIdentificacaoTomador();
                    if (tomadorOrig.IdentificacaoTomador.CpfCnpj != null)
					{
                        tomadorDest.IdentificacaoTomador.CpfCnpj = new nfse_centi.tcCpfCnpj();
                        tomadorDest.IdentificacaoTomador.CpfCnpj.ItemElementName = tomadorOrig.IdentificacaoTomador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cpf ? nfse_centi.ItemChoiceType.Cpf : nfse_centi.ItemChoiceType.Cnpj;
                        tomadorDest.IdentificacaoTomador.CpfCnpj.Item = tomadorOrig.IdentificacaoTomador.CpfCnpj.Item;
                    }
                    tomadorDest.IdentificacaoTomador.InscricaoMunicipal = tomadorOrig.IdentificacaoTomador.InscricaoMunicipal;
                }
                tomadorDest.RazaoSocial = tomadorOrig.RazaoSocial;
                if (tomadorOrig.Endereco != null)
				{
                    tomadorDest.Endereco = new nfse_centi.tcEndereco();
                    tomadorDest.Endereco.Endereco = tomadorOrig.Endereco.Endereco;
                    tomadorDest.Endereco.Numero = tomadorOrig.Endereco.Numero;
                    tomadorDest.Endereco.Complemento = tomadorOrig.Endereco.Complemento;
                    tomadorDest.Endereco.Bairro = tomadorOrig.Endereco.Bairro;
                    tomadorDest.Endereco.CodigoMunicipioSpecified = tomadorOrig.Endereco.CodigoMunicipioSpecified;
                    tomadorDest.Endereco.CodigoMunicipio = tomadorOrig.Endereco.CodigoMunicipio;
                    tomadorDest.Endereco.Uf = tomadorOrig.Endereco.Uf;
                    tomadorDest.Endereco.Cep = tomadorOrig.Endereco.Cep;
                }
                if (tomadorOrig.Contato != null)
				{
                    tomadorDest.Contato = new nfse_centi.tcContato();
                    tomadorDest.Contato.Telefone = tomadorOrig.Contato.Telefone;
                    tomadorDest.Contato.Email = tomadorOrig.Contato.Email;
                }
            }

            return dest;
        }

        //Converte EnviarLoteRpsResposta em EnviarLoteRpsResposta
        private nfsetipos.EnviarLoteRpsResposta ConverteEnviarLoteRpsResposta(nfse_centi.GerarNfseResposta orig, string NumeroLote, string protocolo)
        {
            // Builds the receipt as an XmlSerializer choice: Items and ItemsElementName are
            // parallel arrays, and the name at each index tells the serializer which element the
            // value at that index becomes, so both must have the same length and order.
            // NumeroLote, DataRecebimento and Protocolo go out in that order.
            nfsetipos.EnviarLoteRpsResposta dest = new nfsetipos.EnviarLoteRpsResposta();
            dest.Items = new object[3];
            dest.ItemsElementName = new nfsetipos.ItemsChoiceType3[3];
            dest.ItemsElementName[0] = nfsetipos.ItemsChoiceType3.NumeroLote;
            dest.Items[0] = NumeroLote;
            dest.ItemsElementName[1] = nfsetipos.ItemsChoiceType3.DataRecebimento;
            // DateTime.Now is this machine's local time at conversion, not a time reported by the
            // provider.
            dest.Items[1] = DateTime.Now;
            dest.ItemsElementName[2] = nfsetipos.ItemsChoiceType3.Protocolo;
            dest.Items[2] = protocolo;
            return dest;
        }

        //Converte ConsultarLoteRpsEnvio em ConsultarLoteRpsEnvio
        public nfse_centi.ConsultarLoteRpsEnvio ConverteConsultarLoteRpsEnvio(nfsetipos.ConsultarLoteRpsEnvio orig)
        {
            // Copies only InscricaoMunicipal and Protocolo; the provider's CpfCnpj stays null.
            nfse_centi.ConsultarLoteRpsEnvio dest = new nfse_centi.ConsultarLoteRpsEnvio();
            dest.Prestador = new nfse_centi.tcIdentificacaoPrestador();
            dest.Prestador.InscricaoMunicipal = orig.Prestador.InscricaoMunicipal;
            dest.Protocolo = orig.Protocolo;
            return dest;
        }

        //Converte ConsultarLoteRpsEnvio em ConsultarLoteRpsResposta
        public nfsetipos.ConsultarLoteRpsResposta ConverteConsultarLoteRpsResposta(BeltaroConsultarLoteRpsEnvio envio)
        {
            // Rebuilds a batch-query answer from a file under lotes named by the CPF/CNPJ and the
            // receipt. The file's first line must hold a whole GerarNfseResposta document: a
            // missing file makes the StreamReader constructor throw, and an empty file gives a
            // null line, which Encoding.GetBytes rejects with ArgumentNullException.
            nfsetipos.ConsultarLoteRpsResposta dest = new nfsetipos.ConsultarLoteRpsResposta();

            string nomearquivo = CaminhoLote(envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item, envio.ConsultarLoteRpsEnvio.Protocolo);
            string linha = "";
            StreamReader arq = new StreamReader(nomearquivo);
            linha = arq.ReadLine();
            arq.Close();
            Log.WriteLine("RESPOSTA do arquivo " + nomearquivo + "\r\n" + linha);

            System.IO.Stream stream = new MemoryStream(512000);
            byte[] byteArray = Encoding.UTF8.GetBytes(linha);
            stream.Write(byteArray, 0, byteArray.Length);
            stream.Seek(0, SeekOrigin.Begin);
            XmlSerializer serializer = new XmlSerializer(typeof(nfse_centi.GerarNfseResposta));
            nfse_centi.GerarNfseResposta nfse = (nfse_centi.GerarNfseResposta)serializer.Deserialize(stream);

            // Situacao 3 is used when the reply lists messages and 4 when it carries an NFS-e,
            // matching the values that BeltaroConsultarLoteRps adds by text.
            if (nfse.ListaMensagemRetorno != null)
            {
                dest.Situacao = 3;
                dest.Item = new nfsetipos.ListaMensagemRetorno();
                ConverteListaMensagemRetorno(nfse.ListaMensagemRetorno, (nfsetipos.ListaMensagemRetorno)dest.Item);
            }
            else
            {
                dest.Situacao = 4;
                dest.Item = new nfsetipos.ConsultarLoteRpsRespostaListaNfse();
                nfsetipos.tcCompNfse[] tcCompNfses = new nfsetipos.tcCompNfse[1];
                tcCompNfses[0] = new nfsetipos.tcCompNfse();
                tcCompNfses[0].Nfse = new nfsetipos.tcNfse();
                tcCompNfses[0].Nfse.versao = "2.00";
                tcCompNfses[0].Nfse.InfNfse = new nfsetipos.tcInfNfse();

                nfse_centi.tcCompNfse nfseOrig = nfse.ListaNfse.CompNfse;
                nfsetipos.tcInfNfse nfseDest = tcCompNfses[0].Nfse.InfNfse;
                ConverteNfse(nfseOrig, nfseDest, envio.Ambiente);

                ((nfsetipos.ConsultarLoteRpsRespostaListaNfse)dest.Item).CompNfse = tcCompNfses;
            }
            return dest;
        }

        //Converte ConsultarLoteRpsResposta em ConsultarLoteRpsResposta
        public nfsetipos.ConsultarLoteRpsResposta ConverteConsultarLoteRpsResposta(nfse_centi.ConsultarLoteRpsResposta orig)
        {
            nfsetipos.ConsultarLoteRpsResposta dest = new nfsetipos.ConsultarLoteRpsResposta();
            if (orig.Item.GetType() == typeof(nfse_centi.ListaMensagemRetornoLote))
            {
                dest.Situacao = 3;
                dest.Item = new nfsetipos.ListaMensagemRetorno();
                ConverteListaMensagemRetornoLoteParaMsgRetorno((nfse_centi.ListaMensagemRetornoLote)orig.Item, (nfsetipos.ListaMensagemRetorno)dest.Item);
            }
            if (orig.Item.GetType() == typeof(nfse_centi.ListaMensagemRetorno))
            {
                dest.Situacao = 3;
                dest.Item = new nfsetipos.ListaMensagemRetorno();
            }
            if (orig.Item.GetType() == typeof(nfse_centi.ConsultarLoteRpsRespostaListaNfse))
            {
                dest.Situacao = 4;
                dest.Item = new nfsetipos.ConsultarLoteRpsRespostaListaNfse();
                nfsetipos.tcCompNfse[] tcCompNfses = new nfsetipos.tcCompNfse[1];
                tcCompNfses[0] = new nfsetipos.tcCompNfse();
                nfse_centi.ConsultarLoteRpsRespostaListaNfse listanfses = (nfse_centi.ConsultarLoteRpsRespostaListaNfse)orig.Item;
                tcCompNfses[0].Nfse = new nfsetipos.tcNfse();
                tcCompNfses[0].Nfse.versao = "2.00";
                tcCompNfses[0].Nfse.InfNfse = new nfsetipos.tcInfNfse();
                nfse_centi.tcInfNfse nfseOrig = listanfses.CompNfse[0].Nfse.InfNfse;
                nfsetipos.tcInfNfse nfseDest = tcCompNfses[0].Nfse.InfNfse;
                ((nfsetipos.ConsultarLoteRpsRespostaListaNfse)dest.Item).CompNfse = tcCompNfses;
            }
            return dest;
        }

        //Converte ConsultarNfseRpsEnvio em ConsultarNfseRpsEnvio
        public nfse_centi.ConsultarNfseRpsEnvio ConverteConsultarNfseRpsEnvio(nfsetipos.ConsultarNfseRpsEnvio orig)
        {
            // Builds the provider's RPS query from the provider and RPS identification only; Tipo
            // is copied as is, so the default of 1 set by the callers reaches the request.
            nfse_centi.ConsultarNfseRpsEnvio dest = new nfse_centi.ConsultarNfseRpsEnvio();
            dest.Prestador = new nfse_centi.tcIdentificacaoPrestador();
            dest.Prestador.CpfCnpj = new nfse_centi.tcCpfCnpj();
            dest.Prestador.CpfCnpj.ItemElementName = orig.Prestador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cpf ? nfse_centi.ItemChoiceType.Cpf : nfse_centi.ItemChoiceType.Cnpj;
            dest.Prestador.CpfCnpj.Item = orig.Prestador.CpfCnpj.Item;
            dest.Prestador.InscricaoMunicipal = orig.Prestador.InscricaoMunicipal;
            dest.IdentificacaoRps = new nfse_centi.tcIdentificacaoRps();
            dest.IdentificacaoRps.Numero = orig.IdentificacaoRps.Numero;
            dest.IdentificacaoRps.Serie = orig.IdentificacaoRps.Serie;
            dest.IdentificacaoRps.Tipo = orig.IdentificacaoRps.Tipo;
            return dest;
        }

        //Converte ConsultarNfseRpsResposta em ConsultarNfseRpsResposta
        public nfsetipos.ConsultarNfseRpsResposta ConverteConsultarNfseRpsResposta(BeltaroConsultarNfseRpsEnvio envio, nfse_centi.GerarNfseResposta orig, string ambiente)
        {
            // Converts a GerarNfseResposta received for an RPS query and, when it carries an
            // NFS-e, records it in the lotes cache. When the reply has both a message list and an
            // NFS-e, the NFS-e wins because its assignment to dest.Item comes later.
            nfsetipos.ConsultarNfseRpsResposta dest = new nfsetipos.ConsultarNfseRpsResposta();
            if (orig.ListaMensagemRetorno != null)
            {
                dest.Item = new nfsetipos.ListaMensagemRetorno();
                ConverteListaMensagemRetorno(orig.ListaMensagemRetorno, (nfsetipos.ListaMensagemRetorno)dest.Item);
            }
            if (orig.ListaNfse != null)
            {
                nfsetipos.tcCompNfse tcCompNfse = new nfsetipos.tcCompNfse();
                tcCompNfse.Nfse = new nfsetipos.tcNfse();
                tcCompNfse.Nfse.InfNfse = new nfsetipos.tcInfNfse();
                nfse_centi.tcCompNfse nfseOrig = orig.ListaNfse.CompNfse;
                nfsetipos.tcInfNfse nfseDest = tcCompNfse.Nfse.InfNfse;
                // ambiente decides how much ConverteNfse copies: with h only Numero,
                // CodigoVerificacao and OutrasInformacoes are taken and Id is set to 0.
                ConverteNfse(nfseOrig, nfseDest, ambiente);
                dest.Item = tcCompNfse;

                // Salva um cabçalho da consulta para ser consultada novamente no CancelarNfse
                if (!Directory.Exists("lotes"))
                {
                    Directory.CreateDirectory("lotes");
                }
                // The folder name is the request's CpfCnpj string as given, so later lookups must
                // use the same form, punctuation included.
                String dir = CaminhoLote(envio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item, null);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // The cache file is named by the NFS-e number and holds five lines in fixed order:
                // RPS Numero, RPS Serie, RPS Tipo as an integer, InfNfse Id and CodigoVerificacao.
                // BeltaroConsultarNfse and BeltaroCancelarNfse read them back by position, so the
                // order must not change. An existing file for the same number is overwritten.
                System.IO.StreamWriter file = new StreamWriter(CaminhoLote(envio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item, tcCompNfse.Nfse.InfNfse.Numero));
                // The file name is tcCompNfse's Numero after ConverteNfse, which outside Ambiente
                // h may have passed through retornaNumeroNfse; the lookups in BeltaroConsultarNfse
                // and BeltaroCancelarNfse must produce the same string.
                file.WriteLine(envio.ConsultarNfseRpsEnvio.IdentificacaoRps.Numero);
                file.WriteLine(envio.ConsultarNfseRpsEnvio.IdentificacaoRps.Serie);
                file.WriteLine(envio.ConsultarNfseRpsEnvio.IdentificacaoRps.Tipo);
                // Lines four and five come from the provider's reply, not from the converted
                // NFS-e, so with Ambiente h they hold the provider's Id rather than the 0 set by
                // ConverteNfse.
                file.WriteLine(orig.ListaNfse.CompNfse.Nfse.InfNfse.Id);
                file.WriteLine(orig.ListaNfse.CompNfse.Nfse.InfNfse.CodigoVerificacao);
                file.Close();
            }
            return dest;
        }

        //Converte ConsultarNfseRpsResposta em ConsultarNfseRpsResposta
        public nfsetipos.ConsultarNfseRpsResposta ConverteConsultarNfseRpsResposta(nfse_centi.ConsultarNfseRpsResposta orig, string ambiente)
        {
            // Converts a reply whose root is ConsultarNfseRpsResposta, with CompNfse directly
            // under the root; unlike the GerarNfseResposta overload it writes no cache file. A
            // reply with both messages and an NFS-e ends with the NFS-e as Item.
            nfsetipos.ConsultarNfseRpsResposta dest = new nfsetipos.ConsultarNfseRpsResposta();
            if (orig.ListaMensagemRetorno != null)
            {
                dest.Item = new nfsetipos.ListaMensagemRetorno();
                ConverteListaMensagemRetorno(orig.ListaMensagemRetorno, (nfsetipos.ListaMensagemRetorno)dest.Item);
            }
            if (orig.CompNfse != null)
            {
                dest.Item = new nfsetipos.ConsultarLoteRpsRespostaListaNfse();
                nfsetipos.tcCompNfse[] tcCompNfses = new nfsetipos.tcCompNfse[1];
                tcCompNfses[0] = new nfsetipos.tcCompNfse();
                tcCompNfses[0].Nfse = new nfsetipos.tcNfse();
                tcCompNfses[0].Nfse.versao = "2.00";
                tcCompNfses[0].Nfse.InfNfse = new nfsetipos.tcInfNfse();
                nfse_centi.tcCompNfse nfseOrig = orig.CompNfse;
                nfsetipos.tcInfNfse nfseDest = tcCompNfses[0].Nfse.InfNfse;
                ConverteNfse(nfseOrig, nfseDest, ambiente);
                // The returned Item is the CompNfse built above, the element that the reply's
                // choice expects.
                dest.Item = tcCompNfses[0];
            }
            return dest;
        }

        //Converte GerarNfseResposta em ConsultarNfseFaixaResposta
        public nfsetipos.ConsultarNfseFaixaResposta ConverteConsultarNfseResposta(nfse_centi.GerarNfseResposta orig)
        {
            // Passes p as ambiente, which is not h, so the full conversion in ConverteNfse applies
            // here.
            nfsetipos.ConsultarNfseFaixaResposta dest = new nfsetipos.ConsultarNfseFaixaResposta();
            if (orig.ListaMensagemRetorno != null)
            {
                dest.Item = new nfsetipos.ListaMensagemRetorno();
                ConverteListaMensagemRetorno(orig.ListaMensagemRetorno, (nfsetipos.ListaMensagemRetorno)dest.Item);
            }
            if (orig.ListaNfse != null)
            {
                dest.Item = new nfsetipos.ConsultarLoteRpsRespostaListaNfse();
                nfsetipos.tcCompNfse[] tcCompNfses = new nfsetipos.tcCompNfse[1];
                tcCompNfses[0] = new nfsetipos.tcCompNfse();
                tcCompNfses[0].Nfse = new nfsetipos.tcNfse();
                tcCompNfses[0].Nfse.versao = "2.00";
                tcCompNfses[0].Nfse.InfNfse = new nfsetipos.tcInfNfse();
                nfse_centi.tcCompNfse nfseOrig = orig.ListaNfse.CompNfse;
                nfsetipos.tcInfNfse nfseDest = tcCompNfses[0].Nfse.InfNfse;
                ConverteNfse(nfseOrig, nfseDest, "p");
                ((nfsetipos.ConsultarLoteRpsRespostaListaNfse)dest.Item).CompNfse = tcCompNfses;
            }
            return dest;
        }

        //Converte CancelarNfseEnvio em CancelarNfseEnvio
        public nfse_centi.CancelarNfseEnvio ConverteCancelarNfseEnvio(nfsetipos.CancelarNfseEnvio orig)
        {
            // Maps the cancellation request. Numero is assigned twice and only the second
            // assignment counts: the caller's number without its first five characters and leading
            // zeros, for example ABCDE00042 becomes 42, the same form used to name the lotes file.
            // CodigoCancelamentoSpecified is set so the code is always serialized.
            nfse_centi.CancelarNfseEnvio dest = new nfse_centi.CancelarNfseEnvio();

            dest.Pedido = new nfse_centi.tcPedidoCancelamento();
            dest.Pedido.InfPedidoCancelamento = new nfse_centi.tcInfPedidoCancelamento();
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse = new nfse_centi.tcIdentificacaoNfse();
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj = new nfse_centi.tcCpfCnpj();
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.ItemElementName =
                orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cpf ?
                nfse_centi.ItemChoiceType.Cpf : nfse_centi.ItemChoiceType.Cnpj;
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item = orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item;
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal = orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal;
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero;
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = long.Parse(orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero.Substring(5)).ToString();
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio = orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio;
            dest.Pedido.InfPedidoCancelamento.CodigoCancelamento = orig.Pedido.InfPedidoCancelamento.CodigoCancelamento;
            dest.Pedido.InfPedidoCancelamento.CodigoCancelamentoSpecified = true;
            return dest;
        }

        //Converte CancelarNfseResposta em CancelarNfseResposta
        public nfsetipos.CancelarNfseResposta ConverteCancelarNfseResposta(nfse_centi.CancelarNfseResposta orig)
        {
            nfsetipos.CancelarNfseResposta dest = new nfsetipos.CancelarNfseResposta();

            if (orig.Item.GetType() == typeof(nfse_centi.ListaMensagemRetorno))
            {
                dest.Item = new nfsetipos.ListaMensagemRetorno();
            }
            if ((orig.Item.GetType() == typeof(nfse_centi.tcCancelamentoNfse)) || (orig.Item.GetType() == typeof(nfse_centi.RetCancelamento)))
            {
                nfse_centi.RetCancelamento retCancelamentoCenti = (nfse_centi.RetCancelamento)orig.Item;
                nfsetipos.RetCancelamento retCancelamento = new nfsetipos.RetCancelamento();
                retCancelamento.NfseCancelamento = new nfsetipos.tcCancelamentoNfse[1];
                retCancelamento.NfseCancelamento[0] = new nfsetipos.tcCancelamentoNfse();
                retCancelamento.NfseCancelamento[0].versao = retCancelamentoCenti.NfseCancelamento[0].versao;
                nfsetipos.tcConfirmacaoCancelamento confirmacaoCancelamento = new nfsetipos.tcConfirmacaoCancelamento();
                nfse_centi.tcCancelamentoNfse tcCancelamento = retCancelamentoCenti.NfseCancelamento[0];
                nfse_centi.tcConfirmacaoCancelamento tcConfirmacao = tcCancelamento.Confirmacao;
                confirmacaoCancelamento.Pedido = new nfsetipos.tcPedidoCancelamento();
                confirmacaoCancelamento.Pedido.InfPedidoCancelamento = new nfsetipos.tcInfPedidoCancelamento();
                confirmacaoCancelamento.Pedido.InfPedidoCancelamento.Id = tcConfirmacao.Pedido.InfPedidoCancelamento.Id;
                confirmacaoCancelamento.Pedido.InfPedidoCancelamento.CodigoCancelamentoSpecified = true;
                confirmacaoCancelamento.Pedido.InfPedidoCancelamento.IdentificacaoNfse = new nfsetipos.tcIdentificacaoNfse();
                confirmacaoCancelamento.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj = new nfsetipos.tcCpfCnpj();
                confirmacaoCancelamento.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.ItemElementName = tcConfirmacao.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.ItemElementName == nfse_centi.ItemChoiceType.Cpf ? nfsetipos.ItemChoiceType.Cpf : nfsetipos.ItemChoiceType.Cnpj;
                confirmacaoCancelamento.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item = tcConfirmacao.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item;
                confirmacaoCancelamento.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal = tcConfirmacao.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal;
                confirmacaoCancelamento.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio = tcConfirmacao.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio;
                confirmacaoCancelamento.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = tcConfirmacao.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero;
                confirmacaoCancelamento.DataHora = tcConfirmacao.DataHora;
                retCancelamento.NfseCancelamento[0].Confirmacao = confirmacaoCancelamento;
                dest.Item = retCancelamento;
            }
            return dest;
        }

        /// <summary>
        /// Fills dest.MensagemRetorno from the provider's messages, one for one and in order. A
        /// null or empty array returns at once and leaves dest.MensagemRetorno unset. A message
        /// without Codigo gets its zero-based position instead, so a third message with no code
        /// becomes Codigo 2.
        /// </summary>
        private void ConverteListaMensagemRetorno(nfse_centi.tcMensagemRetorno[] orig, nfsetipos.ListaMensagemRetorno dest)
        {
            if ((orig == null) || (orig.Length == 0)) return;
            dest.MensagemRetorno = new nfsetipos.tcMensagemRetorno[orig.Length];
            for (int i = 0; i < orig.Length; i++)
            {
                dest.MensagemRetorno[i] = new nfsetipos.tcMensagemRetorno();
                if (orig[i].Codigo != null)
				{
                    dest.MensagemRetorno[i].Codigo = orig[i].Codigo;
                }
				else
				{
                    dest.MensagemRetorno[i].Codigo = i.ToString();
                }
                dest.MensagemRetorno[i].Mensagem = orig[i].Mensagem;
            }
        }

        /// <summary>
        /// Copies each lot message together with its RPS identification; a message whose
        /// IdentificacaoRps is null throws NullReferenceException. Null or empty input leaves dest
        /// untouched.
        /// </summary>
        private void ConverteListaMensagemRetornoLote(nfse_centi.ListaMensagemRetornoLote orig, nfsetipos.ListaMensagemRetornoLote dest)
        {
            if ((orig.MensagemRetorno == null) || (orig.MensagemRetorno.Length == 0)) return;
            dest.MensagemRetorno = new nfsetipos.tcMensagemRetornoLote[orig.MensagemRetorno.Length];
            for (int i = 0; i < orig.MensagemRetorno.Length; i++)
            {
                dest.MensagemRetorno[i] = new nfsetipos.tcMensagemRetornoLote();
                dest.MensagemRetorno[i].IdentificacaoRps = new nfsetipos.tcIdentificacaoRps();
                dest.MensagemRetorno[i].IdentificacaoRps.Numero = orig.MensagemRetorno[i].IdentificacaoRps.Numero;
                dest.MensagemRetorno[i].IdentificacaoRps.Serie = orig.MensagemRetorno[i].IdentificacaoRps.Serie;
                dest.MensagemRetorno[i].IdentificacaoRps.Tipo = orig.MensagemRetorno[i].IdentificacaoRps.Tipo;
                dest.MensagemRetorno[i].Codigo = orig.MensagemRetorno[i].Codigo;
                dest.MensagemRetorno[i].Mensagem = orig.MensagemRetorno[i].Mensagem;
            }
        }

        /// <summary>
        /// Same walk as ConverteListaMensagemRetornoLote but into the plain message list, so each
        /// message's RPS identification is dropped; Codigo is copied as is, null included.
        /// </summary>
        private void ConverteListaMensagemRetornoLoteParaMsgRetorno(nfse_centi.ListaMensagemRetornoLote orig, nfsetipos.ListaMensagemRetorno dest)
        {
            if ((orig.MensagemRetorno == null) || (orig.MensagemRetorno.Length == 0)) return;
            dest.MensagemRetorno = new nfsetipos.tcMensagemRetorno[orig.MensagemRetorno.Length];
            for (int i = 0; i < orig.MensagemRetorno.Length; i++)
            {
                dest.MensagemRetorno[i] = new nfsetipos.tcMensagemRetorno();
                dest.MensagemRetorno[i].Codigo = orig.MensagemRetorno[i].Codigo;
                dest.MensagemRetorno[i].Mensagem = orig.MensagemRetorno[i].Mensagem;
            }
        }

        //Converte uma nfse Centi em uma nfse do Integrador
        private void ConverteNfse(nfse_centi.tcCompNfse nfseOrig, nfsetipos.tcInfNfse nfseDest, string ambiente)
        {
            // Two levels of detail chosen by ambiente: h copies only Numero, CodigoVerificacao and
            // OutrasInformacoes and fixes Id at 0; any other value rebuilds the NFS-e and the
            // declaration inside it, filling absent choices with defaults. The full path
            // dereferences DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico from the
            // provider's NFS-e, so it must be present.
            if (ambiente == "h")
			{
                nfseDest.Id = "0";
                nfseDest.Numero = nfseOrig.Nfse.InfNfse.Numero;
                nfseDest.CodigoVerificacao = nfseOrig.Nfse.InfNfse.CodigoVerificacao;
                nfseDest.OutrasInformacoes = nfseOrig.Nfse.InfNfse.OutrasInformacoes;
            }
			else
			{
                // *** Informaões básicas *** //
                nfseDest.Id = nfseOrig.Nfse.InfNfse.Id;
                // Numero is set only when the provider's CpfCnpj is present.
                // CarregaParamNumeroNotaPrefeitura, given that CpfCnpj, decides the form: false
                // passes the provider's number through retornaNumeroNfse, true keeps it as is.
                // With a null CpfCnpj, Numero stays unset.
                if (nfseOrig.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Prestador.CpfCnpj.Item != null)
                {
                    if(!Funcoes.FunGenericas.CarregaParamNumeroNotaPrefeitura(nfseOrig.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Prestador.CpfCnpj.Item))
                    {
                        nfseDest.Numero = Funcoes.FunGenericas.retornaNumeroNfse(nfseOrig.Nfse.InfNfse.Numero);
                    }
				    else
				    {
                        nfseDest.Numero = nfseOrig.Nfse.InfNfse.Numero;
                    }
                }

                nfseDest.CodigoVerificacao = nfseOrig.Nfse.InfNfse.CodigoVerificacao;
                nfseDest.DataEmissao = nfseOrig.Nfse.InfNfse.DataEmissao;
                nfseDest.NfseSubstituida = null;
                // A missing or whitespace-only OutrasInformacoes is left unset instead of being sent
                // as blank.
                if ((nfseOrig.Nfse.InfNfse.OutrasInformacoes != null) && (nfseOrig.Nfse.InfNfse.OutrasInformacoes.Trim() != ""))
                {
                    nfseDest.OutrasInformacoes = nfseOrig.Nfse.InfNfse.OutrasInformacoes.Trim();
                }

                // *** ValoresNfse *** //
                nfse_centi.tcInfDeclaracaoPrestacaoServico infRPSorig = nfseOrig.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico;
                // ValoresNfse is built only when the declaration and its Valores exist.
                // BaseCalculo, Aliquota and ValorIss are marked unspecified, so XmlSerializer
                // omits them.
                if ((infRPSorig != null) && (infRPSorig.Servico.Valores != null))
				{
                    nfseDest.ValoresNfse = new nfsetipos.tcValoresNfse();
                    nfseDest.ValoresNfse.BaseCalculoSpecified = false;
                    nfseDest.ValoresNfse.AliquotaSpecified = false;
                    nfseDest.ValoresNfse.ValorIssSpecified = false;
                    // For example, with ValorServicos 1000.00 and ValorPis 6.50 present in the
                    // reply (ValorPisSpecified true), and no other retention, the net value is
                    // 993.50. A retention absent from the reply is subtracted as 0. ISS, deductions
                    // and discounts are not included.
                    nfseDest.ValoresNfse.ValorLiquidoNfse =
                        infRPSorig.Servico.Valores.ValorServicos -
                        (infRPSorig.Servico.Valores.ValorPisSpecified ? infRPSorig.Servico.Valores.ValorPis : 0) -
                        (infRPSorig.Servico.Valores.ValorCofinsSpecified ? infRPSorig.Servico.Valores.ValorCofins : 0) -
                        (infRPSorig.Servico.Valores.ValorInssSpecified ? infRPSorig.Servico.Valores.ValorInss : 0) -
                        (infRPSorig.Servico.Valores.ValorIrSpecified ? infRPSorig.Servico.Valores.ValorIr : 0) -
                        (infRPSorig.Servico.Valores.ValorCsllSpecified ? infRPSorig.Servico.Valores.ValorCsll : 0);
                }
                // ValorCredito is marked unspecified and is therefore omitted.
                nfseDest.ValorCreditoSpecified = false;
                //outras constantes
                if (nfseOrig.Nfse.InfNfse.EnderecoPrestadorServico != null)
				{
                    nfse_centi.tcEndereco enderecoOrig = nfseOrig.Nfse.InfNfse.EnderecoPrestadorServico;
                    // The provider's address is copied only when the declaration names a Prestador
                    // and the address has a street; CodigoPais is left unspecified.
                    if ((infRPSorig.Prestador != null) && (enderecoOrig.Endereco != null))
                    {
                        nfseDest.EnderecoPrestadorServico = new nfsetipos.tcEndereco();
                        nfseDest.EnderecoPrestadorServico.Endereco = enderecoOrig.Endereco;
                        nfseDest.EnderecoPrestadorServico.Numero = enderecoOrig.Numero;
                        nfseDest.EnderecoPrestadorServico.Complemento = enderecoOrig.Complemento;
                        nfseDest.EnderecoPrestadorServico.Bairro = enderecoOrig.Bairro;
                        nfseDest.EnderecoPrestadorServico.CodigoMunicipioSpecified = enderecoOrig.CodigoMunicipioSpecified;
                        nfseDest.EnderecoPrestadorServico.CodigoMunicipio = enderecoOrig.CodigoMunicipio;
                        nfseDest.EnderecoPrestadorServico.Uf = enderecoOrig.Uf;
                        nfseDest.EnderecoPrestadorServico.CodigoPaisSpecified = false;
                        nfseDest.EnderecoPrestadorServico.Cep = enderecoOrig.Cep;
                    }
                }
                if (nfseOrig.Nfse.InfNfse.OrgaoGerador != null)
				{
                    nfseDest.OrgaoGerador = new nfsetipos.tcIdentificacaoOrgaoGerador();
                    nfseDest.OrgaoGerador.CodigoMunicipio = nfseOrig.Nfse.InfNfse.OrgaoGerador.CodigoMunicipio;
                    nfseDest.OrgaoGerador.Uf = nfseOrig.Nfse.InfNfse.OrgaoGerador.Uf;
                }

                // Retorno das informações passadas para geração da NFSe
                nfseDest.DeclaracaoPrestacaoServico = new nfsetipos.tcDeclaracaoPrestacaoServico();
                nfseDest.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico = new nfsetipos.tcInfDeclaracaoPrestacaoServico();
                // The declaration is rebuilt from the provider's copy inside the NFS-e, not from
                // the request that was sent, so only what the provider echoes comes back.
                nfsetipos.tcInfDeclaracaoPrestacaoServico infRPSdest = nfseDest.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico;
                if (infRPSorig.Rps != null)
                {
                    infRPSdest.Rps = new nfsetipos.tcInfRps();
                    if (infRPSorig.Rps.IdentificacaoRps != null)
                    {
                        infRPSdest.Rps.IdentificacaoRps = new nfsetipos.tcIdentificacaoRps();
                        infRPSdest.Rps.IdentificacaoRps.Numero = infRPSorig.Rps.IdentificacaoRps.Numero;
                        infRPSdest.Rps.IdentificacaoRps.Serie = infRPSorig.Rps.IdentificacaoRps.Serie;
                        infRPSdest.Rps.IdentificacaoRps.Tipo = infRPSorig.Rps.IdentificacaoRps.Tipo;
                    }
                    // Status is fixed at 1 and RpsSubstituido cleared, whatever the provider
                    // returned.
                    infRPSdest.Rps.DataEmissao = infRPSorig.Rps.DataEmissao;
                    infRPSdest.Rps.Status = 1;
                    infRPSdest.Rps.RpsSubstituido = null;
                }
                infRPSdest.Competencia = infRPSorig.Competencia;
                infRPSdest.Servico = new nfsetipos.tcDadosServico();
                nfse_centi.tcDadosServico infRPSorig_servico = infRPSorig.Servico;
                nfsetipos.tcDadosServico infRPSdest_servico = infRPSdest.Servico;
                // Valores is always created, but only ValorServicos is carried; every other amount
                // is marked unspecified and so not serialized. When the provider sends no Valores,
                // the new object keeps ValorServicos at 0.
                infRPSdest.Servico.Valores = new nfsetipos.tcValoresDeclaracaoServico();
                if (infRPSorig_servico.Valores != null)
                {
                    nfse_centi.tcValoresDeclaracaoServico valoresOrig = infRPSorig_servico.Valores;
                    nfsetipos.tcValoresDeclaracaoServico valoresDest = infRPSdest_servico.Valores;
                    valoresDest.ValorServicos = valoresOrig.ValorServicos;
                    valoresDest.ValorDeducoesSpecified = false;
                    valoresDest.ValorPisSpecified = false;
                    valoresDest.ValorCofinsSpecified = false;
                    valoresDest.ValorInssSpecified = false;
                    valoresDest.ValorIrSpecified = false;
                    valoresDest.ValorCsllSpecified = false;
                    valoresDest.OutrasRetencoesSpecified = false;
                    valoresDest.ValorIssSpecified = false;
                    valoresDest.AliquotaSpecified = false;
                    valoresDest.DescontoIncondicionadoSpecified = false;
                    valoresDest.DescontoCondicionadoSpecified = false;
                    infRPSdest_servico.IssRetido = infRPSorig_servico.IssRetido;
                }
                // Defaults apply unless the provider's value is positive: IssRetido 0 becomes 2,
                // while 1 stays 1.
                infRPSdest_servico.IssRetido = 2;         // <IssRetido>                 1=SIM ou 2=NÃO
                if (infRPSorig_servico.IssRetido > 0)
				{
                    infRPSdest_servico.IssRetido = infRPSorig_servico.IssRetido;
                }
                // ResponsavelRetencao follows the same rule and is always serialized because its
                // Specified flag is set; 0 from the provider becomes 2.
                infRPSdest_servico.ResponsavelRetencao = 2;
                infRPSdest_servico.ResponsavelRetencaoSpecified = true;
                if (infRPSorig_servico.ResponsavelRetencao > 0)
                {
                    infRPSdest_servico.ResponsavelRetencao = infRPSorig_servico.ResponsavelRetencao;
                }
                // ItemListaServico becomes . when the provider leaves it null; an empty string is
                // copied unchanged.
                infRPSdest_servico.ItemListaServico = ".";
                if (infRPSorig_servico.ItemListaServico != null)
                {
                    infRPSdest_servico.ItemListaServico = infRPSorig_servico.ItemListaServico;
                }
                infRPSdest_servico.CodigoCnaeSpecified = infRPSorig_servico.CodigoCnaeSpecified;
                infRPSdest_servico.CodigoCnae = infRPSorig_servico.CodigoCnae;
                infRPSdest_servico.CodigoTributacaoMunicipio = infRPSorig_servico.CodigoTributacaoMunicipio;
                infRPSdest_servico.Discriminacao = infRPSorig_servico.Discriminacao;
                infRPSdest_servico.CodigoMunicipio = infRPSorig_servico.CodigoMunicipio;
                infRPSdest_servico.CodigoPais = "1058";
                // ExigibilidadeISS comes from the provider only when flagged as specified;
                // otherwise it is set to 1.
                if (infRPSorig_servico.ExigibilidadeISSSpecified)
				{
                    infRPSdest_servico.ExigibilidadeISS = infRPSorig_servico.ExigibilidadeISS;
                }
				else
				{
                    infRPSdest_servico.ExigibilidadeISS = 1;
                }
                // MunicipioIncidencia is omitted here, whatever the generation request carried.
                infRPSdest_servico.MunicipioIncidenciaSpecified = false;
                infRPSdest_servico.NumeroProcesso = null;    // Se for necessário incluit numero do processo, utilizar o próprio XML RPS <NumeroProcesso> ( Somente Quando ExigibilidadeISS = 3, 4, 5, 6 ou 7.)
                nfse_centi.tcIdentificacaoPrestador IdentificacaoPrestadorOrig = infRPSorig.Prestador;
                if (IdentificacaoPrestadorOrig != null)
                {
                    infRPSdest.Prestador = new nfsetipos.tcIdentificacaoPrestador();
                    infRPSdest.Prestador.CpfCnpj = new nfsetipos.tcCpfCnpj();
                    // The provider's CpfCnpj is stripped of dots, slashes and hyphens, for example
                    // 11.222.333/0001-44 becomes 11222333000144; the taker's CpfCnpj below is
                    // copied unchanged.
                    infRPSdest.Prestador.CpfCnpj.ItemElementName = IdentificacaoPrestadorOrig.CpfCnpj.ItemElementName == nfse_centi.ItemChoiceType.Cpf ? nfsetipos.ItemChoiceType.Cpf : nfsetipos.ItemChoiceType.Cnpj;
                    infRPSdest.Prestador.CpfCnpj.Item = IdentificacaoPrestadorOrig.CpfCnpj.Item.Replace(".", "").Replace("/", "").Replace("-", "");
                    infRPSdest.Prestador.InscricaoMunicipal = IdentificacaoPrestadorOrig.InscricaoMunicipal;
                }

                nfse_centi.tcDadosTomador dadosTomadorOrig = infRPSorig.Tomador;
                if (dadosTomadorOrig != null)
                {
                    infRPSdest.Tomador = new nfsetipos.tcDadosTomador();
                    // Trata diferança de xml que chega do integrador
                    if (dadosTomadorOrig.IdentificacaoTomador != null)
					{
                        // The taker's CpfCnpj is dereferenced without a null check, so an
                        // IdentificacaoTomador without CpfCnpj throws NullReferenceException.
                        infRPSdest.Tomador.IdentificacaoTomador = new nfsetipos.tcIdentificacaoTomador();
                        infRPSdest.Tomador.IdentificacaoTomador.CpfCnpj = new nfsetipos.tcCpfCnpj();
                        infRPSdest.Tomador.IdentificacaoTomador.CpfCnpj.ItemElementName = dadosTomadorOrig.IdentificacaoTomador.CpfCnpj.ItemElementName == nfse_centi.ItemChoiceType.Cpf ? nfsetipos.ItemChoiceType.Cpf : nfsetipos.ItemChoiceType.Cnpj;
                        infRPSdest.Tomador.IdentificacaoTomador.CpfCnpj.Item = dadosTomadorOrig.IdentificacaoTomador.CpfCnpj.Item;
                        infRPSdest.Tomador.IdentificacaoTomador.InscricaoMunicipal = dadosTomadorOrig.IdentificacaoTomador.InscricaoMunicipal;
                    }
                    infRPSdest.Tomador.RazaoSocial = dadosTomadorOrig.RazaoSocial;
                    if (dadosTomadorOrig.Endereco != null)
                    {
                        infRPSdest.Tomador.Endereco = new nfsetipos.tcEndereco();
                        infRPSdest.Tomador.Endereco.Endereco = dadosTomadorOrig.Endereco.Endereco;
                        // Numero and Complemento are skipped when they are empty strings, leaving
                        // them null; a null value is copied and ends the same way.
                        if (dadosTomadorOrig.Endereco.Numero != "")
						{ 
                            infRPSdest.Tomador.Endereco.Numero = dadosTomadorOrig.Endereco.Numero;
                        }
						if (dadosTomadorOrig.Endereco.Complemento != "")
						{
							infRPSdest.Tomador.Endereco.Complemento = dadosTomadorOrig.Endereco.Complemento;
						}
						infRPSdest.Tomador.Endereco.Bairro = dadosTomadorOrig.Endereco.Bairro;
                        infRPSdest.Tomador.Endereco.CodigoMunicipioSpecified = dadosTomadorOrig.Endereco.CodigoMunicipioSpecified;
                        infRPSdest.Tomador.Endereco.CodigoMunicipio = dadosTomadorOrig.Endereco.CodigoMunicipio;
                        infRPSdest.Tomador.Endereco.Uf = dadosTomadorOrig.Endereco.Uf;
                        infRPSdest.Tomador.Endereco.CodigoPaisSpecified = false;
                        infRPSdest.Tomador.Endereco.Cep = dadosTomadorOrig.Endereco.Cep.ToString();
                    }
                    if (dadosTomadorOrig.Contato != null)
                    {
                        infRPSdest.Tomador.Contato = new nfsetipos.tcContato();
                        infRPSdest.Tomador.Contato.Email = dadosTomadorOrig.Contato.Email;
                        infRPSdest.Tomador.Contato.Telefone = dadosTomadorOrig.Contato.Telefone;
                    }
                }

                // The intermediary is copied when present; its IdentificacaoIntermediario and
                // CpfCnpj must exist or this throws.
                if (infRPSorig.Intermediario != null)
                {
                    infRPSdest.Intermediario = new nfsetipos.tcDadosIntermediario();
                    infRPSdest.Intermediario.IdentificacaoIntermediario = new nfsetipos.tcIdentificacaoIntermediario();
                    infRPSdest.Intermediario.IdentificacaoIntermediario.CpfCnpj = new nfsetipos.tcCpfCnpj();
                    infRPSdest.Intermediario.IdentificacaoIntermediario.CpfCnpj.ItemElementName = infRPSorig.Intermediario.IdentificacaoIntermediario.CpfCnpj.ItemElementName == nfse_centi.ItemChoiceType.Cpf ? nfsetipos.ItemChoiceType.Cpf : nfsetipos.ItemChoiceType.Cnpj;
                    infRPSdest.Intermediario.IdentificacaoIntermediario.CpfCnpj.Item = infRPSorig.Intermediario.IdentificacaoIntermediario.CpfCnpj.Item;
                    infRPSdest.Intermediario.IdentificacaoIntermediario.InscricaoMunicipal = infRPSorig.Intermediario.IdentificacaoIntermediario.InscricaoMunicipal;
                }
                // ConstrucaoCivil and RegimeEspecialTributacao are dropped, and
                // OptanteSimplesNacional and IncentivoFiscal default to 2 unless the provider
                // flags them as specified.
                infRPSdest.ConstrucaoCivil = null;
                infRPSdest.RegimeEspecialTributacaoSpecified = false;
                infRPSdest.OptanteSimplesNacional = 2;      // 1=SIM ou 2=NÃO )
                if (infRPSorig.OptanteSimplesNacionalSpecified)
				{
                    infRPSdest.OptanteSimplesNacional = infRPSorig.OptanteSimplesNacional;
                }
                infRPSdest.IncentivoFiscal = 2;             // 1=SIM ou 2=NÃO
                if (infRPSorig.IncentivoFiscalSpecified)
				{
                    infRPSdest.IncentivoFiscal = infRPSorig.IncentivoFiscal;
                }
            }

        }

        //Monta o caminho de um arquivo dentro da pasta lotes
        private static string CaminhoLote(string pasta, string nome)
        {
            // Builds "lotes<sep><pasta><sep><nome>" relative to the current working directory, with
            // the platform's separator. For example, pasta "12345678000199" and nome "42" give
            // "lotes/12345678000199/42" on Linux. A null nome returns the folder itself. Both parts
            // come from request data. Any value that resolves outside the lotes folder (such as
            // "../x" or a rooted path) throws ArgumentException, so callers get an exception, not a
            // path.
            string caminho = "lotes" + Path.DirectorySeparatorChar + pasta + (nome == null ? "" : Path.DirectorySeparatorChar + nome);
            // The trailing separator makes the check exact at folder level: with lotes at
            // /app/lotes the root is /app/lotes/, so /app/lotes2/x fails the prefix test even
            // though its text starts with /app/lotes.
            string raiz = Path.GetFullPath("lotes").TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // The prefix comparison ignores case.
            if (!Path.GetFullPath(caminho).StartsWith(raiz, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Caminho fora da pasta lotes: " + caminho);
            }
            return caminho;
        }

        //Envia mensagem e recebe resposta do webservice
        private string Transmite(string url, string xml, string usuario, string senha)
        {
            //Variável que receberá os dados de retorno
            string retorno = "";
            // Posts one JSON request and returns the reply body as text. It never throws to the
            // caller: any failure, including the WebException GetResponse raises for a 4xx or 5xx
            // status, is caught and returned as ERRO Transmite(): followed by the exception text,
            // which callers then try to parse as XML. The body of an error reply is not read.
            string json;

            // The JSON body is built by concatenation, with xml, usuario and senha escaped as JSON
            // strings, so a double quote, a backslash or a control character in them keeps the
            // body valid.
            xml = System.Web.HttpUtility.JavaScriptStringEncode(xml);
            usuario = System.Web.HttpUtility.JavaScriptStringEncode(usuario);
            senha = System.Web.HttpUtility.JavaScriptStringEncode(senha);
            json = "{\"xml\": \"" + xml + "\",\"usuario\": \"" + usuario + "\",\"senha\": \"" + senha + "\"}";
            // Same body as json with the password replaced by "***", so the log never holds the
            // real password. Keep the two strings in step when the body changes.
            string jsonLog = "{\"xml\": \"" + xml + "\",\"usuario\": \"" + usuario + "\",\"senha\": \"***\"}";
            // The log line carries the escaped XML and user name; only the password is masked.
            Log.WriteLine("url: " + url + "\n" + jsonLog);

            //Define o tipo de requisição que será enviado ao web service
            //Nesse caso iremos utilizar o POST para enviar o xml
            System.Net.ServicePointManager.Expect100Continue = false;
            // Both settings here are process-wide. With Expect100Continue off, the body is sent at
            // once without waiting for a 100 Continue reply, and SecurityProtocol is replaced, not
            // extended, so every later HTTPS connection in the process offers only TLS 1.2.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            try
            {
                // The JSON body is sent as UTF-8, so accented letters reach the provider intact.
                byte[] bytes = Encoding.UTF8.GetBytes(json);

                //Cria a conexão com o webservice passando a url como parâmetro
                HttpWebRequest requisicao_http = (HttpWebRequest)WebRequest.Create(url);

                //Define o Content-type que iremos trafegar
                requisicao_http.ContentType = "application/json";

                //Define o tamanho do conteúdo que iremos enviar
                requisicao_http.ContentLength = bytes.Length;

                //Define o tipo da requisição como Post
                requisicao_http.Method = "POST";

                // KeepAlive false closes the connection after this single exchange instead of
                // keeping it for reuse.
                requisicao_http.KeepAlive = false;

                //Cria um stream de conexão para enviar o conteúdo para o
                //webservice
                using (Stream stream = requisicao_http.GetRequestStream())
                {
                    //Envia o conteúdo
                    stream.Write(bytes, 0, bytes.Length);

                    //Inicia o objeto que irá pegar a resposta do webservice
                    //Lembrando, que toda conexão no HTTP é uma requisição e uma resposta
                    using (System.Net.HttpWebResponse resposta = (System.Net.HttpWebResponse)requisicao_http.GetResponse())
                    {
                        // Only success statuses are logged here, since an error status makes
                        // GetResponse throw before this line.
                        Log.WriteLine(" StatusCode: " + resposta.StatusCode);
                        //Cria uma stream para ler o conteúdo submetido pelo webservice
                        using (Stream respostaStream = resposta.GetResponseStream())
                        {
                            // StreamReader decodes as UTF-8 by default and consumes a leading
                            // byte-order mark if it finds one, whatever charset the response
                            // declares.
                            using (StreamReader stReader = new StreamReader(respostaStream))
                            {
                                retorno = stReader.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception's full text, stack trace included, becomes the return value, and
                // callers log it as the reply.
                retorno = "ERRO Transmite(): " + ex.ToString();
            }
            return retorno;
        }

        #endregion
    }
}
