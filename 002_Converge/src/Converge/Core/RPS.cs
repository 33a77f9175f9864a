/*
 * Parses the pipe-delimited text lines that describe one RPS into string properties, then checks
 * those values. The constructor reads the main line and must run first, because it sets NumeroRps,
 * which every error message quotes. Five Ler methods each fill a further group of fields from
 * their own line, and later calls overwrite earlier ones. While reading, dates become
 * year-month-day text and money amounts become dot-decimal text. Validar then checks the stored
 * strings through the private Valida helpers and stops with a plain Exception at the first
 * failure.
 */
using System;
using System.Globalization;

namespace Converge.Core
{
    class RPS
    {
        /// <summary>
        /// Holds the batch passed to the constructor; nothing in this class reads it.
        /// </summary>
        public LoteRPS Lote { get; set; }
        public string NumeroRps { get; set; }
        public string Serie { get; set; }
        public string Tipo { get; set; }
        /// <summary>
        /// Kept as yyyy-MM-dd text rather than a DateTime; Competencia and DataEmissaoDeducao use
        /// the same form.
        /// </summary>
        public string DataEmissao { get; set; }
        public string Status { get; set; }
        public string NumeroRpsSubstituido { get; set; }
        public string SerieRpsSubstituido { get; set; }
        public string TipoRpsSubstituido { get; set; }
        public string Competencia { get; set; }
        public string ValorServico { get; set; }
        public string ValorDeducoes { get; set; }
        public string ValorPis { get; set; }
        public string ValorCofins { get; set; }
        public string ValorInss { get; set; }
        public string ValorIr { get; set; }
        public string ValorCsll { get; set; }
        public string OutrasRetencoes { get; set; }
        public string ValTotTributos { get; set; }
        public string ValorIss { get; set; }
        public string Aliquota { get; set; }
        public string DescontoIncondicionado { get; set; }
        public string DescontoCondicionado { get; set; }
        public string IssRetido { get; set; }
        public string ResponsavelRetencao { get; set; }
        public string ItemListaServico { get; set; }
        public string CodigoCnae { get; set; }
        public string CodigoTributacaoMunicipio { get; set; }
        public string CodigoNbs { get; set; }
        public string CodigoMunicipio { get; set; }
        public string CodigoPais { get; set; }
        public string ExigibilidadeISS { get; set; }
        public string IdentifNaoExigibilidade { get; set; }
        public string MunicipioIncidencia { get; set; }
        public string NumeroProcesso { get; set; }
        public string CpfCnpjPrestador { get; set; }
        public string ImPrestador { get; set; }
        public string CpfCnpjTomador { get; set; }
        public string ImTomador { get; set; }
        public string NifTomador { get; set; }
        public string RazaoSocialTomador { get; set; }
        public string EnderecoTomador { get; set; }
        public string NumeroTomador { get; set; }
        public string ComplementoTomador { get; set; }
        public string BairroTomador { get; set; }
        public string CodigoMunicipioTomador { get; set; }
        public string UfTomador { get; set; }
        public string CepTomador { get; set; }
        public string CodigoPaisTomador { get; set; }
        public string EnderecoExteriorTomador { get; set; }
        public string TelefoneTomador { get; set; }
        public string EmailTomador { get; set; }
        public string RegimeEspecialTributacao { get; set; }
        public string OptanteSimplesNacional { get; set; }
        public string IncentivoFiscal { get; set; }
        public string Discriminacao { get; set; }
        public string InformacoesComplementares { get; set; }
        public string CpfCnpjIntermediario { get; set; }
        public string ImIntermediario { get; set; }
        public string RazaoSocialIntermediario { get; set; }
        public string CodigoMunicipioIntermediario { get; set; }
        public string CodigoObra { get; set; }
        public string Art { get; set; }
        public string IdentificacaoEvento { get; set; }
        public string DescricaoEvento { get; set; }
        public string TipoDeducao { get; set; }
        public string DescricaoDeducao { get; set; }
        public string CodigoMunicipioGerador { get; set; }
        public string NumeroNfse { get; set; }
        public string CodigoVerificacao { get; set; }
        public string NumeroNfe { get; set; }
        public string UfNfe { get; set; }
        public string ChaveAcessoNfe { get; set; }
        public string IdentificacaoDocumento { get; set; }
        public string CpfCnpjFornecedor { get; set; }
        public string NifFornecedor { get; set; }
        public string CodigoPaisFornecedor { get; set; }
        public string DataEmissaoDeducao { get; set; }
        public string ValorDedutivel { get; set; }
        public string ValorUtilizadoDeducao { get; set; }

        /// <summary>
        /// linhaRegistro must split into exactly 55 pieces at '|'. Index 0 is not read, and indexes
        /// 1 to 54 fill NumeroRps through IncentivoFiscal in the order they are declared. More than
        /// 55 pieces fails the length check. Fewer pieces fail when an index runs past the array,
        /// and the catch turns that into the same code-992 message. A '|' typed inside a value such
        /// as the tomador's address shifts the count, so the whole line is rejected.
        /// </summary>
        public RPS(string linhaRegistro, LoteRPS lote)
        {
            Lote = lote;
            string[] registroRps = linhaRegistro.Split('|');
            // Read before the length check and outside the try, so both code-992 messages can
            // quote it.
            NumeroRps = registroRps[1].Trim();
            if (registroRps.Length > 55)
            {
                throw new Exception("Erro na leitura na linha código 992 do rps número " + this.NumeroRps + ".");
            }
            else
            {
                // Any failure in this block is replaced by the generic code-992 message, so the
                // original exception type and text are lost. That includes an index past the end
                // or a date that does not match dd/MM/yyyy.
                try
                {
                    Serie = registroRps[2].Trim();
                    Tipo = registroRps[3].Trim();
                    // ParseExact with "dd/MM/yyyy" needs two-digit day and month and a four-digit
                    // year. A value such as 5/3 with a two-digit year throws FormatException and
                    // lands in the catch.
                    DataEmissao = DateTime.ParseExact(registroRps[4].Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                    Status = registroRps[5].Trim();
                    NumeroRpsSubstituido = registroRps[6].Trim();
                    SerieRpsSubstituido = registroRps[7].Trim();
                    TipoRpsSubstituido = registroRps[8].Trim();
                    // An empty Competencia already fails here. Because of that, the required check
                    // in Validar only ever sees a converted date.
                    Competencia = DateTime.ParseExact(registroRps[9].Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                    // Money fields drop the thousands dots and swap the decimal comma for a dot, so
                    // "1.234,56" becomes "1234.56".
                    ValorServico = registroRps[10].Trim().Replace(".", "").Replace(',', '.');
                    // The same conversion runs on each amount through DescontoCondicionado,
                    // Aliquota included. It assumes comma decimals, so text already written as
                    // "12.50" is stored as "1250".
                    ValorDeducoes = registroRps[11].Trim().Replace(".", "").Replace(',', '.');
                    ValorPis = registroRps[12].Trim().Replace(".", "").Replace(',', '.');
                    ValorCofins = registroRps[13].Trim().Replace(".", "").Replace(',', '.');
                    ValorInss = registroRps[14].Trim().Replace(".", "").Replace(',', '.');
                    ValorIr = registroRps[15].Trim().Replace(".", "").Replace(',', '.');
                    ValorCsll = registroRps[16].Trim().Replace(".", "").Replace(',', '.');
                    OutrasRetencoes = registroRps[17].Trim().Replace(".", "").Replace(',', '.');
                    ValTotTributos = registroRps[18].Trim().Replace(".", "").Replace(',', '.');
                    ValorIss = registroRps[19].Trim().Replace(".", "").Replace(',', '.');
                    Aliquota = registroRps[20].Trim().Replace(".", "").Replace(',', '.');
                    DescontoIncondicionado = registroRps[21].Trim().Replace(".", "").Replace(',', '.');
                    DescontoCondicionado = registroRps[22].Trim().Replace(".", "").Replace(',', '.');
                    // From here on the values are only trimmed and stay as text. Validar decides
                    // which of them must be numeric.
                    IssRetido = registroRps[23].Trim();
                    ResponsavelRetencao = registroRps[24].Trim();
                    ItemListaServico = registroRps[25].Trim();
                    CodigoCnae = registroRps[26].Trim();
                    CodigoTributacaoMunicipio = registroRps[27].Trim();
                    CodigoNbs = registroRps[28].Trim();
                    CodigoMunicipio = registroRps[29].Trim();
                    CodigoPais = registroRps[30].Trim();
                    ExigibilidadeISS = registroRps[31].Trim();
                    IdentifNaoExigibilidade = registroRps[32].Trim();
                    MunicipioIncidencia = registroRps[33].Trim();
                    NumeroProcesso = registroRps[34].Trim();
                    CpfCnpjPrestador = registroRps[35].Trim();
                    ImPrestador = registroRps[36].Trim();
                    CpfCnpjTomador = registroRps[37].Trim();
                    ImTomador = registroRps[38].Trim();
                    NifTomador = registroRps[39].Trim();
                    RazaoSocialTomador = registroRps[40].Trim();
                    EnderecoTomador = registroRps[41].Trim();
                    NumeroTomador = registroRps[42].Trim();
                    ComplementoTomador = registroRps[43].Trim();
                    BairroTomador = registroRps[44].Trim();
                    CodigoMunicipioTomador = registroRps[45].Trim();
                    UfTomador = registroRps[46].Trim();
                    CepTomador = registroRps[47].Trim();
                    CodigoPaisTomador = registroRps[48].Trim();
                    EnderecoExteriorTomador = registroRps[49].Trim();
                    TelefoneTomador = registroRps[50].Trim();
                    EmailTomador = registroRps[51].Trim();
                    RegimeEspecialTributacao = registroRps[52].Trim();
                    OptanteSimplesNacional = registroRps[53].Trim();
                    IncentivoFiscal = registroRps[54].Trim();
                }
                catch (Exception)
                {
                    throw new Exception("Erro na leitura na linha código 992 do rps número " + this.NumeroRps + ".");
                }
            }
        }

        /// <summary>
        /// The line must split into exactly three pieces: index 0 is not read, index 1 fills
        /// Discriminacao and index 2 fills InformacoesComplementares. A '|' inside the
        /// Discriminacao text adds a piece and rejects the line with code 993. A line missing a
        /// piece fails by index inside the try and gets the same message.
        /// </summary>
        public void LerServico(string linhaRegistro)
        {
            string[] registroServico = linhaRegistro.Split('|');
            if (registroServico.Length > 3)
            {
                throw new Exception("Erro na leitura na linha código 993 do rps número " + this.NumeroRps + ".");
            }
            else
            {
                try
                {
                    Discriminacao = registroServico[1].Trim();
                    InformacoesComplementares = registroServico[2].Trim();
                }
                catch (Exception)
                {
                    throw new Exception("Erro na leitura na linha código 993 do rps número " + this.NumeroRps + ".");
                }
            }
        }

        /// <summary>
        /// Same pattern as LerServico, with exactly five pieces: indexes 1 to 4 fill the four
        /// intermediary fields. Validar checks this group only when CpfCnpjIntermediario ends up
        /// non-empty.
        /// </summary>
        public void LerIntermediario(string linhaRegistro)
        {
            string[] servicoIntermediario = linhaRegistro.Split('|');
            if (servicoIntermediario.Length > 5)
            {
                throw new Exception("Erro na leitura na linha código 994 do rps número " + this.NumeroRps + ".");
            }
            else
            {
                try
                {
                    CpfCnpjIntermediario = servicoIntermediario[1].Trim();
                    ImIntermediario = servicoIntermediario[2].Trim();
                    RazaoSocialIntermediario = servicoIntermediario[3].Trim();
                    CodigoMunicipioIntermediario = servicoIntermediario[4].Trim();
                }
                catch (Exception)
                {
                    throw new Exception("Erro na leitura na linha código 994 do rps número " + this.NumeroRps + ".");
                }
            }
        }

        /// <summary>
        /// Exactly three pieces; indexes 1 and 2 fill CodigoObra and Art. Any mismatch gives the
        /// code-995 message.
        /// </summary>
        public void LerObra(string linhaRegistro)
        {
            string[] registroObra = linhaRegistro.Split('|');
            if (registroObra.Length > 3)
            {
                throw new Exception("Erro na leitura na linha código 995 do rps número " + this.NumeroRps + ".");
            }
            else
            {
                try
                {
                    CodigoObra = registroObra[1].Trim();
                    Art = registroObra[2].Trim();
                }
                catch (Exception)
                {
                    throw new Exception("Erro na leitura na linha código 995 do rps número " + this.NumeroRps + ".");
                }
            }
        }

        /// <summary>
        /// Exactly three pieces; indexes 1 and 2 fill IdentificacaoEvento and DescricaoEvento. Any
        /// mismatch gives the code-996 message.
        /// </summary>
        public void LerEvento(string linhaRegistro)
        {
            string[] registroEvento = linhaRegistro.Split('|');
            if (registroEvento.Length > 3)
            {
                throw new Exception("Erro na leitura na linha código 996 do rps número " + this.NumeroRps + ".");
            }
            else
            {
                try
                {
                    IdentificacaoEvento = registroEvento[1].Trim();
                    DescricaoEvento = registroEvento[2].Trim();
                }
                catch (Exception)
                {
                    throw new Exception("Erro na leitura na linha código 996 do rps número " + this.NumeroRps + ".");
                }
            }
        }

        /// <summary>
        /// Exactly sixteen pieces; indexes 1 to 15 fill the deduction fields in declared order. The
        /// date and the two amounts get the same conversions as in the constructor, so "1.000,00"
        /// is stored as "1000.00".
        /// </summary>
        public void LerDeducao(string linhaRegistro)
        {
            string[] registroDeducoes = linhaRegistro.Split('|');
            if (registroDeducoes.Length > 16)
            {
                throw new Exception("Erro na leitura na linha código 997 do rps número " + this.NumeroRps + ".");
            }
            else
            {
                try
                {
                    TipoDeducao = registroDeducoes[1].Trim();
                    DescricaoDeducao = registroDeducoes[2].Trim();
                    CodigoMunicipioGerador = registroDeducoes[3].Trim();
                    NumeroNfse = registroDeducoes[4].Trim();
                    CodigoVerificacao = registroDeducoes[5].Trim();
                    NumeroNfe = registroDeducoes[6].Trim();
                    UfNfe = registroDeducoes[7].Trim();
                    ChaveAcessoNfe = registroDeducoes[8].Trim();
                    IdentificacaoDocumento = registroDeducoes[9].Trim();
                    CpfCnpjFornecedor = registroDeducoes[10].Trim();
                    NifFornecedor = registroDeducoes[11].Trim();
                    CodigoPaisFornecedor = registroDeducoes[12].Trim();
                    // An empty deduction date fails ParseExact and rejects the whole line with
                    // code 997. So a deduction line that reads successfully always carries a date.
                    DataEmissaoDeducao = DateTime.ParseExact(registroDeducoes[13].Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                    ValorDedutivel = registroDeducoes[14].Trim().Replace(".", "").Replace(',', '.');
                    ValorUtilizadoDeducao = registroDeducoes[15].Trim().Replace(".", "").Replace(',', '.');
                }
                catch (Exception)
                {
                    throw new Exception("Erro na leitura na linha código 997 do rps número " + this.NumeroRps + ".");
                }
            }
        }

        /// <summary>
        /// Checks run in the order written, and the first failure throws, so one call reports at
        /// most one problem; with no failure it simply returns. ValidaInteiro calls TrimStart on
        /// its argument, so its argument must not be null. Constructor fields are never null after
        /// a successful read. The intermediary and deduction groups are checked only when their key
        /// field was filled.
        /// </summary>
        public void Validar()
        {
            ValidaObrigatorio(NumeroRps, "Número RPS");
            ValidaInteiro(NumeroRps, "Número RPS");
            ValidaObrigatorio(Serie, "Série");
            ValidaInteiro(Serie, "Série");
            ValidaObrigatorio(Tipo, "Tipo");
            ValidaInteiro(Tipo, "Tipo");
            ValidaObrigatorio(DataEmissao, "Data Emissão");
            ValidaData(DataEmissao, "Data Emissão");
            ValidaObrigatorio(Status, "Status");
            ValidaInteiro(Status, "Status");
            // The substitute-RPS fields are optional: empty passes, and anything else must be an
            // integer.
            ValidaInteiro(NumeroRpsSubstituido, "Número RPS substituído");
            ValidaInteiro(SerieRpsSubstituido, "Série RPS substituído");
            ValidaInteiro(TipoRpsSubstituido, "Tipo RPS substituído");
            ValidaObrigatorio(Competencia, "Competência");
            ValidaData(Competencia, "Competência");
            ValidaObrigatorio(ValorServico, "Valor Serviço");
            ValidaDecimal(ValorServico, "Valor Serviço");
            ValidaDecimal(ValorDeducoes, "Valor Deduções");
            ValidaDecimal(ValorPis, "Valor Pis");
            ValidaDecimal(ValorCofins, "Valor Cofins");
            ValidaDecimal(ValorInss, "Valor Inss");
            ValidaDecimal(ValorIr, "Valor Ir");
            ValidaDecimal(ValorCsll, "Valor Csll");
            ValidaDecimal(OutrasRetencoes, "Outras Retenções");
            ValidaDecimal(ValTotTributos, "Valor Total Tributos");
            ValidaDecimal(ValorIss, "Valor Iss");
            ValidaDecimal(Aliquota, "Alíquota");
            ValidaDecimal(DescontoIncondicionado, "Desconto Incondicionado");
            ValidaDecimal(DescontoCondicionado, "Desconto Condicionado");
            ValidaObrigatorio(IssRetido, "Iss Retido");
            ValidaDecimal(IssRetido, "Iss Retido");
            ValidaInteiro(ResponsavelRetencao, "Responsável Retenção");
            ValidaObrigatorio(ItemListaServico, "Item Lista Serviço");
            ValidaInteiro(CodigoCnae, "Código CNAE");
            ValidaObrigatorio(CodigoTributacaoMunicipio, "Código Tributação Município");
            ValidaObrigatorio(CodigoMunicipio, "Código Município");
            ValidaInteiro(CodigoMunicipio, "Código Município");
            ValidaInteiro(CodigoPais, "Código País");
            ValidaObrigatorio(ExigibilidadeISS, "Exigibilidade ISS");
            ValidaInteiro(ExigibilidadeISS, "Exigibilidade ISS");
            ValidaInteiro(IdentifNaoExigibilidade, "Identifica Não Exigibilidade");
            ValidaInteiro(MunicipioIncidencia, "Município Incidência");
            ValidaInteiro(NumeroProcesso, "Número Processo");
            ValidaObrigatorio(CpfCnpjPrestador, "CPF/CNPJ Prestador");
            // Checked as an invariant decimal, so digits-only text passes and "123,456" passes as
            // a grouped number. Punctuated text such as "123.456.789-00" fails.
            ValidaDecimal(CpfCnpjPrestador, "CPF/CNPJ Prestador");
            ValidaObrigatorio(ImPrestador, "IM Prestador");
            ValidaDecimal(CpfCnpjTomador, "CPF/CNPJ Tomador");
            ValidaInteiro(NifTomador, "Nif Tomador");
            ValidaInteiro(NumeroTomador, "Número Tomador");
            ValidaInteiro(CodigoMunicipioTomador, "Código Município Tomador");
            ValidaInteiro(CepTomador, "CEP Tomador");
            ValidaInteiro(CodigoPaisTomador, "Código País Tomador");
            ValidaInteiro(TelefoneTomador, "Telefone Tomador");
            ValidaInteiro(RegimeEspecialTributacao, "Regime Especial Tributação");
            ValidaObrigatorio(OptanteSimplesNacional, "Optante Simples Nacional");
            ValidaInteiro(OptanteSimplesNacional, "Optante Simples Nacional");
            ValidaObrigatorio(IncentivoFiscal, "Incentivo Fiscal");
            ValidaInteiro(IncentivoFiscal, "Incentivo Fiscal");

            // Only reached after LerIntermediario stored a non-empty CpfCnpjIntermediario. The if
            // always enters when no exception is thrown, because the helpers either throw or
            // return true.
            if (!String.IsNullOrEmpty(CpfCnpjIntermediario))
            {
                if (ValidaDecimal(CpfCnpjIntermediario, "CPF/CNPJ Intermediário"))
                {
                    ValidaObrigatorio(RazaoSocialIntermediario, "Razão Social Intermediário");
                    ValidaObrigatorio(CodigoMunicipioIntermediario, "Código Município Intermediário");
                    ValidaInteiro(CodigoMunicipioIntermediario, "Código Município Intermediário");
                }
            }

            // Reached only after LerDeducao set TipoDeducao, which also set every field checked
            // inside. That keeps the ValidaInteiro calls here from receiving null.
            if (!String.IsNullOrEmpty(TipoDeducao))
            {
                if (ValidaInteiro(TipoDeducao, "Tipo Dedução"))
                {
                    ValidaInteiro(CodigoMunicipioGerador, "Código Município Gerador");
                    ValidaInteiro(NumeroNfse, "Número NFSE");
                    ValidaInteiro(NumeroNfe, "Número NFE");
                    ValidaInteiro(CpfCnpjFornecedor, "CPF/CNPJ Fornecedor");
                    ValidaInteiro(NifFornecedor, "NIF Fornecedor");
                    ValidaInteiro(CodigoPaisFornecedor, "Código País");
                    ValidaObrigatorio(DataEmissaoDeducao, "Data Emissão Dedução");
                    ValidaObrigatorio(ValorDedutivel, "Valor Dedutível");
                    ValidaDecimal(ValorDedutivel, "Valor Dedutível");
                    ValidaObrigatorio(ValorUtilizadoDeducao, "Valor Utilizado Dedução");
                    ValidaDecimal(ValorUtilizadoDeducao, "Valor Utilizado Dedução");
                }
            }
        }

        /// <summary>
        /// Values are trimmed when read, so a field holding only spaces arrives empty and fails
        /// here. It never returns false.
        /// </summary>
        private bool ValidaObrigatorio(string campo, string nome)
        {
            if (string.IsNullOrEmpty(campo))
            {
                throw new Exception("O campo " + nome + " é obrigatório.");
            }
            return true;
            
        }

        /// <summary>
        /// Empty input or input made only of zeros passes. For example, "000" trims to "" and is
        /// accepted, while "00123" becomes "123" and is parsed.
        /// </summary>
        private bool ValidaInteiro(string campo, string nome)
        {
            string semZeros = campo.TrimStart('0');
            // long.TryParse with its default style accepts a leading sign, so "-5" passes. Text
            // with a separator such as "12.3" or "12-3" fails, as does a value of twenty or more
            // digits, which exceeds long.
            if (!string.IsNullOrEmpty(semZeros) && !long.TryParse(semZeros, out _))
            {
                throw new Exception("O campo " + nome + " precisa ser um número inteiro.");
            }
            return true;
        }


        /// <summary>
        /// Reads the dot as the decimal separator whatever the machine's culture.
        /// </summary>
        private bool ValidaDecimal(string campo, string nome)
        {
            // Null or empty passes, so optional amounts need no separate guard.
            // NumberStyles.Number also accepts a leading sign and ',' group separators, so
            // "1,234.5" passes.
            if (!string.IsNullOrEmpty(campo) && !decimal.TryParse(campo, NumberStyles.Number, CultureInfo.InvariantCulture, out _))
            {
                throw new Exception("O campo " + nome + " precisa ser um número decimal.");
            }
            return true;
        }
        private bool ValidaData(string campo, string nome)
        {
            // TryParse uses the current culture's rules on the yyyy-MM-dd text produced during
            // reading. Null or empty passes.
            if (!string.IsNullOrEmpty(campo) && !DateTime.TryParse(campo, out _))
            {
                throw new Exception("O campo " + nome + " precisa ser um data.");
            }
            return true;
        }

    }
}
