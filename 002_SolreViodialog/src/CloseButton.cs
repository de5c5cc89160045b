/*
 * A PictureBox that paints an anti-aliased cross in its ForeColor over a transparent background
 * and shows a hand cursor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SolreVio.dialog
{
	/// <summary>
	/// 閉じるボタン。× を描いた PictureBox で、Click で閉じる処理を呼びます。
	/// </summary>
	public class CloseButton : PictureBox
	{
		public CloseButton()
		{
			this.BackColor = Color.Transparent;
			this.Cursor = Cursors.Hand;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// The cross is half the shorter side and centred; for a 20x30 control, side is 10,
			// left 5 and top 10.
			int side = Math.Min(this.Width, this.Height) / 2;
			int left = (this.Width - side) / 2;
			int top = (this.Height - side) / 2;
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			using (Pen pen = new Pen(this.ForeColor, 2))
			{
				e.Graphics.DrawLine(pen, left, top, left + side, top + side);
				e.Graphics.DrawLine(pen, left + side, top, left, top + side);
			}
		}
	}
}
