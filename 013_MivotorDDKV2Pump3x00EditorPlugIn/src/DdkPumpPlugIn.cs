/*
 * Editor plug-in for the driver IDs listed on the class. Initialize builds the pump's editor pages
 * through FlowUnit, and InitializePlugInInfo sets up method transfer, but only for the three
 * Vanquish driver IDs. All five transfer event handlers share m_TransferModules, which
 * InitializePlugInInfo fills. Each handler hands its work to the first module whose ResponsibleFor
 * accepts the source driver ID, and does nothing when no module does.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.PumpComponents;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.Pump3x00.EditorPlugIn.Properties;

using IDevice = Mivotor.Torrerix.DDK.V2.Symbols.Client.IDevice;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.DDK.V2.Pump3x00.EditorPlugIn.MethodTransfer;

namespace Mivotor.DDK.V2.Pump3x00.EditorPlugIn
{
    /// <summary>
    /// One class serves every driver ID listed here; InitializePlugInInfo picks out the Vanquish
    /// IDs by comparing strings.
    /// </summary>
    [DriverID( "Mivotor.PumpISO3100SD" )]
    [DriverID( "Mivotor.PumpISO3100BM" )]
    [DriverID( "Mivotor.PumpHPG3X00SD" )]
    [DriverID( "Mivotor.PumpHPG3X00RS" )]
    [DriverID( "Mivotor.PumpLPG3X00SD" )]
    [DriverID( "Mivotor.PumpLPG3X00RS" )]
    [DriverID( "Mivotor.PumpLPG3X00BM" )]
    [DriverID( "Mivotor.PumpDGP3X00SD" )]
    [DriverID( "Mivotor.PumpDGP3X00RS" )]
    [DriverID( "Mivotor.PumpDGP3X00BM" )]
    [DriverID( "Mivotor.PumpHPG3200BX" )]
    [DriverID( "Brimerel.PumpLPG3400XRS" )]
    [DriverID( "Brimerel.Vanquish.QuaternaryPump" )]
    [DriverID( "Brimerel.Vanquish.IsocraticPump" )]
    [DriverID( "Brimerel.Vanquish.DualPump" )]
    public class DdkPumpPlugIn : IInitEditorPlugIn, ISupportPlugInInfo
    {
        public void Initialize( IEditorPlugIn plugIn )
        {
            var systemSolutionSupport = new PumpSystemSolutionSupport(plugIn);
            // Flow devices come back already passed through AdjustFlowUnitDeviceOrder inside
            // PlugInCommon, and the next line orders them again.
            var flows = PlugInCommon.GetPumpDevicesFromPumpModule( plugIn, systemSolutionSupport );
            var orderedFlows= systemSolutionSupport.AdjustFlowUnitDeviceOrder(flows);
            // With no flow device found, the method returns before any FlowUnit is made, so the
            // plug-in adds no pump pages.
            if (orderedFlows.FirstOrDefault() == null) return;

            // A dual gradient pump (model variant 4 or 5) gets one FlowUnit per flow device; any
            // other pump gets one FlowUnit for the first device only. The true argument allows
            // empty gradient cells.
            if (PlugInCommon.IsDualGradientPump( plugIn.Symbol ))
            foreach (var flow in orderedFlows )
                new FlowUnit( plugIn, systemSolutionSupport, flow, true );
            else 
              new FlowUnit(plugIn, systemSolutionSupport, orderedFlows.FirstOrDefault(), true);
       }

        public void InitializePlugInInfo(IEditorPlugInInfo editorPlugInInfo)
        {
            // The list is rebuilt on each call, so modules from an earlier call are dropped, and
            // it stays empty for drivers that are not Vanquish.
            m_TransferModules = new List<IMethodTransferModule>();

            ISymbol symbol = editorPlugInInfo.Symbol;
            string driverId = editorPlugInInfo.DriverID;

            var plugInInfo = editorPlugInInfo as ITransferPlugInInfo;
            // Without ITransferPlugInInfo there is no MethodTransferInfo to hook, so no transfer
            // support is set up.
            if (plugInInfo == null)
                return;
            if (driverId.Equals("Brimerel.Vanquish.QuaternaryPump", System.StringComparison.InvariantCulture) ||
                driverId.Equals("Brimerel.Vanquish.IsocraticPump", System.StringComparison.InvariantCulture) ||
                driverId.Equals("Brimerel.Vanquish.DualPump", System.StringComparison.InvariantCulture))
            {
                // The order of these adds matters: the handlers use FirstOrDefault, so when
                // several modules claim the same source driver, the earliest one added handles it.
                m_TransferModules.Add(new VanquishBinaryTransfer(symbol, driverId));
                m_TransferModules.Add(new UltimateMethodTransfer(symbol, driverId));
                m_TransferModules.Add(new Ultimate1GPumpsTransfer(symbol, driverId));

                // The handlers are hooked only in this branch, so method transfer events reach
                // this class only for the Vanquish driver IDs.
                plugInInfo.MethodTransferInfo.OnQueryTranslationCapabilities += InfoOnQueryTranslationCapabilities;
                plugInInfo.MethodTransferInfo.OnQueryTargetDevice += InfoOnQueryTargetDevice;
                plugInInfo.MethodTransferInfo.OnTranslateSymbol += InfoOnTranslateSymbol;
                plugInInfo.MethodTransferInfo.OnCollectActionsAndMessages += InfoOnCollectActionsAndMessages;
                plugInInfo.MethodTransferInfo.OnExecuteTransferAction += InfoOnExecuteTransferAction;
            }
        }

        private void InfoOnQueryTranslationCapabilities(object sender, QueryTranslationCapabilitiesEventArgs queryArgs)
        {
            var module = m_TransferModules.FirstOrDefault(x => x.ResponsibleFor(queryArgs.SourceDriverID));
            if (module != null)
            {
                // When no module claims the source driver, Result is left as the caller set it.
                queryArgs.Result = module.GetTranslationCapability(queryArgs.SourceDriverID);
            }
        }

        private void InfoOnQueryTargetDevice(object sender, QueryTargetDeviceEventArgs queryArgs)
        {
            var module = m_TransferModules.FirstOrDefault(x => x.ResponsibleFor(queryArgs.SourceDriverID));
            if (module != null)
            {
                module.GetTranslateTarget(queryArgs);
            }
        }

        private void InfoOnTranslateSymbol(object sender, TranslateSymbolEventArgs eventArgs)
        {
            var module = m_TransferModules.FirstOrDefault(x => x.ResponsibleFor(eventArgs.SourceDriverID));
            if (module != null)
            {
                module.TranslateSymbol(eventArgs);
            }
        }

        private void InfoOnCollectActionsAndMessages(object sender, CollectActionsAndMessagesEventArgs eventArgs)
        {
            var module = m_TransferModules.FirstOrDefault(x => x.ResponsibleFor(eventArgs.SourceDriverID));
            if (module != null)
            {
                module.CollectActionsAndMessages(eventArgs);
            }
        }

        private void InfoOnExecuteTransferAction(object sender, ExecuteActionEventArgs translateActionEventArgs)
        {
            // An action that is not a TransferActionBase cannot be run by these modules, so it is
            // marked Failed at once.
            if (!(translateActionEventArgs.Action is TransferActionBase plugInAction))
            {
                translateActionEventArgs.Failed = true;
                return;
            }

            // The module is chosen by the driver ID stored on the action, not by a driver ID on
            // the event arguments.
            var module = m_TransferModules.FirstOrDefault(x => x.ResponsibleFor(plugInAction.SourceDriverID));
            if (module != null)
            {
                // Failed is set only when Execute returns false; when no module is found, Failed
                // is left unchanged.
                if (!plugInAction.Execute(translateActionEventArgs.Component, module as MethodTransferBase))
                {
                    translateActionEventArgs.Failed = true;
                }
            }
        }
        /// <summary>
        /// Null until InitializePlugInInfo runs; the handlers only read it.
        /// </summary>
        private List<IMethodTransferModule> m_TransferModules;
    }
}
