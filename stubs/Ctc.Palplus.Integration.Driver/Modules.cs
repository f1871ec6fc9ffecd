// Stand-in for the sampler SDK's module model: the modules, tools, trays and vial positions of the
// simulated autosampler, kept in memory.
using System;
using System.Collections.Generic;

namespace Ctc.Palplus.Integration.Driver.Modules
{
    /// <summary>
    /// A module of the sampler (head, syringe tool, tray holder, agitator, barcode reader, injector...).
    /// </summary>
    public interface IModule
    {
        string Name { get; }
        string Address { get; }
        string ModuleType { get; }
        object this[string propertyName] { get; set; }
    }

    public class Module : IModule
    {
        private readonly Dictionary<string, object> m_properties = new Dictionary<string, object>();

        public Module(string name, string address, string moduleType)
        {
            Name = name;
            Address = address;
            ModuleType = moduleType;
        }

        public string Name { get; private set; }
        public string Address { get; private set; }
        public string ModuleType { get; private set; }

        /// <summary>
        /// Module property; null when the module has no such property.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                object value;
                return m_properties.TryGetValue(propertyName, out value) ? value : null;
            }
            set { m_properties[propertyName] = value; }
        }

        public override string ToString()
        {
            return string.Format("{0} ({1}) at {2}", Name, ModuleType, Address);
        }
    }

    /// <summary>
    /// A vial position of a tray. Its location is "tray name:position number".
    /// </summary>
    public interface ISamplePosition
    {
        string Location { get; }
        int Number { get; }
        ITray Tray { get; }
        bool HasVial { get; }
        string Barcode { get; }
        /// <summary>Liquid left in the vial, µL.</summary>
        double Volume { get; }
    }

    public interface ITray : IModule
    {
        string ContainerName { get; }
        string TrayType { get; }
        IList<ISamplePosition> Positions { get; }
    }

    public class SamplePosition : ISamplePosition
    {
        public SamplePosition(ITray tray, int number)
        {
            Tray = tray;
            Number = number;
        }

        public string Location { get { return Tray.Name + ":" + Number; } }
        public int Number { get; private set; }
        public ITray Tray { get; private set; }
        public bool HasVial { get; set; }
        public string Barcode { get; set; }
        public double Volume { get; set; }
    }

    public class Tray : Module, ITray
    {
        private readonly List<ISamplePosition> m_positions = new List<ISamplePosition>();

        public Tray(string name, string address, string containerName, string trayType, int positionCount)
            : base(name, address, "Tray")
        {
            ContainerName = containerName;
            Reshape(trayType, positionCount);
        }

        public string ContainerName { get; private set; }
        public string TrayType { get; private set; }
        public IList<ISamplePosition> Positions { get { return m_positions; } }

        /// <summary>
        /// Replaces the tray by another type: positions that still exist keep their vials.
        /// </summary>
        public void Reshape(string trayType, int positionCount)
        {
            if (positionCount < 1)
            {
                throw new ArgumentOutOfRangeException("positionCount", "A tray holds at least one vial.");
            }
            TrayType = trayType;
            this["TrayType"] = trayType;
            while (m_positions.Count > positionCount)
            {
                m_positions.RemoveAt(m_positions.Count - 1);
            }
            while (m_positions.Count < positionCount)
            {
                m_positions.Add(new SamplePosition(this, m_positions.Count + 1));
            }
        }
    }
}

namespace Ctc.Palplus.Integration.Driver.Implementation
{
    /// <summary>
    /// Reference from a module property to a definition (e.g. the syringe type of a syringe tool).
    /// </summary>
    public class ModuleReference
    {
        public ModuleReference(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}

namespace Ctc.Palplus.Integration.Driver.DataExchange
{
    /// <summary>
    /// One named value handed to a script.
    /// </summary>
    public class Parameter
    {
        public Parameter(string name, object value, string unit)
        {
            Name = name;
            Value = value;
            Unit = unit;
        }

        public string Name { get; private set; }
        public object Value { get; set; }
        public string Unit { get; set; }
    }

    /// <summary>
    /// Parameters of one sample of a scheduled task, looked up by name (case-insensitive).
    /// </summary>
    public class ParameterCollection : IEnumerable<Parameter>
    {
        private readonly Dictionary<string, Parameter> m_parameters = new Dictionary<string, Parameter>(StringComparer.OrdinalIgnoreCase);

        public int Count { get { return m_parameters.Count; } }

        public Parameter this[string name]
        {
            get
            {
                Parameter parameter;
                return m_parameters.TryGetValue(name, out parameter) ? parameter : null;
            }
        }

        /// <summary>
        /// Adds the parameter, or replaces the one of the same name.
        /// </summary>
        public void Set(string name, object value, string unit)
        {
            m_parameters[name] = new Parameter(name, value, unit);
        }

        public bool Contains(string name)
        {
            return m_parameters.ContainsKey(name);
        }

        public IEnumerator<Parameter> GetEnumerator()
        {
            return m_parameters.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
