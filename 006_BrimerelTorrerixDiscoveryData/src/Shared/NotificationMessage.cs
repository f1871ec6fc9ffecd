/*
 * Notification carrying a change record, with sender and receiver names.
 */
namespace Brimerel.Torrerix.Discovery.Data.Shared
{
    public class NotificationMessage
    {
        public DataChangeRecord Data { get; set; }
        public string Receiver { get; set; }
        public string Sender { get; set; }
    }
}
