/*
 * Defines a plug-in interface that extends IValueChange and adds an initialization event.
 */
using Brimerel.galnovel.CommonDDK.V2.IMEditor.WinFormControls;

namespace Brimerel.galnovel.CommonDDK.V2.IMEditor.Base
{
    /// <summary>
    /// Handlers receive the plug-in plus any extra data values.
    /// </summary>
    public delegate void PlugInInitializeEvent(object plugIn, params object[] data);

    public interface IBasePlugIn : IValueChange
    {
        event PlugInInitializeEvent OnInitialized;
    }
}
