/*
 * SignalR hub that tracks connections and group membership in static dictionaries, which every hub
 * instance shares because SignalR creates a hub per call. OnConnectedAsync and OnDisconnectedAsync
 * keep the connection map current, JoinGroup adds the caller to a SignalR group and records that
 * membership, and GetGroups reads the record back.
 */
using System.Collections.Concurrent;

using Microsoft.AspNetCore.SignalR;

using Brimerel.Torrerix.Discovery.Common.Auth;
using Brimerel.Torrerix.Discovery.Data;
using Brimerel.Torrerix.Discovery.Data.Shared;

namespace Brimerel.Torrerix.Discovery.Notifications.Server;

internal class NotificationsHub : Hub<INotificationProvider>
{
    /// <summary>
    /// Maps each connection id to the caller header value read when the connection opened.
    /// </summary>
    private static readonly ConcurrentDictionary<string, string> _connections = new();
#pragma warning disable CS8602 // Dereference of a possibly null reference.
    private static readonly ConcurrentDictionary<string, ICollection<string>> _groups = new();
#pragma warning restore CS8602 // Dereference of a possibly null reference.

    public ICollection<string> GetGroups(bool mineOnly)
    {
        var groupNames = _groups.Select(g => g.Key).ToList();
        if (mineOnly)
        {
            // For example, with group a holding [c1] and group b holding [c2], caller c1 gets only
            // a.
            groupNames = groupNames.Where(x => _groups.Any(g => x.Equals(g.Key) && g.Value?.Contains(Context.ConnectionId) == true)).ToList();
        }
        return groupNames;
    }

    public async Task<bool> JoinGroup(string groupName, SenderInfo? senderInfo)
    {
        await Groups.AddToGroupAsync(Context.ConnectionId, groupName);
        // If a concurrent join adds the key first, TryAdd fails, but TryGetValue below still finds
        // that list.
        if (!_groups.ContainsKey(groupName))
        {
            _ = _groups.TryAdd(groupName, new List<string>());
        }

        _ = _groups.TryGetValue(groupName, out var group);
        if (!group.Contains(Context.ConnectionId))
        {
            group.Add(Context.ConnectionId);
        }
        return true;
    }

    public override Task OnConnectedAsync()
    {
        var callerSessionId = DiscoveryHttpMessageHandler.GetCallerHeaderValue(Context.GetHttpContext().Request.Headers);
        _ = _connections[Context.ConnectionId] = callerSessionId;
        return base.OnConnectedAsync();
    }

    public override Task OnDisconnectedAsync(Exception? ex)
    {
        _ = _connections.TryRemove(Context.ConnectionId, out _);
        return base.OnDisconnectedAsync(ex);
    }
}
