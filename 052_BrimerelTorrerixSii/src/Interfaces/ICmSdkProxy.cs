using Brimerel.Torrerix.Sdk.Interfaces.Data;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments;
using Brimerel.Torrerix.Sdk.Interfaces.Types;
using Brimerel.Torrerix.Sdk.Interfaces.UserManagement;

namespace Brimerel.Torrerix.Sii.Interfaces
{
    /// <summary>
    /// Wraps the Torrerix SDK factories. MethodCache uses GetItemFactory to read instrument
    /// methods.
    /// </summary>
    internal interface ICmSdkProxy
    {
        IItemFactory GetItemFactory();

        ITypeFactory GetTypeFactory();

        IInstrumentAccess GetInstrumentAccess();

        IUnitConverter GetUnitConverter();

        ILogon Logon { get; }
    }
}
