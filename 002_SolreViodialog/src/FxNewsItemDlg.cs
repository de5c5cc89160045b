/*
 * Popup that shows one news item (title, source name and icon, publication time and an HTML body)
 * and slides in and out from its owner through the SlideDialog base. Each property setter pushes
 * its value into the designer's controls. Description and NewsSource both rebuild the browser
 * document, because the body comes from one and the disclaimer link from the other. A user close
 * becomes a slide-out, so the window is hidden rather than destroyed.
 */
using SolraDex;
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace SolreVio.dialog
{
	public partial class FxNewsItemDlg : SlideDialog
	{
		private DateTime pubDate;

		private string title = "";
		private string description = "";
		private FxNewsSource newsSource = FxNewsSource.Empty;

		public FxNewsItemDlg(Form owner) : base(owner)
		{
			this.InitializeComponent();
		}

		public string Title
		{
			get => this.title;
			set
			{
				if (this.title != value)
				{
					this.title = value;
					titleLabel.Text = value;
				}
			}
		}

		public string Description
		{
			get => this.description;
			set
			{
				if (this.description != value)
				{
					this.description = value;
					UpdateDescription();
				}
			}
		}

		public FxNewsSource NewsSource
		{
			get => this.newsSource;
			set
			{
				if (this.newsSource != value)
				{
					this.newsSource = value;
					this.newsSourceLabel.Text = value.Name;
					this.newsSourceIcon.Image = value.Icon;
					// The disclaimer link depends on the source, so the body is rendered again
					// even when Description has not changed.
					UpdateDescription();
				}
			}
		}

		public DateTime PubDate
		{
			get => this.pubDate;
			set
			{
				this.pubDate = value;
				// Two-digit year, month and day, then 24-hour time, the same layout as the
				// placeholder text set in the designer.
				dateLabel.Text = value.ToString("yy/MM/dd HH:mm");
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// A close by the user is cancelled and replaced by a collapse slide; other close
			// reasons pass through and close the form.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				if (this.IsExpanded)
				{
					this.Slide();
				}
			}
			base.OnFormClosing(e);
		}

		private void UpdateDescription()
		{
			// An empty or null description clears the browser, and no disclaimer is shown on its
			// own.
			if (!string.IsNullOrEmpty(this.Description))
			{
				string desc = StripScripts(this.Description);
				string disclaimers = "";
				if (!string.IsNullOrEmpty(this.NewsSource.DisclaimersURL))
				{
					string escAddress = EscapeHtml(this.NewsSource.DisclaimersURL);
					disclaimers = string.Format(Properties.Resources.DisclaimersFormat, escAddress);
				}
				// DescriptionFormat receives the script-stripped body as {0} and the disclaimer
				// markup, or an empty string, as {1}.
				this.descriptionBrowser.DocumentText = 
					string.Format(Properties.Resources.DescriptionFormat, desc, disclaimers);
			}
			else
			{
				this.descriptionBrowser.DocumentText = "";
			}
		}

		private string EscapeHtml(string html)
		{
			// Ampersands are replaced first, so the entities added by the later replacements are
			// not escaped a second time.
			return html.Replace("&", "&amp;")
				.Replace("<", "&lt;")
				.Replace(">", "&gt;")
				.Replace("\"", "&quot;");
		}

		private string StripScripts(string html)
		{
			Regex regex = new Regex(@"<script[\s>].*?(?:</script\s*>|$)|" +
				@"<style[\s>].*?(?:</style\s*>|\Z)|" +
				@"(?<=<[^>]*)[\s/]on\w+\s*=\s*(?:""[^""]*""|'[^']*'|[^\s>]*)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			string old;
			do
			{
				old = html;
				// The loop repeats until a pass changes nothing, because removing one match can
				// join the text around it into a new script, style or on-handler match.
				html = regex.Replace(html, "");
			}
			while (old != html);
			return html;
		}

		private string StripTags(string html)
		{
			Regex regex = new Regex(@"<(?:[^>]|""[^""]*""|'[^']*'|`[^`]*`)*(?:>|\Z)",
				RegexOptions.IgnoreCase);
			return regex.Replace(html, "").Replace("<", "&lt;").Replace(">", "&gt;");
		}

		private void closeButton_Click(object sender, EventArgs e)
		{
			this.Slide();
		}
	}
}
