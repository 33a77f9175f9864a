/*
 * Lets the user choose a municipality and saves the choice to cidades.xml in the application's
 * base directory. ShowDialog(false) preselects the saved value before showing the form, and
 * ShowDialog(true) opens with nothing chosen. Gravar writes the file and closes the form. Every
 * close then checks that the saved value is in the list, and the application ends if it is not or
 * if the file can't be read. The saved value is read back as the document's second child node,
 * which fits the declaration-then-element layout that the writer produces.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Xml;
using System.ComponentModel;

namespace Converge
{
    public class Cidades : Form
    {
        private IContainer components;

        internal TextBox TextoCidadesTextBox;

        internal ComboBox CidadesComboBox;

        internal Button GravarButton;

        public Cidades()
        {
            InitializeComponent();
            // The items come from Municipio.municipio. Both the preselection and the closing check
            // look up the saved text among these items with IndexOf.
            this.CidadesComboBox.DataSource = Municipio.municipio;
        }

        private void Cidades_Load(object sender, EventArgs e)
        {
            // DropDownList blocks typed text, so a selection can only be one of the bound items.
            this.CidadesComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        private void Cidades_FormClosed(object sender, EventArgs e)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(AppDomain.CurrentDomain.BaseDirectory + @"\cidades.xml");

                // IndexOf returns -1 when the saved name is absent. This also runs when the window
                // is closed without saving, which checks the file left by an earlier run.
                if (this.CidadesComboBox.Items.IndexOf(xmlDoc.ChildNodes[1].InnerText) < 0)
                {
                    MessageBox.Show("É obrigatório a seleção de um município.", "Converge.NET", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    System.Windows.Forms.Application.Exit();
                }

            }
            catch (Exception)
            {
                // A missing or malformed file counts the same as an invalid choice.
                MessageBox.Show("É obrigatório a seleção de um município.", "Converge.NET", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                System.Windows.Forms.Application.Exit();
            }

        }

        public void ShowDialog(bool selecaoObrigatoria)
        {
            try
            {
                if (!selecaoObrigatoria)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(AppDomain.CurrentDomain.BaseDirectory + @"\cidades.xml");
                    // If the saved name is not found, this sets -1, and nothing is selected.
                    this.CidadesComboBox.SelectedIndex = this.CidadesComboBox.Items.IndexOf(xmlDoc.ChildNodes[1].InnerText);
                }

                base.ShowDialog();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void GravarButton_Click(object sender, EventArgs e)
        {
            if (this.CidadesComboBox.SelectedItem != null)
            {
                try
                {
                    string cidade = this.CidadesComboBox.SelectedItem.ToString();

                    StringWriter stringWriter = new StringWriter();
                    XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter);

                    xmlTextWriter.WriteStartDocument();
                    xmlTextWriter.WriteElementString("CidadeEnvio", cidade);

                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(stringWriter.ToString());
                    xmlDoc.Save(AppDomain.CurrentDomain.BaseDirectory + @"\cidades.xml");
                    
                    // Closing runs Cidades_FormClosed, which reloads the file just saved and
                    // checks it.
                    this.Close();
                }
                catch (Exception)
                {
                    MessageBox.Show("Erro ao selecionar a cidade." + Environment.NewLine + "Entre em contato com o suporte.", "Converge.NET", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            else
            {
                MessageBox.Show("Selecione uma cidade.", "Converge.NET", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Cidades));
            this.TextoCidadesTextBox = new System.Windows.Forms.TextBox();
            this.CidadesComboBox = new System.Windows.Forms.ComboBox();
            this.GravarButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // TextoCidadesTextBox
            // 
            this.TextoCidadesTextBox.Enabled = false;
            this.TextoCidadesTextBox.Location = new System.Drawing.Point(12, 12);
            this.TextoCidadesTextBox.Multiline = true;
            this.TextoCidadesTextBox.Name = "TextoCidadesTextBox";
            this.TextoCidadesTextBox.ReadOnly = true;
            this.TextoCidadesTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.TextoCidadesTextBox.Size = new System.Drawing.Size(270, 67);
            this.TextoCidadesTextBox.TabIndex = 4;
            this.TextoCidadesTextBox.Text = "Antes de processar os arquivos de RPS é necessário selecionar o município desejad" +
    "o.";
            // 
            // CidadesComboBox
            // 
            this.CidadesComboBox.FormattingEnabled = true;
            this.CidadesComboBox.Location = new System.Drawing.Point(12, 85);
            this.CidadesComboBox.Name = "CidadesComboBox";
            this.CidadesComboBox.Size = new System.Drawing.Size(270, 21);
            this.CidadesComboBox.TabIndex = 0;
            // 
            // GravarButton
            // 
            this.GravarButton.Location = new System.Drawing.Point(110, 112);
            this.GravarButton.Name = "GravarButton";
            this.GravarButton.Size = new System.Drawing.Size(75, 25);
            this.GravarButton.TabIndex = 6;
            this.GravarButton.Text = "Gravar";
            this.GravarButton.UseVisualStyleBackColor = true;
            this.GravarButton.Click += new System.EventHandler(this.GravarButton_Click);
            // 
            // Cidades
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(294, 151);
            this.Controls.Add(this.GravarButton);
            this.Controls.Add(this.CidadesComboBox);
            this.Controls.Add(this.TextoCidadesTextBox);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Cidades";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Cidades";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.Cidades_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Cidades_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
