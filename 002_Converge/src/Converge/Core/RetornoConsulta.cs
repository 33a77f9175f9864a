/*
 * Reads a lot-query reply and turns its Situacao code into a Portuguese status text. Lookups use a
 * namespace different from the one RetornoEnvio uses.
 */
using System.Xml;

namespace Converge.Core
{
    class RetornoConsulta
    {
        public int NumeroLote { get; set; }
        public string Situacao { get; set; } 
        //situacao => Lote nao recebido (1), Lote nao processado (2), lote processado com erro (3), lote processado sem erro (4);

        public RetornoConsulta(XmlDocument xml)
        {
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xml.NameTable);
            nsmgr.AddNamespace("ns", "http://www.abrasf.org.br/nfse.xsd");

            XmlNode dadosRetorno = xml.SelectSingleNode("//ns:ConsultarLoteRpsResposta", nsmgr);
            var situacao = dadosRetorno.SelectSingleNode("ns:Situacao", nsmgr).InnerText;
            // Codes are compared as exact text, so any other value, including "1" with surrounding
            // spaces, maps to "Erro na consulta".
            switch (situacao)
            {
                case "1":
                    Situacao = "Não Recebido";
                    break;
                case "2":
                    Situacao = "Não Processado";
                    break;
                case "3":
                    Situacao = "Processado com Erro";
                    break;
                case "4":
                    Situacao = "Processado com Sucesso";
                    break;
                default:
                    Situacao = "Erro na consulta";
                    break;
            }
        }
    }
}
