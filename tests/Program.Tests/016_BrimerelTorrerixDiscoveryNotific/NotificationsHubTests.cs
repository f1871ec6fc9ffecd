using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Brimerel.Torrerix.Discovery.Data;
using Brimerel.Torrerix.Discovery.Data.Shared;
using DiscoveryServerHost;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace Program.Tests.F016
{
    public class NotificationsHubTests
    {
        private static HubConnection Connect(int port, string user)
        {
            HubConnection connection = new HubConnectionBuilder()
                .WithUrl("http://127.0.0.1:" + port + Constants.NotificationsPath, o => o.Headers[Constants.UserHeader] = user)
                .Build();
            connection.StartAsync().Wait(10000);
            return connection;
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void HubPushesChangesAndKeepsGroupsAndConnections()
        {
            int port = FreePort();
            var provider = new DataChangeEventProvider();
            using (IWebHost host = DiscoveryServer.Start(port, provider))
            {
                HubConnection alice = Connect(port, "alice");
                HubConnection bob = Connect(port, "bob");
                var received = new BlockingCollection<string>();
                alice.On<NotificationMessage>(Constants.SendToAllMethodName, m => received.Add("alice:" + m.Data.ChangeType + ":" + m.Data.Message + ":" + m.Sender));
                bob.On<NotificationMessage>(Constants.SendToAllMethodName, m => received.Add("bob:" + m.Data.ChangeType + ":" + m.Data.Message + ":" + m.Sender));

                provider.Raise("RegionRemoved Region B", "test");
                var messages = new List<string>();
                Assert.True(received.TryTake(out string first, 10000));
                Assert.True(received.TryTake(out string second, 10000));
                messages.Add(first);
                messages.Add(second);
                Assert.Contains("alice:RegionRemoved:Region B:test", messages);
                Assert.Contains("bob:RegionRemoved:Region B:test", messages);

                Assert.True(alice.InvokeAsync<bool>("JoinGroup", "lab-1", new SenderInfo { Name = "alice" }).Result);
                Assert.Contains("lab-1", alice.InvokeAsync<ICollection<string>>("GetGroups", true).Result);
                Assert.DoesNotContain("lab-1", bob.InvokeAsync<ICollection<string>>("GetGroups", true).Result);
                Assert.Contains("lab-1", bob.InvokeAsync<ICollection<string>>("GetGroups", false).Result);

                var connections = (ConcurrentDictionary<string, string>)Type.GetType("Brimerel.Torrerix.Discovery.Notifications.Server.NotificationsHub, Brimerel.Torrerix.Discovery.Notifications.Server")
                    .GetField("_connections", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                Assert.Contains("bob", connections.Values);
                bob.StopAsync().Wait(10000);
                for (int i = 0; i < 50 && connections.Values.Contains("bob"); i++)
                {
                    Thread.Sleep(100);
                }
                Assert.DoesNotContain("bob", connections.Values);
                Assert.Contains("alice", connections.Values);
                alice.StopAsync().Wait(10000);
                host.StopAsync().Wait(10000);
            }
        }
    }
}
