// Stand-in for the discovery server's web host: hosts the notifications hub on 127.0.0.1 at the
// port given as the first argument (default 5080) and raises one data change for every line typed
// on standard input ("<DataChangeType> <message>", e.g. "RegionAddedOrUpdated Region A renamed").
using System;
using Brimerel.Torrerix.Discovery.Data;
using Brimerel.Torrerix.Discovery.Data.Shared;
using Brimerel.Torrerix.Discovery.Notifications.Server;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging;

namespace DiscoveryServerHost
{
    public class DataChangeEventProvider : IDataChangeEventProvider
    {
        public event EventHandler<DataChangeEventArgs> DataChanged;

        public void Raise(string line, string sender)
        {
            string[] parts = line.Split(new[] { ' ' }, 2);
            DataChangeRecord record = new DataChangeRecord { Message = line };
            if (Enum.TryParse(parts[0], out DataChangeType type))
            {
                record.ChangeType = type;
                record.Message = parts.Length > 1 ? parts[1] : string.Empty;
            }
            DataChanged?.Invoke(this, new DataChangeEventArgs { DataChangeRecord = record, Sender = sender });
        }
    }

    public static class DiscoveryServer
    {
        public static IWebHost Start(int port, IDataChangeEventProvider provider)
        {
            IWebHost host = new WebHostBuilder()
                .UseKestrel()
                .UseUrls("http://127.0.0.1:" + port)
                .ConfigureServices(services => services.AddNotificationsServices(provider, new LoggerFactory()))
                .Configure(app => new AppEndpointRouteBuilder(app).MappNotificationsHub())
                .Build();
            host.Start();
            return host;
        }
    }

    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            DataChangeEventProvider provider = new DataChangeEventProvider();
            using (IWebHost host = DiscoveryServer.Start(port, provider))
            {
                Console.WriteLine("Notifications hub at http://127.0.0.1:{0}{1}; type a change per line, end with Ctrl+D", port, Constants.NotificationsPath);
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.Trim().Length > 0)
                    {
                        provider.Raise(line.Trim(), "console");
                    }
                }
                host.StopAsync().Wait();
            }
            return 0;
        }
    }
}
