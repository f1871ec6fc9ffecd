// Stand-in for the sampler SDK's connection to an autosampler and for the TriPlus II itself: a
// simulated sampler that is plugged in at an address and port of this machine and keeps its modules,
// trays, vials and syringe in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;

using Ctc.Palplus.Integration.Driver.Controls;
using Ctc.Palplus.Integration.Driver.Implementation;
using Ctc.Palplus.Integration.Driver.Modules;

namespace Ctc.Palplus.Integration.Driver
{
    /// <summary>
    /// Raised by the sampler for a request it cannot serve.
    /// </summary>
    public class PalException : Exception
    {
        public PalException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// A simulated autosampler. The layout made by the constructor is one head with a 10 µL sample
    /// syringe, an agitator, a barcode reader, a wash station, one GC injector and one tray holder
    /// with two 15-position trays; vials are placed with PlaceVial.
    /// </summary>
    public class PalSystem
    {
        private static readonly Dictionary<string, PalSystem> s_pluggedIn = new Dictionary<string, PalSystem>();

        private readonly List<IModule> m_modules = new List<IModule>();
        private string m_endPoint;

        public PalSystem(string model, string assignedGC)
        {
            Model = model;
            AssignedGC = assignedGC;
            FirmwareVersion = "2.4.1";
            HardwareVersion = "B";
            Responding = true;

            AddModule(new Module("Head", "1", "Head"));
            Module syringe = AddModule(new Module("Syringe", "1.1", "SampleSyringe"));
            syringe["SyringeType"] = new ModuleReference("10 uL 57 mm");
            syringe["Volume"] = 10.0;
            AddModule(new Module("Agitator", "2", "Agitator"));
            AddModule(new Module("Barcode Reader", "3", "BarcodeReader"));
            AddModule(new Module("Wash Station", "4", "WashStation"));
            AddModule(new Module("GC Inj1", "5", "Injector"));
            AddModule(new Tray("Tray1", "6.1", "Tray Holder 1", "VT15", 15));
            AddModule(new Tray("Tray2", "6.2", "Tray Holder 1", "VT15", 15));

            Scheduler = new SchedulerControl(this);
        }

        public string Model { get; private set; }
        /// <summary>Client role (GC) the sampler serves.</summary>
        public string AssignedGC { get; set; }
        public string FirmwareVersion { get; set; }
        public string HardwareVersion { get; set; }
        /// <summary>False simulates a sampler that stopped answering (cable pulled, power off).</summary>
        public bool Responding { get; set; }
        /// <summary>Number of SDK sessions connected to the sampler.</summary>
        public int Sessions { get; private set; }
        public SchedulerControl Scheduler { get; private set; }

        public IList<IModule> Modules { get { return m_modules; } }

        public IEnumerable<ITray> Trays { get { return m_modules.OfType<ITray>(); } }

        /// <summary>
        /// Every vial position, tray by tray in module order.
        /// </summary>
        public IEnumerable<ISamplePosition> Positions { get { return Trays.SelectMany(tray => tray.Positions); } }

        public T AddModule<T>(T module) where T : IModule
        {
            m_modules.Add(module);
            return module;
        }

        public IModule FindModule(string address)
        {
            return m_modules.FirstOrDefault(module => module.Address == address);
        }

        public IModule FindModuleByType(string moduleType)
        {
            return m_modules.FirstOrDefault(module => module.ModuleType == moduleType);
        }

        /// <summary>
        /// The position at "tray:number" (case-insensitive), or null.
        /// </summary>
        public ISamplePosition FindPosition(string location)
        {
            if (string.IsNullOrEmpty(location))
            {
                return null;
            }
            return Positions.FirstOrDefault(position => string.Compare(position.Location, location.Trim(), true, CultureInfo.InvariantCulture) == 0);
        }

        /// <summary>
        /// Puts a vial with the given label and liquid volume (µL) at a location.
        /// </summary>
        public void PlaceVial(string location, string barcode, double volume)
        {
            SamplePosition position = FindPosition(location) as SamplePosition;
            if (position == null)
            {
                throw new PalException("No vial position " + location);
            }
            position.HasVial = true;
            position.Barcode = barcode;
            position.Volume = volume;
        }

        /// <summary>
        /// Plugs the sampler in at an address and port, where Connect finds it.
        /// </summary>
        public void PlugIn(IPAddress address, int port)
        {
            lock (s_pluggedIn)
            {
                Unplug();
                m_endPoint = new IPEndPoint(address, port).ToString();
                s_pluggedIn[m_endPoint] = this;
            }
        }

        public void Unplug()
        {
            lock (s_pluggedIn)
            {
                if (m_endPoint != null && s_pluggedIn.ContainsKey(m_endPoint) && s_pluggedIn[m_endPoint] == this)
                {
                    s_pluggedIn.Remove(m_endPoint);
                }
                m_endPoint = null;
            }
        }

        /// <summary>
        /// The sampler plugged in at the address and port, or null.
        /// </summary>
        public static PalSystem Find(IPAddress address, int port)
        {
            lock (s_pluggedIn)
            {
                PalSystem pal;
                return s_pluggedIn.TryGetValue(new IPEndPoint(address, port).ToString(), out pal) ? pal : null;
            }
        }

        /// <summary>
        /// Opens an SDK session to the sampler at the address and port.
        /// </summary>
        public static PalSystem Connect(IPAddress address, int port)
        {
            PalSystem pal = Find(address, port);
            if (pal == null || !pal.Responding)
            {
                throw new PalException(string.Format("No sampler answers at {0}:{1}", address, port));
            }
            pal.Sessions++;
            return pal;
        }

        public void Disconnect()
        {
            if (Sessions > 0)
            {
                Sessions--;
            }
        }

        /// <summary>
        /// Homes the sampler: any task is aborted and the syringe is emptied.
        /// </summary>
        public bool Initialize()
        {
            if (!Responding)
            {
                return false;
            }
            Scheduler.Abort();
            return true;
        }

        /// <summary>
        /// Reads the label of the vial at a position with the barcode reader.
        /// </summary>
        public string ReadBarcode(ISamplePosition position)
        {
            if (FindModuleByType("BarcodeReader") == null)
            {
                throw new PalException("No barcode reader installed");
            }
            if (position == null || !position.HasVial)
            {
                throw new PalException("No vial to read at " + (position == null ? "?" : position.Location));
            }
            if (string.IsNullOrEmpty(position.Barcode))
            {
                throw new PalException("No barcode label on the vial at " + position.Location);
            }
            return position.Barcode;
        }
    }
}
