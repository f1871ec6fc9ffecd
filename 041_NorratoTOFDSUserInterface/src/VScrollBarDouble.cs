/*
 * Lets a vertical scroll bar be driven by double values by mapping Minimum..Maximum onto the base
 * control's fixed integer range 0..65535. The Value, Minimum and Maximum setters recompute the
 * integer position from the stored doubles. This means Minimum and Maximum should be set before
 * Value is relied on, and the step sizes are rescaled whenever the range changes. OnScroll turns
 * the base control's scroll events back into double steps, clamps them to the range, and then
 * raises ValueChanged and this class's own Scroll.
 */
using System;
using System.Windows.Forms;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface
{
	// See HScrollBarDouble for details

	public class VScrollBarDouble : VScrollBar
	{

		/*
		 * Data --
		 */
		public int m_iLastValue = 0;
		/// <summary>
		/// These hold the double-valued state. m_value is stored as given and may lie outside
		/// m_min..m_max; only the integer position is clamped.
		/// </summary>
		double m_min;
		double m_max;
		double m_value;
		double m_largechange;
		double m_smallchange;
		public event EventHandler ValueChanged;
		public new event ScrollEventHandler Scroll;


		/*
		 * Display --
		 */
		public VScrollBarDouble()
		{
			// Set current to minimum ---
			base.Minimum = 0;
			base.Maximum = 65535;
			base.Scroll += new ScrollEventHandler(OnScroll);
		}



		/*
		 * Override set methods --
		 */
		public new double Minimum
		{
			get { return (m_min); }
			set 
			{
				m_min = value;
				// Raw position = 65535 * (Value - Minimum) / (Maximum - Minimum). For example, Value 1
				// above Minimum in a span of 4 gives 16383.
				m_iLastValue = (int)((double)65535 * ((m_value - m_min) / (m_max - m_min)));
				// Clamping keeps base.Value in 0..65535 even when the double value lies outside
				// the range.
				base.Value = m_iLastValue < base.Minimum? base.Minimum : m_iLastValue > base.Maximum? base.Maximum : m_iLastValue;
				// Unlike the LargeChange setter, this path applies no floor of 10. For example, a
				// span of 4 and a large change of 1 give 16383.
				base.LargeChange = (m_max - m_min) <= 0 ? 0 : (int)((double)65535 * (m_largechange / (m_max - m_min)));
				base.SmallChange = (m_max - m_min) <= 0 ? 0 : (int)((double)65535 * (m_smallchange / (m_max - m_min)));
			}
		}
		public new double Maximum
		{
			get { return (m_max); }
			set 
			{
				m_max = value;
				m_iLastValue = (int)((double)65535 * ((m_value - m_min) / (m_max - m_min)));
				base.Value = m_iLastValue < base.Minimum? base.Minimum : m_iLastValue > base.Maximum? base.Maximum : m_iLastValue;
				base.LargeChange = (m_max - m_min) <= 0 ? 0 : (int)((double)65535 * (m_largechange / (m_max - m_min)));
				base.SmallChange = (m_max - m_min) <= 0 ? 0 : (int)((double)65535 * (m_smallchange / (m_max - m_min)));
			}
		}
		public new double Value
		{
			get { return (m_value); }
			set 
			{
				m_value = value;
				m_iLastValue = (int)((double)65535 * ((m_value - m_min) / (m_max - m_min)));
				base.Value = m_iLastValue < base.Minimum? base.Minimum : m_iLastValue > base.Maximum? base.Maximum : m_iLastValue;
			}
		}
		public new double LargeChange
		{
			get { return(m_largechange); }
			set
			{ 
				m_largechange = value;

				// With a zero step or a zero span, the base step is 0, which also avoids dividing
				// by a zero span.
				if (value == 0 || (m_max - m_min) == 0)
				{
					base.LargeChange = 0;
				}
				else
				{
					base.LargeChange = (int)((double)65535 * (m_largechange / (m_max - m_min)));
					// For example, a span of 1000 and a large change of 0.1 give 6, which is
					// raised to 10.
					if (base.LargeChange < 10)
					{
						base.LargeChange = 10;
					}
				}
			}
		}
		public new double SmallChange
		{
			get { return(m_smallchange); }
			set 
			{ 
				m_smallchange = value;

				if (value == 0 || (m_max - m_min) == 0)
				{
					base.SmallChange = 0;
				}
				else
				{
					base.SmallChange = (int)((double)65535 * (m_smallchange / (m_max - m_min)));
					// The floor of 1 stops a tiny double step from truncating to 0.
					if (base.SmallChange < 1)
					{
						base.SmallChange = 1;
					}
				}
			}
		}



		/*
		 * Override Scroll method --
		 */
		private void OnScroll(object sender, ScrollEventArgs e)
		{
			try
			{
				// An event whose raw position equals the last stored one changes nothing and
				// raises neither event.
				if (m_iLastValue != e.NewValue)
				{
					// Determine which event triggered this scrollbar and scale values accordingly
					switch(e.Type)
					{
						case ScrollEventType.First:
							Value = m_min;
							break;
						case ScrollEventType.Last:
							Value = m_max;
							break;
						case ScrollEventType.LargeIncrement:
							// Steps are clamped to the range. For example, Value 3.5 with a large
							// change of 1 and a maximum of 4 sets Value to 4.
							if (Value + m_largechange > m_max)
							{
								Value = m_max;
							}
							else
							{
								Value += m_largechange;
							}
							break;
						case ScrollEventType.LargeDecrement:
							if (Value - m_largechange < m_min)
							{
								Value = m_min;
							}
							else
							{
								Value -= m_largechange;
							}
							break;
						case ScrollEventType.SmallIncrement:
							if (Value + m_smallchange > m_max)
							{
								Value = m_max;
							}
							else
							{
								Value += m_smallchange;
							}
							break;
						case ScrollEventType.SmallDecrement:
							if (Value - m_smallchange < m_min)
							{
								Value = m_min;
							}
							else
							{
								Value -= m_smallchange;
							}
							break;
						case ScrollEventType.ThumbPosition:
						case ScrollEventType.ThumbTrack:
							// Scales the thumb position back to a double. For example, 65535 with
							// a span of 4 gives Minimum + 4.0.
							Value = m_min + e.NewValue * (m_max - m_min) / 65535;
							break;
					}

					// Send value changed event
					if (ValueChanged != null)
					{
						// Both events fire after Value has been updated, so handlers read the new
						// double value.
						ValueChanged(this, e);
					}
					if (Scroll != null)
					{
						Scroll(this, e);
					}
				}
			}
			catch(Exception ex)
			{
				// Errors from the arithmetic or from subscribers are logged rather than passed
				// back to the control.
				Tracer.Exception(ex);
			}
		}
	}
}
