namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class BonanzaConfiguration
    {
        /// <summary>Drops the schematic display and the outside provider the configuration used.</summary>
        private void ReleaseResources()
        {
            m_ctrlDisplay = null;
            ExternalProvider = null;
            disposed = true;
        }

        /// <summary>From the finalizer: the configuration holds no native resources of its own.</summary>
        private void ReleaseNativeResources()
        {
            disposed = true;
        }
    }
}
