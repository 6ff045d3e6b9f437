/*
 * These classes are data contracts that XmlSerializer maps to and from NFS-e XML. They cover a
 * completed note with its optional cancellation and substitution, the note's fields, RPS and
 * cancellation identifiers, and a DSA key value from the XML signature namespace. Each public
 * field becomes a child element of the same name unless it is marked as an attribute. The classes
 * hold data only.
 */
using System;
using System.Xml.Serialization;

namespace nfse_bravolin
{
    /// <summary>
    /// XML read into the note classes must declare this exact namespace string, character for
    /// character, or its elements are not matched.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class RetCancelamento
    {

        /// <summary>
        /// Each cancellation is a repeated NfseCancelamento element directly under the root, with
        /// no wrapper element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("NfseCancelamento")]
        public tcCancelamentoNfse[] NfseCancelamento;
    }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcConfirmacaoCancelamento
    {

        public tcPedidoCancelamento Pedido;

        public System.DateTime DataHoraCancelamento;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcInfPedidoCancelamento
    {

        public tcIdentificacaoNfse IdentificacaoNfse;

        public string CodigoCancelamento;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoNfse
    {

        /// <summary>
        /// The schema type is nonNegativeInteger, but the value is held as text, so the digits pass
        /// through unchanged.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string Numero;

        public string Cnpj;

        public string InscricaoMunicipal;

        public int CodigoMunicipio;
    }

    /// <summary>
    /// Each byte array is written and read as base64 text.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("DSAKeyValue", Namespace = "http://www.w3.org/2000/09/xmldsig#", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class DSAKeyValueType
    {

        [System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
        public byte[] P;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
        public byte[] Q;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
        public byte[] G;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
        public byte[] Y;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
        public byte[] J;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
        public byte[] Seed;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
        public byte[] PgenCounter;
    }

    /// <summary>
    /// Fields left null are left out of the XML.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("CompNfse", Namespace = "http:/www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcCompNfse
    {

        public tcNfse Nfse;

        public tcCancelamentoNfse NfseCancelamento;

        public tcSubstituicaoNfse NfseSubstituicao;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcNfse
    {

        public tcInfNfse InfNfse;

        /// <summary>
        /// Signature elements use the XML Signature namespace, not the note's namespace.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Signature", Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType[] Signature;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "token")]
        public string versao;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcInfNfse
    {

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string Numero;

        public string CodigoVerificacao;

        public System.DateTime DataEmissao;

        public tcIdentificacaoRps IdentificacaoRps;

        /// <summary>
        /// The date type writes only the calendar date and drops the time part.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")]
        public System.DateTime DataEmissaoRps;
        
        /// <summary>
        /// XmlSerializer writes DataEmissaoRps only when this flag is true, and it sets the flag on
        /// read. The same pairing applies to RegimeEspecialTributacao, ValorCredito and CodigoCnae.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool DataEmissaoRpsSpecified;

        public sbyte NaturezaOperacao;

        public sbyte RegimeEspecialTributacao;

        [System.Xml.Serialization.XmlIgnore()]
        public bool RegimeEspecialTributacaoSpecified;

        /// <summary>
        /// Value fields without such a flag are always written, as zero or the minimum date when
        /// unset.
        /// </summary>
        public sbyte OptanteSimplesNacional;

        public sbyte IncentivadorCultural;

        public System.DateTime Competencia;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string NfseSubstituida;

        public string OutrasInformacoes;

        public tcDadosServico Servico;

        public decimal ValorCredito;
        
        [System.Xml.Serialization.XmlIgnore()]
        public bool ValorCreditoSpecified;

        public tcDadosPrestador PrestadorServico;

        public tcDadosTomador TomadorServico;

        public tcIdentificacaoIntermediarioServico IntermediarioServico;

        public tcIdentificacaoOrgaoGerador OrgaoGerador;

        public tcDadosConstrucaoCivil ContrucaoCivil;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoRps
    {

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string Numero;

        public string Serie;

        /// <summary>
        /// Tipo ranges from -128 to 127.
        /// </summary>
        public sbyte Tipo;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http:/www.abrasf.org.br/nfse.xsd")]
    public class tcDadosServico
    {

        public tcValores Valores;

        public string ItemListaServico;

        public int CodigoCnae;
        
        [System.Xml.Serialization.XmlIgnore()]
        public bool CodigoCnaeSpecified;

        public string CodigoTributacaoMunicipio;

        public string Discriminacao;

        public int CodigoMunicipio;
    }
}
