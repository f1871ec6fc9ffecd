/*
 * Forwards each data change raised by the registered IDataChangeEventProvider to every connected
 * SignalR client. The constructor subscribes to DataChanged, so broadcasting begins once the host
 * builds this hosted service, and ExecuteAsync runs no loop of its own.
 */
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

using Brimerel.Torrerix.Discovery.Data;
using Brimerel.Torrerix.Discovery.Data.Shared;

namespace Brimerel.Torrerix.Discovery.Notifications.Server;

internal class NotificationService : BackgroundService
{
    private readonly IHubContext<NotificationsHub> _hubContext;
    private readonly IDataChangeEventProvider _provider;
    private readonly ILogger<NotificationService> _logger;

    public NotificationService(IHubContext<NotificationsHub> hubContext, IDataChangeEventProvider provider, ILogger<NotificationService> logger)
    {
        _hubContext = hubContext;
        _provider = provider;
        _provider.DataChanged += ProviderDataChanged;
        _logger = logger;
    }

    protected override Task ExecuteAsync(CancellationToken stoppingToken)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// As an async void event handler, this method cannot be awaited by whoever raised the event,
    /// so failures are caught and logged here.
    /// </summary>
    private async void ProviderDataChanged(object? sender, DataChangeEventArgs e)
    {
        try
        {
            // If the event args are null, the message is still sent with null Data and Sender.
            await _hubContext.Clients.All.SendAsync("SendToAll", new NotificationMessage { Data = e?.DataChangeRecord, Sender = e?.Sender });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to broadcast data change notification.");
        }
    }
}
