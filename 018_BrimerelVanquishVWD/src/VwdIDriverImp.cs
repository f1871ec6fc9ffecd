/*
 * Presents the driver to the DDK host through IDriver and IDriverSendReceive. Every member,
 * including the Configuration getter and setter, forwards to one Driver instance that is created
 * in the constructor.
 */
using System.Reflection;
using Mivotor.Torrerix.DDK;

namespace Brimerel.Vanquish.VWD
{
    [DriverID("Brimerel.Vanquish.VWD")]
    public class VwdIDriverImp : IDriver, IDriverSendReceive
    {
        private readonly Driver m_CommonDriverClass;

        public VwdIDriverImp()
        {
            // Passes itself as the base driver, along with the embedded default configuration and
            // the ID read from its own DriverID attribute. The ?. operator yields null if that
            // attribute is absent.
            m_CommonDriverClass = new Driver(
                baseDriver: this,
                defaultCfgStr: Properties.Resources.VanquishVWD_DefaultConfig,
                driverID: GetType().GetCustomAttribute<DriverIDAttribute>(false)?.DriverID);
        }

        #region IDriver Members

        public string Configuration
        {
            set { this.m_CommonDriverClass.Configuration = value; }
            get { return this.m_CommonDriverClass.Configuration; }
        }

        public void Connect()
        {
            this.m_CommonDriverClass.Connect();
        }

        public void Disconnect()
        {
            this.m_CommonDriverClass.Disconnect();
        }

        public void Exit()
        {
            this.m_CommonDriverClass.Exit();
        }

        public void Init(IDDK ddk)
        {
            this.m_CommonDriverClass.Init(ddk);
        }

        public void OnSendReceive(IDDK cmDDK, string inputString, out string outputString)
        {
            this.m_CommonDriverClass.OnSendReceive(cmDDK, inputString, out outputString);
        }

        #endregion
    }
}
