using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;

using Mivotor.CouloChemIII.Properties;

namespace Mivotor.CouloChemIII
{
    /// <summary>
    /// One digital input of the unit. Its State follows the input bits of the status replies; it
    /// has a device only when the input is enabled in the configuration.
    /// </summary>
    internal class CouloChemIII_Input
    {
        private IDevice m_dev;
        private IIntProperty m_prop_State;

        internal void Create(IDDK ddk, string name, IDevice owner)
        {
            m_dev = ddk.CreateDevice(name, Resources.hidInput);
            m_dev.SetOwner(owner);

            ITypeInt stateType = ddk.CreateInt(0, 1);
            stateType.AddNamedValue("Off", 0);
            stateType.AddNamedValue("On", 1);
            m_prop_State = m_dev.CreateProperty("State", Resources.hidStateI, stateType);
        }

        internal void Update(bool active)
        {
            if (m_prop_State != null)
            {
                m_prop_State.Update(active ? 1 : 0);
            }
        }
    }
}
