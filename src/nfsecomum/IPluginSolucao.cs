/*
 * The integrator first asks the plug-in for its production and homologation addresses. It then
 * calls one operation with the envelope, the chosen address and a certificate, which may be null,
 * and reads the reply back from the ref string.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using nfsetipos;

namespace nfsecomum
{
    /// <summary>
    /// What the integrator calls on each city's plug-in. Every operation writes its reply, in the
    /// national schema, to resposta.
    /// </summary>
    public interface IPluginSolucao
    {
        /// <summary>
        /// Fills both strings in place; Programa uses them only when no URL argument was given.
        /// </summary>
        void RetornaURLs(ref string producao, ref string homologacao);

        void BeltaroEnviarLoteRps(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);

        /// <summary>
        /// Programa calls this with tentativas 1 and intervalo 0.
        /// </summary>
        void BeltaroEnviarLoteRpsSincrono(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, int tentativas, int intervalo, ref string resposta);

        void BeltaroConsultarLoteRps(BeltaroConsultarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);

        void BeltaroConsultarNfseRps(BeltaroConsultarNfseRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);

        void BeltaroConsultarNfse(BeltaroConsultarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta);

        void BeltaroCancelarNfse(BeltaroCancelarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
    }
}
