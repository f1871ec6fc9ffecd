/*
 * Presents a host custom-settings node as a gradient node: it listens to the host node's
 * selection, dialog-launch and reset events, and opens a gradient editing dialog. On OK with
 * changes, the edited gradient is written back to the host node as XML. The gradient data object
 * is built lazily from that XML and cached in a field. Resetting the node, or cancelling after
 * edits, clears the cache so the next access rebuilds it from the stored XML.
 */
using Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;
using DDKSymbols = Mivotor.Torrerix.DDK.V2.Symbols.Client;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DDKPlugIns = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using HostedRuntime = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX
{
    internal class SmartXCustomGradientNode : SmartXSettingsNode, DDKPlugIns.ISmartXCustomGradientNode, DDKPlugIns.ISmartXSettingsNode
    {
        private SmartXCustomSettingsNode m_CoNode;
        private DDKSymbols.ISymbol m_FlowDevice;
        /// <summary>
        /// Cached gradient data; null until first requested, and set back to null by a reset or a
        /// cancelled edit.
        /// </summary>
        private CustomGradientData m_GradientData;

        public SmartXCustomGradientNode(
            SmartXSettings settings, 
            SmartXCustomSettingsNode coNode,
            DDKSymbols.ISymbol flowDevice)
            :base (settings, coNode)
        {
            m_CoNode = coNode;
            m_FlowDevice = flowDevice;

            // These handlers tie the node's behaviour to the host node; without them the dialog
            // would never open and resets would leave stale cached data.
            m_CoNode.LaunchCustomDialog += CoNode_LaunchCustomDialog;
            m_CoNode.SelectedChanged += CoNode_SelectedChanged;
            m_CoNode.ResetToDefault += CoNode_ResetToDefault;
        }

        private void CoNode_SelectedChanged(object sender, EventArgs e)
        {
            // Opens the dialog only when the node is selected by a user action (not during
            // initialization) and no gradient has been stored yet.
            if (!m_CoNode.IsInitializing && Selected && m_CoNode.XmlCustomData == null)
            {
                LaunchCustomGradientDialog();
                // The selection is kept only if the dialog left XML data on the host node;
                // cancelling a first-time edit deselects the node again.
                m_CoNode.Selected = (m_CoNode.XmlCustomData != null);
            }
        }

        private void CoNode_ResetToDefault(object sender, HandledEventArgs e)
        {
            // Dropping the cache makes the next GetGradientData call rebuild the data from
            // whatever XML the host node holds after the reset.
            m_GradientData = null;
        }

        private void CoNode_LaunchCustomDialog(object sender, EventArgs e)
        {
            LaunchCustomGradientDialog();
        }

        private DialogResult LaunchCustomGradientDialog()
        {
            using (CustomGradientForm dialog = new CustomGradientForm())
            {
                var gradientData = GetGradientData() as CustomGradientData;

                var gradientDescription = Settings
                    .PlugInImpl
                    .Runtime
                    .CreatePumpDescription(gradientData.EditMethod, m_FlowDevice as DDKSymbols.IDevice);

                dialog.Initialize(gradientDescription, gradientData.EditMethod);

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The XML is stored only for a modified method, and the Modified flag is then
                    // cleared so later dialog sessions start from an unmodified state.
                    if (gradientData.EditMethod.Modified)
                    {
                        m_CoNode.XmlCustomData = gradientData.GetXmlData();
                        gradientData.EditMethod.CoEditMethod.Method.Modified = false;
                    }
                }
                else if (gradientData.EditMethod.Modified)
                {
                    // Discards unsaved edits: the next GetGradientData call rebuilds from the host
                    // node's last stored XML.
                    m_GradientData = null;
                }

                return dialog.DialogResult;
            }
        }

        public DDKPlugIns.ICustomGradientData GetGradientData()
        {
            // While the host node is initializing, no data is created and callers receive null.
            if (m_CoNode.IsInitializing)
                return null;

            if (m_GradientData == null)
            {
                m_GradientData = Settings.PlugInImpl.Runtime.CreateCustomGradientData();

                // With no stored XML, the freshly created data keeps its defaults.
                if (m_CoNode.XmlCustomData != null)
                {
                    m_GradientData.ApplyXmlData(m_CoNode.XmlCustomData);
                }
            }

            return m_GradientData;
        }
    }
}
