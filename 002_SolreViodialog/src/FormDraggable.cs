using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SolreVio.dialog
{
    /// <summary>
    /// Applies a hand to a target control to allow it to be dragged.
    /// </summary>
    public class FormDraggable : System.ComponentModel.Component
    {
        public FormDraggable()
        {

        }

        public FormDraggable(System.ComponentModel.IContainer container)
        {
            // Adding to the container lets the container dispose this component along with the
            // form.
            container.Add(this);
        }

        /// <summary>
        /// Provides a native representation of a window to allow it to receive callbacks.
        /// </summary>
        private class DraggableWindow : NativeWindow, IDisposable
        {
            private const int WM_NCHITTEST = 0x84;
            private const int HT_CAPTION = 0x2;

            // The containing control. Required to unsubscribe from the HandleCreated and
            // HandleDestroyed events.
            private Control control;

            /// <summary>
            /// Initializes a new instance of the DraggableWindow class and acquires the Handle of the containing control.
            /// </summary>
            /// <param name="control">The containing control.</param>
            public DraggableWindow(Control control)
            {
                this.control = control;
                if (control.IsHandleCreated)
                {
                    // If the handle already exists, attach now. Otherwise control_HandleCreated
                    // attaches once the handle is made.
                    this.AssignHandle(control.Handle);
                }
                // These events follow handle re-creation: HandleDestroyed releases the old handle
                // and HandleCreated assigns the new one.
                control.HandleCreated += new System.EventHandler(this.control_HandleCreated);
                control.HandleDestroyed += new System.EventHandler(this.control_HandleDestroyed);
            }

            /// <summary>
            /// Enables WM_NCHITTEST events to report cursor position as if it were over the window title bar.
            /// </summary>
            protected override void WndProc(ref Message m)
            {
                // Every hit test is answered as the title bar, so a press anywhere starts the
                // system's own window move. Borders and caption buttons then report the caption
                // too, so they no longer resize or act as buttons.
                if (WM_NCHITTEST == m.Msg)
                {
                    m.Result= (IntPtr)HT_CAPTION;
                    return;
                }
                // All other messages must reach the default handling, or the window would stop
                // painting and responding.
                base.WndProc(ref m);
            }

            /// <summary>
            /// Handles the HandleCreated event of the containing control.
            /// </summary>
            private void control_HandleCreated(object sender, System.EventArgs e)
            {
                // it's time to acquire the new handle.
                this.AssignHandle(((Control)sender).Handle);
            }

            /// <summary>
            /// Handles the HandleDestroyed event of the containing control.
            /// </summary>
            private void control_HandleDestroyed(object sender, System.EventArgs e)
            {
                // time to release the handle.
                this.ReleaseHandle();
            }

            #region IDisposable Members

            /// <summary>
            /// Removes the references to the containing control and releases the handle, if this is not already done.
            /// </summary>
            public void Dispose()
            {

                // The null check lets Dispose be called more than once without failing.
                if (null != this.control)
                {
                    this.control.HandleCreated -= new System.EventHandler(this.control_HandleCreated);
                    this.control.HandleDestroyed -= new System.EventHandler(this.control_HandleDestroyed);
                    this.control = null;
                }
                this.ReleaseHandle();
            }

            #endregion
        }

        private Form target;
        private DraggableWindow draggableWindow;

        /// <summary>
        /// Gets or sets the control to be dragged.
        /// </summary>
        [Category("Behavior"), DefaultValue(null)]
        public Form Target
        {
            get
            {
                return this.target;
            }
            set
            {
                if (value != this.target)
                {
                    // The previous window is detached before a new one is attached, so only one
                    // window is ever hooked by this component.
                    if (null != this.draggableWindow)
                    {
                        this.draggableWindow.Dispose();
                        this.draggableWindow = null;
                    }
                    // Nothing is attached in design mode, so the designer surface keeps its normal
                    // mouse handling.
                    if (null != value && !this.DesignMode)
                    {
                        // Hooks the target's top-level control, which is the window that receives
                        // the hit test messages.
                        this.draggableWindow = new DraggableWindow(value.TopLevelControl);
                    }
                    this.target = value;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Going through the setter detaches the hooked window on every Dispose path.
            this.Target = null;
            base.Dispose(disposing);
        }
    }
}
