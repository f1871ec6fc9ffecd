namespace Brimerel.GCMS.Hermes.Inst
{
    /// <summary>
    /// The confirmation byte the GC returns for each parameter it was sent.
    /// </summary>
    public enum ParamReply : byte
    {
        OK = 0x00,
        Warning = 0x01,
        Error = 0x02
    }
}
