using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using System.Threading;

namespace Norrato.TOFDS.UserInterface
{
	/// <summary>
	/// UserControl to provide similar functionality as the NumericUpDown control, except allows for floating-point values.
	/// </summary>
	public class NumericDoubleUpDown : UserControl
	{
		private TextBox m_txtNumEntry;				// TextBox to edit numbers
		private int m_iDecPlaces = 0;				// The number of decimal places in the number
		private int m_iOrigDecPlaces = 0;			// The number of decimal places as set by the user (from the properties window or Winforms designer)
		private bool m_bUnlockDecPlaces = false;	// Indicates whether the number of decimal places can increase in the constructor
		private double m_dValue = 0.0;				// The value in the box
		private double m_dMinimum = 0;				// Minimum allowed value for entry
		private double m_dMaximum = 100;			// Maximum allowed value for entry
		private double m_dIncrement = 1.0;			// Value to add or subtract to the number for each press (or increment down) of the up (or down) arrows
		private Bitmap m_bmpBackground = null;
		private Rectangle m_rectUpButtonArea;
		private Rectangle m_rectDnButtonArea;
		private Rectangle m_rectButtonArea;
		private Rectangle m_rectIncIndArea;
		private GraphicsPath m_gpDnArrow = null;
		private GraphicsPath m_gpUpArrow = null;
		/// <summary>
		/// 0 means none, 1 the up button, 2 the down button.
		/// </summary>
		private int m_iMouseOver = 0;
		/// <summary>
		/// Same codes as m_iMouseOver, plus 3 for the step marker strip.
		/// </summary>
		private int m_iMouseDown = 0;
		/// <summary>
		/// Signalled on mouse down, up and leave to end any repeat loop waiting on it.
		/// </summary>
		private System.Threading.ManualResetEvent m_mreStopThread = new ManualResetEvent(false);
	
		/// <summary>
		/// Event raised when the value in the box changes.
		/// </summary>
		public event System.EventHandler ValueChanged;

		public event EventHandler ValidationFailed;

		protected override void Dispose(bool disposing)
		{
			if (m_bmpBackground != null)
			{
				m_bmpBackground.Dispose();
				m_bmpBackground = null;
			}

			if (m_gpDnArrow != null)
			{
				m_gpDnArrow.Dispose();
				m_gpDnArrow = null;
			}

			if (m_gpUpArrow != null)
			{
				m_gpUpArrow.Dispose();
				m_gpUpArrow = null;
			}

			base.Dispose (disposing);
		}

		/// <summary>
		/// Amount to increment (or decrement) the number each time the up (or down) arrow is pressed.
		/// </summary>
		public double Increment
		{
			get {return m_dIncrement;}
			// Reassigning the value only refreshes the display; the increment is not checked
			// against the range.
			set {m_dIncrement = value; Value = m_dValue;}
		}

		public int DecimalPlaces
		{
			get { return m_iDecPlaces; }
			set
			{
				m_iDecPlaces = value;
				if (m_iDecPlaces < 0)
				{
					m_iDecPlaces = 0;
				}

				// Set the increment to [the number of the last decimal place] * -1.
				m_dIncrement = Math.Pow(10, m_iDecPlaces * -1);
				m_iOrigDecPlaces = m_iDecPlaces;
				// Reassigning the value reformats the text to the new number of places.
				Value = m_dValue;
			}
		}

		/// <summary>
		/// Gets or sets whether the number of decimal places can be increased by entering long numbers.
		/// </summary>
		public bool UnlockDecimalPlaces
		{
			get { return m_bUnlockDecPlaces; }
			set { m_bUnlockDecPlaces = value; }
		}

		/// <summary>
		/// Minimum allowed value for input
		/// </summary>
		public double Minimum
		{
			// The value only moves when it falls below the new minimum; otherwise it is left
			// untouched.
			set {m_dMinimum = value; if (m_dValue < m_dMinimum) {Value = m_dMinimum;}}
			get { return m_dMinimum; }
		}

		/// <summary>
		/// Maximum allowed value for input
		/// </summary>
		public double Maximum
		{
			set { m_dMaximum = value; if (m_dValue > m_dMaximum) { Value = m_dMaximum; } }
			get { return m_dMaximum; }
		}

		/// <summary>
		/// Gets or sets the value as a string.
		/// </summary>
		public override string Text
		{
			// Not formatted to DecimalPlaces, so this can differ from the displayed text.
			get {return m_dValue.ToString();}
			set 
			{
				double dValue;
				// Unparsable text becomes 0, which Value then clamps into range.
				if (!Double.TryParse(value, out dValue))
					dValue = 0;

				Value = dValue;
			}
		}

		/// <summary>
		/// Gets or sets the value in the box.
		/// </summary>
		public double Value
		{
			get {return m_dValue;}
			set
			{
				// Don't fire ValueChanged when the TextChanged event is fired from this routine.
				m_txtNumEntry.TextChanged -= new EventHandler(OnTextChanged);

				try
				{
					double dOriginalValue = m_dValue;

					// Set the value.
					m_dValue = value;

					if (m_dValue < m_dMinimum || m_dValue > m_dMaximum)
					{
						// Notify if not
						if (ValidationFailed != null)
						{
							var args = new ValidationFailedEventArgs(value.ToString(), dOriginalValue.ToString());
							ValidationFailed(this, args);

							// Whatever the handler leaves in args.Value is parsed back in. Text
							// that does not parse leaves 0, and the clamps below still apply.
							double.TryParse(args.Value, out m_dValue);
						}
					}

					// Keep the value within the Min/Max range.
					if (m_dValue > m_dMaximum)
					{
						m_dValue = m_dMaximum;
					}

					// The minimum check runs last, so it wins if Minimum is ever set above
					// Maximum.
					if (m_dValue < m_dMinimum)
					{
						m_dValue = m_dMinimum;
					}

					if (m_bUnlockDecPlaces)
					{
						// If the "unlock" flag is set, then set the number of decimal places based on the number of decimal places in m_dValue.
						string sValue = m_dValue.ToString("0." + new string('#', Math.Max(m_iOrigDecPlaces, 20)));
						int iDotPosition;
						if ((iDotPosition = sValue.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)) >= 0)
							iDotPosition = sValue.Length - (iDotPosition + 1);
						else
							iDotPosition = 0;
						m_iDecPlaces = Math.Max(iDotPosition, m_iOrigDecPlaces);
					}

					// Display the number using the specified number of decimal places.
					string sFormat = new string('0', m_iDecPlaces);
					// 3 places gives "0.000" and 0 places gives "0"; formatting uses the current
					// culture.
					sFormat = "0" + (string.IsNullOrEmpty(sFormat) ? "" : ("." + sFormat));
					string sDisplayValue = string.Format("{0:" + sFormat + "}", m_dValue);
					m_txtNumEntry.Text = sDisplayValue;

					// Fire the "ValueChanged" event.
					if (dOriginalValue != m_dValue)
					{
						// Fire the event
						if (ValueChanged != null) {ValueChanged(this, new EventArgs());}
					}
				}
				finally
				{
					m_txtNumEntry.TextChanged += new EventHandler(OnTextChanged);
				}
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public NumericDoubleUpDown()
		{
			SuspendLayout();
			// Customize the "text entry" portion of this control
			m_txtNumEntry = new TextBox();
			m_txtNumEntry.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			m_txtNumEntry.BorderStyle = BorderStyle.None;
			m_txtNumEntry.Location = new Point(25, 7);
			// Leaves 25 pixels on the left for the buttons, 8 on the right and 7 at the top.
			m_txtNumEntry.Size = new Size(Width - 33, Height - 13);
			m_txtNumEntry.SizeChanged += new EventHandler(OnTxtNumEntrySizeChanged);
			m_txtNumEntry.TextAlign = HorizontalAlignment.Right;
			m_txtNumEntry.KeyPress += new KeyPressEventHandler(OnKeyPress);
			m_txtNumEntry.KeyDown += new KeyEventHandler(OnKeyDown);
			m_txtNumEntry.LostFocus += new EventHandler(OnLostFocus);
			m_txtNumEntry.GotFocus += new EventHandler(OnGotFocus);
			m_txtNumEntry.TextChanged += new EventHandler(OnTextChanged);
			m_txtNumEntry.Text = "0";
			Controls.Add(m_txtNumEntry);
			PerformLayout();
			ResumeLayout();

			MouseMove += new MouseEventHandler(OnMouseMove);
			MouseDown += new MouseEventHandler(OnMouseDown);
			MouseUp += new MouseEventHandler(OnMouseUp);
			MouseLeave += new EventHandler(OnMouseLeave);
			// The inner text area fill depends on Enabled, so the cached background must be
			// rebuilt when it changes.
			EnabledChanged += new EventHandler(OnTxtNumEntrySizeChanged);
		}

		/// <summary>
		/// Event handler for the text changed event on the enclosed text box.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnTextChanged(object sender, System.EventArgs e)
		{
		}

		private void OnMouseLeave(object sender, EventArgs e)
		{
			m_mreStopThread.Set();
			if (m_iMouseDown != 0)
			{
				Invalidate(m_rectButtonArea);
			}

			m_iMouseDown = 0;
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			// OnTxtNumEntrySizeChanged sometimes sets the size incorrectly, so do it here, also, then re-set the size in OnTxtNumEntrySizeChanged
			if (m_txtNumEntry.Height < 19)
			{
				// A text box shorter than 19 pixels is centred in a 19-pixel band: height 15 gives
				// y = 9.
				m_txtNumEntry.Location = new Point(25, 7 + (19 - m_txtNumEntry.Height) / 2);
			}
			else
			{
				m_txtNumEntry.Location = new Point(25, 7);
			}
			m_txtNumEntry.Size = new Size(Width - 33, Height - 13);

			base.OnSizeChanged(e);
		}

		void OnGotFocus(object sender, EventArgs e)
		{
			base.OnGotFocus(e);
		}

		/// <summary>
		/// Convert the input to a number when the user tabs out of the box.
		/// </summary>
		void OnLostFocus(object sender, EventArgs e)
		{
			// Completes partial entries that OnKeyPress lets through: empty becomes "0", "5."
			// becomes "5.0", ".5" becomes "0.5", and "-" becomes "0".
			if (string.IsNullOrEmpty(m_txtNumEntry.Text))
				m_txtNumEntry.Text = "0";

			if (m_txtNumEntry.Text.EndsWith(".") || m_txtNumEntry.Text.EndsWith(","))
				m_txtNumEntry.Text += "0";
			if (m_txtNumEntry.Text.StartsWith(".") || m_txtNumEntry.Text.StartsWith(","))
				m_txtNumEntry.Text = "0" + m_txtNumEntry.Text;
			if (m_txtNumEntry.Text == "-")
				m_txtNumEntry.Text = "0";

			double value;
			if (Double.TryParse(m_txtNumEntry.Text, out value))
				Value = value;
			else
				Value = m_dValue;

			base.OnLostFocus(e);
		}

		/// <summary>
		/// Detects delete key when the text box has the focus to prevent the control from incrementing the value
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			// When the user presses delete, make sure the delete happens in the text box and not
			// here in the parent control.
			if (e.KeyCode == Keys.Back)
			{
				// The number of characters in the control can be zero, in which case we don't want to allow a delete
				if ((m_txtNumEntry.SelectionStart > 0) && (m_txtNumEntry.SelectionLength == 0))
				{
					// Removes the character before the caret by hand. With "12.5" and the caret
					// after the dot this gives "125", with the caret at 2.
					string sSwap = m_txtNumEntry.Text.Substring(0, m_txtNumEntry.SelectionStart - 1) + m_txtNumEntry.Text.Substring(m_txtNumEntry.SelectionStart);
					int iCaretPos = m_txtNumEntry.SelectionStart - 1;
					m_txtNumEntry.Text = sSwap;
					m_txtNumEntry.SelectionStart = iCaretPos;
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Handles key presses so that the user can only enter characters that would make sense for a 
		/// number which may possibly have a decimal point in it.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnKeyPress(object sender, KeyPressEventArgs e)
		{
			// Builds the text as it would be after this keystroke, with the typed character
			// replacing any selection.
			string sText = m_txtNumEntry.Text.Substring(0, m_txtNumEntry.SelectionStart);
			sText += e.KeyChar.ToString();
			sText += m_txtNumEntry.Text.Substring(m_txtNumEntry.SelectionStart + m_txtNumEntry.SelectionLength);

			// If the number ends in a decimal point, add a 0 to complete the number.  If we add the "0" here, then when the user
			// types something like this:
			//		2
			//		.
			//		0
			// the result would be "2.00" which is not what's wanted, so that's why we wait until the lost focus event is detected.
			if (sText.EndsWith(".") || sText.EndsWith(","))
				sText += "0";

			// A lone minus sign is allowed so that a negative number can be started.
			double dDummy;
			if ((sText != "-") && (!double.TryParse(sText, out dDummy)))
				e.Handled = true;
		}

		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			int iOldMouseOver = m_iMouseOver;
			m_iMouseOver = 0;

			if (m_rectUpButtonArea.Contains(e.Location))
			{
				m_iMouseOver = 1;
			}
			else if (m_rectDnButtonArea.Contains(e.Location))
			{
				m_iMouseOver = 2;
			}

			if (m_iMouseOver != iOldMouseOver)
			{
				Invalidate(m_rectButtonArea);
			}

		}
		private void OnMouseDown(object sender, MouseEventArgs e)
		{
			// Make sure that the thread should be stopped
			m_mreStopThread.Set();

			// If the mouse is down for some other reason, invalidate that region before the new button is pressed
			if (m_iMouseDown != 0)
			{
				Invalidate(m_rectButtonArea);
			}

			m_iMouseDown = 0;

			if (e.Button == MouseButtons.Left)
			{
				if (m_rectUpButtonArea.Contains(e.Location))
				{
					// Increment the value.
					m_iMouseDown = 1;
					// Taking focus means that leaving the control later runs OnLostFocus, which
					// commits typed text.
					IncrementValue();
					Invalidate(m_rectUpButtonArea);
					Focus();
				}
				else if (m_rectDnButtonArea.Contains(e.Location))
				{
					// Decrement the value.
					m_iMouseDown = 2;
					DecrementValue();
					Invalidate(m_rectDnButtonArea);
					Focus();
				}
				else if (m_rectIncIndArea.Contains(e.Location))
				{
					m_iMouseDown = 3;
				}
			}
		}

		private void OnMouseUp(object sender, MouseEventArgs e)
		{
			// Stop running threads
			m_mreStopThread.Set();

			if ((m_iMouseDown != 0) && (e.Button == MouseButtons.Left))
			{
				if (m_iMouseDown == 1)
				{
					// If the up arrow was pressed, redraw
    				Invalidate(m_rectUpButtonArea);
				}
				else if (m_iMouseDown == 2)
				{
					// If the down arrow was pressed, redraw
					Invalidate(m_rectDnButtonArea);
				}
				else if ((m_iMouseDown == 3) && m_rectIncIndArea.Contains(e.Location))
				{
					// If the increment indicator was clicked, set the value
					float fHitZone = m_rectIncIndArea.Right - e.X;
					string sText = new string('0', m_iDecPlaces);
					sText = "0" + (string.IsNullOrEmpty(sText) ? "" : ("." + sText));
					// The step is chosen by distance from the right edge: it starts at one unit in
					// the last place and grows tenfold until its printed width reaches the click
					// point. With two places the candidates print as "1", "10", "1.00", "10.00",
					// matching how far left that digit sits in the right-aligned text.
					double dValue = Math.Pow(10, m_iDecPlaces * -1);

					using(Graphics g = m_txtNumEntry.CreateGraphics())
					{
						// Width of indicator for how much will be changed when up/dn range is clicked
						SizeF sizeBoxW = g.MeasureString("0", m_txtNumEntry.Font);
						// Half a digit is added so a click over the middle of a digit selects that
						// digit; OnPaint subtracts the same half width when placing the marker.
						fHitZone += (sizeBoxW.Width / 2);
						SizeF sizeIncT;
						double dRndIncDecPts = dValue;
						if (dRndIncDecPts < 1.0)
						{
							dRndIncDecPts *= Math.Pow(10.0, m_iDecPlaces);
							sizeIncT = g.MeasureString(String.Format("{0:0}", dRndIncDecPts), m_txtNumEntry.Font);
						}
						else
						{
							sizeIncT = g.MeasureString(string.Format("{0:" + sText + "}", dRndIncDecPts), m_txtNumEntry.Font);
						}
						while (sizeIncT.Width < fHitZone)
						{
							dValue *= 10;
							dRndIncDecPts = dValue;
							if (dRndIncDecPts < 1.0)
							{
								dRndIncDecPts *= Math.Pow(10.0, m_iDecPlaces);
								sizeIncT = g.MeasureString(String.Format("{0:0}", dRndIncDecPts), m_txtNumEntry.Font);
							}
							else
							{
								sizeIncT = g.MeasureString(string.Format("{0:" + sText + "}", dRndIncDecPts), m_txtNumEntry.Font);
							}
						}
					}

					// A step larger than the whole Minimum to Maximum span is ignored, and the
					// previous increment stays.
					if (dValue <= (m_dMaximum - m_dMinimum))
					{
						m_dIncrement = dValue;
						Invalidate(m_rectIncIndArea);
					}
				}
			}

			// If the mouse is down for some other reason, invalidate that region before the new button is pressed
			if (m_iMouseDown != 0)
			{
				Invalidate(m_rectButtonArea);
			}

			m_iMouseDown = 0;
		}

		private void IncrementThread(object o)
		{
			// A null argument repeats upward, anything else repeats downward.
			bool bDirection = o == null;
			int iTimeout = 500;
			m_mreStopThread.Reset();
			// Increment now
			if (bDirection)
			{
				// Invoke runs the step on the UI thread, which owns the text box.
				Invoke(new MethodInvoker(IncrementValue));
			}
			else
			{
				Invoke(new MethodInvoker(DecrementValue));
			}

			// Loop until the stop signal is given
			while (!m_mreStopThread.WaitOne(iTimeout))
			{
				if (bDirection)
				{
					Invoke(new MethodInvoker(IncrementValue));
				}
				else
				{
					Invoke(new MethodInvoker(DecrementValue));
				}

				// Loop at a faster rate
				iTimeout /= 2;
				if (iTimeout < 5)
				{
					iTimeout = 5;
				}
			}
		}

		private void IncrementValue()
		{
			// Acts only while a button is held, so a step queued after release changes nothing.
			if (m_iMouseDown != 0)
			{
				Value += m_dIncrement;
			}
		}

		private void DecrementValue()
		{
			if (m_iMouseDown != 0)
			{
				Value -= m_dIncrement;
			}
		}

		/// <summary>
		/// This UserControl is basically the textbox with the decimal places.
		/// This method sets the size of this control so that it's the same height as that textbox.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnTxtNumEntrySizeChanged(object sender, EventArgs e)
		{
			// Height is 32 for short text boxes, otherwise the text box height plus 13 (7 above, 6
			// below).
			Size = new Size(this.Width, m_txtNumEntry.Height < 19 ? 32 : m_txtNumEntry.Height + 13);
			if (m_txtNumEntry.Height < 19)
			{
				m_txtNumEntry.Location = new Point(25, 7 + (19 - m_txtNumEntry.Height) / 2);
			}
			else
			{
				m_txtNumEntry.Location = new Point(25, 7);
			}
			m_txtNumEntry.Size = new Size(Width - 33, Height - 13);

			// The bitmap, and the button and marker rectangles derived with it, are only rebuilt
			// for a positive size; Bitmap rejects zero dimensions.
			if (this.Size.Width > 0)
			{
				if (this.Size.Height > 0)
				{
					if (m_bmpBackground != null)
					{
						m_bmpBackground.Dispose();
					}
					m_bmpBackground = new Bitmap(this.Size.Width, this.Size.Height);

					// Create a Bitmap with white at the top, then fading to gray at the bottom.
					using(Graphics g = Graphics.FromImage(m_bmpBackground))
					{
						Rectangle rectOuter = new Rectangle(0, 0, this.Size.Width, this.Size.Height);
						GraphicsPath path = RoundRect(rectOuter, 3, 1);
						GraphicsPath path2 = RoundRect(new Rectangle(rectOuter.X + 1, rectOuter.Y + 1, rectOuter.Width - 2, rectOuter.Height - 2), 3, 1);
						Brush brGrayFill = new SolidBrush(this.BackColor);
						Pen pnGrayButtonOutline = new Pen(Color.FromArgb(178, 178, 178));
						Pen pnGrayOutline = new Pen(Color.FromArgb(112, 112, 112));
						g.FillRectangle(brGrayFill, rectOuter);
						
						Brush brOutline = new LinearGradientBrush(new Point(rectOuter.X + 2, rectOuter.Y + 2), new Point(rectOuter.X + 2, rectOuter.Y + (rectOuter.Height - 2)), Color.White, Color.FromArgb(230, 230, 230));
						Brush brTextBox = new LinearGradientBrush(new Point(rectOuter.X + 3, rectOuter.Y + 3), new Point(rectOuter.X + 3, rectOuter.Y + (rectOuter.Height - 3)), Color.FromArgb(240, 240, 240), Color.FromArgb(206,206,206));
						
						g.FillRectangle(brOutline, new Rectangle(rectOuter.X + 2, rectOuter.Y + 2, rectOuter.Width - 4, rectOuter.Height - 4));
						g.FillRectangle(brTextBox, new Rectangle(rectOuter.X + 3, rectOuter.Y + 3, rectOuter.Width - 6, rectOuter.Height - 6));
						g.DrawPath(pnGrayOutline, path);

						g.DrawLine(pnGrayOutline, new Point(rectOuter.Left + 5, rectOuter.Bottom - 1), new Point(rectOuter.Right - 5, rectOuter.Bottom - 1));

						// For a height of 32 the button strip is 16x22 at (6,5). The up button is
						// 9x6 at (9,8), and the down button is 9x6 at (9,18), with a 4-pixel gap.
						m_rectButtonArea = new Rectangle(rectOuter.X + 6, rectOuter.Y + 5, 16, rectOuter.Height - 10);
						m_rectUpButtonArea = new Rectangle(m_rectButtonArea.X + 3, m_rectButtonArea.Y + 3, m_rectButtonArea.Width - 7, (m_rectButtonArea.Height - 10) / 2);
						m_rectDnButtonArea = new Rectangle(m_rectUpButtonArea.X, m_rectUpButtonArea.Y + m_rectUpButtonArea.Height + 4, m_rectUpButtonArea.Width, m_rectUpButtonArea.Height);
						
						GraphicsPath pathButtons = RoundRect(m_rectButtonArea, 1, 1);

						if (m_gpUpArrow != null)
						{
							m_gpUpArrow.Dispose();
						}
						m_gpUpArrow = new GraphicsPath(
							new Point[]{new Point(m_rectUpButtonArea.X + 4, m_rectUpButtonArea.Y),
										   new Point(m_rectUpButtonArea.Right - 2, m_rectUpButtonArea.Bottom - 2),
										   new Point(m_rectUpButtonArea.X + 1, m_rectUpButtonArea.Bottom - 2)},
							new byte[]{(byte)PathPointType.Start, (byte)PathPointType.Line, (byte)PathPointType.Line});
							
						if (m_gpDnArrow != null)
						{
							m_gpDnArrow.Dispose();
						}
						m_gpDnArrow = new GraphicsPath(
							new Point[]{new Point(m_rectDnButtonArea.X + 4, m_rectDnButtonArea.Bottom- 1),
										   new Point(m_rectDnButtonArea.Right - 2, m_rectDnButtonArea.Top + 2),
										   new Point(m_rectDnButtonArea.X + 2, m_rectDnButtonArea.Top + 2)},
							new byte[]{(byte)PathPointType.Start, (byte)PathPointType.Line, (byte)PathPointType.Line});

						Brush brButtonOutline = new LinearGradientBrush(new Point(m_rectButtonArea.Left, m_rectButtonArea.Top), 
							new Point(m_rectButtonArea.Left, m_rectButtonArea.Bottom), Color.FromArgb(204, 204, 204), Color.White);
						g.FillPath(brButtonOutline, pathButtons);

						// Small separator between decimal places and the up/down buttons
						g.FillRectangle(Brushes.White, 
							new Rectangle(m_rectButtonArea.X + 2, m_rectButtonArea.Y + 2, 11, m_rectButtonArea.Height - 4));
						g.DrawLine(pnGrayButtonOutline, new Point(m_rectButtonArea.Left + 2, m_rectButtonArea.Top + 1), new Point(m_rectButtonArea.Right - 4, m_rectButtonArea.Top + 1));
						g.DrawLine(pnGrayButtonOutline, new Point(m_rectButtonArea.Left + 1, m_rectButtonArea.Top + 2), new Point(m_rectButtonArea.Left + 1, m_rectButtonArea.Bottom - 3));
						g.DrawLine(pnGrayButtonOutline, new Point(m_rectButtonArea.Right - 3, m_rectButtonArea.Top + 2), new Point(m_rectButtonArea.Right - 3, m_rectButtonArea.Bottom - 3));
						g.DrawLine(pnGrayButtonOutline, new Point(m_rectButtonArea.Left + 2, m_rectButtonArea.Bottom - 2), new Point(m_rectButtonArea.Right - 4, m_rectButtonArea.Bottom - 2));
						g.DrawLine(pnGrayButtonOutline, new Point(m_rectButtonArea.Left + 1, m_rectButtonArea.Top + (m_rectButtonArea.Height / 2) - 1), 
							new Point(m_rectButtonArea.Right - 3, m_rectButtonArea.Top + (m_rectButtonArea.Height / 2) - 1));
						g.DrawLine(pnGrayButtonOutline, new Point(m_rectButtonArea.Left + 1, m_rectButtonArea.Top + (m_rectButtonArea.Height / 2)), 
							new Point(m_rectButtonArea.Right - 3, m_rectButtonArea.Top + (m_rectButtonArea.Height / 2)));


						Rectangle rectInnerTextBox = new Rectangle(rectOuter.X + 23, rectOuter.Y + 5, rectOuter.Width - 30, rectOuter.Height - 11);
						Brush brDisabledWhite = new SolidBrush(Color.FromArgb(240, 240, 240));
						g.FillRectangle(this.Enabled ? Brushes.White : brDisabledWhite, rectInnerTextBox);
						brDisabledWhite.Dispose();
						Pen pnLightInnerEditArea = new Pen(Color.FromArgb(192, 192, 192));
						g.DrawRectangle(pnLightInnerEditArea, rectInnerTextBox);
						g.DrawLine(Pens.White, new Point(rectInnerTextBox.Left + 1, rectInnerTextBox.Bottom), new Point(rectInnerTextBox.Right - 1, rectInnerTextBox.Bottom));

						// A 4-pixel strip above the text area. It is the click target for choosing
						// the step, and the marker is drawn at rows 2 to 5 inside it.
						m_rectIncIndArea = new Rectangle(rectInnerTextBox.X, 2, rectInnerTextBox.Width, 4);

						// Dispose all Brushes
						pnLightInnerEditArea.Dispose();
						brButtonOutline.Dispose();
						pathButtons.Dispose();
						brTextBox.Dispose();
						brOutline.Dispose();
						pnGrayOutline.Dispose();
						pnGrayButtonOutline.Dispose();
						brGrayFill.Dispose();
						path2.Dispose();
						path.Dispose();

						// Repaints at once so the new bitmap and rectangles are shown.
						Refresh();
					}
				}
			}
		}        
        /// <summary>
        /// Create GraphicsPath which represents a rectangle with one single corner rounded
        /// </summary>
        /// <param name="rect">Rectangle area to draw the single-corner rounded rect within</param>
        /// <param name="radius">Radius</param>
        /// <param name="lw">Line width to adjust Rectangle size so that the entire line will be drawn with the GraphicsPath</param>
        /// <returns></returns>
		private GraphicsPath RoundRect(Rectangle rect, int radius, int lw)
		{
			GraphicsPath path = new GraphicsPath();
			int ulX = rect.X;
			int ulY = rect.Y;
			int width = rect.Width;
			int height = rect.Height;
			int diameter = radius * 2;
			path.AddArc(ulX, ulY, diameter, diameter, 180, 90);
			// The right and bottom arcs are pulled in by lw so a pen of that width stays inside
			// rect.
			path.AddArc(ulX + width - diameter - lw, ulY, diameter, diameter, 270, 90);
			path.AddArc(ulX + width - diameter - lw, ulY + height - diameter - lw, diameter, diameter, 0, 90);
			path.AddLine(ulX + (width - (diameter + lw)), ulY + height, ulX + diameter + lw, ulY + height);
			path.AddArc(ulX, ulY + height - diameter - lw, diameter, diameter, 90, 90);
			path.CloseFigure();
			return path;
		}

		/// <summary>
		/// Left empty so the background is not erased before OnPaint covers the whole surface with
		/// the cached bitmap.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle rectOuter = ClientRectangle;

			if ((rectOuter.Width > 0) && (rectOuter.Height > 0))
			{
				Brush brushUpper;
				Brush brushLower;
				Brush brushArrow = new SolidBrush(Color.FromArgb(102, 102, 102));
				if (m_iMouseDown == 1)
				{
					brushUpper = new LinearGradientBrush(new Point(m_rectUpButtonArea.X, m_rectUpButtonArea.Y), new Point(m_rectUpButtonArea.X, m_rectUpButtonArea.Bottom), Color.FromArgb(216, 216, 216), Color.FromArgb(189, 189, 189));
				}
				else if (m_iMouseOver == 1)
				{
					brushUpper = new LinearGradientBrush(new Point(m_rectUpButtonArea.X, m_rectUpButtonArea.Y), new Point(m_rectUpButtonArea.X, m_rectUpButtonArea.Bottom), Color.FromArgb(177, 227, 255), Color.FromArgb(150, 200, 255));
				}
				else
				{
					brushUpper = new LinearGradientBrush(new Point(m_rectUpButtonArea.X, m_rectUpButtonArea.Y), new Point(m_rectUpButtonArea.X, m_rectUpButtonArea.Bottom), Color.FromArgb(246, 246, 246), Color.FromArgb(219, 219, 219));
				}
		
				if (m_iMouseDown == 2)
				{
					brushLower = new LinearGradientBrush(new Point(m_rectUpButtonArea.X, m_rectUpButtonArea.Y), new Point(m_rectUpButtonArea.X, m_rectUpButtonArea.Bottom), Color.FromArgb(216, 216, 216), Color.FromArgb(189, 189, 189));
				}
				else if (m_iMouseOver == 2)
				{
					brushLower = new LinearGradientBrush(new Point(m_rectUpButtonArea.X, m_rectUpButtonArea.Y), new Point(m_rectUpButtonArea.X, m_rectUpButtonArea.Bottom), Color.FromArgb(177, 227, 255), Color.FromArgb(150, 200, 255));
				}
				else
				{
					brushLower = new LinearGradientBrush(new Point(m_rectUpButtonArea.X, m_rectUpButtonArea.Y), new Point(m_rectUpButtonArea.X, m_rectUpButtonArea.Bottom), Color.FromArgb(246, 246, 246), Color.FromArgb(219, 219, 219));
				}

				base.OnPaintBackground(e);
				// Static parts come from the bitmap built in OnTxtNumEntrySizeChanged; only hover,
				// press and marker state are drawn here.
				e.Graphics.DrawImage(m_bmpBackground, new Point(0, 0));
		
				e.Graphics.FillRectangle(brushUpper, m_rectUpButtonArea);
				e.Graphics.FillRectangle(brushLower, m_rectDnButtonArea);
		
				e.Graphics.FillPath(brushArrow, m_gpUpArrow);
				e.Graphics.FillPath(brushArrow, m_gpDnArrow);

				brushUpper.Dispose();
				brushLower.Dispose();
				brushArrow.Dispose();

				Brush brushIncDec = new SolidBrush(this.Enabled ? Color.Red : Color.Gray);
				string sText;
				if (m_dIncrement < 1.0)
				{
					// Increments below 1 are printed as a count of last-place units (0.01 with two
					// places gives "1"), so the width matches the digits to the right of that
					// place.
					double dRndIncDecPts = m_dIncrement * Math.Pow(10.0, m_iDecPlaces);
					sText = String.Format("{0:0}", dRndIncDecPts);
				}
				else
				{
					sText = new string('0', m_iDecPlaces);
					sText = "0" + (string.IsNullOrEmpty(sText) ? "" : ("." + sText));
					sText = string.Format("{0:" + sText + "}", m_dIncrement);
				}
				SizeF sizeBoxW = e.Graphics.MeasureString("0", m_txtNumEntry.Font);
				SizeF sizeIncT = e.Graphics.MeasureString(sText, m_txtNumEntry.Font);
				// The marker sits over the digit the increment changes. With two places, 0.01
				// prints as "1" and the marker goes one digit from the right edge; 10 prints as
				// "10.00" and it goes five characters in.
				sizeIncT.Width -= (sizeBoxW.Width / 2);
				GraphicsPath path = new GraphicsPath(
					new Point[] {new Point(m_txtNumEntry.Right - (int)sizeIncT.Width - 2, rectOuter.Top + 2),
									 new Point(m_txtNumEntry.Right - (int)sizeIncT.Width + 4, rectOuter.Top + 2),
									 new Point(m_txtNumEntry.Right - (int)sizeIncT.Width + 1, rectOuter.Top + 5)},
					new byte[] {(byte)PathPointType.Start, (byte)PathPointType.Line, (byte)PathPointType.Line});
				e.Graphics.FillPath(brushIncDec, path);
				brushIncDec.Dispose();
			}

			base.OnPaint (e);
		}
	}
}
