/*
 * A form that shows consistency check results for a tandem context, with an OK button and a help
 * button.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.CommonPlugInData;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;

namespace Brimerel.DDK.V2.Tandem.EditorPlugIn
{
	public partial class ConsistencyCheckDialog : Form
	{
		public ConsistencyCheckDialog()
		{
			InitializeComponent();
		}

		public ConsistencyCheckDialog(ITandemContext context)
		{
			InitializeComponent();
			// Runs after InitializeComponent so that m_CheckResults exists before the context is
			// handed to it.
			m_CheckResults.Context = context;
		}

		void OnHelpButtonClicked(object sender, CancelEventArgs e)
		{
			// Opens the same help topic id that the designer assigns to the form itself.
			m_HelpManagerProvider.Manager.DisplayTopicId(this, (HelpTopicId)18600100);
		}
	}
}
