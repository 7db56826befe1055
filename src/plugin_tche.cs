/*
 * Adapts the host's generic NFS-e request objects to a provider-specific schema, calls the
 * provider's SOAP web service, and returns replies to the host as XML strings. The host reads its
 * answers through ref string parameters. A lot query is answered by splitting its protocol into
 * RPS number, series and type, running the RPS query, and renaming and extending that reply. The
 * RPS query serializes the request, validates it against a schema, and calls the service with a
 * header built from configurator values. It then rebuilds a response by reading elements by local
 * name. Sending and NFS-e range queries answer with a not-implemented message.
 */
using System;
using System.Net;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using Funcoes;

namespace plugins
{
    /// <summary>
    /// Each public method receives a generic request object plus the endpoint and client
    /// certificate, and writes its result into the ref string resposta instead of returning it.
    /// </summary>
    public class plugin_tche : nfsecomum.IPluginSolucao
    {
        /// <summary>
        /// Reported to the host through Versao; VERSAO is only written into log lines.
        /// </summary>
        private const string VERSAONOVA = "3";
        //plugin cedente
        private const string VERSAO = "v3 23/11/2021";
        /// <summary>
        /// Target namespace passed to schema validation together with the schema file name.
        /// </summary>
        private const string NAMESPACE = "http://www.abrasf.org.br/nfse.xsd";

        //variaveis
        private string protocolo;

        /// <summary>
        /// Hands VERSAONOVA back to the caller through the ref parameter.
        /// </summary>
        public void Versao(ref string versao)
        {
            versao = VERSAONOVA;
        }

        /// <summary>
        /// Both environments point to the same endpoint, so the caller's choice of environment does
        /// not change the URL used.
        /// </summary>
        public void RetornaURLs(ref string producao, ref string homologacao)
        {
            producao = "https://nfse.tcheinfo.com.br/TcheNFSePortal/servlet/com.tche.nfse.anfsewebservice?wsdl";
            homologacao = "https://nfse.tcheinfo.com.br/TcheNFSePortal/servlet/com.tche.nfse.anfsewebservice?wsdl";
        }

        /// <summary>
        /// Server certificate callback installed process-wide in BeltaroConsultarNfseRps: it logs
        /// the certificate subject and accepts the connection only when the TLS stack reported no
        /// policy errors at all.
        /// </summary>
        private static bool ValidaCertificado(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            nfsecomum.Log.WriteLine("Validando certificado: " + certificate.GetName());
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Lot sending is not supported here; the caller gets the shared not-implemented response
        /// for the named operation.
        /// </summary>
        public void BeltaroEnviarLoteRpsSincrono(nfsetipos.BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, int tentativas, int intervalo, ref string resposta)
        {
            nfsecomum.Log.WriteLine("plugin_sigiss_valinhos BeltaroEnviarLoteRpsSincrono " + VERSAO);
            resposta = nfsecomum.Rotinas.OperacaoNaoImplementada("EnviarLoteRps");
        }

        /// <summary>
        /// Answers a lot query by turning its protocol into an RPS query. The protocol must be
        /// "number.series[.type]" with at least one dot, otherwise reading proto[1] throws. For
        /// example "10.A.2" gives Numero "10", Serie "A", Tipo 2, and "10.A" gives Tipo 1.
        /// </summary>
        public void BeltaroConsultarLoteRps(nfsetipos.BeltaroConsultarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            nfsecomum.Log.WriteLine("plugin_sudoesteinformatica BeltaroConsultarLoteRps " + VERSAO);
            nfsetipos.BeltaroConsultarNfseRpsEnvio xenvio = new nfsetipos.BeltaroConsultarNfseRpsEnvio();
            xenvio.Ambiente = envio.Ambiente;
            xenvio.ConsultarNfseRpsEnvio = new nfsetipos.ConsultarNfseRpsEnvio();
            xenvio.ConsultarNfseRpsEnvio.IdentificacaoRps = new nfsetipos.tcIdentificacaoRps();
            string CodVerificacao = envio.ConsultarLoteRpsEnvio.Protocolo;
            string[] proto = CodVerificacao.Split('.');
            xenvio.ConsultarNfseRpsEnvio.IdentificacaoRps.Numero = proto[0];
            xenvio.ConsultarNfseRpsEnvio.IdentificacaoRps.Serie = proto[1];
            if (proto.Length > 2)
            {
                // SByte.Parse throws on a non-numeric third part or on values outside -128..127.
                xenvio.ConsultarNfseRpsEnvio.IdentificacaoRps.Tipo = SByte.Parse(proto[2]);
            }
            else
            {
                xenvio.ConsultarNfseRpsEnvio.IdentificacaoRps.Tipo = 1;
            }

            xenvio.ConsultarNfseRpsEnvio.Prestador = new nfsetipos.tcIdentificacaoPrestador();
            xenvio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj = new nfsetipos.tcCpfCnpj();
            xenvio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item = envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item;
            xenvio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.ItemElementName = envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.ItemElementName;
            xenvio.ConsultarNfseRpsEnvio.Prestador.InscricaoMunicipal = envio.ConsultarLoteRpsEnvio.Prestador.InscricaoMunicipal;

            // Credentials are copied into the wrapper but the RPS query shown here builds its
            // header from configurator values, not from them.
            xenvio.Credenciais = new nfsetipos.tcCredenciais();
            xenvio.Credenciais.Usuario = envio.Credenciais.Usuario;
            xenvio.Credenciais.Senha = envio.Credenciais.Senha;
            // Fills resposta with the ConsultarNfseRpsResposta XML; everything below rewrites that
            // string in place.
            BeltaroConsultarNfseRps(xenvio, url, certificado, ref resposta);

            // Renames both opening and closing tags so lot-query consumers can parse the same
            // document.
            resposta = resposta.Replace("ConsultarNfseRpsResposta", "ConsultarLoteRpsResposta");
            // A CodigoVerificacao element only appears in the success response built by
            // BeltaroConsultarNfseRps, so its presence selects the success branch: Situacao 4 is
            // inserted and every CompNfse is wrapped in its own ListaNfse.
            if (resposta.Contains("CodigoVerificacao"))
            {
                resposta = resposta.Replace("<CompNfse>", "<Situacao>4</Situacao><ListaNfse><CompNfse>");
                resposta = resposta.Replace("</CompNfse>", "</CompNfse></ListaNfse>");
            }
            else
            {
                // Error responses get Situacao 3 placed in front of the message list instead.
                resposta = resposta.Replace("<ListaMensagemRetorno>", "<Situacao>3</Situacao><ListaMensagemRetorno>");
            }
        }

        /// <summary>
        /// Converts the request, serializes and validates it, calls the web service, and rebuilds
        /// the reply as ConsultarNfseRpsResposta XML. Errors during serialization, validation or
        /// the web call propagate to the caller; only reply parsing is inside the try block.
        /// </summary>
        public void BeltaroConsultarNfseRps(nfsetipos.BeltaroConsultarNfseRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            nfsecomum.Log.WriteLine("plugin_tche BeltaroConsultarNfseRps " + VERSAO);
            nfse_tche.ConsultarNfseRpsEnvio pedido = ConverteConsultarNfseRpsEnvio(envio);
            // The constructor argument is only the initial capacity; after serializing, Length
            // equals the bytes actually written, so the buffer below is exactly the serialized
            // size.
            Stream stream = new MemoryStream(512000);
            XmlSerializer serializer = new XmlSerializer(typeof(nfse_tche.ConsultarNfseRpsEnvio));
            serializer.Serialize(stream, pedido);
            // The stream position is at the end after serializing and must be rewound, or Read
            // would copy nothing.
            stream.Seek(0, SeekOrigin.Begin);
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            String xml = System.Text.Encoding.UTF8.GetString(buffer);
            nfsecomum.Log.WriteLine("ENVIO convertido\r\n" + xml);

            XmlDocument docSoap = new XmlDocument();
            // Parsing here makes malformed serializer output fail before validation and before any
            // network call.
            docSoap.LoadXml(xml);

            nfsecomum.ValidadorXml.ValidaXML(NAMESPACE, "nfse_tche.xsd", docSoap);

            proxy_tche.NfseWebService webService = new proxy_tche.NfseWebService();
            // Seta URL
            webService.Url = url;

            // These ServicePointManager settings are static and apply to every later HTTP request
            // in the process, not just this call. Expect100Continue false sends the body without
            // waiting for a 100 Continue reply.
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = ValidaCertificado;

            // The client certificate is attached only for https endpoints.
            if (url.StartsWith("https"))
            {
                webService.ClientCertificates.Add(certificado);
            }

            docSoap.LoadXml(xml);
            // Pega o CNPJ da Prefeitura
            XmlNodeList node1 = docSoap.GetElementsByTagName("Cnpj", "*");
            // Pega o Código da Prefeitura
            string a_codprefeitura = FunGenericas.BuscaComplementosConfigurador(envio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item, "CodigoIBGE").ToLower();
            // Pega o Token
            string a_codtoken = FunGenericas.BuscaChaveConfigurador(envio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item);
            // Gera o Cabeçalho
            string cabecalho = @"<cabecalho versao=""1.00"" xmlns=""http://www.abrasf.org.br/nfse.xsd""><versaoDados>2.04</versaoDados><CodigoIBGE>" + a_codprefeitura + "</CodigoIBGE><CpfCnpj>" + envio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item + "</CpfCnpj><Token>" + a_codtoken + "</Token></cabecalho>";
            //Chama o WebService com o Método de Gerar
            string response = webService.CONSULTARNFSERPS(cabecalho, xml);
            // The raw reply is logged before parsing, so it is available even when the parse below
            // fails.
            nfsecomum.Log.WriteLine("RESPOSTA\r\n" + response);
            try
            {
                // A reply that is not well-formed XML throws here and lands in the catch that
                // produces the E99 response.
                docSoap.LoadXml(response);
                // Pega os valores do Retorno
                XmlNodeList listNumero = docSoap.GetElementsByTagName("Numero", "*");
                XmlNodeList listSerie = docSoap.GetElementsByTagName("Serie", "*");
                XmlNodeList listCodigoVerificacao = docSoap.GetElementsByTagName("CodigoVerificacao", "*");
                XmlNodeList listIdentificacaoRps = docSoap.GetElementsByTagName("IdentificacaoRps", "*");

                // More than two Numero elements selects the success case. Index 0 is taken as the
                // NFS-e number and index 2 as the RPS number; for example, with Numero values 55,
                // x, 10 in document order the NFS-e is 55 and the RPS is 10.
                if (listNumero != null && listNumero.Count > 2)
                {
                    // data de emissao
                    string numCompletoNFSe = envio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item + "." + listNumero[2].InnerText + "." + listSerie[0].InnerText;
                    string dtAux;
                    // Fallback emission date in ISO-like local time, used when no saved date can
                    // be read.
                    dtAux = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                    try
                    {

                        // The first line of the file is taken verbatim as the emission date. A
                        // missing or unreadable file is logged and the current time is kept.
                        StreamReader lote = new StreamReader("lotes\\" + numCompletoNFSe);
                        dtAux = lote.ReadLine();
                        lote.Close();

                    }
                    catch (Exception ex)
                    {
                        nfsecomum.Log.WriteLine("Erro: " + ex.Message + " Não foi possível consultar a data da emissão, foram adicionadas data e hora atuais!");
                    }
                    // Monta o Retorno da Consulta
                    string a_Numero = listNumero[0].InnerText;
                    string a_CodigoVerificacao = listCodigoVerificacao[0].InnerText;
                    string a_IdentificacaoRpsSerie = listSerie[0].InnerText;
                    // The same dtAux fills the NFS-e DataEmissao, the RPS DataEmissao and
                    // Competencia. Tipo and Status are fixed at 1 whatever the reply contained.
                    resposta = "<ConsultarNfseRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><CompNfse>" +
                            "<Nfse><InfNfse><Numero>" + a_Numero + "</Numero><CodigoVerificacao>" + a_CodigoVerificacao + "</CodigoVerificacao><DataEmissao>" + dtAux + "</DataEmissao>" +
                            "<DeclaracaoPrestacaoServico><InfDeclaracaoPrestacaoServico><Rps><IdentificacaoRps><Numero>" + listNumero[2].InnerText + "</Numero><Serie>" +
                            a_IdentificacaoRpsSerie + "</Serie><Tipo>1</Tipo></IdentificacaoRps><DataEmissao>" + dtAux + "</DataEmissao>" +
                            "<Status>1</Status></Rps><Competencia>" + dtAux + "</Competencia></InfDeclaracaoPrestacaoServico></DeclaracaoPrestacaoServico></InfNfse></Nfse></CompNfse></ConsultarNfseRpsResposta>";
                }
                else if (listNumero == null || listNumero.Count <= 2)
                {
                    // Pega o Retorno da Consulta caso não tenha o número com a Mensagem de Retorno
                    string resp = response;
                    // Without any MensagemRetornoLote element, the generic E999 message starts the
                    // list. Otherwise resp keeps the full raw reply text as its prefix.
                    XmlNodeList listMensagemRetornoLote = docSoap.GetElementsByTagName("MensagemRetornoLote", "*");
                    if (listMensagemRetornoLote.Count == 0)
                    {
                        resp = "<MensagemRetorno><Codigo>E999</Codigo><Mensagem>Resposta da Prefeitura retornada vazia</Mensagem><Correcao>Verefique se os campos enviados estão com o número corretos de caracteres a ser enviados!</Correcao></MensagemRetorno>";
                    }

                    XmlNodeList listCodigo = docSoap.GetElementsByTagName("Codigo", "*");
                    XmlNodeList listMensagem = docSoap.GetElementsByTagName("Mensagem", "*");

                    // Codigo and Mensagem are paired by index, so each message line needs a
                    // matching Mensagem element. A shorter Mensagem list throws and is handled by
                    // the catch below.
                    for (int j = 0; j < listCodigo.Count; j++)
                    {
                        resp = resp + "<MensagemRetorno><Codigo>" + listCodigo[j].InnerText + "</Codigo><Mensagem>" + listMensagem[j].InnerText + "</Mensagem></MensagemRetorno>";
                        nfsecomum.Log.WriteLine("RESP " + resp);
                    }

                    // Wraps the gathered messages in the standard root and namespace declarations
                    // expected by callers and by BeltaroConsultarLoteRps.
                    resposta = "<ConsultarNfseRpsResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" + "<ListaMensagemRetorno>" + resp + "</ListaMensagemRetorno></ConsultarNfseRpsResposta>";
                }

            }
            catch (Exception ex)
            {
                // Any failure while reading the reply replaces resposta with a fixed E99 error
                // document; the detail is only in the log.
                nfsecomum.Log.WriteLine("Nota com erro 2: catch " + ex.Message);
                resposta = "<ConsultarNfseRpsResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" + "<ListaMensagemRetorno>" + "<MensagemRetorno><Codigo>E99</Codigo><Mensagem>Erro de exceção no plugin_iibrasil :</Mensagem><Correcao>Verficiar Log do integrador para identificar erro.</Correcao></MensagemRetorno>" + "</ListaMensagemRetorno></ConsultarNfseRpsResposta>";
            }
        }

        /// <summary>
        /// NFS-e range queries are not supported; the shared not-implemented response is returned.
        /// </summary>
        public void BeltaroConsultarNfse(nfsetipos.BeltaroConsultarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            nfsecomum.Log.WriteLine("plugin_sigiss_valinhos BeltaroConsultarNfse " + VERSAO);
            resposta = nfsecomum.Rotinas.OperacaoNaoImplementada("ConsultarNfseFaixa");
        }

        /// <summary>
        /// Maps a generic lot to the provider's single-RPS generation request. Only ListaRps[0] is
        /// converted, so any further RPS in the lot are ignored, and an empty list throws.
        /// </summary>
        public nfse_tche.GerarNfseEnvio ConverteGerarNfseEnvio(nfsetipos.EnviarLoteRpsEnvio orig, nfsetipos.BeltaroEnviarLoteRpsEnvio envio)
        {
            nfse_tche.GerarNfseEnvio dest = new nfse_tche.GerarNfseEnvio();
            dest.Rps = new nfse_tche.tcDeclaracaoPrestacaoServico();
            dest.Rps.InfDeclaracaoPrestacaoServico = new nfse_tche.tcInfDeclaracaoPrestacaoServico();
            nfse_tche.tcInfDeclaracaoPrestacaoServico preenchimento = new nfse_tche.tcInfDeclaracaoPrestacaoServico();
            dest.Rps.InfDeclaracaoPrestacaoServico.Rps = new nfse_tche.tcInfRps();
            nfsetipos.tcInfRps origRps = orig.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps;
            nfsetipos.tcInfDeclaracaoPrestacaoServico origInfDec = orig.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico;
            nfse_tche.tcInfRps infRps = dest.Rps.InfDeclaracaoPrestacaoServico.Rps;
            //Campos Obrigatorios
            infRps.IdentificacaoRps = new nfse_tche.tcIdentificacaoRps();
            infRps.IdentificacaoRps.Numero = origRps.IdentificacaoRps.Numero;
            infRps.IdentificacaoRps.Serie = origRps.IdentificacaoRps.Serie;
            infRps.IdentificacaoRps.Tipo = origRps.IdentificacaoRps.Tipo;
            infRps.DataEmissao = origRps.DataEmissao;
            infRps.Status = origRps.Status;
            preenchimento.Rps = infRps;
            // Competencia is the date part of the RPS emission timestamp, with the time set to
            // midnight.
            dest.Rps.InfDeclaracaoPrestacaoServico.Competencia = origRps.DataEmissao.Date;
            dest.Rps.InfDeclaracaoPrestacaoServico.RegimeEspecialTributacao = origInfDec.RegimeEspecialTributacao;
            dest.Rps.InfDeclaracaoPrestacaoServico.OptanteSimplesNacional = origInfDec.OptanteSimplesNacional;
            dest.Rps.InfDeclaracaoPrestacaoServico.IncentivoFiscal = origInfDec.IncentivoFiscal;

            dest.Rps.InfDeclaracaoPrestacaoServico.Servico = new nfse_tche.tcDadosServico();
            nfse_tche.tcDadosServico servico = dest.Rps.InfDeclaracaoPrestacaoServico.Servico;
            nfsetipos.tcDadosServico origServico = origInfDec.Servico;
            //campos obrigatorios
            servico.Valores = new nfse_tche.tcValoresDeclaracaoServico();
            nfse_tche.tcValoresDeclaracaoServico valores = servico.Valores;
            nfsetipos.tcValoresDeclaracaoServico origValores = origServico.Valores;
            // Rounds to two decimals by formatting and reparsing in the current culture. For
            // example, 1234.567 becomes "1,234.57" under en-US and then 1234.57; Convert.ToDecimal
            // accepts the group separator.
            valores.ValorServicos = Convert.ToDecimal(origValores.ValorServicos.ToString("n2"));
            valores.ValorIss = Convert.ToDecimal(origValores.ValorIss.ToString("n2"));
            // ValorIss is always marked present, so it is serialized even when the source value is
            // zero.
            valores.ValorIssSpecified = true;
            valores.Aliquota = origValores.Aliquota;
            valores.AliquotaSpecified = origValores.AliquotaSpecified;
            servico.IssRetido = origServico.IssRetido;
            servico.ItemListaServico = origServico.ItemListaServico;
            servico.CodigoCnaeSpecified = origServico.CodigoCnaeSpecified;
            servico.CodigoCnae = origServico.CodigoCnae;
            servico.CodigoTributacaoMunicipio = origServico.CodigoTributacaoMunicipio;
            servico.Discriminacao = origServico.Discriminacao;
            servico.CodigoMunicipio = origServico.CodigoMunicipio;
            servico.ExigibilidadeISS = origServico.ExigibilidadeISS;
            // coloquei o campo MunicipioIncidencia Obrigatorio para poder usar o codigo do municipio sem grande alterações no código e resolver o problema das notas que tem campo mas sao enviadas vazia.
            servico.MunicipioIncidencia = origServico.CodigoMunicipio;
            servico.MunicipioIncidenciaSpecified = true;

            dest.Rps.InfDeclaracaoPrestacaoServico.Prestador = new nfse_tche.tcIdentificacaoPrestador();
            dest.Rps.InfDeclaracaoPrestacaoServico.Prestador.CpfCnpj = new nfse_tche.tcCpfCnpj();
            // Any choice other than Cnpj is mapped to Cpf.
            dest.Rps.InfDeclaracaoPrestacaoServico.Prestador.CpfCnpj.ItemElementName = (orig.LoteRps.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cnpj) ? nfse_tche.ItemChoiceType.Cnpj : nfse_tche.ItemChoiceType.Cpf;
            dest.Rps.InfDeclaracaoPrestacaoServico.Prestador.CpfCnpj.Item = orig.LoteRps.CpfCnpj.Item;
            //campos opcionais
            dest.Rps.InfDeclaracaoPrestacaoServico.Prestador.InscricaoMunicipal = origInfDec.Prestador.InscricaoMunicipal;
            // "S" when the taker's address state is "EX" in any letter case. Foreign takers skip
            // the CPF/CNPJ identification block, but their name and address are still copied.
            String estrangeiro = "N";
            //campos obrigatorios
            if (origInfDec.Tomador != null)
            {
                dest.Rps.InfDeclaracaoPrestacaoServico.TomadorServico = new nfse_tche.tcDadosTomador();
                nfse_tche.tcDadosTomador tomador = preenchimento.TomadorServico;
                nfsetipos.tcDadosTomador origTomador = origInfDec.Tomador;
                if (origInfDec.Tomador.Endereco != null)
                {
                    if (origInfDec.Tomador.Endereco.Uf.ToUpper().Equals("EX"))
                    {
                        estrangeiro = "S";
                    }
                }
                nfsecomum.Log.WriteLine("Estrangeiro=> " + estrangeiro);
                if (estrangeiro.Equals("N"))
                {
                    if (origTomador.IdentificacaoTomador != null)
                    {
                        dest.Rps.InfDeclaracaoPrestacaoServico.TomadorServico.IdentificacaoTomador = new nfse_tche.tcIdentificacaoTomador();
                        if (origTomador.IdentificacaoTomador.CpfCnpj != null)
                        {
                            dest.Rps.InfDeclaracaoPrestacaoServico.TomadorServico.IdentificacaoTomador.CpfCnpj = new nfse_tche.tcCpfCnpj();
                            dest.Rps.InfDeclaracaoPrestacaoServico.TomadorServico.IdentificacaoTomador.CpfCnpj.ItemElementName = (origTomador.IdentificacaoTomador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cnpj) ? nfse_tche.ItemChoiceType.Cnpj : nfse_tche.ItemChoiceType.Cpf;
                            dest.Rps.InfDeclaracaoPrestacaoServico.TomadorServico.IdentificacaoTomador.CpfCnpj.Item = origTomador.IdentificacaoTomador.CpfCnpj.Item;
                        }
                    }
                }

                //campos opcionais pelo WSDL
                dest.Rps.InfDeclaracaoPrestacaoServico.TomadorServico.RazaoSocial = origTomador.RazaoSocial;
                if (origTomador.Endereco != null)
                {
                    dest.Rps.InfDeclaracaoPrestacaoServico.TomadorServico.Endereco = new nfse_tche.tcEndereco();
                    if (origTomador.Endereco.Endereco != null) dest.Rps.InfDeclaracaoPrestacaoServico.TomadorServico.Endereco.Endereco = origTomador.Endereco.Endereco;
                    if (origTomador.Endereco.Numero != null) dest.Rps.InfDeclaracaoPrestacaoServico.TomadorServico.Endereco.Numero = origTomador.Endereco.Numero;
                    if (origTomador.Endereco.Complemento != null) dest.Rps.InfDeclaracaoPrestacaoServico.TomadorServico.Endereco.Complemento = origTomador.Endereco.Complemento;
                    if (origTomador.Endereco.Bairro != null) dest.Rps.InfDeclaracaoPrestacaoServico.TomadorServico.Endereco.Bairro = origTomador.Endereco.Bairro;
                    // CodigoMunicipioSpecified controls whether the serializer emits the code; it
                    // is set only when the source code is non-null, although the value is copied
                    // in either case.
                    if (origTomador.Endereco.CodigoMunicipio != null) dest.Rps.InfDeclaracaoPrestacaoServico.TomadorServico.Endereco.CodigoMunicipioSpecified = true;
                    dest.Rps.InfDeclaracaoPrestacaoServico.TomadorServico.Endereco.CodigoMunicipio = origTomador.Endereco.CodigoMunicipio;
                    dest.Rps.InfDeclaracaoPrestacaoServico.TomadorServico.Endereco.Uf = origTomador.Endereco.Uf;
                    if (origTomador.Endereco.Cep != null) dest.Rps.InfDeclaracaoPrestacaoServico.TomadorServico.Endereco.Cep = origTomador.Endereco.Cep;
                }
            }
            return dest;
        }

        // Pega dados do envio e coloca na consulta.
        public nfse_tche.ConsultarNfseRpsEnvio ConverteConsultarNfseRpsEnvio(nfsetipos.BeltaroConsultarNfseRpsEnvio orig)
        {
            // Straight field copy from the generic query to the provider type; no values are
            // validated or reformatted.
            nfse_tche.ConsultarNfseRpsEnvio dest = new nfse_tche.ConsultarNfseRpsEnvio();
            dest.Prestador = new nfse_tche.tcIdentificacaoPrestador();
            dest.Prestador.CpfCnpj = new nfse_tche.tcCpfCnpj();
            // Câmpo Obrigatórios 
            dest.Prestador.CpfCnpj.ItemElementName = (orig.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cnpj) ? nfse_tche.ItemChoiceType.Cnpj : nfse_tche.ItemChoiceType.Cpf;
            dest.Prestador.CpfCnpj.Item = orig.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item;
            dest.Prestador.InscricaoMunicipal = orig.ConsultarNfseRpsEnvio.Prestador.InscricaoMunicipal;
            // Câmpo Obrigatórios

            dest.IdentificacaoRps = new nfse_tche.tcIdentificacaoRps();
            dest.IdentificacaoRps.Numero = orig.ConsultarNfseRpsEnvio.IdentificacaoRps.Numero;
            dest.IdentificacaoRps.Serie = orig.ConsultarNfseRpsEnvio.IdentificacaoRps.Serie;
            dest.IdentificacaoRps.Tipo = orig.ConsultarNfseRpsEnvio.IdentificacaoRps.Tipo;
            return dest;

        }

        /// <summary>
        /// Builds the provider's cancellation request. The NFS-e number is copied as-is only when
        /// the configurator complement "NFSeCancelamento" is exactly "sim" (case-sensitive). Any
        /// other value, including a missing one, passes it through FormataNumero.
        /// </summary>
        public nfse_tche.CancelarNfseEnvio ConverteCancelarNfseEnvio(nfsetipos.BeltaroCancelarNfseEnvio orig)
        {
            nfse_tche.CancelarNfseEnvio dest = new nfse_tche.CancelarNfseEnvio();
            dest.Pedido = new nfse_tche.tcPedidoCancelamento();
            dest.Pedido.InfPedidoCancelamento = new nfse_tche.tcInfPedidoCancelamento();
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse = new nfse_tche.tcIdentificacaoNfse();
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj = new nfse_tche.tcCpfCnpj();
            // Campos obrigatorios CpfCnpj / InscricaoMunicipal / NUmero / CodigoMunicipio e CodigoCancelamento
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.ItemElementName = (orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cnpj) ? nfse_tche.ItemChoiceType.Cnpj : nfse_tche.ItemChoiceType.Cpf;
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item;
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal;
            if (FunGenericas.BuscaComplementosConfigurador(orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item, "NFSeCancelamento") == "sim")
                dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero;
            else
                dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = FormataNumero(orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero);
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio;
            dest.Pedido.InfPedidoCancelamento.CodigoCancelamento = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.CodigoCancelamento;
            // Forces CodigoCancelamento to be serialized whatever its value.
            dest.Pedido.InfPedidoCancelamento.CodigoCancelamentoSpecified = true;
            return dest;
        }

        /// <summary>
        /// Copies Codigo, Mensagem and Correcao one-to-one into a new array on dest. A null or
        /// empty source leaves dest untouched, and dest itself must be non-null.
        /// </summary>
        private void ConverteListaMensagemRetorno(nfse_tche.ListaMensagemRetorno orig, nfsetipos.ListaMensagemRetorno dest)
        {
            if (orig.MensagemRetorno == null || orig.MensagemRetorno.Length == 0) return;
            dest.MensagemRetorno = new nfsetipos.tcMensagemRetorno[orig.MensagemRetorno.Length];
            for (int i = 0; i < orig.MensagemRetorno.Length; i++)
            {
                dest.MensagemRetorno[i] = new nfsetipos.tcMensagemRetorno();
                dest.MensagemRetorno[i].Codigo = orig.MensagemRetorno[i].Codigo;
                dest.MensagemRetorno[i].Mensagem = orig.MensagemRetorno[i].Mensagem;
                dest.MensagemRetorno[i].Correcao = orig.MensagemRetorno[i].Correcao;
            }
        }

        /// <summary>
        /// Same copy for lot messages, adding each message's RPS number, series and type. Correcao
        /// is not copied, and every source message needs a non-null IdentificacaoRps.
        /// </summary>
        private void ConverteListaMensagemRetornoLote(nfse_tche.ListaMensagemRetornoLote orig, nfsetipos.ListaMensagemRetornoLote dest)
        {
            if (orig.MensagemRetorno == null || orig.MensagemRetorno.Length == 0) return;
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
        /// Numbers longer than nine characters lose their first four characters, for example
        /// "ABCD12345678" becomes "12345678". Shorter numbers are returned unchanged, and a null
        /// argument throws on Length.
        /// </summary>
        private string FormataNumero(string psnumero)
        {
            if (psnumero.Length > 9)
            {
                return psnumero.Substring(4);
            }
            else
            {
                return psnumero;
            }
        }
    }
}
