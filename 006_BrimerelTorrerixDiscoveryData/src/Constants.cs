/*
 * String constants naming the notifications hub path, the user header and the broadcast method.
 */
namespace Brimerel.Torrerix.Discovery.Data
{
    public class Constants
    {
        public const string NotificationsPath = "/hub/notifications";
        public const string UserHeader = "User";
        public const string SendToAllMethodName = "SendToAll";
    }
}
