// Stand-in do integrador NFS-e (o programa real não pode ser obtido): carrega plugin_tche.dll ao lado do programa,
// roda a operação da linha de comando com o pedido lido de <operacao>.xml e mostra a resposta do plug-in.
// A URL vem da variável de ambiente TCHE_URL, senão da URL de produção do plug-in.
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace integrador
{
    public static class Integrador
    {
        public static int Main(string[] args)
        {
            try
            {
                Assembly montagem = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugin_tche.dll"));
                nfsecomum.IPluginSolucao plugin = (nfsecomum.IPluginSolucao)montagem.CreateInstance("plugins.plugin_tche");
                string producao = "", homologacao = "", resposta = "";
                plugin.RetornaURLs(ref producao, ref homologacao);
                string url = Environment.GetEnvironmentVariable("TCHE_URL") ?? producao;
                switch (args[0])
                {
                    case "Versao":
                        plugin.Versao(ref resposta);
                        break;
                    case "RetornaURLs":
                        resposta = producao + "\n" + homologacao;
                        break;
                    case "EnviarLoteRpsSincrono":
                        plugin.BeltaroEnviarLoteRpsSincrono(LePedido<nfsetipos.BeltaroEnviarLoteRpsEnvio>(args[0]), url, null, 1, 0, ref resposta);
                        break;
                    case "ConsultarLoteRps":
                        plugin.BeltaroConsultarLoteRps(LePedido<nfsetipos.BeltaroConsultarLoteRpsEnvio>(args[0]), url, null, ref resposta);
                        break;
                    case "ConsultarNfseRps":
                        plugin.BeltaroConsultarNfseRps(LePedido<nfsetipos.BeltaroConsultarNfseRpsEnvio>(args[0]), url, null, ref resposta);
                        break;
                    case "ConsultarNfse":
                        plugin.BeltaroConsultarNfse(LePedido<nfsetipos.BeltaroConsultarNfseEnvio>(args[0]), url, null, ref resposta);
                        break;
                    default:
                        throw new ArgumentException("Operação desconhecida: " + args[0]);
                }
                Console.WriteLine(resposta);
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Erro: " + ex.Message);
                return 1;
            }
        }

        private static T LePedido<T>(string operacao)
        {
            using (FileStream arquivo = File.OpenRead(operacao + ".xml"))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(arquivo);
            }
        }
    }
}
