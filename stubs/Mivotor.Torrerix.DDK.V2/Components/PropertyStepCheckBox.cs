// Stand-in for the DDK V2 property check box: checked when the method sets the property named by
// SymbolPath to a non-zero value; a click writes 1 or 0 as the property step (the indeterminate state
// of a three-state box removes the step).
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    public class PropertyStepCheckBox : CheckBox, IInitPage
    {
        private bool m_Showing;

        public PropertyStepCheckBox()
        {
            Controller = new PropertyStepController(this);
            Controller.ValueChanged += (s, e) => ShowValue();
        }

        public string SymbolPath { get; set; }

        [Browsable(false)]
        public PropertyStepController Controller { get; private set; }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            Controller.Bind(page, editMethod, SymbolPath);
            if (!Controller.IsBound)
            {
                Enabled = false;
                return;
            }
            page.Component.PageEnterEvent += (s, e) => Controller.Reload();
            ShowValue();
        }

        protected override void OnCheckStateChanged(EventArgs e)
        {
            base.OnCheckStateChanged(e);
            WriteState();
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            WriteState();
        }

        private void WriteState()
        {
            if (m_Showing || !Controller.IsBound)
                return;
            double? value = CheckState == CheckState.Indeterminate ? (double?)null : CheckState == CheckState.Checked ? 1 : 0;
            Controller.Write(value);
        }

        private void ShowValue()
        {
            m_Showing = true;
            try
            {
                if (!Controller.Value.HasValue)
                    CheckState = ThreeState ? CheckState.Indeterminate : CheckState.Unchecked;
                else
                    CheckState = Controller.Value.Value != 0 ? CheckState.Checked : CheckState.Unchecked;
            }
            finally
            {
                m_Showing = false;
            }
        }
    }
}
