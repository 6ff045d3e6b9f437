/*
 * Runs the program's entry point in-process and checks, through captured console streams, a
 * successful run with five arguments and a failing run with two.
 */
using System;
using System.IO;
using Xunit;

namespace plugin_bravolin_evbevex.Tests
{
    public class ProgramaTests
    {
        [Fact]
        public void ExecutaAOperacaoSobreOArquivoDeRequisicao()
        {
            StringWriter saida = new StringWriter(), erro = new StringWriter();
            Console.SetOut(saida);
            Console.SetError(erro);
            string exemplo = Path.Combine(Apoio.Pasta, "exemplos", "EnviarLoteRps.xml");

            Assert.Equal(0, integrador_nfse.Programa.Main(new[] { "EnviarLoteRps", exemplo, Apoio.Servico(), Path.Combine(Apoio.Pasta, "certificado.pfx"), "teste" }));
            Assert.Contains("<Protocolo>1</Protocolo>", saida.ToString());

            // With only an operation and a file, Main must return 1 and write exactly one error
            // line starting with "Erro: ".
            Assert.Equal(1, integrador_nfse.Programa.Main(new[] { "ConsultarLoteRps", exemplo }));
            Assert.StartsWith("Erro: ", erro.ToString());
            Assert.Single(erro.ToString().Trim().Split('\n'));
        }
    }
}
