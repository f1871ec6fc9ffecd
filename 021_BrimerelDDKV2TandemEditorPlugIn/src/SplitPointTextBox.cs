/*
 * A text box that handles the Return key itself instead of passing it to the form.
 */
using System.Windows.Forms;

namespace Brimerel.DDK.V2.Tandem.EditorPlugIn
{
	public class SplitPointTextBox : TextBox
	{
		protected override bool IsInputKey(Keys keyData)
		{
			if (keyData == Keys.Return)
				return true;
			return base.IsInputKey(keyData);
		}
	}
}
