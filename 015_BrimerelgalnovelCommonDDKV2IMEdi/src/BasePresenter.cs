/*
 * Declares an empty presenter base class with no members or behavior.
 */
using Brimerel.galnovel.CommonDDK.V2.IMEditor.WinFormControls;
using System.Windows.Forms;

namespace Brimerel.galnovel.CommonDDK.V2.IMEditor.Base
{
    public class BasePresenter
    {
    }
}
