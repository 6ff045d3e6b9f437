using System;

namespace nfsecomum
{
    public static class Rotinas
    {
        /// <summary>
        /// The reply for an operation that the city does not offer, e.g. "ConsultarNfse" gives a
        /// ConsultarNfseResposta with one MensagemRetorno.
        /// </summary>
        public static string OperacaoNaoImplementada(string operacao)
        {
            return @"<" + operacao + @"Resposta xmlns=""http://www.abrasf.org.br/nfse.xsd""><ListaMensagemRetorno><MensagemRetorno><Codigo>E99</Codigo><Mensagem>Operação " + operacao + " não implementada para este município</Mensagem><Correcao>Utilizar somente as operações oferecidas pelo município.</Correcao></MensagemRetorno></ListaMensagemRetorno></" + operacao + "Resposta>";
        }
    }
}
