// Stand-in for the DDK V2 property combo box: lists the legal values (named values) of the property named
// by SymbolPath, shows the value the method sets for it and writes the chosen or typed value back as a
// property step; a value that is neither a legal name nor a number inside the property's range is not
// written and fails page validation.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    public class PropertyStepComboBox : ComboBox, IInitPage
    {
        private readonly ErrorProvider m_ErrorProvider = new ErrorProvider();
        private bool m_Showing;

        public PropertyStepComboBox()
        {
            Controller = new PropertyStepComboBoxController(this);
            Controller.ValueChanged += (s, e) => ShowValue();
            Controller.Pending = () =>
            {
                double value;
                string error;
                return Read(out value, out error) ? value : Controller.Value;
            };
        }

        /// <summary>Path of the property below the page's device symbol, e.g. "Polarity".</summary>
        public string SymbolPath { get; set; }

        [Browsable(false)]
        public PropertyStepComboBoxController Controller { get; private set; }

        /// <summary>The box's own component: disabling it takes the property's step out of the method.</summary>
        [Browsable(false)]
        public IEditorComponent EditorComponent { get { return Controller.EditorComponent; } }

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
            m_Showing = true;
            try
            {
                Items.Clear();
                foreach (var value in Controller.Property.DataType.DiscreteValues)
                    Items.Add(value.Key);
            }
            finally
            {
                m_Showing = false;
            }
            page.Component.PageEnterEvent += (s, e) => Controller.Reload();
            page.Component.PageValidationEvent += OnPageValidation;
            ShowValue();
        }

        /// <summary>Checks the text and writes it; false (with ErrorMessage set) if it is refused.</summary>
        public bool Commit()
        {
            if (!Controller.IsBound)
                return true;
            double value;
            string error;
            bool empty = !Read(out value, out error) && error == null;
            if (error == null && !empty)
                error = Controller.Check(value);
            m_ErrorProvider.SetError(this, error ?? string.Empty);
            if (error != null)
                return false;
            Controller.Write(empty ? (double?)null : value);
            return true;
        }

        /// <summary>The value of the text: a legal value's name or a number. False with no error for an empty text.</summary>
        private bool Read(out double value, out string error)
        {
            value = 0;
            error = null;
            string text = Text.Trim();
            if (text.Length == 0)
                return false;
            var named = Controller.IsBound
                ? Controller.Property.DataType.DiscreteValues.FirstOrDefault(v => string.Equals(v.Key, text, StringComparison.OrdinalIgnoreCase))
                : default(System.Collections.Generic.KeyValuePair<string, double>);
            if (named.Key != null)
            {
                value = named.Value;
                return true;
            }
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value)
                || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return true;
            error = string.Format("'{0}' is not a value of {1}.", text, Controller.IsBound ? Controller.Property.Name : SymbolPath);
            return false;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            // The value is written first, so the page's handlers read the new value.
            if (!m_Showing && SelectedIndex >= 0)
                Commit();
            base.OnSelectedIndexChanged(e);
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
            if (Controller.IsBound && Controller.Component.EditMethod.IsDeviceViewSessionOpen && !Commit())
                e.Cancel = true;
        }

        private void OnPageValidation(object sender, PageValidationArgs e)
        {
            // A disabled or hidden control is neither checked nor written.
            if (!Enabled || e.Failed)
                return;
            if (!Commit())
                e.Fail(ErrorMessage, this);
        }

        private void ShowValue()
        {
            m_Showing = true;
            try
            {
                if (!Controller.Value.HasValue)
                {
                    SelectedIndex = -1;
                    Text = string.Empty;
                }
                else
                {
                    double value = Controller.Value.Value;
                    var named = Controller.Property.DataType.DiscreteValues.FirstOrDefault(v => v.Value == value);
                    string text = named.Key ?? Controller.Format(value);
                    int index = Items.IndexOf(text);
                    if (index >= 0)
                        SelectedIndex = index;
                    else
                        Text = text;
                }
                m_ErrorProvider.SetError(this, string.Empty);
            }
            finally
            {
                m_Showing = false;
            }
        }
    }
}
