/*
 * Shows a progress overlay over its parent while a caller-supplied delegate runs, with a centred
 * box holding a caption label and a progress bar. The caller sets InvokeMethod, InvokeArguments
 * and optionally DoComplete, then calls ShowProgress. ShowProgress greys a snapshot of the
 * parent's client area, uses it as this panel's background, makes the panel visible and starts a
 * thread. That thread runs the delegate, then DoComplete, then hides the panel on the UI thread.
 * Normal chooses whether the delegate and DoComplete run on the UI thread or on the worker thread,
 * and IncrementValue and UpdateCaption can report progress from either thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface.UserControls
{
	/// <summary>
	/// Summary description for ProgressPanel.
	/// </summary>
	public class ProgressPanel : Panel
	{
        private ProgressBar progressBar;
        private Label lblCaption;
        private Panel pnlDisplay;
        /// <summary>
        /// Delegate run by the thread that ShowProgress starts, with invargs as its arguments; any
        /// exception it throws is caught and passed to Tracer.Exception.
        /// </summary>
        private Delegate invoker;
        private object[] invargs;
        /// <summary>
        /// Called after invoker finishes, whether or not invoker threw; exceptions from this call
        /// are swallowed.
        /// </summary>
        private MethodInvoker doComplete;
        private delegate void UpdateCaptionInvoker( string sC );	// delegate to provide thread-safe caption update
        
        public MethodInvoker DoComplete
        {
            get { return doComplete; }
            set { doComplete = value; }
        }

        public int ProgressMax
        {
            get
            {
                return progressBar.Maximum;
            }
            set
            {
                // Values of zero or less are ignored and leave the current Maximum unchanged.
                if(value > 0)
                    progressBar.Maximum = value;
            }
        }

        public int ProgressValue
        {
            get
            {
                return progressBar.Value;
            }
            set
            {
                // Only values from 0 to Maximum - 1 are accepted; others are silently ignored.
                // With Maximum 10, setting 10 does nothing, though IncrementValue can still move 9
                // to 10.
                if(value >= 0 && value < progressBar.Maximum)
                    progressBar.Value = value;
            }
        }
        /// <summary>
        /// This is a thread safe method that counts progress +1
        /// </summary>
        public void IncrementValue()
        {
            // On a worker thread the call is re-posted to the UI thread and blocks until that pass
            // has done the increment.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(IncrementValue));
                return;
            }
            // Stops at Maximum, so extra calls after the bar is full do nothing. Refresh paints at
            // once instead of waiting for a paint message, which matters while the UI thread is
            // itself busy running the work.
            if(progressBar.Value < progressBar.Maximum)
            {
                progressBar.Value++;
				progressBar.Refresh();	
			}
        }
        /// <summary>
        /// Set the delegate (function) that is to be invoked
        /// </summary>
        public Delegate InvokeMethod
        {
            set
            {
                invoker = value;
            }
        }
        /// <summary>
        /// Array of arguments that are to be passed to the invoked method
        /// </summary>
        public object[] InvokeArguments
        {
            set
            {
                invargs = value;
            }
        }

        /// <summary>
        /// The caption for the Panel it self.
        /// </summary>
        public override string Text
        {
            get
            {
                return lblCaption.Text;
            }
            set
            {
                lblCaption.Text = value;
            }
        }

        /// <summary>
        /// A thread safe method to Update the caption
        /// </summary>
        /// <param name="sNewCaption"></param>
        public void UpdateCaption(string sNewCaption)
        {
			if (InvokeRequired)
			{
				// Same marshalling as IncrementValue, with the caption carried in the argument
				// array.
				Invoke(new UpdateCaptionInvoker(UpdateCaption), new object[] { sNewCaption });
                return;
			}
			lblCaption.Text = sNewCaption; // perform update
		}

        /// <summary>
        /// Chooses the run path in ShowProgress: true runs the delegate and DoComplete on the UI
        /// thread through Invoke while the worker waits; false runs them directly on the worker
        /// thread.
        /// </summary>
        public bool Normal = true;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ProgressPanel()
        {
            this.pnlDisplay = new System.Windows.Forms.Panel();
            this.lblCaption = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            SuspendLayout();

            this.pnlDisplay.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlDisplay.Controls.Add( this.progressBar );
            this.pnlDisplay.Controls.Add( this.lblCaption );
            // Centres the box using the panel's current size; OnSizeChanged recomputes the same
            // layout whenever the panel is resized, for example when Dock Fill takes the parent's
            // size.
            this.pnlDisplay.Location = new System.Drawing.Point(Width / 4, (Height - 68) / 2);
            this.pnlDisplay.Name = "pnlDisplay";
            this.pnlDisplay.Size = new System.Drawing.Size(Width / 2, 68);
            this.pnlDisplay.TabIndex = 3;            
            this.lblCaption.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            this.lblCaption.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblCaption.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.lblCaption.Location = new System.Drawing.Point(0, 0);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(198, 17);
            this.lblCaption.TabIndex = 0;
            this.progressBar.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            this.progressBar.Location = new System.Drawing.Point(13, 30);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(171, 23);
            this.progressBar.TabIndex = 1;
            this.progressBar.Text = string.Empty;
            Dock = DockStyle.Fill;
            this.Controls.Add( this.pnlDisplay );
            // Stays hidden until ShowProgress; HideProgress hides it again.
            Visible = false;

            PerformLayout();
            ResumeLayout();
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            this.pnlDisplay.SuspendLayout();
            // The box is half the panel's width, a quarter in from the left, 68 pixels high and
            // vertically centred. For an 800 x 600 panel it sits at (200, 266) and is 400 x 68,
            // with a 372-wide progress bar and a 400-wide caption strip.
            this.pnlDisplay.Location = new System.Drawing.Point(Width / 4, (Height - 68) / 2);
            this.pnlDisplay.Size = new System.Drawing.Size(Width / 2, 68);
            this.progressBar.Size = new System.Drawing.Size(this.pnlDisplay.Width - 28, 23);
            this.lblCaption.Location = new System.Drawing.Point(0, 0);
            this.lblCaption.Size = new System.Drawing.Size(this.pnlDisplay.Width, 17);
            lblCaption.BringToFront();

            this.pnlDisplay.PerformLayout();
            this.pnlDisplay.ResumeLayout();
        }
        /// <summary>
        /// Sets the progress maximum and value.
        /// </summary>
        /// <param name="iValue"></param>
        /// <param name="iMax"></param>
        protected void SetProgress(int iValue, int iMax)
        {
            // Maximum is set first so that Value is checked against the new range; ProgressBar
            // throws if Value falls outside Minimum..Maximum.
            progressBar.Maximum = iMax;
            progressBar.Value = iValue;
        }
        /// <summary>
        /// Runs the invoked method on the UI thread
        /// </summary>
        private void _Run()
        {
            try
            {
                // Control.Invoke runs the delegate on the UI thread and blocks this worker thread
                // until it returns.
                Invoke(invoker, invargs);
            }
            catch(System.Exception e)
            {
                Tracer.Exception(e, true, false);
            }
 
            // Each step has its own try, so a failure in one step still lets the next one run and
            // HideProgress is always attempted.
            try
            {
                if (doComplete != null)
                    Invoke(doComplete);
            }
            catch(System.Exception)
            {
            }
            
            try
            {
                Invoke(new MethodInvoker(HideProgress));
            }
            catch(System.Exception)
            {
            }
        }

        private void _RunNoInvoke()
        {
            try
            {
                // DynamicInvoke runs the delegate on this worker thread, so it must reach controls
                // through IncrementValue, UpdateCaption or its own marshalling.
                invoker.DynamicInvoke(invargs);
            }
            catch(System.Exception e)
            {
                Tracer.Exception(e, true, false);
            }

            try
            {
                if(doComplete != null)
                    doComplete.DynamicInvoke();

            }
            catch(System.Exception)
            {
            }

            try
            {
                // Hiding changes the control, so it is marshalled to the UI thread even on this
                // path.
                Invoke(new MethodInvoker(HideProgress));
            }
            catch(System.Exception)
            {
            }
        }

        private void HideProgress()
        {
            try
            {
                Visible = false;
                // The greyed snapshot is disposed here because ShowProgress creates a new bitmap
                // each time.
                if(BackgroundImage != null)
                    BackgroundImage.Dispose();
                BackgroundImage = null;
            }
            catch(Exception e)
            {
                Tracer.Exception(e);
            }
        }
        /// <summary>
        /// Starts the progress panel
        /// </summary>
        public void ShowProgress()
        {
            Control parentControl = Parent;
            // Snapshot of the whole parent including its border and title area; it is cropped to
            // the client area below.
            Bitmap image = new Bitmap(parentControl.Width, parentControl.Height);

            // Margin around the client area of the parent
            int iMargin = (parentControl.Width - parentControl.ClientRectangle.Width) / 2;
            
            // Get image of parent (this ref prevent image being garbage  collected)
            parentControl.DrawToBitmap(
                image,
                new Rectangle(
                0,
                0,
                parentControl.Width,
                parentControl.Height));

            // Copy only the child control from the parent image
            Bitmap overlay = new Bitmap(parentControl.ClientRectangle.Width, parentControl.ClientRectangle.Height);
            using (Graphics g = Graphics.FromImage(overlay))
            {
                // Draws the full snapshot shifted up and left by the non-client area, so only the
                // client area lands in the overlay. For a parent of 816 x 639 with an 800 x 600
                // client area, iMargin is 8 and the top offset is 639 - (600 + 8) = 31.
                g.DrawImageUnscaledAndClipped(
                    image,
                    new Rectangle(
                    -iMargin,
                    -(parentControl.Height - (parentControl.ClientRectangle.Height + iMargin)),
                    parentControl.ClientRectangle.Width,
                    parentControl.ClientRectangle.Height));
                // Now darken the bitmap by overlaying grey
                SolidBrush b = new SolidBrush(Color.FromArgb(96, 128, 128, 128)); // sets the colour of the overlay
                // Alpha 96 of 255 lets the snapshot show through a mid-grey wash, so the parent
                // looks dimmed behind the box.
                g.FillRectangle(b,
                    new Rectangle(
                    0,
                    0,
                    parentControl.ClientRectangle.Width,
                    parentControl.ClientRectangle.Height
                    ));
                b.Dispose();
            }
            image.Dispose();
            if (BackgroundImage != null)
                BackgroundImage.Dispose();
            BackgroundImage = overlay;
            // Make this control visible
            Visible = true;
            BringToFront();
            lblCaption.Refresh();
            // Preferences.AllocateThread supplies the thread and it is started at once, so
            // ShowProgress returns while the work is still pending.
            if(Normal)
		        Preferences.AllocateThread(new ThreadStart(this._Run), "Progress Panel").Start();
            else
                Preferences.AllocateThread(new ThreadStart(this._RunNoInvoke), "Progress Panel").Start();
        }
	}
}
