/*
 * Hosts a small tool strip inside one ToolStrip item: a drop-down button picks an FX pair or CFD
 * item, and a two-part label shows its bid and ask. The choice is held as a RateItem, whose
 * ToString name is both the key into FxSvcCore.Instance.RateDatas and the image key of the button
 * and menu items. Setting SelectedRate updates the button text, image and tooltips, refreshes the
 * label through UpdateRate and then raises SelectedRateChanged. The menu is built once in the
 * constructor, and its texts and check marks are refreshed each time it opens; lookup failures
 * fall back to dashes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using SolraDex;


namespace DaldeVia
{
    [ToolboxBitmap(typeof(ToolStripRateItem), "Resources.ToolStripRateItem.bmp")]
    [DefaultProperty("SelectedRate")]
    [DefaultEvent("SelectedRateChanged")]
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.StatusStrip | ToolStripItemDesignerAvailability.ToolStrip)]
    internal class ToolStripRateItem : ToolStripControlHost
    {
        /// <summary>
        /// Placeholders shown while nothing is selected or no rate can be read.
        /// </summary>
        private const string DefaultButtonText = "---/---";
        private const string DefaultRateHeadText = "---";
        private const string DefaultRateFootText = "---/---";
        /// <summary>
        /// RateHeadFormat fills the label's small leading part with BidHead, and RateFootFormat
        /// fills the main text with BidFoot/AskFoot; MenuItemFormat builds each menu line from
        /// label, bid and ask, e.g. "ABC/DEF - 1.5/1.6".
        /// </summary>
        private const string RateHeadFormat = "{0}";
        private const string RateFootFormat = "{0}/{1}";
        private const string MenuItemFormat = "{0} - {1}/{2}";

        private ToolStripDropDownButton selectButton;
        private ToolStripMultiFontLabel rateLabel;
        /// <summary>
        /// Starts as default(RateItem), with IsValid, IsFx and IsCfd all false and an empty
        /// ToString, until the setter assigns a constructed item.
        /// </summary>
        private RateItem selectedRate;

        public event EventHandler SelectedRateChanged;

        /// <summary>
        /// The hosted control is a fresh ToolStrip; InitializeComponent must run first because
        /// InitializeDropDownItems adds to selectButton, which InitializeComponent creates.
        /// </summary>
        public ToolStripRateItem()
            : base(new ToolStrip())
        {
            this.InitializeComponent();
            InitializeDropDownItems();
        }

        private void InitializeComponent()
        {
            // Fx Control
            this.Control.SuspendLayout();

            // Operate Buttons
            this.selectButton = new System.Windows.Forms.ToolStripDropDownButton() {
                AutoSize = true,
                BackgroundImage = Properties.Resources.elements_pulldown_arrow,
                BackgroundImageLayout = ImageLayout.Center,
                DisplayStyle = ToolStripItemDisplayStyle.Image,
                Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0))),
                ForeColor = System.Drawing.Color.Black,
                ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None,
                Margin = new Padding(0),
                Name = "selectButton",
                Size = new System.Drawing.Size(79, 34),
                Text = DefaultButtonText,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                ToolTipText = "為替ペア",
            };
            this.selectButton.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.selectButton_DropDownItemClicked);
            this.selectButton.DropDownOpening += new System.EventHandler(this.selectButton_DropDownOpening);
            //
            this.rateLabel = new ToolStripMultiFontLabel() {
                AutoSize = false,
                BackgroundImage = Properties.Resources.elements_rate,
                BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center,
                Font = new System.Drawing.Font("sans-serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0))),
                ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(187)))), ((int)(((byte)(51))))),
                Margin = new System.Windows.Forms.Padding(0),
                Name = "rateLabel",
                PreColor = System.Drawing.Color.White,
                PreFont = new System.Drawing.Font("sans-serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0))),
                PreText = DefaultRateHeadText,
                RightToLeft = System.Windows.Forms.RightToLeft.No,
                Size = new System.Drawing.Size(82, 36),
                Text = DefaultRateFootText,
                TextAlign = ContentAlignment.MiddleRight,
                ToolTipText = "Bid/Ask",
            };

            // Fx Control
            this.Control.BackColor = Color.Transparent;
            this.Control.GripStyle = ToolStripGripStyle.Hidden;
            this.Control.Items.AddRange(new ToolStripItem[] { this.selectButton, this.rateLabel });
            this.Control.Padding = new Padding(0);
            this.Control.Renderer = new ToolStripRateItemRenderer();
            this.Control.ResumeLayout(false);
            this.Control.PerformLayout();
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ToolStripItemDisplayStyle DisplayStyle
        {
            get
            {
                return this.selectButton.DisplayStyle;
            }
            set
            {
                this.selectButton.DisplayStyle = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ImageList ImageList
        {
            get
            {
                return this.Control.ImageList;
            }
            set
            {
                // One ImageList serves both the strip and the drop-down, so the button's and every
                // menu item's ImageKey (the RateItem name) resolve against the same images.
                this.Control.ImageList = this.selectButton.DropDown.ImageList = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RateItem SelectedRate
        {
            get
            {
                return this.selectedRate;
            }
            set
            {
                // Compared with ==, so re-selecting the same rate neither refreshes nor raises the
                // event; the event fires only after the label has been updated, so handlers
                // already see the new rates.
                if (value != this.selectedRate)
                {
                    this.selectedRate = value;
                    this.selectButton.Text = this.selectButton.ToolTipText = this.rateLabel.ToolTipText = value.ToLabelString();
                    this.selectButton.ImageKey = value.ToString();
                    UpdateRate();
                    OnSelectedRateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Hides the base property to return the hosted control already cast to ToolStrip.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
        public new ToolStrip Control
        {
            get
            {
                return (ToolStrip)base.Control;
            }
        }

        /// <summary>
        /// The default matches the transparent color set on the hosted strip, so the designer
        /// serializes only other values.
        /// </summary>
        [DefaultValue(typeof(Color), "Transparent")]
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
        }

        protected override Padding DefaultMargin
        {
            get
            {
                // One pixel below the item and none on the other sides.
                return new Padding(0, 0, 0, 1);
            }
        }

        protected override Size DefaultSize
        {
            get
            {
                return new Size(163, 24);
            }
        }

        /// <summary>
        /// Matches DefaultSize, so the designer leaves a 163x24 size out of the generated code.
        /// </summary>
        [DefaultValue(typeof(Size), "163, 24")]
        public override Size Size
        {
            get
            {
                return base.Size;
            }
        }

        protected override void OnBoundsChanged()
        {
            // The hosted strip takes the item's size. Mono's host only aligns the strip in the
            // item's bounds and keeps the strip's first size, which pushes the label into overflow.
            this.Control.Size = this.Size;
            base.OnBoundsChanged();
        }

        /// <summary>
        /// Any exception from the lookup is swallowed so refreshing never throws; both that case
        /// and a null entry end in ClearRate.
        /// </summary>
        public void UpdateRate()
        {
            try
            {                
                RateData data = FxSvcCore.Instance.RateDatas[SelectedRate.ToString()];
                if (data != null)
                {
                    this.rateLabel.PreText = String.Format(RateHeadFormat, data.BidHead);
                    this.rateLabel.Text = String.Format(RateFootFormat, data.BidFoot, data.AskFoot);
                    return;
                }
            }
            catch
            {
            }

            // NG
            ClearRate();
        }

        public void ClearRate()
        {
            this.rateLabel.PreText = DefaultRateHeadText;
            this.rateLabel.Text = DefaultRateFootText;
        }

        /// <summary>
        /// Raised by the SelectedRate setter only after the display has been updated.
        /// </summary>
        protected virtual void OnSelectedRateChanged(EventArgs e)
        {
            if (this.SelectedRateChanged != null)
            {
                this.SelectedRateChanged(this, e);
            }
        }

        /// <summary>
        /// Runs just before the dropdown opens. The header items have no Tag and are skipped, as is
        /// the separator that the "-" header becomes.
        /// </summary>
        private void UpdateDropDownItems()
        {
            // While no rate has been chosen, SelectedRate is the default value with IsFx and IsCfd
            // both false, so Equals matches no item and none is checked.
            foreach (ToolStripMenuItem item in this.selectButton.DropDownItems.OfType<ToolStripMenuItem>())
            {
                if (item.Tag != null)
                {
                    RateItem tag = (RateItem)item.Tag;
                    RateData data = FxSvcCore.Instance.RateDatas[tag.ToString()];
                    // An item without an entry in the rate table shows its label alone.
                    item.Text = (data == null) ? tag.ToLabelString() : String.Format(MenuItemFormat, tag.ToLabelString(), data.Bid, data.Ask);
                    // Equality compares the integer and its enum, so exactly one item is checked.
                    item.Checked = this.SelectedRate.Equals(item.Tag);
                }
            }
        }

        private void selectButton_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            try
            {
                // Header items carry no Tag, and unboxing a null Tag to RateItem throws; the catch
                // turns a click on a header into no change.
                this.SelectedRate = (RateItem)e.ClickedItem.Tag;
            }
            catch
            {
            }
        }

        private void selectButton_DropDownOpening(object sender, EventArgs e)
        {
            try
            {
                // Exceptions are swallowed so a failing rate lookup cannot stop the menu from
                // opening; items after the failing one keep their previous text.
                UpdateDropDownItems();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each group starts with a plain text item from the resources, with no Tag, followed by
        /// one item per enum value in Enum.GetValues order (sorted by underlying value). Each item
        /// is tagged with its RateItem so clicks and refreshes can read it back. Each ImageKey is
        /// the enum name, so the ImageList needs an image under every name.
        /// </summary>
        private void InitializeDropDownItems()
        {
            // Fx
            this.selectButton.DropDownItems.Add(Properties.Resources.RATE_SEPARATOR_FX);
            foreach (FxRateItem value in Enum.GetValues(typeof(FxRateItem)))
            {
                ToolStripMenuItem item = new ToolStripMenuItem();
                RateItem rateItem = new RateItem(value);
                item.ImageKey = rateItem.ToString();
                item.Text = rateItem.ToLabelString();
                item.Tag = rateItem;
                item.ImageScaling = ToolStripItemImageScaling.None;
                this.selectButton.DropDownItems.Add(item);
            }

            // CFD
            this.selectButton.DropDownItems.Add(Properties.Resources.RATE_SEPARATOR_CFD);
            foreach (CfdRateItem value in Enum.GetValues(typeof(CfdRateItem)))
            {
                ToolStripMenuItem item = new ToolStripMenuItem();
                RateItem rateItem = new RateItem(value);
                item.ImageKey = rateItem.ToString();
                item.Text = rateItem.ToLabelString();
                item.Tag = rateItem;
                item.ImageScaling = ToolStripItemImageScaling.None;
                this.selectButton.DropDownItems.Add(item);
            }
        }

        /// <summary>
        /// Records which enum a number came from, since FX and CFD values share the int range;
        /// default(RateItem) is the "none" value, with all flags false.
        /// </summary>
        [Serializable()]
        public struct RateItem
        {
            /// <summary>
            /// The enum's underlying integer; IsFx or IsCfd says which enum to read it as.
            /// </summary>
            private int value;
            /// <summary>
            /// True only for values built by a constructor, whether directly, through Parse or
            /// through an implicit conversion; default and a failed Parse leave it false.
            /// </summary>
            public readonly bool IsValid;
            public readonly bool IsFx;
            public readonly bool IsCfd;

            public RateItem(FxRateItem value)
            {
                // Rejects integers cast to FxRateItem that name no member, so every constructed
                // item maps back to a name.
                if (!Enum.IsDefined(typeof(FxRateItem), value))
                {
                    throw new System.ComponentModel.InvalidEnumArgumentException("value", (int)value, typeof(FxRateItem));
                }
                this.value = (int)value;
                IsValid = true;

                IsFx = true;
                IsCfd = false;
            }

            public RateItem(CfdRateItem value)
            {
                if (!Enum.IsDefined(typeof(CfdRateItem), value))
                {
                    throw new System.ComponentModel.InvalidEnumArgumentException("value", (int)value, typeof(CfdRateItem));
                }
                this.value = (int)value;
                IsValid = true;

                // CFD
                IsFx = false;
                IsCfd = true;
            }

            /// <summary>
            /// Casts the stored integer without consulting IsFx or IsCfd.
            /// </summary>
            public FxRateItem ToFxRateItem()
            {
                return (FxRateItem)this.value;
            }

            public CfdRateItem ToCfdRateItem()
            {
                return (CfdRateItem)this.value;
            }

            public string ToLabelString()
            {
                if (this.IsFx)
                {
                    // Inserts a slash after the third character: a member named ABCDEF becomes
                    // "ABC/DEF".
                    return Enum.GetName(typeof(FxRateItem), this.value).Insert(3, "/");
                }
                else if (this.IsCfd)
                {
                    // The CFD label comes from a resource string named CFDITEM_ plus the member
                    // name; GetString returns null when no such resource exists.
                    string resName = "CFDITEM_" + Enum.GetName(typeof(CfdRateItem), this.value);
                    return Properties.Resources.ResourceManager.GetString(resName);
                }
                // Reached only by a default RateItem.
                return DefaultButtonText;
            }

            /// <summary>
            /// The bare member name, used as the RateDatas key and as ImageKey; a default item
            /// gives an empty string.
            /// </summary>
            public override string ToString()
            {
                if (this.IsFx)
                {
                    return Enum.GetName(typeof(FxRateItem), this.value);
                }
                else if (this.IsCfd)
                {
                    return Enum.GetName(typeof(CfdRateItem), this.value);
                }
                return String.Empty;
            }

            /// <summary>
            /// Compares the stored integer and which enum it came from, so an FX and a CFD item
            /// with the same number differ. Raw FxRateItem and CfdRateItem values are also
            /// accepted. GetHashCode returns the integer, so it agrees with Equals.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj is RateItem)
                {
                    // Delegates to ==, so the kind flags count as well as the integer.
                    return this == (RateItem)obj;
                }
                else if (obj is FxRateItem)
                {
                    return this.IsFx && this.value == (int)((FxRateItem)obj);
                }
                else if (obj is CfdRateItem)
                {
                    return this.IsCfd && this.value == (int)((CfdRateItem)obj);
                }
                return false;
            }

            /// <summary>
            /// FX and CFD items with the same integer share a hash code but are not equal, which
            /// hashing permits.
            /// </summary>
            public override int GetHashCode()
            {
                return this.value;
            }

            /// <summary>
            /// FX names are tried first, so a name found in both enums becomes FX. A string that
            /// fails both, or null, yields default(RateItem) with IsValid false rather than an
            /// exception. Enum.Parse also accepts digits: "3" becomes FX 3 if that value is
            /// defined; otherwise the constructor's check throws, the catch absorbs it, and CFD is
            /// tried.
            /// </summary>
            public static RateItem Parse(string value)
            {
                FxRateItem fxItem;
                try
                {
                    fxItem = (FxRateItem)Enum.Parse(typeof(FxRateItem), value);
                    return new RateItem(fxItem);
                }
                catch { }

                CfdRateItem cfdItem;
                try
                {
                    cfdItem = (CfdRateItem)Enum.Parse(typeof(CfdRateItem), value);
                    return new RateItem(cfdItem);
                }
                catch { }

                return new RateItem();
            }

            /// <summary>
            /// Lets enum members be assigned straight to SelectedRate or compared with it;
            /// undefined values throw through the constructor.
            /// </summary>
            public static implicit operator RateItem(FxRateItem value)
            {
                return new RateItem(value);
            }

            public static implicit operator RateItem(CfdRateItem value)
            {
                return new RateItem(value);
            }

            public static bool operator ==(RateItem a, RateItem b)
            {
                // IsValid is left out of the comparison; it is true exactly when IsFx or IsCfd is,
                // so the result is unaffected.
                return a.value == b.value && a.IsFx == b.IsFx && a.IsCfd == b.IsCfd;
            }

            public static bool operator !=(RateItem a, RateItem b)
            {
                return !(a == b);
            }

        }

        /// <summary>
        /// Installed on the inner strip and, through it, also used by the selection drop-down.
        /// </summary>
        private class ToolStripRateItemRenderer : ToolStripProfessionalRenderer
        {
            public ToolStripRateItemRenderer()
                : base()
            {
            }

            /// <summary>
            /// The inline strip gets no background painted at all, leaving only its items and their
            /// background images visible.
            /// </summary>
            protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
            {
                // The selection dropdown shares this renderer; it keeps its menu background.
                if (e.ToolStrip is ToolStripDropDown)
                {
                    base.OnRenderToolStripBackground(e);
                }
            }

            /// <summary>
            /// Borders are never drawn, for the strip or the drop-down.
            /// </summary>
            protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
            {
                // Do Nothing
            }
        }
    }
}
