/*
 * Owner-draws a label as two runs of text side by side, PreText followed by Text, each with its
 * own font and color. Every property setter invalidates the label so it repaints. OnPaint measures
 * both runs, picks the left edge from the TextAlign column, and aligns the bottoms of the two
 * runs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DaldeVia
{
    /// <summary>
    /// PreText を PreFont と PreColor で、続けて Text を Font と ForeColor で描くラベル。
    /// 二つを合わせたものを TextAlign に従って置きます。
    /// </summary>
    internal class ToolStripMultiFontLabel : ToolStripLabel
    {
        /// <summary>
        /// Never null, because the setter maps null to "".
        /// </summary>
        private string preText = "";
        private Font preFont;
        private Color preColor = SystemColors.ControlText;

        public string PreText
        {
            get { return this.preText; }
            set
            {
                this.preText = value ?? "";
                this.Invalidate();
            }
        }

        public Font PreFont
        {
            // Falls back to the label's Font while unset, and setting null restores that fallback.
            get { return this.preFont ?? this.Font; }
            set
            {
                this.preFont = value;
                this.Invalidate();
            }
        }

        public Color PreColor
        {
            get { return this.preColor; }
            set
            {
                this.preColor = value;
                this.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.Owner != null)
            {
                // The owner's renderer paints the background; with no owner, only the text is
                // drawn.
                this.Owner.Renderer.DrawLabelBackground(new ToolStripItemRenderEventArgs(e.Graphics, this));
            }

            // NoPadding keeps the measured widths free of side margins, so the two widths add up
            // without a gap.
            TextFormatFlags flags = TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine;
            Size preSize = TextRenderer.MeasureText(e.Graphics, this.PreText, this.PreFont, Size.Empty, flags);
            Size textSize = TextRenderer.MeasureText(e.Graphics, this.Text, this.Font, Size.Empty, flags);
            int width = preSize.Width + textSize.Width;

            int left;
            // Right alignment honours Padding.Right: with Width 200, padding 4 and text width 120,
            // left is 76.
            if ((this.TextAlign & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0)
            {
                left = this.Width - this.Padding.Right - width;
            }
            else if ((this.TextAlign & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0)
            {
                // Centering ignores padding: (200 - 120) / 2 = 40.
                left = (this.Width - width) / 2;
            }
            else
            {
                left = this.Padding.Left;
            }

            // 二つのテキストの下端をそろえる
            int bottom = (this.Height + Math.Max(preSize.Height, textSize.Height)) / 2;
            // With Height 25 and text heights 16 and 12, bottom is (25 + 16) / 2 = 20, so the tops
            // are 4 and 8. A disabled label draws both runs in GrayText.
            TextRenderer.DrawText(e.Graphics, this.PreText, this.PreFont, new Point(left, bottom - preSize.Height), this.Enabled ? this.PreColor : SystemColors.GrayText, flags);
            // Starts where PreText ends.
            TextRenderer.DrawText(e.Graphics, this.Text, this.Font, new Point(left + preSize.Width, bottom - textSize.Height), this.Enabled ? this.ForeColor : SystemColors.GrayText, flags);
        }
    }
}
