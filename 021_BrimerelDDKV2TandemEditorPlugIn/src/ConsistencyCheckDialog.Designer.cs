namespace Brimerel.DDK.V2.Tandem.EditorPlugIn
{
	partial class ConsistencyCheckDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConsistencyCheckDialog));
			this.m_LabelConsistencyCheck = new System.Windows.Forms.Label();
			this.m_ButtonOK = new System.Windows.Forms.Button();
			this.m_HelpManagerProvider = new Mivotor.Torrerix.Help.SimpleHelpManagerProvider(this.components);
			this.m_CheckResults = new Brimerel.DDK.V2.Tandem.EditorPlugIn.ConsistencyCheckResults();
			this.SuspendLayout();
			// 
			// m_LabelConsistencyCheck
			// 
			this.m_HelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelConsistencyCheck, ((Mivotor.Torrerix.Help.HelpTopicId)(0)));
			resources.ApplyResources(this.m_LabelConsistencyCheck, "m_LabelConsistencyCheck");
			this.m_LabelConsistencyCheck.Name = "m_LabelConsistencyCheck";
			// 
			// m_ButtonOK
			// 
			resources.ApplyResources(this.m_ButtonOK, "m_ButtonOK");
			this.m_HelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonOK, ((Mivotor.Torrerix.Help.HelpTopicId)(0)));
			this.m_ButtonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_ButtonOK.Name = "m_ButtonOK";
			this.m_ButtonOK.UseVisualStyleBackColor = true;
			// 
			// m_CheckResults
			// 
			resources.ApplyResources(this.m_CheckResults, "m_CheckResults");
			this.m_HelpManagerProvider.SetAssociatedHelpTopic(this.m_CheckResults, ((Mivotor.Torrerix.Help.HelpTopicId)(0)));
			this.m_CheckResults.Name = "m_CheckResults";
			// 
			// ConsistencyCheckDialog
			// 
			this.AcceptButton = this.m_ButtonOK;
			this.m_HelpManagerProvider.SetAssociatedHelpTopic(this, ((Mivotor.Torrerix.Help.HelpTopicId)(18600100)));
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_ButtonOK);
			this.Controls.Add(this.m_CheckResults);
			this.Controls.Add(this.m_LabelConsistencyCheck);
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConsistencyCheckDialog";
			this.ShowInTaskbar = false;
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpButtonClicked);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label m_LabelConsistencyCheck;
		private Brimerel.DDK.V2.Tandem.EditorPlugIn.ConsistencyCheckResults m_CheckResults;
		private System.Windows.Forms.Button m_ButtonOK;
        private Mivotor.Torrerix.Help.SimpleHelpManagerProvider m_HelpManagerProvider;
	}
}
