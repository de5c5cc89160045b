using System;
using System.Reflection;
using System.Windows.Forms;
using DaldeVia.Properties;

namespace DaldeVia.dialog
{
    /// <summary>
    /// バージョン情報。「Web サイト」ボタンは Yes を返し、呼び出し元が企業サイトを開きます。
    /// </summary>
    internal class About : Form
    {
        private PictureBox logoPictureBox;
        private Label productNameLabel;
        private Label versionLabel;
        private Label copyrightLabel;
        /// <summary>
        /// Returns Yes. Enter and Escape both give OK, so only a click on this button returns Yes.
        /// </summary>
        private Button webSiteButton;
        private Button okButton;

        public About()
        {
            InitializeComponent();
            this.Text = Resources.APP_NAME;
            this.productNameLabel.Text = Resources.APP_NAME;
            this.versionLabel.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            this.copyrightLabel.Text = Resources.COPYRIGHT;
        }

        private void InitializeComponent()
        {
            this.logoPictureBox = new PictureBox();
            this.productNameLabel = new Label();
            this.versionLabel = new Label();
            this.copyrightLabel = new Label();
            this.webSiteButton = new Button();
            this.okButton = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // logoPictureBox
            // 
            this.logoPictureBox.Image = Resources.logo;
            this.logoPictureBox.Location = new System.Drawing.Point(12, 12);
            this.logoPictureBox.Name = "logoPictureBox";
            this.logoPictureBox.Size = new System.Drawing.Size(48, 48);
            this.logoPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            // 
            // productNameLabel
            // 
            this.productNameLabel.AutoSize = true;
            this.productNameLabel.Location = new System.Drawing.Point(72, 12);
            this.productNameLabel.Name = "productNameLabel";
            // 
            // versionLabel
            // 
            this.versionLabel.AutoSize = true;
            this.versionLabel.Location = new System.Drawing.Point(72, 32);
            this.versionLabel.Name = "versionLabel";
            // 
            // copyrightLabel
            // 
            this.copyrightLabel.AutoSize = true;
            this.copyrightLabel.Location = new System.Drawing.Point(72, 52);
            this.copyrightLabel.Name = "copyrightLabel";
            // 
            // webSiteButton
            // 
            this.webSiteButton.DialogResult = DialogResult.Yes;
            this.webSiteButton.Location = new System.Drawing.Point(72, 84);
            this.webSiteButton.Name = "webSiteButton";
            this.webSiteButton.Size = new System.Drawing.Size(100, 23);
            this.webSiteButton.Text = "Web サイト(&W)";
            this.webSiteButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(182, 84);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // About
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(270, 119);
            this.Controls.Add(this.logoPictureBox);
            this.Controls.Add(this.productNameLabel);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.copyrightLabel);
            this.Controls.Add(this.webSiteButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "About";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
