using System;
using System.Windows.Forms;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface
{
	/// <summary>
	/// Maps a double range onto the base bar's fixed integer range of 0 to 65535. Callers must use
	/// the double Minimum, Maximum and Value declared here.
	/// </summary>
	public class HScrollBarDouble : HScrollBar
	{
		// The HScrollBar's Value will not work with large doubles,
		// so this class maps 0-65535 to Min - Max.

		// Min and Max should not exceed -999999.9 / 999999.9 
		// and 0.1 > (MAX - MIN)

		// Similarly, the LargeChange and Increment cannot be 
		// smaller than Min - Max

		// The LargeChange and Increment are determined as follows:
		//		LargeChange = 65535 * (LargeChange / (Max - Min) )

		/*
		 * Data --
		 */
		public int m_iLastValue = 0;
		double m_min;
		double m_max;
		double m_value;
		double m_largechange;
		double m_smallchange;
		public event EventHandler ValueChanged;
		/// <summary>
		/// Raised only when the raw position changed. A handler attached through a ScrollBar-typed
		/// reference binds to the base event instead and sees every scroll message.
		/// </summary>
		public new event ScrollEventHandler Scroll;


		/*
		 * Display --
		 */
		public HScrollBarDouble()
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
				// Position is the offset from Min over span. For example, Min 0, Max 10 and Value 2.5 give 65535
				// * 0.25 = 16383.
				m_iLastValue = (int)((double)65535 * ((m_value - m_min) / (m_max - m_min)));
				// Clamped because base.Value throws ArgumentOutOfRangeException outside 0 to
				// 65535.
				base.Value = m_iLastValue < base.Minimum? base.Minimum : m_iLastValue > base.Maximum? base.Maximum : m_iLastValue;
				if (m_max > m_min)
				{
					LargeChange = m_largechange;
					SmallChange = m_smallchange;
				}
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
				if (m_max > m_min)
				{
					LargeChange = m_largechange;
					SmallChange = m_smallchange;
				}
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

				// A zero span would divide by zero, so the base step is set to 0 instead.
				if (value == 0 || (m_max - m_min) == 0)
				{
					base.LargeChange = 0;
				}
				else
				{
					// For example, LargeChange 1 over a span of 100 gives 655 raw steps.
					base.LargeChange = (int)((double)65535 * (m_largechange / (m_max - m_min)));
					// A floor of 10 raw steps keeps a page step from rounding down to nothing.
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
			// Scroll messages whose raw position equals the last stored one are ignored, so no
			// events fire for them.
			try
			{
				// Process raw scroll events to convert to Min - Max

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
							// Steps stop at the bounds rather than overshooting them.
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
							// For example, NewValue 32767 with Min 0 and a span of 10 gives about 5.0.
							Value = m_min + e.NewValue * (m_max - m_min) / 65535;
							break;
					}

					// Send value changed event
					if (ValueChanged != null)
					{
						// ValueChanged receives the ScrollEventArgs, so handlers can cast e to
						// read the scroll type.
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
				Tracer.Exception(ex);
			}
		}
	}
}
