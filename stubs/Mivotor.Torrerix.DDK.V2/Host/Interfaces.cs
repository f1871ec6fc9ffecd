// Stand-in for the editor host's internal model (Mivotor.Torrerix.InstrumentMethod.Interfaces*): the
// interfaces through which the host hands its instrument method, device models, pages, components and
// chromatography-system subsystems to the DDK V2 editor implementation (017). The in-memory
// implementation of them is the Mivotor.Torrerix.InstrumentMethod stand-in project.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Common.Symbols.Interfaces;
using Ddk = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Contracts = Mivotor.Torrerix.Common.DDKPlugIn.Contracts;

namespace Mivotor.Torrerix.InstrumentMethod.Interfaces
{
    #region Runtime, host, plug-in

    public interface IEditorRuntime : Contracts.IRuntime, IDisposable
    {
        void Initialize(IDDKHost environment);
    }

    /// <summary>What the editor hands to the DDK runtime: the method being edited and the system model.</summary>
    public interface IDDKHost
    {
        IEditMethod EditMethod { get; }
        IChromatographySystem System { get; }
    }

    public interface IInitEditorPlugIn : Contracts.IPlugIn
    {
        void Initialize(IEditorPlugIn properties);
        bool SupportsPlugInInfo { get; }
        void InitializePlugInInfo(IEditorPlugInInfo info);
        void Unloading();
        void EndInitialize();
    }

    /// <summary>What the host knows of one loaded plug-in: its driver, its device symbol, its models.</summary>
    public interface IEditorPlugIn
    {
        string DriverID { get; }
        ISymbol Symbol { get; }
        IDeviceModelCollection DeviceModels { get; }
        Editor.IDDKInstrumentConnection DDKInstrumentConnection { get; }
    }

    public interface IEditorPlugInInfo
    {
        string DriverID { get; }
        ISymbol Symbol { get; }
        IEditMethod EditMethod { get; }
        DataBlocks.IPlugInData PlugInData { get; }
        MethodTransfer.IMethodTransferInfo MethodTransferInfo { get; }
    }

    public class DDKRuntimeException : Exception
    {
        public DDKRuntimeException(string message, Exception inner) : base(message, inner) { }
    }

    public class MethodCheckResultItem
    {
        public MethodCheckResultItem(string deviceName, string symbolPath, string message)
        {
            DeviceName = deviceName;
            SymbolPath = symbolPath;
            Message = message;
        }

        public string DeviceName { get; private set; }
        public string SymbolPath { get; private set; }
        public string Message { get; private set; }
    }

    #endregion

    #region Collections

    public interface IReadOnlySynchronizableCollection<T> : IEnumerable<T>
    {
        int Count { get; }
        T this[int index] { get; }
        event ListChangedEventHandler ListChanged;
    }

    public interface ISynchronizableCollection<T> : IReadOnlySynchronizableCollection<T>
    {
        void Add(T item);
    }

    /// <summary>A list that reports additions and removals by ListChanged, as the DDK wrappers expect.</summary>
    public class SynchronizableCollection<T> : ISynchronizableCollection<T>
    {
        private readonly List<T> m_Items = new List<T>();

        public int Count { get { return m_Items.Count; } }
        public T this[int index] { get { return m_Items[index]; } }
        public event ListChangedEventHandler ListChanged;

        public void Add(T item)
        {
            m_Items.Add(item);
            ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemAdded, m_Items.Count - 1));
        }

        public bool Remove(T item)
        {
            int index = m_Items.IndexOf(item);
            if (index < 0)
                return false;
            m_Items.RemoveAt(index);
            ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
            return true;
        }

        public IEnumerator<T> GetEnumerator() { return m_Items.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return m_Items.GetEnumerator(); }
    }

    #endregion

    #region Device models, views, pages, components

    public interface IDeviceModelCollection : ISynchronizableCollection<IDeviceModel>
    {
        IDeviceModel CreateDeviceModel(ISymbol symbol, Icon defaultDeviceIcon);
    }

    public interface IDeviceModel
    {
        IEditorComponent Component { get; }
        string DeviceName { get; set; }
        string DeviceType { get; set; }
        IPage CreatePage(UserControl control, string caption, ISymbol symbol);
        IPage CreatePage(UserControl control, string caption, ISymbol symbol, string componentName);
        IEditorDeviceViewCollection EditorDeviceViews { get; }
        IWizardPageCollection WizardPages { get; }
    }

    public interface IEditorDeviceViewCollection : ISynchronizableCollection<IEditorDeviceView>
    {
        IEditorDeviceView CreateEditorView(Ddk.EditorViewOrder order);
    }

    public interface IEditorDeviceView
    {
        Icon DeviceIcon { get; set; }
        IEditorPageCollection Pages { get; }
        IPage DefaultPage { get; set; }
    }

    public interface IEditorPageCollection : ISynchronizableCollection<IPage>
    {
    }

    public interface IWizardPageCollection : ISynchronizableCollection<IPage>
    {
    }

    /// <summary>Position of a page in the wizard; plug-in orders and system orders share one number line.</summary>
    public struct WizardPageOrder : IComparable<WizardPageOrder>
    {
        public WizardPageOrder(int value)
        {
            Value = value;
        }

        public int Value { get; private set; }

        public static WizardPageOrder FirstPage { get { return new WizardPageOrder((int)Ddk.Extensions.SystemWizardPageOrder.FirstPage); } }
        public static WizardPageOrder BeforeSystemSettingsPage { get { return new WizardPageOrder((int)Ddk.Extensions.SystemWizardPageOrder.BeforeSystemSettingsPage); } }
        public static WizardPageOrder AfterSystemSettingsPage { get { return new WizardPageOrder((int)Ddk.Extensions.SystemWizardPageOrder.AfterSystemSettingsPage); } }
        public static WizardPageOrder AfterInitialFunctionalConditionsPage { get { return new WizardPageOrder((int)Ddk.Extensions.SystemWizardPageOrder.AfterInitialFunctionalConditionsPage); } }
        public static WizardPageOrder LastPage { get { return new WizardPageOrder((int)Ddk.Extensions.SystemWizardPageOrder.LastPage); } }

        public static implicit operator WizardPageOrder(Ddk.WizardPageOrder order) { return new WizardPageOrder((int)order); }
        public static explicit operator WizardPageOrder(Ddk.Extensions.SystemWizardPageOrder order) { return new WizardPageOrder((int)order); }

        public int CompareTo(WizardPageOrder other) { return Value.CompareTo(other.Value); }
        public override string ToString() { return Value.ToString(); }
    }

    public enum ClipboardOperation
    {
        Cut = 0,
        Copy = 1,
        Paste = 2,
    }

    public class RequestClipboardOperationEventArgs : EventArgs
    {
        public RequestClipboardOperationEventArgs(ClipboardOperation operation)
        {
            Operation = operation;
        }

        public ClipboardOperation Operation { get; private set; }
        public bool Handled { get; set; }
    }

    public class PageHelpRequestArgs : EventArgs
    {
        public Mivotor.Torrerix.Help.HelpTopicId TopicId { get; set; }
    }

    /// <summary>The path of an object of the editor (device, page) as the host names it in messages.</summary>
    public class ObjectPath
    {
        private readonly string m_Path;

        public ObjectPath(string path)
        {
            m_Path = path;
        }

        public string CreatePath() { return m_Path; }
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
        WizardPageOrder WizardPageOrder { get; set; }
        ObjectPath CreateObjectPath();
        event EventHandler PageInitialize;
        event EventHandler<PageHelpRequestArgs> PageHelpRequested;
        event EventHandler<RequestClipboardOperationEventArgs> OnRequestClipboardOperation;
    }

    public class PageEnterArgs : EventArgs
    {
        public PageEnterArgs(Ddk.PageEventContext context, bool isUndoRedoContext)
        {
            Context = context;
            IsUndoRedoContext = isUndoRedoContext;
        }

        public Ddk.PageEventContext Context { get; private set; }
        public bool IsUndoRedoContext { get; private set; }
    }

    public class PageLeaveArgs : EventArgs
    {
        public PageLeaveArgs(Ddk.PageEventContext context)
        {
            Context = context;
        }

        public Ddk.PageEventContext Context { get; private set; }
    }

    public class PageValidationArgs : EventArgs
    {
        public PageValidationArgs(Ddk.PageEventContext context)
        {
            Context = context;
        }

        public Ddk.PageEventContext Context { get; private set; }
        public bool Failed { get; private set; }
        public string ErrorMessage { get; private set; }
        public Control Control { get; private set; }

        public void Fail(string errorMessage, Control control)
        {
            Failed = true;
            ErrorMessage = errorMessage;
            Control = control;
        }
    }

    public class ActiveChangedEventArgs : EventArgs
    {
        public ActiveChangedEventArgs(bool updateScript)
        {
            UpdateScript = updateScript;
        }

        public bool UpdateScript { get; private set; }
    }

    public class UndoApplyObjectStateArgs : EventArgs
    {
        public UndoApplyObjectStateArgs(object objectState)
        {
            ObjectState = objectState;
        }

        public object ObjectState { get; private set; }
    }

    public class UndoRecordObjectStateArgs : EventArgs
    {
        public object ObjectState { get; set; }
    }

    public interface IEditorComponent
    {
        int ObjectId { get; }
        string AssociatedDriverId { get; }
        IComponentCollection Children { get; }
        ISymbol Symbol { get; }
        string Name { get; }
        IEditorComponent Parent { get; }
        IEditorComponent CreateComponent(ISymbol symbol, string name);
        IEditorComponent CreateComponent(ISymbol symbol);
        bool? Enabled { get; set; }
        bool? IsActive { get; }
        void SetEnabled(bool enabled, bool updateScript);
        event EventHandler<EventArgs> DeviceViewSessionEnterEvent;
        event EventHandler<EventArgs> DeviceViewSessionLeaveEvent;
        event EventHandler<PageEnterArgs> PageEnterEvent;
        event EventHandler<PageLeaveArgs> PageLeaveEvent;
        event EventHandler<PageValidationArgs> PageValidationEvent;
        event EventHandler<ActiveChangedEventArgs> IsActiveChanged;
        event EventHandler EnabledChanged;
        event EventHandler<UndoApplyObjectStateArgs> UndoApplyObjectState;
        event EventHandler<UndoRecordObjectStateArgs> UndoRecordObjectState;
    }

    public interface IComponentCollection : IEnumerable<IEditorComponent>
    {
        void Add(IEditorComponent component);
        void Remove(IEditorComponent component);
        IEditorComponent this[string name] { get; }
    }

    #endregion

    #region Edit method and syntax tree

    /// <summary>How the method is edited; the DDK's EditMode has the same numbers.</summary>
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
        EditStepsMode = 10,
        SharedGradientMode = 11,
        DeviceView = 12,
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

    public enum SyntaxNodeEditContext
    {
        None = 0,
        User = 1,
    }

    public interface IPlugInBlobData
    {
        void SetBlobData(string id, byte[] data);
        byte[] GetBlobData(string id);
        bool RemoveBlobData(string id);
    }

    public interface IMethodRuntimeEditor
    {
        event EventHandler MinimumRunTimeChanged;
        MethodTime MinimumRunTime { get; }
        MethodTime CurrentRunTime { get; set; }
        bool AllowRemoveExistingTimeSteps { get; set; }
    }

    public interface IFluidicsInformation
    {
        bool HasConnection(IDevice fromDevice, IDevice toDevice);
    }

    public class CommonPlugInDataKey
    {
        public CommonPlugInDataKey(string driverId, string key)
        {
            DriverId = driverId;
            Key = key;
        }

        public string DriverId { get; private set; }
        public string Key { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as CommonPlugInDataKey;
            return other != null && other.DriverId == DriverId && other.Key == Key;
        }

        public override int GetHashCode() { return (DriverId ?? string.Empty).GetHashCode() ^ (Key ?? string.Empty).GetHashCode(); }
    }

    public interface ICommonPlugInData
    {
        bool ContainsData(CommonPlugInDataKey key);
        void SetData(CommonPlugInDataKey key, object data);
        bool TryGetData(CommonPlugInDataKey key, ref object data);
    }

    /// <summary>The method being edited, as the editor session sees it.</summary>
    public interface IEditMethod
    {
        IMethod Method { get; }
        ISymbolTable SymbolTable { get; }
        EditMode Mode { get; }
        SyntaxNodeEditContext EditContext { get; }
        bool IsDeviceViewSessionOpen { get; }
        IEditorComponent RootComponent { get; }
        IMethodRuntimeEditor RuntimeEditor { get; }
        DataBlocks.IPlugInDataBlocks PlugInDataBlocks { get; }
        IPlugInBlobData PlugInBlobData { get; }
        ICommonPlugInData CommonPlugInData { get; }
        IFluidicsInformation FluidicsInformation { get; }
        Uri ParentLocation { get; }
        string GetDDKHostLocation();
        void SessionEnter();
        void SessionLeave();
        ITimeStepNode GetOrCreateTimeStepNode(string firstStage, string lastStage, string startupMaxStage, string shutdownMinStage, MethodTime time);
        void CleanupEmptyTimeStepsInStage(IStageNode stage);
        ISymbolStepNodeLink CreateStepLink(ISymbol symbol, IEditorComponent component, string stageName, Ddk.StepLinkPosition position, string identifier);
        event EventHandler<EventArgs> SessionEnterEvent;
        event EventHandler<ComponentModel.MethodValidationEventArgs> MethodValidationEvent;
        event EventHandler<EventArgs> MethodSavingEvent;
    }

    public enum SeparationMethodStage
    {
        StartupMin = 0,
        StartupMax = 1,
        ShutdownMin = 2,
    }

    public enum Severity
    {
        Information = 0,
        Warning = 1,
        Error = 2,
    }

    public enum NodeType
    {
        Method,
        Stage,
        TimeStep,
        PropertyStep,
        CommandStep,
        Comment,
        IfBlock,
        If,
        Else,
        WhileBlock,
    }

    public enum SyntaxNodeListModificationType
    {
        Added,
        Inserted,
        Removing,
        Removed,
    }

    public enum SyntaxNodeProperty
    {
        Time,
        RelativeTime,
        Value,
    }

    public class SyntaxTreeModificationEventArgs : EventArgs
    {
        public SyntaxTreeModificationEventArgs(ISyntaxNode parent, ISyntaxNode item, int index, SyntaxNodeListModificationType modificationType)
        {
            Parent = parent;
            Item = item;
            Index = index;
            ModificationType = modificationType;
        }

        public ISyntaxNode Parent { get; private set; }
        public ISyntaxNode Item { get; private set; }
        public int Index { get; private set; }
        public SyntaxNodeListModificationType ModificationType { get; private set; }
    }

    public class SyntaxNodeModificationEventArgs : EventArgs
    {
        public SyntaxNodeModificationEventArgs(ISyntaxNode node, SyntaxNodeProperty property, object oldValue, object newValue)
        {
            Node = node;
            Property = property;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public ISyntaxNode Node { get; private set; }
        public SyntaxNodeProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public static class SyntaxNodeFilters
    {
        public static bool IsStageNode(ISyntaxNode node) { return node is IStageNode; }
    }

    public interface ISyntaxNode
    {
        NodeType NodeType { get; }
        ISyntaxNode Parent { get; }
        ISyntaxNodeCollection Children { get; }
        ISyntaxNode Previous { get; }
        ISyntaxNode NextNode(Func<ISyntaxNode, bool> filter);
        bool Removed { get; }
        void Remove();
    }

    public interface ISyntaxNodeCollection : IEnumerable<ISyntaxNode>
    {
        int Count { get; }
        ISyntaxNode this[int index] { get; }
        int IndexOf(ISyntaxNode node);
        void Add(ISyntaxNode node);
        void Insert(ISyntaxNode node, ISyntaxNode before);
        event EventHandler<SyntaxTreeModificationEventArgs> ListChanged;
    }

    public class StageDefinition
    {
        public StageDefinition(string name, string displayName, int ordinalNumber, bool isTimeTableSection)
        {
            Name = name;
            DisplayName = displayName;
            OrdinalNumber = ordinalNumber;
            IsTimeTableSection = isTimeTableSection;
        }

        public string Name { get; private set; }
        public string DisplayName { get; private set; }
        public int OrdinalNumber { get; private set; }
        public bool IsTimeTableSection { get; private set; }
    }

    /// <summary>The stages a method may hold, in their order; Origin is the stage where the run starts.</summary>
    public class StageSequenceDefinition
    {
        private readonly List<StageDefinition> m_Stages;

        public StageSequenceDefinition(IEnumerable<StageDefinition> stages, string originStageName)
        {
            m_Stages = new List<StageDefinition>(stages);
            Origin = Find(originStageName);
        }

        public IEnumerable<StageDefinition> Stages { get { return m_Stages; } }
        public StageDefinition Origin { get; private set; }

        public StageDefinition Find(string stageName)
        {
            return m_Stages.Find(s => s.Name == stageName);
        }
    }

    public class InsertTimeStepValidationResult
    {
        public InsertTimeStepValidationResult(string error)
        {
            Error = error;
        }

        public string Error { get; private set; }

        public Exception GetException(bool checkTime, bool checkPosition, bool checkDuplicates)
        {
            return Error == null ? null : new ArgumentException(Error);
        }
    }

    public interface IMethodRuntimeInfo
    {
        MethodTimeRange TimeTableRange { get; }
    }

    public interface IRuleVerifier
    {
        IList<Mivotor.Torrerix.Common.InstrumentMethod.Rules.IRule> Rules { get; }
    }

    public interface IConstraintVerifier
    {
        IRuleVerifier RootVerifier { get; }
    }

    public interface IMethod : INotifyPropertyChanged
    {
        ISyntaxNodeCollection Children { get; }
        bool Modified { get; set; }
        StageSequenceDefinition StageSequenceDefinition { get; }
        IMethodData MethodData { get; }
        IConstraintVerifier ConstraintVerifier { get; }
        ISymbolStepNode CreateSymbolStep(ISymbol symbol);
        IStageNode CreateAndInsertStage(string stageName, SyntaxNodeEditContext editContext);
        IStageNode GetStage(string stageName, bool createIfNotFound, SyntaxNodeEditContext editContext);
        ICommentNode CreateComment();
        ISyntaxNode CreateConditional(NodeType nodeType);
        IIfBlockNode CreateIfBlock();
        IMethodRuntimeInfo GetRunTimeInfo();
        event EventHandler<SyntaxNodeModificationEventArgs> SyntaxNodeModified;
        event EventHandler<SyntaxTreeModificationEventArgs> SyntaxNodeListModified;
    }

    public interface IStageNode : ISyntaxNode
    {
        StageDefinition Definition { get; }
        MethodTime Time { get; set; }
        MethodTime Duration { get; }
        ITimeStepNode GetOrCreateTimeStepNode(MethodTime time, bool relative, SyntaxNodeEditContext editContext);
        ITimeStepNode CreateAndInsertTimeStepNode(MethodTime time, int index, bool relative, SyntaxNodeEditContext editContext);
        InsertTimeStepValidationResult CanCreateAndInsertTimeStepNode(MethodTime time, int index);
    }

    public interface ITimeStepNode : ISyntaxNode
    {
        MethodTime Time { get; }
        MethodTime RelativeTime { get; }
    }

    public interface IEditorData
    {
        /// <summary>The editor's protection of a step; the host stores it without interpreting it.</summary>
        dynamic Protection { get; set; }
    }

    public class DialogEditorData
    {
        public DialogEditorData(string driverId)
        {
            DriverId = driverId;
        }

        public string DriverId { get; private set; }
        public XmlNode PlugInData { get; set; }
    }

    public interface IStepData
    {
        DialogEditorData DialogEditorData { get; }
        IEditorData ScriptEditorData { get; }
        void CreateDialogEditorData(string driverId);
        IEditorData GetOrCreateScriptEditorData();
    }

    public interface ISymbolStepNode : ISyntaxNode
    {
        ISymbol Symbol { get; }
        IStepData StepData { get; }
    }

    public interface IValueExpression
    {
        string ErrorMessage { get; }
        string Format(Ddk.ExpressionFormatOptions options);
        bool IsValid { get; }
        void Parse(string expression, Ddk.ExpressionParseOptions options);
        Mivotor.Torrerix.Common.Symbols.Expressions.ExpressionException Validate(string expression, Ddk.ExpressionParseOptions options);
        double? ValueAsConstantDouble { get; set; }
        string ValueAsConstantString { get; set; }
    }

    public interface IParameterListExpression
    {
        string ErrorMessage { get; }
        string Format(bool localized);
        bool IsValid { get; }
        void Parse(string expression, Mivotor.Torrerix.Common.Symbols.Expressions.ParameterListParseOptions options);
        Mivotor.Torrerix.Common.Symbols.Expressions.ExpressionException Validate(string expression, Mivotor.Torrerix.Common.Symbols.Expressions.ParameterListParseOptions options);
    }

    public interface IConditionExpression
    {
        string Text { get; }
        void Parse(string expression, Mivotor.Torrerix.Common.Symbols.Expressions.ExpressionParseOptions options);
    }

    public interface IPropertyStepNode : ISymbolStepNode
    {
        IValueExpression ValueExpression { get; }
        ISymbolValue CreateSymbolValue(bool asDefine);
    }

    public interface ICommandStepParameter : INotifyPropertyChanged
    {
        ISymbol Symbol { get; }
        string BindingValue { get; set; }
        ISymbolValue SymbolValue { get; }
        IValueExpression Expression { get; }
    }

    public interface ICommandStepParameterCollection : IEnumerable<ICommandStepParameter>
    {
        int Count { get; }
    }

    public interface ICommandStepNode : ISymbolStepNode
    {
        ICommandStepParameterCollection StepParameters { get; }
        IParameterListExpression ParameterListExpression { get; }
    }

    public interface ICommentNode : ISyntaxNode
    {
        string Comment { get; set; }
    }

    public interface IIfBlockNode : ISyntaxNode { }

    public interface IIfNode : ISyntaxNode { IConditionExpression ConditionExpression { get; } }

    public interface IElseNode : ISyntaxNode { }

    public interface IWhileNode : ISyntaxNode { IConditionExpression ConditionExpression { get; } }

    public interface ISymbolStepNodeLink
    {
        bool ApplyPropertyDefaultValueOnCreation { get; set; }
        IEditorComponent Component { get; }
        ISymbolStepNode ConnectedNode { get; }
        Ddk.StepLinkPosition Position { get; }
        event EventHandler NodeConnected;
        event EventHandler NodeDisconnecting;
    }

    #endregion

    #region Method data

    public interface IMethodData : IEnumerable<MethodData.IMethodDataBlock>
    {
        void SetData(FormattedData.IFormattableMethodDataBlock block);
        void RemoveData(MethodData.IMethodDataBlock block);
        FormattedData.IFormattablePlugInDataBlock CreateFormattablePlugInDataBlock(string formatTypeId, string typeShortDisplayName, string typeLongDisplayName, string symbolName, string formattedXmlData);
    }

    #endregion

    #region Chromatography system
    public enum DetectorChannelType { Signal = 0, Diagnostic = 1 }
    public enum DetectorSelection { NotSelected = 0, Selected = 1 }
    public enum AcquisitionControl { Internal = 0, External = 1 }


    public interface IChromatographySystem
    {
        IDataAcquisition DataAcquisition { get; }
        IInjectorSubsystem InjectorSubsystem { get; }
        IPumpSubsystem PumpSubsystem { get; }
    }

    public class DeviceSelectionChangeArgs : EventArgs
    {
        public DeviceSelectionChangeArgs(Ddk.DeviceSelectionChangeContext context)
        {
            Context = context;
        }

        public Ddk.DeviceSelectionChangeContext Context { get; private set; }
    }

    public class InjectorSelectionChangeArgs : DeviceSelectionChangeArgs
    {
        public InjectorSelectionChangeArgs(Ddk.DeviceSelectionChangeContext context) : base(context) { }
    }

    public class DetectorSelectionChangedArgs : DeviceSelectionChangeArgs
    {
        public DetectorSelectionChangedArgs(Ddk.DeviceSelectionChangeContext context) : base(context) { }
    }

    public interface IInjectorSubsystem
    {
        IInjectorDeviceCollection InjectorDevices { get; }
        IReadyForInjectDeviceCollection ReadyForInjectDevices { get; }
    }

    public interface IInjectorDevice
    {
        ISymbol Symbol { get; }
        bool Selected { get; }
        event EventHandler<DeviceSelectionChangeArgs> OnApplyDeviceSelection;
    }

    public interface IInjectorDeviceCollection : ISynchronizableCollection<IInjectorDevice>
    {
        IInjectorDevice CreateInjectorDevice(ISymbol symbol);
        int SelectedInjectorIndex { get; set; }
        event EventHandler<EventArgs> InjectorSelectionChanged;
        event EventHandler<InjectorSelectionChangeArgs> OnApplyInjectorSelection;
    }

    public interface IReadyForInjectDevice
    {
        ISymbol Symbol { get; }
        INumericProperty ReadyProperty { get; }
    }

    public interface IReadyForInjectDeviceCollection : ISynchronizableCollection<IReadyForInjectDevice>
    {
        IReadyForInjectDevice CreateReadyForInjectDevice(ISymbol symbol);
        IReadyForInjectDevice CreateReadyForInjectDevice(ISymbol symbol, IEditorComponent component);
    }

    public interface IDataAcquisition
    {
        IDetectorCollection Detectors { get; }
        IAuxiliaryChannelCollection Channels { get; }
        IChannelDescription CreateChannelDescription(ISymbol symbol, ICommand acquisitionOnCommand, ICommand acquisitionOffCommand, MethodTimeRange range);
        IChannelDescription CreateChannelDescription(ISymbol symbol, ICommand acquisitionOnCommand, ICommand acquisitionOffCommand);
        IChannelDescription CreateChannelDescription(ISymbol symbol);
    }

    public interface IDcrCalculator
    {
        double? CalcValue(double peakWidthMinutes, INumericProperty property);
        IEnumerable<INumericProperty> GetProperties();
        string GetDisplayName(INumericProperty property);
    }

    public interface IDetector
    {
        ISymbol Symbol { get; }
        IChannelCollection Channels { get; }
        bool Selected { get; set; }
        IDcrCalculator DcrCalculator { get; set; }
        event EventHandler SelectedChanged;
        event EventHandler<DetectorSelectionChangedArgs> OnApplyDetectorSelection;
    }

    public interface IDetectorCollection : ISynchronizableCollection<IDetector>
    {
        IDetector CreateDetector(ISymbol symbol);
    }

    public interface IChannelCollection : ISynchronizableCollection<IChannelDescription>
    {
        IChannelDescription CreateChannelDescription(ISymbol symbol, ICommand acquisitionOnCommand, ICommand acquisitionOffCommand);
        IChannelDescription CreateChannelDescription(ISymbol symbol);
    }

    public interface IAcquisitionStepEditor
    {
        ISymbol Command { get; }
        INumericSymbolValue AcquisitionTimeValue { get; }
        bool Default { get; }
        void SetDefault();
        event EventHandler<EventArgs> DefaultChanged;
    }

    public interface IChannelEditor
    {
        string Name { get; }
        IAcquisitionStepEditor AcquisitionOnEditor { get; }
        IAcquisitionStepEditor AcquisitionOffEditor { get; }
        bool Activated { get; set; }
        IEditorComponent Component { get; }
        event EventHandler ActivatedChanged;
        event EventHandler ActivatedChanging;
    }

    public interface IChannelDescription
    {
        ISymbol Symbol { get; }
        string Name { get; }
        ICommand AcquisitionOnCommand { get; }
        ICommand AcquisitionOffCommand { get; }
        bool InitialActivated { get; set; }
        IChannelEditor CreateChannelEditor(IEditorComponent component);
        IChannelEditor GetChannelEditor();
        event EventHandler OnChannelEditorCreated;
    }

    public interface IAuxiliaryChannel
    {
        IEditorComponent ChannelComponent { get; }
        IChannelDescription ChannelDescription { get; }
    }

    public interface IAuxiliaryChannelCollection : ISynchronizableCollection<IAuxiliaryChannel>
    {
        IAuxiliaryChannel CreateChannel(ISymbol symbol, IEditorComponent component);
    }

    public interface ICurveInterpolation
    {
        double? Interpolate(double? parameter, double time0, double time1, double time, double val0, double val1);
        bool IsLinear(double? parameter);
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

    public interface ISolventPropertyCollection : IReadOnlySynchronizableCollection<ISolventProperty>
    {
    }

    public interface IPumpDescription
    {
        IDevice DeviceSymbol { get; }
        ICurveProperty CurveProperty { get; }
        IGradientProperty FlowProperty { get; }
        ISolventPropertyCollection SolventProperties { get; }
        bool IsSynchronizable { get; set; }
        void CreateRuleVerifier(IRuleVerifier parent);
    }

    public interface IPumpDescriptionCollection : ISynchronizableCollection<IPumpDescription>
    {
    }

    public interface IEluentGenerator
    {
        IDevice DeviceSymbol { get; }
        IGradientProperty ConcentrationSymbol { get; }
        Ddk.EgCartridgeType CartridgeType { get; set; }
    }

    public interface IEluentGeneratorCollection : ISynchronizableCollection<IEluentGenerator>
    {
    }

    public interface IPumpSubsystem
    {
        IPumpDescriptionCollection Pumps { get; }
        IEluentGeneratorCollection EluentGenerators { get; }
        IEluentGenerator CreateEluentGenerator(IDevice device, IGradientProperty concentrationProperty);
        ICurveProperty CreateCurveProperty(INumericProperty curveSymbol, ICurveInterpolation interpolation);
        ICurveProperty CreateCurveProperty(INumericProperty curveSymbol);
        IGradientProperty CreateGradientProperty(INumericProperty gradientSymbol, ICurveProperty controllingCurveProperty);
        ISolventProperty CreateSolventProperty(IStruct solventSymbol, ICurveProperty controllingCurveProperty, int pumpHeadId);
        IPumpDescription CreatePumpDescription(IDevice device);
        IPumpDescription CreatePumpDescription(IDevice device, IGradientProperty flowProperty, ICurveProperty curveProperty, ISolventPropertyCollection solvents);
        ISolventPropertyCollection CreateSolventPropertyCollection(IDictionary<string, IStruct> solventSymbols, ICurveProperty controllingCurveProperty);
        ISymbol GetDefaultCurveSymbol(IDevice device);
        IDictionary<string, IStruct> GetDefaultSolventSymbols(IDevice device);
    }

    #endregion
}

namespace Mivotor.Torrerix.InstrumentMethod.Interfaces.ComponentModel
{
    public class MethodValidationEventArgs : EventArgs
    {
        private readonly List<Editor.MethodValidationMessage> m_Messages = new List<Editor.MethodValidationMessage>();

        public MethodValidationEventArgs()
        {
            AllowSavingMethodWithErrors = true;
        }

        public IList<Editor.MethodValidationMessage> Messages { get { return m_Messages; } }
        public bool AllowSavingMethodWithErrors { get; set; }

        public void AddMessage(Editor.MethodValidationMessage message)
        {
            m_Messages.Add(message);
        }
    }
}

namespace Mivotor.Torrerix.InstrumentMethod.Interfaces.Editor
{
    public class MethodValidationMessage
    {
        public MethodValidationMessage(string message, string symbolPath, string deviceName, Severity severity)
        {
            Message = message;
            SymbolPath = symbolPath;
            DeviceName = deviceName;
            Severity = severity;
        }

        public string Message { get; private set; }
        public string SymbolPath { get; private set; }
        public string DeviceName { get; private set; }
        public Severity Severity { get; private set; }
    }

    public class RequestDriverDataParameters
    {
        public RequestDriverDataParameters(string deviceSymbolName, string content)
        {
            DeviceSymbolName = deviceSymbolName;
            Content = content;
        }

        public string DeviceSymbolName { get; private set; }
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

    public interface IDDKInstrumentConnection
    {
        Task<RequestDriverDataResponse> RequestDriverDataAsync(RequestDriverDataParameters parameters);
    }
}

namespace Mivotor.Torrerix.InstrumentMethod.Interfaces.DataBlocks
{
    public class PlugInDataBlockId
    {
        public PlugInDataBlockId(string driverId, string symbolName, string dataTypeId)
        {
            DriverId = driverId;
            SymbolName = symbolName;
            DataTypeId = dataTypeId;
        }

        public string DriverId { get; private set; }
        public string SymbolName { get; private set; }
        public string DataTypeId { get; private set; }
    }

    public interface IPlugInDataBlock
    {
        PlugInDataBlockId DataBlockId { get; }
        byte[] BinaryData { get; set; }
        string FormattedXmlData { get; }
        string TypeShortDisplayName { get; }
        string TypeLongDisplayName { get; }
        void UpdateFormattedData(string formattedData, string typeShortDisplayName, string typeLongDisplayName);
    }

    public interface IPlugInDataBlocks : IEnumerable<IPlugInDataBlock>
    {
        IPlugInDataBlock FindData(PlugInDataBlockId blockId);
        bool ModifyBlockId(PlugInDataBlockId blockId, PlugInDataBlockId newBlockId);
        bool RemoveData(PlugInDataBlockId blockId);
        IPlugInDataBlock SetData(PlugInDataBlockId blockId, byte[] binaryData, string formattedData, string typeShortDisplayName, string typeLongDisplayName);
    }

    public class ProvideFormattedDataEventArgs : EventArgs
    {
        public ProvideFormattedDataEventArgs(PlugInDataBlockId binaryDataBlockId, byte[] binaryData)
        {
            BinaryDataBlockId = binaryDataBlockId;
            BinaryData = binaryData;
        }

        public PlugInDataBlockId BinaryDataBlockId { get; private set; }
        public byte[] BinaryData { get; private set; }
        public string FormattedDataId { get; private set; }
        public string FormattedXmlData { get; private set; }
        public string TypeShortDisplayName { get; private set; }
        public string TypeLongDisplayName { get; private set; }
        public string Error { get; set; }

        public void SetFormattedData(string formattedXmlData, string typeShortDisplayName, string typeLongDisplayName)
        {
            SetFormattedData(null, formattedXmlData, typeShortDisplayName, typeLongDisplayName);
        }

        public void SetFormattedData(string formattedDataId, string formattedXmlData, string typeShortDisplayName, string typeLongDisplayName)
        {
            FormattedDataId = formattedDataId;
            FormattedXmlData = formattedXmlData;
            TypeShortDisplayName = typeShortDisplayName;
            TypeLongDisplayName = typeLongDisplayName;
        }
    }

    public interface IPlugInData
    {
        IPlugInDataBlocks PlugInDataBlocks { get; }
        event EventHandler<ProvideFormattedDataEventArgs> OnProvideFormattedData;
        event EventHandler<ProvideFormattedDataEventArgs> OnProvideLegacyFormattedData;
    }
}

namespace Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodData
{
    public interface IMethodDataBlock
    {
    }
}

namespace Mivotor.Torrerix.InstrumentMethod.Interfaces.FormattedData
{
    public interface IFormattableMethodDataBlock : MethodData.IMethodDataBlock
    {
        string ID { get; }
    }

    public interface IFormattablePlugInDataBlock : IFormattableMethodDataBlock
    {
        string FormatTypeId { get; }
        string SymbolName { get; }
        string FormattedXmlData { get; }
        string TypeShortDisplayName { get; }
        string TypeLongDisplayName { get; }
    }
}

namespace Mivotor.Torrerix.InstrumentMethod.Interfaces.SystemSolutions.InverseGradient
{
    public interface IInverseGradient : INotifyPropertyChanged
    {
        IDevice AnalyticalPump { get; }
        IDevice InverseGradientPump { get; }
        string Error { get; }
        event EventHandler InverseGradientChanged;
    }
}

namespace Mivotor.Torrerix.InstrumentMethod.Interfaces.SystemSolutions.Tandem
{
    public enum TandemState { Compatible, Incompatible }

    public class ConsistencyCheckItem
    {
        public string DeviceName { get; set; }
        public string Description { get; set; }
    }

    public class SolventNameConsistencyError
    {
        public string AnalyticalSolventName { get; set; }
        public string ReconditioningSolventName { get; set; }
        public string Channel { get; set; }
    }

    public interface ITandemContext : INotifyPropertyChanged
    {
        IDevice AnalyticalPump { get; }
        IDevice ReconditioningPump { get; }
        MethodTime MinimumPurgeTime { get; }
        double? VoidVolumeMl { get; }
        IEditMethod VirtualMethod { get; }
        void SplitVirtualMethod(MethodTime splitTime);
        IPumpDescription VirtualPumpDescription { get; }
        TandemState State { get; }
        IEnumerable<SolventNameConsistencyError> CheckSolventNameConsistency();
        IEnumerable<ConsistencyCheckItem> ConsistencyIssues { get; }
        string EditorViewName { get; set; }
    }
}

namespace Mivotor.Torrerix.InstrumentMethod.Interfaces.SystemSolutions.Wizard
{
    public interface IWizardPageCreationContext
    {
        IEnumerable<ISymbol> GetDeviceOrder();
    }
}

namespace Mivotor.Torrerix.InstrumentMethod.Rules
{
    /// <summary>Builds a pump description's rule verifier below the method's root verifier.</summary>
    public interface IRuleVerifierFactory
    {
        Mivotor.Torrerix.InstrumentMethod.Interfaces.IRuleVerifier CreateRuleVerifier(Mivotor.Torrerix.InstrumentMethod.Interfaces.IRuleVerifier parent);
    }
}
