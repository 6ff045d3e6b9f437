using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace nfsecomum
{
    public static class AssinadorXml
    {
        /// <summary>
        /// Enveloped XML signature of the first element named tag, with the certificate's private
        /// key. The reference is "#" + the element's idAttribute value, or the whole document when
        /// idAttribute is null. The Signature is appended to the first element named
        /// signatureParent, or, when that is null, placed right after the signed element.
        /// </summary>
        public static void AssinaXML(X509Certificate2 certificado, string tag, string idAttribute, string signatureParent, ref XmlDocument doc)
        {
            XmlElement elemento = (XmlElement)doc.GetElementsByTagName(tag)[0];

            SignedXml signedXml = new SignedXml(doc);
            signedXml.SigningKey = certificado.PrivateKey;

            Reference reference = new Reference(idAttribute == null ? "" : "#" + elemento.GetAttribute(idAttribute));
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigC14NTransform());
            signedXml.AddReference(reference);

            KeyInfo keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(certificado));
            signedXml.KeyInfo = keyInfo;

            signedXml.ComputeSignature();
            XmlNode assinatura = doc.ImportNode(signedXml.GetXml(), true);

            if (signatureParent != null)
                doc.GetElementsByTagName(signatureParent)[0].AppendChild(assinatura);
            else
                elemento.ParentNode.InsertAfter(assinatura, elemento);
        }
    }
}
