// Stand-in for the Torrerix DDK (V1), configuration side: what the server configuration program
// hands to a configuration plug-in when it opens the dialog. The object given also implements
// IConfigSendReceive, through which the dialog asks the driver questions.
using System.Windows.Forms;

namespace Mivotor.Torrerix.DDK
{
    public interface IConfigDriverExchange
    {
        /// <summary>True when the driver is configured in debug mode (the dialog may show more settings).</summary>
        bool DebugMode { get; }

        /// <summary>The configuration program's window, owner of the dialog.</summary>
        IWin32Window ParentWindow { get; }
    }
}
