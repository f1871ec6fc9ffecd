/*
 * Registers the notification services with dependency injection and exposes the SignalR hub
 * endpoint. Call AddNotificationsServices before MappNotificationsHub, because mapping the hub
 * needs the SignalR services that AddNotificationsServices adds.
 */
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

using Brimerel.Torrerix.Discovery.Data;

namespace Brimerel.Torrerix.Discovery.Notifications.Server;

public static class DiscoveryNotificationsWebApplicationBuilderExtensions
{
    public static void AddNotificationsServices(this IServiceCollection services, IDataChangeEventProvider implementationInstance, ILoggerFactory loggerFactory)
    {
        // The caller's provider becomes a singleton, so NotificationService receives this same
        // object and subscribes to its DataChanged event.
        services.AddSingleton(implementationInstance);
        services.AddSingleton(loggerFactory.CreateLogger<IDataChangeEventProvider>());
        services.AddSingleton(loggerFactory.CreateLogger<NotificationService>());

        services.AddSignalR();
        services.AddHostedService<NotificationService>();
    }

    [CLSCompliant(false)]
    public static void MappNotificationsHub(this IEndpointRouteBuilder endpointRouteBuilder)
    {
        endpointRouteBuilder.MapHub<NotificationsHub>("/hub/notifications");
    }
}
