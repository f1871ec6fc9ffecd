/*
 * Dialog for editing a block of text: the constructor fills a multi-line text box with the given
 * string, and Comment reads back whatever the box holds. The OK button is both the AcceptButton
 * and a DialogResult.OK button, so Enter or a click closes a form shown with ShowDialog as
 * accepted.
 */
namespace Norrato.TOFDS.UserInterface
{
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Dialog for entering a multi-line comment.
	/// </summary>
	public class MultiLineTextForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox textBox;
		private System.Windows.Forms.Button buttonOk;

		public MultiLineTextForm(string _input)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// A null input becomes an empty string, so the box starts empty rather than receiving
			// null.
			textBox.Text = _input ?? string.Empty;
		}

        /// <summary>
        /// Reads the box at call time, so it returns the user's edited text, or the initial text if
        /// nothing changed.
        /// </summary>
        public string Comment {
            get {
                return textBox.Text;
            }
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.textBox = new System.Windows.Forms.TextBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox.Location = new System.Drawing.Point(12, 12);
            this.textBox.Multiline = true;
            this.textBox.Name = "textBox1";
            this.textBox.Size = new System.Drawing.Size(260, 139);
            this.textBox.TabIndex = 0;
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(196, 158);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // MultiLineTextForm
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 190);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.textBox);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MultiLineTextForm";
            this.Text = "Please Add a Comment";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
