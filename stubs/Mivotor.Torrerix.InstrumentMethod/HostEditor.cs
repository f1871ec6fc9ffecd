// Stand-in for the Torrerix instrument-method editor's session objects: the edit method (session,
// validation, saving), the editor components with their page/session events, device models with
// their pages, device views and wizard pages, and the plug-in properties the editor hands to the DDK.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Common.Symbols.Interfaces;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Mivotor.Torrerix.InstrumentMethod.Interfaces.ComponentModel;
using Ddk = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;

namespace Mivotor.Torrerix.InstrumentMethod.Host
{
    public class HostComponentCollection : IComponentCollection
    {
        private readonly List<IEditorComponent> m_Items = new List<IEditorComponent>();

        public void Add(IEditorComponent component) { if (!m_Items.Contains(component)) m_Items.Add(component); }
        public void Remove(IEditorComponent component) { m_Items.Remove(component); }
        public IEditorComponent this[string name] { get { return m_Items.FirstOrDefault(c => c.Name == name); } }
        public IEnumerator<IEditorComponent> GetEnumerator() { return m_Items.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return m_Items.GetEnumerator(); }
    }

    /// <summary>An editor component: a part of the method edited by one device (or one of its pages).</summary>
    public class HostComponent : IEditorComponent
    {
        private static int s_NextObjectId;
        private bool? m_Enabled = true;
        private bool? m_IsActive;

        public HostComponent(HostComponent parent, ISymbol symbol, string name, string driverId)
        {
            ObjectId = ++s_NextObjectId;
            Parent = parent;
            Symbol = symbol;
            Name = name;
            AssociatedDriverId = driverId;
            Children = new HostComponentCollection();
            if (parent != null)
                parent.Children.Add(this);
        }

        public int ObjectId { get; private set; }
        public string AssociatedDriverId { get; private set; }
        public IComponentCollection Children { get; private set; }
        public ISymbol Symbol { get; private set; }
        public string Name { get; private set; }
        public IEditorComponent Parent { get; private set; }
        public bool? IsActive { get { return m_IsActive; } }

        /// <summary>The method the component edits: the root component's, set by the edit method.</summary>
        public HostEditMethod EditMethod
        {
            get { return m_EditMethod ?? (Parent as HostComponent)?.EditMethod; }
            internal set { m_EditMethod = value; }
        }

        private HostEditMethod m_EditMethod;

        public bool? Enabled
        {
            get { return m_Enabled; }
            set { if (m_Enabled != value) { m_Enabled = value; EnabledChanged?.Invoke(this, EventArgs.Empty); } }
        }

        public event EventHandler<EventArgs> DeviceViewSessionEnterEvent;
        public event EventHandler<EventArgs> DeviceViewSessionLeaveEvent;
        public event EventHandler<PageEnterArgs> PageEnterEvent;
        public event EventHandler<PageLeaveArgs> PageLeaveEvent;
        public event EventHandler<PageValidationArgs> PageValidationEvent;
        public event EventHandler<ActiveChangedEventArgs> IsActiveChanged;
        public event EventHandler EnabledChanged;
        public event EventHandler<UndoApplyObjectStateArgs> UndoApplyObjectState;
        public event EventHandler<UndoRecordObjectStateArgs> UndoRecordObjectState;

        public IEditorComponent CreateComponent(ISymbol symbol, string name) { return new HostComponent(null, symbol, name, AssociatedDriverId); }
        public IEditorComponent CreateComponent(ISymbol symbol) { return CreateComponent(symbol, symbol.Name); }

        public void SetEnabled(bool enabled, bool updateScript) { Enabled = enabled; }

        /// <summary>Whether the method uses the component (null: not decided); raised to the plug-in.</summary>
        public void SetActive(bool? active, bool updateScript)
        {
            m_IsActive = active;
            IsActiveChanged?.Invoke(this, new ActiveChangedEventArgs(updateScript));
        }

        /// <summary>This component and all below it, children first.</summary>
        public IEnumerable<HostComponent> DepthFirst()
        {
            foreach (HostComponent child in Children.OfType<HostComponent>())
                foreach (var sub in child.DepthFirst())
                    yield return sub;
            yield return this;
        }

        // A page's events reach the components below its component too (after the page's own handlers).
        public void RaisePageEnter(Ddk.PageEventContext context) { PageEnterEvent?.Invoke(this, new PageEnterArgs(context, false)); foreach (HostComponent child in Children.OfType<HostComponent>().ToList()) child.RaisePageEnter(context); }
        public void RaisePageLeave(Ddk.PageEventContext context) { PageLeaveEvent?.Invoke(this, new PageLeaveArgs(context)); foreach (HostComponent child in Children.OfType<HostComponent>().ToList()) child.RaisePageLeave(context); }
        public void RaisePageValidation(PageValidationArgs args) { PageValidationEvent?.Invoke(this, args); }
        public void RaiseSessionEnter() { DeviceViewSessionEnterEvent?.Invoke(this, EventArgs.Empty); }
        public void RaiseSessionLeave() { DeviceViewSessionLeaveEvent?.Invoke(this, EventArgs.Empty); }

        public override string ToString() { return Name; }
    }

    /// <summary>A page a plug-in registered: its control, caption and component.</summary>
    public class HostPage : IPage
    {
        private bool m_Initialized;

        public HostPage(HostDeviceModel deviceModel, UserControl control, string caption, ISymbol symbol, HostComponent component)
        {
            DeviceModel = deviceModel;
            Control = control;
            Caption = caption;
            Symbol = symbol;
            Component = component;
            Visible = true;
            Enabled = true;
            UseEditorAutoValidation = true;
        }

        public HostDeviceModel DeviceModel { get; private set; }
        public ISymbol Symbol { get; private set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public UserControl Control { get; private set; }
        public HostComponent Component { get; private set; }
        IEditorComponent IPage.Component { get { return Component; } }
        public bool UseEditorAutoValidation { get; set; }
        public WizardPageOrder WizardPageOrder { get; set; }
        public event EventHandler PageInitialize;
        public event EventHandler<PageHelpRequestArgs> PageHelpRequested;
        public event EventHandler<RequestClipboardOperationEventArgs> OnRequestClipboardOperation;

        public ObjectPath CreateObjectPath() { return new ObjectPath(DeviceModel.DeviceName + "/" + Caption); }

        /// <summary>Raises PageInitialize the first time the page is shown.</summary>
        public void Initialize()
        {
            if (m_Initialized)
                return;
            m_Initialized = true;
            PageInitialize?.Invoke(this, EventArgs.Empty);
        }

        public Mivotor.Torrerix.Help.HelpTopicId RequestHelp()
        {
            var args = new PageHelpRequestArgs();
            PageHelpRequested?.Invoke(this, args);
            return args.TopicId;
        }

        public override string ToString() { return DeviceModel.DeviceName + ": " + Caption; }
    }

    public class HostPageCollection : SynchronizableCollection<IPage>, IEditorPageCollection, IWizardPageCollection
    {
    }

    public class HostEditorDeviceView : IEditorDeviceView
    {
        public HostEditorDeviceView(Ddk.EditorViewOrder order)
        {
            Order = order;
            Pages = new HostPageCollection();
        }

        public Ddk.EditorViewOrder Order { get; private set; }
        public Icon DeviceIcon { get; set; }
        public IEditorPageCollection Pages { get; private set; }
        public IPage DefaultPage { get; set; }
    }

    public class HostEditorDeviceViewCollection : SynchronizableCollection<IEditorDeviceView>, IEditorDeviceViewCollection
    {
        public IEditorDeviceView CreateEditorView(Ddk.EditorViewOrder order) { return new HostEditorDeviceView(order); }
    }

    public class HostDeviceModel : IDeviceModel
    {
        private readonly HostComponent m_Component;

        public HostDeviceModel(HostComponent rootComponent, ISymbol symbol, Icon icon, string driverId)
        {
            Symbol = symbol;
            Icon = icon;
            DeviceName = symbol.Name;
            m_Component = new HostComponent(rootComponent, symbol, symbol.Name, driverId);
            EditorDeviceViews = new HostEditorDeviceViewCollection();
            WizardPages = new HostPageCollection();
        }

        public ISymbol Symbol { get; private set; }
        public Icon Icon { get; private set; }
        public string DeviceName { get; set; }
        public string DeviceType { get; set; }
        public IEditorComponent Component { get { return m_Component; } }
        public IEditorDeviceViewCollection EditorDeviceViews { get; private set; }
        public IWizardPageCollection WizardPages { get; private set; }

        public IPage CreatePage(UserControl control, string caption, ISymbol symbol)
        {
            // A page of another symbol of the device (e.g. a child device) edits it through its own component.
            if (symbol == null || symbol == Symbol)
                return new HostPage(this, control, caption, symbol, m_Component);
            var component = m_Component.Children.OfType<HostComponent>().FirstOrDefault(c => c.Symbol == symbol)
                ?? new HostComponent(m_Component, symbol, symbol.Name, m_Component.AssociatedDriverId);
            return new HostPage(this, control, caption, symbol, component);
        }

        public IPage CreatePage(UserControl control, string caption, ISymbol symbol, string componentName)
        {
            var component = m_Component.Children[componentName] as HostComponent
                ?? new HostComponent(m_Component, symbol ?? Symbol, componentName, m_Component.AssociatedDriverId);
            return new HostPage(this, control, caption, symbol, component);
        }
    }

    public class HostDeviceModelCollection : SynchronizableCollection<IDeviceModel>, IDeviceModelCollection
    {
        private readonly HostComponent m_RootComponent;
        private readonly string m_DriverId;

        public HostDeviceModelCollection(HostComponent rootComponent, string driverId)
        {
            m_RootComponent = rootComponent;
            m_DriverId = driverId;
        }

        public IDeviceModel CreateDeviceModel(ISymbol symbol, Icon defaultDeviceIcon)
        {
            return new HostDeviceModel(m_RootComponent, symbol, defaultDeviceIcon, m_DriverId);
        }
    }

    /// <summary>The method runtime of a session: the minimum run time follows the method's last time step, the
    /// current run time the method (its run time, at least its last time step).</summary>
    public class HostRuntimeEditor : IMethodRuntimeEditor
    {
        private readonly HostMethod m_Method;

        public HostRuntimeEditor(HostMethod method)
        {
            m_Method = method;
        }

        public event EventHandler MinimumRunTimeChanged;
        public bool AllowRemoveExistingTimeSteps { get; set; }

        /// <summary>A value below the minimum run time changes nothing.</summary>
        public MethodTime CurrentRunTime
        {
            get
            {
                var range = m_Method.GetRunTimeInfo().TimeTableRange;
                return range.Valid ? range.To : MethodTime.FromMinutes(0);
            }
            set
            {
                if (value >= MinimumRunTime)
                    m_Method.RunTime = value;
            }
        }

        public MethodTime MinimumRunTime
        {
            get { return m_Method.TimedStepTimes().DefaultIfEmpty(MethodTime.FromMinutes(0)).Max(); }
        }
    }

    public class HostPlugInBlobData : IPlugInBlobData
    {
        private readonly Dictionary<string, byte[]> m_Data = new Dictionary<string, byte[]>();

        public void SetBlobData(string id, byte[] data) { m_Data[id] = data; }
        public byte[] GetBlobData(string id) { byte[] data; return m_Data.TryGetValue(id, out data) ? data : null; }
        public bool RemoveBlobData(string id) { return m_Data.Remove(id); }
    }

    public class HostCommonPlugInData : ICommonPlugInData
    {
        private readonly Dictionary<CommonPlugInDataKey, object> m_Data = new Dictionary<CommonPlugInDataKey, object>();

        public bool ContainsData(CommonPlugInDataKey key) { return m_Data.ContainsKey(key); }
        public void SetData(CommonPlugInDataKey key, object data) { m_Data[key] = data; }
        public bool TryGetData(CommonPlugInDataKey key, ref object data) { return m_Data.TryGetValue(key, out data); }
    }

    public class HostPlugInDataBlocks : List<Interfaces.DataBlocks.IPlugInDataBlock>, Interfaces.DataBlocks.IPlugInDataBlocks
    {
        private class Block : Interfaces.DataBlocks.IPlugInDataBlock
        {
            public Interfaces.DataBlocks.PlugInDataBlockId DataBlockId { get; set; }
            public byte[] BinaryData { get; set; }
            public string FormattedXmlData { get; private set; }
            public string TypeShortDisplayName { get; private set; }
            public string TypeLongDisplayName { get; private set; }

            public void UpdateFormattedData(string formattedData, string typeShortDisplayName, string typeLongDisplayName)
            {
                FormattedXmlData = formattedData;
                TypeShortDisplayName = typeShortDisplayName;
                TypeLongDisplayName = typeLongDisplayName;
            }
        }

        private static bool Same(Interfaces.DataBlocks.PlugInDataBlockId a, Interfaces.DataBlocks.PlugInDataBlockId b)
        {
            return a.DriverId == b.DriverId && a.SymbolName == b.SymbolName && a.DataTypeId == b.DataTypeId;
        }

        public Interfaces.DataBlocks.IPlugInDataBlock FindData(Interfaces.DataBlocks.PlugInDataBlockId blockId) { return this.FirstOrDefault(b => Same(b.DataBlockId, blockId)); }
        public bool RemoveData(Interfaces.DataBlocks.PlugInDataBlockId blockId) { return RemoveAll(b => Same(b.DataBlockId, blockId)) > 0; }

        public bool ModifyBlockId(Interfaces.DataBlocks.PlugInDataBlockId blockId, Interfaces.DataBlocks.PlugInDataBlockId newBlockId)
        {
            var block = FindData(blockId) as Block;
            if (block == null) return false;
            block.DataBlockId = newBlockId;
            return true;
        }

        public Interfaces.DataBlocks.IPlugInDataBlock SetData(Interfaces.DataBlocks.PlugInDataBlockId blockId, byte[] binaryData, string formattedData, string typeShortDisplayName, string typeLongDisplayName)
        {
            var block = FindData(blockId) as Block;
            if (block == null)
            {
                block = new Block { DataBlockId = blockId };
                Add(block);
            }
            block.BinaryData = binaryData;
            block.UpdateFormattedData(formattedData, typeShortDisplayName, typeLongDisplayName);
            return block;
        }
    }

    /// <summary>A step link of the method: which step of a symbol a plug-in keeps an eye on.</summary>
    public class HostStepLink : ISymbolStepNodeLink
    {
        public HostStepLink(HostComponent component, Ddk.StepLinkPosition position)
        {
            Component = component;
            Position = position;
        }

        public bool ApplyPropertyDefaultValueOnCreation { get; set; }
        public IEditorComponent Component { get; private set; }
        public ISymbolStepNode ConnectedNode { get; private set; }
        public Ddk.StepLinkPosition Position { get; private set; }
        public event EventHandler NodeConnected;
        public event EventHandler NodeDisconnecting;

        /// <summary>Connects the link to a new step of the symbol in the first time step of the stage (created
        /// if missing): appended for AfterFirstTimeOnSeparationMethodStage, else at the start.</summary>
        internal void Connect(HostMethod method, ISymbol symbol, string stageName)
        {
            var stage = (StageNode)method.GetStage(stageName, true, SyntaxNodeEditContext.None);
            var timeStep = stage.TimeSteps.First();
            var node = (SymbolStepNode)method.CreateSymbolStep(symbol);
            node.Link = this;
            timeStep.Children.InsertAt(Position == Ddk.StepLinkPosition.AfterFirstTimeOnSeparationMethodStage ? timeStep.Children.Count : 0, node);
            ConnectedNode = node;
            NodeConnected?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The method being edited in one editor session.</summary>
    public class HostEditMethod : IEditMethod
    {
        public HostEditMethod(HostMethod method, HostSymbolTable symbolTable, EditMode mode)
        {
            Method = method;
            HostMethod = method;
            SymbolTable = symbolTable;
            Mode = mode;
            Root = new HostComponent(null, symbolTable, "Root", null) { EditMethod = this };
            RuntimeEditor = new HostRuntimeEditor(method);
            PlugInDataBlocks = new HostPlugInDataBlocks();
            PlugInBlobData = new HostPlugInBlobData();
            CommonPlugInData = new HostCommonPlugInData();
        }

        public HostMethod HostMethod { get; private set; }
        public IMethod Method { get; private set; }
        public ISymbolTable SymbolTable { get; private set; }
        public EditMode Mode { get; set; }
        public SyntaxNodeEditContext EditContext { get { return SyntaxNodeEditContext.User; } }
        public bool IsDeviceViewSessionOpen { get; private set; }
        public HostComponent Root { get; private set; }
        public IEditorComponent RootComponent { get { return Root; } }
        public IMethodRuntimeEditor RuntimeEditor { get; private set; }
        public Interfaces.DataBlocks.IPlugInDataBlocks PlugInDataBlocks { get; private set; }
        public IPlugInBlobData PlugInBlobData { get; private set; }
        public ICommonPlugInData CommonPlugInData { get; private set; }
        public IFluidicsInformation FluidicsInformation { get { return null; } }
        public Uri ParentLocation { get { return null; } }
        public event EventHandler<EventArgs> SessionEnterEvent;
        public event EventHandler<MethodValidationEventArgs> MethodValidationEvent;
        public event EventHandler<EventArgs> MethodSavingEvent;

        public string GetDDKHostLocation() { return AppDomain.CurrentDomain.BaseDirectory; }

        public void SessionEnter()
        {
            IsDeviceViewSessionOpen = true;
            SessionEnterEvent?.Invoke(this, EventArgs.Empty);
        }

        public void SessionLeave()
        {
            IsDeviceViewSessionOpen = false;
        }

        public ITimeStepNode GetOrCreateTimeStepNode(string firstStage, string lastStage, string startupMaxStage, string shutdownMinStage, MethodTime time)
        {
            var stages = HostMethod.Stages.Where(s => s.Definition.IsTimeTableSection).ToList();
            var stage = stages.LastOrDefault(s => s.Time <= time) ?? stages.FirstOrDefault();
            if (stage == null)
                throw new InvalidOperationException("The method has no stage with a time table.");
            return stage.GetOrCreateTimeStepNode(time, false, EditContext);
        }

        /// <summary>Removes the time steps without steps, except the first one of the stage.</summary>
        public void CleanupEmptyTimeStepsInStage(IStageNode stage)
        {
            foreach (var timeStep in stage.Children.OfType<ITimeStepNode>().Skip(1).Where(t => t.Children.Count == 0).ToList())
                timeStep.Remove();
        }

        public ISymbolStepNodeLink CreateStepLink(ISymbol symbol, IEditorComponent component, string stageName, Ddk.StepLinkPosition position, string identifier)
        {
            var link = new HostStepLink((HostComponent)component, position);
            link.Connect(HostMethod, symbol, stageName);
            return link;
        }

        /// <summary>Asks the plug-ins to validate the method; the messages and the saving permission come back.</summary>
        public MethodValidationEventArgs Validate()
        {
            var args = new MethodValidationEventArgs();
            MethodValidationEvent?.Invoke(this, args);
            return args;
        }

        /// <summary>Tells the plug-ins that the method is being saved, then marks it unmodified.</summary>
        public void Save()
        {
            MethodSavingEvent?.Invoke(this, EventArgs.Empty);
            HostMethod.Modified = false;
        }
    }

    /// <summary>What the editor hands to a plug-in: its driver, its device symbol and its device models.</summary>
    public class HostEditorPlugIn : IEditorPlugIn
    {
        public HostEditorPlugIn(string driverId, ISymbol symbol, HostComponent rootComponent)
        {
            DriverID = driverId;
            Symbol = symbol;
            DeviceModels = new HostDeviceModelCollection(rootComponent, driverId);
            DDKInstrumentConnection = new HostInstrumentConnection();
        }

        public string DriverID { get; private set; }
        public ISymbol Symbol { get; private set; }
        public IDeviceModelCollection DeviceModels { get; private set; }
        public Interfaces.Editor.IDDKInstrumentConnection DDKInstrumentConnection { get; private set; }
        /// <summary>The loaded plug-in (017's adapter), e.g. for its plug-in info.</summary>
        public IInitEditorPlugIn InitPlugIn { get; internal set; }
    }

    /// <summary>The method editor stand-in runs without an instrument: every driver request fails with a reason.</summary>
    public class HostInstrumentConnection : Interfaces.Editor.IDDKInstrumentConnection
    {
        public Task<Interfaces.Editor.RequestDriverDataResponse> RequestDriverDataAsync(Interfaces.Editor.RequestDriverDataParameters parameters)
        {
            var source = new TaskCompletionSource<Interfaces.Editor.RequestDriverDataResponse>();
            source.SetException(new InvalidOperationException("No instrument is connected to the method editor (module " + parameters.DeviceSymbolName + ")."));
            return source.Task;
        }
    }

    public class DDKHost : IDDKHost
    {
        public DDKHost(IEditMethod editMethod, IChromatographySystem system)
        {
            EditMethod = editMethod;
            System = system;
        }

        public IEditMethod EditMethod { get; private set; }
        public IChromatographySystem System { get; private set; }
    }
}
