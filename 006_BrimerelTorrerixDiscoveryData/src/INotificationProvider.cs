/*
 * Messaging contract: send a change notification to all, to one client or to a group, join a
 * group, and request group lists.
 */
using Brimerel.Torrerix.Discovery.Data.Shared;

namespace Brimerel.Torrerix.Discovery.Data
{
    public interface INotificationProvider
    {
        void GetGroups(bool mineOnly);
        void JoinGroup(string groupName, SenderInfo senderInfo);
        void SendToAll(NotificationMessage message);
        void SendToClient(NotificationMessage message);
        void SendToGroup(NotificationMessage message);
    }
}
