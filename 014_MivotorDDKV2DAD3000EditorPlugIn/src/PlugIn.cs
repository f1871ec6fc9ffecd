/*
 * Sets up the instrument method editor and method transfer for the detector drivers listed on the
 * class. Initialize sorts the visible channel symbols into detection channels, one 3D channel and
 * auxiliary channels. It then derives grid columns from the first channel's child properties and
 * builds a channel page and a time table page for the wizard and the sequence editor view.
 * InitializePlugInInfo wires five method transfer events, and each handler switches on the source
 * driver ID to pick a transfer helper, a translation page or the action's own Execute. Both entry
 * points record the driver ID in m_DriverID, which the capability query reads.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.DDK.V2.DAD3000.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{
    ///<summary>
    /// The following <see cref="DriverIDAttribute"/> attributes indicate to the
    /// Torrerix Client which drivers are compatible with this plug-in.
    /// </summary>
    [DriverID("Mivotor.DAD3000")]
    [DriverID("Mivotor.MWD3000")]
    [DriverID("Brimerel.Vanquish.DAD")]
    [DriverID("Brimerel.Vanquish.MWD")]
    public class PlugIn : IInitEditorPlugIn, ISupportPlugInInfo
    {
        /// <summary>
        /// Called with the editor plug-in context. The order of steps matters: channels must be
        /// registered before GetPropertyColumns reads Channels[0], and m_3DChannel must be set
        /// before the channel page is built from it.
        /// </summary>
        public void Initialize(IEditorPlugIn plugIn)
        {
            m_DriverID = plugIn.DriverID;
            IDeviceModel device = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.UvDetector);

            //create a Detector-Component to handle DF settings for baseline and detection channels in one channels view
            m_DetectorComponent = new BasicDetectorComponent(device);
            // Enabling of the device component follows the detector's selection; see
            // OnApplyDetectorSelection.
            m_DetectorComponent.Detector.OnApplyDetectorSelection += OnApplyDetectorSelection;

            //register the available channels to the detector
            RegisterSystemComponents(plugIn);
            
            // Columns are computed once and passed to both pages, so the channel grid and the time
            // table show the same properties.
            IList<ChannelGridColumnInfo> columns = GetPropertyColumns();

            //create pages and display groups
            UserControl channelsControl;
            // The two Vanquish driver IDs get ChannelsPageVDAD and every other ID on the attribute
            // list gets ChannelsPage. Both receive the same detector, the same columns and the
            // same 3D channel, which is null when the device has none.
            if (plugIn.DriverID == "Brimerel.Vanquish.DAD" || plugIn.DriverID == "Brimerel.Vanquish.MWD")
            {
                channelsControl = new ChannelsPageVDAD(m_DetectorComponent.Detector, m_3DChannel, columns)
            ;
            }

            else
            {
                channelsControl = new ChannelsPage(m_DetectorComponent.Detector, m_3DChannel, columns);


            }
            // Both pages are tied to plugIn.Symbol, the device symbol whose channels were
            // registered above.
            IPage channelsPage = device.CreatePage(channelsControl, Resources.PageCaptionChannelSettings, plugIn.Symbol);

            TimeTablePage timeTablePageContent = new TimeTablePage(m_DetectorComponent.Detector, columns);
            IPage timeTablePage = device.CreatePage(timeTablePageContent, Resources.PageCaptionTimeTableSettings, plugIn.Symbol);

            //Add the pages to the device editor
            //default wizard editor
            device.WizardPages.Add(channelsPage, WizardPageOrder.FlowInletAndTemperatures);

            //sequence edit
            IEditorDeviceView sequenceDeviceView = device.EditorDeviceViews.Add(EditorViewOrder.FlowInletAndTemperatures);
            // The sequence editor view shows both pages, while the wizard above only gets the
            // channel page.
            sequenceDeviceView.Pages.Add(channelsPage);
            sequenceDeviceView.Pages.Add(timeTablePage);
        }

        /// <summary>
        /// Only while a method is being edited (EditMode.Method) is the device component enabled or
        /// disabled to match the detector's Selected state. In other modes a selection change
        /// leaves it alone. e.UpdateScript is passed through unchanged.
        /// </summary>
        private void OnApplyDetectorSelection(object sender, DetectorSelectionChangedArgs e)
        {
            if (this.m_DetectorComponent.DeviceComponent.EditMethod.Mode == EditMode.Method)
            {
                this.m_DetectorComponent.DeviceComponent.SetEnabled(this.m_DetectorComponent.Detector.Selected, e.UpdateScript);
            }
        }

        /// <summary>
        /// Builds one column for each known property name that exists as a child of the first
        /// channel's symbol, in this fixed order: Wavelength, Bandwidth, RefWavelength,
        /// RefBandwidth, Recorder_Range. Each column is created with true as its third argument.
        /// With no channels the list is empty. Example: if the first channel has Wavelength and
        /// Bandwidth but no reference or recorder properties, two columns result.
        /// </summary>
        private IList<ChannelGridColumnInfo> GetPropertyColumns()
        {
            List<ChannelGridColumnInfo> columns = new List<ChannelGridColumnInfo>();

            if (m_DetectorComponent.Detector.Channels.Count == 0)
            {
                return columns;
            }

            // an symbol compatible with all detection channels of this detector
            ISymbol channelSymbol = m_DetectorComponent.Detector.Channels[0].Symbol;

            // Channels[0] is a detection channel whenever one exists, because
            // RegisterSystemComponents adds the 3D channel last.
            if (channelSymbol.Child("Wavelength") != null)
            {
                columns.Add(new ChannelGridColumnInfo("Wavelength", Resources.PropertyNameWavelength, true));
            }
            if (channelSymbol.Child("Bandwidth") != null)
            {
                columns.Add(new ChannelGridColumnInfo("Bandwidth", Resources.PropertyNameBandwidth, true));
            }
            if (channelSymbol.Child("RefWavelength") != null)
            {
                columns.Add(new ChannelGridColumnInfo("RefWavelength", Resources.PropertyNameRefWavelength, true));
            }
            if (channelSymbol.Child("RefBandwidth") != null)
            {
                columns.Add(new ChannelGridColumnInfo("RefBandwidth", Resources.PropertyNameRefBandwidth, true));
            }
            if (channelSymbol.Child("Recorder_Range") != null)
            {
                columns.Add(new ChannelGridColumnInfo("Recorder_Range", Resources.PropertyNameRecorderRange, true));
            }

            return columns;
        }

        ///<summary>
        /// Gets the detector that is created by this plug-in.
        /// </summary>
        public IDetector Detector
        {
            // Valid only after Initialize has created m_DetectorComponent.
            get { return m_DetectorComponent.Detector; }
        }

        /// <summary>
        /// Walks the Channel children of the device symbol and puts each visible one into exactly
        /// one group. A channel with a Wavelength child counts as a detection channel even if it
        /// also has BunchWidth, because that test runs first. Channels with neither child go to the
        /// auxiliary list.
        /// </summary>
        private void RegisterSystemComponents(IEditorPlugIn plugIn)
        {
            ISymbol symbol3DChannel = null;

            // go through all channel components of the corresponding component
            foreach (ISymbol channel in plugIn.Symbol.ChildrenOfType(SymbolType.Channel))
            {
                // An administrator can hide a channel. We only allow to register
                // visible channels.
                if (channel.AuditLevel <= AccessLevel.Hidden)
                {
                    continue;
                }

                if (IsDetectionChannel(channel))
                {
                    m_DetectorComponent.Detector.Channels.Add(channel);
                }
                else if (Is3DChannel(channel))
                {
                    // If several 3D channels exist, only the last one seen is kept.
                    symbol3DChannel = channel;
                }
                else
                {
                    m_DetectorComponent.AddAuxiliaryChannel(channel);
                }
            }

            // The 3D channel is added after the loop, so it follows all detection channels in
            // Channels. The description returned by Add is kept for the channel page.
            if (symbol3DChannel != null)
            {
                m_3DChannel = m_DetectorComponent.Detector.Channels.Add(symbol3DChannel);
            }
        }

        /// <summary>
        /// A symbol counts only if it is an IChannel and has the named child; Is3DChannel applies
        /// the same test with BunchWidth.
        /// </summary>
        private static bool IsDetectionChannel(ISymbol symbol)
        {
            return symbol is IChannel && symbol.Child("Wavelength") != null;
        }
        private static bool Is3DChannel(ISymbol symbol)
        {
            return symbol is IChannel && symbol.Child("BunchWidth") != null;
        }

        #region Implementation of ISupportPlugInInfo
        /// <summary>
        /// Sets up method transfer by using the info object as an ITransferPlugInInfo to reach
        /// MethodTransferInfo. Both helpers are created before the handlers are attached, because
        /// the target and translate handlers call them.
        /// </summary>
        public void InitializePlugInInfo(IEditorPlugInInfo editorPlugInInfo)
        {
            m_DriverID = editorPlugInInfo.DriverID;
            var transferPlugInInfo = editorPlugInInfo as ITransferPlugInInfo;
            // Source drivers with a Vanquish ID are routed to m_VanquishMethodTransfer. The Mivotor
            // IDs are routed to m_UltimateMethodTransfer.
            m_VanquishMethodTransfer = new VanquishMethodTransfer(editorPlugInInfo.Symbol);
            m_UltimateMethodTransfer = new UltimateMethodTransfer(editorPlugInInfo.Symbol);

            transferPlugInInfo.MethodTransferInfo.OnQueryTranslationCapabilities += InfoOnQueryTranslationCapabilities;
            transferPlugInInfo.MethodTransferInfo.OnQueryTargetDevice += InfoOnQueryTargetDevice;
            transferPlugInInfo.MethodTransferInfo.OnTranslateSymbol += InfoOnTranslateSymbol;
            transferPlugInInfo.MethodTransferInfo.OnCreateDevicePage += InfoOnCreateDevicePage;
            transferPlugInInfo.MethodTransferInfo.OnExecuteTransferAction += InfoOnExecuteTransferAction;
        }

        private void InfoOnQueryTranslationCapabilities(object sender, QueryTranslationCapabilitiesEventArgs queryArgs)
        {
            // Only a Vanquish target driver accepts translations; for the other IDs every source
            // gets None. For a Vanquish target, each of the six listed source IDs gets Full, and
            // any other source ID leaves Result as it was.
            if (m_DriverID != "Brimerel.Vanquish.DAD" && m_DriverID != "Brimerel.Vanquish.MWD")
            {
                queryArgs.Result = TranslationCapability.None;
                return;
            }


            // the source drivers and target devices the plugin can convert

            switch (queryArgs.SourceDriverID)
            {
                case "Brimerel.Vanquish.DAD":
                    {
                        queryArgs.Result = TranslationCapability.Full;
                        break;
                    }
                case "Brimerel.Vanquish.MWD":
                    {
                        queryArgs.Result = TranslationCapability.Full;
                        break;
                    }
                case "Mivotor.DAD3000":
                    {
                        // this is the configuration "Mivotor.DAD3000 -> Brimerel.Vanquish.DAD"
                        queryArgs.Result = TranslationCapability.Full;
                        break;
                    }
                case "Mivotor.MWD3000":
                    {
                        queryArgs.Result = TranslationCapability.Full;
                        break;
                    }
                case "Brimerel.Vanquish.VWD":
                    {
                        queryArgs.Result = TranslationCapability.Full;
                        break;
                    }
                case "Mivotor.VWD3000":
                    {
                        queryArgs.Result = TranslationCapability.Full;
                        break;
                    }
            }
        }

        /// <summary>
        /// The three Vanquish source IDs go to m_VanquishMethodTransfer and the three 3000 IDs go
        /// to m_UltimateMethodTransfer. Unlisted IDs leave queryArgs untouched.
        /// </summary>
        private void InfoOnQueryTargetDevice(object sender, QueryTargetDeviceEventArgs queryArgs)
        {
            switch (queryArgs.SourceDriverID)
            {
                case "Brimerel.Vanquish.DAD":
                    {
                        m_VanquishMethodTransfer.GetTranslateTarget(queryArgs);
                        break;
                    }
                case "Brimerel.Vanquish.MWD":
                    {
                        m_VanquishMethodTransfer.GetTranslateTarget(queryArgs);
                        break;
                    }
                case "Mivotor.DAD3000":
                    {
                        m_UltimateMethodTransfer.GetTranslateTarget(queryArgs);
                        break;
                    }
                case "Mivotor.MWD3000":
                    {
                        m_UltimateMethodTransfer.GetTranslateTarget(queryArgs);
                        break;
                    }
                case "Brimerel.Vanquish.VWD":
                    {
                        m_VanquishMethodTransfer.GetTranslateTarget(queryArgs);
                        break;
                    }
                case "Mivotor.VWD3000":
                    {
                        m_UltimateMethodTransfer.GetTranslateTarget(queryArgs);
                        break;
                    }
            }
        }

        /// <summary>
        /// Routing mirrors InfoOnQueryTargetDevice, so a given source ID reaches the same helper
        /// for target lookup and for symbol translation.
        /// </summary>
        private void InfoOnTranslateSymbol(object sender, TranslateSymbolEventArgs args)
        {

            switch (args.SourceDriverID)
            {
                case "Brimerel.Vanquish.DAD":
                    {
                        m_VanquishMethodTransfer.TranslateSymbol(args);
                        break;
                    }
                case "Brimerel.Vanquish.MWD":
                    {
                        m_VanquishMethodTransfer.TranslateSymbol(args);
                        break;
                    }
                case "Mivotor.DAD3000":
                    {
                        m_UltimateMethodTransfer.TranslateSymbol(args);
                        break;
                    }
                case "Mivotor.MWD3000":
                    {
                        m_UltimateMethodTransfer.TranslateSymbol(args);
                        break;
                    }
                case "Brimerel.Vanquish.VWD":
                    {
                        m_VanquishMethodTransfer.TranslateSymbol(args);
                        break;
                    }
                case "Mivotor.VWD3000":
                    {
                        m_UltimateMethodTransfer.TranslateSymbol(args);
                        break;
                    }
            }

        }

        /// <summary>
        /// Every listed source ID gets a new TranslatePageUltimateVanquishDAD at the
        /// FlowInletAndTemperatures position, with a fresh control created for each request.
        /// Unlisted IDs leave args unchanged.
        /// </summary>
        private void InfoOnCreateDevicePage(object sender, CreateDevicePageEventArgs args)
        {
            switch (args.SourceDriverID)
            {
                case "Brimerel.Vanquish.DAD":
                    {
                        args.PageControl = new TranslatePageUltimateVanquishDAD();
                        args.PageOrder = WizardPageOrder.FlowInletAndTemperatures;
                        break;
                    }
                case "Brimerel.Vanquish.MWD":
                    {
                        args.PageControl = new TranslatePageUltimateVanquishDAD();
                        args.PageOrder = WizardPageOrder.FlowInletAndTemperatures;
                        break;
                    }
                case "Mivotor.DAD3000":
                    {
                        args.PageControl = new TranslatePageUltimateVanquishDAD();
                        args.PageOrder = WizardPageOrder.FlowInletAndTemperatures;
                        break;
                    }
                case "Mivotor.MWD3000":
                    {
                        args.PageControl = new TranslatePageUltimateVanquishDAD();
                        args.PageOrder = WizardPageOrder.FlowInletAndTemperatures;
                        break;
                    }
                case "Brimerel.Vanquish.VWD":
                    {
                        args.PageControl = new TranslatePageUltimateVanquishDAD();
                        args.PageOrder = WizardPageOrder.FlowInletAndTemperatures;
                        break;
                    }
                case "Mivotor.VWD3000":
                    {
                        args.PageControl = new TranslatePageUltimateVanquishDAD();
                        args.PageOrder = WizardPageOrder.FlowInletAndTemperatures;
                        break;
                    }
            }
        }

        /// <summary>
        /// The two checks are independent: a step-value change and a TranslationAction each run
        /// their own Execute against the component's edit method. Any other action type, or a
        /// missing component, is ignored, and the bool results are discarded.
        /// </summary>
        private void InfoOnExecuteTransferAction(object sender, ExecuteActionEventArgs translateActionEventArgs)
        {
            TranslationActionStepChangeValue changeValueAction = translateActionEventArgs.Action as TranslationActionStepChangeValue;
            if (changeValueAction != null && translateActionEventArgs.Component != null)
            {
                changeValueAction.Execute(translateActionEventArgs.Component.EditMethod);
            }

            TranslationAction translationAction = translateActionEventArgs.Action as TranslationAction;
            if (translationAction != null && translateActionEventArgs.Component != null)
            {
                translationAction.Execute(translateActionEventArgs.Component.EditMethod);
            }
        }
        #endregion

        /// <summary>
        /// Set by Initialize and by InitializePlugInInfo, and read only by the capability query.
        /// </summary>
        private string m_DriverID;
        /// <summary>
        /// Description returned when the 3D channel was added, or null when the device has none. It
        /// is passed to the channel page.
        /// </summary>
        private IChannelDescription m_3DChannel;
        /// <summary>
        /// Created in Initialize; holds the detector, its detection and 3D channels, and the
        /// auxiliary channels.
        /// </summary>
        private BasicDetectorComponent m_DetectorComponent;
        /// <summary>
        /// Both transfer helpers are created from the device symbol in InitializePlugInInfo.
        /// </summary>
        private VanquishMethodTransfer m_VanquishMethodTransfer;
        private UltimateMethodTransfer m_UltimateMethodTransfer;
    }
}
