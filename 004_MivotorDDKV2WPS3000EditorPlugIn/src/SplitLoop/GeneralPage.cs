/*
 * A Windows Forms page for the split-loop general settings. InitializeComponent builds the
 * controls and binds each step text box, combo box and range label to a method symbol through its
 * SymbolPath. After construction, Initialize stores the page, sets its help topic and ties the
 * wash speed and wash volume boxes to the inject wash combo box. Two properties expose the
 * dispense speed and delay symbol values as numeric values.
 */
using System.Windows.Forms;
using System.Drawing;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.DDK.V2.WPS3000.EditorPlugIn.Properties;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.PhysicalUnits;
using Mivotor.DDK.V2.WPS3000.EditorPlugIn.SplitLoop.Properties;

namespace Mivotor.DDK.V2.WPS3000.EditorPlugIn.SplitLoop
{
	public class GeneralPage : UserControl, IInitPage
	{
		// ReSharper disable RedundantDefaultMemberInitializer
		private const double NoWashEnumValue = 0.0;
		// ReSharper restore RedundantDefaultMemberInitializer

		private IPage m_Page;

		private System.ComponentModel.IContainer components;
		private Label m_LabelDrawSpeed;
		private Label m_LabelDrawDelay;
		private Label m_LabelDispenseSpeed;
		private Label m_LabelDispenseDelay;
		private Label m_LabelDispenseToWasteSpeed;
		private Label m_LabelSampleHeight;
		private PropertyStepTextBox m_TextBoxDrawDelay;
		private PropertyStepTextBox m_TextBoxDispenseSpeed;
		private PropertyStepTextBox m_TextBoxDispenseDelay;
		private PropertyStepTextBox m_TextBoxDispenseToWasteDelay;
		private PropertyStepTextBox m_TextBoxSampleHeight;
		private PropertyStepTextBox m_TextBoxDrawSpeed;
		private PropertyRangeLabel m_RangeLabelDrawDelay;
		private PropertyRangeLabel m_RangeLabelDispenseSpeed;
		private PropertyRangeLabel m_RangeLabelDispenseDelay;
		private PropertyRangeLabel m_RangeLabelWasteSpeed;
		private PropertyRangeLabel m_RangeLabelSampleHeight;
		private PropertyRangeLabel m_RangeLabelDrawSpeed;
		private PropertyRangeLabel m_RangeLabelWashSpeed;
		private PropertyRangeLabel m_RangeLabelWashVolume;
		private PropertyRangeLabel m_RangeLabelInjectWash;
		private PropertyStepTextBox m_TextBoxWashSpeed;
		private PropertyStepTextBox m_TextBoxWashVolume;
		private Label label1;
		private Label label2;
		private Label label3;
		private PropertyStepComboBox m_ComboBoxInjectWash;
		private Panel panel1;

		public GeneralPage()
		{
			InitializeComponent();
		}

	
		public void Initialize(IPage page, IEditMethod editMethod)
		{
			m_Page = page;
			((IPageHelpSupport)m_Page).TopicId = HelpFile.SplitLoopGeneralPage;
			// Wash speed and wash volume are enabled by condition from the inject wash value: 1.0
			// passes and 0.0 fails.
			var controller = new EnableController(page.Component, m_ComboBoxInjectWash.Controller)
			                 	{
			                 		ControlledItems =
			                 			{
			                 				m_TextBoxWashSpeed,
			                 				m_TextBoxWashVolume
			                 			},
			                 		EnableCondition = value => value != NoWashEnumValue
			                 	};
		}

		public INumericSymbolValue DispenseSpeedSymbolValue
		{
			// The as cast yields null when the bound symbol value is not numeric.
			get { return m_TextBoxDispenseSpeed.Controller.SymbolValue as INumericSymbolValue; }
		}

		public INumericSymbolValue DispenseDelaySymbolValue
		{
			get { return m_TextBoxDispenseDelay.Controller.SymbolValue as INumericSymbolValue; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Text, placement and size come from resources keyed by each control's name. A range label
		/// and an input sharing a SymbolPath refer to the same symbol.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralPage));
			m_LabelDrawSpeed = new Label();
			m_LabelDrawDelay = new Label();
			m_LabelDispenseSpeed = new Label();
			m_LabelDispenseDelay = new Label();
			m_LabelDispenseToWasteSpeed = new Label();
			m_LabelSampleHeight = new Label();
			m_RangeLabelSampleHeight = new PropertyRangeLabel();
			m_RangeLabelWasteSpeed = new PropertyRangeLabel();
			m_RangeLabelDispenseDelay = new PropertyRangeLabel();
			m_RangeLabelDispenseSpeed = new PropertyRangeLabel();
			m_RangeLabelDrawDelay = new PropertyRangeLabel();
			m_TextBoxSampleHeight = new PropertyStepTextBox();
			m_TextBoxDispenseToWasteDelay = new PropertyStepTextBox();
			m_TextBoxDispenseDelay = new PropertyStepTextBox();
			m_TextBoxDispenseSpeed = new PropertyStepTextBox();
			m_TextBoxDrawSpeed = new PropertyStepTextBox();
			m_TextBoxDrawDelay = new PropertyStepTextBox();
			m_RangeLabelDrawSpeed = new PropertyRangeLabel();
			m_RangeLabelWashSpeed = new PropertyRangeLabel();
			m_RangeLabelWashVolume = new PropertyRangeLabel();
			m_RangeLabelInjectWash = new PropertyRangeLabel();
			m_TextBoxWashSpeed = new PropertyStepTextBox();
			m_TextBoxWashVolume = new PropertyStepTextBox();
			label1 = new Label();
			label2 = new Label();
			label3 = new Label();
			m_ComboBoxInjectWash = new PropertyStepComboBox();
			panel1 = new Panel();
			SuspendLayout();
			// 
			// m_LabelDrawSpeed
			// 
			resources.ApplyResources(m_LabelDrawSpeed, "m_LabelDrawSpeed");
			m_LabelDrawSpeed.Name = "m_LabelDrawSpeed";
			// 
			// m_LabelDrawDelay
			// 
			resources.ApplyResources(m_LabelDrawDelay, "m_LabelDrawDelay");
			m_LabelDrawDelay.Name = "m_LabelDrawDelay";
			// 
			// m_LabelDispenseSpeed
			// 
			resources.ApplyResources(m_LabelDispenseSpeed, "m_LabelDispenseSpeed");
			m_LabelDispenseSpeed.Name = "m_LabelDispenseSpeed";
			// 
			// m_LabelDispenseDelay
			// 
			resources.ApplyResources(m_LabelDispenseDelay, "m_LabelDispenseDelay");
			m_LabelDispenseDelay.Name = "m_LabelDispenseDelay";
			// 
			// m_LabelDispenseToWasteSpeed
			// 
			resources.ApplyResources(m_LabelDispenseToWasteSpeed, "m_LabelDispenseToWasteSpeed");
			m_LabelDispenseToWasteSpeed.Name = "m_LabelDispenseToWasteSpeed";
			// 
			// m_LabelSampleHeight
			// 
			resources.ApplyResources(m_LabelSampleHeight, "m_LabelSampleHeight");
			m_LabelSampleHeight.Name = "m_LabelSampleHeight";
			// 
			// m_RangeLabelSampleHeight
			// 
			resources.ApplyResources(m_RangeLabelSampleHeight, "m_RangeLabelSampleHeight");
			m_RangeLabelSampleHeight.Name = "m_RangeLabelSampleHeight";
			m_RangeLabelSampleHeight.SymbolPath = "SampleHeight";
			// 
			// m_RangeLabelWasteSpeed
			// 
			resources.ApplyResources(m_RangeLabelWasteSpeed, "m_RangeLabelWasteSpeed");
			m_RangeLabelWasteSpeed.Name = "m_RangeLabelWasteSpeed";
			m_RangeLabelWasteSpeed.SymbolPath = "WasteSpeed";
			// 
			// m_RangeLabelDispenseDelay
			// 
			resources.ApplyResources(m_RangeLabelDispenseDelay, "m_RangeLabelDispenseDelay");
			m_RangeLabelDispenseDelay.Name = "m_RangeLabelDispenseDelay";
			m_RangeLabelDispenseDelay.SymbolPath = "DispenseDelay";
			// 
			// m_RangeLabelDispenseSpeed
			// 
			resources.ApplyResources(m_RangeLabelDispenseSpeed, "m_RangeLabelDispenseSpeed");
			m_RangeLabelDispenseSpeed.Name = "m_RangeLabelDispenseSpeed";
			m_RangeLabelDispenseSpeed.SymbolPath = "DispSpeed";
			// 
			// m_RangeLabelDrawDelay
			// 
			resources.ApplyResources(m_RangeLabelDrawDelay, "m_RangeLabelDrawDelay");
			m_RangeLabelDrawDelay.Name = "m_RangeLabelDrawDelay";
			m_RangeLabelDrawDelay.SymbolPath = "DrawDelay";
			// 
			// m_TextBoxSampleHeight
			// 
			m_TextBoxSampleHeight.HasInfoProvider = true;
			resources.ApplyResources(m_TextBoxSampleHeight, "m_TextBoxSampleHeight");
			m_TextBoxSampleHeight.Name = "m_TextBoxSampleHeight";
			m_TextBoxSampleHeight.SymbolInfoToolTip = null;
			m_TextBoxSampleHeight.SymbolPath = "SampleHeight";
			// 
			// m_TextBoxDispenseToWasteDelay
			// 
			m_TextBoxDispenseToWasteDelay.HasInfoProvider = true;
			resources.ApplyResources(m_TextBoxDispenseToWasteDelay, "m_TextBoxDispenseToWasteDelay");
			m_TextBoxDispenseToWasteDelay.Name = "m_TextBoxDispenseToWasteDelay";
			m_TextBoxDispenseToWasteDelay.SymbolInfoToolTip = null;
			m_TextBoxDispenseToWasteDelay.SymbolPath = "WasteSpeed";
			// 
			// m_TextBoxDispenseDelay
			// 
			m_TextBoxDispenseDelay.HasInfoProvider = true;
			resources.ApplyResources(m_TextBoxDispenseDelay, "m_TextBoxDispenseDelay");
			m_TextBoxDispenseDelay.Name = "m_TextBoxDispenseDelay";
			m_TextBoxDispenseDelay.SymbolInfoToolTip = null;
			m_TextBoxDispenseDelay.SymbolPath = "DispenseDelay";
			// 
			// m_TextBoxDispenseSpeed
			// 
			m_TextBoxDispenseSpeed.HasInfoProvider = true;
			resources.ApplyResources(m_TextBoxDispenseSpeed, "m_TextBoxDispenseSpeed");
			m_TextBoxDispenseSpeed.Name = "m_TextBoxDispenseSpeed";
			m_TextBoxDispenseSpeed.SymbolInfoToolTip = null;
			m_TextBoxDispenseSpeed.SymbolPath = "DispSpeed";
			// 
			// m_TextBoxDrawSpeed
			// 
			m_TextBoxDrawSpeed.HasInfoProvider = true;
			resources.ApplyResources(m_TextBoxDrawSpeed, "m_TextBoxDrawSpeed");
			m_TextBoxDrawSpeed.Name = "m_TextBoxDrawSpeed";
			m_TextBoxDrawSpeed.SymbolInfoToolTip = null;
			m_TextBoxDrawSpeed.SymbolPath = "DrawSpeed";
			// 
			// m_TextBoxDrawDelay
			// 
			m_TextBoxDrawDelay.HasInfoProvider = true;
			resources.ApplyResources(m_TextBoxDrawDelay, "m_TextBoxDrawDelay");
			m_TextBoxDrawDelay.Name = "m_TextBoxDrawDelay";
			m_TextBoxDrawDelay.SymbolInfoToolTip = null;
			m_TextBoxDrawDelay.SymbolPath = "DrawDelay";
			// 
			// m_RangeLabelDrawSpeed
			// 
			resources.ApplyResources(m_RangeLabelDrawSpeed, "m_RangeLabelDrawSpeed");
			m_RangeLabelDrawSpeed.Name = "m_RangeLabelDrawSpeed";
			m_RangeLabelDrawSpeed.SymbolPath = "DrawSpeed";
			// 
			// m_RangeLabelWashSpeed
			// 
			resources.ApplyResources(m_RangeLabelWashSpeed, "m_RangeLabelWashSpeed");
			m_RangeLabelWashSpeed.Name = "m_RangeLabelWashSpeed";
			m_RangeLabelWashSpeed.SymbolPath = "WashSpeed";
			// 
			// m_RangeLabelWashVolume
			// 
			resources.ApplyResources(m_RangeLabelWashVolume, "m_RangeLabelWashVolume");
			m_RangeLabelWashVolume.Name = "m_RangeLabelWashVolume";
			m_RangeLabelWashVolume.SymbolPath = "WashVolume";
			// 
			// m_RangeLabelInjectWash
			// 
			resources.ApplyResources(m_RangeLabelInjectWash, "m_RangeLabelInjectWash");
			m_RangeLabelInjectWash.Name = "m_RangeLabelInjectWash";
			m_RangeLabelInjectWash.SymbolPath = "InjectWash";
			// 
			// m_TextBoxWashSpeed
			// 
			m_TextBoxWashSpeed.HasInfoProvider = true;
			resources.ApplyResources(m_TextBoxWashSpeed, "m_TextBoxWashSpeed");
			m_TextBoxWashSpeed.Name = "m_TextBoxWashSpeed";
			m_TextBoxWashSpeed.SymbolInfoToolTip = null;
			m_TextBoxWashSpeed.SymbolPath = "WashSpeed";
			// 
			// m_TextBoxWashVolume
			// 
			m_TextBoxWashVolume.HasInfoProvider = true;
			resources.ApplyResources(m_TextBoxWashVolume, "m_TextBoxWashVolume");
			m_TextBoxWashVolume.Name = "m_TextBoxWashVolume";
			m_TextBoxWashVolume.SymbolInfoToolTip = null;
			m_TextBoxWashVolume.SymbolPath = "WashVolume";
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// label3
			// 
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
			// 
			// m_ComboBoxInjectWash
			// 
			m_ComboBoxInjectWash.FormattingEnabled = true;
			resources.ApplyResources(m_ComboBoxInjectWash, "m_ComboBoxInjectWash");
			m_ComboBoxInjectWash.Name = "m_ComboBoxInjectWash";
			m_ComboBoxInjectWash.SymbolPath = "InjectWash";
			// 
			// panel1
			// 
			resources.ApplyResources(panel1, "panel1");
			panel1.BackColor = SystemColors.ControlDark;
			panel1.BorderStyle = BorderStyle.Fixed3D;
			panel1.Name = "panel1";
			// 
			// GeneralPage
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			AutoValidate = AutoValidate.Disable;
			Controls.Add(panel1);
			Controls.Add(m_ComboBoxInjectWash);
			Controls.Add(m_RangeLabelWashSpeed);
			Controls.Add(m_RangeLabelWashVolume);
			Controls.Add(m_RangeLabelInjectWash);
			Controls.Add(m_TextBoxWashSpeed);
			Controls.Add(m_TextBoxWashVolume);
			Controls.Add(label1);
			Controls.Add(label2);
			Controls.Add(label3);
			Controls.Add(m_RangeLabelDrawSpeed);
			Controls.Add(m_RangeLabelSampleHeight);
			Controls.Add(m_RangeLabelWasteSpeed);
			Controls.Add(m_RangeLabelDispenseDelay);
			Controls.Add(m_RangeLabelDispenseSpeed);
			Controls.Add(m_RangeLabelDrawDelay);
			Controls.Add(m_TextBoxSampleHeight);
			Controls.Add(m_TextBoxDispenseToWasteDelay);
			Controls.Add(m_TextBoxDispenseDelay);
			Controls.Add(m_TextBoxDispenseSpeed);
			Controls.Add(m_TextBoxDrawSpeed);
			Controls.Add(m_TextBoxDrawDelay);
			Controls.Add(m_LabelSampleHeight);
			Controls.Add(m_LabelDispenseToWasteSpeed);
			Controls.Add(m_LabelDispenseDelay);
			Controls.Add(m_LabelDispenseSpeed);
			Controls.Add(m_LabelDrawDelay);
			Controls.Add(m_LabelDrawSpeed);
			Name = "GeneralPage";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
