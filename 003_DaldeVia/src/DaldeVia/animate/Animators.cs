/*
 * Runs component-based animators that are disposed together with their container. The base class
 * registers itself with the container, and its ISupportInitialize methods do nothing.
 * GradientBorderInnerColorAnimator moves IGradientBorder.InnerColor from StartColor to EndColor in
 * 10 timer steps of 30 ms, then raises AnimationFinished. SwitchStartEndValues swaps the two end
 * colors, so the next Start runs in the other direction.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DaldeVia.animate
{
    /// <summary>
    /// アニメーターの基底。コンテナと一緒に破棄されるコンポーネントです。
    /// </summary>
    abstract class Animator : Component, ISupportInitialize
    {
        protected Animator(IContainer container)
        {
            // A null container throws here.
            container.Add(this);
        }

        /// <summary>
        /// Does nothing; it exists so designer-style initialization calls compile.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>
    /// グラデーション枠の内側の色を StartColor から EndColor へタイマーで変えます。アラームの点滅に使われます。
    /// </summary>
    class GradientBorderInnerColorAnimator : Animator
    {
        private const int StepCount = 10;
        private const int StepInterval = 30;

        private readonly Timer timer = new Timer() { Interval = StepInterval };
        private int step;

        public GradientBorderInnerColorAnimator(IContainer container)
            : base(container)
        {
            this.timer.Tick += this.timer_Tick;
        }

        public event EventHandler AnimationFinished;

        /// <summary>
        /// Must be set before Start, because Start and every tick write to it.
        /// </summary>
        public IGradientBorder GradientBorder { get; set; }

        public Color StartColor { get; set; }

        public Color EndColor { get; set; }

        public bool IsRunning
        {
            get { return this.timer.Enabled; }
        }

        /// <summary>
        /// StartColor から始めます。
        /// </summary>
        public void Start()
        {
            // Resetting step means that calling Start mid-run restarts from StartColor.
            this.step = 0;
            this.SetCurrentValuesToStartValues();
            this.timer.Start();
        }

        public void SetCurrentValuesToStartValues()
        {
            this.GradientBorder.InnerColor = this.StartColor;
        }

        /// <summary>
        /// Swaps only the stored end colors; the current InnerColor stays as it is until Start.
        /// </summary>
        public void SwitchStartEndValues()
        {
            Color start = this.StartColor;
            this.StartColor = this.EndColor;
            this.EndColor = start;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            this.step++;
            Color start = this.StartColor, end = this.EndColor;
            // Integer interpolation over steps 1 to 10. From 0 to 255 at step 3 gives 765 / 10 =
            // 76, and from 255 to 0 gives 255 - 76 = 179. Step 10 lands exactly on the end value.
            Func<int, int, int> between = (from, to) => from + (to - from) * this.step / StepCount;
            this.GradientBorder.InnerColor = Color.FromArgb(between(start.A, end.A), between(start.R, end.R),
                between(start.G, end.G), between(start.B, end.B));
            // Finishes after 10 ticks, about 300 ms. The timer stops before the event fires, so a
            // handler can call Start again.
            if (StepCount <= this.step)
            {
                this.timer.Stop();
                if (this.AnimationFinished != null)
                {
                    this.AnimationFinished(this, EventArgs.Empty);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// グラデーション枠の幅のアニメーター
    /// </summary>
    class GradientBorderWidthAnimator : Animator
    {
        public GradientBorderWidthAnimator(IContainer container)
            : base(container)
        {
        }
    }

    /// <summary>
    /// コントロールの文字色のアニメーター
    /// </summary>
    class ControlForeColorAnimator : Animator
    {
        public ControlForeColorAnimator(IContainer container)
            : base(container)
        {
        }
    }
}
