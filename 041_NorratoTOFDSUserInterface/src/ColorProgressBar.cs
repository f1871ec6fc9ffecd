/*
 * Draws a horizontal progress bar whose fill colour comes from a table of thresholds. Setting
 * Maximum, Value or ColourMap invalidates the control. The Paint handler, attached in
 * InitializeComponent, then works out the fraction done, picks the colour, and draws an outline,
 * the filled part and a window-coloured remainder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Norrato.TOFDS.UserInterface
{
    public class ColorProgressBar : Panel
    {
        #region Fields...

        private int           m_Maximum;
        private int           m_Value;
        /// <summary>
        /// Thresholds are on a 0–100 percent scale and are checked in list order. The last entry
        /// whose key the current percentage exceeds supplies the colour.
        /// </summary>
        private List<KeyValuePair<double, Color>> m_ColourMap;
        private IContainer    components;
        private object        m_LockObj = new object();

        #endregion

        #region Ctor...

        public ColorProgressBar()
        {
            this.Width  = 100;
            this.Height = 10;

            // By default the bar is green once progress is above 0% and red once it is above 80%.
            m_ColourMap = new List<KeyValuePair<double, Color>>();
            m_ColourMap.Add( new KeyValuePair<double, Color>( 0, Color.Green ) );
            m_ColourMap.Add( new KeyValuePair<double, Color>( 80, Color.Red ) );

            InitializeComponent();

            // Turn off all drawing as we are going to be handling it all manually
            SetStyle( ControlStyles.DoubleBuffer, true );
            SetStyle( ControlStyles.UserPaint, true );
            SetStyle( ControlStyles.AllPaintingInWmPaint, true );
        }

        #endregion

        #region Properties...

        /// <summary>
        /// A Maximum of zero or below is treated as 1 when painting, so the fraction is never
        /// divided by zero.
        /// </summary>
        public int Maximum
        {
            get { return m_Maximum; }
            set
            {
                m_Maximum = value;
                Invalidate();
            }
        }

        public int Value
        {
            get { return m_Value; }
            set
            {
                m_Value = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The map of progress bar colours.  Each key is the progress at which the colour will start to be rendered.
        /// </summary>
        public List<KeyValuePair<double, Color>> ColourMap
        {
            get { return m_ColourMap; }
            set 
            { 
                // Only replacing the whole list repaints. Editing the existing list in place does
                // not invalidate the control.
                m_ColourMap = value;
                Invalidate();
            }
        }

        #endregion

        #region Event Handlers...

        private void ColorProgressBar_Paint(object sender, PaintEventArgs e)
        {
            lock (m_LockObj)
            {
                // The division is done in double after Maximum is clamped to at least 1. Example:
                // Value 45 and Maximum 50 give 0.9.
                double    Percentage = m_Value / ( Math.Max( 1, m_Maximum ) + 0.0d );
                // Black is kept when no key is exceeded, e.g. at exactly 0%, because the test
                // below is strictly greater-than.
                Color     clrPercentage = Color.Black;
                Rectangle r = new Rectangle( this.ClientRectangle.Left, this.ClientRectangle.Top, this.ClientRectangle.Width, this.ClientRectangle.Height );

                for ( int i = 0; i < m_ColourMap.Count; i++ )
                {
                    // The comparison is strict, so with the default map exactly 80% is still green
                    // and 81% is red. Keys must be ascending for the highest passed threshold to
                    // win.
                    if ( ( Percentage * 100 > m_ColourMap[i].Key ) )
                        clrPercentage = m_ColourMap[i].Value;
                }

                // Calculate area for drawing the progress.
               
                int    width = (int) ( Percentage * r.Width );

                // Example: a fraction of 0.9 on a 100-pixel-wide client gives a 90-pixel fill r1.
                // r2 covers the remaining width, inset by one pixel at top and bottom.
                Rectangle r1 = new Rectangle( r.Left, r.Top, width, r.Height );
                Rectangle r2 = new Rectangle( width, r.Top + 1, r.Width - width - 1, r.Height - 2 );

                // Draw the outline, the progress and fill the remainder of the control.
                Pen    p1 = new Pen( clrPercentage, 2 );
                Brush  b1 = new SolidBrush( clrPercentage );

                e.Graphics.DrawRectangle( p1, r );
                e.Graphics.FillRectangle( b1, r1 );
                e.Graphics.FillRectangle( SystemBrushes.Window, r2 );
                e.Graphics.DrawRectangle( p1, r );

                b1.Dispose();
                b1 = null;
                p1.Dispose();
                p1 = null;
            }
        }

        #endregion

        #region IDisposable Interface...

        protected override void Dispose( bool disposing )
        {
            // The designer container is disposed only on explicit disposal, not when called from a
            // finalizer.
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #endregion

        #region Component Designer generated code...

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Paint += new PaintEventHandler( this.ColorProgressBar_Paint );
        }
        
        #endregion
    }
}
