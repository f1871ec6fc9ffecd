namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    /// <summary>
    /// A dispatch for the SyncType.
    /// </summary>
    /// <typeparam name="SyncType">Synchronization type that actions should be dispatched on.</typeparam>
    /// <typeparam name="T">Synchronized object to create from actions.</typeparam>
    /// <param name="syncType">Synchronization type that actions should be dispatched on.</param>
    /// <returns>T</returns>
    internal delegate T ObjectFactory<SyncType, T>(SyncType syncType);
}
