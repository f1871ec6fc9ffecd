// Stand-in for the DDK V2 binding between a page control and its controller's symbol value:
// ReadValue takes what the control shows (a value name or a number) into the method, the way a
// user's choice is taken.
using System;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Symbols;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    public class SymbolValueBinding
    {
        private readonly PropertyStepController m_Controller;

        internal SymbolValueBinding(PropertyStepController controller)
        {
            m_Controller = controller;
        }

        /// <summary>Writes the control's text as the property's value; a text that is no legal value is put on the value's constraint error.</summary>
        public void ReadValue()
        {
            if (!m_Controller.IsBound)
                return;
            string text = m_Controller.Control.Text.Trim();
            double? number;
            ParseResult parsed = m_Controller.Property.DataType.TryParse(text, out number, NumericFormatInfo.DefaultFormat, false);
            if (!parsed.Succeeded)
                m_Controller.SymbolValue.ConstraintError.SetError(parsed.ErrorMessage, ConstraintErrorSeverity.Error);
            else
                m_Controller.SymbolValue.Value = text.Length == 0 ? null : number;
        }
    }
}
