namespace Brimerel.Torrerix.Sii.Interfaces
{
    /// <summary>Specifies whether SiiInstruments are discovered by Torrerix's Discovery Service or by SIIs own sppoofed service.</summary>
    public enum SiiDiscoveryMode
    {
        /// <summary>Torrerix's Discovery Service</summary>
        UseDiscoveryService = 0,

        /// <summary>SIIs own sppoofed service</summary>
        UseSiiDiscovery
    }
}
