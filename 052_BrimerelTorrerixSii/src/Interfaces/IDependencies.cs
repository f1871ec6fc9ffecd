/*
 * Supplies the instrument callback, the SDK scope manager and the SDK proxy as one bundle.
 */
namespace Brimerel.Torrerix.Sii.Interfaces
{
    internal interface IDependencies
    {
        ISiiInstrumentCallback GetInstrumentCallback();

        ISdkScopeManager GetSdkScopeManager();

        ICmSdkProxy GetCmSdkProxy();
    }
}
