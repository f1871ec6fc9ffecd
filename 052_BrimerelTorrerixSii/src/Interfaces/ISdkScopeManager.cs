/*
 * Declares reference counting of objects with throwing and Try variants, logon credentials held as
 * a SecureString, an application token, the discovery mode and two switches that deny manual
 * actions.
 */
using System.Security;

namespace Brimerel.Torrerix.Sii.Interfaces
{
    public interface ISdkScopeManager
    {
        void AddReference(object obj);

        void RemoveReference(object obj);

        bool TryAddReference(object obj);

        bool TryRemoveReference(object obj);

        void SetLogonCredentials(string userName, SecureString password);

        bool CredentialsSet { get; }

        void SetSiiApplicationToken(string token);

        SiiDiscoveryMode DiscoveryMode { get; set; }

        void SetDenyManualInject();

        void SetDenyManualActionsWhenSequenceRunning();
    }
}
