// Stand-in for the DDK V2 Smart Startup/Shutdown API (namespace
// Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX): declarations the editor implementation (017)
// compiles against, with the stage sequences of the SmartX methods; the sampler components are in
// SmartX/SamplerComponents.cs, the detector and single-setting components in SmartX/DetectorComponents.cs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using HostSmartX = Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor
{
    /// <summary>The error a value or a plug-in puts on a value or a settings node (shown on its control).</summary>
    public interface IConstraintError
    {
        string Message { get; }
        bool HasError { get; }
        string ErrorText { get; }
        /// <summary>The error text (as ErrorText).</summary>
        string ErrorMessage { get; }
        Mivotor.Torrerix.DDK.V2.Symbols.ConstraintErrorSeverity Severity { get; }
        void SetError(string errorText, Mivotor.Torrerix.DDK.V2.Symbols.ConstraintErrorSeverity severity);
        /// <summary>Sets the error with the severity Error.</summary>
        void SetError(string errorText);
        void ResetError();
        event EventHandler ErrorChanged;
    }
}

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX
{
    public interface IBaseMethod
    {
        ISymbolTable SymbolTable { get; }
        bool Modified { get; }
        IEnumerable<ISymbolStep> GetAllSymbolSteps();
        IEnumerable<ITimeStep> GetAllTimeSteps();
        double? GetLastValidPropertyValue(INumericProperty property);
        double? GetLastInitialPropertyStepValue(INumericProperty property);
        string GetLastInitialPropertyStepValue(IStringProperty property);
    }

    public interface IEditSmartXMethod : IBaseMethod
    {
        ISmartXStageCollection Stages { get; }
        ISymbolStep CreateStep(ISymbol symbol);
        void AddIfBlock(ITimeStep timeStep, string conditionExpression, IEnumerable<ISymbolStep> ifSteps, IEnumerable<ISymbolStep> elseSteps);
        void AddWhileBlock(ITimeStep timeStep, string conditionExpression, IEnumerable<ISymbolStep> steps);
        IPropertyStep AddPropertyStep(IStage stage, INumericProperty property, double value);
        IPropertyStep AddPropertyStep(IStage stage, MethodTime offset, INumericProperty property, double value);
        IPropertyStep AddPropertyStep(ITimeStep timeStep, INumericProperty property, double value);
        IPropertyStep AddPropertyStep(IStage stage, MethodTime offset, IStringProperty property, string value);
        IPropertyStep AddPropertyStep(ITimeStep timeStep, IStringProperty property, string value);
        ICommandStep AddCommandStep(IStage stage, MethodTime offset, ICommand command);
        ICommandStep AddCommandStep(ITimeStep timeStep, ICommand command);
        ICommandStep AddCommandStep(ITimeStep timeStep, ICommand command, string expression);
        ICommandStep AddSystemCommandStep(ITimeStep timeStep, string commandName, string expression);
        void AddComment(ITimeStep timeStep, string comment);
        IStage GetStartupStage(SmartStartupStage stage);
        IStage GetShutdownStage(SmartShutdownStage stage);
    }

    public interface ISmartXStageCollection : IEnumerable<IStage>
    {
        IStage GetStage(string stageName);
        IStage GetStage(string stageName, bool createIfNotFound);
        bool RemoveStage(string stageName);
        IEnumerable<ITimeStep> GetAllTimeSteps();
    }

    /// <summary>The stages of a Smart Startup method in the order they run (the host's stage sequence).</summary>
    public enum SmartStartupStage
    {
        StartupMin, PlugInDefiner, PerformPowerOnSelfTest, PreDeviceStart, TurnOnControllable, DeviceStart,
        Initialization, SampleDeckSetEquilibrateInitializeSettings, Off, Stabilize, BlinkOff, RampStart,
        Equilibration, SetAutozero, Startup, PostRun, Complete, Shutdown, Finish, StartupMax,
    }

    /// <summary>The stages of a Smart Shutdown or Standby method in the order they run.</summary>
    public enum SmartShutdownStage
    {
        ShutdownMin, BeforeMethod, PreLampOff, TurnOffControllable, Shutdown, FinishShutdown, FinishOptional, ShutdownMax,
    }

    public enum SmartXMethodType { StartInstrument, StartMethodSet, StartAcquisition, EndMethodSet, GotoStandby }

    [Flags]
    public enum StartupScope
    {
        None = 0,
        SystemStartup = 1,
        MethodStart = 2,
        AcqControlExtern = 4,
        AcquisitionStart = 8,
        StartupAndPostRun = SystemStartup | MethodStart | AcqControlExtern,
        /// <summary>Whenever the device is started: with the instrument or with a method set.</summary>
        Device = SystemStartup | MethodStart,
    }

    public enum DeviceCategory
    {
        Unknown = 0,
        Detector, Pump, TemperatureControl, Valve, SwitchingValve, Autosampler, AutosamplerCoolingBox,
        AutosamplerTray, DeviceSimulation, ContactClosureOutput, ContactClosureInput, Chromatography,
        AnalogIn, SwitchableAnalogIn, VCAD, Flow, Temperature, Monitoring, Sampler,
    }

    public enum SystemTaskId { CommonWait, CommonPumpManualPurge, TurnOnControllable }

    public enum ValueState { Default, Modified, Online, Invalid }

    public class SmartXException : Exception
    {
        public SmartXException(string message, Exception inner) : base(message, inner) { }
        public SmartXException(string format, string argument, Exception inner) : base(string.Format(format, argument), inner) { }
    }

    public class StringNullOrEmptyException : ArgumentException
    {
        public StringNullOrEmptyException(string paramName) : base("Must not be null or empty", paramName) { }
    }

    /// <summary>Identifies a settings node: a device symbol path with a user id, or a property path.</summary>
    public struct SettingsID
    {
        public SettingsID(ISymbol deviceSymbol, string userId)
        {
            UniquePath = SymbolPath(deviceSymbol) + "/" + userId;
        }

        public SettingsID(IProperty property)
        {
            UniquePath = SymbolPath(property);
        }

        public string UniquePath { get; private set; }
        public bool Valid { get { return !string.IsNullOrEmpty(UniquePath); } }

        private static string SymbolPath(ISymbol symbol)
        {
            string path = symbol.Name;
            for (ISymbol parent = symbol.Parent; parent != null && !(parent is ISymbolTable); parent = parent.Parent)
                path = parent.Name + "." + path;
            return path;
        }
    }

    public class ConstraintError : Mivotor.Torrerix.DDK.V2.Symbols.SymbolConstraintError
    {
        public ConstraintError(string message)
        {
            if (message != null)
                SetError(message, ConstraintErrorSeverity.Error);
        }
    }

    public class SmartXUpdateValueArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public class SmartXMethodChangedArgs : EventArgs
    {
        public SmartXMethodChangedArgs(IBaseMethod baseMethod, HostSmartX.SmartXMethodChangedArgs hostArgs)
        {
            BaseMethod = baseMethod;
        }

        public IBaseMethod BaseMethod { get; private set; }
    }

    public interface IInitSmartXPlugIn
    {
        void Initialize(ISmartXPlugIn plugIn);
    }

    public interface ISmartXPlugIn
    {
        bool IsInitializing { get; }
        event EventHandler<SmartXMethodChangedArgs> BaseMethodChanged;
        event EventHandler OnEndInitialize;
        ISmartStartup SmartStartup { get; }
        ISmartShutdown SmartShutdown { get; }
        ISmartStandby SmartStandby { get; }
        IBaseMethod BaseMethod { get; }
        IList<IDevice> GetAllDevices();
        string DriverID { get; }
        object Instance { get; }
        ISymbol Symbol { get; }
    }

    public interface ISmartX
    {
        ISmartXSettings Settings { get; }
        ISmartXPlugIn PlugIn { get; }
    }

    public interface ISmartStartup : ISmartX { IStartupTaskCollection Tasks { get; } }
    public interface ISmartShutdown : ISmartX { ISmartXTaskCollection Tasks { get; } }
    public interface ISmartStandby : ISmartX { ISmartXTaskCollection Tasks { get; } }

    public interface ISmartXTask
    {
        bool CanCreateSteps { get; }
        void OnDefineStages(SmartXDefineStageArgs args);
        void OnCreateSteps(SmartXCreateStepsArgs args);
    }

    public interface ISmartXTaskCollection : IEnumerable<ISmartXTask>
    {
        void Add(ISmartXTask task, DeviceCategory category);
    }

    public interface IStartupTaskCollection : IEnumerable<ISmartXTask>
    {
        void Add(ISmartXTask task, DeviceCategory category, StartupScope scope);
        void Add(ISmartXTask task, DeviceCategory category);
    }

    public interface ISystemTaskCollection : IEnumerable<KeyValuePair<SystemTaskId, object>>
    {
        object Find(SystemTaskId id);
    }

    public interface ISmartXDefineStageContext
    {
        ISystemTaskCollection SystemTasks { get; }
        void RegisterStage(string stageName, MethodTime stageDuration, object task);
        void RegisterStage(string stageName, MethodTime stageDuration);
        void AddStageMinimumDelayTime(string firstStage, string secondStage, MethodTime minimumDelayTime);
    }

    public class SmartXDefineStageArgs : EventArgs
    {
        public SmartXDefineStageArgs(ISmartXDefineStageContext context, object task)
        {
            Context = context;
            Task = task;
        }

        public ISmartXDefineStageContext Context { get; private set; }
        public ISystemTaskCollection SystemTasks { get { return Context.SystemTasks; } }
        public object Task { get; private set; }

        /// <summary>Registers the stage for the task being asked, so that it is asked to create steps there.</summary>
        public void RegisterStage(SmartStartupStage stage, MethodTime duration)
        {
            Context.RegisterStage(stage.ToString(), duration, Task);
        }

        public void RegisterStage(SmartShutdownStage stage, MethodTime duration)
        {
            Context.RegisterStage(stage.ToString(), duration, Task);
        }
    }

    public class SmartXCreateStepsArgs : EventArgs
    {
        public SmartXCreateStepsArgs(IEditSmartXMethod method, IStage stage, HostSmartX.SmartXMethodType methodType)
        {
            Method = method;
            Stage = stage;
            MethodType = (SmartXMethodType)(int)methodType;
        }

        public IEditSmartXMethod Method { get; private set; }
        public IStage Stage { get; private set; }
        public SmartXMethodType MethodType { get; private set; }
    }

    public interface ISmartXSettingsNode
    {
        bool Active { get; }
        bool CanCreateSteps { get; }
        ISmartXSettingsNodeCollection Children { get; }
        bool DefaultSelected { get; set; }
        string DisplayName { get; set; }
        string HelpText { get; set; }
        bool Enabled { get; set; }
        bool IsAdvancedSetting { get; set; }
        bool Selected { get; set; }
        bool Selectable { get; set; }
        void SetSelectable(bool defaultIsSelected);
        string SettingsID { get; }
        string CompatibilitySettingsID { get; set; }
        IBaseMethod BaseMethod { get; }
        event EventHandler<SmartXUpdateValueArgs> OnUpdateSelected;
        event EventHandler ActiveChanged;
        event EventHandler SelectedChanged;
        event EventHandler EnabledChanged;
        void UpdateDefaultSelected(bool selected);
    }

    public interface ISmartXSettingsNodeCollection : IEnumerable<ISmartXSettingsNode>
    {
        void Add(ISmartXSettingsNode item);
    }

    public interface ISmartXValueNode : ISmartXSettingsNode
    {
        ISymbolValue Value { get; }
        ValueState ValueState { get; }
        bool IsReadyOnly { get; set; }
        double? ValueAsDouble { get; }
        string ValueAsString { get; }
        bool ValueModifiedByUser { get; }
        object CheckedValue { get; set; }
        object UncheckedValue { get; set; }
        object DefaultValue { get; set; }
        void SetDefaultValueLimitToRange(object value);
        void SetDefaultValue(double value, string unit);
        event EventHandler<SmartXUpdateValueArgs> OnUpdateValue;
        void UpdateValue(object value, ValueState newState);
    }

    public interface ISmartXParameterNode : ISmartXValueNode { }

    public interface ISmartXPropertyNode : ISmartXValueNode
    {
        IProperty Property { get; set; }
        bool UseMethodValue { get; set; }
        bool UseOnlineValue { get; set; }
        event EventHandler<SmartXUpdateValueArgs> ReadFromMethod;
    }

    public interface ISmartXCategoryNode : ISmartXSettingsNode
    {
        void EnableErrorHandling();
        IConstraintError Error { get; }
    }

    public interface ISmartXDeviceNode : ISmartXSettingsNode
    {
        DeviceCategory DeviceCategory { get; }
        string DriverID { get; }
        ISmartXSettingsNode FindNode(SettingsID id);
        ISymbol DeviceSymbol { get; }
    }

    public interface ISmartXCustomDialogNode : ISmartXSettingsNode
    {
        event EventHandler LaunchCustomDialog;
        event HandledEventHandler ResetToDefault;
        bool CustomDataModified { get; }
        string XmlCustomData { get; set; }
    }

    public interface ISmartXCustomGradientNode : ISmartXSettingsNode
    {
        ICustomGradientData GetGradientData();
    }

    public interface ICustomGradientData
    {
        void ApplyXmlData(string xmlData);
        string GetXmlData();
        bool HasValidGradientSteps();
        MethodTime GradientDuration { get; }
        void CreateSteps(IEditSmartXMethod method, IStage stage);
        void DuplicateGradientFinalCondition(IEditSmartXMethod method, ITimeStep toTimeStep);
        double? GetGradientFinalFlow(ISymbol flowSymbol);
    }

    public interface ISmartXSettings
    {
        ISmartXPlugIn PlugIn { get; }
        ISmartXDeviceNode RegisterDevice(DeviceCategory category, string nodeId);
        ISmartXDeviceNode RegisterDevice(DeviceCategory category, ISymbol deviceSymbol);
        ISmartXCategoryNode CreateCategoryNode(SettingsID id, string displayName);
        ISmartXCategoryNode CreateCategoryNode(ISymbol deviceSymbol, string userId, string displayName, string helpText);
        ISmartXParameterNode CreateParameterNode(SettingsID id, string displayName, IType type, object defaultValue);
        ISmartXPropertyNode CreatePropertyNode(IProperty property, string displayName, object defaultValue);
        ISmartXPropertyNode CreatePropertyNode(string propertyPath, string displayName, object defaultValue);
        ISmartXPropertyNode CreatePropertyNode(SettingsID id, IProperty property, string displayName, object defaultValue);
        ISmartXCustomGradientNode CreateCustomGradientNode(SettingsID id, ISymbol flowDevice, string displayName);
        ISmartXCustomDialogNode CreateCustomDialogNode(SettingsID id, string displayName);
        void CreateSingleSelectionGroup(IEnumerable<ISmartXSettingsNode> controlledNodes, ISmartXSettingsNode initalSelectedNode);
        IEnumerable<ISymbol> GetRegisteredDevices(DeviceCategory category);
        IEnumerable<ISmartXDeviceNode> GetRegisteredDeviceNodes(DeviceCategory category);
        ITypeNumeric CreateNumericType(IRange<double> range, int digits, string unit, IEnumerable<KeyValuePair<string, double>> discreteValues);
        ITypeString CreateStringType();
        ITypeString CreateStringType(IEnumerable<KeyValuePair<string, string>> discreteValues);
        ITypeNumeric CreateRackPositionType(IDevice samplerDevice);
        IRange<double> CreateRange(double minimum, double maximum);
    }

    public interface ICommonWaitTask
    {
        void AddCompareClause(IProperty property);
        void AddCompareClause(IProperty property, string compareConstant);
        void AddCompareClause(string compareClause);
    }

    public class PumpManualPurgeGetPumpPropertiesArgs : EventArgs
    {
        public string PumpName { get; set; }
        public ITypeNumeric FlowType { get; set; }
        public double PurgeFlow { get; set; }
        public bool NeedSecondPurgeStep { get; set; }
    }

    public class PumpManualPurgeCanCreateStepsArgs : EventArgs
    {
        public PumpManualPurgeCanCreateStepsArgs(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
        public bool CanCreateSteps { get; set; }
    }

    public class PumpManualPurgeCreateStepsArgs : EventArgs
    {
        public PumpManualPurgeCreateStepsArgs(IEditSmartXMethod method, ITimeStep beginTimeStep, ITimeStep endTimeStep, string id, HostSmartX.SmartXMethodType methodType)
        {
            Method = method;
            BeginTimeStep = beginTimeStep;
            EndTimeStep = endTimeStep;
            Id = id;
            MethodType = (SmartXMethodType)(int)methodType;
        }

        public IEditSmartXMethod Method { get; private set; }
        public ITimeStep BeginTimeStep { get; private set; }
        public ITimeStep EndTimeStep { get; private set; }
        public string Id { get; private set; }
        public SmartXMethodType MethodType { get; private set; }
    }

    public interface ICommonPumpManualPurgeTask
    {
        event EventHandler<PumpManualPurgeCreateStepsArgs> OnSubTaskCreateSteps;
        event EventHandler<PumpManualPurgeCanCreateStepsArgs> OnSubTaskCanCreateSteps;
        event EventHandler<PumpManualPurgeGetPumpPropertiesArgs> OnSubTaskGetPumpProperties;
    }
}
