using log4net;
using System;
using System.Linq;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;
using Brimerel.Torrerix.Adapt.Signature.Library.Models;
using Brimerel.Torrerix.Adapt.Signature.Models;

namespace Brimerel.Torrerix.Adapt.Signature
{
    internal static class Utils
    {
        private static readonly ILog s_Log = LogManager.GetLogger("Adapt.Signature");

        /// <summary>
        /// Traverses the tree of the device model and returns the device resolved to the specified xPath string.
        /// </summary>
        /// <param name="match">Sub-device xPath.</param>
        /// <param name="rootDevice"></param>
        /// <returns></returns>
        internal static ICmDevice GetTargetDevice(string match, ICmDevice rootDevice)
        {
            // Returns null for an unresolved path, after a debug log.
            ICmDevice targetDevice = rootDevice.FindDevice(match);
            if (targetDevice is null)
            {
                s_Log.Debug($"Found no device with xPath {match}.");
            }
            return targetDevice;
        }

        /// <summary>
        /// check whether the parent path match with the child path
        /// </summary>
        /// <param name="parentPath"></param>
        /// <param name="childPath"></param>
        /// <returns></returns>
        internal static bool IsParentPath(string parentPath, string childPath)
        {
            // Only ancestors are walked, so a path is never its own parent. For example, ("a.b",
            // "a.b") is false, while ("a", "a.b.c") is true via "a.b" and then "a".
            string localparentPath = GetParentPath(childPath);
            while (!String.IsNullOrWhiteSpace(localparentPath))
            {
                if (localparentPath == parentPath)
                {
                    return true;
                }
                localparentPath = GetParentPath(localparentPath);
            }

            return false;
        }
        /// <summary>
        /// get the parent path of the child
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        internal static string GetParentPath(string path)
        {
            // A path without a dot gives index 0 and returns "", which ends the loop above. For
            // example, "a.b.c" gives "a.b" and "a" gives "". A null path throws.
            int index = Math.Max(0, path.LastIndexOf('.'));
            return path.Substring(0, index);
        }
    }
}
