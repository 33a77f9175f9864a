/*
 * Reads a pipe-delimited text file into a batch of RPS records, checks the provider licensing,
 * validates the batch and sends it as an XML lot to a municipal web service. The file constructor
 * runs MontarLote, ConsultaPermissao and Validar in that order, so the header and the RPS list
 * exist before licensing and counts are checked. Enviar then builds the XmlDocument through
 * MontarXML, posts it and records the attempt in the log in a finally block. MontarXML either
 * signs the document with a certificate the user picks or embeds fixed signature blocks. The
 * private xml field is shared state: CriarTag and CriarTagComValor create their elements from it,
 * so it must be assigned before either is called.
 */
using Converge.ServicoLicenciamento;
using Log;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;

namespace Converge.Core
{
    /// <summary>
    /// Holds one lot: the header values (lot number, lot CPF/CNPJ, municipal registration, declared
    /// count), the parsed RPS list, the XML built from them and the log entry for the send.
    /// </summary>
    internal class LoteRPS
    {
        /// <summary>
        /// Fixed Base64 value written as DigestValue whenever MunicipioTeste is true; nothing in
        /// this class computes it from the generated XML.
        /// </summary>
        private string digestFake = "lgOBsV9KipwVMg8qKnil8+dKWts=";

        /// <summary>
        /// Fixed Base64 value written as SignatureValue in the same MunicipioTeste branches, paired
        /// with digestFake.
        /// </summary>
        private string assinaturaFake = "PBkBjTt0c8qfVZZuHIK0p0wIGOGwPeU1gpVQ8a5QXkIAHXKGHl5d33KNPQ6b6tt284mSx3gWQ2O5y7LRZziino+OdK2UIfRy0WsIMHTLEluXgT3Sp2vdPfpTih4pjn/af1n+cACcVoTOSR2Rrp6J2rgid+IzNxrSBH2byA4bpx733WvMV8791t9fDqWB3g8EqYREbHuheKAaOjOGKAewV6NW8rT+dkP4s53ihiwUQRLHIDNKcHxdzFI6BLlxMY9bLeporaxOwOlSjex4iGM0SO2R6DJzeQte7Ff5+cEjMAdG+UOpVIneshziK0duCeesmGSBODwoMPJaPxNQUyFQUg==";

        /// <summary>
        /// Fixed Base64 value written as X509Certificate inside KeyInfo in the MunicipioTeste
        /// branches.
        /// </summary>
        private string certificadoFake = "MIIIHzCCBgegAwIBAgIQICNap0xIyv0sFXiNp8MeezANBgkqhkiG9w0BAQsFADCBgDELMAkGA1UEBhMCQlIxEzARBgNVBAoTCklDUC1CcmFzaWwxNjA0BgNVBAsTLVNlY3JldGFyaWEgZGEgUmVjZWl0YSBGZWRlcmFsIGRvIEJyYXNpbCAtIFJGQjEkMCIGA1UEAxMbQUMgSW5zdGl0dXRvIEZlbmFjb24gUkZCIEczMB4XDTIyMDMxNzE3MTcwNFoXDTIzMDMxNzE3MTcwNFowgeYxCzAJBgNVBAYTAkJSMRMwEQYDVQQKDApJQ1AtQnJhc2lsMTYwNAYDVQQLDC1TZWNyZXRhcmlhIGRhIFJlY2VpdGEgRmVkZXJhbCBkbyBCcmFzaWwgLSBSRkIxFTATBgNVBAsMDFJGQiBlLUNQRiBBMTESMBAGA1UECwwJRU0gQlJBTkNPMRcwFQYDVQQLDA4wMTU3ODYyNDAwMDMxNTETMBEGA1UECwwKUFJFU0VOQ0lBTDExMC8GA1UEAwwoRUxJWkFOR0VMQSBEQSBTSUxWQSBGRVJSRUlSQTowMDAyMjYyMzEyNDCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBAJtv3kWujO/1rJn6WvBWU9ed2eTyvx8Dinq2eaYXrQP68W1bN3daKfFlHmVZraeVcfElzGUcocNR+Dc23H/ChA1OXFhdvQ1B3x9dEvLa1PhELlUjZJuLiLCW24V0zkhA9PnwtH0j5Ohuw82F4KNpms0Pk+a8NypKggwMzsm1RawR4BN4KVI+RUaNFbhTlXYL+4p6qJEBOySa+SP8a7Y5qcGYCO1F+uwTwP45EZ4trE4YAjzW4hdTe0F5kE0ertbb+pOVd2X2okNahqp2tNIJAyoMECUgFnYLM9tmpYIoulUyzbS13xUOdwZR9NKKlZdTn5c54l38ObbpK2xt7CA9v9UCAwEAAaOCAyswggMnMIG1BgNVHREEga0wgaqgQgYFYEwBAwGgOQQ3MDMwNDE5ODMwMDAyMjYyMzEyNDAwMDAwMDAwMDAwMDAwMDAwMDAxMTE2NDYzMDAwMDBTU1BNU6AXBgVgTAEDBqAOBAwwMDAwMDAwMDAwMDCgNAYFYEwBAwWgKwQpMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDCBFWVseXp6YW5nZWxhQGdtYWlsLmNvbTAJBgNVHRMEAjAAMB8GA1UdIwQYMBaAFCbHlD16h35/S3iKhz3gz7XOqbDaMIGGBgNVHSAEfzB9MHsGBmBMAQIBIjBxMG8GCCsGAQUFBwIBFmNodHRwOi8vaWNwLWJyYXNpbC5hY2ZlbmFjb24uY29tLmJyL3JlcG9zaXRvcmlvL2RwYy9BQy1JbnN0aXR1dG8tRmVuYWNvbi1SRkIvRFBDX0FDX0lGZW5hY29uX1JGQi5wZGYwgcoGA1UdHwSBwjCBvzBeoFygWoZYaHR0cDovL2ljcC1icmFzaWwuYWNmZW5hY29uLmNvbS5ici9yZXBvc2l0b3Jpby9sY3IvQUNJbnN0aXR1dG9GZW5hY29uUkZCRzMvTGF0ZXN0Q1JMLmNybDBdoFugWYZXaHR0cDovL2ljcC1icmFzaWwub3V0cmFsY3IuY29tLmJyL3JlcG9zaXRvcmlvL2xjci9BQ0luc3RpdHV0b0ZlbmFjb25SRkJHMy9MYXRlc3RDUkwuY3JsMA4GA1UdDwEB/wQEAwIF4DAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwgbsGCCsGAQUFBwEBBIGuMIGrMGYGCCsGAQUFBzAChlpodHRwOi8vaWNwLWJyYXNpbC5hY2ZlbmFjb24uY29tLmJyL3JlcG9zaXRvcmlvL2NlcnRpZmljYWRvcy9BQ19JbnN0aXR1dG9fRmVuYWNvbl9SRkJHMy5wN2MwQQYIKwYBBQUHMAGGNWh0dHA6Ly9vY3NwLWFjLWluc3RpdHV0by1mZW5hY29uLXJmYi5jZXJ0aXNpZ24uY29tLmJyMA0GCSqGSIb3DQEBCwUAA4ICAQBs/1cRtlfe73nOrL+IgG35O//JbRgyE5ycDS9IP18ZL2NBLixgU2wD7ffh0rAci95IV3iHdzMC5fjd89YK/DhQAFyrBEk4A1zs7AD8LRzl+Fo3rulZUDxV7kzLWebHl13xAcBG73grwGRrArI1VE78S26Lg/IKf0JROqcTpLksE0PYhJSJ3B6y7SXVrgO5DlrNMtkbLV3GP2QtSvLMLHmM6wx9vlRqKsDIVQK3BbpIMG0BTGtD7Dxi538r0XGFlfPFYTkJSrNIsXqHAgasuEOveXDs3eUY6DamdJqTE9pmzw0j3Sh5ifBnWoNw/sRD8tsvOJOa+oMh9d8uFQaJK45BUbMSRUWxPn6cCI5sHOGCXFo7KdmEdvwsbv/ItOoG5AkX1pKXo4280N35NkEImBTZ04Dw0JPqMLB+qaQQwE2eCsDglnZaE0CYKSQiavBWtjJHm8OSV4pwTTUMhSpCpYpafz527p84p8t8yn4piBg6O6WkA1yvKnZ13H6TNFaHYTRuzJ3FHV+VX97euS2XbK1bu+NUxb9oA+bR9PshJId0GUCJZ/fGJAuDSzfU7CPBdRPDCh+57LDhvbHZdxjOcqdNwZPtxKfNAHC1t5rLpgzoyDxJS8f0/T2i5z/m3gljATGnkVacstHyByfpnFhvfyylENz7WuvIkbfU85J7sYvY2g==";

        /// <summary>
        /// Created by MontarXML and read by AssinarXML and Enviar; it stays null until MontarXML
        /// runs, so CriarTag or CriarTagComValor called earlier throw NullReferenceException.
        /// </summary>
        private XmlDocument xml;

        public string MunicipioPrestacaoServico { get; set; }
        /// <summary>
        /// Chooses how MontarXML ends: true embeds the fixed signature blocks, false calls
        /// AssinarXML. The file constructor sets it to false, and the log constructor leaves the
        /// bool default, which is also false.
        /// </summary>
        public bool MunicipioTeste { get; set; }
        public string NumeroLote { get; set; }
        public string CpfCnpjLote { get; set; }
        public string InscricaoMunicipalLote { get; set; }
        /// <summary>
        /// Declared count from header field 4; capped at 200 by MontarLote and required by Validar
        /// to equal ListaRPS.Count.
        /// </summary>
        public int QuantidadeRps { get; set; }
        public List<RPS> ListaRPS { get; set; }

        /// <summary>
        /// Assigned only when Enviar gets a response without ListaMensagemRetorno; it stays null
        /// after a failed send.
        /// </summary>
        public RetornoEnvio ResultadoDoEnvio { get; set; }

        /// <summary>
        /// Created at the end of the file constructor with the raw lines; Enviar fills in the XML,
        /// municipality, send time and protocol before saving it.
        /// </summary>
        private LogManager.ItemLog itemLog;

        /// <summary>
        /// Builds a lot from a file. Any exception from the read, parse, licensing or validation
        /// steps escapes the constructor, so no half-checked object is returned.
        /// </summary>
        public LoteRPS(string nomeArquivo, string municipioPrestacao)
        {
            MunicipioPrestacaoServico = municipioPrestacao;
            MunicipioTeste = false;
            ListaRPS = new List<RPS>();
            string[] linha;
            try
            {
                // Reads the file as UTF-8. Any read failure, such as a missing file or denied
                // access, is replaced by a generic message, and the original exception is not kept
                // as an inner exception.
                linha = File.ReadAllLines(nomeArquivo, System.Text.Encoding.GetEncoding("UTF-8"));
            }
            catch (Exception)
            {
                throw new Exception("Erro na leitura do Arquivo");
            }
            MontarLote(linha);
            // Must follow MontarLote because it collects the provider CPF/CNPJs from ListaRPS;
            // with an empty list, no per-provider query is made.
            ConsultaPermissao();
            Validar();
            // Created last, so a log item exists only for lots that passed parsing, licensing and
            // validation.
            itemLog = new LogManager.ItemLog { Arquivo = linha };
        }

        /// <summary>
        /// Rebuilds a lot from a stored log entry using its saved lines and municipality. It
        /// repeats parsing and validation but skips the licensing query and does not create
        /// itemLog.
        /// </summary>
        public LoteRPS(LogManager.ItemLog item)
        {
            MunicipioPrestacaoServico = item.Municipio;
            ListaRPS = new List<RPS>();
            MontarLote(item.Arquivo);
            Validar();
        }

        /// <summary>
        /// Builds the whole request under the root element with the DOM helpers. Element order
        /// follows call order, and empty optional values are dropped by CriarTagComValor, so only
        /// populated fields appear.
        /// </summary>
        private void MontarXML()
        {
            xml = new XmlDocument();
            // The root is created with xml as its parent node and carries the namespace as a plain
            // xmlns attribute set through CriarTag.
            XmlElement servicoXmls = CriarTag("EnviarLoteRpsEnvio", xml, "xmlns", "http://www.abrasf.org.br/nfse.xsd");
            // The Id "lote01" is the target of the lot-level signature: the fixed block references
            // "#lote01" and AssinarXML reads this attribute back.
            XmlElement loteRPS = CriarTag("LoteRps", servicoXmls, "Id", "lote01", "versao", "2.04");
            CriarTagComValor("NumeroLote", NumeroLote, loteRPS);
            XmlElement prestador = CriarTag("Prestador", loteRPS);
            XmlElement cpfNpj = CriarTag("CpfCnpj", prestador);
            // A document longer than 11 characters goes under Cnpj, otherwise under Cpf. For
            // example, 14 digits such as "12345678000199" gives Cnpj and 11 digits gives Cpf. The
            // same rule is repeated for provider, taker, intermediary and supplier.
            CriarTagComValor(CpfCnpjLote.Length > 11 ? "Cnpj" : "Cpf", CpfCnpjLote, cpfNpj);
            CriarTagComValor("InscricaoMunicipal", InscricaoMunicipalLote, prestador);
            // Written from the header value, not from ListaRPS.Count; Validar has already ensured
            // the two agree.
            CriarTagComValor("QuantidadeRps", QuantidadeRps.ToString(), loteRPS);
            XmlElement listRPS = CriarTag("ListaRps", loteRPS);

            // One outer Rps element per parsed record, in file order.
            foreach (RPS RPS in ListaRPS)
            {
                XmlElement infXml = CriarTag("Rps", listRPS);
                // The Id "RPS-" plus the RPS number is what each per-RPS signature references. For
                // example, number 42 gives Id "RPS-42" and reference "#RPS-42", so duplicate RPS
                // numbers produce duplicate Ids.
                XmlElement inf = CriarTag("InfDeclaracaoPrestacaoServico", infXml, "Id", "RPS-" + RPS.NumeroRps);
                XmlElement xRPS = CriarTag("Rps", inf);
                XmlElement identificacaoRPS = CriarTag("IdentificacaoRps", xRPS);
                CriarTagComValor("Numero", RPS.NumeroRps, identificacaoRPS);
                CriarTagComValor("Serie", RPS.Serie, identificacaoRPS);
                CriarTagComValor("Tipo", RPS.Tipo, identificacaoRPS);
                CriarTagComValor("DataEmissao", RPS.DataEmissao, xRPS);
                CriarTagComValor("Status", RPS.Status, xRPS);
                // The substituted-RPS group is written only when the substituted number is
                // present; its series and type alone do not create it.
                if (!string.IsNullOrEmpty(RPS.NumeroRpsSubstituido))
                {
                    XmlElement rpsSubstituido = CriarTag("RpsSubstituido", xRPS);
                    CriarTagComValor("Numero", RPS.NumeroRpsSubstituido, rpsSubstituido);
                    CriarTagComValor("Serie", RPS.SerieRpsSubstituido, rpsSubstituido);
                    CriarTagComValor("Tipo", RPS.TipoRpsSubstituido, rpsSubstituido);
                }
                CriarTagComValor("Competencia", RPS.Competencia, inf);
                XmlElement serv = CriarTag("Servico", inf);
                XmlElement valores = CriarTag("Valores", serv);
                CriarTagComValor("ValorServicos", RPS.ValorServico, valores);
                CriarTagComValor("ValorDeducoes", RPS.ValorDeducoes, valores);
                CriarTagComValor("ValorPis", RPS.ValorPis, valores);
                CriarTagComValor("ValorCofins", RPS.ValorCofins, valores);
                CriarTagComValor("ValorInss", RPS.ValorInss, valores);
                CriarTagComValor("ValorIr", RPS.ValorIr, valores);
                CriarTagComValor("ValorCsll", RPS.ValorCsll, valores);
                CriarTagComValor("OutrasRetencoes", RPS.OutrasRetencoes, valores);
                CriarTagComValor("ValTotTributos", RPS.ValTotTributos, valores);
                CriarTagComValor("ValorIss", RPS.ValorIss, valores);
                CriarTagComValor("Aliquota", RPS.Aliquota, valores);
                CriarTagComValor("DescontoIncondicionado", RPS.DescontoIncondicionado, valores);
                CriarTagComValor("DescontoCondicionado", RPS.DescontoCondicionado, valores);
                CriarTagComValor("IssRetido", RPS.IssRetido, serv);
                // ResponsavelRetencao is written only when IssRetido parses as an integer equal to
                // 1. "1" includes it; "2", "" or non-numeric text leave it out.
                if (int.TryParse(RPS.IssRetido, out _) && int.Parse(RPS.IssRetido) == 1)
                {
                    CriarTagComValor("ResponsavelRetencao", RPS.ResponsavelRetencao, serv);
                }

                CriarTagComValor("ItemListaServico", RPS.ItemListaServico, serv);
                CriarTagComValor("CodigoCnae", RPS.CodigoCnae, serv);
                CriarTagComValor("CodigoTributacaoMunicipio", RPS.CodigoTributacaoMunicipio, serv);
                CriarTagComValor("CodigoNbs", RPS.CodigoNbs, serv);
                CriarTagComValor("Discriminacao", RPS.Discriminacao, serv);
                CriarTagComValor("CodigoMunicipio", RPS.CodigoMunicipio, serv);
                CriarTagComValor("CodigoPais", RPS.CodigoPais, serv);
                CriarTagComValor("ExigibilidadeISS", RPS.ExigibilidadeISS, serv);
                CriarTagComValor("IdentifNaoExigibilidade", RPS.IdentifNaoExigibilidade, serv);
                CriarTagComValor("MunicipioIncidencia", RPS.MunicipioIncidencia, serv);
                CriarTagComValor("NumeroProcesso", RPS.NumeroProcesso, serv);
                XmlElement prestadorXml = CriarTag("Prestador", inf);
                XmlElement cpf = CriarTag("CpfCnpj", prestadorXml);
                // Each RPS uses its own provider document here, which can differ from the
                // lot-level CpfCnpjLote.
                CriarTagComValor(RPS.CpfCnpjPrestador.Length > 11 ? "Cnpj" : "Cpf", RPS.CpfCnpjPrestador, cpf);
                CriarTagComValor("InscricaoMunicipal", RPS.ImPrestador, prestadorXml);
                // The taker block appears only with a CPF/CNPJ or a NIF. A NIF-only taker gets
                // NifTomador, RazaoSocial and the optional foreign address and contact, but no
                // identification and no domestic address.
                if (!string.IsNullOrEmpty(RPS.CpfCnpjTomador) || !string.IsNullOrEmpty(RPS.NifTomador))
                {
                    XmlElement tomador = CriarTag("TomadorServico", inf);
                    if (!string.IsNullOrEmpty(RPS.CpfCnpjTomador))
                    {
                        XmlElement identTomador = CriarTag("IdentificacaoTomador", tomador);
                        XmlElement cpfCnpjTomador = CriarTag("CpfCnpj", identTomador);
                        CriarTagComValor(RPS.CpfCnpjTomador.Length > 11 ? "Cnpj" : "Cpf", RPS.CpfCnpjTomador, cpfCnpjTomador);
                        CriarTagComValor("InscricaoMunicipal", RPS.ImTomador, identTomador);
                    }
                    CriarTagComValor("NifTomador", RPS.NifTomador, tomador);
                    CriarTagComValor("RazaoSocial", RPS.RazaoSocialTomador, tomador);
                    // The domestic address group depends on CpfCnpjTomador, not on the address
                    // fields, so an address without a CPF/CNPJ is not written.
                    if (!string.IsNullOrEmpty(RPS.CpfCnpjTomador))
                    {
                        XmlElement endereco = CriarTag("Endereco", tomador);
                        CriarTagComValor("Endereco", RPS.EnderecoTomador, endereco);
                        CriarTagComValor("Numero", RPS.NumeroTomador, endereco);
                        CriarTagComValor("Complemento", RPS.ComplementoTomador, endereco);
                        CriarTagComValor("Bairro", RPS.BairroTomador, endereco);
                        CriarTagComValor("CodigoMunicipio", RPS.CodigoMunicipioTomador, endereco);
                        CriarTagComValor("Uf", RPS.UfTomador, endereco);
                        CriarTagComValor("Cep", RPS.CepTomador, endereco);
                    }
                    // The foreign address group is written when either the country code or the
                    // full foreign address is present.
                    if (!string.IsNullOrEmpty(RPS.CodigoPaisTomador) || !string.IsNullOrEmpty(RPS.EnderecoExteriorTomador))
                    {
                        XmlElement enderecoExterior = CriarTag("EnderecoExterior", tomador);
                        CriarTagComValor("CodigoPais", RPS.CodigoPaisTomador, enderecoExterior);
                        CriarTagComValor("EnderecoCompletoExterior", RPS.EnderecoExteriorTomador, enderecoExterior);
                    }
                    if (!string.IsNullOrEmpty(RPS.TelefoneTomador) || !string.IsNullOrEmpty(RPS.EmailTomador))
                    {
                        XmlElement contato = CriarTag("Contato", tomador);
                        CriarTagComValor("Telefone", RPS.TelefoneTomador, contato);
                        CriarTagComValor("Email", RPS.EmailTomador, contato);
                    }
                }
                // The intermediary group is created only when the intermediary CPF/CNPJ is
                // present; its registration, name and municipality are then added if non-empty.
                if (!string.IsNullOrEmpty(RPS.CpfCnpjIntermediario))
                {
                    XmlElement intermediario = CriarTag("Intermediario", inf);
                    XmlElement ident = CriarTag("IdentificacaoIntermediario", intermediario);
                    XmlElement cpfIntermediario = CriarTag("CpfCnpj", ident);
                    if (!string.IsNullOrEmpty(RPS.CpfCnpjIntermediario))
                    {
                        CriarTagComValor(RPS.CpfCnpjIntermediario.Length > 11 ? "Cnpj" : "Cpf", RPS.CpfCnpjIntermediario, cpfIntermediario);
                    }
                    CriarTagComValor("InscricaoMunicipal", RPS.ImIntermediario, ident);
                    CriarTagComValor("RazaoSocial", RPS.RazaoSocialIntermediario, intermediario);
                    CriarTagComValor("CodigoMunicipio", RPS.CodigoMunicipioIntermediario, intermediario);
                }
                // The construction group depends on CodigoObra; an Art value without a CodigoObra
                // is not written.
                if (!string.IsNullOrEmpty(RPS.CodigoObra))
                {
                    XmlElement constCivil = CriarTag("ConstrucaoCivil", inf);
                    CriarTagComValor("CodigoObra", RPS.CodigoObra, constCivil);
                    CriarTagComValor("Art", RPS.Art, constCivil);
                }
                CriarTagComValor("RegimeEspecialTributacao", RPS.RegimeEspecialTributacao, inf);
                CriarTagComValor("OptanteSimplesNacional", RPS.OptanteSimplesNacional, inf);
                CriarTagComValor("IncentivoFiscal", RPS.IncentivoFiscal, inf);
                // The event group depends on IdentificacaoEvento; a description alone is not
                // written.
                if (!string.IsNullOrEmpty(RPS.IdentificacaoEvento))
                {
                    XmlElement eventoTeatral = CriarTag("Evento", inf);
                    CriarTagComValor("IdentificacaoEvento", RPS.IdentificacaoEvento, eventoTeatral);
                    CriarTagComValor("DescricaoEvento", RPS.DescricaoEvento, eventoTeatral);
                }
                CriarTagComValor("InformacoesComplementares", RPS.InformacoesComplementares, inf);

                // The deduction group is keyed on TipoDeducao. IdentificacaoDocumentoDeducao is
                // always created inside it, and its NFS-e, NF-e and other-document children are
                // each added only when their key field is set, so the element can be left empty.
                if (!string.IsNullOrEmpty(RPS.TipoDeducao))
                {
                    XmlElement deducaoTemp = CriarTag("Deducao", inf);
                    CriarTagComValor("TipoDeducao", RPS.TipoDeducao, deducaoTemp);
                    CriarTagComValor("DescricaoDeducao", RPS.DescricaoDeducao, deducaoTemp);
                    XmlElement iddoc = CriarTag("IdentificacaoDocumentoDeducao", deducaoTemp);
                    if (!string.IsNullOrEmpty(RPS.NumeroNfse))
                    {
                        XmlElement nfse = CriarTag("IdentificacaoNfse", iddoc);
                        CriarTagComValor("CodigoMunicipioGerador", RPS.CodigoMunicipioGerador, nfse);
                        CriarTagComValor("NumeroNfse", RPS.NumeroNfse, nfse);
                        CriarTagComValor("CodigoVerificacao", RPS.CodigoVerificacao, nfse);
                    }
                    if (!string.IsNullOrEmpty(RPS.NumeroNfe))
                    {
                        XmlElement nfe = CriarTag("IdentificacaoNfe", iddoc);
                        CriarTagComValor("NumeroNfe", RPS.NumeroNfe, nfe);
                        CriarTagComValor("UfNfe", RPS.UfNfe, nfe);
                        CriarTagComValor("ChaveAcessoNfe", RPS.ChaveAcessoNfe, nfe);
                    }
                    if (!string.IsNullOrEmpty(RPS.IdentificacaoDocumento))
                    {
                        XmlElement outroDocumento = CriarTag("OutroDocumento", iddoc);
                        CriarTagComValor("IdentificacaoDocumento", RPS.IdentificacaoDocumento, outroDocumento);
                    }
                    if (!string.IsNullOrEmpty(RPS.CpfCnpjFornecedor) || !string.IsNullOrEmpty(RPS.NifFornecedor))
                    {
                        XmlElement dadosFornecedor = CriarTag("DadosFornecedor", deducaoTemp);
                        if (!string.IsNullOrEmpty(RPS.CpfCnpjFornecedor))
                        {
                            XmlElement identFornecedor = CriarTag("IdentificacaoFornecedor", dadosFornecedor);
                            XmlElement cpfIdentFornecedor = CriarTag("CpfCnpj", identFornecedor);
                            CriarTagComValor(RPS.CpfCnpjFornecedor.Length > 11 ? "Cnpj" : "Cpf", RPS.CpfCnpjFornecedor, cpfIdentFornecedor);
                        }
                        if (!string.IsNullOrEmpty(RPS.NifFornecedor))
                        {
                            XmlElement fornecedorEstrangeiro = CriarTag("FornecedorExterior", dadosFornecedor);
                            CriarTagComValor("NifFornecedor", RPS.NifFornecedor, fornecedorEstrangeiro);
                            CriarTagComValor("CodigoPais", RPS.CodigoPaisFornecedor, fornecedorEstrangeiro);
                        }
                    }
                    // The deduction's DataEmissao reuses the RPS emission date.
                    CriarTagComValor("DataEmissao", RPS.DataEmissao, deducaoTemp);
                    CriarTagComValor("ValorDedutivel", RPS.ValorDedutivel, deducaoTemp);
                    CriarTagComValor("ValorUtilizadoDeducao", RPS.ValorUtilizadoDeducao, deducaoTemp);
                }

                // For MunicipioTeste, a Signature block with the fixed field values is appended
                // inside the outer Rps, next to InfDeclaracaoPrestacaoServico, and references that
                // element's Id.
                if (MunicipioTeste)
                {
                    XmlElement sig = CriarTag("Signature", infXml, "xmlns", "http://www.w3.org/2000/09/xmldsig#");
                    XmlElement signedInfo = CriarTag("SignedInfo", sig);
                    CriarTag("CanonicalizationMethod", signedInfo, "Algorithm", "http://www.w3.org/TR/2001/REC-xml-c14n-20010315");
                    CriarTag("SignatureMethod", signedInfo, "Algorithm", "http://www.w3.org/2000/09/xmldsig#rsa-sha1");
                    XmlElement reference = CriarTag("Reference", signedInfo, "URI", "#RPS-" + RPS.NumeroRps);
                    XmlElement transform = CriarTag("Transforms", reference);
                    CriarTag("Transform", transform, "Algorithm", "http://www.w3.org/2000/09/xmldsig#enveloped-signature");
                    CriarTag("Transform", transform, "Algorithm", "http://www.w3.org/TR/2001/REC-xml-c14n-20010315");
                    CriarTag("DigestMethod", reference, "Algorithm", "http://www.w3.org/2000/09/xmldsig#sha1");
                    CriarTagComValor("DigestValue", digestFake, reference);
                    CriarTagComValor("SignatureValue", assinaturaFake, sig);
                    XmlElement keyInfo = CriarTag("KeyInfo", sig);
                    XmlElement x509Data = CriarTag("X509Data", keyInfo);
                    CriarTagComValor("X509Certificate", certificadoFake, x509Data);
                }
            }
            // The lot-level fixed Signature block goes under the root after LoteRps and references
            // "#lote01", the same place AssinarXML puts the computed lot signature.
            if (MunicipioTeste)
            {
                XmlElement sig = CriarTag("Signature", servicoXmls, "xmlns", "http://www.w3.org/2000/09/xmldsig#");
                XmlElement signedInfo = CriarTag("SignedInfo", sig);
                CriarTag("CanonicalizationMethod", signedInfo, "Algorithm", "http://www.w3.org/TR/2001/REC-xml-c14n-20010315");
                CriarTag("SignatureMethod", signedInfo, "Algorithm", "http://www.w3.org/2000/09/xmldsig#rsa-sha1");
                XmlElement reference = CriarTag("Reference", signedInfo, "URI", "#lote01");
                XmlElement transform = CriarTag("Transforms", reference);
                CriarTag("Transform", transform, "Algorithm", "http://www.w3.org/2000/09/xmldsig#enveloped-signature");
                CriarTag("Transform", transform, "Algorithm", "http://www.w3.org/TR/2001/REC-xml-c14n-20010315");
                CriarTag("DigestMethod", reference, "Algorithm", "http://www.w3.org/2000/09/xmldsig#sha1");
                CriarTagComValor("DigestValue", digestFake, reference);
                CriarTagComValor("SignatureValue", assinaturaFake, sig);
                XmlElement keyInfo = CriarTag("KeyInfo", sig);
                XmlElement x509Data = CriarTag("X509Data", keyInfo);
                CriarTagComValor("X509Certificate", certificadoFake, x509Data);
            }
            // Real signing must run after the whole tree is built because each digest covers the
            // finished elements.
            if (!MunicipioTeste)
            {
                AssinarXML();
            }
        }

        /// <summary>
        /// Signs each RPS and then the lot with one RSA key from a certificate in the current
        /// user's personal store, chosen in a selection dialog. Cancelling the dialog or choosing
        /// nothing throws.
        /// </summary>
        private void AssinarXML()
        {
            System.Security.Cryptography.X509Certificates.X509Store store = new System.Security.Cryptography.X509Certificates.X509Store(System.Security.Cryptography.X509Certificates.StoreName.My, System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
            store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);
            System.Security.Cryptography.X509Certificates.X509Certificate2Collection collection = System.Security.Cryptography.X509Certificates.X509Certificate2UI.SelectFromCollection(store.Certificates, "Selecionar certificado", "Selecione um certificado válido.", System.Security.Cryptography.X509Certificates.X509SelectionFlag.SingleSelection);
            System.Security.Cryptography.X509Certificates.X509Certificate2 cert;
            if (collection.Count > 0)
            { cert = collection[0]; }
            else
            { throw new Exception("Certificado não selecionado."); }
            // The cast throws InvalidCastException if the private key object is not an
            // RSACryptoServiceProvider.
            System.Security.Cryptography.RSACryptoServiceProvider rsacsp = (System.Security.Cryptography.RSACryptoServiceProvider)cert.PrivateKey;

            // One SignedXml instance is reused for every signature; only its reference list and
            // KeyInfo change between passes.
            System.Security.Cryptography.Xml.SignedXml signed = new System.Security.Cryptography.Xml.SignedXml(xml);
            signed.SigningKey = rsacsp;

            System.Security.Cryptography.Xml.Reference reference;
            System.Security.Cryptography.Xml.KeyInfo keyInfo;
            XmlElement xmlDigitalSignature;

            // Each InfDeclaracaoPrestacaoServico gets its own signature. The appended elements are
            // Signature elements, so the node list being iterated does not grow.
            foreach (XmlElement element in xml.GetElementsByTagName("InfDeclaracaoPrestacaoServico"))
            {
                //Assina os RPS
                reference = new System.Security.Cryptography.Xml.Reference("#" + element.GetAttribute("Id"));
                reference.AddTransform(new System.Security.Cryptography.Xml.XmlDsigEnvelopedSignatureTransform());
                // false selects canonical XML without comments, together with the
                // enveloped-signature transform, matching the Transforms in the MunicipioTeste
                // block.
                reference.AddTransform(new System.Security.Cryptography.Xml.XmlDsigC14NTransform(false));
                signed.AddReference(reference);
                signed.ComputeSignature();
                keyInfo = new System.Security.Cryptography.Xml.KeyInfo();
                // Only the signer's certificate is embedded in KeyInfo, without its chain.
                keyInfo.AddClause(new System.Security.Cryptography.Xml.KeyInfoX509Data(cert, System.Security.Cryptography.X509Certificates.X509IncludeOption.EndCertOnly));
                signed.KeyInfo = keyInfo;
                xmlDigitalSignature = signed.GetXml();
                // The signature is imported into xml before it is appended to the outer Rps, so it
                // becomes a sibling of the signed element.
                element.ParentNode.AppendChild(xml.ImportNode(xmlDigitalSignature, true));
                // Clearing the references is what limits the next ComputeSignature to the next
                // RPS; without it, later signatures would also cover every earlier RPS.
                signed.SignedInfo.References.Clear();
            }
            // The lot is signed last, so its digest over LoteRps includes all the RPS signatures
            // already appended inside ListaRps. The signature is then appended to the root after
            // LoteRps.
            XmlElement eleRPS = xml.GetElementsByTagName("LoteRps")[0] as XmlElement;
            reference = new System.Security.Cryptography.Xml.Reference("#" + eleRPS.GetAttribute("Id"));
            reference.AddTransform(new System.Security.Cryptography.Xml.XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new System.Security.Cryptography.Xml.XmlDsigC14NTransform(false));
            signed.AddReference(reference);
            signed.ComputeSignature();
            keyInfo = new System.Security.Cryptography.Xml.KeyInfo();
            keyInfo.AddClause(new System.Security.Cryptography.Xml.KeyInfoX509Data(cert, System.Security.Cryptography.X509Certificates.X509IncludeOption.EndCertOnly));
            signed.KeyInfo = keyInfo;
            xmlDigitalSignature = signed.GetXml();
            eleRPS.ParentNode.AppendChild(xml.ImportNode(xmlDigitalSignature, true));
        }

        /// <summary>
        /// Parses in two passes: the first finds the header, and the second groups detail lines
        /// under each RPS line. Record types are told apart by their first three characters.
        /// </summary>
        private void MontarLote(string[] linha)
        {
            bool temCabecalho = false;
            for (int i = 0; i < linha.Length; i++)
            {
                // Only the first line starting with "991" is taken as the header, and the break
                // below ignores any later ones. For example, "991|15|12345678000199|123|2" gives
                // lot 15, that CNPJ, registration 123 and 2 RPS, with each field trimmed.
                if (linha[i].StartsWith("991"))
                {
                    try
                    {
                        string[] cabecalho = linha[i].Split('|');
                        NumeroLote = cabecalho[1].Trim();
                        CpfCnpjLote = cabecalho[2].Trim();
                        InscricaoMunicipalLote = cabecalho[3].Trim();
                        // Any parse failure here is reported as the generic header-reading error;
                        // the declared count is capped at 200 with its own message.
                        QuantidadeRps = int.Parse(cabecalho[4]);
                        temCabecalho = true;
                    }
                    catch (Exception)
                    {
                        throw new Exception("Erro na leitura do Cabeçalho.");
                    }
                    // This check sits outside the try, so its own message is not replaced by the
                    // generic header error.
                    if (QuantidadeRps > 200)
                    {
                        throw new Exception("Número de notas excedido, máximo permitido é 200.");
                    }
                    break;
                }
            }

            if (!temCabecalho)
            { throw new Exception("Linha de Cabeçalho ausente no arquivo."); }

            // Second pass. A line of more than three characters starting with "992" opens a new
            // RPS, and the lines after it are routed by prefix until a blank line or the next
            // "992".
            int indice = 0;
            while (indice < linha.Length)
            {
                // Requires at least four characters, so a bare "992" line or a blank line is
                // skipped instead of opening a record.
                if (linha[indice] != "" && linha[indice].Length > 3)
                {
                    if (linha[indice].Substring(0, 3) == "992")
                    {
                        // The RPS receives this lot, so it can reach the lot's values while
                        // parsing or validating.
                        RPS rPS = new RPS(linha[indice], this);
                        ListaRPS.Add(rPS);
                        indice++;
                        // The loop stops on a blank line or on the next "992" without consuming
                        // it, so the outer loop re-examines that line. Prefixes other than 993 to
                        // 997 are ignored.
                        for (; indice < linha.Length && linha[indice] != "" && linha[indice].Substring(0, 3) != "992"; indice++)
                        {
                            if (linha[indice].Substring(0, 3) == "993")
                            {
                                rPS.LerServico(linha[indice]);
                            }
                            else if (linha[indice].Substring(0, 3) == "994")
                            {
                                rPS.LerIntermediario(linha[indice]);
                            }
                            else if (linha[indice].Substring(0, 3) == "995")
                            {
                                rPS.LerObra(linha[indice]);
                            }
                            else if (linha[indice].Substring(0, 3) == "996")
                            {
                                rPS.LerEvento(linha[indice]);
                            }
                            else if (linha[indice].Substring(0, 3) == "997")
                            {
                                rPS.LerDeducao(linha[indice]);
                            }
                        }
                    }
                    else
                    {
                        // Lines that do not start with "992" and are not inside an RPS group are
                        // skipped, including the header and any detail lines after a blank line.
                        indice++;
                    }
                }
                else
                {
                    indice++;
                }
            }
        }

        /// <summary>
        /// Validates every RPS first, so a record error is reported before a count mismatch. For
        /// example, a header declaring 3 with only two "992" lines passes the records and then
        /// throws the count error.
        /// </summary>
        public void Validar()
        {
            foreach (RPS rPS in ListaRPS)
            {
                rPS.Validar();
            }

            if (QuantidadeRps != ListaRPS.Count)
            {
                throw new Exception("Quantidade de RPS incorreta.");
            }
        }

        /// <summary>
        /// Checks licensing for the municipality in cidades.xml, taken from the base directory. The
        /// code is the text of the document's second child node. Providers are checked only when
        /// the product query returns more than zero; otherwise no check is made.
        /// </summary>
        private void ConsultaPermissao()
        {
            XmlDocument cidades = new XmlDocument();
            cidades.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cidades.xml"));
            string codigoIBGE = cidades.ChildNodes[1].InnerText;
            ConsultaSituacaoLicenciamento situacaoLicenciamento = new ConsultaSituacaoLicenciamento();
            int qtdProdutos = situacaoLicenciamento.ConsultaProdutos(codigoIBGE);
            List<string> cpfCnpjs = new List<string>();
            // Collects each distinct provider CPF/CNPJ once, so a provider issuing many RPS is
            // queried once.
            foreach (RPS rPS in ListaRPS)
            {
                if (!cpfCnpjs.Contains(rPS.CpfCnpjPrestador))
                    cpfCnpjs.Add(rPS.CpfCnpjPrestador);
            }
            if (qtdProdutos > 0)
            {
                foreach (string cpfCnpj in cpfCnpjs)
                {
                    var consulta = situacaoLicenciamento.ConsultarSituacaoLicenciamento(cpfCnpj, codigoIBGE);

                    // The first provider in a blocking state stops the whole lot with a message
                    // chosen by state; any other state lets the loop continue.
                    if (consulta.Situacao == Situacao.Bloqueado || consulta.Situacao == Situacao.NaoAtivo || consulta.Situacao == Situacao.ContratoVencido)
                        throw new Exception("Acesse o site www.portal-licencas.example e verifique." + Environment.NewLine + "Em caso de dúvidas contate o setor de suporte.");
                    else if (consulta.Situacao == Situacao.NaoExiste)
                        throw new Exception("Acesse o site www.portal-licencas.example e adquira.");
                    else if (consulta.Situacao == Situacao.CPFCNPJInvalido)
                        throw new Exception("O CPF/CNPJ do Prestador é inválido.");
                }
            }
        }

        /// <summary>
        /// Builds a display table with one row per RPS. Values swap '.' for ',' ("1500.00" becomes
        /// "1500,00"), Retido shows "Sim" only for "1", and the date is parsed with the current
        /// culture, so an unparseable date throws FormatException.
        /// </summary>
        public DataTable GerarDataTableRps()
        {
            DataTable arquivo = new DataTable();
            arquivo.Columns.Add("NumeroRPS", typeof(string));
            arquivo.Columns.Add("CpfCnpjTomador", typeof(string));
            arquivo.Columns.Add("RazaoSocialTomador", typeof(string));
            arquivo.Columns.Add("ValorServico", typeof(string));
            arquivo.Columns.Add("Retido", typeof(string));
            arquivo.Columns.Add("Aliquota", typeof(string));
            arquivo.Columns.Add("DtEmissao", typeof(DateTime));
            foreach (RPS l in ListaRPS)
            {
                DataRow linhaRPS = arquivo.NewRow();
                linhaRPS["NumeroRPS"] = l.NumeroRps;
                linhaRPS["RazaoSocialTomador"] = l.RazaoSocialTomador;
                linhaRPS["ValorServico"] = l.ValorServico.Replace(".", ",");
                linhaRPS["Retido"] = l.IssRetido == "1" ? "Sim" : "Não";
                linhaRPS["Aliquota"] = l.Aliquota.Replace(".", ",");
                linhaRPS["DtEmissao"] = Convert.ToDateTime(l.DataEmissao);
                linhaRPS["CpfCnpjTomador"] = l.CpfCnpjTomador;
                arquivo.Rows.Add(linhaRPS);
            }
            return arquivo;
        }

        /// <summary>
        /// Builds and signs the XML, sends it and returns the parsed result. MontarXML runs before
        /// the try, so a signing failure such as an unselected certificate is not logged.
        /// </summary>
        public RetornoEnvio Enviar()
        {
            MontarXML();

            itemLog.Xml = xml.OuterXml;
            itemLog.Municipio = MunicipioPrestacaoServico;
            itemLog.DataEnvio = DateTime.Now;
            try
            {
                string url = Municipio.UrlMunicipio(MunicipioPrestacaoServico);
                if (string.IsNullOrEmpty(url))
                {
                    throw new Exception("Não foi possível localizar o município, tente selecionar novamente ou contate o setor de suporte.");
                }
                RPSWebService servicoWebRps = new RPSWebService(url);

                XmlDocument retorno = servicoWebRps.RecepcionarLoteRps(xml.OuterXml);

                // Any ListaMensagemRetorno in the response is treated as rejection and thrown
                // together with the response document, even if a protocol is also present.
                if (retorno.GetElementsByTagName("ListaMensagemRetorno").Count > 0)
                {
                    throw new EnvioErrorWebServiceException(retorno);
                }
                ResultadoDoEnvio = new RetornoEnvio(retorno);
                itemLog.Protocolo = ResultadoDoEnvio.Protocolo;
                return ResultadoDoEnvio;
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace so the caller sees the real failure after
                // the finally block logs it.
                throw;
            }
            finally
            {
                // Runs on success and on every failure inside the try, including a missing URL, so
                // each send attempt is saved with whatever protocol was obtained.
                var logManager = LogManager.GetLog();
                logManager.add(itemLog);
                logManager.Salvar();
            }
        }

        /// <summary>
        /// Creates an element from xml, appends it to the given parent and returns it for nesting.
        /// Each attribute is set only when both its name and value are non-empty. The parent is an
        /// XmlNode so the document itself can receive the root.
        /// </summary>
        public XmlElement CriarTag(string nomeTag, XmlNode recebedor, string atr1nome = null, string atr1valor = null, string atr2nome = null, string atr2valor = null)
        {
            XmlElement novaTag = xml.CreateElement(nomeTag);
            if (!string.IsNullOrEmpty(atr1nome) && !string.IsNullOrEmpty(atr1valor))
            {
                novaTag.SetAttribute(atr1nome, atr1valor);
            }
            if (!string.IsNullOrEmpty(atr2nome) && !string.IsNullOrEmpty(atr2valor))
            {
                novaTag.SetAttribute(atr2nome, atr2valor);
            }
            recebedor.AppendChild(novaTag);
            return novaTag;
        }

        /// <summary>
        /// Writes a text element only when the value is non-null and non-empty, so optional fields
        /// vanish instead of appearing as empty tags. InnerText stores the value as text, so
        /// characters such as '&amp;' and '&lt;' are escaped on output.
        /// </summary>
        public void CriarTagComValor(string nomeTag, string valor, XmlElement recebedor)
        {
            if (!string.IsNullOrEmpty(valor))
            {
                XmlElement novaTag = xml.CreateElement(nomeTag);
                novaTag.InnerText = valor;
                recebedor.AppendChild(novaTag);
            }
        }
    }
}
