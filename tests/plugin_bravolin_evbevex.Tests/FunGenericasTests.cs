/*
 * Unit tests for the static helpers in FunGenericas. They cover per-company integrator settings,
 * reading the configurator key and RPS complements from the example batch, rebuilding a CompNfse
 * from a city reply, and small string and number helpers. The assertions expect Empresa to have
 * the numeroNotaPrefeitura setting on and OutraEmpresa to have it off.
 */
using Funcoes;
using nfsetipos;
using Xunit;

namespace plugin_bravolin_evbevex.Tests
{
    public class FunGenericasTests
    {
        const string Empresa = "11222333000181", OutraEmpresa = "99888777000166";

        const string RespostaDaCidade = "<ConsultarNfseRpsResposta><CompNfse><Nfse><InfNfse><Numero>201400000123</Numero><CodigoVerificacao>AB12</CodigoVerificacao>"
            + "<DataEmissao>2014-03-05T10:20</DataEmissao><IdentificacaoRps><Numero>7</Numero><Serie>A</Serie><Tipo>1</Tipo></IdentificacaoRps>"
            + "<DataEmissaoRps>2014-03-04</DataEmissaoRps><OptanteSimplesNacional>1</OptanteSimplesNacional><Competencia>2014-03-01</Competencia></InfNfse></Nfse></CompNfse></ConsultarNfseRpsResposta>";

        [Fact]
        public void ConfiguracaoDaEmpresaNoIntegrador()
        {
            Assert.True(FunGenericas.CarregaParamNumeroNotaPrefeitura(Empresa));
            Assert.False(FunGenericas.CarregaParamNumeroNotaPrefeitura(OutraEmpresa));
            Assert.Equal("s", FunGenericas.CarregaTagIntegrador_nfse(Empresa, "numeroNotaPrefeitura"));
            // A tag that is not configured gives an empty string, not null.
            Assert.Equal("", FunGenericas.CarregaTagIntegrador_nfse(Empresa, "outraTag"));
        }

        [Fact]
        public void ComplementosDoLoteEDoRps()
        {
            BeltaroEnviarLoteRpsEnvio envio = Apoio.Exemplo<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps");
            Assert.Equal("CFG-0001", FunGenericas.BuscaChaveConfigurador(envio));
            // The complement is looked up by name, RPS number "1" and series "A". Changing the
            // last argument to 2 gives an empty string instead of the value.
            Assert.Equal("Pedido 123", FunGenericas.BuscaCampoComplementoRps(envio, "OBSERVACAO", "1", "A", 1));
            Assert.Equal("", FunGenericas.BuscaCampoComplementoRps(envio, "Observacao", "1", "A", 2));
            // Once the lot complement is removed, the key lookup must still return an empty
            // string.
            envio.ComplementoLote = null;
            Assert.Equal("", FunGenericas.BuscaChaveConfigurador(envio));
        }

        [Fact]
        public void MontaCompNfseDaRespostaDaCidade()
        {
            // Without a company, the number and DataEmissao keep their text. The RPS
            // identification moves under
            // DeclaracaoPrestacaoServico/InfDeclaracaoPrestacaoServico/Rps, with its date widened
            // to 2014-03-04T00:00:00 and Status 1 added; the space before Status is part of the
            // expected text.
            Assert.Equal("<CompNfse><Nfse><InfNfse><Numero>201400000123</Numero><CodigoVerificacao>AB12</CodigoVerificacao><DataEmissao>2014-03-05T10:20</DataEmissao>"
                + "<DeclaracaoPrestacaoServico><InfDeclaracaoPrestacaoServico><Rps><IdentificacaoRps><Numero>7</Numero><Serie>A</Serie><Tipo>1</Tipo></IdentificacaoRps>"
                + "<DataEmissao>2014-03-04T00:00:00</DataEmissao> <Status>1</Status></Rps></InfDeclaracaoPrestacaoServico></DeclaracaoPrestacaoServico></InfNfse></Nfse></CompNfse>",
                FunGenericas.MontaCompNfse(RespostaDaCidade));

            // For Empresa, the number keeps its year prefix, seconds are added to DataEmissao
            // (10:20 becomes 10:20:00), and Competencia, OptanteSimplesNacional and
            // IncentivoFiscal 2 are filled in; for OutraEmpresa, the number shrinks to 123.
            string daEmpresa = FunGenericas.MontaCompNfse(RespostaDaCidade, Empresa);
            Assert.Contains("<Numero>201400000123</Numero><CodigoVerificacao>AB12</CodigoVerificacao><DataEmissao>2014-03-05T10:20:00</DataEmissao>", daEmpresa);
            Assert.Contains("<Competencia>2014-03-01T00:00:00</Competencia><OptanteSimplesNacional>1</OptanteSimplesNacional><IncentivoFiscal>2</IncentivoFiscal>", daEmpresa);
            Assert.StartsWith("<CompNfse><Nfse><InfNfse><Numero>123</Numero>", FunGenericas.MontaCompNfse(RespostaDaCidade, OutraEmpresa));
        }

        [Fact]
        public void FuncoesDeValores()
        {
            Assert.Equal("ABC", FunGenericas.AlfaTamanhoMax("ABCDE", 3));
            Assert.Equal("AB", FunGenericas.AlfaTamanhoMax("AB", 3));
            // A rate of 2.50 from 1000 and 25 matches 25 × 100 / 1000; zero inputs must give 0
            // rather than fail on the division.
            Assert.Equal(2.50m, FunGenericas.calculaAliquota(1000, 25));
            Assert.Equal(0m, FunGenericas.calculaAliquota(0, 0));
            Assert.Equal("123456", FunGenericas.SoNumero("12.345-6"));
            // In these cases the twelve-digit number loses its year and zero padding (201400000123
            // gives 123), and the short "015" loses only its leading zero.
            Assert.Equal("123", FunGenericas.retornaNumeroNfse("201400000123"));
            Assert.Equal("15", FunGenericas.retornaNumeroNfse("015"));
            // Each line break becomes a space, and one more space ends the result: "a\nb" gives "a
            // b ".
            Assert.Equal("a b ", FunGenericas.retiraQuebraLinha("a\nb"));
        }
    }
}
