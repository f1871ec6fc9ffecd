// Stand-in for the Syncfusion ComboBoxAdv: a Windows Forms combo box that takes part in the designer's
// BeginInit/EndInit. While it is being initialised a change of the selection raises no event; the
// event is raised once at EndInit if the selection changed meanwhile.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    public class ComboBoxAdv : ComboBox, ISupportInitialize
    {
        private bool m_Initializing;
        private bool m_SelectionChanged;

        public void BeginInit()
        {
            m_Initializing = true;
            m_SelectionChanged = false;
        }

        public void EndInit()
        {
            m_Initializing = false;
            if (m_SelectionChanged)
            {
                m_SelectionChanged = false;
                OnSelectedIndexChanged(EventArgs.Empty);
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (m_Initializing)
            {
                m_SelectionChanged = true;
                return;
            }
            base.OnSelectedIndexChanged(e);
        }
    }
}
