// Stand-in for the editor's chromatography-system model: the injector subsystem (injectors, the
// selected injector, ready-for-inject devices), data acquisition (detectors, channels) and the pump
// subsystem (pump descriptions). Creation methods only create; the DDK wrapper adds to the collection.
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Common.Symbols.Interfaces;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Ddk = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;

namespace Mivotor.Torrerix.InstrumentMethod.Host
{
    public class HostInjectorDevice : IInjectorDevice
    {
        private readonly HostInjectorDeviceCollection m_Collection;

        internal HostInjectorDevice(HostInjectorDeviceCollection collection, ISymbol symbol)
        {
            m_Collection = collection;
            Symbol = symbol;
        }

        public ISymbol Symbol { get; private set; }
        public bool Selected { get { return m_Collection.SelectedInjectorIndex >= 0 && m_Collection.SelectedInjectorIndex < m_Collection.Count && m_Collection[m_Collection.SelectedInjectorIndex] == this; } }
        public event EventHandler<DeviceSelectionChangeArgs> OnApplyDeviceSelection;

        internal void ApplySelection(Ddk.DeviceSelectionChangeContext context)
        {
            OnApplyDeviceSelection?.Invoke(this, new DeviceSelectionChangeArgs(context));
        }

        public override string ToString() { return Symbol.Path; }
    }

    public class HostInjectorDeviceCollection : SynchronizableCollection<IInjectorDevice>, IInjectorDeviceCollection
    {
        private int m_SelectedInjectorIndex = -1;

        public IInjectorDevice CreateInjectorDevice(ISymbol symbol) { return new HostInjectorDevice(this, symbol); }

        public event EventHandler<EventArgs> InjectorSelectionChanged;
        public event EventHandler<InjectorSelectionChangeArgs> OnApplyInjectorSelection;

        public int SelectedInjectorIndex
        {
            get { return m_SelectedInjectorIndex; }
            set { Select(value, Ddk.DeviceSelectionChangeContext.UserSelection); }
        }

        /// <summary>Selects the injector (-1: none) and tells the plug-ins, as the editor does when the user picks one.</summary>
        public void Select(int index, Ddk.DeviceSelectionChangeContext context)
        {
            if (index < -1 || index >= Count)
                throw new ArgumentOutOfRangeException("index");
            bool changed = index != m_SelectedInjectorIndex;
            m_SelectedInjectorIndex = index;
            OnApplyInjectorSelection?.Invoke(this, new InjectorSelectionChangeArgs(context));
            foreach (HostInjectorDevice device in this)
                device.ApplySelection(context);
            if (changed)
                InjectorSelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Applies the selection again when an injector's page shows (the plug-ins hear PageAppear);
        /// with no injector selected there is no selection to apply.</summary>
        public void ApplyOnPageAppear()
        {
            if (m_SelectedInjectorIndex < 0)
                return;
            OnApplyInjectorSelection?.Invoke(this, new InjectorSelectionChangeArgs(Ddk.DeviceSelectionChangeContext.PageAppear));
        }
    }

    public class HostReadyForInjectDevice : IReadyForInjectDevice
    {
        internal HostReadyForInjectDevice(ISymbol symbol, IEditorComponent component)
        {
            Symbol = symbol;
            Component = component;
        }

        public ISymbol Symbol { get; private set; }
        public IEditorComponent Component { get; private set; }
        /// <summary>The device's "Ready" property, if it has one.</summary>
        public INumericProperty ReadyProperty { get { return Symbol.Child("Ready") as INumericProperty; } }
        public override string ToString() { return Symbol.Path; }
    }

    public class HostReadyForInjectDeviceCollection : SynchronizableCollection<IReadyForInjectDevice>, IReadyForInjectDeviceCollection
    {
        public IReadyForInjectDevice CreateReadyForInjectDevice(ISymbol symbol) { return new HostReadyForInjectDevice(symbol, null); }
        public IReadyForInjectDevice CreateReadyForInjectDevice(ISymbol symbol, IEditorComponent component) { return new HostReadyForInjectDevice(symbol, component); }
    }

    public class HostInjectorSubsystem : IInjectorSubsystem
    {
        public HostInjectorSubsystem()
        {
            Injectors = new HostInjectorDeviceCollection();
            ReadyDevices = new HostReadyForInjectDeviceCollection();
        }

        public HostInjectorDeviceCollection Injectors { get; private set; }
        public HostReadyForInjectDeviceCollection ReadyDevices { get; private set; }
        public IInjectorDeviceCollection InjectorDevices { get { return Injectors; } }
        public IReadyForInjectDeviceCollection ReadyForInjectDevices { get { return ReadyDevices; } }
    }

    public class HostChannelDescription : IChannelDescription
    {
        internal HostChannelDescription(ISymbol symbol, ICommand on, ICommand off)
        {
            Symbol = symbol;
            AcquisitionOnCommand = on;
            AcquisitionOffCommand = off;
        }

        public ISymbol Symbol { get; private set; }
        public string Name { get { return Symbol.Name; } }
        public ICommand AcquisitionOnCommand { get; private set; }
        public ICommand AcquisitionOffCommand { get; private set; }
        public bool InitialActivated { get; set; }
        /// <summary>The range the acquisition times may take (not valid: 0 to 10000 minutes).</summary>
        public MethodTimeRange AcquisitionTimeRange { get; internal set; }
        public event EventHandler OnChannelEditorCreated;

        private HostChannelEditor m_Editor;

        /// <summary>The editor of the channel's activation and acquisition times in the method of the component.</summary>
        public IChannelEditor CreateChannelEditor(IEditorComponent component)
        {
            m_Editor = new HostChannelEditor(this, (HostComponent)component);
            OnChannelEditorCreated?.Invoke(this, EventArgs.Empty);
            return m_Editor;
        }

        public IChannelEditor GetChannelEditor() { return m_Editor; }

        /// <summary>A channel symbol's own acquisition commands (AcqOn, AcqOff), as its driver publishes them.</summary>
        internal static HostChannelDescription OfChannel(ISymbol symbol)
        {
            return new HostChannelDescription(symbol, symbol.Child("AcqOn") as ICommand, symbol.Child("AcqOff") as ICommand);
        }
    }

    public class HostChannelCollection : SynchronizableCollection<IChannelDescription>, IChannelCollection
    {
        public IChannelDescription CreateChannelDescription(ISymbol symbol, ICommand on, ICommand off) { return new HostChannelDescription(symbol, on, off); }
        public IChannelDescription CreateChannelDescription(ISymbol symbol) { return HostChannelDescription.OfChannel(symbol); }
    }

    public class HostDetector : IDetector
    {
        internal HostDetector(ISymbol symbol)
        {
            Symbol = symbol;
            Channels = new HostChannelCollection();
        }

        public ISymbol Symbol { get; private set; }
        public IChannelCollection Channels { get; private set; }
        public IDcrCalculator DcrCalculator { get; set; }
        public event EventHandler SelectedChanged;
        public event EventHandler<DetectorSelectionChangedArgs> OnApplyDetectorSelection;
        // A detector of the instrument is used by the method until the user deselects it.
        private bool m_Selected = true;

        public bool Selected
        {
            get { return m_Selected; }
            set { if (m_Selected != value) { m_Selected = value; SelectedChanged?.Invoke(this, EventArgs.Empty); } }
        }
    }

    public class HostDetectorCollection : SynchronizableCollection<IDetector>, IDetectorCollection
    {
        private readonly List<HostDetector> m_Created = new List<HostDetector>();

        /// <summary>Every detector a plug-in registered, also one kept out of the collection (registered for the wizard only).</summary>
        public IEnumerable<HostDetector> Created { get { return m_Created; } }

        public IDetector CreateDetector(ISymbol symbol)
        {
            var detector = new HostDetector(symbol);
            m_Created.Add(detector);
            return detector;
        }
    }

    public class HostAuxiliaryChannel : IAuxiliaryChannel
    {
        internal HostAuxiliaryChannel(IChannelDescription description, IEditorComponent component)
        {
            ChannelDescription = description;
            ChannelComponent = component;
        }

        public IEditorComponent ChannelComponent { get; private set; }
        public IChannelDescription ChannelDescription { get; private set; }
    }

    public class HostAuxiliaryChannelCollection : SynchronizableCollection<IAuxiliaryChannel>, IAuxiliaryChannelCollection
    {
        public IAuxiliaryChannel CreateChannel(ISymbol symbol, IEditorComponent component) { return new HostAuxiliaryChannel(HostChannelDescription.OfChannel(symbol), component); }
    }

    public class HostDataAcquisition : IDataAcquisition
    {
        public HostDataAcquisition()
        {
            Detectors = new HostDetectorCollection();
            Channels = new HostAuxiliaryChannelCollection();
        }

        public IDetectorCollection Detectors { get; private set; }
        public IAuxiliaryChannelCollection Channels { get; private set; }
        public IChannelDescription CreateChannelDescription(ISymbol symbol, ICommand on, ICommand off, MethodTimeRange range) { return new HostChannelDescription(symbol, on, off) { AcquisitionTimeRange = range }; }
        public IChannelDescription CreateChannelDescription(ISymbol symbol, ICommand on, ICommand off) { return new HostChannelDescription(symbol, on, off); }
        public IChannelDescription CreateChannelDescription(ISymbol symbol) { return HostChannelDescription.OfChannel(symbol); }
    }

    public class HostPumpDescriptionCollection : SynchronizableCollection<IPumpDescription>, IPumpDescriptionCollection { }
    public class HostEluentGeneratorCollection : SynchronizableCollection<IEluentGenerator>, IEluentGeneratorCollection { }

    /// <summary>The pump subsystem: the collections are kept; building pump descriptions is not part of the stand-in yet.</summary>
    public class HostPumpSubsystem : IPumpSubsystem
    {
        public HostPumpSubsystem()
        {
            Pumps = new HostPumpDescriptionCollection();
            EluentGenerators = new HostEluentGeneratorCollection();
        }

        public IPumpDescriptionCollection Pumps { get; private set; }
        public IEluentGeneratorCollection EluentGenerators { get; private set; }

        private static NotSupportedException NotYet() { return new NotSupportedException("Pump descriptions are not part of the method editor stand-in yet."); }
        public IEluentGenerator CreateEluentGenerator(IDevice device, IGradientProperty concentrationProperty) { return new HostEluentGenerator(device, concentrationProperty); }
        public ICurveProperty CreateCurveProperty(INumericProperty curveSymbol, ICurveInterpolation interpolation) { return new HostCurveProperty(curveSymbol, interpolation); }
        public ICurveProperty CreateCurveProperty(INumericProperty curveSymbol) { return new HostCurveProperty(curveSymbol, null); }
        public IGradientProperty CreateGradientProperty(INumericProperty gradientSymbol, ICurveProperty controllingCurveProperty) { return new HostGradientProperty(gradientSymbol, controllingCurveProperty); }
        public ISolventProperty CreateSolventProperty(IStruct solventSymbol, ICurveProperty controllingCurveProperty, int pumpHeadId) { throw NotYet(); }
        public IPumpDescription CreatePumpDescription(IDevice device) { return new HostPumpDescription(device); }
        public IPumpDescription CreatePumpDescription(IDevice device, IGradientProperty flowProperty, ICurveProperty curveProperty, ISolventPropertyCollection solvents) { throw NotYet(); }
        public ISolventPropertyCollection CreateSolventPropertyCollection(IDictionary<string, IStruct> solventSymbols, ICurveProperty controllingCurveProperty) { throw NotYet(); }
        public ISymbol GetDefaultCurveSymbol(IDevice device) { return device.Child("Curve"); }
        public IDictionary<string, IStruct> GetDefaultSolventSymbols(IDevice device) { return device.Children.OfType<IStruct>().Where(s => s.Name.StartsWith("%")).ToDictionary(s => s.Name, s => s); }
    }

    public class HostChromatographySystem : IChromatographySystem
    {
        public HostChromatographySystem()
        {
            Injectors = new HostInjectorSubsystem();
            DataAcquisition = new HostDataAcquisition();
            PumpSubsystem = new HostPumpSubsystem();
        }

        public HostInjectorSubsystem Injectors { get; private set; }
        public IDataAcquisition DataAcquisition { get; private set; }
        public IInjectorSubsystem InjectorSubsystem { get { return Injectors; } }
        public IPumpSubsystem PumpSubsystem { get; private set; }
    }
}
