using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;

namespace Brimerel.Vanquish.Utils.Modules
{
    /// <summary>
    /// A debug channel that records one firmware value ("Name" or "Name,index" of a list
    /// parameter) each time the module reports it while the channel acquires.
    /// </summary>
    public class VanquishModule_ChannelDebug : IVanquish_Module
    {
        private readonly string m_Name;
        private readonly string m_FirmwareName;
        private readonly int m_Index = -1;
        private readonly string m_Unit;
        private readonly double m_Factor;
        private readonly int m_Digits;
        private readonly long m_InstrumentMap;
        private IDriverInfo m_DriverInfo;
        private IChannel m_Channel;
        private DateTime m_AcqStart;

        public VanquishModule_ChannelDebug(string name, string firmwareIdChannel, string unit, double factor, int digits, long instrumentMap)
        {
            m_Name = name;
            string[] parts = (firmwareIdChannel ?? string.Empty).Split(',');
            m_FirmwareName = parts[0];
            if (parts.Length > 1 && !int.TryParse(parts[1], out m_Index))
            {
                m_Index = 0;
            }
            m_Unit = unit;
            m_Factor = factor == 0 ? 1 : factor;
            m_Digits = digits;
            m_InstrumentMap = instrumentMap;
        }

        public IChannel Channel { get { return m_Channel; } }

        public void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            m_DriverInfo = driverInfo;
            ITypeDouble type = driverInfo.DDK.CreateDouble(-1.0e9, 1.0e9, m_Digits);
            type.Unit = m_Unit;
            m_Channel = driverInfo.DDK.CreateChannelOnInstrument(m_Name, "Debug channel: firmware value " + m_FirmwareName, type, m_InstrumentMap);
            m_Channel.SetOwner(owner);
            m_Channel.AcquisitionOnCommand.OnCommand += e =>
            {
                m_AcqStart = DateTime.Now;
                m_Channel.AcquisitionStateProperty.Update((int)AcquisitionStates.On);
            };
            m_Channel.AcquisitionOffCommand.OnCommand += e =>
            {
                m_Channel.AcquisitionStateProperty.Update((int)AcquisitionStates.Off);
                m_Channel.NoMoreData();
            };
        }

        public bool isAcqRunning()
        {
            return m_Channel != null && m_Channel.AcquisitionStateProperty.Value.GetValueOrDefault() != (int)AcquisitionStates.Off;
        }

        public bool Connect()
        {
            m_Channel.SignalFactorProperty.Update(m_Factor);
            m_Channel.AcquisitionStateProperty.Update((int)AcquisitionStates.Off);
            return true;
        }

        public bool Disconnect()
        {
            return true;
        }

        public bool ReadyForInject()
        {
            return !isAcqRunning();
        }

        public string ModuleName()
        {
            return m_Name;
        }

        public IDevice DDKDevice { get { return m_Channel; } }

        public void OnStatusChange(VanquishCommPackage package)
        {
            if (!isAcqRunning() || package == null || !package.IsStatusFromProperty(m_FirmwareName))
            {
                return;
            }
            int? value = VanquishUtilities.GetIntParameterFromResponse(package.Response, Math.Max(0, m_Index));
            if (value != null)
            {
                long ns = (long)((DateTime.Now - m_AcqStart).TotalMilliseconds * 1000000.0);
                m_Channel.UpdateDataEx(new[] { new DataPointInt64(ns, value.Value) });
            }
        }

        public void OnRevoked(IPort_User port)
        {
        }

        public IEnumerable<IVanquish_Module> ChildModules { get { return Enumerable.Empty<IVanquish_Module>(); } }
    }

    /// <summary>
    /// Base of the small modules below: a list of firmware-bound properties that get the status
    /// messages.
    /// </summary>
    public abstract class VanquishModule_Base : IVanquish_Module
    {
        protected IDriverInfo m_DriverInfo;
        protected IVanquish_CommunicationLink m_CommLink;
        protected IDevice m_Owner;
        protected readonly List<IVanquish_Property> m_Properties = new List<IVanquish_Property>();

        public virtual void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            m_DriverInfo = driverInfo;
            m_CommLink = commLink;
            m_Owner = owner;
        }

        public virtual bool Connect() { return true; }
        public virtual bool Disconnect() { return true; }
        public bool ReadyForInject() { return true; }
        public abstract string ModuleName();
        public IDevice DDKDevice { get { return m_Owner; } }

        public virtual void OnStatusChange(VanquishCommPackage package)
        {
            foreach (IVanquish_Property property in m_Properties)
            {
                property.UpdateParameter(package);
            }
        }

        public void OnRevoked(IPort_User port)
        {
        }

        public IEnumerable<IVanquish_Module> ChildModules { get { return Enumerable.Empty<IVanquish_Module>(); } }
    }

    /// <summary>
    /// The module's LED bar: its brightness (0-100 %, written to "LedBar.Brightness") and the
    /// status it shows ("LedBar.Status").
    /// </summary>
    public class VanquishModule_LedBar : VanquishModule_Base
    {
        private readonly string m_Prefix;

        public VanquishModule_LedBar(string namePrefix)
        {
            m_Prefix = namePrefix ?? string.Empty;
        }

        public IIntProperty Brightness { get; private set; }
        public IIntProperty Status { get; private set; }

        public override void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            base.Init(driverInfo, commLink, owner);
            Brightness = Bind(owner.CreateProperty(m_Prefix + "LedBarBrightness", "Brightness of the LED bar in percent.", Percent(driverInfo)), "LedBar.Brightness", false);
            Status = Bind(owner.CreateProperty(m_Prefix + "LedBarStatus", "The status the LED bar shows (as the module reports it).", driverInfo.DDK.CreateInt(0, 255)), "LedBar.Status", true);
        }

        private static ITypeInt Percent(IDriverInfo driverInfo)
        {
            ITypeInt type = driverInfo.DDK.CreateInt(0, 100);
            type.Unit = "%";
            return type;
        }

        private IIntProperty Bind(IIntProperty property, string firmwareName, bool readOnly)
        {
            Vanquish_PropertyInt linked = new Vanquish_PropertyInt(property);
            linked.InitSymbol(m_CommLink, firmwareName, readOnly);
            m_Properties.Add(linked);
            return property;
        }

        public override string ModuleName()
        {
            return "LedBar";
        }
    }

    /// <summary>
    /// Locking of the module to one host: "LockedBy" names the host that holds the lock ("" when
    /// free); the commands Lock and Unlock take and give back the lock of this driver. A lock
    /// held by another host makes the device not ready ("Locked").
    /// </summary>
    public class VanquishModule_LockingSupport : VanquishModule_Base, IDisposable
    {
        public class LockedByEventArgs : EventArgs
        {
            public LockedByEventArgs(string lockedBy)
            {
                LockedBy = lockedBy;
            }

            public string LockedBy { get; private set; }
        }

        private readonly bool m_IsDemoMode;
        private IStringProperty m_LockedBy;
        private string m_OwnLock;

        public VanquishModule_LockingSupport(bool isDemoMode)
        {
            m_IsDemoMode = isDemoMode;
        }

        public event EventHandler<LockedByEventArgs> LockedByPropertyChanged;

        public override void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            base.Init(driverInfo, commLink, owner);
            m_LockedBy = owner.CreateProperty("LockedBy", "The host that holds the lock of the module (empty: not locked).", driverInfo.DDK.CreateString(64));
            m_LockedBy.Writeable = false;
            ICommand lockCommand = owner.CreateCommand("Lock", "Locks the module to this driver.");
            lockCommand.OnCommand += e =>
            {
                m_OwnLock = "USB-" + (m_IsDemoMode ? "0" : (m_DriverInfo as IVanquish_DriverCallbacks)?.USBAddress);
                m_CommLink.TaskSend("Lock", m_IsDemoMode ? "0" : (m_DriverInfo as IVanquish_DriverCallbacks)?.USBAddress);
            };
            ICommand unlockCommand = owner.CreateCommand("Unlock", "Gives back the lock of this driver.");
            unlockCommand.OnCommand += e =>
            {
                m_CommLink.TaskSend("Unlock");
            };
        }

        public override void OnStatusChange(VanquishCommPackage package)
        {
            if (package == null || !package.IsStatusFromProperty("LockedBy"))
            {
                return;
            }
            string lockedBy = VanquishUtilities.GetStringParameterFromResponse(package.Response) ?? string.Empty;
            if (lockedBy != m_LockedBy.Value)
            {
                m_LockedBy.Update(lockedBy);
                LockedByPropertyChanged?.Invoke(this, new LockedByEventArgs(lockedBy));
            }
        }

        /// <summary>"Locked" while another host holds the lock.</summary>
        public IEnumerable<string> NotReadyCauses()
        {
            string lockedBy = m_LockedBy == null ? null : m_LockedBy.Value;
            if (!string.IsNullOrEmpty(lockedBy) && lockedBy != m_OwnLock)
            {
                yield return "Locked";
            }
        }

        public override string ModuleName()
        {
            return "LockingSupport";
        }

        public void Dispose()
        {
            LockedByPropertyChanged = null;
        }
    }
}
