/*
 * Maps municipality display names to web service endpoint URLs, and defines a fixed-size dialog
 * that shows a version and rights notice. Municipio holds the names as string constants, and its
 * municipio array lists the ones offered for selection. UrlMunicipio turns a chosen name back into
 * its endpoint by exact string match. Sobre builds its controls in InitializeComponent from the
 * constructor, fills its text box when the form's Load event fires, and closes when its button is
 * clicked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Converge
{
    /// <summary>
    /// Each constant is both a displayed value and a switch label in UrlMunicipio, so editing a
    /// value here changes what is shown and what is matched at the same time.
    /// </summary>
    public static class Municipio
    {
        /// <summary>
        /// Localhost, InternoDev and Homologacao have endpoints in UrlMunicipio but are left out of
        /// the municipio array below.
        /// </summary>
        public const string Localhost = "Localhost";
        public const string InternoDev = "Interno-Dev";
        /// <summary>
        /// Accented characters are part of the value, so callers must pass the exact text:
        /// "Homologação" matches, "Homologacao" does not.
        /// </summary>
        public const string Homologacao = "Homologação";
        public const string Apresentacao = "Apresentação";
        public const string HomologacaoAbrasf = "Homologação ABRASF";
        public const string ApresentacaoDf = "Apresentação DF";

        public const string Anapolis = "Anápolis";
        public const string AparecidaDeGoiania = "Aparecida de Goiânia";
        public const string Barcarena = "Barcarena";
        public const string Brasilia = "Brasília";
        public const string CasimiroDeAbreu = "Casimiro de Abreu";
        public const string CruzAlta = "Cruz Alta";
        public const string Cuiaba = "Cuiabá";
        public const string DuqueDeCaxias = "Duque de Caxias";
        public const string Itapora = "Itaporã";
        public const string Itatiaia = "Itatiaia";
        public const string Itauna = "Itaúna";
        public const string Macapa = "Macapá";
        public const string Oriximina = "Oriximiná";
        public const string PraiaGrande = "Praia Grande";
        public const string RibeiraoPreto = "Ribeirão Preto";
        public const string SantaMaria = "Santa Maria";
        public const string SaoVicente = "São Vicente";
        public const string Dracena = "Dracena";

        /// <summary>
        /// Empty list. Both arrays are declared object[] but backed by string[], so storing a
        /// non-string element in either one throws ArrayTypeMismatchException at run time.
        /// </summary>
        public static object[] municipioTeste = new string[0];

        /// <summary>
        /// Starts with three test environments, then the municipalities. Every entry has a matching
        /// case in UrlMunicipio.
        /// </summary>
        public static object[] municipio = new string[]
        {
            Apresentacao,
            ApresentacaoDf,
            HomologacaoAbrasf,
            Anapolis,
            AparecidaDeGoiania,
            Barcarena,
            Brasilia,
            CasimiroDeAbreu,
            CruzAlta,
            Cuiaba,
            DuqueDeCaxias,
            Itapora,
            Itatiaia,
            Itauna,
            Macapa,
            Oriximina,
            PraiaGrande,
            RibeiraoPreto,
            SantaMaria,
            SaoVicente,
            Dracena,
        };

        /// <summary>
        /// Looks up the endpoint by a case- and accent-sensitive comparison against the constants.
        /// A null or unknown name falls to default and yields an empty string rather than throwing,
        /// so callers must check for "". For example, "Brasília" returns the df host URL, while
        /// "brasilia" returns "".
        /// </summary>
        public static string UrlMunicipio(string municipio)
        {
            switch (municipio)
            {
                // Localhost uses HTTPS on port 7003, while InternoDev and Homologacao below use
                // plain HTTP on the same development host.
                case Localhost:
                    return "https://localhost:7003/nfse.asmx";
                case InternoDev:
                    return "http://devserver.example/webservicenfse204/dev/nfse.asmx";
                case Homologacao:
                    return "http://devserver.example/webservicenfse204/homologa/nfse.asmx";
                case Apresentacao:
                    return "https://www.nfse-portal.example/apresentacao/webservicenfse204/nfse.asmx";
                case HomologacaoAbrasf:
                    return "https://www.nfse-portal.example/homologaabrasf/webservicenfse204/nfse.asmx";
                case ApresentacaoDf:
                    return "https://www.nfse-portal.example/apresentacao/df/webservicenfse204/nfse.asmx";

                // Most municipalities share one host and differ only in the path segment. Brasília
                // and Cuiabá use hosts of their own.
                case Anapolis:
                    return "https://nfse.nfse-portal.example/abrasf204/anapolis/nfse.asmx";
                case AparecidaDeGoiania:
                    return "https://nfse.nfse-portal.example/abrasf204/aparecidadegoiania/nfse.asmx";
                case Barcarena:
                    return "https://nfse.nfse-portal.example/abrasf204/barcarena/nfse.asmx";
                case Brasilia:
                    return "https://df.nfse-portal.example/webservicenfse204/nfse.asmx";
                case CasimiroDeAbreu:
                    return "https://nfse.nfse-portal.example/abrasf204/casimirodeabreu/nfse.asmx";
                case CruzAlta:
                    return "https://nfse.nfse-portal.example/abrasf204/cruzalta/nfse.asmx";
                case Cuiaba:
                    return "https://wscuiaba.nfse-portal.example/webservicenfse204/nfse.asmx";
                case DuqueDeCaxias:
                    return "https://nfse.nfse-portal.example/abrasf204/duquedecaxias/nfse.asmx";
                case Itapora:
                    return "https://nfse.nfse-portal.example/abrasf204/itapora/nfse.asmx";
                case Itatiaia:
                    return "https://nfse.nfse-portal.example/abrasf204/itatiaia/nfse.asmx";
                case Itauna:
                    return "https://nfse.nfse-portal.example/abrasf204/itauna/nfse.asmx";
                case Macapa:
                    return "https://nfse.nfse-portal.example/abrasf204/macapa/nfse.asmx";
                case Oriximina:
                    return "https://nfse.nfse-portal.example/abrasf204/oriximina/nfse.asmx";
                case PraiaGrande:
                    return "https://nfse.nfse-portal.example/abrasf204/praiagrande/nfse.asmx";
                case RibeiraoPreto:
                    return "https://nfse.nfse-portal.example/abrasf204/ribeiraopreto/nfse.asmx";
                case SantaMaria:
                    return "https://nfse.nfse-portal.example/abrasf204/santamaria/nfse.asmx";
                case SaoVicente:
                    return "https://nfse.nfse-portal.example/abrasf204/saovicente/nfse.asmx";
                case Dracena:
                    return "https://nfse.nfse-portal.example/abrasf204/dracena/nfse.asmx";

                // An empty string, not null, signals that no name matched.
                default:
                    return "";
            }
        }
    }

    public class Sobre : Form
    {
        /// <summary>
        /// Starts as null and InitializeComponent never assigns it, so the null check in Dispose
        /// skips it.
        /// </summary>
        private System.ComponentModel.IContainer components;

        internal PictureBox ConvergeLogoPictureBox;
        internal TextBox SobreTextBox;
        internal PictureBox SyraLorLogoPictureBox;
        internal Button FecharButton;

        /// <summary>
        /// InitializeComponent must run before Load fires, because Sobre_Load writes to the
        /// SobreTextBox it creates.
        /// </summary>
        public Sobre()
        {

            InitializeComponent();
        }

        private void FecharButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Sobre_Load(object sender, EventArgs e)
        {
            // {0} is replaced with Application.ProductVersion. The pairs of Environment.NewLine
            // put blank lines between paragraphs, which show because the box is Multiline.
            SobreTextBox.Text = string.Format("Converge.net - Versão {0} - Todos os direitos reservados." + Environment.NewLine + Environment.NewLine + "Converge.net é marca comercial da empresa SyraLor Tecnologia Ltda." + Environment.NewLine + Environment.NewLine + "Este programa de computador é protegido por leis de direitos autorais.A reprodução ou distribuição não autorizada deste programa, ou de qualquer parte dele, poderá resultar em punições civis e criminais e os infratores serão punidos dentro do rigor permitido por lei.", Application.ProductVersion);
        }

        /// <summary>
        /// The container is disposed only on explicit disposal, not during finalization.
        /// base.Dispose always runs, so the form's own controls are still released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Property changes are made between SuspendLayout and ResumeLayout so layout is not
        /// recalculated after each one. The Click and Load handlers are attached here, and nowhere
        /// else.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Sobre));
            this.ConvergeLogoPictureBox = new System.Windows.Forms.PictureBox();
            this.SobreTextBox = new System.Windows.Forms.TextBox();
            this.SyraLorLogoPictureBox = new System.Windows.Forms.PictureBox();
            this.FecharButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.ConvergeLogoPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SyraLorLogoPictureBox)).BeginInit();
            this.SuspendLayout();
            // ConvergeLogoPictureBox
            this.ConvergeLogoPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("ConvergeLogoPictureBox.Image")));
            this.ConvergeLogoPictureBox.Location = new System.Drawing.Point(71, 12);
            this.ConvergeLogoPictureBox.Name = "ConvergeLogoPictureBox";
            this.ConvergeLogoPictureBox.Size = new System.Drawing.Size(225, 54);
            this.ConvergeLogoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.ConvergeLogoPictureBox.TabIndex = 5;
            this.ConvergeLogoPictureBox.TabStop = false;
            // SobreTextBox
            this.SobreTextBox.Location = new System.Drawing.Point(12, 72);
            this.SobreTextBox.Multiline = true;
            this.SobreTextBox.Name = "SobreTextBox";
            this.SobreTextBox.Size = new System.Drawing.Size(348, 140);
            this.SobreTextBox.TabIndex = 6;
            // SyraLorLogoPictureBox
            this.SyraLorLogoPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("SyraLorLogoPictureBox.Image")));
            this.SyraLorLogoPictureBox.Location = new System.Drawing.Point(12, 230);
            this.SyraLorLogoPictureBox.Name = "SyraLorLogoPictureBox";
            this.SyraLorLogoPictureBox.Size = new System.Drawing.Size(90, 47);
            this.SyraLorLogoPictureBox.TabIndex = 7;
            this.SyraLorLogoPictureBox.TabStop = false;
            // FecharButton
            this.FecharButton.Location = new System.Drawing.Point(285, 254);
            this.FecharButton.Name = "FecharButton";
            this.FecharButton.Size = new System.Drawing.Size(75, 23);
            this.FecharButton.TabIndex = 8;
            this.FecharButton.Text = "Fechar";
            this.FecharButton.UseVisualStyleBackColor = true;
            this.FecharButton.Click += new System.EventHandler(this.FecharButton_Click);
            // Sobre
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(372, 299);
            this.Controls.Add(this.FecharButton);
            this.Controls.Add(this.SyraLorLogoPictureBox);
            this.Controls.Add(this.ConvergeLogoPictureBox);
            this.Controls.Add(this.SobreTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Sobre";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Sobre o Converge.net";
            this.Load += new System.EventHandler(this.Sobre_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ConvergeLogoPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SyraLorLogoPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }
}
