/*
 * A WinForms page for pump initialization settings that shows only the compressibility and
 * cycle-mode controls whose symbols the hosting page's component exposes. The constructor builds
 * the controls and restyles separators inside the embedded general pump page. Initialize must run
 * afterwards: it picks one of three compressibility layouts, which are a global on/off checkbox
 * with value fields, per-channel A/B/C checkboxes, or nothing. Each checkbox it shows is handed to
 * an EnableController together with the fields it governs. Each property control is tied to its
 * symbol by the SymbolPath set in InitializeComponent, and Initialize tests that path with Child.
 */
using System.Drawing;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.Help;
using System.Windows.Forms;
using System.ComponentModel;

namespace Mivotor.DDK.V2.FenlaLio.EditorPlugIn
{
	/// <summary>
  /// Provides a specialized initialization page for the pump
  /// </summary>
  internal class PumpPage : UserControl, IInitPage
  {
    /// <summary>
    /// Host page and edited method, saved by Initialize.
    /// </summary>
    private IPage m_Page;
    private IEditMethod m_EditMethod;
		private IContainer components;
		private PumpGeneralPage m_PumpGeneralControl;
		private SeparatorLine m_separatorSolventOptions;
		private Label m_LabelCycleMode;
		private PropertyStepComboBox m_ComboBoxCycleMode;
		private PropertyStepCheckBox m_CheckBoxCompressibility;
		private PropertyStepComboBox m_ComboBoxCompA;
		private PropertyStepComboBox m_ComboBoxCompB;
		private PropertyStepComboBox m_ComboBoxCompC;
		private PropertyStepComboBox m_ComboBoxCompD;
		private PropertyRangeLabel m_RangeCompA;
		private PropertyRangeLabel m_RangeCompB;
		private PropertyRangeLabel m_RangeCompC;
		private PropertyRangeLabel m_RangeCompD;
		private PropertyRangeLabel m_RangeCompressibility;
		private PropertyStepComboBox m_ComboBoxCompressibility;
		private PropertyRangeLabel m_RangeSolventA;
		private PropertyStepCheckBox m_CheckBoxCompA;
		private Label m_LabelCompressibility;
		private PropertyStepCheckBox m_CheckBoxCompB;
		private PropertyStepCheckBox m_CheckBoxCompC;

		public PumpPage()
    {
      InitializeComponent();
			// Only direct children of the general page are visited, and only SeparatorLine ones
			// are recoloured, to the same colours set on m_separatorSolventOptions.
			foreach (Control c in m_PumpGeneralControl.Controls)
			{
				if (c is SeparatorLine)
				{
					c.ForeColor = Color.DarkBlue;
					(c as SeparatorLine).LineColor = Color.Silver;
				}
			}
		}


    /// <summary>
    /// Initializes the pump page controls
    /// </summary>
    public void Initialize(IPage page, IEditMethod editMethod)
    {
      m_Page = page;
      m_EditMethod = editMethod;

  		(page as IPageHelpSupport).TopicId = HelpTopicId.Pump_InitPage;

			// The first layout is used when the component has a "CompressibilityOnOff" symbol.
			if (page.Component.Symbol.Child(m_CheckBoxCompressibility.SymbolPath) != null)
			{
				m_CheckBoxCompressibility.Visible = true;
				// A single "Compressibility" symbol takes the place of channel A's combo and
				// range, which are hidden while B to D still follow their own symbols.
				if (page.Component.Symbol.Child(m_ComboBoxCompressibility.SymbolPath) != null)
				{
					m_ComboBoxCompressibility.Visible = true;
					m_RangeCompressibility.Visible = true;
					m_ComboBoxCompA.Visible = false;
					m_RangeCompA.Visible = false;
				}
				else {
					m_ComboBoxCompressibility.Visible = false;
					m_RangeCompressibility.Visible = false;
					// Without the single symbol, each channel's combo and range are shown only if
					// its own symbol exists.
					m_ComboBoxCompA.Visible = page.Component.Symbol.Child(m_ComboBoxCompA.SymbolPath) != null;
					m_RangeCompA.Visible = page.Component.Symbol.Child(m_RangeCompA.SymbolPath) != null;
				}
				m_ComboBoxCompB.Visible = page.Component.Symbol.Child(m_ComboBoxCompB.SymbolPath) != null;
				m_RangeCompB.Visible = page.Component.Symbol.Child(m_RangeCompB.SymbolPath) != null;
				m_ComboBoxCompC.Visible = page.Component.Symbol.Child(m_ComboBoxCompC.SymbolPath) != null;
				m_RangeCompC.Visible = page.Component.Symbol.Child(m_RangeCompC.SymbolPath) != null;
				m_ComboBoxCompD.Visible = page.Component.Symbol.Child(m_ComboBoxCompD.SymbolPath) != null;
				m_RangeCompD.Visible = page.Component.Symbol.Child(m_RangeCompD.SymbolPath) != null;
				// The cast requires the checkbox's Controller to be a PropertyStepController. All
				// ten value controls are listed, including the ones hidden above.
				EnableController controller = new EnableController(page.Component, (PropertyStepController)m_CheckBoxCompressibility.Controller);
				controller.ControlledItems.AddRange(new Control[] {m_ComboBoxCompressibility, m_ComboBoxCompA, m_ComboBoxCompB, m_ComboBoxCompC, m_ComboBoxCompD, m_RangeCompressibility, m_RangeCompA, m_RangeCompB, m_RangeCompC, m_RangeCompD});
				// The per-channel checkboxes and their label belong to the second layout, so they
				// stay hidden here.
				m_LabelCompressibility.Visible = false;
				m_CheckBoxCompA.Visible = false;
				m_CheckBoxCompB.Visible = false;
				m_CheckBoxCompC.Visible = false;
			}
			else 
			{
				// The second layout depends on "CompressibilityAOnOff". B and C are only checked
				// inside this branch, so a component with B or C switches but no A switch shows
				// none of them.
				if (page.Component.Symbol.Child(m_CheckBoxCompA.SymbolPath) != null)
				{
					m_LabelCompressibility.Visible = true;
					m_CheckBoxCompA.Visible = true;
					m_ComboBoxCompA.Visible = true;
					m_RangeCompA.Visible = true;
					// Each channel checkbox gets its own controller that covers only that
					// channel's combo and range.
					EnableController controller = new EnableController(page.Component, (PropertyStepController)m_CheckBoxCompA.Controller);
					controller.ControlledItems.AddRange(new Control[] {m_ComboBoxCompA, m_RangeCompA});
					if (page.Component.Symbol.Child(m_CheckBoxCompB.SymbolPath) != null)
					{
						m_CheckBoxCompB.Visible = true;
						m_ComboBoxCompB.Visible = true;
						m_RangeCompB.Visible = true;
						EnableController controller2 = new EnableController(page.Component, (PropertyStepController)m_CheckBoxCompB.Controller);
						controller2.ControlledItems.AddRange(new Control[] {m_ComboBoxCompB, m_RangeCompB});
					} else {
						m_CheckBoxCompB.Visible = false;
						m_ComboBoxCompB.Visible = false;
						m_RangeCompB.Visible = false;
					}
					if (page.Component.Symbol.Child(m_CheckBoxCompC.SymbolPath) != null)
					{
						m_CheckBoxCompC.Visible = true;
						m_ComboBoxCompC.Visible = true;
						m_RangeCompC.Visible = true;
						EnableController controller3 = new EnableController(page.Component, (PropertyStepController)m_CheckBoxCompC.Controller);
						controller3.ControlledItems.AddRange(new Control[] {m_ComboBoxCompC, m_RangeCompC});
					} else {
						m_CheckBoxCompC.Visible = false;
						m_ComboBoxCompC.Visible = false;
						m_RangeCompC.Visible = false;
					}
					m_CheckBoxCompressibility.Visible = false;
					m_ComboBoxCompressibility.Visible = false;
					m_RangeCompressibility.Visible = false;
					// This layout has no channel D checkbox, so D's combo and range are hidden
					// along with the global controls.
					m_ComboBoxCompD.Visible = false;
					m_RangeCompD.Visible = false;
				}
				else {
					// If neither on/off symbol exists, every compressibility control is hidden.
					m_LabelCompressibility.Visible = false;
					m_CheckBoxCompA.Visible = false;
					m_CheckBoxCompB.Visible = false;
					m_CheckBoxCompC.Visible = false;
					m_CheckBoxCompressibility.Visible = false;
					m_ComboBoxCompressibility.Visible = false;
					m_RangeCompressibility.Visible = false;
					m_ComboBoxCompA.Visible = false;
					m_RangeCompA.Visible = false;
					m_ComboBoxCompB.Visible = false;
					m_RangeCompB.Visible = false;
					m_ComboBoxCompC.Visible = false;
					m_RangeCompC.Visible = false;
					m_ComboBoxCompD.Visible = false;
					m_RangeCompD.Visible = false;
				}
			}
			// Cycle mode does not depend on the compressibility branch. Its separator, label and
			// combo appear together only when a "CycleMode" symbol exists.
			bool supported = page.Component.Symbol.Child(m_ComboBoxCycleMode.SymbolPath) != null;
			m_separatorSolventOptions.Visible = supported;
			m_LabelCycleMode.Visible = supported;
			m_ComboBoxCycleMode.Visible = supported;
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
		/// Layout and text come from the resource file. m_RangeSolventA ("SolventA") is not touched
		/// by Initialize, so its visibility stays as the resources set it.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(PumpPage));
			m_PumpGeneralControl = new PumpGeneralPage();
			m_separatorSolventOptions = new SeparatorLine();
			m_LabelCycleMode = new Label();
			m_ComboBoxCycleMode = new PropertyStepComboBox();
			m_CheckBoxCompressibility = new PropertyStepCheckBox();
			m_ComboBoxCompA = new PropertyStepComboBox();
			m_ComboBoxCompB = new PropertyStepComboBox();
			m_ComboBoxCompC = new PropertyStepComboBox();
			m_ComboBoxCompD = new PropertyStepComboBox();
			m_RangeCompA = new PropertyRangeLabel();
			m_RangeCompB = new PropertyRangeLabel();
			m_RangeCompC = new PropertyRangeLabel();
			m_RangeCompD = new PropertyRangeLabel();
			m_RangeCompressibility = new PropertyRangeLabel();
			m_ComboBoxCompressibility = new PropertyStepComboBox();
			m_RangeSolventA = new PropertyRangeLabel();
			m_CheckBoxCompA = new PropertyStepCheckBox();
			m_LabelCompressibility = new Label();
			m_CheckBoxCompB = new PropertyStepCheckBox();
			m_CheckBoxCompC = new PropertyStepCheckBox();
			SuspendLayout();
			// 
			// m_PumpGeneralControl
			// 
			resources.ApplyResources(m_PumpGeneralControl, "m_PumpGeneralControl");
			m_PumpGeneralControl.BackColor = SystemColors.Control;
			m_PumpGeneralControl.Name = "m_PumpGeneralControl";
			// 
			// m_separatorSolventOptions
			// 
			m_separatorSolventOptions.BackColor = Color.Transparent;
			m_separatorSolventOptions.ForeColor = Color.DarkBlue;
			m_separatorSolventOptions.LineColor = Color.Silver;
			resources.ApplyResources(m_separatorSolventOptions, "m_separatorSolventOptions");
			m_separatorSolventOptions.Name = "m_separatorSolventOptions";
			m_separatorSolventOptions.TabStop = false;
			// 
			// m_LabelCycleMode
			// 
			resources.ApplyResources(m_LabelCycleMode, "m_LabelCycleMode");
			m_LabelCycleMode.Name = "m_LabelCycleMode";
			// 
			// m_ComboBoxCycleMode
			// 
			m_ComboBoxCycleMode.DropDownStyle = ComboBoxStyle.DropDownList;
			m_ComboBoxCycleMode.FormattingEnabled = true;
			resources.ApplyResources(m_ComboBoxCycleMode, "m_ComboBoxCycleMode");
			m_ComboBoxCycleMode.Name = "m_ComboBoxCycleMode";
			m_ComboBoxCycleMode.SymbolPath = "CycleMode";
			// 
			// m_CheckBoxCompressibility
			// 
			resources.ApplyResources(m_CheckBoxCompressibility, "m_CheckBoxCompressibility");
			m_CheckBoxCompressibility.Name = "m_CheckBoxCompressibility";
			m_CheckBoxCompressibility.SymbolPath = "CompressibilityOnOff";
			m_CheckBoxCompressibility.UseVisualStyleBackColor = true;
			// 
			// m_ComboBoxCompA
			// 
			m_ComboBoxCompA.FormattingEnabled = true;
			resources.ApplyResources(m_ComboBoxCompA, "m_ComboBoxCompA");
			m_ComboBoxCompA.Name = "m_ComboBoxCompA";
			m_ComboBoxCompA.SymbolPath = "CompressibilityA";
			// 
			// m_ComboBoxCompB
			// 
			m_ComboBoxCompB.FormattingEnabled = true;
			resources.ApplyResources(m_ComboBoxCompB, "m_ComboBoxCompB");
			m_ComboBoxCompB.Name = "m_ComboBoxCompB";
			m_ComboBoxCompB.SymbolPath = "CompressibilityB";
			// 
			// m_ComboBoxCompC
			// 
			m_ComboBoxCompC.FormattingEnabled = true;
			resources.ApplyResources(m_ComboBoxCompC, "m_ComboBoxCompC");
			m_ComboBoxCompC.Name = "m_ComboBoxCompC";
			m_ComboBoxCompC.SymbolPath = "CompressibilityC";
			// 
			// m_ComboBoxCompD
			// 
			m_ComboBoxCompD.FormattingEnabled = true;
			resources.ApplyResources(m_ComboBoxCompD, "m_ComboBoxCompD");
			m_ComboBoxCompD.Name = "m_ComboBoxCompD";
			m_ComboBoxCompD.SymbolPath = "CompressibilityD";
			// 
			// m_RangeCompA
			// 
			resources.ApplyResources(m_RangeCompA, "m_RangeCompA");
			m_RangeCompA.Name = "m_RangeCompA";
			m_RangeCompA.SymbolPath = "CompressibilityA";
			// 
			// m_RangeCompB
			// 
			resources.ApplyResources(m_RangeCompB, "m_RangeCompB");
			m_RangeCompB.Name = "m_RangeCompB";
			m_RangeCompB.SymbolPath = "CompressibilityB";
			// 
			// m_RangeCompC
			// 
			resources.ApplyResources(m_RangeCompC, "m_RangeCompC");
			m_RangeCompC.Name = "m_RangeCompC";
			m_RangeCompC.SymbolPath = "CompressibilityC";
			// 
			// m_RangeCompD
			// 
			resources.ApplyResources(m_RangeCompD, "m_RangeCompD");
			m_RangeCompD.Name = "m_RangeCompD";
			m_RangeCompD.SymbolPath = "CompressibilityD";
			// 
			// m_RangeCompressibility
			// 
			resources.ApplyResources(m_RangeCompressibility, "m_RangeCompressibility");
			m_RangeCompressibility.Name = "m_RangeCompressibility";
			m_RangeCompressibility.SymbolPath = "Compressibility";
			// 
			// m_ComboBoxCompressibility
			// 
			m_ComboBoxCompressibility.FormattingEnabled = true;
			resources.ApplyResources(m_ComboBoxCompressibility, "m_ComboBoxCompressibility");
			m_ComboBoxCompressibility.Name = "m_ComboBoxCompressibility";
			m_ComboBoxCompressibility.SymbolPath = "Compressibility";
			// 
			// m_RangeSolventA
			// 
			resources.ApplyResources(m_RangeSolventA, "m_RangeSolventA");
			m_RangeSolventA.Name = "m_RangeSolventA";
			m_RangeSolventA.SymbolPath = "SolventA";
			// 
			// m_CheckBoxCompA
			// 
			resources.ApplyResources(m_CheckBoxCompA, "m_CheckBoxCompA");
			m_CheckBoxCompA.Name = "m_CheckBoxCompA";
			m_CheckBoxCompA.SymbolPath = "CompressibilityAOnOff";
			m_CheckBoxCompA.UseVisualStyleBackColor = true;
			// 
			// m_LabelCompressibility
			// 
			resources.ApplyResources(m_LabelCompressibility, "m_LabelCompressibility");
			m_LabelCompressibility.Name = "m_LabelCompressibility";
			// 
			// m_CheckBoxCompB
			// 
			resources.ApplyResources(m_CheckBoxCompB, "m_CheckBoxCompB");
			m_CheckBoxCompB.Name = "m_CheckBoxCompB";
			m_CheckBoxCompB.SymbolPath = "CompressibilityBOnOff";
			m_CheckBoxCompB.UseVisualStyleBackColor = true;
			// 
			// m_CheckBoxCompC
			// 
			resources.ApplyResources(m_CheckBoxCompC, "m_CheckBoxCompC");
			m_CheckBoxCompC.Name = "m_CheckBoxCompC";
			m_CheckBoxCompC.SymbolPath = "CompressibilityCOnOff";
			m_CheckBoxCompC.UseVisualStyleBackColor = true;
			// 
			// PumpPage
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(m_RangeCompressibility);
			Controls.Add(m_ComboBoxCycleMode);
			Controls.Add(m_LabelCycleMode);
			Controls.Add(m_RangeCompA);
			Controls.Add(m_ComboBoxCompC);
			Controls.Add(m_CheckBoxCompC);
			Controls.Add(m_ComboBoxCompB);
			Controls.Add(m_CheckBoxCompB);
			Controls.Add(m_CheckBoxCompressibility);
			Controls.Add(m_LabelCompressibility);
			Controls.Add(m_RangeSolventA);
			Controls.Add(m_ComboBoxCompressibility);
			Controls.Add(m_RangeCompD);
			Controls.Add(m_RangeCompC);
			Controls.Add(m_RangeCompB);
			Controls.Add(m_ComboBoxCompD);
			Controls.Add(m_ComboBoxCompA);
			Controls.Add(m_separatorSolventOptions);
			Controls.Add(m_CheckBoxCompA);
			Controls.Add(m_PumpGeneralControl);
			Name = "PumpPage";
			ResumeLayout(false);
			PerformLayout();
		}
  }
}
