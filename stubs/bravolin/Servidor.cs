// Stand-in for the city's NFS-e web service (BravoLin, nfse.evbevex.rs.gov.br), which can't be
// reached from here. It is not the city's code: it answers the SOAP calls of the plug-in's proxies
// on 127.0.0.1, keeps what it receives in memory while it runs and computes every reply from the
// requests, written as the plug-in's parsing shows the city writes them.
// Start: mono bravolin.exe <porta>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace bravolin
{
    public class Servidor
    {
        private const string II = "urn:BravoLin";

        private class Nota
        {
            public string Cnpj, Rps, Numero, CodigoVerificacao, DataEmissao, Protocolo;
            public XmlElement InfRps;
            public bool Cancelada;
        }

        private readonly HttpListener ouvinte = new HttpListener();
        private readonly List<Nota> notas = new List<Nota>();
        private int sequencia, protocolos;

        public static void Main(string[] args)
        {
            Servidor servidor = new Servidor(int.Parse(args[0]));
            Console.WriteLine("Serviço BravoLin (stand-in) em http://127.0.0.1:" + args[0] + "/webservice/index/producao e /webservice/index/homologacao");
            servidor.Atende();
        }

        public Servidor(int porta)
        {
            ouvinte.Prefixes.Add("http://127.0.0.1:" + porta + "/webservice/index/");
            ouvinte.Start();
        }

        /// <summary>
        /// Answers one call at a time, while the process runs.
        /// </summary>
        public void Atende()
        {
            while (true)
            {
                HttpListenerContext contexto = ouvinte.GetContext();
                string caminho = contexto.Request.Url.AbsolutePath;
                string resposta;
                try
                {
                    if (!caminho.EndsWith("/producao") && !caminho.EndsWith("/homologacao"))
                        throw new FileNotFoundException("Caminho desconhecido: " + caminho);
                    resposta = Soap(new StreamReader(contexto.Request.InputStream, Encoding.UTF8).ReadToEnd());
                }
                catch (Exception ex)
                {
                    // Failures go back as the bare exception message with status 404 or 500, not
                    // as a SOAP Fault envelope; under SOAP 1.1 over HTTP, a service reports a
                    // fault with status 500 and a Fault element in the body.
                    contexto.Response.StatusCode = ex is FileNotFoundException ? 404 : 500;
                    resposta = ex.Message;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(resposta);
                contexto.Response.ContentType = "text/xml; charset=utf-8";
                contexto.Response.ContentLength64 = bytes.Length;
                contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
                contexto.Response.Close();
            }
        }

        private string Soap(string corpo)
        {
            XmlDocument envelope = new XmlDocument();
            envelope.LoadXml(corpo);
            XmlNode chamada = envelope.SelectSingleNode("/*/*[local-name()='Body']/*");
            XmlDocument requisicao = new XmlDocument();
            requisicao.LoadXml(chamada.InnerText);

            switch (chamada.LocalName)
            {
                case "RecepcionarLoteRps":
                    return Envelope(chamada.LocalName, RecepcionarLoteRps(requisicao));
                case "ConsultarLoteRps":
                    return Envelope(chamada.LocalName, ConsultarLoteRps(requisicao));
                case "ConsultarNfsePorRps":
                    return Envelope(chamada.LocalName, ConsultarNfsePorRps(requisicao));
                case "CancelarNfse":
                    return Envelope(chamada.LocalName, CancelarNfse(requisicao));
                default:
                    throw new InvalidOperationException("Operação desconhecida: " + chamada.LocalName);
            }
        }

        /// <summary>
        /// The SOAP reply that carries the reply text of an operation.
        /// </summary>
        public static string Envelope(string operacao, string texto)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><"
                + operacao + "Response xmlns=\"" + II + "\"><" + operacao + "Result>" + SecurityElement.Escape(texto) + "</" + operacao + "Result></"
                + operacao + "Response></soap:Body></soap:Envelope>";
        }

        private string RecepcionarLoteRps(XmlDocument req)
        {
            if (!AssinaturaValida(req))
                return Resposta("EnviarLoteRpsResposta", w => { E(w, "CodigoErro", "E01"); E(w, "MensagemErro", "Assinatura do lote inválida."); });

            string cnpj = Valor(req, "Cnpj");
            XmlNodeList listaRps = req.SelectNodes("//*[local-name()='InfRps']");
            if (int.Parse(Valor(req, "QuantidadeRps")) != listaRps.Count)
                return Mensagem("EnviarLoteRpsResposta", "E69", "Quantidade de RPS diferente da informada no lote.", "Informar em QuantidadeRps o número de RPS do lote.");
            foreach (XmlElement infRps in listaRps)
            {
                string rps = Rps(infRps);
                if (notas.Exists(n => n.Cnpj == cnpj && n.Rps == rps))
                    return Mensagem("EnviarLoteRpsResposta", "E10", "RPS " + rps + " já informado.", "Enviar cada RPS uma única vez.");
            }

            string protocolo = (++protocolos).ToString();
            string agora = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            foreach (XmlElement infRps in listaRps)
            {
                notas.Add(new Nota
                {
                    Cnpj = cnpj,
                    Rps = Rps(infRps),
                    Numero = DateTime.Now.Year + (++sequencia).ToString("D8"),
                    CodigoVerificacao = Guid.NewGuid().ToString("N").Substring(0, 9).ToUpper(),
                    DataEmissao = agora,
                    Protocolo = protocolo,
                    InfRps = infRps
                });
            }
            return Resposta("EnviarLoteRpsResposta", w => { E(w, "NumeroLote", Valor(req, "NumeroLote")); E(w, "DataRecebimento", agora); E(w, "Protocolo", protocolo); });
        }

        private string ConsultarLoteRps(XmlDocument req)
        {
            string protocolo = Valor(req, "Protocolo"), cnpj = Valor(req, "Cnpj");
            List<Nota> lote = notas.FindAll(n => n.Protocolo == protocolo && n.Cnpj == cnpj);
            if (lote.Count == 0)
                return Mensagem("ConsultarLoteRpsResposta", "E86", "Número do protocolo de recebimento do lote inexistente.", "Informar o protocolo recebido no envio do lote.");
            return Resposta("ConsultarLoteRpsResposta", w =>
            {
                w.WriteStartElement("ii", "ListaNfse", II);
                foreach (Nota nota in lote)
                    CompNfse(w, nota);
                w.WriteEndElement();
            });
        }

        private string ConsultarNfsePorRps(XmlDocument req)
        {
            string cnpj = Valor(req, "Cnpj"), rps = Rps(req);
            Nota nota = notas.Find(n => n.Cnpj == cnpj && n.Rps == rps);
            if (nota == null)
                return Mensagem("ConsultarNfseRpsResposta", "E92", "RPS " + rps + " não convertido em NFS-e.", "Consultar o RPS de um lote já processado.");
            return Resposta("ConsultarNfseRpsResposta", w => CompNfse(w, nota));
        }

        private string CancelarNfse(XmlDocument req)
        {
            if (!AssinaturaValida(req))
                return Mensagem("CancelarNfseResposta", "E01", "Assinatura do pedido de cancelamento inválida.", "Assinar o pedido com o certificado do prestador.");

            string numero = Valor(req, "Numero"), cnpj = Valor(req, "Cnpj");
            Nota nota = notas.Find(n => n.Numero == numero && n.Cnpj == cnpj && !n.Cancelada);
            if (nota == null)
                return Mensagem("CancelarNfseResposta", "E79", "NFS-e " + numero + " inexistente ou já cancelada.", "Informar o número de uma NFS-e ativa do prestador.");

            nota.Cancelada = true;
            return Resposta("CancelarNfseResposta", w =>
            {
                E(w, "Sucesso", "true");
                foreach (string nome in new[] { "Numero", "Cnpj", "InscricaoMunicipal", "CodigoMunicipio", "CodigoCancelamento" })
                    E(w, nome, Valor(req, nome));
                E(w, "DataHora", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"));
            });
        }

        /// <summary>
        /// The note with its number before the RPS identification, and the RPS's values as received.
        /// </summary>
        private static void CompNfse(XmlWriter w, Nota nota)
        {
            string dataRps = Valor(nota.InfRps, "DataEmissao").Substring(0, 10);
            w.WriteStartElement("ii", "CompNfse", II);
            w.WriteStartElement("ii", "Nfse", II);
            w.WriteStartElement("ii", "InfNfse", II);
            E(w, "Numero", nota.Numero);
            E(w, "CodigoVerificacao", nota.CodigoVerificacao);
            E(w, "DataEmissao", nota.DataEmissao);
            Copia(w, Elemento(nota.InfRps, "IdentificacaoRps"));
            E(w, "DataEmissaoRps", dataRps);
            Copia(w, Elemento(nota.InfRps, "NaturezaOperacao"));
            Copia(w, Elemento(nota.InfRps, "OptanteSimplesNacional"));
            Copia(w, Elemento(nota.InfRps, "IncentivadorCultural"));
            E(w, "Competencia", dataRps);
            Copia(w, Elemento(nota.InfRps, "Servico"));
            w.WriteEndElement();
            w.WriteEndElement();
            w.WriteEndElement();
        }

        private static string Resposta(string raiz, Action<XmlWriter> corpo)
        {
            StringBuilder texto = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(texto, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                w.WriteStartElement("ii", raiz, II);
                corpo(w);
                w.WriteEndElement();
            }
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + texto;
        }

        private static string Mensagem(string raiz, string codigo, string mensagem, string correcao)
        {
            return Resposta(raiz, w =>
            {
                w.WriteStartElement("ii", "ListaMensagemRetorno", II);
                w.WriteStartElement("ii", "MensagemRetorno", II);
                E(w, "Codigo", codigo);
                E(w, "Mensagem", mensagem);
                E(w, "Correcao", correcao);
                w.WriteEndElement();
                w.WriteEndElement();
            });
        }

        private static void E(XmlWriter w, string nome, string valor)
        {
            w.WriteElementString("ii", nome, II, valor);
        }

        /// <summary>
        /// Writes the element and its content again, each element under the ii prefix.
        /// </summary>
        private static void Copia(XmlWriter w, XmlNode no)
        {
            w.WriteStartElement("ii", no.LocalName, II);
            foreach (XmlNode filho in no.ChildNodes)
            {
                if (filho is XmlElement)
                    Copia(w, filho);
                else
                    w.WriteString(filho.Value);
            }
            w.WriteEndElement();
        }

        private static XmlNode Elemento(XmlNode no, string nome)
        {
            return no.SelectSingleNode(".//*[local-name()='" + nome + "']");
        }

        private static string Valor(XmlNode no, string nome)
        {
            XmlNode elemento = Elemento(no, nome);
            return elemento == null ? null : elemento.InnerText;
        }

        /// <summary>
        /// Numero/Serie/Tipo of the first IdentificacaoRps under the node.
        /// </summary>
        private static string Rps(XmlNode no)
        {
            XmlNode id = Elemento(no, "IdentificacaoRps");
            return Valor(id, "Numero") + "/" + Valor(id, "Serie") + "/" + Valor(id, "Tipo");
        }

        private static bool AssinaturaValida(XmlDocument doc)
        {
            foreach (XmlElement assinatura in doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl))
            {
                SignedXml signedXml = new SignedXml(doc);
                signedXml.LoadXml(assinatura);
                if (!signedXml.CheckSignature())
                    return false;
            }
            return true;
        }
    }
}
