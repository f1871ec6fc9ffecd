using System;
using System.Windows.Forms;

namespace Norrato.TOFDS.UserInterface.UserControls
{
	/// <summary>
	/// Summary description for RichTextLabel.
	/// </summary>
	public class RichTextLabel : RichTextBox
	{
		public RichTextLabel()
		{
			BorderStyle = System.Windows.Forms.BorderStyle.None;
			TabStop = false;
		}

		// #88746 - this constant represents the WS_EX_TRANSPARENT style
		//  Used to make transparent control actually transparent.
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams baseParams = base.CreateParams;
				baseParams.ExStyle |= 0x00000020; //WS_EX_TRANSPARENT
				return baseParams;
			}
		}

		/// <summary>
		/// #88746 - Don't do any painting, we are transparent.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pe)
		{
		}

		protected override void OnGotFocus(EventArgs e)
		{
			// Passes focus straight on to the next control so the label never keeps it. Parent
			// must be set, and base.OnGotFocus is not called.
			Parent.SelectNextControl(this, true, true, true, true);
		}

	}
}
