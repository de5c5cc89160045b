/*
 * Borderless tool window that slides out of one edge of its owner form and back again. Slide flips
 * IsExpanded and starts a 10 ms timer. Each tick moves currentRatio by SlideStep toward 1 when
 * expanding or toward 0 when collapsing, and UpdateLocation moves the window and clips its Region
 * so only the part that has slid out shows. At either bound StopAnimation stops the timer, then
 * removes the clip or hides the window, and raises AnimationFinished. The anchor and travel vector
 * are recomputed when the owner moves or resizes, and closing the owner closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace SolreVio.dialog
{
	public class SlideDialog : NoneBorderToolWindow
	{
		private IContainer components;
		private Timer animateTimer;
		private bool isExpanded = false;
		private Point animateLocation;
		private SizeF animateSize;
		/// <summary>
		/// Fraction of the slide done, from 0 (hidden) to 1 (fully out). It is never reset, so
		/// reversing in mid-animation continues from the current position.
		/// </summary>
		private float currentRatio;


		[Browsable(false)]
		public bool IsExpanded
		{
			get => this.isExpanded;
			private set
			{
				if (value != this.isExpanded)
				{
					this.isExpanded = value;
					this.OnExpandChanged(EventArgs.Empty);
				}
			}
		}

		public enum SLIDE_DIRECTION : int
		{
			TOP,
			LEFT,
			BOTTOM,
			RIGHT
		}

		private SLIDE_DIRECTION slideDirection = SLIDE_DIRECTION.LEFT;
		[DefaultValue(SLIDE_DIRECTION.LEFT)]
		public SLIDE_DIRECTION SlideDirection
		{
			get => this.slideDirection;
			set
			{ 
				if (value != this.slideDirection)
				{
					this.slideDirection = value;
					this.UpdateAnimateLocation();
					this.OnSlideDirectionChanged(EventArgs.Empty);
				}
			}
		}

		private float slideStep = 0.1f;
		[DefaultValue(0.1f)]
		public float SlideStep
		{
			get => this.slideStep;
			set
			{
				if (value != this.slideStep)
				{
					this.slideStep = value;
					this.UpdateAnimateLocation();
					this.OnSlideStepChanged(EventArgs.Empty);
				}
			}
		}

		private Size slideOffset = Size.Empty;
		[DefaultValue(typeof(Size),"0, 0")]
		public Size SlideOffset
		{
			get => slideOffset;
			set => slideOffset = value;
		}

		public event EventHandler AnimationFinished;

		public event EventHandler ExpandChanged;

		public event EventHandler SlideDirectionChanged;

		public event EventHandler SlideStepChanged;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new FormStartPosition StartPosition
		{
			get => base.StartPosition; 
		}

		public SlideDialog() : this(null)
		{
		}

		public SlideDialog(Form owner)
		{
			InitializeComponent();
			this.Owner = owner;
			base.StartPosition = FormStartPosition.Manual;
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.animateTimer = new Timer(this.components);
			this.animateTimer.Interval = 10;
			this.animateTimer.Tick += new EventHandler(this.animateTimer_Tick);
			this.AutoScaleBaseSize = new Size(5, 13);
			this.ClientSize = new System.Drawing.Size(320, 192);
			this.ControlBox = false;
			this.Name = "SlideDialog";
			this.ShowInTaskbar = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		protected override void OnLoad(EventArgs e)
		{
			// The anchor is computed before the first show, and the owner subscriptions keep it
			// current after that.
			this.UpdateAnimateLocation();
			if(this.Owner != null)
			{
				this.Owner.LocationChanged += this.owner_LocationChanged;
				this.Owner.Resize += this.owner_Resize;
				this.Owner.Closed += this.owner_Closed;
			}
			base.OnLoad(e);
		}

		protected virtual void OnAnimationFinished(EventArgs e)
		{
			if (this.AnimationFinished != null)
			{
				this.AnimationFinished(this, EventArgs.Empty);
			}
		}

		protected virtual void OnExpandChanged(EventArgs e)
		{
			if (this.ExpandChanged != null)
			{
				this.ExpandChanged(this, e);
			}
		}

		protected virtual void OnSlideDirectionChanged(EventArgs e)
		{
			if (this.SlideDirectionChanged != null)
			{
				this.SlideDirectionChanged(this, e);
			}
		}

		protected virtual void OnSlideStepChanged(EventArgs e)
		{
			if (this.SlideStepChanged != null)
			{
				this.SlideStepChanged(this, e);
			}
		}

		public void Slide()
		{
			this.IsExpanded = !this.IsExpanded;
			this.StartAnimation();
		}

		private void UpdateLocation()
		{
			// Example with LEFT and Width 430, so animateSize is (-430, 0). At ratio 0.3, size is
			// (-129, 0) and the clip rectangle starts at (-301, 0), which leaves window columns 0
			// to 129 visible while the window sits 129 px left of the anchor. At ratio 1 the clip
			// starts at the origin and the whole window shows; at 0 the clip lies entirely off the
			// window.
			Size size = new Size((int)(animateSize.Width * currentRatio), (int)(animateSize.Height * currentRatio));
			Point location = new Point(animateSize.ToSize() - size);
			this.Region = new Region(new Rectangle(location, this.Size));
			this.Location = animateLocation + size;
		}

		private void UpdateAnimateLocation()
		{
			// Without an owner nothing is computed, so the previous anchor and vector stay in
			// place, both zero by default.
			if (this.Owner != null)
			{
				animateLocation = this.Owner.Location + SlideOffset;
				switch (this.SlideDirection)
				{
					case SLIDE_DIRECTION.TOP:
						animateSize = new SizeF(0, -this.Height);
						break;
					case SLIDE_DIRECTION.LEFT:
						animateSize = new SizeF(-this.Width, 0);
						break;
					case SLIDE_DIRECTION.BOTTOM:
						// BOTTOM and RIGHT shift the anchor so the dialog's bottom or right edge
						// lines up with the owner's, before the slide vector is applied.
						animateLocation.Y += this.Owner.Height - this.Height;
						animateSize = new SizeF(0, this.Height);
						break;
					case SLIDE_DIRECTION.RIGHT:
						animateLocation.X += this.Owner.Width - this.Width;
						animateSize = new SizeF(this.Width, 0);
						break;
				}
			}
		}

		private void StartAnimation()
		{
			this.UpdateAnimateLocation();
			// The window is positioned and clipped for the current ratio before Show, so it does
			// not appear unclipped at its old place.
			this.UpdateLocation();
			this.Show();
			this.BringToFront();
			this.animateTimer.Start();
		}

		private void StopAnimation()
		{
			this.animateTimer.Stop();
			if (this.IsExpanded)
			{
				this.UpdateLocation();
				this.Region = null;
			}
			else
			{
				this.Hide();
			}

			this.OnAnimationFinished(EventArgs.Empty);
		}

		private void animateTimer_Tick(object sender, EventArgs e)
		{
			if (this.IsExpanded)
			{
				this.currentRatio += this.SlideStep;
				// With the default step of 0.1 this ends after about ten ticks. The final frame at
				// 1 is drawn by StopAnimation.
				if (currentRatio >= 1.0f)
				{
					currentRatio = 1.0f;
					this.StopAnimation();
					return;
				}
			}
			else
			{
				this.currentRatio -= this.SlideStep;
				if (currentRatio <= 0.0f)
				{
					// Collapsing needs no last UpdateLocation at 0, because StopAnimation hides
					// the window.
					currentRatio = 0.0f;
					this.StopAnimation();
					return;
				}
			}
			this.UpdateLocation();
		}

		private void owner_LocationChanged(object sender, EventArgs e)
		{
			this.UpdateAnimateLocation();
		}

		private void owner_Resize(object sender, EventArgs e)
		{
			this.UpdateAnimateLocation();
		}

		private void owner_Closed(object sender, EventArgs e)
		{
			this.Close();
		}
	}
}
