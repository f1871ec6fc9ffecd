/*
 * Implements ICmSdkProxy by passing each factory, instrument access, unit converter and logon
 * request straight to the matching static CmSdk member, so code that holds only the interface
 * still reaches the SDK.
 */
using Brimerel.Torrerix.Sdk.Common;
using Brimerel.Torrerix.Sdk.Instruments.Symbols;
using Brimerel.Torrerix.Sdk.Interfaces.Data;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments;
using Brimerel.Torrerix.Sdk.Interfaces.Types;
using Brimerel.Torrerix.Sdk.Interfaces.UserManagement;
using Brimerel.Torrerix.Sii.Interfaces;

namespace Brimerel.Torrerix.Sii.Utilities
{
    class CmSdkProxy : ICmSdkProxy
    {
        public IItemFactory GetItemFactory()
        {
            return CmSdk.GetItemFactory();
        }

        public ITypeFactory GetTypeFactory()
        {
            return CmSdk.GetTypeFactory();
        }

        public IInstrumentAccess GetInstrumentAccess()
        {
            return CmSdk.GetInstrumentAccess();
        }

        public IUnitConverter GetUnitConverter()
        {
            return CmSdk.GetUnitConverter();
        }

        /// <summary>
        /// Nothing is cached here; each read returns whatever CmSdk.Logon gives at that moment.
        /// </summary>
        public ILogon Logon
        {
            get
            {
                return CmSdk.Logon;
            }
        }
    }
}
