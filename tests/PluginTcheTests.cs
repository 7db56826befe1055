using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml.Schema;
using Xunit;

namespace tests
{
    public class PluginTcheTests
    {
        private readonly nfsecomum.IPluginSolucao plugin = new plugins.plugin_tche();
        /// <summary>
        /// The field is static, so the server starts once, when the class is first used, and every
        /// test shares it. Its listening thread is a background thread and does not keep the test
        /// process alive.
        /// </summary>
        private static readonly string url = IniciaServidorTche();

        /// <summary>
        /// Port 0 makes the system pick a free port. The listener stops at once so that
        /// ServidorTche's HttpListener can take that port. The ServidorTche instance is not kept,
        /// because the thread its constructor starts holds on to it. The trailing slash matches the
        /// prefix ServidorTche registers.
        /// </summary>
        private static string IniciaServidorTche()
        {
            TcpListener livre = new TcpListener(IPAddress.Loopback, 0);
            livre.Start();
            int porta = ((IPEndPoint)livre.LocalEndpoint).Port;
            livre.Stop();
            new servidor_tche.ServidorTche(porta);
            return "http://localhost:" + porta + "/";
        }

        private static nfsetipos.tcCpfCnpj Cnpj(string cnpj)
        {
            return new nfsetipos.tcCpfCnpj { Item = cnpj, ItemElementName = nfsetipos.ItemChoiceType.Cnpj };
        }

        /// <summary>
        /// Serie A1 and tipo 1 are set because ServidorTche matches its records on number, serie
        /// and tipo. Ambiente stays 0 and Credenciais stays null.
        /// </summary>
        private static nfsetipos.BeltaroConsultarNfseRpsEnvio ConsultaRps(string cnpj, string numero)
        {
            nfsetipos.BeltaroConsultarNfseRpsEnvio envio = new nfsetipos.BeltaroConsultarNfseRpsEnvio();
            envio.ConsultarNfseRpsEnvio = new nfsetipos.ConsultarNfseRpsEnvio();
            envio.ConsultarNfseRpsEnvio.IdentificacaoRps = new nfsetipos.tcIdentificacaoRps { Numero = numero, Serie = "A1", Tipo = 1 };
            envio.ConsultarNfseRpsEnvio.Prestador = new nfsetipos.tcIdentificacaoPrestador { CpfCnpj = Cnpj(cnpj) };
            return envio;
        }

        [Fact]
        public void VersaoEh3()
        {
            string versao = "";
            plugin.Versao(ref versao);
            Assert.Equal("3", versao);
        }

        [Fact]
        public void RetornaURLsDaTche()
        {
            string producao = "", homologacao = "";
            plugin.RetornaURLs(ref producao, ref homologacao);
            Assert.StartsWith("https://nfse.tcheinfo.com.br/", producao);
            Assert.StartsWith("https://nfse.tcheinfo.com.br/", homologacao);
        }

        [Fact]
        public void EnviarLoteRpsNaoImplementado()
        {
            string resposta = "";
            // Nothing listens on port 1, so the test passes only if the plugin answers without
            // calling out. The expected text is what nfsecomum.Rotinas.OperacaoNaoImplementada
            // builds for EnviarLoteRps.
            plugin.BeltaroEnviarLoteRpsSincrono(new nfsetipos.BeltaroEnviarLoteRpsEnvio(), "http://localhost:1/", null, 1, 0, ref resposta);
            Assert.Contains("<EnviarLoteRpsResposta", resposta);
            Assert.Contains("EnviarLoteRps não implementada", resposta);
        }

        [Fact]
        public void ConsultarNfseNaoImplementado()
        {
            string resposta = "";
            plugin.BeltaroConsultarNfse(new nfsetipos.BeltaroConsultarNfseEnvio(), "http://localhost:1/", null, ref resposta);
            // The answer is named for ConsultarNfseFaixa, not for the ConsultarNfse method that
            // was called.
            Assert.Contains("<ConsultarNfseFaixaResposta", resposta);
            Assert.Contains("ConsultarNfseFaixa não implementada", resposta);
        }

        /// <summary>
        /// The theory traces one RPS through the conversion. DataEmissao 2021-11-23 10:15 becomes
        /// Competencia 2021-11-23. The values 100.456 and 2.009 become 100.46 and 2.01.
        /// Servico.CodigoMunicipio 4314902 fills MunicipioIncidencia. The prestador CNPJ comes from
        /// the lote, because inf.Prestador has none. Uf is copied unchanged, but the tomador's
        /// identification is expected to be kept for RS and dropped for EX.
        /// </summary>
        [Theory]
        [InlineData("RS", true)]
        [InlineData("EX", false)]
        public void ConverteGerarNfseEnvioDeUmRps(string uf, bool comIdentificacaoTomador)
        {
            nfsetipos.tcInfDeclaracaoPrestacaoServico inf = new nfsetipos.tcInfDeclaracaoPrestacaoServico();
            inf.Rps = new nfsetipos.tcInfRps { IdentificacaoRps = new nfsetipos.tcIdentificacaoRps { Numero = "15", Serie = "A1", Tipo = 1 }, DataEmissao = new DateTime(2021, 11, 23, 10, 15, 0), Status = 1 };
            inf.Servico = new nfsetipos.tcDadosServico { ItemListaServico = "1.05", Discriminacao = "Licença de software", CodigoMunicipio = 4314902 };
            inf.Servico.Valores = new nfsetipos.tcValoresDeclaracaoServico { ValorServicos = 100.456m, ValorIss = 2.009m };
            inf.Prestador = new nfsetipos.tcIdentificacaoPrestador { InscricaoMunicipal = "12345" };
            inf.Tomador = new nfsetipos.tcDadosTomador { RazaoSocial = "Tomador", IdentificacaoTomador = new nfsetipos.tcIdentificacaoTomador { CpfCnpj = Cnpj("44555666000172") } };
            inf.Tomador.Endereco = new nfsetipos.tcEndereco { Endereco = "Rua A", Numero = "10", Uf = uf };
            nfsetipos.EnviarLoteRpsEnvio lote = new nfsetipos.EnviarLoteRpsEnvio();
            lote.LoteRps = new nfsetipos.tcLoteRps { CpfCnpj = Cnpj("11222333000181"), ListaRps = new[] { new nfsetipos.tcDeclaracaoPrestacaoServico { InfDeclaracaoPrestacaoServico = inf } } };

            // ConverteGerarNfseEnvio is not part of IPluginSolucao, so the test calls it on a new
            // plugin_tche, passing the lote and a new BeltaroEnviarLoteRpsEnvio.
            nfse_tche.tcInfDeclaracaoPrestacaoServico dest = new plugins.plugin_tche().ConverteGerarNfseEnvio(lote, new nfsetipos.BeltaroEnviarLoteRpsEnvio()).Rps.InfDeclaracaoPrestacaoServico;

            Assert.Equal("15", dest.Rps.IdentificacaoRps.Numero);
            Assert.Equal(new DateTime(2021, 11, 23), dest.Competencia);
            Assert.Equal("100.46", dest.Servico.Valores.ValorServicos.ToString(CultureInfo.InvariantCulture));
            Assert.Equal("2.01", dest.Servico.Valores.ValorIss.ToString(CultureInfo.InvariantCulture));
            Assert.Equal(4314902, dest.Servico.MunicipioIncidencia);
            Assert.Equal("11222333000181", dest.Prestador.CpfCnpj.Item);
            Assert.Equal(uf, dest.TomadorServico.Endereco.Uf);
            Assert.Equal(comIdentificacaoTomador, dest.TomadorServico.IdentificacaoTomador != null);
        }

        /// <summary>
        /// Only the CNPJ differs between the two cases. For 44555666000172 the number 202100000042
        /// must pass whole, and for 11222333000181 it must be cut to its last eight digits,
        /// 00000042. The CNPJ is copied unchanged in both cases.
        /// </summary>
        [Theory]
        [InlineData("44555666000172", "202100000042")]
        [InlineData("11222333000181", "00000042")]
        public void ConverteCancelarNfseEnvioConformeNFSeCancelamento(string cnpj, string numeroEnviado)
        {
            nfsetipos.BeltaroCancelarNfseEnvio envio = new nfsetipos.BeltaroCancelarNfseEnvio();
            envio.CancelarNfseEnvio = new nfsetipos.CancelarNfseEnvio { Pedido = new nfsetipos.tcPedidoCancelamento() };
            envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento = new nfsetipos.tcInfPedidoCancelamento { CodigoCancelamento = 1 };
            envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse = new nfsetipos.tcIdentificacaoNfse { Numero = "202100000042", CpfCnpj = Cnpj(cnpj), CodigoMunicipio = 4314902 };

            nfse_tche.CancelarNfseEnvio dest = new plugins.plugin_tche().ConverteCancelarNfseEnvio(envio);

            Assert.Equal(numeroEnviado, dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero);
            Assert.Equal(cnpj, dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item);
        }

        [Fact]
        public void ConsultarNfseRpsForaDoEsquemaParaAntesDeEnviar()
        {
            string resposta = "";
            // The CNPJ has 13 digits, so schema validation fails. The XmlSchemaValidationException
            // must come out of the plugin before anything is sent.
            Assert.Throws<XmlSchemaValidationException>(() => plugin.BeltaroConsultarNfseRps(ConsultaRps("1122233300018", "15"), "http://localhost:1/", null, ref resposta));
        }

        [Fact]
        public void ConsultarNfseRpsDeRpsQueOServidorTem()
        {
            // Creates lotes/11222333000181.15.A1, named from the CNPJ, number and serie, and
            // holding the same date and time as the expected DataEmissao. The path is relative to
            // the current directory, and the file is not removed.
            Directory.CreateDirectory("lotes");
            File.WriteAllText(Path.Combine("lotes", "11222333000181.15.A1"), "2021-11-22T08:30:00\n");
            string resposta = "";
            plugin.BeltaroConsultarNfseRps(ConsultaRps("11222333000181", "15"), url, null, ref resposta);
            Assert.Contains("<CompNfse><Nfse><InfNfse><Numero>202100000042</Numero><CodigoVerificacao>X7K2M9</CodigoVerificacao><DataEmissao>2021-11-22T08:30:00</DataEmissao>", resposta);
            Assert.Contains("<IdentificacaoRps><Numero>15</Numero><Serie>A1</Serie>", resposta);
        }

        /// <summary>
        /// ServidorTche answers E92 inside ListaMensagemRetorno when it has no record for the RPS.
        /// It gives any other code only from a record's Codigo attribute, inside
        /// ListaMensagemRetornoLote. So the E160 case checks that the per-RPS form also reaches the
        /// caller as ListaMensagemRetorno.
        /// </summary>
        [Theory]
        [InlineData("99", "<MensagemRetorno><Codigo>E92</Codigo><Mensagem>RPS 99/A1 não encontrado</Mensagem></MensagemRetorno>")]
        [InlineData("17", "<MensagemRetorno><Codigo>E160</Codigo><Mensagem>Alíquota do ISS inválida</Mensagem></MensagemRetorno>")]
        public void ConsultarNfseRpsRejeitadoDevolveCodigoEMensagemDoServico(string numero, string mensagem)
        {
            string resposta = "";
            plugin.BeltaroConsultarNfseRps(ConsultaRps("11222333000181", numero), url, null, ref resposta);
            Assert.Contains("<ListaMensagemRetorno>", resposta);
            Assert.Contains(mensagem, resposta);
        }

        /// <summary>
        /// ServidorTche answers every call as a CONSULTARNFSERPS. A found NFS-e must therefore come
        /// back as Situacao 4 with ListaNfse, and an E92 rejection as Situacao 3 with
        /// ListaMensagemRetorno, both inside ConsultarLoteRpsResposta.
        /// </summary>
        [Theory]
        [InlineData("16.A1.1", "<Situacao>4</Situacao><ListaNfse><CompNfse>", "<Numero>202100000043</Numero>")]
        [InlineData("99.A1", "<Situacao>3</Situacao><ListaMensagemRetorno>", "<Codigo>E92</Codigo>")]
        public void ConsultarLoteRpsPeloProtocolo(string protocolo, string situacao, string conteudo)
        {
            nfsetipos.BeltaroConsultarLoteRpsEnvio envio = new nfsetipos.BeltaroConsultarLoteRpsEnvio();
            envio.ConsultarLoteRpsEnvio = new nfsetipos.ConsultarLoteRpsEnvio { Protocolo = protocolo };
            envio.ConsultarLoteRpsEnvio.Prestador = new nfsetipos.tcIdentificacaoPrestador { CpfCnpj = Cnpj("11222333000181") };
            envio.Credenciais = new nfsetipos.tcCredenciais();
            string resposta = "";
            plugin.BeltaroConsultarLoteRps(envio, url, null, ref resposta);
            Assert.StartsWith("<ConsultarLoteRpsResposta", resposta);
            Assert.Contains(situacao, resposta);
            Assert.Contains(conteudo, resposta);
        }
    }
}
