// Stand-in for the DDK V2 instrument-method editor API (namespace
// Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor): the interfaces the editor (017) implements and the
// plug-ins call, with the enums and event arguments they exchange. Enums the host converts by number
// keep the host's numbers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.DataBlocks;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor
{
    #region Plug-in, device models, pages

    public interface IInitEditorPlugIn
    {
        void Initialize(IEditorPlugIn plugIn);
    }

    public interface ISupportPlugInInfo
    {
        void InitializePlugInInfo(IEditorPlugInInfo info);
    }

    public interface ISupportPlugInUnloading
    {
        void PlugInUnloading();
    }

    public interface IPlugInBase
    {
        string DriverID { get; }
        ISymbol Symbol { get; }
        object Instance { get; }
    }

    public interface IEditorPlugIn : IPlugInBase
    {
        IChromatographySystem System { get; }
        IDeviceModelCollection DeviceModels { get; }
        IConnectedInstrument ConnectedInstrument { get; }
    }

    public interface IDeviceModelBase
    {
        IPlugInBase PlugIn { get; }
        IEditorComponent Component { get; }
        string DeviceName { get; set; }
        string DeviceType { get; set; }
        IPage CreatePage(UserControl control, string caption, ISymbol symbol);
        IPage CreatePage(UserControl control, string caption, ISymbol symbol, string componentName);
    }

    public interface IDeviceModel : IDeviceModelBase
    {
        IEditorDeviceViewCollection EditorDeviceViews { get; }
        IWizardPageCollection WizardPages { get; }
    }

    public interface IDeviceModelCollection : IEnumerable<IDeviceModel>
    {
        IDeviceModel Add(ISymbol symbol, Icon defaultDeviceIcon);
    }

    public interface IEditorDeviceView
    {
        Icon DeviceIcon { get; set; }
        IEditorPageCollection Pages { get; }
        IPage DefaultPage { get; set; }
    }

    public interface IEditorDeviceViewCollection : IEnumerable<IEditorDeviceView>
    {
        IEditorDeviceView Add(EditorViewOrder order);
    }

    public interface IEditorPageCollection : IEnumerable<IPage>
    {
        void Add(IPage page);
    }

    public interface IWizardPageCollection : IEnumerable<IPage>
    {
        void Add(IPage page, WizardPageOrder order);
    }

    public interface IPage
    {
        string Caption { get; set; }
        string Description { get; set; }
        bool Visible { get; set; }
        bool Enabled { get; set; }
        UserControl Control { get; }
        IEditorComponent Component { get; }
        bool UseEditorAutoValidation { get; set; }
        IDeviceModelBase DeviceModel { get; }
        event EventHandler<HandledEventArgs> ShowHelp;
        event EventHandler<RequestClipboardOperationEventArgs> OnRequestClipboardOperation;
    }

    /// <summary>A page control (or any control on it) implementing this is initialised with its page.</summary>
    public interface IInitPage
    {
        void Initialize(IPage page, IEditMethod editMethod);
    }

    /// <summary>The position of a device view among the editor's device views.</summary>
    public enum EditorViewOrder
    {
        Earlier = -100,
        Default = 0,
        General = 100,
        Pump = 200,
        Sampler = 300,
        Autosampler = 310,
        Options = 400,
        ColumnOven = 500,
        AlphabetK = 600,
        DetectorPage = 700,
        TRI520Detector = 720,
        Page7 = 770,
        AfterRS = 900,
        Extra1 = 950,
        /// <summary>The detector device views.</summary>
        DeviceDetectors = 710,
        /// <summary>The program (method) options of a device.</summary>
        ProgramOptions = 420,
        /// <summary>Where the views of user-defined devices end.</summary>
        AfterUserDefined = 1000,
        /// <summary>The system views of an ion chromatography system (flow, temperatures, power supply).</summary>
        Omitted_1 = 250,
        Suppressor = 730,
        EluentGeneratorSymbol = 240,
        /// <summary>The diode-array detector's view (after the flow, inlet and temperature views).</summary>
        FlowInletAndTemperatures = 740,
        // The GC plug-in's groups (046): injectors and samplers, inlets, columns and aux modules, detectors and valves; the GC view last.
        Order0 = 810,
        Order1 = 820,
        Order2 = 830,
        Order3 = 840,
        EditorModeBottom = 1100,
        // The LC200 modules' views (031).
        MainPump = 210,
        DetectorSlot2 = 750,
        // The Calvetix modules' views (032).
        Column = 510,
        DetectorSpecific = 760,
        MSV = 960,
        // The WPS-3000 sampler (004): its system view and the fraction collector's view after the others.
        System = 150,
        Other = 1050,
        // The fluorescence detector's view (053), after the other detectors.
        FluorescenceDetector = 780,
    }

    /// <summary>The position of a plug-in page in the method wizard (between the host's system pages).</summary>
    public enum WizardPageOrder
    {
        NewMethodCmdButton = 2800,
        Start = 2900,
        Default = 3000,
        General = 3100,
        Pump = 3200,
        /// <summary>A pump's General Settings page, then its Flow/Gradient page.</summary>
        PumpGeneralSettings = 3200,
        PumpFlowGradient = 3210,
        Sampler = 3300,
        Options = 3400,
        ColumnOven = 3500,
        AlphabetK = 3600,
        Detector = 3700,
        Extra1 = 3950,
        TRI520Detector = 3720,
        Page7 = 3770,
        /// <summary>The detector pages (channels, time table).</summary>
        PageDetectors = 3710,
        /// <summary>The diode-array detector's channels page (after the flow, inlet and temperature pages).</summary>
        FlowInletAndTemperatures = 3740,
        /// <summary>The program (method) options of a device.</summary>
        ProgramOptions = 3420,
        /// <summary>Where the pages of user-defined devices begin.</summary>
        BeforeUserDefined = 4000,
        /// <summary>The system pages of an ion chromatography system (flow, temperatures, power supply).</summary>
        Omitted_1 = 3250,
        Suppressor = 3730,
        EluentGeneratorSymbol = 3240,
        // The GC plug-in's pages (046): the oven first, the fluidic setup, then the device groups.
        Basic = 3050,
        Timebase = 3060,
        Order0 = 3810,
        Order1 = 3820,
        Order2 = 3830,
        Order3 = 3840,
        /// <summary>The flow path pages of a sampler (TriPlus 300 headspace, 001).</summary>
        FlowPath = 3310,
        // The LC200 modules' pages (031): gradient pump, sampler, second detector slot.
        GradientPump = 3220,
        GradientSampler = 3320,
        DetectorSlot2 = 3750,
        // The Calvetix modules' pages (032); detectors at DetectorSpecific + 16.
        Column = 3510,
        DetectorSpecific = 3760,
        // The WPS-3000 sampler (004): its pages, and the fraction collector's after the others.
        Special = 3330,
        Other = 4100,
        // The fluorescence detector's page (053), after the other detectors.
        FluorescenceDetector = 3780,
    }

    /// <summary>The icons the editor shows for device models.</summary>
    public static class DeviceIcon
    {
        public static Icon Sampler { get { return BlankIcon.Create(Color.SteelBlue); } }
        public static Icon Pump { get { return BlankIcon.Create(Color.SeaGreen); } }
        public static Icon GenericDetector { get { return BlankIcon.Create(Color.DarkOrange); } }
        public static Icon UvDetector { get { return BlankIcon.Create(Color.MediumPurple); } }
        public static Icon ColumnCompartment { get { return BlankIcon.Create(Color.Firebrick); } }
        public static Icon RiDetector { get { return BlankIcon.Create(Color.Goldenrod); } }
        public static Icon LcSystem { get { return BlankIcon.Create(Color.SlateGray); } }
        public static Icon FractionCollector { get { return BlankIcon.Create(Color.Goldenrod); } }
        public static Icon FractionCollectionLogic { get { return BlankIcon.Create(Color.DarkKhaki); } }
        public static Icon FluorescenceDetector { get { return BlankIcon.Create(Color.DeepSkyBlue); } }
    }

    /// <summary>Makes a plain 32x32 icon of one colour (the stand-in has no icon artwork).</summary>
    internal static class BlankIcon
    {
        internal static Icon Create(Color color)
        {
            const int size = 32;
            var data = new System.IO.MemoryStream();
            var w = new System.IO.BinaryWriter(data);
            int pixelBytes = size * size * 4, maskBytes = size * 4;
            w.Write((short)0); w.Write((short)1); w.Write((short)1);
            w.Write((byte)size); w.Write((byte)size); w.Write((byte)0); w.Write((byte)0);
            w.Write((short)1); w.Write((short)32); w.Write(40 + pixelBytes + maskBytes); w.Write(22);
            w.Write(40); w.Write(size); w.Write(size * 2); w.Write((short)1); w.Write((short)32);
            w.Write(0); w.Write(pixelBytes + maskBytes); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
            for (int i = 0; i < size * size; i++)
            {
                w.Write(color.B); w.Write(color.G); w.Write(color.R); w.Write((byte)255);
            }
            w.Write(new byte[maskBytes]);
            data.Position = 0;
            return new Icon(data);
        }
    }

    #endregion

    #region Components and page events

    public interface IEditorComponent
    {
        IComponentCollection Children { get; }
        ISymbol Symbol { get; }
        IEditMethod EditMethod { get; }
        string Name { get; }
        IEditorComponent Parent { get; }
        IChromatographySystem SystemComponent { get; }
        IEditorComponent CreateComponent(ISymbol symbol, string name);
        IEditorComponent CreateComponent(ISymbol symbol);
        ISymbolStep CreateStep(ISymbol symbol);
        bool? Enabled { get; set; }
        bool? IsActive { get; }
        void SetEnabled(bool enabled, bool updateScript);
        event EventHandler<EnabledChangedEventArgs> EnabledChanged;
        event EventHandler<ActiveChangedEventArgs> IsActiveChanged;
        event EventHandler<PageEnterArgs> PageEnterEvent;
        event EventHandler<PageLeaveArgs> PageLeaveEvent;
        event EventHandler<PageValidationArgs> PageValidationEvent;
        event EventHandler<SessionEventArgs> DeviceViewSessionEnterEvent;
        event EventHandler<SessionEventArgs> DeviceViewSessionLeaveEvent;
        event EventHandler<EventArgs> WizardFinishEvent;
    }

    public interface IComponentCollection : IEnumerable<IEditorComponent>
    {
        void Add(IEditorComponent component);
        IEditorComponent Add(ISymbol symbol, string name);
        IEditorComponent Add(ISymbol symbol);
        void Remove(IEditorComponent component);
        IEditorComponent this[string name] { get; }
    }

    /// <summary>Why a page event is raised. The host passes its own context by this number.</summary>
    public enum PageEventContext
    {
        Page = 0,
        Wizard = 1,
        endwizard = 2,
        UserValidation = 3,
        /// <summary>The wizard's Next (the user moves to the next page); the plug-ins name it ButtonNext,
        /// MovedNext or ForNext, one value.</summary>
        MovedNext = 5,
        ButtonNext = MovedNext,
        ForNext = MovedNext,
        FormPageCheck = 7,
        Torrerix = 8,
        ExitPage = 9,
        DeactivatePlugIns = 10,
    }

    /// <summary>The base of the page enter and leave arguments: the context of the page event.</summary>
    public class PageEventArgs : EventArgs
    {
        public PageEventArgs(PageEventContext context)
        {
            Context = context;
        }

        public PageEventContext Context { get; private set; }
    }

    public class PageEnterArgs : PageEventArgs
    {
        public PageEnterArgs(PageEventContext context, bool isUndoRedoContext) : base(context)
        {
            IsUndoRedoContext = isUndoRedoContext;
        }

        public bool IsUndoRedoContext { get; private set; }
    }

    public class PageLeaveArgs : PageEventArgs
    {
        public PageLeaveArgs(PageEventContext context) : base(context)
        {
        }
    }

    public class PageValidationArgs : EventArgs
    {
        public PageValidationArgs(PageEventContext context)
        {
            Context = context;
        }

        public PageEventContext Context { get; private set; }
        public bool Failed { get; private set; }
        public string ErrorMessage { get; private set; }
        public Control Control { get; private set; }

        public void Fail(string errorMessage)
        {
            Fail(errorMessage, null);
        }

        public void Fail(string errorMessage, Control control)
        {
            Failed = true;
            ErrorMessage = errorMessage;
            Control = control;
        }
    }

    public class SessionEventArgs : EventArgs
    {
    }

    public class EnabledChangedEventArgs : EventArgs
    {
        public static readonly EnabledChangedEventArgs EmptyEnabledChangedEventArgs = new EnabledChangedEventArgs();
    }

    public class ActiveChangedEventArgs : EventArgs
    {
        private ActiveChangedEventArgs(bool updateScript)
        {
            UpdateScript = updateScript;
        }

        public bool UpdateScript { get; private set; }

        public static ActiveChangedEventArgs GetActiveChangedEventArgs(bool updateScript)
        {
            return new ActiveChangedEventArgs(updateScript);
        }
    }

    /// <summary>How the method is being edited. The host converts its mode by this number.</summary>
    public enum EditMode
    {
        StandardMode = 0,
        Create = 1,
        Wizard = 2,
        Default = 3,
        Experiment = 4,
        AcquisitionActive = 5,
        Setup = 6,
        Method = 7,
        Edit = 8,
        Current = 9,
        /// <summary>Editing the steps of a method (the steps view).</summary>
        EditStepsMode = 10,
        /// <summary>The gradient shared by the devices of a system (the peak width follows the DCR).</summary>
        SharedGradientMode = 11,
        /// <summary>The device views of an open method.</summary>
        DeviceView = 12,
        /// <summary>Editing an existing method in the editor.</summary>
        EditMethod = 13,
        // Modes of the GC editor pages (046); the same numbers on both sides.
        CreateBlank = 14,
        MethodCreation = 15,
        MethodDevelopment = 16,
        Optimization = 17,
        Oriented = 18,
        Settings = 19,
        SettingsWizard = 20,
        // Modes of the detector pages (050, 053); the same numbers on both sides.
        MethodView = 21,
        OnlineEdit = 22,
        Instrument = 23,
        Component = 24,
        ManualMethodEdit = 25,
        // Modes of the LC200 pages (031); the same numbers on both sides.
        DefaultMethod = 26,
        Control = 27,
        Components = 28,
        // Modes of the WPS-3000 pages (004); the same numbers on both sides.
        RealTime = 29,
        SimulationRun = 30,
        Table = 31,
        EditMethodInSequence = 32,
        // Modes of the FLD pages (053); the same numbers on both sides.
        DirectMode = 33,
        CompoundMode = 34,
        IntegratedLc = 35,
    }

    #endregion

    #region Method, stages, time steps, steps

    public interface IEditMethod
    {
        event EventHandler<EventArgs> ModifiedChanged;
        event EventHandler<MethodValidationArgs> MethodValidationEvent;
        event EventHandler<EventArgs> MethodSavingEvent;
        ISymbolTable SymbolTable { get; }
        ISymbolStep CreateStep(ISymbol symbol, IEditorComponent component);
        IStepLink CreateStepLink(ISymbol symbol, IEditorComponent parentComponent, SeparationMethodStage stage);
        IStepLink CreateStepLink(ISymbol symbol, IEditorComponent parentComponent, SeparationMethodStage stage, StepLinkPosition position);
        IStepLink CreateStepLink(ISymbol symbol, IEditorComponent parentComponent, SeparationMethodStage stage, StepLinkPosition position, string identifier);
        ITimeStep GetOrCreateTimeStep(MethodTime time);
        bool IsDeviceViewSessionOpen { get; }
        EditMode Mode { get; }
        IStageCollection Stages { get; }
        bool Modified { get; }
        void SetModified();
        IMethodQueries Queries { get; }
        Extensions.ITorrerixTypes TorrerixTypes { get; }
        Extensions.IMethodVisualization MethodVisualization { get; }
        IMethodData MethodData { get; }
        IPlugInDataBlocks PlugInDataBlocks { get; }
        double? GetLastValidPropertyValue(INumericProperty property);
        double? GetLastInitialPropertyStepValue(INumericProperty property);
        string GetLastInitialPropertyStepValue(IStringProperty property);
    }

    public enum SeparationMethodStage
    {
        Undefined = 0,
        Initial = 1,
        // The number plug-ins cast for the equilibration stage (032's RI page; its UV twin names
        // SpecialStages.EquilibrationMethodStage); stages go by name, so only casts see it.
        Equilibration = -10000,
        Separation = 3,
        Gradient = 4,
        Detection = 5,
        Cleanup = 6,
        Startup = 10,
        StandbyInitial = 11,
        Prepare = 12,
        EventAndEfc = 13,
        BeginRun = 14,
        PreRun = 7,
        DetectorInitial = 8,
        PostRun = 9,
        /// <summary>Instrument set-up before the method (e.g. a detector's autozero).</summary>
        InitialSetup = 15,
        /// <summary>The detector's time table (timed steps after the start of the run).</summary>
        Method = 16,
        InstrumentSetup = 17,
        InitMethod = 18,
        SystemReady = 19,
        /// <summary>Waits for the devices before the injection.</summary>
        BeforeInjection = -40000,
        // Stages the detector plug-in (014) names; each is a stage of its own name in the method.
        Init = 20,
        InitialExperiments = 21,
        Run = 22,
        Invariant = 23,
        // Stages the GC plug-in (046) writes to: the sampler's commands and the detectors' autozero.
        AutoSampler = 24,
        Miscellaneous = 25,
        // Stages the charged aerosol detector plug-in (050) names.
        InstrumentInitial = 26,
        InitialConditions = 27,
        Conditioning = 28,
        StageRunSetting = 29,
        // Stages the WPS-3000 plug-in (004) names: the sampler's equilibration, injection, run
        // events and miscellaneous steps.
        EquilibrationInitial = 30,
        InjectInitial = 31,
        Event0 = 32,
        Misc = 33,
        Timetable = 34,
        OnCommitOrIdle = 35,
        Before = 36,
        After = 37,
        FlowPath = 38,
        EaInject = 39,
        EaRelease = 40,
        // Stages the Calvetix plug-in (032) names: start conditions, protected settings, preconditioning,
        // injection, the instrument set-up method and the device-specific parameters.
        StartConditions = 41,
        Protected = 42,
        Preconditioning = 43,
        Inject = 44,
        InstrumentSetupMethod = 45,
        DeviceSpecific = 46,
        // The stage the fluorescence detector (053) sets its baseline behaviour in before acquisition.
        PreAcquisition = 47,
    }

    /// <summary>The stages the editor keeps for its special purposes.</summary>
    public static class SpecialStages
    {
        public const SeparationMethodStage SeparationMethodStage = InstrumentMethodEditor.SeparationMethodStage.Separation;
        public const SeparationMethodStage EquilibrationMethodStage = InstrumentMethodEditor.SeparationMethodStage.Equilibration;
        public const SeparationMethodStage DeviceSpecificParameterMethodStage = InstrumentMethodEditor.SeparationMethodStage.DeviceSpecific;
    }

    /// <summary>A stage of the method as far as a page adds steps to its time steps.</summary>
    public interface ISeparationMethodStage
    {
        ITimeStepCollection TimeSteps { get; }
    }

    /// <summary>The stages of the exclusive-access steps of a shared device.</summary>
    public static class InstrumentMethodSteps
    {
        public const SeparationMethodStage EaInject = SeparationMethodStage.EaInject;
        public const SeparationMethodStage EaRelease = SeparationMethodStage.EaRelease;
    }

    public enum StepLinkPosition
    {
        LinkAtStart = 0,
        Beginning = 1,
        Before = 2,
        AfterFirstTimeOnSeparationMethodStage = 3,
        /// <summary>At the start of the stage, shown collapsed in the method.</summary>
        Collapsed = 4,
    }

    public interface IStageCollection : IEnumerable<IStage>
    {
        IStage GetStage(SeparationMethodStage stage, bool create);
        IStage GetStage(SeparationMethodStage stage);
        bool RemoveStage(SeparationMethodStage stage);
        ITimeStep GetFirstTimeStepOfStage(SeparationMethodStage stage, bool autoCreateStage);
        IEnumerable<ITimeStep> GetAllTimeSteps();
        ITimeStep NextTimeStep(ITimeStep timeStep);
        IStage GetStage(string stageName);
        IStage GetStage(string stageName, bool createIfNotFound);
        bool RemoveStage(string stageName);
    }

    public interface IStage : ISeparationMethodStage, IDisposable
    {
        string Name { get; }
        string DisplayName { get; }
        ITimeStepCollection TimeSteps { get; }
        bool HasFixedZeroDuration { get; }
        MethodTime Duration { get; }
        MethodTime Time { get; set; }
    }

    public interface ITimeStepCollection : IEnumerable<ITimeStep>
    {
        ITimeStep GetOrCreateTimeStep(MethodTime time);
        bool CanInsert(int index, MethodTime time, out string errorMessage);
        int Count { get; }
        int IndexOf(ITimeStep timeStep);
        ITimeStep Insert(int index, MethodTime time);
        ITimeStep this[int index] { get; }
    }

    public interface ITimeStep
    {
        ISymbolStepCollection SymbolSteps { get; }
        MethodTime Time { get; }
        IStage Stage { get; }
        void Remove();
        bool Removed { get; }
        string StageDisplayName { get; }
    }

    public interface ISymbolStepCollection : IEnumerable<ISymbolStep>
    {
        void Add(ISymbolStep newStep);
        int Count { get; }
        void Insert(ISymbolStep newStep, ISymbolStep before);
        void Insert(int index, ISymbolStep newStep);
        ISymbolStep this[int index] { get; }
        int IndexOf(ISymbolStep item);
    }

    public interface ISymbolStep : IStep, IDisposable
    {
        bool Removed { get; }
        bool Connected { get; }
        ISymbol Symbol { get; }
        void Remove();
        ITimeStep TimeStep { get; }
        XmlNode StepData { get; set; }
        object CustomData { get; set; }
    }

    public interface IPropertyStep : ISymbolStep
    {
        ISymbolValue SymbolValue { get; }
        bool Writable { get; }
        bool AllowPropertyNullValue { get; set; }
        IValueExpression ValueExpression { get; }
    }

    public interface ICommandStep : ISymbolStep
    {
        ICommandStepParameterCollection Parameters { get; }
        IParameterListExpression ParameterListExpression { get; }
    }

    public interface ICommandStepParameterCollection : IEnumerable<ICommandStepParameter>
    {
        int Count { get; }
        ICommandStepParameter this[IParameter parameter] { get; }
        ICommandStepParameter this[int index] { get; }
    }

    public interface ICommandStepParameter : INotifyPropertyChanged
    {
        string BindingValue { get; set; }
        IParameter Symbol { get; }
        ISymbolValue SymbolValue { get; }
        IValueExpression ValueExpression { get; }
    }

    public enum ExpressionFormatOptions
    {
        None = 0,
        Standard = 1,
        /// <summary>The text the user reads and types (value names, the user's number format).</summary>
        FormatAsUserText = 2,
    }

    public enum ExpressionParseOptions
    {
        Standard = 0,
        All = 1,
        /// <summary>The text is a number or the name of one of the type's values ("False").</summary>
        AsNumber = 2,
        None = 3,
    }

    public class ExpressionValidationResult
    {
        public ExpressionValidationResult(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
        public bool IsValid { get { return Message == null; } }
    }

    public class ExpressionException : Exception
    {
        public ExpressionException(string message, Exception inner) : base(message, inner) { }
    }

    public interface IValueExpression
    {
        string ErrorMessage { get; }
        string Format(ExpressionFormatOptions options);
        bool IsValid { get; }
        void Parse(string expression, ExpressionParseOptions options);
        ExpressionValidationResult Validate(string expression, ExpressionParseOptions options);
        double? ValueAsConstantDouble { get; set; }
        string ValueAsConstantString { get; set; }
    }

    public interface IParameterListExpression
    {
        string ErrorMessage { get; }
        string Format(bool localized);
        bool IsValid { get; }
        void Parse(string expression, bool localized);
        ExpressionValidationResult Validate(string expression, bool localized);
    }

    public interface IStepLink
    {
        bool ApplyPropertyDefaultValueOnCreation { get; set; }
        ISymbolStep ConnectedStep { get; }
        ISymbol Symbol { get; }
        ISymbolValue PropertySymbolValue { get; }
        event EventHandler<EventArgs> StepConnected;
        event EventHandler<EventArgs> StepDisconnecting;
        StepLinkPosition Position { get; }
        IEditorComponent Component { get; }
    }

    public enum DiscontinuityHandling
    {
        UseLeftValue = 0,
        UseRightValue = 1,
        /// <summary>A step in the value at the time is an error (the query throws).</summary>
        Throw = 2,
    }

    public interface IMethodQueries
    {
        double? GetConstantValue(INumericProperty property, MethodTime begin, MethodTime end);
        double? GetLinearInterpolatedValueAt(INumericProperty property, MethodTime time, DiscontinuityHandling discontinuityHandling);
        bool IsSolventCompositionIsocratic(ISolventPropertyCollection solvents, MethodTime begin, MethodTime end);
        bool HasInitialSteps(ISymbol symbol);
        bool HasTimedSteps(ISymbol symbol);
        double? GetMaxValue(INumericProperty property);
        void RemoveAllPumpSteps(IPumpDescription pump);
        bool IsChannelActivated(IChannelDescription channel);
        MethodTimeRange GetMethodRunTime();
    }

    public enum MessageSeverity
    {
        Information = 0,
        Warning = 1,
        Error = 2,
    }

    public class MethodValidationMessage
    {
        public MethodValidationMessage(string message, string deviceName, MessageSeverity severity, IPage page)
        {
            Message = message;
            DeviceName = deviceName;
            Severity = severity;
            Page = page;
        }

        public string Message { get; private set; }
        public string DeviceName { get; private set; }
        public MessageSeverity Severity { get; private set; }
        public IPage Page { get; private set; }
    }

    public class MethodValidationArgs : EventArgs
    {
        public MethodValidationArgs()
        {
            Messages = new List<MethodValidationMessage>();
            AllowSavingMethodWithErrors = true;
        }

        public IList<MethodValidationMessage> Messages { get; private set; }
        public bool AllowSavingMethodWithErrors { get; set; }
    }

    public interface IEditMethodInfo : IDisposable
    {
        MethodTimeRange GetMethodRunTime();
        SeparationMethodStage FirstStage { get; set; }
        SeparationMethodStage LastStage { get; set; }
        void ResetStageSelection();
        bool HaveStagesBeenFound { get; }
        event EventHandler<StageListChangedArgs> StageListChanged;
        event EventHandler<StageTimePropertyChangedArgs> StageTimePropertyChanged;
    }

    public enum StageListChangeType
    {
        StageAdded = 0,
        StageRemoved = 1,
    }

    public class StageListChangedArgs : EventArgs
    {
        public StageListChangedArgs(StageListChangeType changeType, SeparationMethodStage stage)
        {
            ChangeType = changeType;
            Stage = stage;
        }

        public StageListChangeType ChangeType { get; private set; }
        public SeparationMethodStage Stage { get; private set; }
    }

    public enum StageTimeProperty
    {
        StartTimeChanged = 0,
        DurationChanged = 1,
    }

    public class StageTimePropertyChangedArgs : EventArgs
    {
        public StageTimePropertyChangedArgs(StageTimeProperty property, SeparationMethodStage stage, MethodTime oldValue, MethodTime newValue)
        {
            Property = property;
            Stage = stage;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public StageTimeProperty Property { get; private set; }
        public SeparationMethodStage Stage { get; private set; }
        public MethodTime OldValue { get; private set; }
        public MethodTime NewValue { get; private set; }
    }

    #endregion

    #region Method data

    public interface IMethodData
    {
        void AddBlobData(IBlobDataId id, byte[] data);
        byte[] GetBlobData(IBlobDataId id);
        bool RemoveBlobData(IBlobDataId id);
        IBlobDataId CreateBlobDataId(string id);
        void AddFormattedMethodData(IFormattedMethodData data);
        IFormattedMethodDataId CreateFormattedDataId(string dataId, string symbolName);
        IFormattedMethodData CreateFormattedMethodData(IFormattedMethodDataId id, string shortDisplayName, string longDisplayName, string formattedXmlData);
        IEnumerable<IFormattedMethodData> GetAllFormattedMethodData(IFormattedMethodDataId id);
        IFormattedMethodData GetFormattedMethodData(IFormattedMethodDataId id);
        void RemoveFormattedMethodData(IFormattedMethodDataId id);
    }

    public interface IBlobDataId
    {
        string GetId();
    }

    public interface IFormattedMethodDataId
    {
        string DataId { get; }
        string SymbolName { get; }
    }

    public interface IFormattedMethodData
    {
        string FormattedXmlData { get; }
        IFormattedMethodDataId Id { get; }
        string LongDisplayName { get; }
        string ShortDisplayName { get; }
    }

    #endregion

    #region Chromatography system

    public interface IChromatographySystem
    {
        IDataAcquisition DataAcquisition { get; }
        IInjectorSubsystem InjectorSubsystem { get; }
        IPumpSubsystem PumpSubsystem { get; }
    }

    public interface IInjectorSubsystem
    {
        IInjectorDeviceCollection InjectorDevices { get; }
        IReadyForInjectDeviceCollection ReadyForInjectDevices { get; }
    }

    public enum DeviceSelectionChangeContext
    {
        UserSelection = 0,
        PageAppear = 1,
        FromPageController = 2,
    }

    public class DeviceSelectionChangeArgs : EventArgs
    {
        public DeviceSelectionChangeArgs(DeviceSelectionChangeContext context)
        {
            Context = context;
        }

        public DeviceSelectionChangeContext Context { get; private set; }
        /// <summary>Whether the method follows the change (when a page appears or the user selects).</summary>
        public bool UpdateScript { get { return Context == DeviceSelectionChangeContext.PageAppear || Context == DeviceSelectionChangeContext.UserSelection; } }
    }

    public class InjectorSelectionChangeArgs : DeviceSelectionChangeArgs
    {
        public InjectorSelectionChangeArgs(DeviceSelectionChangeContext context) : base(context) { }
    }

    public class DetectorSelectionChangedArgs : DeviceSelectionChangeArgs
    {
        public DetectorSelectionChangedArgs(DeviceSelectionChangeContext context) : base(context) { }
        /// <summary>Whether the method script follows the selection (a user's change does, a load does not).</summary>
        public new bool UpdateScript { get { return Context == DeviceSelectionChangeContext.UserSelection; } }
    }

    public interface IInjectorDevice
    {
        event EventHandler<DeviceSelectionChangeArgs> OnApplyDeviceSelection;
        ISymbol Symbol { get; }
        bool Selected { get; }
    }

    public interface IInjectorDeviceCollection : IEnumerable<IInjectorDevice>
    {
        IInjectorDevice Add(ISymbol deviceSymbol);
        event EventHandler<EventArgs> InjectorSelectionChanged;
        /// <summary>The injector the user selected (null for none).</summary>
        IInjectorDevice SelectedInjector { get; }
        event EventHandler<InjectorSelectionChangeArgs> OnApplyInjectorSelection;
    }

    public interface IReadyForInjectDevice
    {
        INumericProperty ReadyProperty { get; }
        ISymbol Symbol { get; }
    }

    public interface IReadyForInjectDeviceCollection : IEnumerable<IReadyForInjectDevice>
    {
        IReadyForInjectDevice Add(ISymbol deviceSymbol, IEditorComponent component);
        IReadyForInjectDevice Add(ISymbol deviceSymbol);
    }

    public interface IDataAcquisition
    {
        IDetectorCollection Detectors { get; }
        IAuxiliaryChannelCollection Channels { get; }
        IChannelDescription CreateChannelDescription(ISymbol deviceSymbol, ICommand acquisitionOnCommand, ICommand acquisitionOffCommand, MethodTimeRange range);
        IChannelDescription CreateChannelDescription(ISymbol deviceSymbol, ICommand acquisitionOnCommand, ICommand acquisitionOffCommand);
        IChannelDescription CreateChannelDescription(ISymbol deviceSymbol);
    }

    public interface IDetectorCollection : IEnumerable<IDetector>
    {
        IDetector Add(ISymbol deviceSymbol);
        IDetector Add(ISymbol deviceSymbol, bool addInWizardModeOnly);
    }

    public interface IDcrCalculator
    {
        double? CalcValue(double peakWidthMinutes, INumericProperty property);
        IEnumerable<INumericProperty> GetProperties();
        string GetDisplayName(INumericProperty property);
    }

    public interface IDetector
    {
        IChannelCollection Channels { get; }
        bool Selected { get; set; }
        ISymbol Symbol { get; }
        IDcrCalculator DcrCalculator { get; set; }
        event EventHandler<EventArgs> SelectedChanged;
        event EventHandler<DetectorSelectionChangedArgs> OnApplyDetectorSelection;
    }

    public interface IChannelCollection : IEnumerable<IChannelDescription>
    {
        int Count { get; }
        IChannelDescription this[int index] { get; }
        IChannelDescription Add(ISymbol symbol, ICommand acquisitionOnCommand, ICommand acquisitionOffCommand);
        IChannelDescription Add(ISymbol deviceSymbol);
        void AddChannelsOfDevice(ISymbol deviceSymbol, AuditLevel minimumAuditLevel);
    }

    public interface IChannelDescription
    {
        ICommand AcquisitionOffCommand { get; }
        ICommand AcquisitionOnCommand { get; }
        ISymbol Symbol { get; }
        string Name { get; }
        bool InitiallyActivated { get; set; }
        IChannelEditor CreateChannelEditor(IEditorComponent component);
    }

    public interface IChannelEditor
    {
        string Name { get; }
        IAcquisitionStepEditor AcquisitionOnEditor { get; }
        IAcquisitionStepEditor AcquisitionOffEditor { get; }
        bool Activated { get; set; }
        event EventHandler<EventArgs> ActivatedChanged;
        event EventHandler<EventArgs> ActivatedChanging;
        IEditorComponent Component { get; }
        IChannelDescription ChannelDescription { get; }
    }

    public interface IAcquisitionStepEditor
    {
        INumericSymbolValue AcquisitionTimeValue { get; }
        ICommand Command { get; }
        bool Default { get; }
        void SetDefault();
        event EventHandler<EventArgs> DefaultChanged;
    }

    public interface IAuxiliaryChannel
    {
        IEditorComponent ChannelComponent { get; }
        IChannelDescription ChannelDescription { get; }
    }

    public interface IAuxiliaryChannelCollection : IEnumerable<IAuxiliaryChannel>
    {
        IAuxiliaryChannel Add(ISymbol deviceSymbol);
        IAuxiliaryChannel Add(ISymbol deviceSymbol, IEditorComponent component);
        void AddChannelsOfDevice(ISymbol deviceSymbol, AuditLevel minimumAuditLevel);
        void AddChannelsOfDevice(ISymbol deviceSymbol, IEditorComponent component, AuditLevel minimumAuditLevel);
    }

    public interface IPumpSubsystem
    {
        IPumpDescriptionCollection Pumps { get; }
        IEluentGeneratorDescriptionCollection EluentGenerators { get; }
        IEluentGeneratorDescription CreateEluentGeneratorDescription(IDevice deviceSymbol, IGradientProperty concentrationProperty);
        ICurveProperty CreateCurveProperty(INumericProperty curveSymbol, ICurveInterpolation interpolation);
        ICurveProperty CreateCurveProperty(INumericProperty curveSymbol);
        IGradientProperty CreateGradientProperty(INumericProperty gradientSymbol, ICurveProperty controllingCurveProperty);
        ISolventProperty CreateSolventProperty(IStruct solventSymbol, ICurveProperty controllingCurveProperty, int pumpHeadID);
        IPumpDescription CreatePumpDescription(IDevice deviceSymbol);
        IPumpDescription CreatePumpDescription(IDevice deviceSymbol, IGradientProperty flowProperty, ICurveProperty curveProperty, ISolventPropertyCollection solvents);
        ISolventPropertyCollection CreateSolventPropertyCollection(IDictionary<string, IStruct> solventSymbols, ICurveProperty controllingCurveProperty);
        INumericProperty GetCurveSymbol(IDevice deviceSymbol);
        IDictionary<string, IStruct> GetDefaultSolventSymbols(IDevice deviceSymbol);
    }

    public interface IPumpDescriptionCollection : IEnumerable<IPumpDescription>
    {
        void Add(IPumpDescription item);
    }

    public interface IPumpDescription
    {
        ICurveProperty CurveProperty { get; }
        IDevice DeviceSymbol { get; }
        IGradientProperty FlowProperty { get; }
        ISolventPropertyCollection SolventProperties { get; }
        bool IsSynchronizable { get; set; }
        IPlotModel CreateGradientPlot();
    }

    public enum EgCartridgeType
    {
        None = 0,
        KOH = 1,
        MSA = 2,
    }

    public interface IEluentGeneratorDescriptionCollection : IEnumerable<IEluentGeneratorDescription>
    {
        void Add(IEluentGeneratorDescription item);
    }

    public interface IEluentGeneratorDescription
    {
        IGradientProperty ConcentrationProperty { get; }
        IPlotModel CreatePlot();
        IDevice DeviceSymbol { get; }
        EgCartridgeType CartridgeType { get; set; }
    }

    public interface ICurveInterpolation
    {
        double? Interpolate(double? curveValue, double time0, double time1, double time, double val0, double val1);
    }

    public interface ICurveProperty
    {
        ICurveInterpolation CurveInterpolation { get; }
        INumericProperty Property { get; }
        string DisplayName { get; }
    }

    public interface IGradientProperty
    {
        ICurveProperty ControllingCurveProperty { get; }
        ISymbol DisplaySymbol { get; }
        string DisplayName { get; }
        INumericProperty Property { get; }
        bool IsWriteable { get; }
    }

    public interface ISolventProperty : IGradientProperty
    {
        int PumpHeadId { get; set; }
    }

    public interface ISolventPropertyCollection : IEnumerable<ISolventProperty>
    {
        int Count { get; }
    }

    #endregion

    public enum DetectorChannelType { Signal = 0, Diagnostic = 1 }
    public enum DetectorSelection { NotSelected = 0, Selected = 1 }
    public enum AcquisitionControl { Internal = 0, External = 1 }

    /// <summary>The method visualization under the name the editor implementation implements.</summary>
    public interface IMethodVisualization : Extensions.IMethodVisualization
    {
    }

    /// <summary>The type factory under the name the editor implementation implements.</summary>
    public interface ITorrerixTypes : Extensions.ITorrerixTypes
    {
    }

    #region Plots and the connected instrument

    public interface IPlotModel
    {
        Mivotor.Common.Plotting.Controllers.EventDispatcher EventDispatcher { get; }
        Mivotor.Common.Plotting.Model.PlotModel PlotModel { get; }
        bool HasZoomControllers { get; }
        bool AutoAutoScaleYAxis { get; set; }
        ContextMenuStrip ContextMenu { get; }
        event EventHandler OnMouseDown;
    }

    public enum TrackYAxis
    {
        Left = 0,
        Right = 1,
    }

    public interface IScalarPositionModel
    {
        IRange<double> Limits { get; }
        double Position { get; set; }
    }

    public interface IGradientPlot : IPlotModel
    {
        void AddCurve(INumericProperty property, string displayName, TrackYAxis trackYAxis, Color color);
        void AddCurve(IGradientProperty property, TrackYAxis trackYAxis, Color color);
        IScalarPositionModel AddVerticalMarker(string caption, Pen pen);
        void RemoveAllCurves();
        string LeftCaptionText { get; set; }
        string RightCaptionText { get; set; }
        Font CaptionFont { get; set; }
    }

    public class RequestDriverDataParameters
    {
        public RequestDriverDataParameters(string content)
        {
            Content = content;
        }

        public string Content { get; private set; }
    }

    public class RequestDriverDataResponse
    {
        public RequestDriverDataResponse(string response)
        {
            Response = response;
        }

        public string Response { get; private set; }
    }

    public class ConnectedInstrumentException : Exception
    {
        public ConnectedInstrumentException(string message, Exception inner) : base(message, inner) { }
    }

    public interface IConnectedInstrument
    {
        System.Threading.Tasks.Task<RequestDriverDataResponse> RequestDriverDataAsync(RequestDriverDataParameters parameters);
    }

    #endregion
}
