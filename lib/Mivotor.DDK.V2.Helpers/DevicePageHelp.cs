namespace Mivotor.DDK.V2.Helpers
{
    /// <summary>
    /// Help topic numbers of the pages of ion chromatography devices (cast to HelpTopicId).
    /// </summary>
    public static class DevicePageHelp
    {
        public const int ICS4000TemperaturesPrimary = 34210100;
    }
}
