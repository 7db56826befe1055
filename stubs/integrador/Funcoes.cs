// Stand-in do integrador NFS-e (o programa real não pode ser obtido): o configurador por empresa,
// lido de configurador.xml ao lado do programa. Um valor que não está lá é uma string vazia.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Funcoes
{
    public static class FunGenericas
    {
        private static XElement Empresa(string cnpj)
        {
            XDocument configurador = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "configurador.xml"));
            return configurador.Root.Elements("empresa").FirstOrDefault(e => (string)e.Attribute("Cnpj") == cnpj);
        }

        public static string BuscaComplementosConfigurador(string cnpj, string nome)
        {
            return (string)Empresa(cnpj)?.Element(nome) ?? "";
        }

        public static string BuscaChaveConfigurador(string cnpj)
        {
            return (string)Empresa(cnpj)?.Attribute("Chave") ?? "";
        }
    }
}
