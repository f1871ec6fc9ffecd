// Stand-in for the Torrerix user management: the logged-on user and his privileges. The user holds
// the privileges his configuration gives him, read from the environment variable
// TORRERIX_PRIVILEGES (names separated by ',' or ';'); a privilege not listed there is not held.
using System;
using System.Linq;

namespace Mivotor.Torrerix.Common.UserManagement.Logon
{
    public static class LogonData
    {
        public const string PrivilegesVariable = "TORRERIX_PRIVILEGES";

        public static bool HasPrivilege(string privilege)
        {
            string configured = Environment.GetEnvironmentVariable(PrivilegesVariable) ?? string.Empty;
            return configured.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Any(p => string.Equals(p.Trim(), privilege, StringComparison.OrdinalIgnoreCase));
        }
    }
}
