using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst
{
    /// <summary>
    /// The command bytes of the Hermes parameter and maintenance commands, under the names
    /// HermesGC uses for them.
    /// </summary>
    public enum CommandByte : byte
    {
        SetParams                   = (byte)CommandID.SendParamGroups,
        GetParams                   = (byte)CommandID.GetParamGroups,
        UpdateStandardMaintenance   = (byte)CommandID.SetStandardMaintItem,
        GetStandardMaintenance      = (byte)CommandID.GetStandardMaintItem,
        AppendCustomMaintenance     = (byte)CommandID.AppendCustomMaintItem,
        GetCustomMaintenance        = (byte)CommandID.GetCustomMaintItem,
        DeleteCustomMaintenance     = (byte)CommandID.ClearCustomMaintItem,
        ClearStandardMaintenance    = (byte)CommandID.ClearStandardMaintItem
    }
}
