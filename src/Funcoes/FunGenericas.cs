/*
 * Reads per-CNPJ settings from integrador_nfse.xml, finds named values in the complement blocks of
 * a batch, offers small text and number helpers, and builds a CompNfse XML string from a city hall
 * reply. The two-argument MontaCompNfse uses several of these together. It parses the reply, asks
 * CarregaParamNumeroNotaPrefeitura whether to keep the reply's note number as it is or pass it
 * through retornaNumeroNfse, and fills in defaults for missing dates. The methods are static,
 * share no state, and each settings lookup loads the file from disk again.
 */
using System;
using System.Xml;
using nfsetipos;

namespace Funcoes
{
    public static class FunGenericas
    {
        /// <summary>
        /// The file name is a relative path, so it resolves against the process's current
        /// directory. Returns true only when this CNPJ's numeroNotaPrefeitura entry is exactly the
        /// lowercase "s". Any other text, a missing entry or an unknown CNPJ gives false.
        /// </summary>
        public static bool CarregaParamNumeroNotaPrefeitura(string cnpj)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load("integrador_nfse.xml");
            // The first top-level node is skipped, so the file must start with the XML declaration
            // followed by a root holding one block per CNPJ.
            XmlNode node = doc.FirstChild.NextSibling;
            string lNumeroNotaPrefeitura = "";
            foreach (XmlNode nodeTag in node)
            {
                // The first child of each block holds the CNPJ and is compared exactly, so
                // punctuation must match the caller's value. Every matching block is scanned, and
                // later values overwrite earlier ones.
                XmlNode nodeChild = nodeTag.FirstChild;
                if (nodeChild.InnerText.Equals(cnpj))
                {
                    //Avança para a segunda tag
                    nodeChild = nodeChild.NextSibling;

                    while (nodeChild != null)
                    {
                        if (nodeChild.LocalName.Equals("numeroNotaPrefeitura"))
                            lNumeroNotaPrefeitura = nodeChild.InnerText;
                        nodeChild = nodeChild.NextSibling;
                    }
                }
            }
            return lNumeroNotaPrefeitura.Equals("s");
        }


        /// <summary>
        /// Does the same walk as CarregaParamNumeroNotaPrefeitura but for any tag name. Returns the
        /// last value of that tag for the CNPJ, or an empty string when there is none.
        /// </summary>
        public static string CarregaTagIntegrador_nfse(string cnpj, string tag)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load("integrador_nfse.xml");
            XmlNode node = doc.FirstChild.NextSibling;
            string tagCarregar = "";
            foreach (XmlNode nodeTag in node)
            {
                XmlNode nodeChild = nodeTag.FirstChild;
                if (nodeChild.InnerText.Equals(cnpj))
                {
                    //Avança para a segunda tag
                    nodeChild = nodeChild.NextSibling;

                    while (nodeChild != null)
                    {
                        if (nodeChild.LocalName.Equals(tag))
                            tagCarregar = nodeChild.InnerText;
                        nodeChild = nodeChild.NextSibling;
                    }
                }
            }
            return tagCarregar;
        }

        /// <summary>
        /// Busca a chave do configurador dentro no Complemento do Lote enviando
        /// </summary>
        /// <param name="envio"></param>
        /// <returns></returns>
        public static string BuscaChaveConfigurador(BeltaroEnviarLoteRpsEnvio envio)
        {
            // Looks for a complement named chaveconfigurador in any letter case. Every match is
            // logged and the last one wins. The result is an empty string when the batch has no
            // complement block or no such entry.
            string chave = "";
            //BUSCA CHAVE NO CONFIGURADOR
            if (envio.ComplementoLote != null)
            {
                for (int j = 0; j < envio.ComplementoLote.Complemento.Length; j++)
                {
                    if (envio.ComplementoLote.Complemento[j].Nome.ToLower() == "chaveconfigurador")
                    {
                        chave = envio.ComplementoLote.Complemento[j].Valor;
                        nfsecomum.Log.WriteLine("Chave no Configurador: " + chave);
                    }
                }
            }

            return chave;

        }

        /// <summary>
        /// Busca no Complemento do RPS o campo passado como parametro 
        /// </summary>
        /// <param name="envio"></param>
        /// <param name="campo">Campo que deseja buscar</param>
        /// <returns></returns>
        public static string BuscaCampoComplementoRps(BeltaroEnviarLoteRpsEnvio envio, string campo, string numeroRps, string serieRps, sbyte tipo)
        {
            // An RPS matches only when its number, series and type are all equal. Within it, the
            // first complement whose name equals campo, ignoring case, is returned at once. The
            // result is an empty string when nothing matches.
            string chave = "";

            //BUSCA CAMPO NO CONFIGURADOR
            for (int i = 0; i < envio.ComplementoRps.Length; i++)
            {
                if (envio.ComplementoRps[i].IdentificacaoRps.Numero.Equals(numeroRps) && envio.ComplementoRps[i].IdentificacaoRps.Serie.Equals(serieRps) && envio.ComplementoRps[i].IdentificacaoRps.Tipo.Equals(tipo))
                {
                    // The method returns only on a field hit, so a matching RPS without the field
                    // lets the search go on to later RPS entries with the same identification.
                    for (int j = 0; j < envio.ComplementoRps[i].Complemento.Length; j++)
                    {
                        if (envio.ComplementoRps[i].Complemento[j].Nome.ToLower() == campo.ToLower())
                        {
                            chave = envio.ComplementoRps[i].Complemento[j].Valor;
                            nfsecomum.Log.WriteLine("Encontrado " + campo + ":" + chave);
                            return chave;
                        }
                    }
                }
            }
			
            return chave;

        }


        /// <summary>
        /// Cuts the text to at most piTam characters, so "abcdef" with 3 gives "abc". Shorter text
        /// comes back unchanged.
        /// </summary>
        public static String AlfaTamanhoMax(String psString, Int32 piTam)
        {
            if (psString.Length > piTam)
                return psString.Substring(0, piTam);
            else
                return psString;
        }

        /// <summary>
        /// The percentage is rounded to two decimals by formatting it with N2 and parsing it back,
        /// so base 1000 and tax 50 give 5.00. A tax of zero or less returns 0.00 without dividing,
        /// while a positive tax on a zero base throws a division by zero.
        /// </summary>
        public static decimal calculaAliquota(decimal vlrBase, decimal vlrImposto)
        {
            decimal vlrAliquota = 0.00M;
            if (vlrImposto > 0)
            {
                vlrAliquota = Convert.ToDecimal((((vlrImposto * 100) / vlrBase).ToString("N2")));
            }
            return vlrAliquota;
        }

        /// <summary>
        /// Keeps only characters that parse as a one-digit integer, so "12.345/0001-6" gives
        /// "1234500016".
        /// </summary>
        public static string SoNumero(string psValor)
        {
            Int32 iTest;
            string vlrtemp = "";


            for (int i = 0; i < psValor.Length; i++)
            {
                if (Int32.TryParse(psValor[i].ToString(), out iTest))
                {
                    vlrtemp += psValor[i];

                }

            }

            return vlrtemp;
        }

        /// <summary>
        /// Builds a minimal CompNfse by joining strings. Numero, CodigoVerificacao and DataEmissao
        /// are matched in any namespace, while the other names must match exactly as written. The
        /// reply must contain Numero, CodigoVerificacao, DataEmissao and IdentificacaoRps, or
        /// taking item [0] throws.
        /// </summary>
        public static string MontaCompNfse(string respPrefeitura)
        {


            XmlDocument doc = new XmlDocument();
            doc.LoadXml(respPrefeitura);

            // The first Numero in document order is taken as the note number.
            XmlNodeList ChaveNFSe = doc.GetElementsByTagName("Numero", "*");
            //***************************** RPS
            XmlNodeList IdentificacaoRps = doc.GetElementsByTagName("IdentificacaoRps");
            XmlNodeList InfDeclaracaoPrestacaoDados = doc.GetElementsByTagName("InfDeclaracaoPrestacaoServico");
            XmlNodeList DataEmissaoRps = doc.GetElementsByTagName("DataEmissaoRps");

            // The RPS number, series and type are read by position, as the first three children,
            // not by name.
            string IdentificacaoRpsNumero = IdentificacaoRps[0].ChildNodes[0].InnerText;
            string IdentificacaoRpsSerie = IdentificacaoRps[0].ChildNodes[1].InnerText;
            string IdentificacaoRpsTipo = IdentificacaoRps[0].ChildNodes[2].InnerText;
            string dtEmissaoRps = "";

            if (InfDeclaracaoPrestacaoDados != null && InfDeclaracaoPrestacaoDados.Count > 0)
            {
                // The RPS date is read by position as the second child of
                // InfDeclaracaoPrestacaoServico. DataEmissaoRps is used only when that element is
                // absent.
                dtEmissaoRps = InfDeclaracaoPrestacaoDados[0].ChildNodes[1].InnerText;
            }
            else
            {
                if (DataEmissaoRps != null && DataEmissaoRps.Count > 0)
                {
                    dtEmissaoRps = DataEmissaoRps[0].InnerText;
                }
            }
            // A bare ten-character date gets a midnight time appended. When no date is found, the
            // result is just "T00:00:00".
            if (dtEmissaoRps.Length < 12) dtEmissaoRps += "T00:00:00";

            XmlNodeList DataEmissao = doc.GetElementsByTagName("DataEmissao", "*");
            XmlNodeList CodigoVerificacao = doc.GetElementsByTagName("CodigoVerificacao", "*");

            string CompNfse = "<CompNfse>"
                        + "<Nfse>"
                        + "<InfNfse>"
                        + "<Numero>" + ChaveNFSe[0].InnerText + "</Numero>"
                        + "<CodigoVerificacao>" + CodigoVerificacao[0].InnerText + "</CodigoVerificacao>"
                        + "<DataEmissao>" + DataEmissao[0].InnerText + "</DataEmissao>"
                        + "<DeclaracaoPrestacaoServico><InfDeclaracaoPrestacaoServico><Rps><IdentificacaoRps><Numero>" + IdentificacaoRpsNumero + "</Numero><Serie>" + IdentificacaoRpsSerie + "</Serie><Tipo>" + IdentificacaoRpsTipo + "</Tipo></IdentificacaoRps>"
                        + "<DataEmissao>" + dtEmissaoRps + "</DataEmissao> "
                        + "<Status>" + 1 + "</Status></Rps>";
            CompNfse += "</InfDeclaracaoPrestacaoServico></DeclaracaoPrestacaoServico></InfNfse></Nfse></CompNfse>";
            return CompNfse;
        }

        /// <summary>
        /// Adds Competencia, OptanteSimplesNacional and IncentivoFiscal to the one-argument output.
        /// The number goes through retornaNumeroNfse unless the CNPJ's setting is "s". Dates
        /// missing from the reply are padded or left empty instead of causing a failure.
        /// </summary>
        public static string MontaCompNfse(string respPrefeitura, string cnpj)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(respPrefeitura);

            XmlNodeList ChaveNFSe = doc.GetElementsByTagName("Numero", "*");
            //***************************** RPS
            XmlNodeList IdentificacaoRps = doc.GetElementsByTagName("IdentificacaoRps");
            XmlNodeList InfDeclaracaoPrestacaoDados = doc.GetElementsByTagName("InfDeclaracaoPrestacaoServico");
            XmlNodeList DataEmissaoRps = doc.GetElementsByTagName("DataEmissaoRps");
            XmlNodeList ECompetencia = doc.GetElementsByTagName("Competencia", "*");
            XmlNodeList Optante = doc.GetElementsByTagName("OptanteSimplesNacional", "*");
            XmlNodeList IncentivoFiscal = null;

            string IdentificacaoRpsNumero = IdentificacaoRps[0].ChildNodes[0].InnerText;
            string IdentificacaoRpsSerie = IdentificacaoRps[0].ChildNodes[1].InnerText;
            string IdentificacaoRpsTipo = IdentificacaoRps[0].ChildNodes[2].InnerText;
            string dtEmissaoRps = "";
            string numNfse = "";
            string comp = "";

            if (!CarregaParamNumeroNotaPrefeitura(cnpj))
            {
                numNfse = retornaNumeroNfse(ChaveNFSe[0].InnerText);
            }
            else
                numNfse = ChaveNFSe[0].InnerText;
            if (InfDeclaracaoPrestacaoDados != null && InfDeclaracaoPrestacaoDados.Count > 0)
            {
                dtEmissaoRps = InfDeclaracaoPrestacaoDados[0].ChildNodes[1].InnerText;
            }
            else
            {
                if (DataEmissaoRps != null && DataEmissaoRps.Count > 0)
                {
                    dtEmissaoRps = DataEmissaoRps[0].InnerText;
                }
            }
            if (dtEmissaoRps.Length < 12) dtEmissaoRps += "T00:00:00";

            // Status only supplies the IncentivoFiscal fallback; the Status element inside Rps is
            // still written as 1.
            string Status = "2";

            XmlNodeList DataEmissao = doc.GetElementsByTagName("DataEmissao", "*");
            XmlNodeList CodigoVerificacao = doc.GetElementsByTagName("CodigoVerificacao", "*");

            string dtEmissao = "";
            if (DataEmissao != null && DataEmissao.Count > 0)
                dtEmissao = DataEmissao[0].InnerText;

            // A date-time 16 to 18 characters long, such as yyyy-MM-ddTHH:mm at 16, gets ":00"
            // appended. Longer or empty values are left as they are.
            if (dtEmissao.Length > 15 && dtEmissao.Length < 19)
                dtEmissao += ":00";

            if (ECompetencia != null && ECompetencia.Count > 0)
                comp = ECompetencia[0].InnerText;

            // With no Competencia in the reply, the value becomes "T00:00:00".
            if (comp.Length < 12) comp += "T00:00:00";

            // local-name() ignores prefixes, and the first match in document order is used.
            IncentivoFiscal = doc.SelectNodes("//*[local-name()='IncentivoFiscal' or local-name()='IncentivadorCultural']");

            string CompNfse = "<CompNfse>"
                        + "<Nfse>"
                        + "<InfNfse>"
                        + "<Numero>" + numNfse + "</Numero>"
                        + "<CodigoVerificacao>" + CodigoVerificacao[0].InnerText + "</CodigoVerificacao>"
                        + "<DataEmissao>" + dtEmissao + "</DataEmissao>"
                        + "<DeclaracaoPrestacaoServico><InfDeclaracaoPrestacaoServico><Rps><IdentificacaoRps><Numero>" + IdentificacaoRpsNumero + "</Numero><Serie>" + IdentificacaoRpsSerie + "</Serie><Tipo>" + IdentificacaoRpsTipo + "</Tipo></IdentificacaoRps>"
                        + "<DataEmissao>" + dtEmissaoRps + "</DataEmissao> "
                        + "<Status>" + 1 + "</Status></Rps>"
                        + "<Competencia>" + comp + "</Competencia>";


            if (Optante != null && Optante.Count > 0)
                CompNfse += "<OptanteSimplesNacional>" + Optante[0].InnerText + "</OptanteSimplesNacional>";

            // IncentivoFiscal takes the reply's IncentivoFiscal, or the city's IncentivadorCultural;
            // with neither, the value of Status.
            CompNfse += "<IncentivoFiscal>" + (IncentivoFiscal.Count > 0 ? IncentivoFiscal[0].InnerText : Status) + "</IncentivoFiscal>";

            CompNfse += "</InfDeclaracaoPrestacaoServico></DeclaracaoPrestacaoServico></InfNfse></Nfse></CompNfse>";
            return CompNfse;
        }
        /// <summary>
        /// Text longer than 11 characters after trimming loses its first four characters, so
        /// "123400000057" gives 57. The rest is parsed as Int32, which drops leading zeros, and an
        /// empty string gives "0".
        /// </summary>
        public static String retornaNumeroNfse(String numeroNfse)
        {
            Int32 iTmpNumNfse = 0;
            if (numeroNfse.Trim().Length > 11) numeroNfse = Int64.Parse(numeroNfse.Substring(4)).ToString();
            if (numeroNfse != null && numeroNfse != "")
                iTmpNumNfse = Int32.Parse(numeroNfse);
            return iTmpNumNfse.ToString();
        }

        /// <summary>
        /// Turns each line feed into a space and also appends a space after the last piece, so
        /// "a\nb" gives "a b ". Carriage returns are kept.
        /// </summary>
        public static string retiraQuebraLinha(string str)
        {
            string ret = "";

            String[] array = str.Split("\n".ToCharArray());
            foreach (String item in array)
                ret += item + " ";
            return ret;
        }
    }
}
