/*
 * Declares the XmlSerializer shapes of the city's lot send, lot and RPS queries, NFS-e query,
 * cancellation and RPS query reply. The classes reuse the national names from nfsetipos but differ
 * in shape: the provider is a plain Cnpj, emission dates carry the time, and ISS retention and
 * totals sit inside tcValores. Because they live in the nfse_bravolin namespace, code that uses
 * both sets has to qualify the names. Their XML namespace string is not the one used in nfsetipos,
 * so a document written with one set is not read by the other. Optional value-type members follow
 * the Specified-flag pattern, and null strings and objects are left out.
 */
using System;
using System.Xml.Serialization;

namespace nfse_bravolin
{
    /// <summary>
    /// The rest of the city's schema, beside Contrato.cs and in the same namespace text.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class EnviarLoteRpsEnvio
    {

        public tcLoteRps LoteRps;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcLoteRps
    {

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string NumeroLote;

        /// <summary>
        /// The provider is carried only as a Cnpj string, where the national tcLoteRps uses a
        /// tcCpfCnpj choice.
        /// </summary>
        public string Cnpj;

        public string InscricaoMunicipal;

        /// <summary>
        /// An int with no Specified flag, so it is always written, as 0 when unset. Nothing in this
        /// type ties it to the length of ListaRps.
        /// </summary>
        public int QuantidadeRps;

        /// <summary>
        /// Written as a ListaRps wrapper with one Rps element per item. A null array omits the
        /// wrapper altogether.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Rps", IsNullable = false)]
        public tcRps[] ListaRps;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "token")]
        public string versao;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcRps
    {

        public tcInfRps InfRps;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcInfRps
    {

        public tcIdentificacaoRps IdentificacaoRps;

        /// <summary>
        /// Has no DataType, so it is written as a full xs:dateTime including the time, unlike the
        /// date-only national tcInfRps.DataEmissao.
        /// </summary>
        public System.DateTime DataEmissao;

        /// <summary>
        /// NaturezaOperacao, OptanteSimplesNacional, IncentivadorCultural and Status have no
        /// Specified flag, so each is always written, as 0 when never set.
        /// </summary>
        public sbyte NaturezaOperacao;

        public sbyte RegimeEspecialTributacao;

        /// <summary>
        /// XmlSerializer writes RegimeEspecialTributacao only while this is true, and sets it to
        /// true when the element is read. Setting the value alone does not send it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool RegimeEspecialTributacaoSpecified;

        public sbyte OptanteSimplesNacional;

        public sbyte IncentivadorCultural;

        public sbyte Status;

        /// <summary>
        /// A null RpsSubstituido, Servico, Prestador, Tomador or IntermediarioServico leaves that
        /// element out.
        /// </summary>
        public tcIdentificacaoRps RpsSubstituido;

        public tcDadosServico Servico;

        public tcIdentificacaoPrestador Prestador;

        public tcDadosTomador Tomador;

        public tcIdentificacaoIntermediarioServico IntermediarioServico;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcValores
    {

        /// <summary>
        /// ValorServicos and IssRetido are the only members of this class without a flag, so they
        /// are always written. Every other amount goes out only with its flag set; for example,
        /// ValorIss 50 with ValorIssSpecified false produces no ValorIss element.
        /// </summary>
        public decimal ValorServicos;

        public decimal ValorDeducoes;

        [System.Xml.Serialization.XmlIgnore()]
        public bool ValorDeducoesSpecified;

        public decimal ValorPis;

        [System.Xml.Serialization.XmlIgnore()]
        public bool ValorPisSpecified;

        public decimal ValorCofins;

        [System.Xml.Serialization.XmlIgnore()]
        public bool ValorCofinsSpecified;

        public decimal ValorInss;

        [System.Xml.Serialization.XmlIgnore()]
        public bool ValorInssSpecified;

        public decimal ValorIr;

        [System.Xml.Serialization.XmlIgnore()]
        public bool ValorIrSpecified;

        public decimal ValorCsll;

        [System.Xml.Serialization.XmlIgnore()]
        public bool ValorCsllSpecified;

        /// <summary>
        /// ISS retention sits among the amounts here, whereas the national schema carries IssRetido
        /// on tcDadosServico.
        /// </summary>
        public sbyte IssRetido;

        public decimal ValorIss;

        [System.Xml.Serialization.XmlIgnore()]
        public bool ValorIssSpecified;

        public decimal ValorIssRetido;

        [System.Xml.Serialization.XmlIgnore()]
        public bool ValorIssRetidoSpecified;

        public decimal OutrasRetencoes;

        [System.Xml.Serialization.XmlIgnore()]
        public bool OutrasRetencoesSpecified;

        public decimal BaseCalculo;

        [System.Xml.Serialization.XmlIgnore()]
        public bool BaseCalculoSpecified;

        /// <summary>
        /// A fraction, e.g. 0.05 for 5%.
        /// </summary>
        public decimal Aliquota;

        /// <summary>
        /// The national Aliquota is a percentage, so the same 5% is 0.05 here and 5 there. A value
        /// copied across unchanged is off by a factor of 100.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool AliquotaSpecified;

        /// <summary>
        /// ValorLiquidoNfse, BaseCalculo and ValorIssRetido have no counterpart in the national
        /// tcValoresDeclaracaoServico. There, BaseCalculo and ValorLiquidoNfse appear only in
        /// tcValoresNfse.
        /// </summary>
        public decimal ValorLiquidoNfse;

        [System.Xml.Serialization.XmlIgnore()]
        public bool ValorLiquidoNfseSpecified;

        public decimal DescontoIncondicionado;

        [System.Xml.Serialization.XmlIgnore()]
        public bool DescontoIncondicionadoSpecified;

        public decimal DescontoCondicionado;

        [System.Xml.Serialization.XmlIgnore()]
        public bool DescontoCondicionadoSpecified;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoPrestador
    {

        public string Cnpj;

        public string InscricaoMunicipal;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcDadosPrestador
    {

        public tcIdentificacaoPrestador IdentificacaoPrestador;

        public tcEndereco Endereco;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcDadosTomador
    {

        public tcIdentificacaoTomador IdentificacaoTomador;

        public string RazaoSocial;

        public tcEndereco Endereco;

        public tcContato Contato;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoTomador
    {

        public tcCpfCnpj CpfCnpj;

        public string InscricaoMunicipal;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcCpfCnpj
    {

        [System.Xml.Serialization.XmlElementAttribute("Cnpj", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("Cpf", typeof(string))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public string Item;

        /// <summary>
        /// Uses ItemChoiceType1, an enum separate from the national ItemChoiceType, so a value must
        /// be converted before it can be assigned from one to the other. Its default is Cnpj, the
        /// first member.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public ItemChoiceType1 ItemElementName;
    }

    /// <summary>
    /// Excluded from the schema; it only names which of the two elements Item is written as.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd", IncludeInSchema = false)]
    public enum ItemChoiceType1
    {
        Cnpj,
        Cpf,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcEndereco
    {

        public string Endereco;

        public string Numero;

        public string Complemento;

        public string Bairro;

        public int CodigoMunicipio;

        [System.Xml.Serialization.XmlIgnore()]
        public bool CodigoMunicipioSpecified;

        public string Uf;

        public string Cep;

        /// <summary>
        /// This flag governs even though Cep is a string: a non-null Cep is still left out while
        /// CepSpecified is false. In the national tcEndereco, by contrast, Cep is written whenever
        /// it is not null.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool CepSpecified;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcContato
    {

        public string Telefone;

        public string Email;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoIntermediarioServico
    {

        public string RazaoSocial;

        public tcCpfCnpj CpfCnpj;

        public string InscricaoMunicipal;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoOrgaoGerador
    {

        public int CodigoMunicipio;

        public string Uf;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcDadosConstrucaoCivil
    {
    }

    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class ConsultarLoteRpsEnvio
    {

        public tcIdentificacaoPrestador Prestador;

        public string Protocolo;
    }

    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class ConsultarNfseRpsEnvio
    {

        public tcIdentificacaoRps IdentificacaoRps;

        public tcIdentificacaoPrestador Prestador;
    }

    /// <summary>
    /// Same shape as the national reply but under this file's namespace string, so a reply can only
    /// be read with the class whose namespace matches its root.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class ConsultarNfseRpsResposta
    {

        /// <summary>
        /// Either a tcCompNfse or a ListaMensagemRetorno.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("CompNfse", typeof(tcCompNfse))]
        [System.Xml.Serialization.XmlElementAttribute("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
        public object Item;
    }

    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class ConsultarNfseEnvio
    {

        public tcIdentificacaoPrestador Prestador;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string NumeroNfse;

        /// <summary>
        /// A null PeriodoEmissao omits the element. When it is present, both dates are always
        /// written, since they are non-nullable DateTime values.
        /// </summary>
        public ConsultarNfseEnvioPeriodoEmissao PeriodoEmissao;
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class ConsultarNfseEnvioPeriodoEmissao
    {

        /// <summary>
        /// Date only: a DateTime at 15:30 goes out as the day alone and reads back at midnight.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")]
        public System.DateTime DataInicial;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")]
        public System.DateTime DataFinal;
    }

    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class CancelarNfseEnvio
    {

        public tcPedidoCancelamento Pedido;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcPedidoCancelamento
    {

        public tcInfPedidoCancelamento InfPedidoCancelamento;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcCancelamentoNfse
    {

        public tcConfirmacaoCancelamento Confirmacao;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcSubstituicaoNfse
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class ListaMensagemRetorno
    {

        /// <summary>
        /// XmlElement on the array flattens it, so each MensagemRetorno is a direct child of
        /// ListaMensagemRetorno, unlike the wrapped ListaRps.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("MensagemRetorno")]
        public tcMensagemRetorno[] MensagemRetorno;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcMensagemRetorno
    {

        public string Codigo;

        public string Mensagem;

        public string Correcao;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class ListaMensagemRetornoLote
    {

        [System.Xml.Serialization.XmlElementAttribute("MensagemRetorno")]
        public tcMensagemRetornoLote[] MensagemRetorno;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcMensagemRetornoLote
    {

        /// <summary>
        /// Unlike tcMensagemRetorno, a lot message names the RPS it concerns and has no Correcao.
        /// </summary>
        public tcIdentificacaoRps IdentificacaoRps;

        public string Codigo;

        public string Mensagem;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class SignatureType
    {
    }
}
