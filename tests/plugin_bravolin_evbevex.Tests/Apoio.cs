/*
 * Shared fixtures for the plug-in tests. It deserializes example requests from the exemplos folder
 * beside the test binaries and opens the password-protected test certificate. It also gives each
 * test a city service on a free loopback port, either through Servico or through Ouvinte. Plugin
 * is one instance that all test classes share.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace plugin_bravolin_evbevex.Tests
{
    /// <summary>
    /// The README's example requests, the test certificate, and the city's service: the stand-in
    /// started in-process, or a listener that gives one fixed reply and keeps the request.
    /// </summary>
    static class Apoio
    {
        /// <summary>
        /// Example files and the certificate are read relative to the test output folder, so they
        /// must be copied there at build time.
        /// </summary>
        public static readonly string Pasta = AppDomain.CurrentDomain.BaseDirectory;

        public static readonly plugins.plugin_bravolin_evbevex Plugin = new plugins.plugin_bravolin_evbevex();

        public static T Exemplo<T>(string nome)
        {
            using (Stream arquivo = File.OpenRead(Path.Combine(Pasta, "exemplos", nome + ".xml")))
                return (T)new XmlSerializer(typeof(T)).Deserialize(arquivo);
        }

        public static X509Certificate2 Certificado()
        {
            return new X509Certificate2(Path.Combine(Pasta, "certificado.pfx"), "teste");
        }

        static int PortaLivre()
        {
            // Binding port 0 makes the system pick a free port; the listener is then stopped so
            // that HttpListener can take the same port.
            TcpListener escuta = new TcpListener(IPAddress.Loopback, 0);
            escuta.Start();
            int porta = ((IPEndPoint)escuta.LocalEndpoint).Port;
            escuta.Stop();
            return porta;
        }

        static string Url(int porta)
        {
            // The server accepts any path ending in /homologacao; the ?wsdl query is not part of
            // AbsolutePath, so it does not affect that check.
            return "http://127.0.0.1:" + porta + "/webservice/index/homologacao?wsdl";
        }

        /// <summary>
        /// A new stand-in of the city's service, with nothing received yet; returns its address.
        /// </summary>
        public static string Servico()
        {
            int porta = PortaLivre();
            bravolin.Servidor servidor = new bravolin.Servidor(porta);
            // A background thread keeps the endless Atende loop from holding the test process
            // open. Each call builds a new server, so stored notes, protocols and note numbers all
            // start from zero.
            new Thread(servidor.Atende) { IsBackground = true }.Start();
            return Url(porta);
        }

        public class Ouvinte
        {
            public readonly string Url;
            /// <summary>
            /// Set on the listener thread before the reply is written, so it holds the request once
            /// the plug-in call has returned.
            /// </summary>
            public string Requisicao;

            /// <summary>
            /// Answers one call with resposta as the reply text.
            /// </summary>
            public Ouvinte(string resposta)
            {
                int porta = PortaLivre();
                Url = Apoio.Url(porta);
                HttpListener escuta = new HttpListener();
                // The prefix is the port's root, so a request on any path is answered.
                escuta.Prefixes.Add("http://127.0.0.1:" + porta + "/");
                escuta.Start();
                new Thread(() =>
                {
                    HttpListenerContext contexto = escuta.GetContext();
                    XmlDocument envelope = new XmlDocument();
                    envelope.LoadXml(new StreamReader(contexto.Request.InputStream, Encoding.UTF8).ReadToEnd());
                    XmlNode chamada = envelope.SelectSingleNode("/*/*[local-name()='Body']/*");
                    // The wrapper's InnerText is the request XML that the proxy sent, with its
                    // escaping removed.
                    Requisicao = chamada.InnerText;
                    // The fixed text is wrapped in the server's envelope under the operation's
                    // name, so the proxy reads it as that operation's result.
                    byte[] bytes = Encoding.UTF8.GetBytes(bravolin.Servidor.Envelope(chamada.LocalName, resposta));
                    contexto.Response.ContentType = "text/xml; charset=utf-8";
                    contexto.Response.ContentLength64 = bytes.Length;
                    contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    contexto.Response.Close();
                }) { IsBackground = true }.Start();
            }
        }
    }
}
