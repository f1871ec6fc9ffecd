/*
 * Wraps the host's SmartX objects in implementations of the editor's V2 SmartX interfaces.
 * SmartXPlugIn.Initialize is the entry point: it takes the symbol factory from the runtime, asks
 * the DDK host for the Startup, Shutdown and Standby SmartX objects and wraps each one, then
 * passes itself to the driver's init plug-in. Each SmartX wrapper builds a SmartXSettings from the
 * host settings. Node wrappers keep no state of their own beyond their children and value wrapper:
 * properties read and write the host node, and host events are raised again with the wrapper as
 * sender. Child collections turn host nodes into wrappers through a factory.
 */
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX
{
	/// <summary>
	/// Reads and writes of every settable property go straight to the host node, so two wrappers
	/// over the same host node always agree. The constructor is protected, so only subclasses
	/// create instances.
	/// </summary>
	internal class SmartXSettingsNode : ISmartXSettingsNode
	{
		private SmartXSettings m_Settings;
		private Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXSettingsNode m_CoNode;
		private SmartXSettingsNodeCollection m_NodeCollection;

		protected SmartXSettingsNode(SmartXSettings settings, Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXSettingsNode coNode)
		{
			m_Settings = settings;
			m_CoNode = coNode;
			// The child collection is built once, here, from the host node's Children.
			m_NodeCollection = new SmartXSettingsNodeCollection(settings, coNode.Children);

			// Each handler raises the matching event again with this wrapper as sender, so
			// subscribers never see the host node.
			m_CoNode.ActiveChanged += new EventHandler(CoNode_ActiveChanged);
			m_CoNode.SelectedChanged += new EventHandler(CoNode_SelectedChanged);
			m_CoNode.EnabledChanged += new EventHandler(CoNode_EnabledChanged);
			m_CoNode.OnUpdateSelected += new EventHandler<Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXUpdateValueArgs>(m_CoNode_OnUpdateSelected);
		}

		/// <summary>
		/// A new, empty SmartXUpdateValueArgs is passed to subscribers, so nothing from the host
		/// arguments is forwarded except that Handled is copied back. With no subscribers,
		/// e.Handled is left as the host set it.
		/// </summary>
		private void m_CoNode_OnUpdateSelected(object sender, Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXUpdateValueArgs e)
		{
			if (OnUpdateSelected != null)
			{
				var args = new SmartXUpdateValueArgs();
				OnUpdateSelected(this, args);
				e.Handled = args.Handled;
			}
		}

		/// <summary>
		/// If nothing is subscribed, the host notification is dropped.
		/// </summary>
		private void CoNode_EnabledChanged(object sender, EventArgs e)
		{
			if (EnabledChanged != null)
				EnabledChanged(this, EventArgs.Empty);
		}

		private void CoNode_SelectedChanged(object sender, EventArgs e)
		{
			if (SelectedChanged != null)
				SelectedChanged(this, EventArgs.Empty);
		}

		private void CoNode_ActiveChanged(object sender, EventArgs e)
		{
			if (ActiveChanged != null)
				ActiveChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Internal access to the host node lets SmartXSettingsNodeCollection.Add hand the host
		/// node to the base collection alongside the wrapper.
		/// </summary>
		internal Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXSettingsNode CoNode
		{
			get { return m_CoNode; }
		}

		internal SmartXSettings Settings
		{
			get { return m_Settings; }
		}

		public bool Active
		{
			get { return m_CoNode.Active; }
		}

		public bool CanCreateSteps
		{
			get { return m_CoNode.CanCreateSteps; }
		}

		public ISmartXSettingsNodeCollection Children
		{
			get { return m_NodeCollection; }
		}

		public bool DefaultSelected
		{
			get { return m_CoNode.DefaultSelected; }
			set { m_CoNode.DefaultSelected = value; }
		}

		public string DisplayName
		{
			get { return m_CoNode.DisplayName; }
			set { m_CoNode.DisplayName = value; }
		}

		public string HelpText
		{
			get { return m_CoNode.HelpText; }
			set { m_CoNode.HelpText = value; }
		}

		public bool Enabled
		{
			get { return m_CoNode.Enabled; }
			set { m_CoNode.Enabled = value; }
		}

		public bool IsAdvancedSetting
		{
			get { return m_CoNode.IsAdvancedSetting; }
			set { m_CoNode.IsAdvancedSetting = value; }
		}

		public bool Selected
		{
			get { return m_CoNode.Selected; }
			set { m_CoNode.Selected = value; }
		}

		public bool Selectable
		{
			get { return m_CoNode.Selectable; }
			set { m_CoNode.Selectable = value; }
		}

		/// <summary>
		/// Marks the node selectable first and then sets its default selection, so
		/// SetSelectable(true) leaves Selectable = true and DefaultSelected = true.
		/// </summary>
		public void SetSelectable(bool defaultIsSelected)
		{
			Selectable = true;
			DefaultSelected = defaultIsSelected;
		}

		public string SettingsID
		{
			get { return m_CoNode.SettingsID; }
		}

		public string CompatibilitySettingsID
		{
			get { return m_CoNode.CompatibilitySettingsID; }
			set { m_CoNode.CompatibilitySettingsID = value; }
		}

		/// <summary>
		/// Resolved on each read through settings, plug-in and runtime, so it returns whatever base
		/// method the runtime holds at that moment.
		/// </summary>
		public IBaseMethod BaseMethod
		{
			get { return m_Settings.PlugInImpl.Runtime.BaseMethod; }
		}

		public event EventHandler<SmartXUpdateValueArgs> OnUpdateSelected;
		public event EventHandler ActiveChanged;
		public event EventHandler SelectedChanged;
		public event EventHandler EnabledChanged;

		public void UpdateDefaultSelected(bool selected)
		{
			m_CoNode.UpdateDefaultSelected(selected);
		}

		public override string ToString()
		{
			return m_CoNode.ToString();
		}
	}

	/// <summary>
	/// Pairs each host node in the host collection with an editor-side wrapper, using the factory
	/// from CreateNode to build wrappers for host nodes.
	/// </summary>
	internal class SmartXSettingsNodeCollection : SynchronizedCollection<Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXSettingsNode, ISmartXSettingsNode>, ISmartXSettingsNodeCollection
	{
		private Torrerix.InstrumentMethod.Interfaces.SynchronizableCollection<Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXSettingsNode> m_CoCollection;

		public SmartXSettingsNodeCollection(SmartXSettings settings, Torrerix.InstrumentMethod.Interfaces.SynchronizableCollection<Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXSettingsNode> coCollection)
			: base(coCollection, CreateNode(settings))
		{
			m_CoCollection = coCollection;
		}

		/// <summary>
		/// The factory captures the settings object so every wrapper it builds shares it.
		/// </summary>
		public static ObjectFactory<Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXSettingsNode, ISmartXSettingsNode> CreateNode(SmartXSettings settings)
		{
			return new ObjectFactory<Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXSettingsNode, ISmartXSettingsNode>
			(
				coNode =>
				{
					// Only host SmartXDeviceNode instances get a wrapper; any other host node
					// type, including a plain SmartXValueNode, maps to null.
					if (coNode is Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXDeviceNode)
						return new SmartXDeviceNode(settings, coNode as Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXDeviceNode);
					else
						return null;
				}
			);
		}

		/// <summary>
		/// Hides the base Add so that callers pass only the wrapper; the host node is taken from
		/// it. An item that is not a SmartXSettingsNode makes the as-cast yield null, and reading
		/// CoNode then throws NullReferenceException.
		/// </summary>
		public new void Add(ISmartXSettingsNode item)
		{
			Add(item, (item as SmartXSettingsNode).CoNode);
		}
	}

	/// <summary>
	/// Adds value handling on top of the settings node; it keeps a typed reference to the host
	/// value node because the base class holds it only as a SmartXSettingsNode.
	/// </summary>
	internal class SmartXValueNode : SmartXSettingsNode, ISmartXValueNode
	{
		/// <summary>
		/// Refers to the same host object as the base class field, typed as a value node so value
		/// members can be reached without casts.
		/// </summary>
		private Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXValueNode m_CoNode;
		private Symbols.ISymbolValue m_SymbolValue;
		private SmartXSettings m_Settings;

		protected SmartXValueNode(SmartXSettings settings, Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXValueNode coNode) : base(settings, coNode)
		{
			m_CoNode = coNode;
			m_Settings = settings;
			// The symbol value wrapper is built once here; Value returns this same object on every
			// read and is not rebuilt afterward.
			m_SymbolValue = Symbols.Client.Implementation.SymbolValue.FromCoSymbolValue(coNode.Value);

			m_CoNode.OnUpdateValue += new EventHandler<Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXUpdateValueArgs>(CoNode_OnUpdateValue);
		}

		/// <summary>
		/// Follows the same pattern as the selection update: subscribers get fresh arguments and
		/// only Handled is copied back to the host.
		/// </summary>
		private void CoNode_OnUpdateValue(object sender, Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXUpdateValueArgs e)
		{
			if (OnUpdateValue != null)
			{
				var args = new SmartXUpdateValueArgs();
				OnUpdateValue(this, args);
				e.Handled = args.Handled;
			}
		}

		public Symbols.ISymbolValue Value
		{
			get { return m_SymbolValue; }
		}

		public ValueState ValueState
		{
			get { return m_CoNode.ValueState; }
		}

		public bool IsReadyOnly
		{
			get { return m_CoNode.IsReadyOnly; }
			set { m_CoNode.IsReadyOnly = value; }
		}

		public double? ValueAsDouble
		{
			get { return m_CoNode.ValueAsDouble; }
		}

		public string ValueAsString
		{
			get { return m_CoNode.ValueAsString; }
		}

		public bool ValueModifiedByUser
		{
			get { return m_CoNode.ValueModifiedByUser; }
		}

		public object CheckedValue
		{
			get { return m_CoNode.CheckedValue; }
			set { m_CoNode.CheckedValue = value; }
		}

		public object UncheckedValue
		{
			get { return m_CoNode.UncheckedValue; }
			set { m_CoNode.UncheckedValue = value; }
		}

		public object DefaultValue
		{
			get { return m_CoNode.DefaultValue; }
			set { m_CoNode.DefaultValue = value; }
		}

		/// <summary>
		/// The host node applies the value; no range handling happens in this wrapper.
		/// </summary>
		public void SetDefaultValueLimitToRange(object value)
		{
			m_CoNode.SetDefaultValueLimitToRange(value);
		}

		public void SetDefaultValue(double value, string unit)
		{
			m_CoNode.SetDefaultValue(value, unit);
		}

		public event EventHandler<SmartXUpdateValueArgs> OnUpdateValue;

		/// <summary>
		/// Hands both the value and the new state to the host node, which then exposes them through
		/// ValueState and the ValueAs properties.
		/// </summary>
		public void UpdateValue(object value, ValueState newState)
		{
			m_CoNode.UpdateValue(value, newState);
		}

		public override string ToString()
		{
			return m_CoNode.ToString();
		}
	}

	/// <summary>
	/// The shutdown task list comes from the runtime, not from the host SmartX object.
	/// </summary>
	internal class SmartShutdown : SmartX, ISmartShutdown
	{
		internal SmartShutdown(SmartXPlugIn plugIn, Torrerix.InstrumentMethod.Interfaces.SmartX.ISmartX coSmartX, Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXType smartXType) : base(plugIn, coSmartX, smartXType)
		{
		}

		public ISmartXTaskCollection Tasks
		{
			get { return PlugInImpl.Runtime.ShutdownUserTasks; }
		}
	}

	/// <summary>
	/// The standby task list comes from the runtime.
	/// </summary>
	internal class SmartStandby : SmartX, ISmartStandby
	{
		internal SmartStandby(SmartXPlugIn plugIn, Torrerix.InstrumentMethod.Interfaces.SmartX.ISmartX coSmartX, Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXType smartXType) : base(plugIn, coSmartX, smartXType)
		{
		}

		public ISmartXTaskCollection Tasks
		{
			get { return PlugInImpl.Runtime.StandbyUserTasks; }
		}
	}

	/// <summary>
	/// Unlike the other two, Tasks here returns an IStartupTaskCollection taken from the runtime.
	/// </summary>
	internal class SmartStartup : SmartX, ISmartStartup
	{
		internal SmartStartup(SmartXPlugIn plugIn, Torrerix.InstrumentMethod.Interfaces.SmartX.ISmartX coSmartX, Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXType smartXType) : base(plugIn, coSmartX, smartXType)
		{
		}

		public IStartupTaskCollection Tasks
		{
			get { return PlugInImpl.Runtime.StartupUserTasks; }
		}
	}

	/// <summary>
	/// Base class for the three SmartX kinds; it keeps the plug-in, host object and type, and
	/// builds the settings wrapper.
	/// </summary>
	internal class SmartX : ISmartX
	{
		private SmartXPlugIn m_PlugIn;
		private Symbols.Client.Implementation.SymbolFactory m_SymbolFactory;
		private SmartXSettings m_Settings;
		private Torrerix.InstrumentMethod.Interfaces.SmartX.ISmartX m_CoSmartX;
		private Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXType m_SmartXType;

		internal SmartX(SmartXPlugIn plugIn, Torrerix.InstrumentMethod.Interfaces.SmartX.ISmartX coSmartX, Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXType smartXType)
		{
			m_PlugIn = plugIn;
			m_CoSmartX = coSmartX;
			m_SmartXType = smartXType;
			// The factory is read from the plug-in at construction, so the plug-in must already
			// have one; Initialize assigns it before creating any SmartX.
			m_SymbolFactory = plugIn.SymbolFactory;
			m_Settings = new SmartXSettings(coSmartX.Settings, plugIn, m_SymbolFactory);
		}

		internal SmartXPlugIn PlugInImpl
		{
			get { return m_PlugIn; }
		}

		public ISmartXSettings Settings
		{
			get { return m_Settings; }
		}

		public ISmartXPlugIn PlugIn
		{
			get { return m_PlugIn; }
		}
	}

	/// <summary>
	/// Serves as the host-facing init plug-in and the editor-facing plug-in at once. Most members
	/// return null until Initialize has run.
	/// </summary>
	internal class SmartXPlugIn : Torrerix.InstrumentMethod.Interfaces.SmartX.IInitSmartXPlugIn, V2.InstrumentMethodEditor.SmartX.ISmartXPlugIn
	{
		private V2.InstrumentMethodEditor.SmartX.IInitSmartXPlugIn m_InitPlugIn;
		private SmartXRuntime m_Runtime;
		private Torrerix.InstrumentMethod.Interfaces.SmartX.ISmartXPlugIn m_CoSmartXPlugIn;
		private Symbols.Client.Implementation.SymbolFactory m_SymbolFactory;

		/// <summary>
		/// True from the start of Initialize until EndInitialize has finished raising
		/// OnEndInitialize.
		/// </summary>
		public bool IsInitializing { get; private set; }
		public SmartXPlugIn(InstrumentMethodEditor.SmartX.IInitSmartXPlugIn initPlugin, SmartXRuntime runtime)
		{
			// Only the runtime and init plug-in are stored here; the symbol factory and host
			// plug-in come later, in Initialize.
			m_Runtime = runtime;
			m_InitPlugIn = initPlugin;
		}

		internal SmartXRuntime Runtime
		{
			get { return m_Runtime; }
		}

		internal Symbols.Client.Implementation.SymbolFactory SymbolFactory
		{
			get { return m_SymbolFactory; }
		}

		public void Initialize(Torrerix.InstrumentMethod.Interfaces.SmartX.ISmartXPlugIn coPlugIn)
		{
			IsInitializing = true;

			// Must come before the SmartX wrappers below are built, since their constructors read
			// SymbolFactory.
			m_SymbolFactory = m_Runtime.SymbolFactory;

			m_CoSmartXPlugIn = coPlugIn;

			var startup = coPlugIn.DDKHost.GetSmartX(Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXType.Startup);
			m_SmartStartup = new SmartStartup(this, startup, Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXType.Startup);

			var shutDown = coPlugIn.DDKHost.GetSmartX(Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXType.Shutdown);
			m_SmartShutdown = new SmartShutdown(this, shutDown, Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXType.Shutdown);

			var standby = coPlugIn.DDKHost.GetSmartX(Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXType.Standby);
			m_SmartStandby = new SmartStandby(this, standby, Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXType.Standby);

			// Runs only after all three SmartX wrappers exist, so the init plug-in can use
			// SmartStartup, SmartShutdown and SmartStandby from within its own Initialize. Host
			// base-method changes are forwarded only after this call returns.
			m_InitPlugIn.Initialize(this);
			coPlugIn.DDKHost.BaseMethodChanged += new EventHandler<Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXMethodChangedArgs>(DDKHost_BaseMethodChanged);
		}

		/// <summary>
		/// OnEndInitialize subscribers run while IsInitializing is still true; the flag is cleared
		/// after they return.
		/// </summary>
		public void EndInitialize()
		{
			if (OnEndInitialize != null)
				OnEndInitialize(this, EventArgs.Empty);

			IsInitializing = false;
		}

		private void DDKHost_BaseMethodChanged(object sender, Torrerix.InstrumentMethod.Interfaces.SmartX.SmartXMethodChangedArgs e)
		{
			if (BaseMethodChanged != null)
			{
				// The editor arguments carry the runtime's current base method together with the
				// host arguments.
				var args = new SmartXMethodChangedArgs(Runtime.BaseMethod, e);
				BaseMethodChanged(this, args);
			}
		}

		public event EventHandler<SmartXMethodChangedArgs> BaseMethodChanged;

		public event EventHandler OnEndInitialize;

		/// <summary>
		/// Set by Initialize; null before it runs.
		/// </summary>
		private SmartStartup m_SmartStartup;

		public ISmartStartup SmartStartup
		{
			get { return m_SmartStartup; }
		}

		private SmartShutdown m_SmartShutdown;

		public ISmartShutdown SmartShutdown
		{
			get { return m_SmartShutdown; }
		}

		private SmartStandby m_SmartStandby;

		public ISmartStandby SmartStandby
		{
			get { return m_SmartStandby; }
		}

		public IBaseMethod BaseMethod
		{
			get { return m_Runtime.BaseMethod; }
		}

		public IList<Symbols.Client.IDevice> GetAllDevices()
		{
			return m_Runtime.GetAllDevices();
		}

		public string DriverID
		{
			get { return m_CoSmartXPlugIn.DriverId; }
		}

		/// <summary>
		/// Returns the driver's init plug-in object, not this wrapper.
		/// </summary>
		public object Instance
		{
			get { return m_InitPlugIn; }
		}

		public Symbols.Client.ISymbol Symbol
		{
			// Looked up through the symbol factory on each read, using the host plug-in's symbol.
			get { return m_SymbolFactory.GetSymbol(m_CoSmartXPlugIn.Symbol); }
		}
	}
}
