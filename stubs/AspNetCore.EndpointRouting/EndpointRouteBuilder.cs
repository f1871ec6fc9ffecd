// Bridge for ASP.NET Core endpoint routing (IEndpointRouteBuilder, MapHub on endpoints), which the
// ASP.NET Core 2.3 packages served for net48 do not have: endpoints are mapped through the
// application builder's SignalR routes instead.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.SignalR;

namespace Microsoft.AspNetCore.Routing
{
    public interface IEndpointRouteBuilder
    {
        IApplicationBuilder ApplicationBuilder { get; }
    }

    public class AppEndpointRouteBuilder : IEndpointRouteBuilder
    {
        public AppEndpointRouteBuilder(IApplicationBuilder applicationBuilder)
        {
            ApplicationBuilder = applicationBuilder;
        }

        public IApplicationBuilder ApplicationBuilder { get; }
    }

    public static class HubEndpointRouteBuilderExtensions
    {
        public static void MapHub<THub>(this IEndpointRouteBuilder endpoints, string pattern) where THub : Hub
        {
            endpoints.ApplicationBuilder.UseSignalR(routes => routes.MapHub<THub>(pattern));
        }
    }
}
