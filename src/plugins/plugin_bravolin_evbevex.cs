/*
 * Adapts the program's generic NFS-e requests to the nfse_bravolin message classes and sends them
 * through one of two BravoLinService proxies, chosen by the request's Ambiente value: "p" selects
 * producao and any other value selects homologacao. Each implemented operation converts the
 * request with a Converte method and serializes it with XmlSerializer into UTF-8 text. Except in
 * ConsultarLoteRps, it then rewrites the root namespace declarations and wrapper tags as plain
 * text. Sending a lot and cancelling also sign the text when a certificate is given. The reply is
 * searched by local element name and rebuilt as a response string in the ref resposta parameter,
 * and a failure while reading the reply becomes a fixed E99 message. The response-side converters
 * map a returned note back to the generic types.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Xml.Schema;
using nfsetipos;
using nfsecomum;
using Funcoes;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Net.Security;
using System.Security;

namespace plugins
{
    public class plugin_bravolin_evbevex : IPluginSolucao
    {
        private const string VERSAO = "v1.0.0 29/01/2015";
        private const string NAMESPACE = "http:/www.abrasf.org.br/nfse.xsd";
        private const string CABECALHO = "<cabecalho versao=1.00><versaoDados>1</versaoDados></cabecalho>";

        /// <summary>
        /// Writes both service addresses into the ref parameters and ignores whatever values they
        /// held on entry.
        /// </summary>
        public void RetornaURLs(ref string producao, ref string homologacao)
        {
            producao = "http://nfse.evbevex.rs.gov.br/webservice/index/producao?wsdl";
            homologacao = "http://nfse.evbevex.rs.gov.br:82/webservice/index/homologacao?wsdl";
        }

        private static bool ValidaCertificado(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            Log.WriteLine("Validando certificado: " + certificate.GetName());
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Puts the root's namespace declarations in the order XmlSerializer writes them on .NET
        /// (xsi, then xsd). Mono writes xsd first, and the namespace replacements on the
        /// serialized text match only the .NET order.
        /// </summary>
        private static string OrdenaNamespaces(string xml)
        {
            return xml.Replace(@" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""", @" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema""");
        }

        /// <summary>
        /// Builds the lot request from envio, signs it when a certificate is supplied, and sends it
        /// with RecepcionarLoteRps. The reply is rewritten into one of three EnviarLoteRpsResposta
        /// shapes: the first CodigoErro, a list of MensagemRetorno entries, or NumeroLote,
        /// DataRecebimento and Protocolo. Conversion, serialization, signing and the service call
        /// all run outside the try block, so their exceptions reach the caller. Only a failure
        /// while reading the reply is turned into the E99 answer.
        /// </summary>
        public void BeltaroEnviarLoteRps(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            Log.WriteLine("plugin_bravolin_evbevex BeltaroEnviarLoteRps " + VERSAO);

            // The whole envio is passed along with the lot, because the conversion reads the
            // provider's municipality from ComplementoLote to decide NaturezaOperacao.
            nfse_bravolin.EnviarLoteRpsEnvio xml = ConverteEnviarLoteRpsEnvio(envio.EnviarLoteRpsEnvio, envio);

            // The 500 * 1024 = 512000 bytes is only the initial capacity of the MemoryStream,
            // which grows if the serialized lot is larger.
            Stream stream = new MemoryStream(500 * 1024);
            XmlSerializer serializer = new XmlSerializer(typeof(nfse_bravolin.EnviarLoteRpsEnvio));
            serializer.Serialize(stream, xml);
            stream.Seek(0, SeekOrigin.Begin);

            // Seek rewinds the stream, so the buffer holds the whole serialized document, which is
            // decoded as UTF-8 because XmlSerializer writes UTF-8 to a stream when no encoding is
            // given.
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, (int)stream.Length);
            string xmlString = Encoding.UTF8.GetString(buffer);
            Log.WriteLine("ENVIO convertido\r\n" + xmlString);
            // The serializer's declaration carries no encoding attribute, so one is added here,
            // before the text is loaded and signed.
            xmlString = xmlString.Replace(@"<?xml version=""1.0""?>", @"<?xml version=""1.0"" encoding=""utf-8""?>");
            // The three root declarations (xsi, xsd and the serialized default namespace) are
            // collapsed into a single default namespace. This only matches when all three appear
            // in exactly this order, separated by single spaces, which is why OrdenaNamespaces
            // runs first. If they don't match, the text is left unchanged.
            xmlString = OrdenaNamespaces(xmlString).Replace(@" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns=""http:/www.abrasf.org.br/nfse.xsd""", @" xmlns=""http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd""");
            // These replacements are plain text and case-sensitive, and apply only inside the tags,
            // never to the note's text values. "Id" becomes "id" in element names, attribute names
            // and attribute values. The versao attributes set during conversion are dropped again here.
            xmlString = Regex.Replace(xmlString, "<[^>]*>", m => m.Value.Replace(@"Id", @"id").Replace(@" versao=""1.00""", @"").Replace(@" versao=""2.00""", @"")
                .Replace(@"identificacaoRps", @"IdentificacaoRps").Replace(@"identificacaoTomador", @"IdentificacaoTomador")
                // This strips the "lote:" and "rps:" prefixes inside the tags, such as those of
                // the id values.
                .Replace(@"lote:", @"").Replace(@"rps:", @""));

            // Assina a string xml
            XmlDocument xmlDoc = new XmlDocument();
            // The edited text is parsed here, so malformed text throws to the caller before
            // anything is sent, and the signature is computed over this final form. Any text edit
            // made after signing would no longer match the signed content.
            xmlDoc.LoadXml(xmlString);

            proxy_prod_semporta.BravoLinService producao = new proxy_prod_semporta.BravoLinService();
            proxy_homologacao.BravoLinService homologacao = new proxy_homologacao.BravoLinService();

            // Without a certificate the lot is sent unsigned, but it still passes through the
            // XmlDocument, so its text is the document's own serialization.
            if (certificado != null)
            {
                Log.WriteLine("certificado versao:" + certificado.Version);
                Log.WriteLine("certificado expira:" + certificado.GetExpirationDateString());
                AssinadorXml.AssinaXML(certificado, "LoteRps", "id", null, ref xmlDoc);
            }
            
            // OuterXml is taken after signing so that the signature elements added to xmlDoc are
            // part of the string that is sent.
            xmlString = xmlDoc.OuterXml;
            Log.WriteLine("ENVIO assinado\r\n" + xmlString);

            // Both proxies get the same url, and only the one matching Ambiente is called below.
            producao.Url = url;
            homologacao.Url = url;

            // A client certificate is attached only for an https address, and only to the proxy
            // that will make the call.
            if (url.StartsWith("https"))
                if (envio.Ambiente.Equals("p"))
                {
                    producao.ClientCertificates.Add(certificado);
                }
                else
                {
                    homologacao.ClientCertificates.Add(certificado);
                }

            string strFinal = "";

            // The comparison is case-sensitive and exact, so "P" or " p" goes to the homologacao
            // proxy.
            if (envio.Ambiente.Equals("p"))
                strFinal = producao.RecepcionarLoteRps(xmlString);
            else
                strFinal = homologacao.RecepcionarLoteRps(xmlString);

            Log.WriteLine("RESPOSTA\r\n" + strFinal);

            resposta = strFinal;

            //Separa os elementos da resposta
            XmlDocument xmlStr = new XmlDocument();
            // With no resolver, loading the reply doesn't fetch external DTDs or entities it
            // references.
            xmlStr.XmlResolver = null;
            XmlNodeList listaProtocolo = null;
            XmlNodeList listaNumLote = null;
            XmlNodeList listaDataRec = null;
            XmlNodeList listaMensagemRetorno = null;
            XmlNodeList listaCodErro = null;
            XmlNodeList listaMsgErro = null;

            try
            {
                // A reply that isn't well-formed XML throws here and ends in the E99 answer of the
                // catch block.
                xmlStr.LoadXml(strFinal);

                // The "*" namespace argument matches elements by local name in any namespace, so
                // these lookups work whatever prefix or default namespace the reply uses.
                listaProtocolo = xmlStr.GetElementsByTagName("Protocolo", "*");//recupera a tag do Protocolo
                listaNumLote = xmlStr.GetElementsByTagName("NumeroLote", "*");//recupera a tag do Número do Lote
                listaDataRec = xmlStr.GetElementsByTagName("DataRecebimento", "*");//recupera a tag da Data do Recebimento
                listaMensagemRetorno = xmlStr.GetElementsByTagName("MensagemRetorno", "*");//recupera a tag da Mensagem de Retorno
                listaCodErro = xmlStr.GetElementsByTagName("CodigoErro", "*");//recupera a tag do CódigoErro
                listaMsgErro = xmlStr.GetElementsByTagName("MensagemErro", "*");//recupera a tag da MensagemErro

                // An error code anywhere in the reply takes precedence over everything else, and
                // only the first CodigoErro and the first MensagemErro are reported. If the reply
                // has no MensagemErro element, reading it throws and the E99 answer is returned
                // instead.
                if (listaCodErro != null && listaCodErro.Count > 0)
                {
                    resposta = @"<EnviarLoteRpsResposta xmlns=""http://www.abrasf.org.br/nfse.xsd""><ListaMensagemRetorno><MensagemRetorno><Codigo>" + SecurityElement.Escape(listaCodErro[0].InnerText) + "</Codigo><Mensagem>" + SecurityElement.Escape(listaMsgErro[0].InnerText) + "</Mensagem><Correcao></Correcao></MensagemRetorno></ListaMensagemRetorno></EnviarLoteRpsResposta>";
                }
                else
                    if (listaMensagemRetorno != null && listaMensagemRetorno.Count > 0 && (listaProtocolo == null || listaProtocolo.Count == 0))
                    {
                        listaMensagemRetorno = xmlStr.GetElementsByTagName("MensagemRetorno", "*");//recupera a tag da Mensagem de Retorno              

                        strFinal = "";
                        foreach (XmlNode nodeMsg in listaMensagemRetorno)
                        {
                            // Codigo, Mensagem and Correcao are taken by position from the first
                            // three children of each MensagemRetorno, not by name. This relies on
                            // LoadXml dropping whitespace-only nodes, since PreserveWhitespace is
                            // false by default. An entry with fewer than three children throws and
                            // yields E99.
                            strFinal += "<MensagemRetorno><Codigo>" + SecurityElement.Escape(nodeMsg.ChildNodes.Item(0).InnerText) + "</Codigo><Mensagem>" + SecurityElement.Escape(nodeMsg.ChildNodes.Item(1).InnerText) + "</Mensagem><Correcao>" + SecurityElement.Escape(nodeMsg.ChildNodes.Item(2).InnerText) + "</Correcao></MensagemRetorno>";
                        }
                        resposta = @"<EnviarLoteRpsResposta xmlns=""http://www.abrasf.org.br/nfse.xsd""><ListaMensagemRetorno>" + strFinal + "</ListaMensagemRetorno></EnviarLoteRpsResposta>";
                    }
                    else
                        resposta = @"<EnviarLoteRpsResposta xmlns=""http://www.abrasf.org.br/nfse.xsd""><NumeroLote>" + listaNumLote[0].InnerText + "</NumeroLote><DataRecebimento>" + listaDataRec[0].InnerText + "</DataRecebimento><Protocolo>" + listaProtocolo[0].InnerText + "</Protocolo></EnviarLoteRpsResposta>";        
            }
            catch
            {
                Log.WriteLine("Nota com erro 2: catch");
                // Any exception while reading the reply, whatever its kind, produces this fixed
                // answer. The details appear only in the log written just before it.
                resposta = @"<EnviarLoteRpsResposta xmlns=""http://www.abrasf.org.br/nfse.xsd""><ListaMensagemRetorno><MensagemRetorno><Codigo>E99</Codigo><Mensagem>Erro de exceção no plugin_bravolin_evbevex</Mensagem><Correcao>Verficiar Log do integrador para identificar erro.</Correcao></MensagemRetorno></ListaMensagemRetorno></EnviarLoteRpsResposta>";
            }
            
            
        }

        /// <summary>
        /// The synchronous lot isn't supported by this plugin, and the answer comes entirely from
        /// Rotinas.OperacaoNaoImplementada.
        /// </summary>
        public void BeltaroEnviarLoteRpsSincrono(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, int tentativas, int intervalo, ref string resposta)
        {
            resposta = Rotinas.OperacaoNaoImplementada("EnviarLoteRpsSincrono");
        }

        /// <summary>
        /// Queries a lot by protocol with ConsultarLoteRps. The request is sent as serialized, with
        /// no namespace rewrite and no signature. A reply containing any Numero element is treated
        /// as notes found (Situacao 4), any other reply as messages (Situacao 3), and a failure
        /// while reading the reply as Situacao 1 with code E99.
        /// </summary>
        public void BeltaroConsultarLoteRps(BeltaroConsultarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            Log.WriteLine("plugin_bravolin_evbevex BeltaroConsultarLoteRps " + VERSAO);

            nfse_bravolin.ConsultarLoteRpsEnvio xml = ConverteConsultarLoteRpsEnvio(envio.ConsultarLoteRpsEnvio);

            Stream stream = new MemoryStream(500 * 1024);
            XmlSerializer serializer = new XmlSerializer(typeof(nfse_bravolin.ConsultarLoteRpsEnvio));
            serializer.Serialize(stream, xml);
            stream.Seek(0, SeekOrigin.Begin);

            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, (int)stream.Length);
            string xmlString = Encoding.UTF8.GetString(buffer);
            Log.WriteLine("ENVIO convertido\r\n" + xmlString);

            XmlDocument xmlDoc = new XmlDocument();
            // The document is only parsed, so malformed text throws here, and the unmodified
            // xmlString is what gets sent.
            xmlDoc.LoadXml(xmlString);

            proxy_prod_semporta.BravoLinService producao = new proxy_prod_semporta.BravoLinService();
            proxy_homologacao.BravoLinService homologacao = new proxy_homologacao.BravoLinService();

            // Here only the proxy chosen by Ambiente receives the url, and that is the same proxy
            // called below.
            if (envio.Ambiente.Equals("p"))
            {
                producao.Url = url;
            }
            else
            {
                homologacao.Url = url;
            }

            if (url.StartsWith("https"))
                if (envio.Ambiente.Equals("p"))
                {
                    producao.ClientCertificates.Add(certificado);
                }
                else
                {
                    homologacao.ClientCertificates.Add(certificado);
                }

            string strFinal = "";

            if (envio.Ambiente.Equals("p"))
                strFinal = producao.ConsultarLoteRps(xmlString);
            else
                strFinal = homologacao.ConsultarLoteRps(xmlString);

            Log.WriteLine("RESPOSTA\r\n" + strFinal);

            // Removes the ii namespace declaration and every "ii:" occurrence anywhere in the
            // text, so the string later handed to MontaCompNfse has unprefixed names. The lookups
            // below match by local name anyway.
            strFinal = strFinal.Replace(@" xmlns:ii=""urn:BravoLin""", "").Replace(@"ii:", "");

            try
            {
                //Separa os elementos da resposta
                XmlDocument xmlStr = new XmlDocument();
                xmlStr.XmlResolver = null;
                XmlNodeList listaRetorno = null;

                xmlStr.LoadXml(strFinal);
                // The presence of any Numero element anywhere in the reply is the only test for
                // success.
                listaRetorno = xmlStr.GetElementsByTagName("Numero", "*");

                if (listaRetorno != null && listaRetorno.Count > 0)
                {
                    // The note list is built by FunGenericas.MontaCompNfse from the cleaned reply
                    // text and the provider's CpfCnpj.Item taken from the original request.
                    resposta = @"<?xml version=""1.0"" encoding=""UTF-8""?><ConsultarLoteRpsResposta xmlns=""http://www.abrasf.org.br/nfse.xsd""><Situacao>4</Situacao><ListaNfse>" + FunGenericas.MontaCompNfse(strFinal, envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item) + "</ListaNfse></ConsultarLoteRpsResposta>";
                }
                else
                {
                    XmlNodeList listaMensagemRetorno = xmlStr.GetElementsByTagName("MensagemRetorno", "*");//recupera a tag da Mensagem de Retorno

                    strFinal = "";
                    foreach (XmlNode nodeMsg in listaMensagemRetorno)
                    {
                        strFinal += "<MensagemRetorno><Codigo>" + SecurityElement.Escape(nodeMsg.ChildNodes.Item(0).InnerText) + "</Codigo><Mensagem>" + SecurityElement.Escape(nodeMsg.ChildNodes.Item(1).InnerText) + "</Mensagem><Correcao>" + SecurityElement.Escape(nodeMsg.ChildNodes.Item(2).InnerText) + "</Correcao></MensagemRetorno>";
                    }

                    // Every MensagemRetorno is copied by position, as in the lot submission, and
                    // an entry with fewer than three children throws into the E99 answer.
                    resposta = @"<ConsultarLoteRpsResposta xmlns=""http://www.abrasf.org.br/nfse.xsd""><Situacao>3</Situacao><ListaMensagemRetorno>" + strFinal + "</ListaMensagemRetorno></ConsultarLoteRpsResposta>";
                }
            }
            catch
            {
                Log.WriteLine("Nota com erro 2: catch");
                // A reply that can't be read is reported with Situacao 1 and code E99, instead of
                // the 3 used for service messages.
                resposta = @"<ConsultarLoteRpsResposta xmlns=""http://www.abrasf.org.br/nfse.xsd""><Situacao>1</Situacao><ListaMensagemRetorno><MensagemRetorno><Codigo>E99</Codigo><Mensagem>Erro de exceção no plugin_bravolin_evbevex</Mensagem><Correcao>Verficiar Log do integrador para identificar erro.</Correcao></MensagemRetorno></ListaMensagemRetorno></ConsultarLoteRpsResposta>";
            }
        }

        /// <summary>
        /// Queries one note by its RPS identification with ConsultarNfsePorRps. The serialized
        /// request has its namespace declarations removed and is wrapped in a ConsultarNfsePorRps
        /// element. A reply with a Numero element is answered with the note built by MontaCompNfse,
        /// otherwise with its return messages, and E99 if reading the reply fails.
        /// </summary>
        public void BeltaroConsultarNfseRps(BeltaroConsultarNfseRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            Log.WriteLine("plugin_bravolin_evbevex BeltaroConsultarNfseRps " + VERSAO);

            nfse_bravolin.ConsultarNfseRpsEnvio xml = ConverteConsultarNfseRpsEnvio(envio.ConsultarNfseRpsEnvio);

            Stream stream = new MemoryStream(500 * 1024);
            XmlSerializer serializer = new XmlSerializer(typeof(nfse_bravolin.ConsultarNfseRpsEnvio));
            serializer.Serialize(stream, xml);
            stream.Seek(0, SeekOrigin.Begin);

            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, (int)stream.Length);
            string xmlString = Encoding.UTF8.GetString(buffer);
            Log.WriteLine("ENVIO convertido\r\n" + xmlString);

            // Here the three root declarations are removed entirely, so the request root carries
            // no namespace. This again depends on the .NET order produced by OrdenaNamespaces.
            xmlString = OrdenaNamespaces(xmlString).Replace(@" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns=""http:/www.abrasf.org.br/nfse.xsd""", "");
            // The serializer starts with <?xml version="1.0"?>, and offset 19 is right after
            // version="1.0". Inserting the 17 characters of encoding="UTF-8" (with its leading
            // space) makes the declaration 38 characters long. The wrapper's start tag is then
            // inserted at 38, right after the declaration and ahead of the root element.
            xmlString = xmlString.Insert(19, @" encoding=""UTF-8""").Insert(38, "<ConsultarNfsePorRps>");
            // Closes the wrapper opened at offset 38, so the root element becomes its only child.
            xmlString += "</ConsultarNfsePorRps>";

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlString);

            proxy_prod_semporta.BravoLinService producao = new proxy_prod_semporta.BravoLinService();
            proxy_homologacao.BravoLinService homologacao = new proxy_homologacao.BravoLinService();

            producao.Url = url;
            homologacao.Url = url;

            if (url.StartsWith("https"))
                if (envio.Ambiente.Equals("p"))
                    producao.Url = url;
                else
                    homologacao.Url = url;

            string strFinal = "";

            if (envio.Ambiente.Equals("p"))
                strFinal = producao.ConsultarNfsePorRps(xmlString);
            else
                strFinal = homologacao.ConsultarNfsePorRps(xmlString);

            Log.WriteLine("RESPOSTA\r\n" + strFinal);
            // The same prefix stripping as in ConsultarLoteRps, applied to the whole reply text.
            strFinal = strFinal.Replace(@" xmlns:ii=""urn:BravoLin""", "").Replace(@"ii:", "");

            try
            {
                //Separa os elementos da resposta
                XmlDocument xmlStr = new XmlDocument();
                xmlStr.XmlResolver = null;
                XmlNodeList listaRetorno = null;
                xmlStr.LoadXml(strFinal);
                listaRetorno = xmlStr.GetElementsByTagName("Numero", "*");

                // As in the lot query, any Numero element decides that the note was found.
                if (listaRetorno != null && listaRetorno.Count > 0)
                {
                    // Unlike the lot query, the built note is placed directly inside
                    // ConsultarNfseRpsResposta, without a ListaNfse or Situacao.
                    resposta = @"<?xml version=""1.0"" encoding=""UTF-8""?><ConsultarNfseRpsResposta xmlns=""http://www.abrasf.org.br/nfse.xsd"">" + FunGenericas.MontaCompNfse(strFinal, envio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item) + "</ConsultarNfseRpsResposta>";
                }
                else
                {
                    XmlNodeList listaMensagemRetorno = xmlStr.GetElementsByTagName("MensagemRetorno", "*");//recupera a tag da Mensagem de Retorno

                    strFinal = "";
                    foreach (XmlNode nodeMsg in listaMensagemRetorno)
                    {
                        strFinal += "<MensagemRetorno><Codigo>" + SecurityElement.Escape(nodeMsg.ChildNodes.Item(0).InnerText) + "</Codigo><Mensagem>" + SecurityElement.Escape(nodeMsg.ChildNodes.Item(1).InnerText) + "</Mensagem><Correcao>" + SecurityElement.Escape(nodeMsg.ChildNodes.Item(2).InnerText) + "</Correcao></MensagemRetorno>";
                    }

                    resposta = @"<ConsultarNfseRpsResposta xmlns=""http://www.abrasf.org.br/nfse.xsd""><ListaMensagemRetorno>" + strFinal + "</ListaMensagemRetorno></ConsultarNfseRpsResposta>";
                }
            }
            catch
            {
                Log.WriteLine("Nota com erro 2: catch");
                resposta = @"<ConsultarNfseRpsResposta xmlns=""http://www.abrasf.org.br/nfse.xsd""><ListaMensagemRetorno><MensagemRetorno><Codigo>E99</Codigo><Mensagem>Erro de exceção no plugin_bravolin_evbevex</Mensagem><Correcao>Verficiar Log do integrador para identificar erro.</Correcao></MensagemRetorno></ListaMensagemRetorno></ConsultarNfseRpsResposta>";
            }
        }

        /// <summary>
        /// Querying notes is reported as not implemented after logging the call, so the request and
        /// certificate are never used.
        /// </summary>
        public void BeltaroConsultarNfse(BeltaroConsultarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            Log.WriteLine("plugin_bravolin_evbevex BeltaroConsultarNfse " + VERSAO);
            resposta = Rotinas.OperacaoNaoImplementada("ConsultarNfse");
        }

        /// <summary>
        /// Requests a note cancellation with CancelarNfse. The serialized request has its
        /// namespaces collapsed into one default namespace and is wrapped in a CancelarNfse
        /// element. InfPedidoCancelamento is signed when a certificate exists. A reply containing
        /// Sucesso is rebuilt as a confirmation, any other reply is returned nearly as received,
        /// and E99 is returned if reading it fails.
        /// </summary>
        public void BeltaroCancelarNfse(BeltaroCancelarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            Log.WriteLine("plugin_bravolin_evbevex BeltaroCancelarNfse " + VERSAO);
            nfse_bravolin.CancelarNfseEnvio xml = ConverteCancelarNfseEnvio(envio.CancelarNfseEnvio);

            Stream stream = new MemoryStream(500 * 1024);
            XmlSerializer serializer = new XmlSerializer(typeof(nfse_bravolin.CancelarNfseEnvio));
            serializer.Serialize(stream, xml);
            stream.Seek(0, SeekOrigin.Begin);

            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, (int)stream.Length);
            string xmlString = Encoding.UTF8.GetString(buffer);
            Log.WriteLine("ENVIO convertido\r\n" + xmlString);

            // The search text has no leading space, unlike the other operations, so the single
            // space before xmlns:xsi is kept and now separates the root name from the new default
            // namespace.
            xmlString = OrdenaNamespaces(xmlString).Replace(@"xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns=""http:/www.abrasf.org.br/nfse.xsd""", @"xmlns=""http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd""");
            // Offset 22 lies past the 21-character <?xml version="1.0"?> declaration and before
            // the root element. The wrapper therefore encloses the whole request, and the appended
            // closing tag ends after it.
            xmlString = xmlString.Insert(22, @"<CancelarNfse>") + @"</CancelarNfse>";

            // Assina a string xml
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlString);

            // Only when signing happens is xmlString replaced by the document's text. Without a
            // certificate, the wrapped text is sent as built.
            if (certificado != null)
            {
                AssinadorXml.AssinaXML(certificado, "InfPedidoCancelamento", null, null, ref xmlDoc);
                xmlString = xmlDoc.OuterXml;
            }

            Log.WriteLine("ENVIO assinado\r\n" + xmlString);

            proxy_prod_semporta.BravoLinService producao = new proxy_prod_semporta.BravoLinService();
            proxy_homologacao.BravoLinService homologacao = new proxy_homologacao.BravoLinService();

            producao.Url = url;
            homologacao.Url = url;

            if (url.StartsWith("https"))
                if (envio.Ambiente.Equals("p"))
                    producao.Url = url;
                else
                    homologacao.Url = url;

            string strFinal = "";

            if (envio.Ambiente.Equals("p"))
                strFinal = producao.CancelarNfse(xmlString);
            else
                strFinal = homologacao.CancelarNfse(xmlString);

            Log.WriteLine("RESPOSTA\r\n" + strFinal);

            strFinal = strFinal.Replace(@" xmlns:ii=""urn:BravoLin""", "").Replace(@"ii:", "");

            try
            {
                //Separa os elementos da resposta
                XmlDocument xmlStr = new XmlDocument();
                xmlStr.XmlResolver = null;
                xmlStr.LoadXml(strFinal);

                XmlNodeList listaCnpj = xmlStr.GetElementsByTagName("Cnpj", "*");
                XmlNodeList listaInscricao = xmlStr.GetElementsByTagName("InscricaoMunicipal", "*");
                XmlNodeList listaData = xmlStr.GetElementsByTagName("DataHora", "*");
                XmlNodeList listaNumero = xmlStr.GetElementsByTagName("Numero", "*");
                XmlNodeList listaCodigo = xmlStr.GetElementsByTagName("CodigoCancelamento", "*");
                XmlNodeList listaMunic = xmlStr.GetElementsByTagName("CodigoMunicipio", "*");
                // Sucesso is the success marker. The other lists are read only in that branch, and
                // only their first items are used.
                XmlNodeList listaSucesso = xmlStr.GetElementsByTagName("Sucesso", "*");

                if (listaSucesso != null && listaSucesso.Count > 0)
                {
                    // Rebuilds a full confirmation from the first Numero, Cnpj,
                    // InscricaoMunicipal, CodigoMunicipio, CodigoCancelamento and DataHora in the
                    // reply. If any one of them is missing, reading it throws and the E99 answer
                    // replaces this.
                    resposta = @"<?xml version=""1.0"" ?><CancelarNfseResposta xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns=""http://www.abrasf.org.br/nfse.xsd""><RetCancelamento><NfseCancelamento versao=""2.00""><Confirmacao><Pedido><InfPedidoCancelamento><IdentificacaoNfse><Numero>" + listaNumero[0].InnerText + "</Numero><CpfCnpj><Cnpj>" + listaCnpj[0].InnerText + "</Cnpj></CpfCnpj><InscricaoMunicipal>" + listaInscricao[0].InnerText + "</InscricaoMunicipal><CodigoMunicipio>" + listaMunic[0].InnerText + "</CodigoMunicipio></IdentificacaoNfse><CodigoCancelamento>" + listaCodigo[0].InnerText + "</CodigoCancelamento></InfPedidoCancelamento></Pedido><DataHora>" + listaData[0].InnerText + "</DataHora></Confirmacao></NfseCancelamento></RetCancelamento></CancelarNfseResposta>";
                }
                else
                {
                    // Without Sucesso, the prefix-stripped reply is passed on as the answer
                    // itself.
                    resposta = strFinal;
                    // The default namespace is spliced in at character 60 of the reply text, so it
                    // lands in the root start tag only when the reply's leading text has that
                    // layout. A reply shorter than 60 characters throws here and becomes the E99
                    // answer.
                    resposta = resposta.Insert(60, " xmlns=\"http://www.abrasf.org.br/nfse.xsd\"");
                }
            }
            catch
            {
                Log.WriteLine("Nota com erro 2: catch");
                // Reached when the reply can't be parsed, a confirmation field is missing, or the
                // namespace insertion fails.
                resposta = @"<CancelarNfseResposta xmlns=""http://www.abrasf.org.br/nfse.xsd""><ListaMensagemRetorno><MensagemRetorno><Codigo>E99</Codigo><Mensagem>Erro de exceção no plugin_bravolin_evbevex</Mensagem><Correcao>Verficiar Log do integrador para identificar erro.</Correcao></MensagemRetorno></ListaMensagemRetorno></CancelarNfseResposta>";
            }
        }

        #region Conversão Xml

        /// <summary>
        /// Maps the generic lot to the nfse_bravolin lot, one tcRps per source RPS. The source RPS
        /// data sits under InfDeclaracaoPrestacaoServico. The target has the older layout, with
        /// NaturezaOperacao, IncentivadorCultural and precomputed BaseCalculo and ValorLiquidoNfse.
        /// Any null it meets along a required path throws to BeltaroEnviarLoteRps, which doesn't
        /// catch at this stage.
        /// </summary>
        private nfse_bravolin.EnviarLoteRpsEnvio ConverteEnviarLoteRpsEnvio(EnviarLoteRpsEnvio orig, BeltaroEnviarLoteRpsEnvio envio)
        {
            nfse_bravolin.EnviarLoteRpsEnvio dest = new nfse_bravolin.EnviarLoteRpsEnvio();

            dest.LoteRps = new nfse_bravolin.tcLoteRps();
            dest.LoteRps.Id = orig.LoteRps.Id;
            dest.LoteRps.NumeroLote = orig.LoteRps.NumeroLote;
            // Only CpfCnpj.Item is copied into Cnpj, whether the source held a CPF or a CNPJ.
            dest.LoteRps.Cnpj = orig.LoteRps.CpfCnpj.Item;
            dest.LoteRps.versao = "1.00";
            dest.LoteRps.InscricaoMunicipal = orig.LoteRps.InscricaoMunicipal;
            dest.LoteRps.QuantidadeRps = orig.LoteRps.QuantidadeRps;
            // QuantidadeRps sizes the array and drives the loop. It must not exceed the number of
            // source RPS entries, and source entries beyond it are skipped.
            dest.LoteRps.ListaRps = new nfse_bravolin.tcRps[dest.LoteRps.QuantidadeRps];

            for (int i = 0; i < dest.LoteRps.QuantidadeRps; i++)
            {
                dest.LoteRps.ListaRps[i] = new nfse_bravolin.tcRps();
                dest.LoteRps.ListaRps[i].InfRps = new nfse_bravolin.tcInfRps();

                nfse_bravolin.tcInfRps destInf = dest.LoteRps.ListaRps[i].InfRps;
                tcInfRps origInf = orig.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Rps;
                tcInfDeclaracaoPrestacaoServico origSer = orig.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico;

                destInf.Servico = new nfse_bravolin.tcDadosServico();
                nfse_bravolin.tcDadosServico destServ = destInf.Servico;
                tcDadosServico origServ = origSer.Servico;

                destInf.Id = origInf.Id;
                destInf.IdentificacaoRps = new nfse_bravolin.tcIdentificacaoRps();
                destInf.IdentificacaoRps.Numero = origInf.IdentificacaoRps.Numero;
                destInf.IdentificacaoRps.Serie = origInf.IdentificacaoRps.Serie;
                destInf.IdentificacaoRps.Tipo = origInf.IdentificacaoRps.Tipo;
                destInf.DataEmissao = origInf.DataEmissao;

                // ExigibilidadeISS 1 or 4 gives NaturezaOperacao 1, 2 or 3 gives 3, 5 gives 4, 6
                // gives 5 and 7 gives 6. Any other value leaves the property at its default.
                switch (origServ.ExigibilidadeISS)
                {
                    case 1:
                    case 4:
                        destInf.NaturezaOperacao = 1;
                        break;

                    case 2:
                    case 3:
                        destInf.NaturezaOperacao = 3;
                        break;

                    case 5:
                        destInf.NaturezaOperacao = 4;
                        break;

                    case 6:
                        destInf.NaturezaOperacao = 5;
                        break;

                    case 7:
                        destInf.NaturezaOperacao = 6;
                        break;

                    default:
                        break;
                }

                var nfseCodMun = envio.ComplementoLote.DadosPrestador.Endereco.CodigoMunicipio;
                var codMunInc = origSer.Servico.CodigoMunicipio;

                // When the service's municipality differs from the provider's address
                // municipality, NaturezaOperacao becomes 2, whatever the switch chose. For
                // example, ExigibilidadeISS 1 with different codes ends as 2, not 1.
                if (codMunInc != nfseCodMun)
                {
                    destInf.NaturezaOperacao = 2;
                }

                destInf.RegimeEspecialTributacaoSpecified = origSer.RegimeEspecialTributacaoSpecified;
                destInf.RegimeEspecialTributacao = origSer.RegimeEspecialTributacao;
                destInf.OptanteSimplesNacional = origSer.OptanteSimplesNacional;
                destInf.IncentivadorCultural = origSer.IncentivoFiscal;
                destInf.Status = origInf.Status;

                if (origInf.RpsSubstituido != null)
                {
                    destInf.RpsSubstituido = new nfse_bravolin.tcIdentificacaoRps();
                    destInf.RpsSubstituido.Numero = origInf.RpsSubstituido.Numero;
                    destInf.RpsSubstituido.Serie = origInf.RpsSubstituido.Serie;
                    destInf.RpsSubstituido.Tipo = origInf.RpsSubstituido.Tipo;
                }

                destServ.Valores = new nfse_bravolin.tcValores();
                nfse_bravolin.tcValores destVal = destServ.Valores;
                tcValoresDeclaracaoServico origVal = origServ.Valores;

                destVal.ValorServicos = origVal.ValorServicos;
                destVal.ValorDeducoes = origVal.ValorDeducoes;
                destVal.ValorDeducoesSpecified = origVal.ValorDeducoesSpecified;
                destVal.ValorPis = origVal.ValorPis;
                destVal.ValorPisSpecified = origVal.ValorPisSpecified;
                destVal.ValorCofins = origVal.ValorCofins;
                destVal.ValorCofinsSpecified = origVal.ValorCofinsSpecified;
                destVal.ValorInss = origVal.ValorInss;
                destVal.ValorInssSpecified = origVal.ValorInssSpecified;
                destVal.ValorIr = origVal.ValorIr;
                destVal.ValorIrSpecified = origVal.ValorIrSpecified;
                destVal.ValorCsll = origVal.ValorCsll;
                destVal.ValorCsllSpecified = origVal.ValorCsllSpecified;
                // destInf.Servico.Valores is the same object as destVal, so this sets the target's
                // IssRetido from the service-level flag.
                destInf.Servico.Valores.IssRetido = origServ.IssRetido;
                destVal.ValorIss = origVal.ValorIss;
                destVal.ValorIssSpecified = origVal.ValorIssSpecified;
                destVal.OutrasRetencoes = origVal.OutrasRetencoes;
                destVal.OutrasRetencoesSpecified = origVal.OutrasRetencoesSpecified;
                // BaseCalculo is always sent: ValorServicos minus the deductions and the
                // unconditional discount when each is specified. For example, 1000 with deductions
                // 100 and unconditional discount 50 gives 850.
                destVal.BaseCalculoSpecified = true;
                destVal.BaseCalculo = origVal.ValorServicos;
                if (origVal.ValorDeducoesSpecified)
                {
                    destVal.BaseCalculo -= origVal.ValorDeducoes;
                }
                if (origVal.DescontoIncondicionadoSpecified)
                {
                    destVal.BaseCalculo -= origVal.DescontoIncondicionado;
                }
                // The source rate is divided by 100, so 5 becomes 0.05.
                destVal.Aliquota = origVal.Aliquota / 100;
                destVal.AliquotaSpecified = origVal.AliquotaSpecified;

                // This must follow the copy of ValorIss above. With IssRetido 1, the withheld ISS
                // equals ValorIss. With any other value it is 0 and isn't serialized.
                if (origServ.IssRetido == 1)
                {
                    destVal.ValorIssRetidoSpecified = true;
                    destVal.ValorIssRetido = destVal.ValorIss;
                }
                else
                {
                    destVal.ValorIssRetidoSpecified = false;
                    destVal.ValorIssRetido = 0;
                }
                destVal.ValorLiquidoNfseSpecified = true;
                // The net value subtracts the withheld ISS, each specified federal retention,
                // other retentions and both discounts, but not the deductions. For example, 1000
                // with 50 ISS withheld, PIS 6.5 and a conditional discount of 10 gives 933.5.
                destVal.ValorLiquidoNfse = origVal.ValorServicos - destVal.ValorIssRetido;
                if (origVal.ValorPisSpecified)
                {
                    destVal.ValorLiquidoNfse -= origVal.ValorPis;
                }
                if (origVal.ValorCofinsSpecified)
                {
                    destVal.ValorLiquidoNfse -= origVal.ValorCofins;
                }
                if (origVal.ValorInssSpecified)
                {
                    destVal.ValorLiquidoNfse -= origVal.ValorInss;
                }
                if (origVal.ValorIrSpecified)
                {
                    destVal.ValorLiquidoNfse -= origVal.ValorIr;
                }
                if (origVal.ValorCsllSpecified)
                {
                    destVal.ValorLiquidoNfse -= origVal.ValorCsll;
                }
                if (origVal.OutrasRetencoesSpecified)
                {
                    destVal.ValorLiquidoNfse -= origVal.OutrasRetencoes;
                }
                if (origVal.DescontoIncondicionadoSpecified)
                {
                    destVal.ValorLiquidoNfse -= origVal.DescontoIncondicionado;
                }
                if (origVal.DescontoCondicionadoSpecified)
                {
                    destVal.ValorLiquidoNfse -= origVal.DescontoCondicionado;
                }
                destVal.DescontoCondicionado = origVal.DescontoCondicionado;
                destVal.DescontoCondicionadoSpecified = origVal.DescontoCondicionadoSpecified;
                destVal.DescontoIncondicionado = origVal.DescontoIncondicionado;
                destVal.DescontoIncondicionadoSpecified = origVal.DescontoIncondicionadoSpecified;

                destServ.ItemListaServico = origServ.ItemListaServico;
                destServ.CodigoCnaeSpecified = origServ.CodigoCnaeSpecified;
                destServ.CodigoCnae = origServ.CodigoCnae;
                destServ.CodigoTributacaoMunicipio = origServ.CodigoTributacaoMunicipio;
                destServ.Discriminacao = origServ.Discriminacao;
                destServ.CodigoMunicipio = origServ.CodigoMunicipio;

                destInf.Prestador = new nfse_bravolin.tcIdentificacaoPrestador();
                destInf.Prestador.Cnpj = origSer.Prestador.CpfCnpj.Item;
                destInf.Prestador.InscricaoMunicipal = origSer.Prestador.InscricaoMunicipal;

                destInf.Tomador = new nfse_bravolin.tcDadosTomador();
                nfse_bravolin.tcDadosTomador destTom = destInf.Tomador;
                tcDadosTomador origTom = origSer.Tomador;

                if (origTom.IdentificacaoTomador != null)
                {
                    destTom.IdentificacaoTomador = new nfse_bravolin.tcIdentificacaoTomador();
                    if (origTom.IdentificacaoTomador.CpfCnpj != null)
                    {
                        destTom.IdentificacaoTomador.CpfCnpj = new nfse_bravolin.tcCpfCnpj();
                        // A source marked Cnpj stays Cnpj, and any other choice is sent as Cpf.
                        destTom.IdentificacaoTomador.CpfCnpj.ItemElementName = origTom.IdentificacaoTomador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cnpj ? nfse_bravolin.ItemChoiceType1.Cnpj : nfse_bravolin.ItemChoiceType1.Cpf;
                        destTom.IdentificacaoTomador.CpfCnpj.Item = origTom.IdentificacaoTomador.CpfCnpj.Item;
                    }
                    destTom.IdentificacaoTomador.InscricaoMunicipal = origTom.IdentificacaoTomador.InscricaoMunicipal;
                }

                destTom.RazaoSocial = origTom.RazaoSocial;

                if (origTom.Endereco != null)
                {
                    destTom.Endereco = new nfse_bravolin.tcEndereco();
                    destTom.Endereco.Endereco = origTom.Endereco.Endereco;
                    destTom.Endereco.Numero = origTom.Endereco.Numero;
                    destTom.Endereco.Complemento = origTom.Endereco.Complemento;
                    destTom.Endereco.Bairro = origTom.Endereco.Bairro;
                    destTom.Endereco.CodigoMunicipioSpecified = origTom.Endereco.CodigoMunicipioSpecified;
                    destTom.Endereco.CodigoMunicipio = origTom.Endereco.CodigoMunicipio;
                    destTom.Endereco.Uf = origTom.Endereco.Uf;
                    // Whenever an address exists, Cep is marked present and serialized, so a
                    // default Cep value is sent as well.
                    destTom.Endereco.CepSpecified = true;
                    destTom.Endereco.Cep = origTom.Endereco.Cep;
                }

                if (origTom.Contato != null)
                {
                    destTom.Contato = new nfse_bravolin.tcContato();
                    destTom.Contato.Telefone = origTom.Contato.Telefone;
                    destTom.Contato.Email = origTom.Contato.Email;
                }

                // No intermediary is ever sent, even when the source has one.
                destInf.IntermediarioServico = null;
            }

            return dest;
        }

        /// <summary>
        /// Copies the provider and protocol of a lot query. As with the lot, only CpfCnpj.Item is
        /// used, and it goes into Cnpj.
        /// </summary>
        public nfse_bravolin.ConsultarLoteRpsEnvio ConverteConsultarLoteRpsEnvio(ConsultarLoteRpsEnvio orig)
        {
            nfse_bravolin.ConsultarLoteRpsEnvio xml = new nfse_bravolin.ConsultarLoteRpsEnvio();
            xml.Prestador = new nfse_bravolin.tcIdentificacaoPrestador();
            xml.Prestador.Cnpj = orig.Prestador.CpfCnpj.Item;
            xml.Prestador.InscricaoMunicipal = orig.Prestador.InscricaoMunicipal;
            xml.Protocolo = orig.Protocolo;

            return xml;
        }

        /// <summary>
        /// Copies the provider and the RPS number, series and type for a single-note query.
        /// </summary>
        public nfse_bravolin.ConsultarNfseRpsEnvio ConverteConsultarNfseRpsEnvio(ConsultarNfseRpsEnvio orig)
        {
            nfse_bravolin.ConsultarNfseRpsEnvio xml = new nfse_bravolin.ConsultarNfseRpsEnvio();
            xml.Prestador = new nfse_bravolin.tcIdentificacaoPrestador();
            xml.Prestador.Cnpj = orig.Prestador.CpfCnpj.Item;
            xml.Prestador.InscricaoMunicipal = orig.Prestador.InscricaoMunicipal;

            xml.IdentificacaoRps = new nfse_bravolin.tcIdentificacaoRps();
            xml.IdentificacaoRps.Numero = orig.IdentificacaoRps.Numero;
            xml.IdentificacaoRps.Serie = orig.IdentificacaoRps.Serie;
            xml.IdentificacaoRps.Tipo = orig.IdentificacaoRps.Tipo;

            return xml;
        }

        /// <summary>
        /// Maps a service reply whose Item is either a message list or a complete note into the
        /// generic response. The choice is made by the exact runtime type, so a subclass or any
        /// other type leaves dest.Item null. A null orig.Item throws.
        /// </summary>
        public ConsultarNfseRpsResposta ConverteConsultarNfseRpsResposta(nfse_bravolin.ConsultarNfseRpsResposta orig)
        {
            ConsultarNfseRpsResposta dest = new ConsultarNfseRpsResposta();

            // Both checks run in turn, but Item can match at most one type, so at most one branch
            // fills dest.Item.
            if (orig.Item.GetType() == typeof(nfse_bravolin.ListaMensagemRetorno))
            {
                dest.Item = new ListaMensagemRetorno();
                ConverteListaMensagemRetorno((nfse_bravolin.ListaMensagemRetorno)orig.Item, (ListaMensagemRetorno)dest.Item);
            }
            if (orig.Item.GetType() == typeof(nfse_bravolin.tcCompNfse))
            {
                tcCompNfse tcComp = new tcCompNfse();
                tcComp.Nfse = new tcNfse();
                tcComp.Nfse.InfNfse = new tcInfNfse();
                nfse_bravolin.tcInfNfse infNfseOrig = ((nfse_bravolin.tcCompNfse)orig.Item).Nfse.InfNfse;
                tcInfNfse infNfseDest = tcComp.Nfse.InfNfse;

                ConverteNfse(infNfseOrig, infNfseDest);

                dest.Item = tcComp;
            }

            return dest;
        }

        /// <summary>
        /// Only the range's initial note number is carried into NumeroNfse, and the final number
        /// isn't used.
        /// </summary>
        public nfse_bravolin.ConsultarNfseEnvio ConverteConsultarNfseEnvio(ConsultarNfseFaixaEnvio orig)
        {
            nfse_bravolin.ConsultarNfseEnvio dest = new nfse_bravolin.ConsultarNfseEnvio();

            dest.Prestador = new nfse_bravolin.tcIdentificacaoPrestador();
            dest.Prestador.Cnpj = orig.Prestador.CpfCnpj.Item;
            dest.Prestador.InscricaoMunicipal = orig.Prestador.InscricaoMunicipal;
            dest.NumeroNfse = orig.Faixa.NumeroNfseInicial;
            dest.PeriodoEmissao = new nfse_bravolin.ConsultarNfseEnvioPeriodoEmissao();
            dest.PeriodoEmissao.DataInicial = DateTime.Now;
            dest.PeriodoEmissao.DataFinal = DateTime.Now;

            return dest;
        }

        /// <summary>
        /// Copies the note identification of a cancellation. CpfCnpj.Item goes into Cnpj, and the
        /// cancellation code is sent as its ToString text.
        /// </summary>
        public nfse_bravolin.CancelarNfseEnvio ConverteCancelarNfseEnvio(CancelarNfseEnvio orig)
        {
            nfse_bravolin.CancelarNfseEnvio dest = new nfse_bravolin.CancelarNfseEnvio();

            dest.Pedido = new nfse_bravolin.tcPedidoCancelamento();
            dest.Pedido.InfPedidoCancelamento = new nfse_bravolin.tcInfPedidoCancelamento();
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse = new nfse_bravolin.tcIdentificacaoNfse();
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Cnpj = orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item;
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal = orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal;
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero;
            dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio = orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio;
            dest.Pedido.InfPedidoCancelamento.CodigoCancelamento = orig.Pedido.InfPedidoCancelamento.CodigoCancelamento.ToString();

            return dest;
        }

        /// <summary>
        /// An absent or empty list returns early and leaves dest.MensagemRetorno untouched, so a
        /// new dest keeps it null. Otherwise each message's Codigo, Mensagem and Correcao are
        /// copied one by one.
        /// </summary>
        private void ConverteListaMensagemRetorno(nfse_bravolin.ListaMensagemRetorno orig, ListaMensagemRetorno dest)
        {
            if (orig.MensagemRetorno == null || orig.MensagemRetorno.Length == 0)
                return;

            dest.MensagemRetorno = new tcMensagemRetorno[orig.MensagemRetorno.Length];
            for (int i = 0; i < orig.MensagemRetorno.Length; i++)
            {
                dest.MensagemRetorno[i] = new tcMensagemRetorno();
                dest.MensagemRetorno[i].Codigo = orig.MensagemRetorno[i].Codigo;
                dest.MensagemRetorno[i].Mensagem = orig.MensagemRetorno[i].Mensagem;
                dest.MensagemRetorno[i].Correcao = orig.MensagemRetorno[i].Correcao;
            }
        }

        private void ConverteListaMensagemRetornoLote(nfse_bravolin.ListaMensagemRetornoLote orig, ListaMensagemRetornoLote dest)
        {
            if (orig.MensagemRetorno == null || orig.MensagemRetorno.Length == 0)
                return;

            dest.MensagemRetorno = new tcMensagemRetornoLote[orig.MensagemRetorno.Length];
            for (int i = 0; i < orig.MensagemRetorno.Length; i++)
            {
                dest.MensagemRetorno[i] = new tcMensagemRetornoLote();
                dest.MensagemRetorno[i].IdentificacaoRps = new tcIdentificacaoRps();
                dest.MensagemRetorno[i].IdentificacaoRps.Numero = orig.MensagemRetorno[i].IdentificacaoRps.Numero;
                dest.MensagemRetorno[i].IdentificacaoRps.Serie = orig.MensagemRetorno[i].IdentificacaoRps.Serie;
                dest.MensagemRetorno[i].IdentificacaoRps.Tipo = orig.MensagemRetorno[i].IdentificacaoRps.Tipo;
                dest.MensagemRetorno[i].Codigo = orig.MensagemRetorno[i].Codigo;
                dest.MensagemRetorno[i].Mensagem = orig.MensagemRetorno[i].Mensagem;
            }
        }

        /// <summary>
        /// Fills a generic note from a service note. Values, addresses, parties and the operation
        /// type are mapped, while several optional flags are fixed as absent. A null
        /// PrestadorServico, TomadorServico, IntermediarioServico or OrgaoGerador just leaves the
        /// matching target part unset. Servico is required below.
        /// </summary>
        private void ConverteNfse(nfse_bravolin.tcInfNfse nfseOrig, tcInfNfse nfseDest)
        {
            nfseDest.Id = nfseOrig.Id;
            nfseDest.Numero = nfseOrig.Numero;
            nfseDest.CodigoVerificacao = nfseOrig.CodigoVerificacao;
            nfseDest.DataEmissao = nfseOrig.DataEmissao;
            nfseDest.NfseSubstituida = null;
            nfseDest.OutrasInformacoes = null;

            if (nfseOrig.Servico != null && nfseOrig.Servico.Valores != null)
            {
                nfseDest.ValoresNfse = new tcValoresNfse();
                nfseDest.ValoresNfse.BaseCalculoSpecified = false;
                nfseDest.ValoresNfse.AliquotaSpecified = false;
                nfseDest.ValoresNfse.ValorIssSpecified = false;
                // The net value is recomputed as ValorServicos minus each specified PIS, COFINS,
                // INSS, IR and CSLL. For example, 1000 with PIS 6.5 and COFINS 30 gives 963.5.
                // Withheld ISS and discounts aren't subtracted here.
                nfseDest.ValoresNfse.ValorLiquidoNfse = nfseOrig.Servico.Valores.ValorServicos
                    - (nfseOrig.Servico.Valores.ValorPisSpecified ? nfseOrig.Servico.Valores.ValorPis : 0)
                    - (nfseOrig.Servico.Valores.ValorCofinsSpecified ? nfseOrig.Servico.Valores.ValorCofins : 0)
                    - (nfseOrig.Servico.Valores.ValorInssSpecified ? nfseOrig.Servico.Valores.ValorInss : 0)
                    - (nfseOrig.Servico.Valores.ValorIrSpecified ? nfseOrig.Servico.Valores.ValorIr : 0)
                    - (nfseOrig.Servico.Valores.ValorCsllSpecified ? nfseOrig.Servico.Valores.ValorCsll : 0);
            }
            nfseDest.ValorCreditoSpecified = false;

            if (nfseOrig.PrestadorServico != null && nfseOrig.PrestadorServico.Endereco != null)
            {
                nfseDest.EnderecoPrestadorServico = new tcEndereco();
                nfseDest.EnderecoPrestadorServico.Endereco = nfseOrig.PrestadorServico.Endereco.Endereco;
                nfseDest.EnderecoPrestadorServico.Numero = nfseOrig.PrestadorServico.Endereco.Numero;
                nfseDest.EnderecoPrestadorServico.Complemento = nfseOrig.PrestadorServico.Endereco.Complemento;
                nfseDest.EnderecoPrestadorServico.Bairro = nfseOrig.PrestadorServico.Endereco.Bairro;
                nfseDest.EnderecoPrestadorServico.CodigoMunicipioSpecified = nfseOrig.PrestadorServico.Endereco.CodigoMunicipioSpecified;
                nfseDest.EnderecoPrestadorServico.CodigoMunicipio = nfseOrig.PrestadorServico.Endereco.CodigoMunicipio;
                nfseDest.EnderecoPrestadorServico.Uf = nfseOrig.PrestadorServico.Endereco.Uf;
                nfseDest.EnderecoPrestadorServico.CodigoPaisSpecified = false;
                // Cep becomes text through ToString, because the target address holds it as a
                // string.
                nfseDest.EnderecoPrestadorServico.Cep = nfseOrig.PrestadorServico.Endereco.Cep.ToString();
            }
            if (nfseOrig.OrgaoGerador != null)
            {
                nfseDest.OrgaoGerador = new tcIdentificacaoOrgaoGerador();
                nfseDest.OrgaoGerador.CodigoMunicipio = nfseOrig.OrgaoGerador.CodigoMunicipio;
                nfseDest.OrgaoGerador.Uf = nfseOrig.OrgaoGerador.Uf;
            }

            nfseDest.DeclaracaoPrestacaoServico = new tcDeclaracaoPrestacaoServico();
            nfseDest.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico = new tcInfDeclaracaoPrestacaoServico();

            tcInfDeclaracaoPrestacaoServico infDestino = nfseDest.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico;
            // The RPS part always exists, even when the source has no IdentificacaoRps, with a
            // fixed Status and no substituted RPS.
            infDestino.Rps = new tcInfRps();

            if (nfseOrig.IdentificacaoRps != null)
            {
                infDestino.Rps.IdentificacaoRps = new tcIdentificacaoRps();
                infDestino.Rps.IdentificacaoRps.Numero = nfseOrig.IdentificacaoRps.Numero;
                infDestino.Rps.IdentificacaoRps.Serie = nfseOrig.IdentificacaoRps.Serie;
                infDestino.Rps.IdentificacaoRps.Tipo = nfseOrig.IdentificacaoRps.Tipo;
            }

            infDestino.Rps.DataEmissao = nfseOrig.DataEmissaoRps;
            infDestino.Rps.Status = 1;
            infDestino.Rps.RpsSubstituido = null;

            infDestino.Competencia = nfseOrig.Competencia;

            infDestino.Servico = new tcDadosServico();
            nfse_bravolin.tcDadosServico servOrigin = nfseOrig.Servico;
            tcDadosServico servDestino = infDestino.Servico;
            // From here Servico is read without a null check, so a note without Servico throws.
            // Only ValorServicos and IssRetido carry over, and every other value is marked absent.
            if (servOrigin.Valores != null)
            {
                infDestino.Servico.Valores = new tcValoresDeclaracaoServico();
                nfse_bravolin.tcValores valOrigin = servOrigin.Valores;
                tcValoresDeclaracaoServico valDestino = servDestino.Valores;

                valDestino.ValorServicos = valOrigin.ValorServicos;

                valDestino.ValorDeducoesSpecified = false;
                valDestino.ValorPisSpecified = false;
                valDestino.ValorCofinsSpecified = false;
                valDestino.ValorInssSpecified = false;
                valDestino.ValorIrSpecified = false;
                valDestino.ValorCsllSpecified = false;
                valDestino.OutrasRetencoesSpecified = false;
                valDestino.ValorIssSpecified = false;
                valDestino.AliquotaSpecified = false;
                valDestino.DescontoIncondicionadoSpecified = false;
                valDestino.DescontoCondicionadoSpecified = false;

                servDestino.IssRetido = servOrigin.Valores.IssRetido;
            }
            servDestino.ResponsavelRetencaoSpecified = false;
            servDestino.ItemListaServico = servOrigin.ItemListaServico;
            servDestino.CodigoCnaeSpecified = servOrigin.CodigoCnaeSpecified;
            servDestino.CodigoCnae = servOrigin.CodigoCnae;
            servDestino.CodigoTributacaoMunicipio = servOrigin.CodigoTributacaoMunicipio;
            servDestino.Discriminacao = servOrigin.Discriminacao;
            servDestino.CodigoMunicipio = servOrigin.CodigoMunicipio;
            servDestino.CodigoPais = "1058";

            // NaturezaOperacao 1 or 2 gives ExigibilidadeISS 1, 3 gives 3, 4 gives 5, 5 gives 6
            // and 6 gives 7, and other values leave the default. Because sending maps 1 and 4 both
            // to 1, an RPS sent with ExigibilidadeISS 4 comes back as 1.
            switch (nfseOrig.NaturezaOperacao)
            {
                case 1:
                case 2:
                    servDestino.ExigibilidadeISS = 1;
                    break;

                case 3:
                    servDestino.ExigibilidadeISS = 3;
                    break;

                case 4:
                    servDestino.ExigibilidadeISS = 5;
                    break;

                case 5:
                    servDestino.ExigibilidadeISS = 6;
                    break;

                case 6:
                    servDestino.ExigibilidadeISS = 7;
                    break;
            }

            servDestino.MunicipioIncidenciaSpecified = false;
            servDestino.NumeroProcesso = null;

            // The provider is always recorded as a CNPJ, taken from IdentificacaoPrestador. This
            // requires that object whenever PrestadorServico exists.
            if (nfseOrig.PrestadorServico != null)
            {
                infDestino.Prestador = new tcIdentificacaoPrestador();
                infDestino.Prestador.CpfCnpj = new tcCpfCnpj();
                infDestino.Prestador.CpfCnpj.ItemElementName = ItemChoiceType.Cnpj;
                infDestino.Prestador.CpfCnpj.Item = nfseOrig.PrestadorServico.IdentificacaoPrestador.Cnpj;
                infDestino.Prestador.InscricaoMunicipal = nfseOrig.PrestadorServico.IdentificacaoPrestador.InscricaoMunicipal;
            }

            // When a taker exists, its IdentificacaoTomador and CpfCnpj are read without checks,
            // and only a CNPJ choice stays Cnpj, with all others becoming Cpf. The address and
            // contact are copied only when present.
            if (nfseOrig.TomadorServico != null)
            {
                infDestino.Tomador = new tcDadosTomador();
                infDestino.Tomador.IdentificacaoTomador = new tcIdentificacaoTomador();
                infDestino.Tomador.IdentificacaoTomador.CpfCnpj = new tcCpfCnpj();
                infDestino.Tomador.IdentificacaoTomador.CpfCnpj.ItemElementName = nfseOrig.TomadorServico.IdentificacaoTomador.CpfCnpj.ItemElementName == nfse_bravolin.ItemChoiceType1.Cnpj ? ItemChoiceType.Cnpj : ItemChoiceType.Cpf;
                infDestino.Tomador.IdentificacaoTomador.CpfCnpj.Item = nfseOrig.TomadorServico.IdentificacaoTomador.CpfCnpj.Item;
                infDestino.Tomador.IdentificacaoTomador.InscricaoMunicipal = nfseOrig.TomadorServico.IdentificacaoTomador.InscricaoMunicipal;
                infDestino.Tomador.RazaoSocial = nfseOrig.TomadorServico.RazaoSocial;

                if (nfseOrig.TomadorServico.Endereco != null)
                {
                    infDestino.Tomador.Endereco = new tcEndereco();
                    infDestino.Tomador.Endereco.Endereco = nfseOrig.TomadorServico.Endereco.Endereco;
                    infDestino.Tomador.Endereco.Numero = nfseOrig.TomadorServico.Endereco.Numero;
                    infDestino.Tomador.Endereco.Complemento = nfseOrig.TomadorServico.Endereco.Complemento;
                    infDestino.Tomador.Endereco.Bairro = nfseOrig.TomadorServico.Endereco.Bairro;
                    infDestino.Tomador.Endereco.CodigoMunicipioSpecified = nfseOrig.TomadorServico.Endereco.CodigoMunicipioSpecified;
                    infDestino.Tomador.Endereco.CodigoMunicipio = nfseOrig.TomadorServico.Endereco.CodigoMunicipio;
                    infDestino.Tomador.Endereco.Uf = nfseOrig.TomadorServico.Endereco.Uf;
                    infDestino.Tomador.Endereco.CodigoPaisSpecified = false;
                    infDestino.Tomador.Endereco.Cep = nfseOrig.TomadorServico.Endereco.Cep.ToString();
                }

                if (nfseOrig.TomadorServico.Contato != null)
                {
                    infDestino.Tomador.Contato = new tcContato();
                    infDestino.Tomador.Contato.Email = nfseOrig.TomadorServico.Contato.Email;
                    infDestino.Tomador.Contato.Telefone = nfseOrig.TomadorServico.Contato.Telefone;
                }
            }

            // The intermediary's document follows the same CNPJ-or-CPF rule as the taker's.
            if (nfseOrig.IntermediarioServico != null)
            {
                infDestino.Intermediario = new tcDadosIntermediario();
                infDestino.Intermediario.IdentificacaoIntermediario = new tcIdentificacaoIntermediario();
                infDestino.Intermediario.IdentificacaoIntermediario.CpfCnpj = new tcCpfCnpj();
                infDestino.Intermediario.IdentificacaoIntermediario.CpfCnpj.ItemElementName = nfseOrig.IntermediarioServico.CpfCnpj.ItemElementName == nfse_bravolin.ItemChoiceType1.Cnpj ? ItemChoiceType.Cnpj : ItemChoiceType.Cpf;
                infDestino.Intermediario.IdentificacaoIntermediario.CpfCnpj.Item = nfseOrig.IntermediarioServico.CpfCnpj.Item;
                infDestino.Intermediario.IdentificacaoIntermediario.InscricaoMunicipal = nfseOrig.IntermediarioServico.InscricaoMunicipal;
                infDestino.Intermediario.RazaoSocial = nfseOrig.IntermediarioServico.RazaoSocial;
            }

            infDestino.ConstrucaoCivil = null;
            infDestino.RegimeEspecialTributacaoSpecified = false;
            infDestino.OptanteSimplesNacional = nfseOrig.OptanteSimplesNacional;
            // This is the reverse of the send-side mapping, where IncentivoFiscal filled
            // IncentivadorCultural.
            infDestino.IncentivoFiscal = nfseOrig.IncentivadorCultural;
        }

        #endregion
    }
}
