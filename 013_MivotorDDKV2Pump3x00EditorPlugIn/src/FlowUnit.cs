/*
 * Builds the method editor setup for one pump flow device. The constructor creates and registers a
 * pump description, sets its pump heads and sync flag, and registers the device for inject
 * readiness. It then adds a device model with a general settings page and a flow/gradient page,
 * and adds the device's data acquisition channels. AssignHPPumpHeads must run after the
 * description exists and before it is added to the subsystem.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.Pump3x00.EditorPlugIn.Properties;

using ISymbol = Mivotor.Torrerix.DDK.V2.Symbols.Client.ISymbol;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.PumpComponents;

namespace Mivotor.DDK.V2.Pump3x00.EditorPlugIn
{
    internal class FlowUnit
    {
        /// <summary>
        /// Matched exactly and case-sensitively against the plug-in's driver ID. The Vanquish dual
        /// pump is not in this list.
        /// </summary>
        public static string[] s_SynchronizablePumps = new[]{
            "LPG-3400A", "DGP-3600A", "LPG-3x00", "Mivotor.PumpLPG3X00SD",
            "Mivotor.PumpLPG3X00RS", "Mivotor.PumpDGP3X00SD", "Mivotor.PumpDGP3X00RS",
            "Mivotor.PumpDGP3X00BM", "Mivotor.PumpLPG3X00BM", "Brimerel.PumpLPG3400XRS",
            "Brimerel.Vanquish.QuaternaryPump", "Brimerel.Vanquish.IsocraticPump"
            };

        public FlowUnit( IEditorPlugIn plugIn, PumpSystemSolutionSupport systemSolutionSupport, IDevice deviceSymbol,
            bool allowEmptyGradientFields )
        {
            m_PlugIn = plugIn;
            m_DeviceSymbol = deviceSymbol;
            m_SystemSolutionSupport = systemSolutionSupport;
            m_AllowEmptyGradientFields = allowEmptyGradientFields;
            m_PumpDescription = m_PlugIn.System.PumpSubsystem.CreatePumpDescription( m_DeviceSymbol );
            // Pump heads are assigned before the description is added to the pump subsystem, so it
            // is added with its heads already set.
            AssignHPPumpHeads();

            m_PlugIn.System.PumpSubsystem.Pumps.Add( m_PumpDescription );
            // A device with a Ready child can report readiness for injection, so the injector
            // subsystem is told about it.
            if (m_DeviceSymbol.Child( "Ready" ) != null)
                m_PlugIn.System.InjectorSubsystem.ReadyForInjectDevices.Add( m_DeviceSymbol );
            if (s_SynchronizablePumps.Contains( m_PlugIn.DriverID ))
                m_PumpDescription.IsSynchronizable = true;

            var deviceModel = m_PlugIn.DeviceModels.Add( m_DeviceSymbol, DeviceIcon.Pump );

            var pumpGeneralPage = new PumpGeneralPage();
            var pageGeneralSettings = deviceModel.CreatePage(pumpGeneralPage,
                Resources.PageCaptionGeneralSettings, m_DeviceSymbol);
            // The general settings page is always added to both the editor view and the wizard.
            new PumpGeneralPageSystemSolutionSupport(m_SystemSolutionSupport, pageGeneralSettings, pumpGeneralPage.GetEluentNameControllers);

            var pumpGradientPage = new PumpGradientPage( m_PumpDescription );
            // AllowEmptyGradientCells comes from the constructor argument: the Ddk plug-in passes
            // true and the legacy plug-in passes false.
            pumpGradientPage.CreateDefaultGradient = true;
            pumpGradientPage.AllowEmptyGradientCells = m_AllowEmptyGradientFields;

            var pageFlowGradient = deviceModel.CreatePage( pumpGradientPage,
                Resources.PageCaptionFlowGradient, m_DeviceSymbol );


            var editorDeviceView = deviceModel.EditorDeviceViews.Add( EditorViewOrder.Pump );
            editorDeviceView.Pages.Add( pageGeneralSettings );
            deviceModel.WizardPages.Add( pageGeneralSettings, WizardPageOrder.PumpGeneralSettings );

            // The gradient page is created every time but shown only when ShowGradientPage allows
            // it; when shown, it is the view's default page.
            if (m_SystemSolutionSupport.ShowGradientPage())
            {
                deviceModel.WizardPages.Add(pageFlowGradient, WizardPageOrder.PumpFlowGradient);
                editorDeviceView.Pages.Add(pageFlowGradient);
                editorDeviceView.DefaultPage = pageFlowGradient;
            }

            deviceModel.Component.SystemComponent.DataAcquisition.Channels.AddChannelsOfDevice( m_DeviceSymbol,
                ( AuditLevel ) ~AuditLevel.Session );
        }

        internal void AssignHPPumpHeads()
        {
            // Only high pressure gradient pumps (model variant 3) with exactly four solvents are
            // changed. For example, %A and %C go to head 0, and %B and %D go to head 1. With any
            // other solvent count, the head IDs are left as they are.
            if (IsHighPressureGradientPump( m_DeviceSymbol ))
            {
                ISolventPropertyCollection solvents = m_PumpDescription.SolventProperties;
                if (solvents.Count == 4)
                {
                    foreach (ISolventProperty s in solvents)
                    {
                        string name = s.DisplayName;
                        // Names are compared ignoring case, so "%a" also counts as %A. Any name
                        // other than %A or %C goes to head 1.
                        if (name.Equals( "%A", StringComparison.InvariantCultureIgnoreCase ) ||
                            name.Equals( "%C", StringComparison.InvariantCultureIgnoreCase ))
                            s.PumpHeadId = 0;
                        else
                            s.PumpHeadId = 1;
                    }
                }
            }
        }

        internal static bool IsHighPressureGradientPump( ISymbol device )
        {
            return PlugInCommon.GetModelVariant( device ) == 3;
        }

        private readonly IEditorPlugIn m_PlugIn;
        private readonly IDevice m_DeviceSymbol;
        private readonly PumpSystemSolutionSupport m_SystemSolutionSupport;
        private readonly bool m_AllowEmptyGradientFields;
        private IPumpDescription m_PumpDescription;
    }
}
