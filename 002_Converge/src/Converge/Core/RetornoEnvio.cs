/*
 * Pulls the lot number, receipt date and protocol out of a lot-submission reply. All three
 * elements must sit inside EnviarLoteRpsResposta in the namespace bound to ns.
 */
using System;
using System.Xml;
using System.Globalization;

namespace Converge.Core
{
    public class RetornoEnvio
    {
        public int NumeroLote { get; set; }
        public string DataEnvio { get; set; }
        public string Protocolo { get; set; }

        public RetornoEnvio(XmlDocument xml)
        {
            // Criar um newspaceManager para declarar o prefixo ns e o namespace.
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xml.NameTable);
            nsmgr.AddNamespace("ns", "http://nfse.abrasf.org.br");

            // Obter os nós dentro do nome criado.
            XmlNode resposta = xml.SelectSingleNode("//ns:EnviarLoteRpsResposta", nsmgr);
            NumeroLote = Convert.ToInt32(resposta.SelectSingleNode("ns:NumeroLote", nsmgr).InnerText);
            // DataRecebimento must match yyyy-MM-ddTHH:mm:ss exactly, with no fraction or offset.
            // The time is dropped, and only the day is kept as dd/MM/yyyy.
            DataEnvio = DateTime.ParseExact(resposta.SelectSingleNode("ns:DataRecebimento", nsmgr).InnerText, "yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture).ToString("dd/MM/yyyy");
            Protocolo = resposta.SelectSingleNode("ns:Protocolo", nsmgr).InnerText;
        }

    }
}
