/*
 * Talks to an NFS-e web service over SOAP. Each operation wraps its payload XML and a fixed
 * version header in an envelope named after the operation, posts it to Url and returns the reply
 * parsed as an XmlDocument. Consultar builds the lot-query payload and turns any
 * ListaMensagemRetorno in the reply into an EnvioErrorWebServiceException. In EnviarRequest,
 * transport failures surface either as ErrorWebServiceException built from the server's XML body
 * or as ArgumentException with the network error text.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using Converge.Core;

namespace Converge.Core
{
    public class RPSWebService
    {
        public string Url { get; set; }

        public RPSWebService(string url)
        {
            Url = url;
        }

        /// <summary>
        /// Envia lote RPS XML para a prefeitura.
        /// </summary>
        public XmlDocument RecepcionarLoteRps(string nfseDadosMsg)
        {
            // Gerar o XML de request.
            string nfseRequest = GerarXmlRequest(GerarCabecalho(), nfseDadosMsg, "RecepcionarLoteRps");

            // Chamar o endpoint e comunicar.
            XmlDocument doc = EnviarRequest(nfseRequest);
            return doc;
        }

        /// <summary>
        /// Consulta Lote RPS
        /// </summary>
        public XmlDocument ConsultarLoteRps(string nfseDadosMsg)
        {
            // Gerar o XML de request.
            string nfseRequest = GerarXmlRequest(GerarCabecalho(), nfseDadosMsg, "ConsultarLoteRps");

            // Chamar o endpoint e comunicar.
            XmlDocument doc = EnviarRequest(nfseRequest);
            return doc;
        }

        /// <summary>
        /// Envia requisição e recebe resposta.
        /// </summary>
        public XmlDocument EnviarRequest(string xml)
        {
            XmlDocument retorno = new XmlDocument();
            
            // necessário por causa do certificado de teste da prefeitura
            if (Url.Contains("localhost"))
            {
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
                {
                    HttpWebRequest requisicao = sender as HttpWebRequest;
                    return sslPolicyErrors == SslPolicyErrors.None || (requisicao != null && requisicao.RequestUri.IsLoopback);
                };
            }

            try
            {

                HttpWebRequest reqFIN = (HttpWebRequest)WebRequest.Create(Url);

                reqFIN.Method = "POST";
                reqFIN.ContentType = "application/x-www-form-urlencoded";
                Byte[] btArray = Encoding.UTF8.GetBytes(xml);
                // Counts UTF-8 bytes, not characters: a letter such as 'ç' takes two bytes, so
                // xml.Length would announce a shorter body than is written.
                reqFIN.ContentLength = btArray.Length;

                using (System.IO.Stream stReqFin = reqFIN.GetRequestStream()){
                    stReqFin.Write(btArray, 0, btArray.Length);
                    stReqFin.Close();
                }

                string respFIN = new System.IO.StreamReader(reqFIN.GetResponse().GetResponseStream()).ReadToEnd();

                // The reply must be well-formed XML; otherwise LoadXml throws XmlException, which
                // the general catch below rethrows.
                retorno.LoadXml(respFIN);
                return retorno;
            }
            catch (WebException webEx)
            {
                // An HTTP error status still carries a readable body, and that body must also be
                // XML. Exceptions thrown inside this catch are not caught by the catch that
                // follows.
                if (webEx.Response != null) {
                    using (System.IO.Stream stream = webEx.Response.GetResponseStream())
                    {
                        System.IO.StreamReader reader = new System.IO.StreamReader(stream);
                        retorno.LoadXml(reader.ReadToEnd());
                        throw new ErrorWebServiceException(retorno);
                    }
                } else {
                    throw new ArgumentException(webEx.Message);
                }                             
                
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Builds the element tree on a fresh document and sends its OuterXml as the data message.
        /// The reply is returned only when it holds no ListaMensagemRetorno element at any depth.
        /// </summary>
        public XmlDocument Consultar(string protocolo, string cpfcnpjLote, string inscricaoMunicipalLote)
        {
            XmlDocument xml = new XmlDocument();

            XmlElement consultarLoteRpsEnvio = CriarTag(xml, "ConsultarLoteRpsEnvio", xml, "xmlns", "http://www.abrasf.org.br/nfse.xsd");
            XmlElement prestador = CriarTag(xml, "Prestador", consultarLoteRpsEnvio);
            XmlElement CpfCnpj = CriarTag(xml, "CpfCnpj", prestador);
            // A value longer than 11 characters, such as a 14-character one, is written as Cnpj;
            // otherwise it is written as Cpf. Punctuation counts toward the length.
            CriarTagComValor(xml, cpfcnpjLote.Length > 11 ? "Cnpj" : "Cpf", cpfcnpjLote, CpfCnpj);
            CriarTagComValor(xml, "Protocolo", protocolo, consultarLoteRpsEnvio);
            // CriarTagComValor drops empty values, so a missing inscription leaves the element out
            // instead of sending it empty. It lands after CpfCnpj because it is appended later.
            CriarTagComValor(xml, "InscricaoMunicipal", inscricaoMunicipalLote, prestador);


            XmlDocument resp = ConsultarLoteRps(xml.OuterXml);

            if (resp.GetElementsByTagName("ListaMensagemRetorno").Count > 0)
            {
                throw new EnvioErrorWebServiceException(resp);
            }

            return resp;
        }

        public string GerarCabecalho()
        {
            return "<cabecalho versao='2.04' xmlns='http://www.abrasf.org.br/nfse.xsd'><versaoDados>2.04</versaoDados></cabecalho>";
        }

        private string GerarXmlRequest(string nfseCabecMsg, string nfseDadosMsg, string request)
        {
            // Both messages are spliced in unescaped, so each must already be XML, and each
            // becomes child elements of its wrapper.
            return @"<soapenv:Envelope xmlns:soapenv='http://schemas.xmlsoap.org/soap/envelope/' xmlns:nfse='http://nfse.abrasf.org.br'>
                   <soapenv:Header/>
                   <soapenv:Body>
                      <nfse:" + request + @">
                         <nfseCabecMsg>" + nfseCabecMsg + @"</nfseCabecMsg>
                         <nfseDadosMsg>" + nfseDadosMsg + @"</nfseDadosMsg>
                      </nfse:" + request + @">
                   </soapenv:Body>
                </soapenv:Envelope>";
        }

        /// <summary>
        /// Método auxiliar para criar tags.
        /// </summary>
        public XmlElement CriarTag(XmlDocument xml, string nomeTag, XmlNode recebedor, string atr1nome = null, string atr1valor = null, string atr2nome = null, string atr2valor = null)
        {
            // recebedor may be the document itself, as Consultar uses it for the root. Each
            // attribute is set only when both its name and value are non-empty.
            XmlElement t = xml.CreateElement(nomeTag);

            // Criando o atributo caso tenha o nome e valor do atributo.
            if (!String.IsNullOrEmpty(atr1nome) && !String.IsNullOrEmpty(atr1valor))
            {
                t.SetAttribute(atr1nome, atr1valor);
            }
            if (!String.IsNullOrEmpty(atr2nome) && !String.IsNullOrEmpty(atr2valor))
            {
                t.SetAttribute(atr2nome, atr2valor);
            }

            // Fechando a tag dentro do nó
            recebedor.AppendChild(t);

            return t;
        }

        /// <summary>
        /// Criando tag com valor.
        /// </summary>
        public void CriarTagComValor(XmlDocument xml, string nomeTag, string valor, XmlElement recebedor)
        {
            if (!String.IsNullOrEmpty(valor))
            {
                XmlElement t = xml.CreateElement(nomeTag);
                t.InnerText = valor;
                recebedor.AppendChild(t);
            }
        }

        public static void ConsultarWebServiceRequest()
        {
        }
    }
}
