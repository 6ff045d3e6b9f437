/*
 * Defines the request files the integrator reads. Each Beltaro envelope wraps one national
 * nfsetipos request together with the Ambiente code, and the lot envelope also carries name-value
 * complements for the lot and for single RPS. Programa deserializes a file into the envelope that
 * matches the operation and uses Ambiente to pick the service address. A missing Ambiente reads as
 * null and so selects homologation.
 */
using System;
using System.Xml.Serialization;

namespace nfsetipos
{
    /// <summary>
    /// The integrator's envelopes: each national request with the environment ("p" is
    /// production, anything else homologation) and the complements that the integrator adds.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class BeltaroEnviarLoteRpsEnvio
    {

        /// <summary>
        /// Resolves to the national nfsetipos.EnviarLoteRpsEnvio, not the nfse_bravolin class of
        /// the same name, because this file is in the nfsetipos namespace.
        /// </summary>
        public EnviarLoteRpsEnvio EnviarLoteRpsEnvio;

        public string Ambiente;

        public tcComplementoLote ComplementoLote;

        /// <summary>
        /// Flattened: each ComplementoRps is a direct child of the envelope and carries the
        /// IdentificacaoRps of the RPS it belongs to.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ComplementoRps")]
        public tcComplementoRps[] ComplementoRps;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcComplementoLote
    {

        /// <summary>
        /// Repeated Complemento elements with no wrapper; a null array writes none.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Complemento")]
        public tcComplemento[] Complemento;

        /// <summary>
        /// The provider's data; its address's CodigoMunicipio is compared with the service's.
        /// </summary>
        public tcDadosPrestador DadosPrestador;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcComplementoRps
    {

        public tcIdentificacaoRps IdentificacaoRps;

        [System.Xml.Serialization.XmlElementAttribute("Complemento")]
        public tcComplemento[] Complemento;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcComplemento
    {

        public string Nome;

        public string Valor;
    }

    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class BeltaroConsultarLoteRpsEnvio
    {

        public ConsultarLoteRpsEnvio ConsultarLoteRpsEnvio;

        public string Ambiente;
    }

    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class BeltaroConsultarNfseRpsEnvio
    {

        public ConsultarNfseRpsEnvio ConsultarNfseRpsEnvio;

        public string Ambiente;
    }

    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class BeltaroConsultarNfseEnvio
    {

        public string Ambiente;
    }

    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class BeltaroCancelarNfseEnvio
    {

        public CancelarNfseEnvio CancelarNfseEnvio;

        public string Ambiente;
    }
}
