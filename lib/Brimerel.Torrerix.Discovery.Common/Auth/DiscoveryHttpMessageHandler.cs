using Brimerel.Torrerix.Discovery.Data;
using Microsoft.AspNetCore.Http;

namespace Brimerel.Torrerix.Discovery.Common.Auth
{
    /// <summary>
    /// Identifies the caller of a discovery request by the user header its client sends.
    /// </summary>
    public class DiscoveryHttpMessageHandler
    {
        /// <summary>
        /// Returns the caller's user header, or null when the request has none.
        /// </summary>
        public static string GetCallerHeaderValue(IHeaderDictionary headers)
        {
            if (headers != null && headers.TryGetValue(Constants.UserHeader, out var value))
            {
                return value.ToString();
            }
            return null;
        }
    }
}
