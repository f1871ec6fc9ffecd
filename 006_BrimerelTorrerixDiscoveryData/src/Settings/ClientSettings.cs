/*
 * Optional client limits for channels and call deadlines, plus a port and a retry policy; each
 * nullable value can be left unset.
 */
namespace Brimerel.Torrerix.Discovery.Data.Settings
{
    public sealed class ClientSettings
    {
        public int? MaxChannelsCount { get; set; }
        public int? MaxStreamingCallDeadlineSeconds { get; set; }
        public int? MaxUnaryCallDeadlineSeconds { get; set; }
        public int? PortNumber { get; set; }
        public RetryPolicyConfig RetryPolicy { get; set; }
    }
}
