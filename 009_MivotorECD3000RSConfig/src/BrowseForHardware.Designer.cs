namespace Mivotor.ECD3000RS.Config
{
    partial class BrowseForHardware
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrowseForHardware));
            this.daGrVi_ConnectedHardware = new System.Windows.Forms.DataGridView();
            this.addressDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.serialNumberDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_HardwareBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.m_PollHardwareList = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.daGrVi_ConnectedHardware)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_HardwareBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // daGrVi_ConnectedHardware
            // 
            this.daGrVi_ConnectedHardware.AllowUserToAddRows = false;
            this.daGrVi_ConnectedHardware.AllowUserToDeleteRows = false;
            this.daGrVi_ConnectedHardware.AllowUserToOrderColumns = true;
            resources.ApplyResources(this.daGrVi_ConnectedHardware, "daGrVi_ConnectedHardware");
            this.daGrVi_ConnectedHardware.AutoGenerateColumns = false;
            this.daGrVi_ConnectedHardware.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.daGrVi_ConnectedHardware.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.daGrVi_ConnectedHardware.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.daGrVi_ConnectedHardware.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.addressDataGridViewTextBoxColumn,
            this.serialNumberDataGridViewTextBoxColumn});
            this.daGrVi_ConnectedHardware.DataSource = this.m_HardwareBindingSource;
            this.daGrVi_ConnectedHardware.MultiSelect = false;
            this.daGrVi_ConnectedHardware.Name = "daGrVi_ConnectedHardware";
            this.daGrVi_ConnectedHardware.RowHeadersVisible = false;
            this.daGrVi_ConnectedHardware.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.daGrVi_ConnectedHardware.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.Grid_CellDoubleClick);
            // 
            // addressDataGridViewTextBoxColumn
            // 
            this.addressDataGridViewTextBoxColumn.DataPropertyName = "Address";
            resources.ApplyResources(this.addressDataGridViewTextBoxColumn, "addressDataGridViewTextBoxColumn");
            this.addressDataGridViewTextBoxColumn.Name = "addressDataGridViewTextBoxColumn";
            this.addressDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // serialNumberDataGridViewTextBoxColumn
            // 
            this.serialNumberDataGridViewTextBoxColumn.DataPropertyName = "SerialNumber";
            resources.ApplyResources(this.serialNumberDataGridViewTextBoxColumn, "serialNumberDataGridViewTextBoxColumn");
            this.serialNumberDataGridViewTextBoxColumn.Name = "serialNumberDataGridViewTextBoxColumn";
            this.serialNumberDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // m_HardwareBindingSource
            // 
            this.m_HardwareBindingSource.DataSource = typeof(Mivotor.ECD3000RS.Config.Hardware);
            // 
            // m_PollHardwareList
            // 
            this.m_PollHardwareList.Interval = 2000;
            // 
            // BrowseForHardware
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.daGrVi_ConnectedHardware);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BrowseForHardware";
            this.ShowInTaskbar = false;
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.BrowseForHardware_HelpRequested);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.BrowseForHardware_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.daGrVi_ConnectedHardware)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_HardwareBindingSource)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView daGrVi_ConnectedHardware;
        private System.Windows.Forms.BindingSource m_HardwareBindingSource;
        private System.Windows.Forms.Timer m_PollHardwareList;
        private System.Windows.Forms.DataGridViewTextBoxColumn addressDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn serialNumberDataGridViewTextBoxColumn;
    }
}
