/*
 * Adapts a host custom-settings node for SmartX custom dialogs. The custom XML data and its
 * modified flag pass straight through, and the host node's LaunchCustomDialog and ResetToDefault
 * events are raised again with this node as sender.
 */
using System;
using System.ComponentModel;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Co = Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX
{
    internal class SmartXCustomDialogNode : SmartXSettingsNode, ISmartXCustomDialogNode
    {
        private Co.SmartXCustomSettingsNode m_CoNode;

        public SmartXCustomDialogNode(SmartXSettings settings, Co.SmartXCustomSettingsNode coNode)
            : base(settings, coNode)
        {
            m_CoNode = coNode;
            m_CoNode.LaunchCustomDialog += new EventHandler(CoNode_LaunchCustomDialog);
			m_CoNode.ResetToDefault += new HandledEventHandler(m_CoNode_ResetToDefault);
		}

		void m_CoNode_ResetToDefault(object sender, HandledEventArgs e)
		{
			if (ResetToDefault != null)
			{
				// The same HandledEventArgs instance is passed on, so a subscriber that sets
				// Handled makes that visible to the code that raised the host event.
				ResetToDefault(this, e);
			}
		}

        void CoNode_LaunchCustomDialog(object sender, EventArgs e)
        {
            if (LaunchCustomDialog != null)
            {
                // The host's event arguments are dropped and EventArgs.Empty is sent instead.
                LaunchCustomDialog(this, EventArgs.Empty);
            }
        }

		#region ISmartXCustomDialogNode Members

		public event EventHandler LaunchCustomDialog;
		public event HandledEventHandler ResetToDefault;

		public bool CustomDataModified
		{
			get { return m_CoNode.CustomDataModified; }
		}

		public string XmlCustomData
		{
			get
			{
				return m_CoNode.XmlCustomData;
			}
			set
			{
				m_CoNode.XmlCustomData = value;
			}
		}
		#endregion
	}
}
