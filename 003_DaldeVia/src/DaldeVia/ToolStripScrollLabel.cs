/*
 * Scrolls a label like a ticker, using a UI-thread timer that advances Position by 4 pixels every
 * 30 ms. OnPaint draws Text shifted left by Position and NextText entering from the right edge.
 * When the next step would reach the label width, the timer stops, Position returns to 0 and
 * NextText becomes Text. A caller sets NextText and then calls Start.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DaldeVia
{
    /// <summary>
    /// ニュースのティッカー。Start すると今の Text が左へ流れ出て、NextText が右から流れ込みます。
    /// </summary>
    internal class ToolStripScrollLabel : ToolStripLabel
    {
        private const int ScrollInterval = 30;
        private const int ScrollStep = 4;

        /// <summary>
        /// Ticks run on the UI thread, so the handler can touch the label directly.
        /// </summary>
        private readonly Timer scrollTimer = new Timer() { Interval = ScrollInterval };
        private string nextText = "";
        private int position;

        public ToolStripScrollLabel()
        {
            // 流れる距離が変わらないよう幅は固定
            this.AutoSize = false;
            // The handler is attached once, here, for the life of the label.
            this.scrollTimer.Tick += this.scrollTimer_Tick;
        }

        /// <summary>
        /// 次に流れ込むテキスト
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string NextText
        {
            get { return this.nextText; }
            set
            {
                this.nextText = value ?? "";
                this.Invalidate();
            }
        }

        /// <summary>
        /// 流れた距離 (ピクセル)。幅に達すると NextText が Text になります。
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Position
        {
            get { return this.position; }
            set
            {
                // Repaints at once; Start continues scrolling from this value.
                this.position = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// 流れている途中か
        /// </summary>
        [Browsable(false)]
        public bool IsRunning
        {
            get { return this.scrollTimer.Enabled; }
        }

        /// <summary>
        /// 今の Position から流し始めます。
        /// </summary>
        public void Start()
        {
            // Calling Start while already running changes nothing.
            this.scrollTimer.Start();
        }

        private void scrollTimer_Tick(object sender, EventArgs e)
        {
            // Stops when the next step would reach Width. At Width 200, the drawn positions are 0,
            // 4, … 196, and the tick after 196 swaps the text, about 1.5 s in all.
            if (this.Width <= this.position + ScrollStep)
            {
                this.scrollTimer.Stop();
                // Sets the field directly, so this does not invalidate through Position.
                this.position = 0;
                // NextText keeps its value, so Text and NextText match until the caller sets a new
                // one.
                this.Text = this.nextText;
            }
            else
            {
                this.Position = this.position + ScrollStep;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.Owner != null)
            {
                this.Owner.Renderer.DrawLabelBackground(new ToolStripItemRenderEventArgs(e.Graphics, this));
            }
            Color color = this.Enabled ? this.ForeColor : SystemColors.GrayText;
            TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
            // Centers vertically by the font height.
            int top = (this.Height - this.Font.Height) / 2;
            TextRenderer.DrawText(e.Graphics, this.Text, this.Font, new Point(-this.position, top), color, flags);
            // At position 0 only Text is drawn. Otherwise NextText's left edge sits Width pixels
            // after Text's, so the two scroll as one strip.
            if (this.position != 0)
            {
                TextRenderer.DrawText(e.Graphics, this.nextText, this.Font, new Point(this.Width - this.position, top), color, flags);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.scrollTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
