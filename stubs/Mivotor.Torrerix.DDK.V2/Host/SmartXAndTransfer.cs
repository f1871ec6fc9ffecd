// Stand-in for the editor host's Smart Startup/Shutdown model, method-transfer model and gradient plot
// (Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX, .MethodTransfer, .UserInterfaces,
// Mivotor.Common.Plotting): what the editor implementation (017) compiles against. The settings
// nodes keep their state, start from the defaults the plug-in gave (else the base method's or the
// online value, as the node asks), create steps only when chosen and enabled under chosen and enabled
// nodes of the tree, and check values against their range (the SmartX session is in
// Mivotor.Torrerix.InstrumentMethod/SmartX); the rest stays plain until a method-transfer job reaches it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Common.Symbols.Interfaces;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Ddk = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Contracts = Mivotor.Torrerix.Common.DDKPlugIn.Contracts;

namespace Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX
{
    public enum SmartXType { Startup, Shutdown, Standby }

    /// <summary>Same numbers as the DDK's SmartXMethodType.</summary>
    public enum SmartXMethodType { StartInstrument, StartMethodSet, StartAcquisition, EndMethodSet, GotoStandby }

    public enum DeviceCategory
    {
        Detector, Pump, TemperatureControl, Valve, SwitchingValve, Autosampler, AutosamplerCoolingBox,
        AutosamplerTray, DeviceSimulation, ContactClosureOutput, ContactClosureInput, Chromatography,
        AnalogIn, SwitchableAnalogIn, VCAD, Flow, Temperature, Monitoring, Sampler,
    }

    public interface ISmartXRuntime : Contracts.IRuntime
    {
        void Initialize(ISmartXDDKHost ddkHost);
        void BeginCreateMethod(SmartXMethodType methodType, SmartXDefineStageContext coContext);
        void EndCreateMethod();
        void DefineStages(IList<MethodCheckResultItem> errors);
        bool CreateSteps(IList<MethodCheckResultItem> errors, string stageName);
    }

    public interface IInitSmartXPlugIn : Contracts.IPlugIn
    {
        bool IsInitializing { get; }
        void Initialize(ISmartXPlugIn coPlugIn);
        void EndInitialize();
    }

    public interface ISmartXPlugIn
    {
        ISmartXDDKHost DDKHost { get; }
        string DriverId { get; }
        ISymbol Symbol { get; }
    }

    public class SmartXMethodChangedArgs : EventArgs
    {
    }

    public interface ISmartX
    {
        SmartXSettings Settings { get; }
    }

    public interface ICustomGradientData
    {
        IEditMethod EditMethod { get; }
        void ApplyXmlData(string xmlData);
        string GetXmlData();
        bool HasValidGradientSteps();
    }

    public interface ISmartXDDKHost
    {
        IEditMethod BaseMethod { get; }
        ISymbolTable SymbolTable { get; }
        ISmartX GetSmartX(SmartXType type);
        ICustomGradientData CreateCustomGradientData();
        IPumpDescription CreatePumpDescription(IDevice device);
        event EventHandler<SmartXMethodChangedArgs> BaseMethodChanged;
    }

    public interface ISmartXTask
    {
    }

    public interface ICommonWaitTask : ISmartXTask
    {
        void AddCompareClause(IProperty property);
        void AddCompareClause(IProperty property, string compareConstant);
        void AddCompareClause(string compareClause);
    }

    public class PumpPurgeProperties
    {
        public string PumpName { get; set; }
        public IType FlowType { get; set; }
        public double PurgeFlow { get; set; }
        public bool NeedSecondPurgeStep { get; set; }
    }

    public class PumpManualPurgeGetPumpPropertiesArgs : EventArgs
    {
        private readonly List<PumpPurgeProperties> m_Pumps = new List<PumpPurgeProperties>();

        public IEnumerable<PumpPurgeProperties> Pumps { get { return m_Pumps; } }
        public void AddPump(PumpPurgeProperties pump) { m_Pumps.Add(pump); }
    }

    public class PumpManualPurgeCanCreateStepsArgs : EventArgs
    {
        public PumpManualPurgeCanCreateStepsArgs(string id) { Id = id; }
        public string Id { get; private set; }
        public bool CanCreateSteps { get; set; }
    }

    public class PumpManualPurgeCreateStepsArgs : EventArgs
    {
        public PumpManualPurgeCreateStepsArgs(ITimeStepNode beginTimeStep, ITimeStepNode endTimeStep, string id, SmartXMethodType methodType)
        {
            BeginTimeStep = beginTimeStep;
            EndTimeStep = endTimeStep;
            Id = id;
            MethodType = methodType;
        }

        public ITimeStepNode BeginTimeStep { get; private set; }
        public ITimeStepNode EndTimeStep { get; private set; }
        public string Id { get; private set; }
        public SmartXMethodType MethodType { get; private set; }
    }

    public class CommonPumpManualPurgeTask : ISmartXTask
    {
        public event EventHandler<PumpManualPurgeCreateStepsArgs> OnSubTaskCreateSteps;
        public event EventHandler<PumpManualPurgeCanCreateStepsArgs> OnSubTaskCanCreateSteps;
        public event EventHandler<PumpManualPurgeGetPumpPropertiesArgs> OnSubTaskGetPumpProperties;

        public void RaiseCreateSteps(PumpManualPurgeCreateStepsArgs args) { OnSubTaskCreateSteps?.Invoke(this, args); }
        public void RaiseCanCreateSteps(PumpManualPurgeCanCreateStepsArgs args) { OnSubTaskCanCreateSteps?.Invoke(this, args); }
        public void RaiseGetPumpProperties(PumpManualPurgeGetPumpPropertiesArgs args) { OnSubTaskGetPumpProperties?.Invoke(this, args); }
    }

    public class SystemTaskItem
    {
        public SystemTaskItem(Ddk.SmartX.SystemTaskId id, ISmartXTask task)
        {
            Id = id;
            Task = task;
        }

        public Ddk.SmartX.SystemTaskId Id { get; private set; }
        public ISmartXTask Task { get; private set; }
    }

    public class SystemTaskCollection : List<SystemTaskItem>
    {
    }

    public class SmartXDefineStageContext
    {
        private readonly List<Tuple<string, string, MethodTime>> m_MinimumDelays = new List<Tuple<string, string, MethodTime>>();

        public SmartXDefineStageContext(IEditMethod editMethod, SystemTaskCollection systemTasks)
        {
            EditMethod = editMethod;
            SystemTasks = systemTasks;
        }

        public IEditMethod EditMethod { get; private set; }
        public SystemTaskCollection SystemTasks { get; private set; }
        public IEnumerable<Tuple<string, string, MethodTime>> MinimumDelays { get { return m_MinimumDelays; } }

        public void AddStageMinimumDelayTime(string firstStage, string secondStage, MethodTime minimumDelayTime)
        {
            m_MinimumDelays.Add(Tuple.Create(firstStage, secondStage, minimumDelayTime));
        }
    }

    public class SmartXUpdateValueArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    /// <summary>A node of the Smart Startup/Shutdown settings tree.</summary>
    public class SmartXSettingsNode
    {
        private bool m_Selected;
        private bool m_Enabled = true;

        public SmartXSettingsNode(string settingsId)
        {
            SettingsID = settingsId;
            Children = new SynchronizableCollection<SmartXSettingsNode>();
            Children.ListChanged += (sender, e) =>
            {
                if (e.ListChangedType == ListChangedType.ItemAdded)
                    Children[e.NewIndex].Parent = this;
            };
        }

        public string SettingsID { get; private set; }
        public SynchronizableCollection<SmartXSettingsNode> Children { get; private set; }
        public SmartXSettingsNode Parent { get; private set; }
        internal bool IsRoot { get; set; }
        public bool Active { get; set; }

        /// <summary>A node in the settings tree that is chosen (or not selectable) and enabled, under such nodes only.</summary>
        public bool CanCreateSteps
        {
            get { return (!Selectable || Selected) && Enabled && (IsRoot || (Parent != null && Parent.CanCreateSteps)); }
        }
        public string CompatibilitySettingsID { get; set; }
        public bool DefaultSelected { get; set; }
        public string DisplayName { get; set; }
        public string HelpText { get; set; }
        public bool IsAdvancedSetting { get; set; }
        public bool Selectable { get; set; }

        public bool Enabled
        {
            get { return m_Enabled; }
            set { if (m_Enabled != value) { m_Enabled = value; EnabledChanged?.Invoke(this, EventArgs.Empty); } }
        }

        public bool Selected
        {
            get { return m_Selected; }
            set { if (m_Selected != value) { m_Selected = value; SelectedChanged?.Invoke(this, EventArgs.Empty); } }
        }

        public event EventHandler ActiveChanged;
        public event EventHandler EnabledChanged;
        public event EventHandler SelectedChanged;
        public event EventHandler<SmartXUpdateValueArgs> OnUpdateSelected;

        public void UpdateDefaultSelected(bool selected)
        {
            DefaultSelected = selected;
            var args = new SmartXUpdateValueArgs();
            OnUpdateSelected?.Invoke(this, args);
            if (!args.Handled)
                Selected = selected;
        }

        public IEnumerable<SmartXSettingsNode> GetDepthFirstTreeEnumerable()
        {
            yield return this;
            foreach (var child in Children)
                foreach (var node in child.GetDepthFirstTreeEnumerable())
                    yield return node;
        }

        public override string ToString() { return DisplayName ?? SettingsID; }
    }

    public class SmartXDeviceNode : SmartXSettingsNode
    {
        public SmartXDeviceNode(DeviceCategory category, string driverId, string nodeId) : base(nodeId)
        {
            DeviceCategory = category;
            DriverID = driverId;
        }

        public SmartXDeviceNode(DeviceCategory category, string driverId, ISymbol deviceSymbol) : base(deviceSymbol.Path)
        {
            DeviceCategory = category;
            DriverID = driverId;
            DeviceSymbol = deviceSymbol;
        }

        public DeviceCategory DeviceCategory { get; private set; }
        public string DriverID { get; private set; }
        public ISymbol DeviceSymbol { get; private set; }
    }

    public class SmartXCategoryNode : SmartXSettingsNode
    {
        public SmartXCategoryNode(string settingsId) : base(settingsId) { }

        public string Error { get; private set; }

        public void EnableErrorHandling() { Error = string.Empty; }
    }

    public class SmartXValueNode : SmartXSettingsNode
    {
        public SmartXValueNode(string settingsId, ISymbolValue value) : base(settingsId)
        {
            Value = value;
        }

        public ISymbolValue Value { get; private set; }
        public Ddk.SmartX.ValueState ValueState { get; private set; }
        public bool IsReadyOnly { get; set; }
        public double? ValueAsDouble { get { return (Value as INumericSymbolValue)?.Value; } }
        public string ValueAsString { get { return Value == null || Value.Value == null ? null : Value.Value.ToString(); } }
        public bool ValueModifiedByUser { get { return ValueState == Ddk.SmartX.ValueState.Modified; } }
        public object CheckedValue { get; set; }
        public object UncheckedValue { get; set; }
        public object DefaultValue { get; set; }
        public event EventHandler<SmartXUpdateValueArgs> OnUpdateValue;

        public void SetDefaultValue(double value, string unit) { DefaultValue = value; }

        public void SetDefaultValueLimitToRange(object value)
        {
            var type = Value.DataType as ITypeNumeric;
            DefaultValue = type == null || value == null ? value : Math.Max(type.Minimum, Math.Min(type.Maximum, Convert.ToDouble(value)));
        }

        /// <summary>Sets the value (a number is checked against the range of its type) and tells the plug-in.</summary>
        public void UpdateValue(object value, Ddk.SmartX.ValueState newState)
        {
            var numeric = Value as INumericSymbolValue;
            var type = Value.DataType as ITypeNumeric;
            if (numeric != null && value != null && type != null)
            {
                double number = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
                if (number < type.Minimum || number > type.Maximum)
                    throw new ArgumentOutOfRangeException(null, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "{0}: {1} is outside the range {2} to {3}.", DisplayName ?? SettingsID, number, type.Minimum, type.Maximum));
            }
            if (numeric != null)
                numeric.Value = value == null ? (double?)null : Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
            var text = Value as IStringSymbolValue;
            if (text != null)
                text.Value = value == null ? null : value.ToString();
            ValueState = newState;
            OnUpdateValue?.Invoke(this, new SmartXUpdateValueArgs());
        }
    }

    public class SmartXParameterNode : SmartXValueNode
    {
        public SmartXParameterNode(string settingsId, IType type, object defaultValue)
            : base(settingsId, type is ITypeString
                ? (ISymbolValue)new Mivotor.Torrerix.Common.Symbols.Implementation.StringPropertySymbolValue(type, true)
                : new Mivotor.Torrerix.Common.Symbols.Implementation.NumericPropertySymbolValue(type, true))
        {
            DefaultValue = defaultValue;
        }
    }

    /// <summary>The error a plug-in put on a settings value (shown beside the value).</summary>
    public interface ISymbolValueError
    {
        string ErrorText { get; set; }
    }

    public class SmartXPropertyNode : SmartXValueNode
    {
        public SmartXPropertyNode(string settingsId, IProperty property, object defaultValue)
            : base(settingsId, property is IStringProperty && !(property is INumericProperty)
                ? (ISymbolValue)new Mivotor.Torrerix.Common.Symbols.Implementation.StringPropertySymbolValue(property.DataType, true)
                : new Mivotor.Torrerix.Common.Symbols.Implementation.NumericPropertySymbolValue(property.DataType, true))
        {
            Property = property;
            DefaultValue = defaultValue;
        }

        public IProperty Property { get; set; }
        public bool UseMethodValue { get; set; }
        public bool UseOnlineValue { get; set; }
        public event EventHandler<SmartXUpdateValueArgs> ReadFromMethod;

        /// <summary>The value the node starts from: its default, else the base method's value (UseMethodValue) or the property's online value (UseOnlineValue).</summary>
        public object InitialValue(Func<IProperty, object> methodValue)
        {
            object value = DefaultValue;
            if (value == null && UseMethodValue && methodValue != null)
                value = methodValue(Property);
            if (value == null && UseOnlineValue)
                value = Property is INumericProperty ? (object)((INumericProperty)Property).Value : (Property as IStringProperty)?.Value;
            return value;
        }
    }

    public class SmartXCustomSettingsNode : SmartXSettingsNode
    {
        public SmartXCustomSettingsNode(string settingsId) : base(settingsId) { }

        public bool CustomDataModified { get; set; }
        public bool IsInitializing { get; set; }
        public string XmlCustomData { get; set; }
        public event EventHandler LaunchCustomDialog;
        public event HandledEventHandler ResetToDefault;
    }

    /// <summary>Of the controlled nodes at most one is selected: selecting one deselects the others.</summary>
    public class SingleSelectionGroup
    {
        private readonly List<SmartXSettingsNode> m_Nodes;

        public SingleSelectionGroup(IEnumerable<SmartXSettingsNode> nodes, SmartXSettingsNode selectedNode)
        {
            m_Nodes = nodes.ToList();
            foreach (var node in m_Nodes)
            {
                node.Selected = node == selectedNode;
                node.SelectedChanged += OnSelectedChanged;
            }
        }

        private void OnSelectedChanged(object sender, EventArgs e)
        {
            if (!((SmartXSettingsNode)sender).Selected)
                return;
            foreach (var node in m_Nodes.Where(n => n != sender))
                node.Selected = false;
        }
    }

    public class SmartXSettings
    {
        public SmartXSettings()
        {
            RootNode = new SmartXSettingsNode("Root") { IsRoot = true };
        }

        public SmartXSettingsNode RootNode { get; private set; }

        /// <summary>A registered device takes part in the method unless the user leaves it out.</summary>
        public void AddDevice(SmartXDeviceNode node)
        {
            node.Selectable = true;
            node.DefaultSelected = true;
            RootNode.Children.Add(node);
        }

        /// <summary>Starts the settings from their defaults: selections and values as the plug-in gave them.</summary>
        public void ApplyDefaults()
        {
            ApplyDefaults(null);
        }

        /// <summary>As ApplyDefaults; a value node the user has not set takes its default, else the value methodValue gives
        /// for its property (the base method's) or the online value, as the node asks.</summary>
        public void ApplyDefaults(Func<IProperty, object> methodValue)
        {
            foreach (SmartXSettingsNode node in RootNode.GetDepthFirstTreeEnumerable())
            {
                if (node.Selectable)
                    node.Selected = node.DefaultSelected;
                var valueNode = node as SmartXValueNode;
                if (valueNode == null || valueNode.ValueModifiedByUser)
                    continue;
                var propertyNode = node as SmartXPropertyNode;
                object value = propertyNode != null ? propertyNode.InitialValue(methodValue) : valueNode.DefaultValue;
                if (value != null)
                    valueNode.UpdateValue(value, Ddk.SmartX.ValueState.Default);
            }
        }
    }
}

namespace Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodTransfer
{
    public enum TranslationCapability { None, Download, Upload }
    public enum ModuleMatchLevel { NoMatch, LimitedMatch, GoodMatch, PerfectMatch }
    public enum PlugInResolvingCapability { None, Limited, Full }

    public interface IMethodTransferAction
    {
        string Description { get; }
    }

    public interface IMethodTransferActionCollection : IList<IMethodTransferAction>
    {
        void AddPropertyStepAction(INumericProperty property, double? value, string description);
        void AddPropertyStepAction(string stageName, MethodTime time, INumericProperty property, double? value, string description);
        void AddPropertyStepAction(IStringProperty property, string value, string description);
        void AddPropertyStepAction(string stageName, MethodTime time, IStringProperty property, string value, string description);
    }

    public class MethodTransferMessage
    {
        public MethodTransferMessage(string ownerName, Mivotor.Torrerix.DDK.V2.Symbols.AuditLevel auditLevel, string message)
        {
            OwnerName = ownerName;
            AuditLevel = auditLevel;
            Message = message;
        }

        public string OwnerName { get; private set; }
        public Mivotor.Torrerix.DDK.V2.Symbols.AuditLevel AuditLevel { get; private set; }
        public string Message { get; private set; }
    }

    public interface IMethodTransferMessageCollection : IEnumerable<MethodTransferMessage>
    {
        void AddMessage(string ownerName, Mivotor.Torrerix.DDK.V2.Symbols.AuditLevel auditLevel, string message);
        bool Remove(MethodTransferMessage message);
    }

    public interface IDeviceNameMappingAccess
    {
        string DefaultTargetDevicePath(string sourceDevicePath);
    }

    public interface IMethodTransferPage : IDeviceNameMappingAccess
    {
        string Title { get; set; }
        string Description { get; set; }
        bool Visible { get; set; }
        string SourceDevicePath { get; }
        IMethodTransferActionCollection StoredActions { get; }
        IMethodTransferMessageCollection Messages { get; }
        event EventHandler PageInitialize;
        event EventHandler PageEnterEvent;
        event EventHandler<PageValidationArgs> PageValidationEvent;
        event EventHandler<PageLeaveArgs> PageLeaveEvent;
        event EventHandler<HandledEventArgs> ShowHelp;
    }

    public class QueryTranslationCapabilitiesEventArgs : EventArgs
    {
        public QueryTranslationCapabilitiesEventArgs(string sourceDriverID) { SourceDriverID = sourceDriverID; }
        public string SourceDriverID { get; private set; }
        public TranslationCapability Result { get; set; }
    }

    public class QueryTargetDeviceEventArgs : EventArgs
    {
        public QueryTargetDeviceEventArgs(string sourceDriverID, ISymbol sourceDevice, string targetParentDevicePath)
        {
            SourceDriverID = sourceDriverID;
            SourceDevice = sourceDevice;
            TargetParentDevicePath = targetParentDevicePath;
            MatchingTargetDevicePaths = new List<string>();
        }

        public string SourceDriverID { get; private set; }
        public ISymbol SourceDevice { get; private set; }
        public string TargetParentDevicePath { get; private set; }
        public ModuleMatchLevel MatchLevel { get; set; }
        /// <summary>The target device the source device goes to by default (empty: none).</summary>
        public string DefaultTargetDevicePath { get; set; }
        public IList<string> MatchingTargetDevicePaths { get; private set; }
        public string IncompatibilityWarning { get; set; }
    }

    public class TranslateSymbolEventArgs : EventArgs
    {
        public TranslateSymbolEventArgs(string sourceDriverID, ISymbol sourceSymbol, string mappedTargetDevicePath)
        {
            SourceDriverID = sourceDriverID;
            SourceSymbol = sourceSymbol;
            MappedTargetDevicePath = mappedTargetDevicePath;
        }

        public string SourceDriverID { get; private set; }
        public ISymbol SourceSymbol { get; private set; }
        public string MappedTargetDevicePath { get; private set; }
        public string TargetSymbolPath { get; set; }
    }

    public class CreateDevicePageEventArgs : EventArgs
    {
        public CreateDevicePageEventArgs(string sourceDriverID, IMethodTransferPage hostPage)
        {
            SourceDriverID = sourceDriverID;
            HostPage = hostPage;
        }

        public string SourceDriverID { get; private set; }
        public IMethodTransferPage HostPage { get; private set; }
        public UserControl PageControl { get; set; }
        public int PageOrder { get; set; }
    }

    public class CollectActionsAndMessagesEventArgs : EventArgs
    {
        public CollectActionsAndMessagesEventArgs(string sourceDriverID, string sourceDevicePath, IDeviceNameMappingAccess deviceNameMapping,
            IMethodTransferActionCollection storedActions, IMethodTransferMessageCollection messages)
        {
            SourceDriverID = sourceDriverID;
            SourceDevicePath = sourceDevicePath;
            DeviceNameMapping = deviceNameMapping;
            StoredActions = storedActions;
            Messages = messages;
        }

        public string SourceDriverID { get; private set; }
        public string SourceDevicePath { get; private set; }
        public IDeviceNameMappingAccess DeviceNameMapping { get; private set; }
        public IMethodTransferActionCollection StoredActions { get; private set; }
        public IMethodTransferMessageCollection Messages { get; private set; }
    }

    public class ExecuteActionEventArgs : EventArgs
    {
        public ExecuteActionEventArgs(IMethodTransferAction action, IEditorComponent component)
        {
            Action = action;
            Component = component;
        }

        public IMethodTransferAction Action { get; private set; }
        public IEditorComponent Component { get; private set; }
        public bool Failed { get; set; }
        public string Error { get; set; }
    }

    public class QueryResolveDataBlockEventArgs : EventArgs
    {
        public QueryResolveDataBlockEventArgs(DataBlocks.IPlugInDataBlock dataBlock) { DataBlock = dataBlock; }
        public DataBlocks.IPlugInDataBlock DataBlock { get; private set; }
        public PlugInResolvingCapability QueryResolveDataBlockResult { get; set; }
    }

    public class ResolveDataBlockEventArgs : EventArgs
    {
        public ResolveDataBlockEventArgs(DataBlocks.IPlugInDataBlock dataBlock) { DataBlock = dataBlock; }
        public DataBlocks.IPlugInDataBlock DataBlock { get; private set; }
        public string ErrorMessage { get; set; }
        public bool Succeeded { get; set; }
    }

    public interface IMethodTransferInfo
    {
        event EventHandler<QueryTranslationCapabilitiesEventArgs> OnQueryTranslationCapabilities;
        event EventHandler<QueryTargetDeviceEventArgs> OnQueryTargetDevice;
        event EventHandler<TranslateSymbolEventArgs> OnTranslateSymbol;
        event EventHandler<CreateDevicePageEventArgs> OnCreateDevicePage;
        event EventHandler<CollectActionsAndMessagesEventArgs> OnCollectActionsAndMessages;
        event EventHandler<ExecuteActionEventArgs> OnExecuteTransferAction;
        event EventHandler<QueryResolveDataBlockEventArgs> OnQueryResolveDataBlock;
        event EventHandler<ResolveDataBlockEventArgs> OnResolveDataBlock;
    }
}

// Mivotor.Common.Plotting (Range, Model.PlotModel, Controllers.EventDispatcher): lib/Mivotor.Common.Plotting.

namespace Mivotor.Torrerix.InstrumentMethod.UserInterfaces
{
    public interface IScalarPositionModel : INotifyPropertyChanged
    {
        double Position { get; set; }
        Mivotor.Common.Plotting.Range Limits { get; }
    }

    // GradientPlot: Host/GradientPlot.cs.
}

namespace Mivotor.Torrerix.Common.Components.Factory
{
    /// <summary>Named by a using directive of the editor implementation; nothing of it is used.</summary>
    public static class ComponentFactoryNamespace { }
}

namespace Mivotor.Torrerix.Common.CommonTypes.Interfaces
{
    /// <summary>Named by a using directive of the editor implementation; nothing of it is used.</summary>
    public static class CommonTypesNamespace { }
}

namespace Mivotor.DDK.InstrumentMethodInterfaces
{
    /// <summary>Named by a using directive of the editor implementation; nothing of it is used.</summary>
    public static class InstrumentMethodInterfacesNamespace { }
}

namespace Mivotor.DDK.InstrumentMethodInterfaces.Editor
{
    /// <summary>Named by a using directive of the editor implementation; nothing of it is used.</summary>
    public static class EditorNamespace { }
}
