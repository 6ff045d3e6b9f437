/*
 * Runs one operation of the bravolin plug-in from the command line and prints the plug-in's reply
 * to standard output. It reads the request file into the envelope type that matches the operation
 * name. The service address is an explicit argument if one is given, otherwise the plug-in's
 * production or homologation URL chosen by the envelope's Ambiente. An optional PFX certificate is
 * also loaded. Each operation is wrapped in a closure, and the closure runs only after the working
 * directory has moved to the program's folder. Exit code 2 means a wrong argument count, 1 means
 * any exception and 0 means success.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using Funcoes;
using nfsecomum;
using nfsetipos;

namespace integrador_nfse
{
    /// <summary>
    /// The shortest start, in the place of the integrator that loads plug-ins: creates the plug-in,
    /// runs one of its operations on a request file and writes the reply to standard output.
    /// </summary>
    public static class Programa
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || args.Length > 5)
            {
                Console.Error.WriteLine("Uso: integrador_nfse <operação> <requisição.xml> [url] [certificado.pfx senha]");
                return 2;
            }
            try
            {
                IPluginSolucao plugin = new plugins.plugin_bravolin_evbevex();
                // resposta is captured by the closures below and filled through ref, so
                // Console.WriteLine prints the value the plug-in wrote once chamada has run.
                string producao = "", homologacao = "", resposta = "";
                plugin.RetornaURLs(ref producao, ref homologacao);

                // An odd count (3 or 5) puts a URL at args[2]. With 4 arguments the PFX path and
                // password are args[2] and args[3]; with 5 they are args[3] and args[4].
                string url = args.Length % 2 == 1 ? args[2] : null;
                // An explicit URL always wins. Otherwise only the exact string "p" selects
                // production, so "P", an empty Ambiente or a missing one all resolve to
                // homologation.
                Func<string, string> endereco = ambiente => url ?? (ambiente == "p" ? producao : homologacao);
                X509Certificate2 certificado = args.Length >= 4 ? new X509Certificate2(args[args.Length - 2], args[args.Length - 1]) : null;

                // The request file is read and the certificate loaded before the directory change
                // below, so relative paths on the command line resolve against the caller's
                // directory. Only the plug-in call itself runs in the program's folder.
                Action chamada;
                switch (args[0])
                {
                    case "EnviarLoteRps":
                        BeltaroEnviarLoteRpsEnvio lote = Le<BeltaroEnviarLoteRpsEnvio>(args[1]);
                        chamada = () => plugin.BeltaroEnviarLoteRps(lote, endereco(lote.Ambiente), certificado, ref resposta);
                        break;
                    case "EnviarLoteRpsSincrono":
                        BeltaroEnviarLoteRpsEnvio loteSincrono = Le<BeltaroEnviarLoteRpsEnvio>(args[1]);
                        chamada = () => plugin.BeltaroEnviarLoteRpsSincrono(loteSincrono, endereco(loteSincrono.Ambiente), certificado, 1, 0, ref resposta);
                        break;
                    case "ConsultarLoteRps":
                        BeltaroConsultarLoteRpsEnvio consultaLote = Le<BeltaroConsultarLoteRpsEnvio>(args[1]);
                        chamada = () => plugin.BeltaroConsultarLoteRps(consultaLote, endereco(consultaLote.Ambiente), certificado, ref resposta);
                        break;
                    case "ConsultarNfseRps":
                        BeltaroConsultarNfseRpsEnvio consultaRps = Le<BeltaroConsultarNfseRpsEnvio>(args[1]);
                        chamada = () => plugin.BeltaroConsultarNfseRps(consultaRps, endereco(consultaRps.Ambiente), certificado, ref resposta);
                        break;
                    case "ConsultarNfse":
                        BeltaroConsultarNfseEnvio consulta = Le<BeltaroConsultarNfseEnvio>(args[1]);
                        chamada = () => plugin.BeltaroConsultarNfse(consulta, endereco(consulta.Ambiente), certificado, ref resposta);
                        break;
                    case "CancelarNfse":
                        BeltaroCancelarNfseEnvio cancelamento = Le<BeltaroCancelarNfseEnvio>(args[1]);
                        chamada = () => plugin.BeltaroCancelarNfse(cancelamento, endereco(cancelamento.Ambiente), certificado, ref resposta);
                        break;
                    default:
                        // This is caught below like any other failure, so an unknown operation
                        // exits with 1, not the usage code 2.
                        throw new ArgumentException("Operação desconhecida: " + args[0]);
                }

                // Like the integrator, the plug-in runs in the program's folder, where FunGenericas
                // reads integrador_nfse.xml and the log is written.
                Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
                chamada();
                Console.WriteLine(resposta);
                return 0;
            }
            catch (Exception ex)
            {
                string mensagem = ex.InnerException == null ? ex.Message : ex.Message + " " + ex.InnerException.Message;
                Console.Error.WriteLine("Erro: " + FunGenericas.retiraQuebraLinha(mensagem).Trim());
                return 1;
            }
        }

        /// <summary>
        /// Deserializes the whole file as T. If the root element's name or namespace does not match
        /// T's XmlRoot, Deserialize throws, and Main turns that into exit code 1. The reader is
        /// disposed before the method returns.
        /// </summary>
        private static T Le<T>(string arquivo)
        {
            using (StreamReader leitor = new StreamReader(arquivo))
                return (T)new XmlSerializer(typeof(T)).Deserialize(leitor);
        }
    }
}
