/*
 * Resolves a placeholder token by reading the online symbol of the same name from one device. A
 * token with no matching symbol is returned unchanged.
 */
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;

namespace Brimerel.Torrerix.Adapt.Signature.Resolvers
{
    internal class SystemTokenResolver : ITokenResolver
    {
        #region Private Fields and Constants

        private readonly ICmDevice m_Device;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        internal SystemTokenResolver(ICmDevice device)
        {
            // A null device fails here, at construction, instead of at the first token that is
            // resolved.
            m_Device = device ?? throw new System.ArgumentNullException(nameof(device));
        }

        #endregion

        string ITokenResolver.ResolveToken(string token)
        {
            if (TryGetPropertyValue(token, out var propertyValue))
                return propertyValue;
            return token;
        }


        private bool TryGetPropertyValue(string token, out string propertyValue)
        {
            // `Trim` strips every leading and trailing angle bracket, so both "<Foo>" and
            // "<<Foo>>" become "Foo". A token made only of brackets becomes blank, and it is then
            // returned unchanged without a symbol lookup.
            var propertyName = token.Trim(new[] { '<', '>' });
            if (!string.IsNullOrWhiteSpace(propertyName) && m_Device.TryGetOnlineSymbolValue(propertyName, out string tokenValue))
            {
                propertyValue = tokenValue;
                return true;
            }

            propertyValue = null;
            return false;
        }
    }
}
