// Proxy cliente do web service NFS-e da Tche, como o wsdl.exe o gera, só com a operação que o plug-in chama.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace proxy_tche
{
    [WebServiceBinding(Name = "NfseWebServiceSoapBinding", Namespace = "http://nfse.abrasf.org.br")]
    public class NfseWebService : SoapHttpClientProtocol
    {
        [SoapDocumentMethod("http://nfse.abrasf.org.br/CONSULTARNFSERPS", RequestNamespace = "http://nfse.abrasf.org.br", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string CONSULTARNFSERPS(string cabecalho, string xml)
        {
            object[] results = this.Invoke("CONSULTARNFSERPS", new object[] { cabecalho, xml });
            return (string)results[0];
        }
    }
}
