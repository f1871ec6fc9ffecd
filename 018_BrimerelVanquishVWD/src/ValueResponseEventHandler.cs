using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.VWD
{
    /// <summary>
    /// Delegates for triggered value response responses.
    /// </summary>
    public delegate void ValueResponseEventHandler(object sender, VanquishCommPackage cmd);
}
