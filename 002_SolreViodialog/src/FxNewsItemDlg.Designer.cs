namespace SolreVio.dialog
{
	partial class FxNewsItemDlg
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.closeButton = new CloseButton();
			this.descriptionBrowser = new System.Windows.Forms.WebBrowser();
			this.titleLabel = new System.Windows.Forms.Label();
			this.headPanel = new System.Windows.Forms.Panel();
			this.newsSourceIcon = new System.Windows.Forms.PictureBox();
			this.dateLabel = new System.Windows.Forms.Label();
			this.newsSourceLabel = new System.Windows.Forms.Label();
			this.cancelButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.closeButton)).BeginInit();
			this.headPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.newsSourceIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// closeButton
			// 
			this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.closeButton.Location = new System.Drawing.Point(397, 4);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(28, 16);
			this.closeButton.TabIndex = 5;
			this.closeButton.TabStop = false;
			this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
			// 
			// descriptionBrowser
			// 
			this.descriptionBrowser.AllowNavigation = false;
			this.descriptionBrowser.AllowWebBrowserDrop = false;
			this.descriptionBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.descriptionBrowser.IsWebBrowserContextMenuEnabled = false;
			this.descriptionBrowser.Location = new System.Drawing.Point(1, 69);
			this.descriptionBrowser.MinimumSize = new System.Drawing.Size(20, 20);
			this.descriptionBrowser.Name = "descriptionBrowser";
			this.descriptionBrowser.Size = new System.Drawing.Size(429, 180);
			this.descriptionBrowser.TabIndex = 0;
			this.descriptionBrowser.WebBrowserShortcutsEnabled = false;
			// 
			// titleLabel
			// 
			this.titleLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.titleLabel.BackColor = System.Drawing.Color.Transparent;
			this.titleLabel.Font = new System.Drawing.Font("MS UI Gothic", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(128)));
			this.titleLabel.Location = new System.Drawing.Point(6, 3);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new System.Drawing.Size(385, 32);
			this.titleLabel.TabIndex = 0;
			this.titleLabel.Text = "New title";
			this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.titleLabel.UseMnemonic = false;
			// 
			// headPanel
			// 
			this.headPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(23)))), ((int)(((byte)(75)))), ((int)(((byte)(128)))));
			this.headPanel.BackgroundImage = global::SolreVio.Properties.Resources.window_itemtitlebar;
			this.headPanel.Controls.Add(this.closeButton);
			this.headPanel.Controls.Add(this.titleLabel);
			this.headPanel.Controls.Add(this.newsSourceIcon);
			this.headPanel.Controls.Add(this.dateLabel);
			this.headPanel.Controls.Add(this.newsSourceLabel);
			this.headPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.headPanel.ForeColor = System.Drawing.Color.White;
			this.headPanel.Location = new System.Drawing.Point(1, 1);
			this.headPanel.Name = "headPanel";
			this.headPanel.Size = new System.Drawing.Size(429, 68);
			this.headPanel.TabIndex = 1;
			// 
			// newsSourceIcon
			// 
			this.newsSourceIcon.BackColor = System.Drawing.Color.Transparent;
			this.newsSourceIcon.Location = new System.Drawing.Point(7, 46);
			this.newsSourceIcon.Margin = new System.Windows.Forms.Padding(0);
			this.newsSourceIcon.Name = "newsSourceIcon";
			this.newsSourceIcon.Size = new System.Drawing.Size(15, 15);
			this.newsSourceIcon.TabIndex = 8;
			this.newsSourceIcon.TabStop = false;
			// 
			// dateLabel
			// 
			this.dateLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.dateLabel.AutoSize = true;
			this.dateLabel.BackColor = System.Drawing.Color.Transparent;
			this.dateLabel.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(128)));
			this.dateLabel.Location = new System.Drawing.Point(319, 48);
			this.dateLabel.Name = "dateLabel";
			this.dateLabel.Size = new System.Drawing.Size(99, 12);
			this.dateLabel.TabIndex = 2;
			this.dateLabel.Text = "yy/mm/dd HH:MM";
			this.dateLabel.UseMnemonic = false;
			// 
			// newsSourceLabel
			// 
			this.newsSourceLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.newsSourceLabel.AutoSize = true;
			this.newsSourceLabel.BackColor = System.Drawing.Color.Transparent;
			this.newsSourceLabel.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(128)));
			this.newsSourceLabel.Location = new System.Drawing.Point(24, 48);
			this.newsSourceLabel.Name = "newsSourceLabel";
			this.newsSourceLabel.Size = new System.Drawing.Size(71, 12);
			this.newsSourceLabel.TabIndex = 1;
			this.newsSourceLabel.Text = "News source";
			this.newsSourceLabel.UseMnemonic = false;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(5, 5);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.TabStop = false;
			this.cancelButton.Text = "cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.closeButton_Click);
			// 
			// FxNewsItemDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Border = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(140)))), ((int)(((byte)(140)))), ((int)(((byte)(146)))));
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(430, 250);
			this.Controls.Add(this.descriptionBrowser);
			this.Controls.Add(this.headPanel);
			this.Controls.Add(this.cancelButton);
			this.DoubleBuffered = true;
			this.MaximizeBox = false;
			this.Name = "FxNewsItemDlg";
			this.Padding = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.ShowIcon = false;
			((System.ComponentModel.ISupportInitialize)(this.closeButton)).EndInit();
			this.headPanel.ResumeLayout(false);
			this.headPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.newsSourceIcon)).EndInit();
			this.ResumeLayout(false);
		}

		private CloseButton closeButton;
		private System.Windows.Forms.WebBrowser descriptionBrowser;
		private System.Windows.Forms.Label titleLabel;
		private System.Windows.Forms.Panel headPanel;
		private System.Windows.Forms.Label newsSourceLabel;
		private System.Windows.Forms.Label dateLabel;
		private System.Windows.Forms.PictureBox newsSourceIcon;
		private System.Windows.Forms.Button cancelButton;
	}
}
