/*
 * Fixed tool window, kept off the taskbar, showing a peak width picture and read-only text.
 */
using System.Windows.Forms;

namespace Mivotor.DDK.V2.Corona.EditorPlugIn
{
  public partial class SignalParameterHelpForm : Form
  {
    public SignalParameterHelpForm()
    {
      InitializeComponent();
    }
  }
}
