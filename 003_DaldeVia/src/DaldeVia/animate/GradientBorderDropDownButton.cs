/*
 * Draws a ToolStrip drop-down button whose background is a solid inner colour that fades to
 * transparent across a border band, with rounded corners, and then draws the item's image and text
 * over it. Changing InnerColor, BorderWidth or PostText, or a layout pass, marks a cached 32 bpp
 * bitmap as invalid and requests a repaint. OnPaint rebuilds that bitmap through PaintTo only when
 * it is invalid, and draws the image and text on every paint. PaintTo writes the pixels directly
 * through unsafe pointers. Text uses a StringFormat built from TextAlign and RightToLeft, and
 * PaintText gives PostText its own rectangle when the combined string is too wide.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Drawing.Imaging;

namespace DaldeVia.animate
{
    /// <summary>
    /// The background is painted by this class into an offscreen bitmap, so the inherited BackColor
    /// and image-placement properties are hidden and their setters do nothing.
    /// </summary>
    class GradientBorderDropDownButton : ToolStripDropDownButton, IGradientBorder
    {
        /// <summary>
        /// The animators are created in InitializeComponent and owned by the components container.
        /// </summary>
        GradientBorderInnerColorAnimator _innerColorAnimator;
        GradientBorderWidthAnimator _borderWidthAnimator;
        ControlForeColorAnimator _foreColorAnimator;

        public event System.EventHandler InnerColorChanged;

        /// <summary>
        /// Adds the handler to InnerColorChanged, which the InnerColor setter raises only when the
        /// value actually changes.
        /// </summary>
        public void SetInnerColorChangedHandler(EventHandler handler)
        {
            InnerColorChanged += handler;
        }

        public void UnsetInnerColorChangedHandler(EventHandler handler)
        {
            InnerColorChanged -= handler;
        }

        public event EventHandler BorderWidthChanged;

        public event EventHandler AutoUpdateInteriorColorsChanged;

        public event EventHandler InnerAreaClick;

        public event EventHandler AnimationStarted;

        public event EventHandler AnimationFinished;

        public event EventHandler IsFocusedChanged;

        public event EventHandler IsAnimationEnabledChanged;

        public event EventHandler AnimationSettingsChanged;

        public event EventHandler AnimationStepSizeChanged;

        public event EventHandler AnimationIntervallChanged;

        /// <summary>
        /// The designer default for BorderWidth, while the constructor sets the unfocused width of
        /// 30, so the designer treats a new button's width as differing from this value.
        /// </summary>
        private const int DEFAULT_BORDER_WIDTH = 20;

        private Color _innerColor;

        private const ContentAlignment DEFAULT_TEXT_ALIGNMENT = ContentAlignment.MiddleCenter;

        /// <summary>
        /// The rendered background, kept between paints and replaced, with the old one disposed,
        /// when the item's size changes.
        /// </summary>
        private Bitmap _bufferBitmap;

        /// <summary>
        /// A width of 30 exceeds half the height of a typical toolbar item, so PaintTo fades the
        /// whole shape; see its clamp.
        /// </summary>
        private const int DEFAULT_BORDER_WIDTH_UNFOCUSED = 30;

        private const int DEFAULT_BORDER_WIDTH_FOCUSED = 10;

        private Color _innerColorFocused;

        private Color _innerColorUnfocused;

        private Color _foreColorFocused;

        private Color _foreColorUnfocused;

        /// <summary>
        /// Set by Invalidate and cleared by OnPaint after PaintTo; starts true so the first paint
        /// builds the bitmap.
        /// </summary>
        private bool _bitmapInvalid = true;

        private int _borderWidth = DEFAULT_BORDER_WIDTH;

        private StringFormat _stringFormat;

        private const bool DEFAULT_IS_ANIMATION_ENABLED = true;

        /// <summary>
        /// Shown after Text; the setter accepts null, which PaintText guards against.
        /// </summary>
        private string postText = "";

        private IContainer components;

        /// <summary>
        /// Going through the property setters raises the change events and invalidates the bitmap;
        /// the last line then writes _innerColor directly, with no event.
        /// </summary>
        public GradientBorderDropDownButton()
        {
            InitializeComponent();

            BorderWidth = DEFAULT_BORDER_WIDTH_UNFOCUSED;
            InnerColor = DefaultInnerColorUnfocused;
            _innerColorFocused = DefaultInnerColorFocused;
            _innerColorUnfocused = DefaultInnerColorUnfocused;
            _foreColorFocused = DefaultForeColorFocused;
            _foreColorUnfocused = DefaultForeColorUnfocused;
            // Assigned through base because this class's BackColor setter discards every value.
            base.BackColor = Color.Transparent;
            _innerColor = DefaultInnerColor;
        }

        /// <summary>
        /// Creates the three animators inside one container so they share its lifetime, puts each
        /// into initialization mode through ISupportInitialize, and points the inner colour
        /// animator at this button.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();

            _innerColorAnimator = new GradientBorderInnerColorAnimator(components);
            _foreColorAnimator = new ControlForeColorAnimator(components);
            _borderWidthAnimator = new GradientBorderWidthAnimator(components);

            ((System.ComponentModel.ISupportInitialize)(_innerColorAnimator)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(_foreColorAnimator)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(_borderWidthAnimator)).BeginInit();

            _innerColorAnimator.GradientBorder = this;
        }

        /// <summary>
        /// Virtual so a subclass can supply other focused and unfocused colours; the constructor
        /// copies these into the backing fields.
        /// </summary>
        protected virtual Color DefaultInnerColorFocused
        {
            get
            {
                return Color.Green;
            }
        }

        protected virtual Color DefaultInnerColorUnfocused
        {
            get
            {
                return Color.Red;
            }
        }

        protected virtual Color DefaultForeColorFocused
        {
            get
            {
                return Color.White;
            }
        }

        protected virtual Color DefaultForeColorUnfocused
        {
            get
            {
                return Color.Black;
            }
        }

        /// <summary>
        /// Each returns true only when the stored colour differs from its default.
        /// </summary>
        protected virtual bool ShouldSerializeInnerColorFocused()
        {
            return (_innerColorFocused != DefaultInnerColorFocused);
        }

        protected virtual bool ShouldSerializeInnerColorUnfocused()
        {
            return (_innerColorUnfocused != DefaultInnerColorUnfocused);
        }

        protected virtual bool ShouldSerializeForeColorFocused()
        {
            return (_foreColorFocused != DefaultForeColorFocused);
        }

        protected virtual bool ShouldSerializeForeColorUnfocused()
        {
            return (_foreColorUnfocused != DefaultForeColorUnfocused);
        }

        [Browsable(true), Category("Appearance"), Description("Gets or sets the color of the interior and the border.")]
        public virtual Color InnerColor
        {
            get { return _innerColor; }
            set
            {
                // Returning on an equal value avoids raising the event and rebuilding the bitmap
                // for no visible change.
                if (_innerColor == value)
                    return;

                _innerColor = value;

                OnInnerColorChanged(EventArgs.Empty);
                Invalidate();
            }
        }

        /// <summary>
        /// Any int is stored here; PaintTo clamps it to half the height only while drawing.
        /// </summary>
        [Browsable(true), Category("Appearance"), Description("Gets or sets the width of the border."), DefaultValue(DEFAULT_BORDER_WIDTH)]
        public virtual int BorderWidth
        {
            get { return _borderWidth; }
            set
            {
                if (_borderWidth == value)
                    return;

                _borderWidth = value;

                OnBorderWidthChanged(EventArgs.Empty);
                Invalidate();
            }
        }

        /// <summary>
        /// Covers the whole item from its own origin, or Rectangle.Empty when either dimension is
        /// zero or negative.
        /// </summary>
        [Browsable(false)]
        public Rectangle InnerBounds
        {
            get
            {
                int width = Width, height = Height;

                if (width > 0 && height > 0)
                {
                    return new Rectangle(0, 0, width, height);
                }
                else
                {
                    return System.Drawing.Rectangle.Empty;
                }
            }
        }

        [Browsable(true), Category("Appearance"), Description("Postfix string."), DefaultValue("")]
        public string PostText
        {
            get { return postText; }
            set
            {
                // No equality check, so every assignment repaints.
                postText = value;
                Invalidate();
            }
        }

        protected void OnInnerColorChanged(EventArgs eventArgs)
        {
            if (InnerColorChanged != null)
                InnerColorChanged(this, eventArgs);
        }

        protected void OnBorderWidthChanged(EventArgs eventArgs)
        {
            if (BorderWidthChanged != null)
                BorderWidthChanged(this, eventArgs);
        }

        protected void OnAutoUpdateInteriorColorsChanged(EventArgs eventArgs)
        {
            if (AutoUpdateInteriorColorsChanged != null)
                AutoUpdateInteriorColorsChanged(this, eventArgs);
        }

        protected void OnInnerAreaClick(EventArgs eventArgs)
        {
            if (InnerAreaClick != null)
                InnerAreaClick(this, eventArgs);
        }

        protected virtual Color DefaultInnerColor
        {
            get
            {
                return Color.Red;
            }
        }

        protected virtual bool ShouldSerializeDefaultInnerColor()
        {
            return (_innerColor != DefaultInnerColor);
        }

        /// <summary>
        /// The setter ignores values and the base colour is forced to transparent, so there is
        /// nothing to save.
        /// </summary>
        protected virtual bool ShouldSerializeBackColor()
        {
            //hide the back color, because the button is filled with the inter-border color
            return false;
        }

        protected virtual void OnAnimationStarted(EventArgs eventArgs)
        {
            if (AnimationStarted != null)
                AnimationStarted(this, eventArgs);
        }

        protected virtual void OnAnimationFinished(EventArgs eventArgs)
        {
            if (AnimationFinished != null)
                AnimationFinished(this, eventArgs);
        }

        protected virtual void OnIsFocusedChanged(EventArgs eventArgs)
        {
            if (IsFocusedChanged != null)
                IsFocusedChanged(this, eventArgs);
        }

        protected virtual void OnIsAnimationEnabledChanged(EventArgs eventArgs)
        {
            if (IsAnimationEnabledChanged != null)
                IsAnimationEnabledChanged(this, eventArgs);
        }

        protected virtual void OnAnimationSettingsChanged(EventArgs eventArgs)
        {
            if (AnimationSettingsChanged != null)
                AnimationSettingsChanged(this, eventArgs);
        }

        protected virtual void OnAnimationStepSizeChanged(EventArgs eventArgs)
        {
            if (AnimationStepSizeChanged != null)
                AnimationStepSizeChanged(this, eventArgs);
        }

        protected virtual void OnAnimationIntervallChanged(EventArgs eventArgs)
        {
            if (AnimationIntervallChanged != null)
                AnimationIntervallChanged(this, eventArgs);
        }

        /// <summary>
        /// Created once and cached, but rebuilt on every access in design mode so that edits to
        /// TextAlign or RightToLeft show up at once in the designer.
        /// </summary>
        private StringFormat StringFormat
        {
            get
            {
                if (_stringFormat == null || DesignMode)
                {
                    _stringFormat = this.CreateStringFormat();
                }
                return _stringFormat;
            }
        }

        /// <summary>
        /// Drops one trailing character at a time and measures again until the string fits or is
        /// empty, so its cost grows with the number of removed characters.
        /// </summary>
        private String GetFitInWidthString(Graphics g, Font font, String s, float width)
        {
            float stringWidth = g.MeasureString(s, font).Width;
            while (width < stringWidth && 0 < s.Length)
            {
                s = s.Remove(s.Length - 1);
                stringWidth = g.MeasureString(s, font).Width;
            }
            return s;
        }

        private void PaintImage(Graphics g)
        {
            if (Image == null)
            {
                return;
            }

            // Drawn at its natural size, at the left padding and centred vertically; a 16-pixel
            // image in a 24-pixel item lands at y = 4.
            Point imageLocation = new Point(this.Padding.Left,
                                            (Height - Image.Height) / 2);
            g.DrawImageUnscaled(Image, imageLocation);
        }

        private void PaintText(Graphics g)
        {
            if (String.IsNullOrEmpty(Text))
            {
                return;
            }

            // The text area starts as the whole item and is then shifted right past the image, if
            // there is one.
            Rectangle rect = InnerBounds;
            if (Image != null)
            {
                rect.X += Image.Width;
                rect.Width -= Image.Width;
            }

            if (!String.IsNullOrEmpty(PostText))
            {
                // Splits only when Text plus PostText measures wider than the space; otherwise the
                // concatenated string is drawn as one.
                if (rect.Width < g.MeasureString(Text + PostText, Font, rect.Width, StringFormat).Width)
                {
                    // The trimmed postfix is measured and rounded up, so it keeps whole pixels:
                    // with a 100-pixel text area and a postfix measuring 24.3, the postfix gets 25
                    // pixels and Text gets the first 75.
                    SizeF postSize = g.MeasureString(PostText.TrimStart(), Font, rect.Width, StringFormat);
                    float postWidth = (float)Math.Ceiling(postSize.Width);

                    rect.Width -= (int)postWidth;

                    // The postfix rectangle starts where the shortened text area now ends.
                    Rectangle postRect = new Rectangle(rect.Right, rect.Y,
                                                       (int)postWidth, rect.Height);

                    // Text goes into the narrower rectangle, where the ellipsis trimming of
                    // StringFormat shortens it while the postfix stays whole beside it.
                    this.DrawString(g, Text.TrimEnd(), rect);
                    this.DrawString(g, PostText.TrimStart(), postRect);
                    return;
                }
            }

            // The null-coalescing guard is needed because PostText may hold null.
            this.DrawString(g, Text + (PostText ?? ""), rect);
        }

        private void DrawString(Graphics g, string text, Rectangle rect)
        {
            // The colours are drawn as they are: on the 32 bpp surfaces painted here the nearest
            // colour is the colour itself, and Mono's GetNearestColor answers transparent black.
            if (Enabled)
            {
                using (Brush brush = new SolidBrush(ForeColor))
                {
                    g.DrawString(text, Font, brush, rect, StringFormat);
                }
            }
            else
            {
                // A disabled item draws its text in the disabled style against InnerColor as the
                // background colour.
                ControlPaint.DrawStringDisabled(g, text, Font, InnerColor, rect, StringFormat);
            }
        }

        /// <summary>
        /// Fills the bitmap with the inner colour, then overwrites only the alpha byte in the
        /// border band: straight edges ramp linearly toward the outside and each corner falls off
        /// radially around a point inset by the border width.
        /// </summary>
        private unsafe void PaintTo(Bitmap bitmap)
        {
            int height = Height, width = Width;
            Color color = _innerColor;
            int borderWidth = _borderWidth;

            // A border wider than half the height is cut to half the height, and the whole
            // colour's alpha is scaled by about (height / 2) / borderWidth: height 24, width 30
            // and alpha 255 give (18 * -255 / 30) + 255 = 102, so the shape fades out as the
            // border widens.
            if (_borderWidth > height / 2)
            {
                byte alpha = (byte)(((borderWidth - height / 2) * -_innerColor.A / borderWidth) + _innerColor.A);
                color = Color.FromArgb(alpha, color.R, color.G, color.B);
                borderWidth = height / 2;
            }

            // The locked format Format32bppArgb stores each pixel in memory as blue, green, red,
            // alpha, which is the byte order used for the fill values below.
            BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            long scan0_ptr = bitmapData.Scan0.ToInt64();
            byte blue = color.B;
            byte green = color.G;
            byte red = color.R;
            byte alfa = color.A;
            int stride = bitmapData.Stride;

            // The fill pointer walks the rows back to back without using stride, which relies on a
            // 32 bpp row being exactly width * 4 bytes.
            long* int2_ptr = (long*)((void*)bitmapData.Scan0);

            // Two identical pixels packed into one 64-bit value, so each write fills two pixels.
            byte[] b = { blue, green, red, alfa, blue, green, red, alfa };
            long long_value = BitConverter.ToInt64(b, 0);

            byte[] b1 = { blue, green, red, alfa };
            int int_value = BitConverter.ToInt32(b1, 0);

            // Both branches give width / 2 two-pixel writes per row; a width of 7 gives three
            // 64-bit writes covering six pixels.
            int middle_width = width / 2, width_remainder = middle_width;

            if (width % 2 != 0)
            {
                width_remainder = (width - 1) / 2;
            }


            for (int y = 0; y < height; y++)
            {
                for (int xx = 0; xx < width_remainder; xx++)
                {
                    *int2_ptr = long_value;
                    int2_ptr++;
                }
                // For odd widths, the last pixel of the row is written with the single-pixel
                // value, and the next row starts after it.
                if (width % 2 != 0)
                {
                    int* int_ptr = (int*)int2_ptr;
                    int_ptr[0] = int_value;
                    int2_ptr = (long*)(int_ptr + 1);
                }
            }

            byte* ptr;
            // The top band: row 0 gets alpha 0 and alpha rises toward the interior; with border 10
            // and alpha 255, row 5 gets 255 - 127 = 128 and row 9 gets 230.
            for (int y = 0; y < borderWidth; y++)
            {
                ptr = (byte*)(void*)(scan0_ptr + y * stride);

                // Integer division truncates toward zero before the alpha is added back.
                byte alpha = (byte)(((borderWidth - y) * -alfa / borderWidth) + alfa);

                // Columns stop short of the border width on both sides, leaving the corner squares
                // to the radial passes.
                for (int x = borderWidth; x < width - borderWidth; x++)
                {
                    byte* pixel0 = ptr + (x * 4);
                    pixel0[3] = alpha;
                }
            }

            // The bottom band runs the other way: its innermost row keeps full alpha and the last
            // row keeps about alpha / borderWidth, 26 for border 10 and alpha 255.
            for (int y = height - borderWidth; y < height; y++)
            {
                ptr = (byte*)(void*)(scan0_ptr + y * stride);

                byte alpha = (byte)(((y - height + borderWidth) * -alfa / borderWidth) + alfa);

                for (int x = borderWidth; x < width - borderWidth; x++)
                {
                    byte* pixel0 = ptr + (x * 4);
                    pixel0[3] = alpha;
                }
            }


            // Here y counts columns and x counts rows, so this pass fades the left edge with the
            // same ramp as the top edge.
            for (int y = 0; y < borderWidth; y++)
            {
                byte alpha = (byte)(((borderWidth - y) * -alfa / borderWidth) + alfa);

                for (int x = borderWidth; x < height - borderWidth; x++)
                {
                    ptr = (byte*)(void*)(scan0_ptr + x * stride);

                    byte* pixel0 = ptr + (y * 4);
                    pixel0[3] = alpha;
                }
            }

            // The right edge uses the bottom band's ramp, with y again naming the column.
            for (int y = width - borderWidth; y < width; y++)
            {
                byte alpha = (byte)(((y - width + borderWidth) * -alfa / borderWidth) + alfa);

                for (int x = borderWidth; x < height - borderWidth; x++)
                {
                    ptr = (byte*)(void*)(scan0_ptr + x * stride);

                    byte* pixel0 = ptr + (y * 4);
                    pixel0[3] = alpha;
                }
            }

            // Each corner measures the distance from a centre inset by borderWidth on both axes;
            // alpha falls linearly from full at the centre to zero at that radius and stays zero
            // beyond it, which rounds the corner.
            for (int y = 0; y < borderWidth; y++)
            {
                ptr = (byte*)(void*)(scan0_ptr + y * stride);

                for (int x = 0; x < borderWidth; x++)
                {
                    double r1 = Math.Sqrt(Math.Pow(borderWidth - x, 2) + Math.Pow(borderWidth - y, 2));
                    // With border 10 and alpha 255, pixel (4, 4) is 8.49 from the centre (10, 10),
                    // giving 255 - 216.4, truncated to 38; pixel (0, 0) is 14.1 away and gets 0.
                    byte alpha = (byte)(r1 < borderWidth ? ((r1 * -alfa / borderWidth) + alfa) : 0);

                    byte* pixel0 = ptr + (x * 4);
                    pixel0[3] = alpha;
                }
            }

            for (int y = 0; y < borderWidth; y++)
            {
                ptr = (byte*)(void*)(scan0_ptr + y * stride);

                for (int x = width - borderWidth; x < width; x++)
                {
                    // borderWidth - width + x is the offset from the centre column width -
                    // borderWidth; squaring makes its sign irrelevant.
                    double r1 = Math.Sqrt(Math.Pow(borderWidth - width + x, 2) + Math.Pow(borderWidth - y, 2));
                    byte alpha = (byte)(r1 < borderWidth ? ((r1 * -alfa / borderWidth) + alfa) : 0);

                    byte* pixel0 = ptr + (x * 4);
                    pixel0[3] = alpha;
                }
            }

            // The two bottom corners use the centre row height - borderWidth in the same way.
            for (int y = height - borderWidth; y < height; y++)
            {
                ptr = (byte*)(void*)(scan0_ptr + y * stride);

                for (int x = 0; x < borderWidth; x++)
                {
                    double r1 = Math.Sqrt(Math.Pow(borderWidth - x, 2) + Math.Pow(borderWidth - height + y, 2));
                    byte alpha = (byte)(r1 < borderWidth ? ((r1 * -alfa / borderWidth) + alfa) : 0);

                    byte* pixel0 = ptr + (x * 4);
                    pixel0[3] = alpha;
                }
            }

            for (int y = height - borderWidth; y < height; y++)
            {
                ptr = (byte*)(void*)(scan0_ptr + y * stride);

                for (int x = width - borderWidth; x < width; x++)
                {
                    double r1 = Math.Sqrt(Math.Pow(borderWidth - width + x, 2) + Math.Pow(borderWidth - height + y, 2));
                    byte alpha = (byte)(r1 < borderWidth ? ((r1 * -alfa / borderWidth) + alfa) : 0);

                    byte* pixel0 = ptr + (x * 4);
                    pixel0[3] = alpha;
                }
            }

            // The pixel writes reach the bitmap only through this lock, and it must be released
            // before OnPaint draws the bitmap.
            bitmap.UnlockBits(bitmapData);
        }

        private StringFormat CreateStringFormat()
        {
            StringFormat stringFormat = new StringFormat();
            // Show draws an ampersand-marked mnemonic as an underlined character instead of
            // printing the ampersand.
            stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
            stringFormat.Trimming = StringTrimming.EllipsisCharacter;
            stringFormat.FormatFlags = StringFormatFlags.NoWrap;

            // Each test masks TextAlign with one column or one row of the ContentAlignment flags,
            // so for example MiddleRight maps to Far horizontally and Center vertically.
            if ((TextAlign & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0)
            {
                stringFormat.Alignment = StringAlignment.Far;
            }
            else if ((TextAlign & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0)
            {
                stringFormat.Alignment = StringAlignment.Center;
            }
            else
            {
                stringFormat.Alignment = StringAlignment.Near;
            }

            if ((TextAlign & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0)
            {
                stringFormat.LineAlignment = StringAlignment.Far;
            }
            else if ((TextAlign & (ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight)) != 0)
            {
                stringFormat.LineAlignment = StringAlignment.Center;
            }
            else
            {
                stringFormat.LineAlignment = StringAlignment.Near;
            }

            if (RightToLeft == RightToLeft.Yes)
            {
                stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            }

            return stringFormat;
        }

        /// <summary>
        /// Setting the flag before calling base means OnPaint still rebuilds the bitmap when the
        /// base call throws InvalidOperationException, which is swallowed here. Being declared
        /// without override, this method is reached only through this type; a call through a
        /// ToolStripItem reference leaves the flag as it is.
        /// </summary>
        public void Invalidate()
        {
            try
            {
                _bitmapInvalid = true;
                base.Invalidate();
            }
            catch (InvalidOperationException)
            {

            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            // Every assignment is discarded, so BackColor stays at the transparent value set in
            // the constructor.
            set
            {

            }
        }

        /// <summary>
        /// These are hidden with new, not overridden, so their no-op setters apply only when
        /// accessed through this type; a base-typed reference still reaches the ToolStripItem
        /// property.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        new public ContentAlignment ImageAlign
        {
            get { return base.ImageAlign; }
            set { }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        new public int ImageIndex
        {
            get { return base.ImageIndex; }
            set { }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        new public String ImageKey
        {
            get { return base.ImageKey; }
            set { }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        new public ToolStripItemImageScaling ImageScaling
        {
            get { return base.ImageScaling; }
            set { }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        new public Color ImageTransparentColor
        {
            get { return base.ImageTransparentColor; }
            set { }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The pixel pass runs only after an invalidation; ordinary repaints reuse the cached
            // bitmap.
            if (_bitmapInvalid)
            {
                // A size change needs a new bitmap because PaintTo locks and fills exactly Width
                // by Height pixels.
                if (_bufferBitmap == null || _bufferBitmap.Size != Size)
                {
                    if (_bufferBitmap != null)
                    {
                        _bufferBitmap.Dispose();
                    }
                    _bufferBitmap = new Bitmap(this.Width, this.Height, PixelFormat.Format32bppArgb);
                }
                PaintTo(_bufferBitmap);
                _bitmapInvalid = false;
            }
            // The background is drawn first so that the image and text are painted on top of it.
            e.Graphics.DrawImageUnscaled(_bufferBitmap, 0, 0);
            PaintImage(e.Graphics);
            PaintText(e.Graphics);
        }

        /// <summary>
        /// A layout pass can change the size, so the cached background is marked for rebuilding.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            Invalidate();
        }
    }
}
