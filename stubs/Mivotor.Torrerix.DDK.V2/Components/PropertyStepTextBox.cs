// Stand-in for the DDK V2 property text box: shows the value the method sets for the property named by
// SymbolPath and writes an entered value back as a property step; a value that is not a number or lies
// outside the property's range (or is refused by a controller) is not written and fails page validation.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    public class PropertyStepTextBox : TextBox, IInitPage
    {
        private readonly ErrorProvider m_ErrorProvider = new ErrorProvider();

        public PropertyStepTextBox()
        {
            Controller = new PropertyStepController(this);
            Controller.ValueChanged += (s, e) => ShowValue();
            // A constraint error put on the value (by the value or by a plug-in's check) shows on the box.
            Controller.SymbolValue.ConstraintError.ErrorChanged += (s, e) => ShowConstraintError();
            Controller.Pending = () =>
            {
                double value;
                string text = Text.Trim();
                if (text.Length == 0)
                    return null;
                return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value)
                    || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : Controller.Value;
            };
        }

        /// <summary>Path of the property below the page's device symbol, e.g. "Temperature.Nominal".</summary>
        public string SymbolPath { get; set; }
        public bool HasInfoProvider { get; set; }
        public ToolTip SymbolInfoToolTip { get; set; }

        [Browsable(false)]
        public PropertyStepController Controller { get; private set; }

        /// <summary>The message why the current text is refused, or null.</summary>
        [Browsable(false)]
        public string ErrorMessage { get { return m_ErrorProvider.GetError(this) == string.Empty ? null : m_ErrorProvider.GetError(this); } }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            Controller.Bind(page, editMethod, SymbolPath);
            if (!Controller.IsBound)
            {
                Enabled = false;
                return;
            }
            if (HasInfoProvider && SymbolInfoToolTip == null)
                SymbolInfoToolTip = new ToolTip();
            if (SymbolInfoToolTip != null)
                SymbolInfoToolTip.SetToolTip(this, Controller.Property.Name + " " + PropertyRangeLabel.RangeText(Controller));
            page.Component.PageEnterEvent += (s, e) => Controller.Reload();
            page.Component.PageValidationEvent += OnPageValidation;
            ShowValue();
        }

        /// <summary>Checks the text and writes it; false (with ErrorMessage set) if it is refused.</summary>
        public bool Commit()
        {
            if (!Controller.IsBound)
                return true;
            string text = Text.Trim();
            string error = null;
            double value = 0;
            if (text.Length > 0 && !double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value)
                && !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                error = string.Format("'{0}' is not a number.", text);
            else if (text.Length > 0)
                error = Controller.Check(value);
            m_ErrorProvider.SetError(this, error ?? string.Empty);
            if (error != null)
                return false;
            // Through the symbol value, so that its validation (and the plug-in's constraints) follow.
            Controller.SymbolValue.Value = text.Length == 0 ? (double?)null : value;
            return true;
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
            if (Controller.IsBound && Controller.Component.EditMethod.IsDeviceViewSessionOpen && !Commit())
                e.Cancel = true;
        }

        private void OnPageValidation(object sender, PageValidationArgs e)
        {
            // A disabled control (e.g. switched off by its EnableController) is neither checked nor written.
            if (!Enabled || e.Failed)
                return;
            if (!Commit())
                e.Fail(ErrorMessage, this);
        }

        private void ShowValue()
        {
            Text = Controller.Value.HasValue ? Controller.Format(Controller.Value.Value) : string.Empty;
            ShowConstraintError();
        }

        private void ShowConstraintError()
        {
            IConstraintError error = Controller.SymbolValue.ConstraintError;
            m_ErrorProvider.SetError(this, error.HasError ? error.ErrorText : string.Empty);
        }
    }
}
