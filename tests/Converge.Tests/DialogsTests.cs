/*
 * Tests the Windows Forms dialogs and the NFS-e helpers of Converge.Core: Cidades saving a
 * municipality to cidades.xml and preselecting it on the next opening, Sobre's version text,
 * Municipio's address lookup, the two reply readers on hand-built XML, and calendar.GetDates. The
 * assembly attribute turns off parallel runs across all test classes, since the tests change
 * process-wide state such as environment variables and the console streams.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Converge;
using Converge.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Converge.Tests
{
    public class DialogsTests
    {
        [Fact]
        public void Gravar_saves_the_municipality_and_the_next_dialog_preselects_it()
        {
            // The saved file sits beside the test binaries; it is deleted first so no earlier
            // choice is read, and again at the end.
            string saved = AppDomain.CurrentDomain.BaseDirectory + @"\cidades.xml";
            File.Delete(saved);
            using (var cidades = new Cidades())
            {
                cidades.Show();
                cidades.CidadesComboBox.SelectedItem = Municipio.Cuiaba;
                // Clicking Gravar saves the choice and hides the dialog.
                cidades.GravarButton.PerformClick();
                Assert.False(cidades.Visible);
            }
            Assert.Contains(Municipio.Cuiaba, File.ReadAllText(saved));

            object preselected = null;
            using (var cidades = new Cidades())
            {
                // Shown fires once the dialog is up: the handler reads the preselected item and
                // closes the dialog, which lets ShowDialog return.
                cidades.Shown += (s, e) => { preselected = cidades.CidadesComboBox.SelectedItem; cidades.Close(); };
                cidades.ShowDialog(false);
            }
            Assert.Equal(Municipio.Cuiaba, preselected);
            File.Delete(saved);
        }

        [Fact]
        public void Sobre_shows_the_product_version()
        {
            using (var sobre = new Sobre())
            {
                sobre.Show();
                Assert.Contains("Versão " + Application.ProductVersion + " ", sobre.SobreTextBox.Text);
                sobre.Close();
            }
        }

        [Fact]
        public void UrlMunicipio_gives_the_listed_address_and_empty_for_an_unknown_name()
        {
            Assert.Equal("https://wscuiaba.nfse-portal.example/webservicenfse204/nfse.asmx", Municipio.UrlMunicipio(Municipio.Cuiaba));
            // A name matching no listed municipality gives an empty string, not null.
            Assert.Equal("", Municipio.UrlMunicipio("cuiabá"));
        }

        static XmlDocument Reply(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return document;
        }

        [Fact]
        public void RetornoEnvio_reads_batch_date_and_protocol()
        {
            var reply = new RetornoEnvio(Reply("<EnviarLoteRpsResposta xmlns=\"http://nfse.abrasf.org.br\"><NumeroLote>42</NumeroLote>"
                + "<DataRecebimento>2024-03-05T14:20:00</DataRecebimento><Protocolo>ABC123</Protocolo></EnviarLoteRpsResposta>"));
            Assert.Equal(42, reply.NumeroLote);
            // DataRecebimento 2024-03-05T14:20:00 comes back as 05/03/2024, day first and without
            // the time.
            Assert.Equal("05/03/2024", reply.DataEnvio);
            Assert.Equal("ABC123", reply.Protocolo);
        }

        [Theory]
        [InlineData("3", "Processado com Erro")]
        [InlineData("9", "Erro na consulta")]
        public void RetornoConsulta_names_the_situation(string code, string situation)
        {
            // The consultation reply uses a different namespace from the sending reply.
            var reply = new RetornoConsulta(Reply("<ConsultarLoteRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><Situacao>" + code + "</Situacao></ConsultarLoteRpsResposta>"));
            Assert.Equal(situation, reply.Situacao);
        }

        [Fact]
        public void GetDates_lists_every_day_of_the_month()
        {
            var dates = converge.calendar.GetDates(2024, 2);
            // February 2024 is a leap month, so 29 dates, from day 1 at index 0 to day 29 at index
            // 28.
            Assert.Equal(29, dates.Count);
            Assert.Equal(new DateTime(2024, 2, 1), dates[0]);
            Assert.Equal(new DateTime(2024, 2, 29), dates[28]);
        }
    }
}
