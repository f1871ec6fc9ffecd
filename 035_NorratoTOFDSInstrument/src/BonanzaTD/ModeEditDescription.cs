/*
 * Modal dialog that collects a multi-line description and an editor name, which can be picked from
 * or typed into a drop-down filled by SetPreviousNames. OK stays disabled, and closing is
 * cancelled, until both fields hold text. Callers read Description and EditedBy afterwards.
 */
using System;
using System.Windows.Forms;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public class ModeEditDescription : Form
    {
        private TextBox textBoxDescription;
        private ComboBox comboBoxEditedBy;
        private Label labelEditedBy;
        private Button buttonOK;
        private ToolTip toolTips;
        private System.ComponentModel.IContainer components;

        public ModeEditDescription ()
        {
            InitializeComponent();
            Norrato.TOFDS.GlobalObject.Localization.Localize(this, toolTips);
        }

        public string Description
        {
            get
            {
                return textBoxDescription.Text;
            }
            set
            {
                textBoxDescription.Text = value;
            }
        }

        public string EditedByCaption
        {
            get
            {
                return labelEditedBy.Text;
            }
            set
            {
                labelEditedBy.Text = value;
            }
        }

        public string EditedBy
        {
            get
            {
                return comboBoxEditedBy.Text;
            }
            set
            {
                comboBoxEditedBy.Text = value;
            }
        }

        public void SetPreviousNames( string[] _names )
        {
            comboBoxEditedBy.Items.Clear();
            comboBoxEditedBy.Items.AddRange( _names );
            // Preselects the first name, so {"A","B"} shows "A". An empty array leaves the text
            // unset here.
            if ( comboBoxEditedBy.Items.Count > 0 ) comboBoxEditedBy.Text = (string)comboBoxEditedBy.Items[ 0 ];
        }

        protected override void Dispose( bool _disposing )
        {
            if ( _disposing && components != null ) components.Dispose();
            base.Dispose( _disposing );
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            textBoxDescription = new TextBox();
            comboBoxEditedBy = new ComboBox();
            labelEditedBy = new Label();
            buttonOK = new Button();
            toolTips = new ToolTip( components );
            SuspendLayout();

            textBoxDescription.AcceptsReturn = true;
            textBoxDescription.AcceptsTab = true;
            textBoxDescription.Location = new System.Drawing.Point( 12, 12 );
            textBoxDescription.Multiline = true;
            textBoxDescription.Name = "textBoxDescription";
            textBoxDescription.ScrollBars = ScrollBars.Both;
            textBoxDescription.Size = new System.Drawing.Size( 395, 132 );
            textBoxDescription.TabIndex = 0;
            textBoxDescription.TextChanged += new EventHandler( OnTextChanged );

            labelEditedBy.Name = "labelEditedBy";
            labelEditedBy.Text = "Edited By*";
            labelEditedBy.Location = new System.Drawing.Point( 12, 150 );
            labelEditedBy.Size = new System.Drawing.Size( 70, 15 );

            comboBoxEditedBy.Location = new System.Drawing.Point( 107, 147 );
            comboBoxEditedBy.Size = new System.Drawing.Size( 300, 21 );
            comboBoxEditedBy.Name = "comboBoxEditedBy";
            comboBoxEditedBy.DropDownStyle = ComboBoxStyle.DropDown;
            comboBoxEditedBy.TabIndex = 1;
            comboBoxEditedBy.TextChanged += new EventHandler( OnTextChanged );

            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Location = new System.Drawing.Point( 332, 170 );
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size( 75, 23 );
            buttonOK.TabIndex = 1;
            buttonOK.Text = "OK";
            buttonOK.Enabled = false;
            buttonOK.UseVisualStyleBackColor = true;

            AcceptButton = buttonOK;
            AutoScaleMode = AutoScaleMode.None;
            CancelButton = buttonOK;
            ClientSize = new System.Drawing.Size( 419, 200 );
            Controls.Add( buttonOK );
            Controls.Add( textBoxDescription );
            Controls.Add( labelEditedBy );
            Controls.Add( comboBoxEditedBy );
            Font = new System.Drawing.Font( "MS Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0 );
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ModeEditDescription";
            StartPosition = FormStartPosition.CenterParent;
            Text = "ModeEditDescription";
            ResumeLayout( false );
            PerformLayout();
            Closing += new System.ComponentModel.CancelEventHandler( OnClosing );
        }

        void OnTextChanged(object _sender, System.EventArgs _e )
        {
            // Both text boxes' TextChanged events route here, so OK is enabled only while both
            // fields are non-empty.
            buttonOK.Enabled = ( string.IsNullOrEmpty( textBoxDescription.Text ) == false && string.IsNullOrEmpty( comboBoxEditedBy.Text ) == false );
        }

        void OnClosing( object _sender, System.ComponentModel.CancelEventArgs _e )
        {
            // OK is also the CancelButton, so Escape and the close box end up here too. Cancelling
            // keeps the dialog open until both fields have text.
            if ( string.IsNullOrEmpty( textBoxDescription.Text ) || string.IsNullOrEmpty( comboBoxEditedBy.Text ) ) _e.Cancel = true;
        }
    }
}
