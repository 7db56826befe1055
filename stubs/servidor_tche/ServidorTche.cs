// Stand-in do web service NFS-e da Tche (o servidor real não pode ser alcançado daqui): servidor HTTP em localhost,
// porta pela linha de comando, que responde a chamada SOAP CONSULTARNFSERPS do proxy_tche a partir de dados_tche.xml.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace servidor_tche
{
    public class ServidorTche
    {
        private static readonly XNamespace SOAP = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace SERVICO = "http://nfse.abrasf.org.br";
        private static readonly XNamespace NFSE = "http://www.abrasf.org.br/nfse.xsd";
        private readonly XElement dados = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dados_tche.xml"));
        private readonly HttpListener ouvinte = new HttpListener();

        public static void Main(string[] args)
        {
            new ServidorTche(int.Parse(args[0]));
            Console.WriteLine("Servidor Tche em http://localhost:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public ServidorTche(int porta)
        {
            ouvinte.Prefixes.Add("http://localhost:" + porta + "/");
            ouvinte.Start();
            new Thread(() => { while (true) Atende(ouvinte.GetContext()); }) { IsBackground = true }.Start();
        }

        private void Atende(HttpListenerContext contexto)
        {
            XElement corpo = XElement.Load(contexto.Request.InputStream);
            string resposta = ConsultarNfseRps(XElement.Parse(Texto(corpo, "cabecalho")), XElement.Parse(Texto(corpo, "xml")));
            XElement envelope = new XElement(SOAP + "Envelope", new XElement(SOAP + "Body",
                new XElement(SERVICO + "CONSULTARNFSERPSResponse", new XElement(SERVICO + "CONSULTARNFSERPSResult", resposta))));
            byte[] saida = Encoding.UTF8.GetBytes(envelope.ToString());
            contexto.Response.ContentType = "text/xml; charset=utf-8";
            contexto.Response.OutputStream.Write(saida, 0, saida.Length);
            contexto.Response.Close();
        }

        private static string Texto(XElement elemento, string nome)
        {
            return elemento.Descendants().First(e => e.Name.LocalName == nome).Value;
        }

        private static XElement Elemento(string nome, params object[] conteudo)
        {
            return new XElement(NFSE + nome, conteudo);
        }

        private string ConsultarNfseRps(XElement cabecalho, XElement envio)
        {
            XElement prestador = dados.Elements("prestador").FirstOrDefault(p => (string)p.Attribute("Cnpj") == Texto(cabecalho, "CpfCnpj"));
            if (prestador == null || (string)prestador.Attribute("Token") != Texto(cabecalho, "Token") || (string)prestador.Attribute("CodigoIBGE") != Texto(cabecalho, "CodigoIBGE"))
            {
                return Mensagem("E157", "Token ou código IBGE inválido para o prestador " + Texto(cabecalho, "CpfCnpj"));
            }
            string numero = Texto(envio, "Numero"), serie = Texto(envio, "Serie"), tipo = Texto(envio, "Tipo");
            XElement nfse = prestador.Elements("nfse").FirstOrDefault(n => (string)n.Attribute("RpsNumero") == numero && (string)n.Attribute("Serie") == serie && (string)n.Attribute("Tipo") == tipo);
            if (nfse == null)
            {
                return Mensagem("E92", "RPS " + numero + "/" + serie + " não encontrado");
            }
            if (nfse.Attribute("Codigo") != null)
            {
                // RPS rejeitado no processamento do lote: a mensagem vem por RPS, com a identificação dele
                return Elemento("ConsultarNfseRpsResposta", Elemento("ListaMensagemRetornoLote", Elemento("MensagemRetornoLote",
                    Elemento("IdentificacaoRps", Elemento("Numero", numero), Elemento("Serie", serie), Elemento("Tipo", tipo)),
                    Elemento("Codigo", (string)nfse.Attribute("Codigo")), Elemento("Mensagem", (string)nfse.Attribute("Mensagem"))))).ToString();
            }
            return Elemento("ConsultarNfseRpsResposta", Elemento("CompNfse", Elemento("Nfse", Elemento("InfNfse",
                Elemento("Numero", (string)nfse.Attribute("Numero")),
                Elemento("CodigoVerificacao", (string)nfse.Attribute("CodigoVerificacao")),
                Elemento("DataEmissao", (string)nfse.Attribute("DataEmissao")),
                Elemento("PrestadorServico", Elemento("Endereco", Elemento("Numero", (string)prestador.Attribute("Numero")))),
                Elemento("DeclaracaoPrestacaoServico", Elemento("InfDeclaracaoPrestacaoServico", Elemento("Rps", Elemento("IdentificacaoRps",
                    Elemento("Numero", numero), Elemento("Serie", serie), Elemento("Tipo", tipo))))))))).ToString();
        }

        private static string Mensagem(string codigo, string mensagem)
        {
            return Elemento("ConsultarNfseRpsResposta", Elemento("ListaMensagemRetorno", Elemento("MensagemRetorno",
                Elemento("Codigo", codigo), Elemento("Mensagem", mensagem)))).ToString();
        }
    }
}
