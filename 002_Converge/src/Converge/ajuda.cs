/*
 * A help window in which a web browser fills the form. On load, the browser opens Ajuda\index.html
 * from the folder that holds the executable.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Converge
{
    public class Ajuda : Form
    {

        private IContainer components;

        private WebBrowser AjudaWebBrowser;

        public Ajuda()
        {
            InitializeComponent();
        }

        private void Ajuda_Load(object sender, EventArgs e)
        {
            AjudaWebBrowser.Url = new Uri(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + @"\Ajuda\index.html");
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Ajuda));
            this.AjudaWebBrowser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // AjudaWebBrowser
            // 
            this.AjudaWebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.AjudaWebBrowser.Location = new System.Drawing.Point(0, 0);
            this.AjudaWebBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.AjudaWebBrowser.Name = "AjudaWebBrowser";
            this.AjudaWebBrowser.Size = new System.Drawing.Size(1069, 661);
            this.AjudaWebBrowser.TabIndex = 0;
            // 
            // Ajuda
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1069, 661);
            this.Controls.Add(this.AjudaWebBrowser);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Ajuda";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Ajuda";
            this.Load += new System.EventHandler(this.Ajuda_Load);
            this.ResumeLayout(false);

        }
    }
}
