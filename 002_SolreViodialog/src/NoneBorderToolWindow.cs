/*
 * A borderless form with the tool-window style that stays out of the taskbar and paints its own
 * frame. The frame is four filled strips of BorderColor whose widths come from Border, and
 * changing either property repaints the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SolreVio.dialog
{
	/// <summary>
	/// 枠なしのツールウィンドウ。Border の幅で BorderColor の枠を描きます。
	/// </summary>
	public class NoneBorderToolWindow : Form
	{
		private const int WS_EX_TOOLWINDOW = 0x00000080;

		private Padding border = Padding.Empty;
		private Color borderColor = SystemColors.WindowFrame;

		public NoneBorderToolWindow()
		{
			this.FormBorderStyle = FormBorderStyle.None;
			this.ShowInTaskbar = false;
		}

		/// <summary>
		/// 上下左右の枠の幅
		/// </summary>
		[Category("Appearance")]
		public Padding Border
		{
			get => this.border;
			set
			{
				this.border = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// 枠の色
		/// </summary>
		[Category("Appearance")]
		public Color BorderColor
		{
			get => this.borderColor;
			set
			{
				this.borderColor = value;
				this.Invalidate();
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// The tool-window extended style also keeps the window out of the Alt+Tab list.
				cp.ExStyle |= WS_EX_TOOLWINDOW;
				return cp;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle client = this.ClientRectangle;
			using (Brush brush = new SolidBrush(this.BorderColor))
			{
				// The strips overlap at the corners; with Border 1 on all sides of a 100x50 client
				// area, the top strip is 100x1 at y 0 and the right strip is 1x50 at x 99.
				e.Graphics.FillRectangle(brush, client.Left, client.Top, client.Width, this.Border.Top);
				e.Graphics.FillRectangle(brush, client.Left, client.Bottom - this.Border.Bottom, client.Width, this.Border.Bottom);
				e.Graphics.FillRectangle(brush, client.Left, client.Top, this.Border.Left, client.Height);
				e.Graphics.FillRectangle(brush, client.Right - this.Border.Right, client.Top, this.Border.Right, client.Height);
			}
		}
	}
}
