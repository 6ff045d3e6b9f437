/*
 * End-to-end tests of the plug-in's public operations through its SOAP proxy. Some run against the
 * in-process server, which remembers what each instance received; others run against Ouvinte,
 * which captures the exact request and returns a fixed reply. Envia and ConsultaLote hide the
 * ref-parameter calling style and fall back to the example files. Tests that send and then query
 * use one server, so the first batch gets protocol 1 and notes numbered as the year followed by
 * 00000001 upward, in RPS order.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Serialization;
using nfsetipos;
using Xunit;

namespace plugin_bravolin_evbevex.Tests
{
    public class PluginTests
    {
        /// <summary>
        /// The namespace that the plug-in's national-format replies carry on their root; it is
        /// spliced into the expected root elements.
        /// </summary>
        const string Nacional = " xmlns=\"http://www.abrasf.org.br/nfse.xsd\"";
        /// <summary>
        /// The server builds note numbers from DateTime.Now.Year, so the expected numbers are built
        /// the same way.
        /// </summary>
        static readonly string Ano = DateTime.Now.Year.ToString();

        static string Envia(string url, X509Certificate2 certificado = null, BeltaroEnviarLoteRpsEnvio envio = null)
        {
            string resposta = "";
            // A null certificate still passes on the server, because AssinaturaValida fails only
            // on a Signature element that is present and invalid.
            Apoio.Plugin.BeltaroEnviarLoteRps(envio ?? Apoio.Exemplo<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps"), url, certificado, ref resposta);
            return resposta;
        }

        static string ConsultaLote(string url)
        {
            string resposta = "";
            Apoio.Plugin.BeltaroConsultarLoteRps(Apoio.Exemplo<BeltaroConsultarLoteRpsEnvio>("ConsultarLoteRps"), url, null, ref resposta);
            return resposta;
        }

        [Fact]
        public void RetornaURLsDeProducaoEHomologacao()
        {
            string producao = "", homologacao = "";
            Apoio.Plugin.RetornaURLs(ref producao, ref homologacao);
            // These are the addresses that the production and homologation proxy constructors set.
            Assert.Equal("http://nfse.evbevex.rs.gov.br/webservice/index/producao?wsdl", producao);
            Assert.Equal("http://nfse.evbevex.rs.gov.br:82/webservice/index/homologacao?wsdl", homologacao);
        }

        [Fact]
        public void OperacoesQueOMunicipioNaoOferece()
        {
            string sincrono = "", consulta = "";
            // These calls get an empty URL and no certificate, and each is still expected to
            // return a message reply.
            Apoio.Plugin.BeltaroEnviarLoteRpsSincrono(Apoio.Exemplo<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps"), "", null, 1, 0, ref sincrono);
            Apoio.Plugin.BeltaroConsultarNfse(new BeltaroConsultarNfseEnvio(), "", null, ref consulta);
            Assert.StartsWith("<EnviarLoteRpsSincronoResposta" + Nacional + "><ListaMensagemRetorno><MensagemRetorno><Codigo>", sincrono);
            Assert.Contains("EnviarLoteRpsSincrono não implementada", sincrono);
            Assert.StartsWith("<ConsultarNfseResposta" + Nacional + "><ListaMensagemRetorno><MensagemRetorno><Codigo>", consulta);
            Assert.Contains("ConsultarNfse não implementada", consulta);
        }

        [Fact]
        public void EnviarLoteRpsRecebeProtocolo()
        {
            // On a new server the first batch gets protocol 1; NumeroLote echoes the number in the
            // request.
            string resposta = Envia(Apoio.Servico(), Apoio.Certificado());
            Assert.StartsWith("<EnviarLoteRpsResposta" + Nacional + "><NumeroLote>1</NumeroLote><DataRecebimento>", resposta);
            Assert.EndsWith("<Protocolo>1</Protocolo></EnviarLoteRpsResposta>", resposta);
        }

        [Fact]
        public void LoteConvertidoParaOMunicipioEAssinadoNoLoteRps()
        {
            BeltaroEnviarLoteRpsEnvio envio = Apoio.Exemplo<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps");
            // These changes feed the conversion that the assertions below check: exigibility 5 on
            // the first RPS, and a service municipality and a new Discriminacao on the second.
            envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.ExigibilidadeISS = 5;
            envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[1].InfDeclaracaoPrestacaoServico.Servico.CodigoMunicipio = 4305108;
            envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[1].InfDeclaracaoPrestacaoServico.Servico.Discriminacao = "Idade do rps: e do lote: Id";
            // The reply only lets the call return; the test inspects the captured request instead.
            Apoio.Ouvinte cidade = new Apoio.Ouvinte("<x/>");
            Envia(cidade.Url, Apoio.Certificado(), envio);

            XmlDocument lote = new XmlDocument();
            lote.LoadXml(cidade.Requisicao);
            XmlNodeList rps = lote.GetElementsByTagName("InfRps", "*");
            Func<int, string, string> valor = (i, nome) =>
            {
                XmlNodeList lista = ((XmlElement)rps[i]).GetElementsByTagName(nome, "*");
                return lista.Count == 0 ? null : lista[0].InnerText;
            };
            Assert.Equal("4", valor(0, "NaturezaOperacao"));
            Assert.Equal("2", valor(1, "NaturezaOperacao"));
            // The first RPS's retained ISS is 850.00 × 0.05 = 42.50; the second RPS has no
            // ValorIssRetido element at all.
            Assert.Equal("850.00", valor(0, "BaseCalculo"));
            Assert.Equal("0.05", valor(0, "Aliquota"));
            Assert.Equal("42.50", valor(0, "ValorIssRetido"));
            Assert.Null(valor(1, "ValorIssRetido"));
            Assert.Equal("871.00", valor(0, "ValorLiquidoNfse"));
            Assert.Equal("200.00", valor(1, "ValorLiquidoNfse"));
            Assert.Equal("Idade do rps: e do lote: Id", valor(1, "Discriminacao"));
            // The request uses the ABRASF/arquivos namespace, which differs from the namespace on
            // the plug-in's replies.
            Assert.Equal("http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", lote.DocumentElement.NamespaceURI);

            // The signature must follow LoteRps, point at #lote1, and verify using the key
            // embedded in its own KeyInfo.
            XmlElement assinatura = (XmlElement)lote.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0];
            Assert.Equal("LoteRps", assinatura.PreviousSibling.LocalName);
            SignedXml signedXml = new SignedXml(lote);
            signedXml.LoadXml(assinatura);
            Assert.Equal("#lote1", ((Reference)signedXml.SignedInfo.References[0]).Uri);
            Assert.True(signedXml.CheckSignature());
        }

        [Fact]
        public void EnvioComErroDoMunicipioMensagensOuRespostaIlegivel()
        {
            // The city's CodigoErro/MensagemErro pair must map to a single MensagemRetorno with an
            // empty Correcao.
            Apoio.Ouvinte erro = new Apoio.Ouvinte("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<ii:EnviarLoteRpsResposta xmlns:ii=\"urn:BravoLin\"><ii:CodigoErro>E01</ii:CodigoErro><ii:MensagemErro>Assinatura inválida.</ii:MensagemErro></ii:EnviarLoteRpsResposta>");
            Assert.Equal("<EnviarLoteRpsResposta" + Nacional + "><ListaMensagemRetorno><MensagemRetorno><Codigo>E01</Codigo><Mensagem>Assinatura inválida.</Mensagem><Correcao></Correcao></MensagemRetorno></ListaMensagemRetorno></EnviarLoteRpsResposta>", Envia(erro.Url));

            string url = Apoio.Servico();
            Envia(url);
            // Sending the same example to the same server again repeats its RPS, which triggers
            // the server's E10 duplicate check.
            string repetido = Envia(url);
            Assert.StartsWith("<EnviarLoteRpsResposta" + Nacional + "><ListaMensagemRetorno><MensagemRetorno><Codigo>E10</Codigo><Mensagem>", repetido);
            Assert.Contains("<Correcao>Enviar cada RPS uma única vez.</Correcao>", repetido);

            // A reply that is not XML must become message code E99.
            Assert.Contains("<Codigo>E99</Codigo>", Envia(new Apoio.Ouvinte("erro interno").Url));
        }

        [Fact]
        public void ConsultarLoteRpsDevolveAsNotas()
        {
            string url = Apoio.Servico();
            BeltaroEnviarLoteRpsEnvio envio = Apoio.Exemplo<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps");
            // The server echoes only IncentivadorCultural from the stored RPS, so this value must
            // survive the conversion to the city's format and back.
            envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.IncentivoFiscal = 1;
            Envia(url, null, envio);
            string resposta = ConsultaLote(url);
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?><ConsultarLoteRpsResposta" + Nacional + "><Situacao>4</Situacao><ListaNfse><CompNfse><Nfse><InfNfse><Numero>" + Ano + "00000001</Numero>", resposta);
            Assert.Contains("<IdentificacaoRps><Numero>1</Numero><Serie>A</Serie><Tipo>1</Tipo></IdentificacaoRps>", resposta);
            Assert.Contains("<IncentivoFiscal>1</IncentivoFiscal>", resposta);
        }

        [Fact]
        public void ConsultarLoteRpsSemNotasOuComRespostaIlegivel()
        {
            // With no batch on a new server, the expected reply is Situacao 3 with E86; an
            // unreadable reply gives Situacao 1 with E99.
            Assert.StartsWith("<ConsultarLoteRpsResposta" + Nacional + "><Situacao>3</Situacao><ListaMensagemRetorno><MensagemRetorno><Codigo>E86</Codigo>", ConsultaLote(Apoio.Servico()));
            Assert.StartsWith("<ConsultarLoteRpsResposta" + Nacional + "><Situacao>1</Situacao><ListaMensagemRetorno><MensagemRetorno><Codigo>E99</Codigo>", ConsultaLote(new Apoio.Ouvinte("erro interno").Url));
        }

        [Fact]
        public void ConsultarNfseRpsDevolveANotaDoRps()
        {
            string url = Apoio.Servico(), resposta = "", desconhecido = "";
            Envia(url);
            BeltaroConsultarNfseRpsEnvio envio = Apoio.Exemplo<BeltaroConsultarNfseRpsEnvio>("ConsultarNfseRps");
            Apoio.Plugin.BeltaroConsultarNfseRps(envio, url, null, ref resposta);
            // The example asks for RPS 2, the second RPS of the batch, so its note is the second
            // one numbered: the year followed by 00000002.
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?><ConsultarNfseRpsResposta" + Nacional + "><CompNfse><Nfse><InfNfse><Numero>" + Ano + "00000002</Numero>", resposta);
            Assert.Contains("<IdentificacaoRps><Numero>2</Numero><Serie>A</Serie><Tipo>1</Tipo></IdentificacaoRps>", resposta);

            // No RPS 3 was sent, so the server answers E92.
            envio.ConsultarNfseRpsEnvio.IdentificacaoRps.Numero = "3";
            Apoio.Plugin.BeltaroConsultarNfseRps(envio, url, null, ref desconhecido);
            Assert.StartsWith("<ConsultarNfseRpsResposta" + Nacional + "><ListaMensagemRetorno><MensagemRetorno><Codigo>E92</Codigo>", desconhecido);
        }

        [Fact]
        public void CancelarNfseConfirmaUmaVezERecusaASegunda()
        {
            string url = Apoio.Servico(), confirmacao = "", recusa = "";
            Envia(url);
            BeltaroCancelarNfseEnvio envio = Apoio.Exemplo<BeltaroCancelarNfseEnvio>("CancelarNfse");
            // The first note issued by this server, so cancelling it must succeed.
            envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = Ano + "00000001";
            Apoio.Plugin.BeltaroCancelarNfse(envio, url, Apoio.Certificado(), ref confirmacao);
            // The same note is already cancelled, so the server's search for an active note finds
            // nothing and it answers E79.
            Apoio.Plugin.BeltaroCancelarNfse(envio, url, Apoio.Certificado(), ref recusa);

            // The confirmation is rebuilt from the Numero, Cnpj, InscricaoMunicipal,
            // CodigoMunicipio and CodigoCancelamento that the server echoes back.
            Assert.Contains("<Confirmacao><Pedido><InfPedidoCancelamento><IdentificacaoNfse><Numero>" + Ano + "00000001</Numero><CpfCnpj><Cnpj>11222333000181</Cnpj></CpfCnpj><InscricaoMunicipal>12345</InscricaoMunicipal><CodigoMunicipio>4314902</CodigoMunicipio></IdentificacaoNfse><CodigoCancelamento>1</CodigoCancelamento></InfPedidoCancelamento></Pedido><DataHora>", confirmacao);
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<CancelarNfseResposta" + Nacional + "><ListaMensagemRetorno><MensagemRetorno><Codigo>E79</Codigo>", recusa);

            Apoio.Ouvinte cidade = new Apoio.Ouvinte("<x/>");
            Apoio.Plugin.BeltaroCancelarNfse(envio, cidade.Url, Apoio.Certificado(), ref recusa);
            XmlDocument pedido = new XmlDocument();
            pedido.LoadXml(cidade.Requisicao);
            Assert.Equal("http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", pedido.GetElementsByTagName("CancelarNfseEnvio", "*")[0].NamespaceURI);
        }

        static nfse_bravolin.ConsultarNfseRpsResposta RespostaDaCidade(string item)
        {
            // Deserializes a city reply object whose body is the given XML fragment.
            return (nfse_bravolin.ConsultarNfseRpsResposta)new XmlSerializer(typeof(nfse_bravolin.ConsultarNfseRpsResposta))
                .Deserialize(new StringReader("<ConsultarNfseRpsResposta xmlns=\"http:/www.abrasf.org.br/nfse.xsd\">" + item + "</ConsultarNfseRpsResposta>"));
        }

        [Fact]
        public void ConverteConsultarNfseRpsRespostaComNotaOuMensagens()
        {
            tcInfNfse nota = ((tcCompNfse)Apoio.Plugin.ConverteConsultarNfseRpsResposta(RespostaDaCidade(
                "<CompNfse><Nfse><InfNfse><Numero>202600000007</Numero><CodigoVerificacao>AB12</CodigoVerificacao><DataEmissao>2026-12-14T10:20:00</DataEmissao>"
                + "<IdentificacaoRps><Numero>7</Numero><Serie>A</Serie><Tipo>1</Tipo></IdentificacaoRps><DataEmissaoRps>2026-12-13</DataEmissaoRps>"
                + "<NaturezaOperacao>2</NaturezaOperacao><OptanteSimplesNacional>1</OptanteSimplesNacional><Competencia>2026-12-01T00:00:00</Competencia>"
                + "<Servico><Valores><ValorServicos>100</ValorServicos><ValorPis>1</ValorPis><ValorIss>5</ValorIss></Valores><CodigoMunicipio>4314902</CodigoMunicipio></Servico>"
                + "<TomadorServico><IdentificacaoTomador><CpfCnpj><Cnpj>99888777000166</Cnpj></CpfCnpj></IdentificacaoTomador></TomadorServico></InfNfse></Nfse></CompNfse>")).Item).Nfse.InfNfse;
            Assert.Equal("202600000007", nota.Numero);
            // The net value is 100 − 1 = 99: the PIS value is subtracted, while the ISS of 5 is
            // not in this reply.
            Assert.Equal(99m, nota.ValoresNfse.ValorLiquidoNfse);
            tcInfDeclaracaoPrestacaoServico declaracao = nota.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico;
            Assert.Equal("7", declaracao.Rps.IdentificacaoRps.Numero);
            // DataEmissaoRps carries only a date, so it becomes midnight.
            Assert.Equal(new DateTime(2026, 12, 13), declaracao.Rps.DataEmissao);
            // NaturezaOperacao 2 in the city's reply is expected to come back as ExigibilidadeISS
            // 1.
            Assert.Equal(1, declaracao.Servico.ExigibilidadeISS);
            // The CNPJ goes into the CpfCnpj choice, with ItemElementName marking which one it is.
            Assert.Equal(ItemChoiceType.Cnpj, declaracao.Tomador.IdentificacaoTomador.CpfCnpj.ItemElementName);
            Assert.Equal("99888777000166", declaracao.Tomador.IdentificacaoTomador.CpfCnpj.Item);

            tcMensagemRetorno mensagem = ((ListaMensagemRetorno)Apoio.Plugin.ConverteConsultarNfseRpsResposta(RespostaDaCidade(
                "<ListaMensagemRetorno><MensagemRetorno><Codigo>E92</Codigo><Mensagem>RPS não convertido.</Mensagem><Correcao>Aguardar.</Correcao></MensagemRetorno></ListaMensagemRetorno>")).Item).MensagemRetorno[0];
            Assert.Equal("E92 RPS não convertido. Aguardar.", mensagem.Codigo + " " + mensagem.Mensagem + " " + mensagem.Correcao);
        }

        [Fact]
        public void ConverteConsultarNfseEnvioDaFaixa()
        {
            ConsultarNfseFaixaEnvio faixa = new ConsultarNfseFaixaEnvio
            {
                Prestador = new tcIdentificacaoPrestador { CpfCnpj = new tcCpfCnpj { Item = "11222333000181" }, InscricaoMunicipal = "12345" },
                Faixa = new ConsultarNfseFaixaEnvioFaixa { NumeroNfseInicial = "5" }
            };
            // With only an initial number in the range, the query must use number 5 and an issue
            // period from today to today.
            nfse_bravolin.ConsultarNfseEnvio consulta = Apoio.Plugin.ConverteConsultarNfseEnvio(faixa);
            Assert.Equal("11222333000181 12345 5", consulta.Prestador.Cnpj + " " + consulta.Prestador.InscricaoMunicipal + " " + consulta.NumeroNfse);
            Assert.Equal(DateTime.Today, consulta.PeriodoEmissao.DataInicial.Date);
            Assert.Equal(DateTime.Today, consulta.PeriodoEmissao.DataFinal.Date);
        }
    }
}
