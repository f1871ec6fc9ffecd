using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace TRACE1110ConfigUI.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("TRACE1110ConfigUI.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AuxCarrierGroupBoxTitle
        {
            get { return ResourceManager.GetString("AuxCarrierGroupBoxTitle", resourceCulture); }
        }

        internal static string Back
        {
            get { return ResourceManager.GetString("Back", resourceCulture); }
        }

        internal static string DemoMode
        {
            get { return ResourceManager.GetString("DemoMode", resourceCulture); }
        }

        internal static string DemoWrite
        {
            get { return ResourceManager.GetString("DemoWrite", resourceCulture); }
        }

        internal static string ERR_ComPortRequired
        {
            get { return ResourceManager.GetString("ERR_ComPortRequired", resourceCulture); }
        }

        internal static string ERR_DemoFileRequired
        {
            get { return ResourceManager.GetString("ERR_DemoFileRequired", resourceCulture); }
        }

        internal static string ERR_DuplicateChannelAssignment
        {
            get { return ResourceManager.GetString("ERR_DuplicateChannelAssignment", resourceCulture); }
        }

        internal static string ERR_DuplicateChannelNo
        {
            get { return ResourceManager.GetString("ERR_DuplicateChannelNo", resourceCulture); }
        }

        internal static string ERR_DuplicateEpcNo
        {
            get { return ResourceManager.GetString("ERR_DuplicateEpcNo", resourceCulture); }
        }

        internal static string ERR_EPCsNotUnique
        {
            get { return ResourceManager.GetString("ERR_EPCsNotUnique", resourceCulture); }
        }

        internal static string Err_FailedToCommunicateWithDriver
        {
            get { return ResourceManager.GetString("Err_FailedToCommunicateWithDriver", resourceCulture); }
        }

        internal static string ERR_FIDReferencingNonExistentMethzer
        {
            get { return ResourceManager.GetString("ERR_FIDReferencingNonExistentMethzer", resourceCulture); }
        }

        internal static string ERR_InvalidDemoFile
        {
            get { return ResourceManager.GetString("ERR_InvalidDemoFile", resourceCulture); }
        }

        internal static string ERR_InvalidIPAddress
        {
            get { return ResourceManager.GetString("ERR_InvalidIPAddress", resourceCulture); }
        }

        internal static string ERR_MissingChannel
        {
            get { return ResourceManager.GetString("ERR_MissingChannel", resourceCulture); }
        }

        internal static string ERR_MissingDemoFile
        {
            get { return ResourceManager.GetString("ERR_MissingDemoFile", resourceCulture); }
        }

        internal static string ERR_MissingEpcNo
        {
            get { return ResourceManager.GetString("ERR_MissingEpcNo", resourceCulture); }
        }

        internal static string ERR_MissingGasType
        {
            get { return ResourceManager.GetString("ERR_MissingGasType", resourceCulture); }
        }

        internal static string ERR_ModuleMustHaveName
        {
            get { return ResourceManager.GetString("ERR_ModuleMustHaveName", resourceCulture); }
        }

        internal static string ERR_ModuleNameInvalid
        {
            get { return ResourceManager.GetString("ERR_ModuleNameInvalid", resourceCulture); }
        }

        internal static string ERR_ModuleNameTooLong
        {
            get { return ResourceManager.GetString("ERR_ModuleNameTooLong", resourceCulture); }
        }

        internal static string ERR_ModuleNoName
        {
            get { return ResourceManager.GetString("ERR_ModuleNoName", resourceCulture); }
        }

        internal static string ERR_MultipleFIDWithMethanizer
        {
            get { return ResourceManager.GetString("ERR_MultipleFIDWithMethanizer", resourceCulture); }
        }

        internal static string ERR_MultipleMethzer
        {
            get { return ResourceManager.GetString("ERR_MultipleMethzer", resourceCulture); }
        }

        internal static string ERR_MultipleMS
        {
            get { return ResourceManager.GetString("ERR_MultipleMS", resourceCulture); }
        }

        internal static string ERR_MultiplePTV
        {
            get { return ResourceManager.GetString("ERR_MultiplePTV", resourceCulture); }
        }

        internal static string ERR_MultipleValveOven
        {
            get { return ResourceManager.GetString("ERR_MultipleValveOven", resourceCulture); }
        }

        internal static string ERR_NameInvalid
        {
            get { return ResourceManager.GetString("ERR_NameInvalid", resourceCulture); }
        }

        internal static string ERR_NameNotUnique
        {
            get { return ResourceManager.GetString("ERR_NameNotUnique", resourceCulture); }
        }

        internal static string ERR_NamesNotUnique
        {
            get { return ResourceManager.GetString("ERR_NamesNotUnique", resourceCulture); }
        }

        internal static string ERR_NameTooLong
        {
            get { return ResourceManager.GetString("ERR_NameTooLong", resourceCulture); }
        }

        internal static string ERR_NoMethanizerConfigured
        {
            get { return ResourceManager.GetString("ERR_NoMethanizerConfigured", resourceCulture); }
        }

        internal static string ERR_OnlyOneMethzer
        {
            get { return ResourceManager.GetString("ERR_OnlyOneMethzer", resourceCulture); }
        }

        internal static string ERR_OnlyOneMS
        {
            get { return ResourceManager.GetString("ERR_OnlyOneMS", resourceCulture); }
        }

        internal static string ERR_OnlyOnePtv
        {
            get { return ResourceManager.GetString("ERR_OnlyOnePtv", resourceCulture); }
        }

        internal static string ERR_OnlyOneValveOven
        {
            get { return ResourceManager.GetString("ERR_OnlyOneValveOven", resourceCulture); }
        }

        internal static string ERR_PleaseEnterIPAddress
        {
            get { return ResourceManager.GetString("ERR_PleaseEnterIPAddress", resourceCulture); }
        }

        internal static string ERR_UnexpectedGasType
        {
            get { return ResourceManager.GetString("ERR_UnexpectedGasType", resourceCulture); }
        }

        internal static string Front
        {
            get { return ResourceManager.GetString("Front", resourceCulture); }
        }

        internal static string FrontBack
        {
            get { return ResourceManager.GetString("FrontBack", resourceCulture); }
        }

        internal static string GetConfigurationSuccess
        {
            get { return ResourceManager.GetString("GetConfigurationSuccess", resourceCulture); }
        }

        internal static string GetConfigurationSuccessShowWarningForUnsupportedModules
        {
            get { return ResourceManager.GetString("GetConfigurationSuccessShowWarningForUnsupportedModules", resourceCulture); }
        }

        internal static string LabelText_AirBottomEpc
        {
            get { return ResourceManager.GetString("LabelText_AirBottomEpc", resourceCulture); }
        }

        internal static string LabelText_MaxAirBottomFlow
        {
            get { return ResourceManager.GetString("LabelText_MaxAirBottomFlow", resourceCulture); }
        }

        internal static string LabelText_MaxRefGasFlow
        {
            get { return ResourceManager.GetString("LabelText_MaxRefGasFlow", resourceCulture); }
        }

        internal static string LabelText_RefGasEpc
        {
            get { return ResourceManager.GetString("LabelText_RefGasEpc", resourceCulture); }
        }

        internal static string LabelTextAuxAEPC
        {
            get { return ResourceManager.GetString("LabelTextAuxAEPC", resourceCulture); }
        }

        internal static string LabelTextAuxAMaxPressure
        {
            get { return ResourceManager.GetString("LabelTextAuxAMaxPressure", resourceCulture); }
        }

        internal static string LabelTextAuxBEPC
        {
            get { return ResourceManager.GetString("LabelTextAuxBEPC", resourceCulture); }
        }

        internal static string LabelTextAuxBMaxPressure
        {
            get { return ResourceManager.GetString("LabelTextAuxBMaxPressure", resourceCulture); }
        }

        internal static string LabelTextAuxCEPC
        {
            get { return ResourceManager.GetString("LabelTextAuxCEPC", resourceCulture); }
        }

        internal static string LabelTextAuxCMaxPressure
        {
            get { return ResourceManager.GetString("LabelTextAuxCMaxPressure", resourceCulture); }
        }

        internal static string LabelTextAuxDEPC
        {
            get { return ResourceManager.GetString("LabelTextAuxDEPC", resourceCulture); }
        }

        internal static string LabelTextAuxDMaxPressure
        {
            get { return ResourceManager.GetString("LabelTextAuxDMaxPressure", resourceCulture); }
        }

        internal static string LabelTextCarrierGas
        {
            get { return ResourceManager.GetString("LabelTextCarrierGas", resourceCulture); }
        }

        internal static string LabelTextEPCNumber
        {
            get { return ResourceManager.GetString("LabelTextEPCNumber", resourceCulture); }
        }

        internal static string LabelTextMaximumFlow
        {
            get { return ResourceManager.GetString("LabelTextMaximumFlow", resourceCulture); }
        }

        internal static string LabelTextMaximumPressure
        {
            get { return ResourceManager.GetString("LabelTextMaximumPressure", resourceCulture); }
        }

        internal static string LabelTextMaximumSplitFlow
        {
            get { return ResourceManager.GetString("LabelTextMaximumSplitFlow", resourceCulture); }
        }

        internal static string LabelTextSplitEPCNumber
        {
            get { return ResourceManager.GetString("LabelTextSplitEPCNumber", resourceCulture); }
        }

        internal static string LableText_AirEpc
        {
            get { return ResourceManager.GetString("LableText_AirEpc", resourceCulture); }
        }

        internal static string LableText_MaxAirFlow
        {
            get { return ResourceManager.GetString("LableText_MaxAirFlow", resourceCulture); }
        }

        internal static string ModuleAuxCarrier
        {
            get { return ResourceManager.GetString("ModuleAuxCarrier", resourceCulture); }
        }

        internal static string ModuleAuxTemperature
        {
            get { return ResourceManager.GetString("ModuleAuxTemperature", resourceCulture); }
        }

        internal static string ModuleColumn
        {
            get { return ResourceManager.GetString("ModuleColumn", resourceCulture); }
        }

        internal static string ModuleDetector
        {
            get { return ResourceManager.GetString("ModuleDetector", resourceCulture); }
        }

        internal static string ModuleInlet
        {
            get { return ResourceManager.GetString("ModuleInlet", resourceCulture); }
        }

        internal static string ModuleOven
        {
            get { return ResourceManager.GetString("ModuleOven", resourceCulture); }
        }

        internal static string ModuleRelay
        {
            get { return ResourceManager.GetString("ModuleRelay", resourceCulture); }
        }

        internal static string ModuleUnknown
        {
            get { return ResourceManager.GetString("ModuleUnknown", resourceCulture); }
        }

        internal static string PowerlineFrequencyHz
        {
            get { return ResourceManager.GetString("PowerlineFrequencyHz", resourceCulture); }
        }

        internal static string SignalSettings
        {
            get { return ResourceManager.GetString("SignalSettings", resourceCulture); }
        }

        internal static string WARN_ChannelNumbersWillBeSetToNone
        {
            get { return ResourceManager.GetString("WARN_ChannelNumbersWillBeSetToNone", resourceCulture); }
        }

        internal static string WARN_SignalSettings
        {
            get { return ResourceManager.GetString("WARN_SignalSettings", resourceCulture); }
        }

        internal static string WARN_UnknownSignalUnits
        {
            get { return ResourceManager.GetString("WARN_UnknownSignalUnits", resourceCulture); }
        }
    }
}
