using System.IO;
using Mivotor.Torrerix.DDK;

namespace Mivotor.Pump4000Driver
{
    /// <summary>
    /// What every model's entry class does: it creates the Pump4000_Driver for its model variant
    /// with the model's default configuration (an XML file shipped in the assembly) and hands the
    /// server's calls on to it.
    /// </summary>
    public abstract class Pump4000_DriverEntry : IDriver, IDriverSendReceive, IPortProvidingDriver, IPortUsingDriver
    {
        readonly Pump4000_Driver m_driver;

        protected Pump4000_DriverEntry(string defaultConfigurationResource, PumpModelVariantEnums variant)
        {
            m_driver = new Pump4000_Driver(this, ReadDefaultConfiguration(defaultConfigurationResource), variant);
        }

        /// <summary>A default configuration shipped in the assembly ("Configurations/&lt;name&gt;").</summary>
        public static string ReadDefaultConfiguration(string name)
        {
            using (Stream stream = typeof(Pump4000_DriverEntry).Assembly.GetManifestResourceStream("Mivotor.Pump4000Driver.Configurations." + name))
            {
                if (stream == null)
                {
                    throw new FileNotFoundException("No default configuration " + name + " in the driver.");
                }
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        internal Pump4000_Driver Driver { get { return m_driver; } }

        public string Configuration
        {
            get { return m_driver.Configuration; }
            set { m_driver.Configuration = value; }
        }

        public void Init(IDDK ddk)
        {
            m_driver.Init(ddk);
        }

        public void Connect()
        {
            m_driver.Connect();
        }

        public void Disconnect()
        {
            m_driver.Disconnect();
        }

        public void Exit()
        {
            m_driver.Exit();
        }

        public void OnSendReceive(IDDK ddk, string input, out string output)
        {
            m_driver.OnSendReceive(ddk, input, out output);
        }

        public void InitPorts(IDDK ddk)
        {
            m_driver.InitPorts(ddk);
        }

        public void OnRevoked(IPort_User port)
        {
            m_driver.OnRevoked(port);
        }
    }

    /// <summary>The high-pressure gradient pumps (HPG-3200RS, HPG-3400RS).</summary>
    [DriverID("Mivotor.PumpHPG3X00RS")]
    public class PumpHPG3X00RSDriver : Pump4000_DriverEntry
    {
        public PumpHPG3X00RSDriver()
            : base("HPG3X00RS_Default.xml", PumpModelVariantEnums.HPG)
        {
        }
    }

    /// <summary>The nano/capillary pump with its loading pump, column oven and valves (NCS-3500RS).</summary>
    [DriverID("Mivotor.PumpNCS3500RS")]
    public class PumpNCS3500RSDriver : Pump4000_DriverEntry
    {
        public PumpNCS3500RSDriver()
            : base("NCS3500RS_Default.xml", PumpModelVariantEnums.NCS_35)
        {
        }
    }
}
