/*
 * Wraps a numeric spinner in the lockable host, choosing at construction between a
 * NumericDoubleUpDown (the default) and a NumericUpDownPrecision driven through the decimal-based
 * NumericUpDown API. The public properties branch on m_UseNumericDoubleUpDown and convert between
 * double and decimal, clamping where the decimal range or the control's Minimum and Maximum would
 * reject a value. TransferValueFrom reads minimum, maximum and value from VolatileData at indexes
 * 2, 3 and 1 in that order, so the value is checked against the new range; TransferValueTo writes
 * only the value back at index 1.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface
{
    public class LockableNumericUpDown : LockableUserControl
    {
        #region Constructor
        public LockableNumericUpDown()
            : base()
        {
            // The field initializer leaves m_UseNumericDoubleUpDown true, so this constructor
            // always builds a NumericDoubleUpDown.
            Initialize();
        }

        public LockableNumericUpDown(bool _double)
            : base()
        {
            // Must be set before Initialize, which reads it to pick the inner control type.
            m_UseNumericDoubleUpDown = _double;

            Initialize();
        }

        private void Initialize()
        {
            if (m_UseNumericDoubleUpDown)
                m_ctrl = new NumericDoubleUpDown();
            else
                m_ctrl = new NumericUpDownPrecision();

            Controls.Add(m_ctrl);

            // position may be overridden by sizing
            m_ctrl.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;
            m_ctrl.Location = new Point(0, 0);
            m_ctrl.Name = "";
            m_ctrl.Size = Size;

            if (m_UseNumericDoubleUpDown)
            {
                ((NumericDoubleUpDown)m_ctrl).ValueChanged += new EventHandler(OnPassValueChanged);
                ((NumericDoubleUpDown)m_ctrl).ValidationFailed += new EventHandler(OnValidationFailed);
            }
            else
                ((NumericUpDown)m_ctrl).ValueChanged += new EventHandler(OnPassValueChanged);

            // The host's minimum size takes the inner control's minimum width and at least 32
            // pixels of height in double mode, 20 otherwise.
            if (m_UseNumericDoubleUpDown)
                this.MinimumSize = new Size(m_ctrl.MinimumSize.Width, Math.Max(m_ctrl.MinimumSize.Height, 32));
            else
                this.MinimumSize = new Size(m_ctrl.MinimumSize.Width, Math.Max(m_ctrl.MinimumSize.Height, 20));

            AttachEvents(m_ctrl);
        }
        #endregion

        #region Public Properties
        public event EventHandler ValueChanged;
        public event EventHandler ValidationFailed;
        /// <summary>
        /// Read by the properties and transfer methods to decide which cast applies; nothing
        /// changes it after construction.
        /// </summary>
        private bool m_UseNumericDoubleUpDown = true;
                
        public HorizontalAlignment TextAlign { get; set; }

        public double Minimum
        {
            get { return (m_UseNumericDoubleUpDown) ? 
                          (double)((NumericDoubleUpDown)m_ctrl).Minimum : 
                          (double)((NumericUpDown)m_ctrl).Minimum; }

            set
            {
                if (m_UseNumericDoubleUpDown)
                {
                    ((NumericDoubleUpDown)m_ctrl).Minimum = value;
                }
                else
                {
                    NumericUpDown doubleCtrl = (NumericUpDown)m_ctrl;
                    // A double below decimal.MinValue cannot be converted to decimal, so it is
                    // clamped first; double.MinValue therefore sets decimal.MinValue.
                    if (value < (double)decimal.MinValue)
                        doubleCtrl.Minimum = decimal.MinValue;
                    else
                        doubleCtrl.Minimum = (decimal)value;
                }
            }
        }

        public double Maximum
        {
            get { return (m_UseNumericDoubleUpDown) ? 
                          (double)((NumericDoubleUpDown)m_ctrl).Maximum : 
                          (double)((NumericUpDown)m_ctrl).Maximum; }
            set
            {
                if (m_UseNumericDoubleUpDown)
                {
                    ((NumericDoubleUpDown)m_ctrl).Maximum = value;
                }
                else
                {
                    NumericUpDown doubleCtrl = (NumericUpDown)m_ctrl;
                    // Same clamp at the top end: double.MaxValue sets decimal.MaxValue instead of
                    // failing the conversion.
                    if (value > (double)decimal.MaxValue)
                        doubleCtrl.Maximum = decimal.MaxValue;
                    else
                        doubleCtrl.Maximum = (decimal)value;
                }
            }
        }

        public double Value
        {
            get
            {
                return (m_UseNumericDoubleUpDown) ? 
                    ((NumericDoubleUpDown)m_ctrl).Value : 
                    (double)((NumericUpDown)m_ctrl).Value;
            }
            set
            {
                if (m_UseNumericDoubleUpDown)
                {
                    ((NumericDoubleUpDown)m_ctrl).Value = value;
                }
                else
                {
                    NumericUpDown doubleCtrl = (NumericUpDown)m_ctrl;
                    // NumericUpDown rejects values outside its Minimum and Maximum, so the value
                    // is clamped to that range before the decimal conversion; with Maximum 100,
                    // setting 250 stores 100.
                    if (value > (double)doubleCtrl.Maximum)
                        doubleCtrl.Value = doubleCtrl.Maximum;
                    else if (value < (double)doubleCtrl.Minimum)
                        doubleCtrl.Value = doubleCtrl.Minimum;
                    else
                        doubleCtrl.Value = (decimal)value;
                }
            }
        }

        public double Increment
        {
            get { return ((NumericDoubleUpDown)m_ctrl).Increment; }
            set { ((NumericDoubleUpDown)m_ctrl).Increment = value; }
        }

        public int DecimalPlaces
        {
            get { return (m_UseNumericDoubleUpDown) ?
                 ((NumericDoubleUpDown)m_ctrl).DecimalPlaces :
                 ((NumericUpDown)m_ctrl).DecimalPlaces; }
            set
            {
                if (m_UseNumericDoubleUpDown)
                    ((NumericDoubleUpDown)m_ctrl).DecimalPlaces = value;
                else
                    ((NumericUpDown)m_ctrl).DecimalPlaces = value;
            }
        }
        #endregion

        #region Event Handlers

        private void OnPassValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Re-raised with the wrapper as sender; subscriber exceptions are traced and
                // swallowed.
                if (ValueChanged != null)
                {
                    ValueChanged(this, e);
                }
            }
            catch (Exception ex) { Tracer.Exception(ex); }
        }

        private void OnValidationFailed(object sender, EventArgs e)
        {
            try
            {
                if (ValidationFailed != null)
                {
                    ValidationFailed(this, e);
                }
            }
            catch (Exception ex) { Tracer.Exception(ex); }
        }
        #endregion

        #region Public Methods

        public override void TransferValueFrom(VolatileData objVData)
        {
            ApplyLock(objVData);

            // Minimum and maximum are applied before the value so that the value is checked
            // against the configured range, not the previous one.
            double dblMin;
            // Set any configured min/max first
            if (!double.TryParse(objVData.GetConfigValue(Key, double.MinValue.ToString(), 2), out dblMin))
                dblMin = double.MinValue;

            if (m_UseNumericDoubleUpDown)
                ((NumericDoubleUpDown)m_ctrl).Minimum = dblMin;
            else
            {
                // Converting double.MinValue to decimal throws OverflowException, which is caught
                // and replaced by the smallest decimal.
                try
                {
                    ((NumericUpDown)m_ctrl).Minimum = (decimal)dblMin;
                }
                catch (OverflowException)
                {
                    ((NumericUpDown)m_ctrl).Minimum = decimal.MinValue;
                }
            }

            double dblMax;

            // Index 3 holds the maximum, with double.MaxValue meaning no upper bound.
            if (!double.TryParse(objVData.GetConfigValue(Key, double.MaxValue.ToString(), 3), out dblMax))
                dblMax = double.MaxValue;

            if (m_UseNumericDoubleUpDown)
                ((NumericDoubleUpDown)m_ctrl).Maximum = dblMax;
            else
            {
                // Any exception here, including the overflow from converting double.MaxValue,
                // falls back to the largest decimal.
                try
                {
                    ((NumericUpDown)m_ctrl).Maximum = (decimal)dblMax;
                }
                catch (Exception)
                {
                    ((NumericUpDown)m_ctrl).Maximum = decimal.MaxValue;
                }
            }

            double dblVal;

            // Index 1 holds the value itself; unparsable text becomes 0.
            if (!double.TryParse(objVData.GetConfigValue(Key, "0", 1), out dblVal))
                dblVal = 0.0;

            if (m_UseNumericDoubleUpDown)
            {
                // Clamped explicitly in double mode using the parsed bounds: with minimum 5 and a
                // stored 2, the control gets 5.
                if (dblVal < dblMin)
                    ((NumericDoubleUpDown)m_ctrl).Value = dblMin;
                else if (dblVal > dblMax)
                    ((NumericDoubleUpDown)m_ctrl).Value = dblMax;
                else
                    ((NumericDoubleUpDown)m_ctrl).Value = dblVal;
            }
            else
            {
                NumericUpDown doubleCtrl = (NumericUpDown)m_ctrl;
                // The direct assignment throws when the value is outside the control's range or
                // beyond decimal; the catch then picks Minimum or Maximum, so 1e30 with Maximum
                // 100 ends at 100.
                try
                {
                    // If the wonderful NumericUpDown box can fit the value
                    ((NumericUpDown)m_ctrl).Value = (decimal)dblVal;
                }
                catch
                {
                    if (dblVal <= (double)doubleCtrl.Minimum)
                        doubleCtrl.Value = doubleCtrl.Minimum;
                    else if (dblVal >= (double)doubleCtrl.Maximum)
                        doubleCtrl.Value = doubleCtrl.Maximum;
                    else
                        doubleCtrl.Value = (decimal)dblVal;
                }
            }
        }

        /// <summary>
        /// Sets VD according to data in the control
        /// </summary>
        /// <returns>false if failed validation</returns>
        public override bool TransferValueTo(VolatileData objVData)
        {
            UpdateLock(objVData);

            string sValue;

            // Both branches format with the current culture, the same culture the double.TryParse
            // calls in TransferValueFrom read with.
            if (m_UseNumericDoubleUpDown)
                sValue = ((NumericDoubleUpDown)m_ctrl).Value.ToString();
            else
                sValue = ((NumericUpDown)m_ctrl).Value.ToString();

            // Returns true only when SetConfigValue returns null or empty.
            return (string.IsNullOrEmpty(objVData.SetConfigValue(Key, sValue, 1)));
        }
        #endregion
    }
}
