// Stand-in for the Torrerix DDK (V1) and the server: devices and channels on an instrument, the
// ports drivers offer each other (inputs, pump-stroke sync) and take from others (a sampler's purge
// port, offered here by a simulated sampler driver), property requests across drivers, the
// configuration queries (OnSendReceive) and ramps written to properties.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using Mivotor.Torrerix.Symbols;

[assembly: System.Reflection.AssemblyFileVersion("7.3.0.0")]

namespace Mivotor.Torrerix.DDK.Implementation
{
    public abstract class PortBase : IPort_User
    {
        protected PortBase(string portName, string driverName, PortTypes portType)
        {
            PortName = portName;
            DriverName = driverName;
            PortType = portType;
        }

        public string PortName { get; }
        public string DriverName { get; }
        public PortTypes PortType { get; }
        /// <summary>The drivers that hold the port.</summary>
        public IList<IPortUsingDriver> AllocatedBy { get; } = new List<IPortUsingDriver>();
    }

    /// <summary>A digital input a driver offers; keeps its last state.</summary>
    public class InputPort : PortBase, IInputPort_Provider
    {
        public InputPort(string name) : base(name, name, PortTypes.Input) { }

        public bool? State { get; private set; }

        public void Update(bool state)
        {
            State = state;
        }
    }

    /// <summary>The pump-stroke port a pump offers; a sampler driver (the server here) uses it.</summary>
    public class PumpStrokePort : PortBase, IPumpStrokePort_Provider
    {
        public PumpStrokePort(string portName, string driverName) : base(portName, driverName, PortTypes.PumpStroke) { }

        /// <summary>How often the pump reached the sync point.</summary>
        public int SyncPoints { get; private set; }

        public event IPumpStrokePort_Provider_Handler_SV OnGetPumpDeviceName;
        public event IPumpStrokePort_Provider_Handler_BIS OnIsReady;
        public event IPumpStrokePort_Provider_Handler_BV OnIsSyncing;
        public event IPumpStrokePort_Provider_Handler_BV OnIsVirtualMode;
        public event IPumpStrokePort_Provider_Handler_VV OnStartSyncCycle;
        public event Action<PumpStrokePort> SyncPointReached;

        public void FireSyncPoint()
        {
            SyncPoints++;
            SyncPointReached?.Invoke(this);
        }

        // the user's (sampler's) side
        public string PumpDeviceName { get { return OnGetPumpDeviceName?.Invoke(); } }
        public bool IsSyncing { get { return OnIsSyncing != null && OnIsSyncing(); } }
        public bool IsVirtualMode { get { return OnIsVirtualMode != null && OnIsVirtualMode(); } }
        public void StartSyncCycle() { OnStartSyncCycle?.Invoke(); }

        public bool IsReady(out int errorCode, out string errorMessage)
        {
            errorCode = 0;
            errorMessage = string.Empty;
            return OnIsReady == null || OnIsReady(out errorCode, out errorMessage);
        }
    }

    /// <summary>
    /// A sampler's purge port, as a sampler driver would offer it: a purge runs for the given time
    /// (started and stopped events), or fails when the sampler is not ready.
    /// </summary>
    public class SamplerPurgePort : PortBase, ISamplerPurgePort_User
    {
        private readonly object m_lock = new object();
        private Timer m_timer;
        private bool m_purging;

        public SamplerPurgePort(string portName, string samplerDeviceName, bool virtualMode, double purgeSeconds)
            : base(portName, portName, PortTypes.SamplerPurge)
        {
            SamplerDeviceName = samplerDeviceName;
            VirtualMode = virtualMode;
            PurgeSeconds = purgeSeconds;
            Ready = true;
        }

        public string SamplerDeviceName { get; }
        public bool VirtualMode { get; }
        public double PurgeSeconds { get; }
        public bool Ready { get; set; }

        public event PortEventHandler OnPurgeStarted;
        public event PortEventHandler OnPurgeStopped;
        public event PortErrorHandler OnPurgeError;

        public string GetSamplerDeviceName() { return SamplerDeviceName; }
        public bool IsVirtualMode() { return VirtualMode; }
        public bool IsReady(out int errorCode, out string errorMessage)
        {
            errorCode = Ready ? 0 : 1;
            errorMessage = Ready ? string.Empty : "The sampler is not ready to purge.";
            return Ready;
        }
        public bool IsPurging() { lock (m_lock) { return m_purging; } }

        public void StartPurge()
        {
            if (!Ready)
            {
                OnPurgeError?.Invoke(this, 1, "The sampler is not ready to purge.");
                return;
            }
            lock (m_lock)
            {
                m_purging = true;
                m_timer = new Timer(state => StopPurge(), null, (int)(PurgeSeconds * 1000), Timeout.Infinite);
            }
            OnPurgeStarted?.Invoke(this);
        }

        public void StopPurge()
        {
            lock (m_lock)
            {
                if (!m_purging)
                {
                    return;
                }
                m_purging = false;
                m_timer?.Dispose();
                m_timer = null;
            }
            OnPurgeStopped?.Invoke(this);
        }
    }

    public partial class Ddk
    {
        private readonly List<PortBase> m_ports = new List<PortBase>();

        public System.Diagnostics.FileVersionInfo ServerVersion
        {
            get { return FileVersionInfo.GetVersionInfo(typeof(Ddk).Assembly.Location); }
        }

        public IList<PortBase> Ports
        {
            get { lock (m_ports) { return m_ports.ToList(); } }
        }

        public IDevice CreateDeviceOnInstrument(string name, string helpText, long instrumentMap)
        {
            return AddDevice(new Device(this, name, helpText) { InstrumentMap = instrumentMap });
        }

        public IChannel CreateChannelOnInstrument(string name, string helpText, IType signalType, long instrumentMap)
        {
            TypeDouble type = signalType as TypeDouble;
            TypeInt intType = signalType as TypeInt;
            if (type == null && intType != null)
            {
                type = new TypeDouble(intType.Minimum ?? int.MinValue, intType.Maximum ?? int.MaxValue, 0) { Unit = intType.Unit };
            }
            return AddDevice(new Channel(this, name, helpText, type) { InstrumentMap = instrumentMap });
        }

        public IInputPort_Provider CreateInputPort(IPortProvidingDriver driver, string name)
        {
            return AddPort(new InputPort(name));
        }

        public IPumpStrokePort_Provider CreatePumpStrokePort(IPortProvidingDriver driver, string name)
        {
            return AddPort(new PumpStrokePort(name, name));
        }

        public IPort_User AllocatePort(IPortUsingDriver driver, PortTypes type, string name)
        {
            PortBase port = Ports.FirstOrDefault(p => p.PortType == type && string.Equals(p.PortName, name, StringComparison.OrdinalIgnoreCase));
            if (port == null)
            {
                throw new InvalidOperationException("No " + type + " port '" + name + "' is offered.");
            }
            lock (m_ports)
            {
                port.AllocatedBy.Add(driver);
            }
            return port;
        }

        public void FreePort(IPortUsingDriver driver, IPort_User port)
        {
            PortBase p = port as PortBase;
            if (p != null)
            {
                lock (m_ports)
                {
                    p.AllocatedBy.Remove(driver);
                }
            }
        }

        public string GetInstrumentName(InstrumentID instrument)
        {
            return "Instrument_" + ((long)instrument).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Answers from this server's symbols, later on a pool thread as the server does.</summary>
        public void RequestPropertyValue(string instrumentName, string deviceName, string propertyName, RequestPropertyValueCallback callback)
        {
            // a sub-device (a pump's Pressure) answers with its Value
            PropertyBase property = FindProperty(deviceName + "." + propertyName) ?? FindProperty(deviceName + "." + propertyName + ".Value");
            string value = null;
            string unit = null;
            if (property != null)
            {
                IPropertyValue current = property.CurrentValue();
                IDoublePropertyValue d = current as IDoublePropertyValue;
                IIntPropertyValue i = current as IIntPropertyValue;
                IStringPropertyValue s = current as IStringPropertyValue;
                value = d != null ? d.Value?.ToString(CultureInfo.CurrentCulture) : i != null ? i.Value?.ToString(CultureInfo.CurrentCulture) : s?.Value;
                unit = property.Type.Unit;
            }
            if (property == null)
            {
                FindPeerProperty(instrumentName, deviceName, propertyName, out value, out unit);
            }
            RequestPropertyValueArgs args = new RequestPropertyValueArgs(value != null, value, unit)
            {
                InstrumentName = instrumentName, DeviceName = deviceName, PropertyName = propertyName,
            };
            ThreadPool.QueueUserWorkItem(state => callback?.Invoke(args));
        }

        public void AuditMessage(AuditLevel level, string text)
        {
            AddAuditMessage(null, level, text);
        }

        #region Server side

        /// <summary>Another driver (a sampler) offers a purge port.</summary>
        public SamplerPurgePort OfferSamplerPurgePort(string portName, string samplerDeviceName, bool virtualMode, double purgeSeconds)
        {
            return AddPort(new SamplerPurgePort(portName, samplerDeviceName, virtualMode, purgeSeconds));
        }

        /// <summary>The configuration program's query to the driver (IDriverSendReceive).</summary>
        public string SendReceive(string input)
        {
            IDriverSendReceive driver = Driver as IDriverSendReceive;
            if (driver == null)
            {
                throw new NotSupportedException("The driver answers no configuration queries.");
            }
            string output;
            driver.OnSendReceive(this, input, out output);
            return output;
        }

        /// <summary>
        /// Writes a ramp to a double property as a method step does (start and end value, duration
        /// in minutes), then syncs. Returns an error text, or null.
        /// </summary>
        public string WriteRamp(string path, double start, double end, double minutes)
        {
            DoubleProperty property = FindProperty(path) as DoubleProperty;
            if (property == null || !property.AcceptsRamps)
            {
                return "no ramp property " + path;
            }
            string error;
            double ignored;
            if (!((TypeDouble)property.DataType).TryParse(start.ToString(CultureInfo.InvariantCulture), out ignored, out error) ||
                !((TypeDouble)property.DataType).TryParse(end.ToString(CultureInfo.InvariantCulture), out ignored, out error))
            {
                return property.Path + ": " + error;
            }
            try
            {
                property.RaiseSetRamp(new SetDoubleRampEventArgs(property, null, start, end, new RetentionTime(minutes)));
            }
            catch (Exception ex)
            {
                return property.Path + ": " + ex.Message;
            }
            Sync();
            return null;
        }

        internal void Register(Device device)
        {
            AddDevice(device);
        }

        #endregion

        private T AddPort<T>(T port) where T : PortBase
        {
            lock (m_ports)
            {
                m_ports.Add(port);
            }
            return port;
        }
    }
}
