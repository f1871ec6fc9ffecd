namespace Brimerel.galnovel.CommonDDK.V2.IMEditor.WinFormControls
{
    /// <summary>
    /// Common base type of plug-ins whose values can change; it has no members of its own.
    /// </summary>
    public interface IValueChange
    {
    }
}
