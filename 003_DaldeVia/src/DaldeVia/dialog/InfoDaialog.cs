/*
 * Announces a newer version. The download button returns OK, and the close button or Esc returns
 * Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DaldeVia.Properties;

namespace DaldeVia.dialog
{
    /// <summary>
    /// バージョンアップのお知らせ。OK を返すと呼び出し元がダウンロードページを開きます。
    /// </summary>
    internal class InfoDaialog : Form
    {
        private PictureBox iconPictureBox;
        private Label messageLabel;
        private Button okButton;
        private Button cancelButton;

        public InfoDaialog()
        {
            InitializeComponent();
            this.Text = Resources.APP_NAME;
            // The "\n" puts the two resource messages on separate lines, and AutoSize grows the
            // label to fit both.
            this.messageLabel.Text = Resources.I_UPDATED_VERSION_AVAILABLE + "\n" + Resources.I_VERSIONUP_REQUIRED;
        }

        private void InitializeComponent()
        {
            this.iconPictureBox = new PictureBox();
            this.messageLabel = new Label();
            this.okButton = new Button();
            this.cancelButton = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // iconPictureBox
            // 
            this.iconPictureBox.Image = SystemIcons.Information.ToBitmap();
            this.iconPictureBox.Location = new Point(12, 12);
            this.iconPictureBox.Name = "iconPictureBox";
            this.iconPictureBox.Size = new Size(32, 32);
            // 
            // messageLabel
            // 
            this.messageLabel.AutoSize = true;
            this.messageLabel.Location = new Point(56, 14);
            this.messageLabel.Name = "messageLabel";
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(112, 64);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(100, 23);
            this.okButton.Text = "ダウンロード";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(222, 64);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.Text = "閉じる";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // InfoDaialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(310, 99);
            this.Controls.Add(this.iconPictureBox);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InfoDaialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
