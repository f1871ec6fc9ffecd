/*
 * Returns the access list's additional information for a driver ID under a given application
 * token, loading the list on first use.
 */
using Mivotor.Torrerix.Common.Sii.AccessList;


namespace Brimerel.Torrerix.Sii.Implementation
{
    /// <summary>
    /// allows access to the global access list
    /// </summary>
    internal class SiiAccessList
    {
        private AccessList accessList;

        public string GetAdditionalInfo(string siiApplicationToken, string driverID)
        {
            if (accessList == null)
            {
                // Read once per instance and reused afterwards, so this instance does not see
                // later changes to the stored list.
                accessList = AccessListSerialization.SecuredReadFrom();
            }
            var checker = new AccessListChecks(accessList, siiApplicationToken);
            var driverInfo = new AccessListContext<string>(driverID, string.Empty);
            return checker.GetAdditionalInfo(driverInfo);
        }
    }
}
