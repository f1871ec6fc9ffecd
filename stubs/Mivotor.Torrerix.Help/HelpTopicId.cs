// Stand-in for the Torrerix help system: the ids of the help topics the plug-ins and the editor
// attach to their pages. Only the ids the code names are listed; any other topic is a cast number.
namespace Mivotor.Torrerix.Help
{
    public enum HelpTopicId
    {
        Invalid = -1,
        Empty = 0,
        /// <summary>No topic of its own (the page's or form's topic applies).</summary>
        None = -2,
        // GalleVan LC200 pages (031).
        IDH_MIVOTOR_PUMP_L = 28200100,
        Pe_Lc200_Editor_Oven = 28200200,
        Pe_Lc200_Editor_Device = 28200400,
        // Calvetix LC10A/LC2010A pages (032).
        Pump_InitPage = 16200100,
        V2_16200200 = 16200200,
        AS1410_Common = 16200300,
        DDK_CalvetixFlowIonizerEM = 16200400,
        V2_16200700 = 16200700,
        DDK_CalvetixPurgeSplitterEM = 16200800,
        InstrumentMethodEditor_HPLC_Ref_Calvetix_SamplerPage = 16200900,
        InstrumentPropertiesHPLC = 16201000,
        MiscDetector = 16201100,
        edm4150 = 16201200,
        edm4152 = 16201300,
        V2_12500100 = 12500100,
        ED3000WaveformEditor = 20800300,
        /// <summary>The Tandem consistency check (page and dialog).</summary>
        ConsistencyCheck = 18600100,
        Dx_InstMethodEditor_ASI100Options = 11201100,
        TemperatureControlPageHelpTopicId = 12800200,
        SamplerInjectOptionsPageHelpTopicId = 12800300,
        Net_InstrumentRID520 = 15700100,
        Plugin_Empower = 30700100,
        /// <summary>The Vanquish DAD's and MWD's channels pages and the signal-parameter help.</summary>
        Help_Ids_34200100 = 34200100,
        Help_Ids_34210100 = 34210100,
        Help_Ids_35100100 = 35100100,
        // The GC (7890/68x0) editor pages.
        GCGeneralInjector = 21300100,
        AdditionalInjector = 21300200,
        IMEGC_CreatingGasInlet = 21300300,
        InstrumentMethodEditor_pageInlet = 21300400,
        SplitSplitlessInlet = 21300500,
        GCInletPTV = 21300600,
        GC_PCM_V2_7890A_MethodCreationAdvancedView_7890A_InletPage = 21300700,
        EditorPlugIn_InjectorLegacy_PCM = 21300800,
        GcFluidicSetupPage = 21300900,
        GenericGC8000ColumnsPage = 21301000,
        PageDetector = 21301100,
        PageDetector7890 = 21301200,
        TimedEvents = 21301300,
        /// <summary>The TriPlus 300 headspace sampler's additional options page.</summary>
        TriPlus300HSAdditionalOptions = 34000500,
        // The charged aerosol detector's (050) and the Vanquish FLD's (053) pages.
        ChannelPage = 35200100,
        IM_Pg_TimeTable = 35200200,
        DDK_EditingMethodsTransferVanquishVanquish = 35200300,
        VFLDWindowsDetectorChannelGeneral = 35300100,
        VFLD3100ExpressDDKPlugin_EMGradientDlgTimetablePage = 35300200,
        // The WPS-3000 pulled-loop inject page (004).
        PulledLooperFillerModule = 13200200,
    }

    /// <summary>Topics of the editor's common pages.</summary>
    public static class HelpTopicIds
    {
        public const HelpTopicId DetectorChannelsPage = (HelpTopicId)12200100;
    }
}
