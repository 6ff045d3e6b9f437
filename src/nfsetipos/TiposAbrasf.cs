/*
 * Declares the XmlSerializer shapes of the national messages that the envelopes carry and the
 * plug-ins translate to and from. It covers the lot send, the lot, RPS, range and cancellation
 * requests, and the RPS query reply, which holds either an issued NFS-e or error messages.
 * Requests nest from the root through declaration, RPS, service and values down to addresses and
 * CPF/CNPJ choices. Optional value-type members are written only while their Specified flag is
 * true. Null strings and objects are left out. Value types without a flag are always written, as 0
 * when unset.
 */
using System;
using System.Xml.Serialization;

namespace nfsetipos
{
    /// <summary>
    /// National ABRASF 2.0 types that the plug-ins convert from and to. All types in this file
    /// share the national namespace.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class EnviarLoteRpsEnvio
    {

        public tcLoteRps LoteRps;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcLoteRps
    {

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string NumeroLote;

        /// <summary>
        /// A CPF or CNPJ choice, where the city's lot carries a plain Cnpj string.
        /// </summary>
        public tcCpfCnpj CpfCnpj;

        public string InscricaoMunicipal;

        /// <summary>
        /// Always written and never derived from ListaRps in this type, so a lot of three RPS still
        /// says 0 unless it is set.
        /// </summary>
        public int QuantidadeRps;

        /// <summary>
        /// Each item is written as an Rps element inside the ListaRps wrapper. It holds an
        /// InfDeclaracaoPrestacaoServico with the RPS, service, parties and regime.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Rps", IsNullable = false)]
        public tcDeclaracaoPrestacaoServico[] ListaRps;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDeclaracaoPrestacaoServico
    {

        public tcInfDeclaracaoPrestacaoServico InfDeclaracaoPrestacaoServico;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfDeclaracaoPrestacaoServico
    {

        /// <summary>
        /// Nests the RPS identity, date and status inside the declaration. The city's tcInfRps
        /// keeps the service, parties and regime codes beside them instead.
        /// </summary>
        public tcInfRps Rps;

        /// <summary>
        /// Date only: the time of day is dropped on write, and the value reads back at midnight.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")]
        public System.DateTime Competencia;

        public tcDadosServico Servico;

        public tcIdentificacaoPrestador Prestador;

        public tcDadosTomador Tomador;

        public tcDadosIntermediario Intermediario;

        public tcDadosConstrucaoCivil ConstrucaoCivil;

        public sbyte RegimeEspecialTributacao;

        /// <summary>
        /// RegimeEspecialTributacao is sent only while this is true; reading the element sets it to
        /// true.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool RegimeEspecialTributacaoSpecified;

        public sbyte OptanteSimplesNacional;

        /// <summary>
        /// OptanteSimplesNacional and IncentivoFiscal have no flag, so each is always written, as 0
        /// when unset.
        /// </summary>
        public sbyte IncentivoFiscal;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfRps
    {

        public tcIdentificacaoRps IdentificacaoRps;

        /// <summary>
        /// Date only, unlike the city's tcInfRps.DataEmissao and the tcInfNfse.DataEmissao below,
        /// both of which keep the time.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")]
        public System.DateTime DataEmissao;

        public sbyte Status;

        public tcIdentificacaoRps RpsSubstituido;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoRps
    {

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string Numero;

        public string Serie;

        /// <summary>
        /// Tipo has no flag and is always written, as 0 when never set.
        /// </summary>
        public sbyte Tipo;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDadosServico
    {

        public tcValoresDeclaracaoServico Valores;

        /// <summary>
        /// ISS retention is flagged here on the service, not among the values as in the city's
        /// tcValores. ResponsavelRetencao goes out only with ResponsavelRetencaoSpecified set.
        /// </summary>
        public sbyte IssRetido;

        public sbyte ResponsavelRetencao;

        [System.Xml.Serialization.XmlIgnore()]
        public bool ResponsavelRetencaoSpecified;

        public string ItemListaServico;

        /// <summary>
        /// CodigoCnae and MunicipioIncidencia follow the Specified pattern, while CodigoMunicipio
        /// and ExigibilidadeISS are always written.
        /// </summary>
        public int CodigoCnae;

        [System.Xml.Serialization.XmlIgnore()]
        public bool CodigoCnaeSpecified;

        public string CodigoTributacaoMunicipio;

        public string Discriminacao;

        public int CodigoMunicipio;

        public string CodigoPais;

        public sbyte ExigibilidadeISS;

        public int MunicipioIncidencia;

        [System.Xml.Serialization.XmlIgnore()]
        public bool MunicipioIncidenciaSpecified;

        public string NumeroProcesso;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcValoresDeclaracaoServico
    {

        /// <summary>
        /// ValorServicos is the only amount that is always written; each other amount needs its
        /// flag. For example, ValorPis 10 with ValorPisSpecified false sends no ValorPis element.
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

        public decimal OutrasRetencoes;

        [System.Xml.Serialization.XmlIgnore()]
        public bool OutrasRetencoesSpecified;

        public decimal ValorIss;

        [System.Xml.Serialization.XmlIgnore()]
        public bool ValorIssSpecified;

        /// <summary>
        /// A percentage, e.g. 5 for 5%.
        /// </summary>
        public decimal Aliquota;

        /// <summary>
        /// Aliquota is written only while this is true, so 5 with the flag false is dropped.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool AliquotaSpecified;

        public decimal DescontoIncondicionado;

        [System.Xml.Serialization.XmlIgnore()]
        public bool DescontoIncondicionadoSpecified;

        public decimal DescontoCondicionado;

        [System.Xml.Serialization.XmlIgnore()]
        public bool DescontoCondicionadoSpecified;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoPrestador
    {

        public tcCpfCnpj CpfCnpj;

        public string InscricaoMunicipal;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcCpfCnpj
    {

        /// <summary>
        /// Written as Cnpj or Cpf, as ItemElementName says.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Cnpj", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("Cpf", typeof(string))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public string Item;

        /// <summary>
        /// Defaults to Cnpj, the first member, so a CPF placed in Item must also set this to Cpf or
        /// it is written as a Cnpj element. Reading sets it from whichever element appears.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public ItemChoiceType ItemElementName;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        Cnpj,
        Cpf,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDadosTomador
    {

        public tcIdentificacaoTomador IdentificacaoTomador;

        public string RazaoSocial;

        public tcEndereco Endereco;

        public tcContato Contato;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoTomador
    {

        public tcCpfCnpj CpfCnpj;

        public string InscricaoMunicipal;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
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

        public string CodigoPais;

        /// <summary>
        /// CodigoPais is a string but still follows this flag, so a non-null value is left out
        /// while the flag is false. Cep has no flag and is written whenever it is not null.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool CodigoPaisSpecified;

        public string Cep;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcContato
    {

        public string Telefone;

        public string Email;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDadosIntermediario
    {

        public tcIdentificacaoIntermediario IdentificacaoIntermediario;

        public string RazaoSocial;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoIntermediario
    {

        public tcCpfCnpj CpfCnpj;

        public string InscricaoMunicipal;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDadosConstrucaoCivil
    {
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDadosPrestador
    {

        public tcEndereco Endereco;
    }

    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class ConsultarLoteRpsEnvio
    {

        public tcIdentificacaoPrestador Prestador;

        public string Protocolo;
    }

    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class ConsultarNfseRpsEnvio
    {

        public tcIdentificacaoRps IdentificacaoRps;

        public tcIdentificacaoPrestador Prestador;
    }

    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class ConsultarNfseFaixaEnvio
    {

        public tcIdentificacaoPrestador Prestador;

        /// <summary>
        /// A null Faixa omits the element; the range here holds only the first NFS-e number.
        /// </summary>
        public ConsultarNfseFaixaEnvioFaixa Faixa;
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class ConsultarNfseFaixaEnvioFaixa
    {

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string NumeroNfseInicial;
    }

    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class CancelarNfseEnvio
    {

        public tcPedidoCancelamento Pedido;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcPedidoCancelamento
    {

        public tcInfPedidoCancelamento InfPedidoCancelamento;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfPedidoCancelamento
    {

        public tcIdentificacaoNfse IdentificacaoNfse;

        /// <summary>
        /// CodigoCancelamento has no flag, so a request that never sets it sends 0.
        /// </summary>
        public sbyte CodigoCancelamento;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoNfse
    {

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string Numero;

        public tcCpfCnpj CpfCnpj;

        public string InscricaoMunicipal;

        /// <summary>
        /// Always written, as 0 when unset.
        /// </summary>
        public int CodigoMunicipio;
    }

    /// <summary>
    /// Deserialization fills Item with a tcCompNfse or a ListaMensagemRetorno depending on which
    /// element is present, so callers test its runtime type. On Serialize, an Item of any other
    /// type makes the serializer throw.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class ConsultarNfseRpsResposta
    {

        /// <summary>
        /// Either a tcCompNfse or a ListaMensagemRetorno.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("CompNfse", typeof(tcCompNfse))]
        [System.Xml.Serialization.XmlElementAttribute("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
        public object Item;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class ListaMensagemRetorno
    {

        /// <summary>
        /// XmlElement on the array flattens it: each MensagemRetorno is a direct child with no
        /// inner wrapper.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("MensagemRetorno")]
        public tcMensagemRetorno[] MensagemRetorno;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcMensagemRetorno
    {

        public string Codigo;

        public string Mensagem;

        public string Correcao;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class ListaMensagemRetornoLote
    {

        [System.Xml.Serialization.XmlElementAttribute("MensagemRetorno")]
        public tcMensagemRetornoLote[] MensagemRetorno;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcMensagemRetornoLote
    {

        /// <summary>
        /// A lot message names the RPS it concerns and has no Correcao, unlike tcMensagemRetorno.
        /// </summary>
        public tcIdentificacaoRps IdentificacaoRps;

        public string Codigo;

        public string Mensagem;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcCompNfse
    {

        public tcNfse Nfse;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcNfse
    {

        public tcInfNfse InfNfse;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfNfse
    {

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string Numero;

        public string CodigoVerificacao;

        /// <summary>
        /// Has no DataType, so the issue date keeps its time as xs:dateTime, unlike the date-only
        /// RPS DataEmissao.
        /// </summary>
        public System.DateTime DataEmissao;

        /// <summary>
        /// Omitted when null, so an NFS-e that replaces no other has no NfseSubstituida element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string NfseSubstituida;

        public string OutrasInformacoes;

        public tcValoresNfse ValoresNfse;

        public decimal ValorCredito;

        /// <summary>
        /// ValorCredito is written only while this is true.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool ValorCreditoSpecified;

        public tcEndereco EnderecoPrestadorServico;

        public tcIdentificacaoOrgaoGerador OrgaoGerador;

        /// <summary>
        /// The issued NFS-e embeds the whole declaration it came from, using the same types as an
        /// RPS in a lot.
        /// </summary>
        public tcDeclaracaoPrestacaoServico DeclaracaoPrestacaoServico;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcValoresNfse
    {

        public decimal BaseCalculo;

        [System.Xml.Serialization.XmlIgnore()]
        public bool BaseCalculoSpecified;

        public decimal Aliquota;

        [System.Xml.Serialization.XmlIgnore()]
        public bool AliquotaSpecified;

        public decimal ValorIss;

        [System.Xml.Serialization.XmlIgnore()]
        public bool ValorIssSpecified;

        /// <summary>
        /// The only value in this class that is always written; BaseCalculo, Aliquota and ValorIss
        /// each follow their own flag.
        /// </summary>
        public decimal ValorLiquidoNfse;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoOrgaoGerador
    {

        public int CodigoMunicipio;

        public string Uf;
    }
}
