/*
 * Lets the user pick particle or gas injection for the device and turns that choice into
 * instrument-method command steps. Initialize stores the page and method and hooks the page
 * events; OnLoad shows the device model and enables or disables the radio buttons. In edit mode,
 * OnPageEnter infers the current choice from existing valve steps, and changing the particle
 * button calls SaveChanges, which removes earlier steps and rewrites them. At wizard finish,
 * SetCommands writes the steps. Initialize must run before any handler, because every handler uses
 * m_Page and m_EditMethod.
 */
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;
using Mivotor.DDK.V2.Helpers;

namespace Mivotor.DDK.V2.DALROZO.EditorPlugIn
{
	#region Using Directives

	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	#endregion

	#region SystemSetup

	/// <summary>
	/// Options page where the user can change the settings for the external valve integration
	/// This class is just one way to initialize the page.
	/// </summary>
	public class SystemSetup : UserControl, IInitPage
	{
		#region Symbol Constants

		/// <summary>
		/// Child symbol names, resolved under the device symbol or the method's symbol table.
		/// </summary>
		private static readonly string s_Model = "Model";
		private static readonly string s_ParticleInjectReady = "ParticleInjectReady";
		private static readonly string s_GasInjectReady = "GasInjectReady";
		private static readonly string s_ExternalGasValveOn = "ExternalGasValvesOn";
		private static readonly string s_ExternalGasValveOff = "ExternalGasValvesOff";
		private static readonly string s_GasValveDuration = "GasValveDuration";
		private static readonly string s_SystemCommandWait = "Wait";
		/// <summary>
		/// OnLoad compares the Model property against these: C and D enable the injection choice, A
		/// and B disable it, and any other value leaves the buttons unchanged.
		/// </summary>
		private static readonly string s_ModelA = "URG-9000A";
		private static readonly string s_ModelB = "URG-9000B";
		private static readonly string s_ModelC = "URG-9000C";
		private static readonly string s_ModelD = "URG-9000D";

		#endregion

		#region Class Data Members

		private IPage m_Page;
		private IEditMethod m_EditMethod;
		private IContainer components;
		private RadioButton m_RadioButtonParticle;
		private RadioButton m_RadioButtonGas;
		private GroupBox m_GroupBoxInjectionType;
		private Label m_LabelModel;
		private Label m_LabelModelValue;

		#endregion

		#region Construction / Destruction

		public SystemSetup()
		{
			InitializeComponent();
		}

		#endregion

		#region IInitPage Members

		public void Initialize(IPage page, IEditMethod editMethod)
		{

			// set topic id of the page
			if (page is IPageHelpSupport helpPage)
				helpPage.TopicId = (HelpTopicId)33600100;

			m_Page		 = page;
			m_EditMethod = editMethod;

			// make page visible
			m_Page.Visible = true;

			// implement event handler listeners
			page.Component.PageEnterEvent += OnPageEnter;
			page.Component.PageLeaveEvent += OnPageLeave;
			page.Component.WizardFinishEvent += OnWizardFinish;
		}

		/// <summary>
		/// Adds a Wait step to the first time step of the stage cast from -40000, with the path of
		/// the given ready symbol as its first parameter. The second argument is true here, while
		/// GetSymbolStepFromStage passes false and then checks for null.
		/// </summary>
		private void WriteWaitCommand(string expression)
		{
			// write wait command step in beginning of stage
			ITimeStep timeStep = m_EditMethod.Stages.GetFirstTimeStepOfStage((SeparationMethodStage)(-40000), true);
			// get command symbol
			ICommand  cmdWait  = m_EditMethod.SymbolTable.Child(s_SystemCommandWait) as ICommand;
			// create new command step instance
			ICommandStep cmdStep = m_Page.Component.CreateStep(cmdWait) as ICommandStep;

			// set parameter
			cmdStep.Parameters[0].ValueExpression.Parse(CommandsHelper.GetSymbolPath(m_Page, expression));
			// add command step to first time step
			timeStep.SymbolSteps.Add(cmdStep);
		}

		/// <summary>
		/// Particle only adds a wait on ParticleInjectReady. Gas also adds ExternalGasValvesOn in
		/// InitMethod and ExternalGasValvesOff at a time step GasValveDuration minutes in; for
		/// example, a duration of 2 places the off step at 2.0 minutes.
		/// </summary>
		private void SetCommands()
		{
			if (m_RadioButtonParticle.Checked)
			{
				WriteWaitCommand(s_ParticleInjectReady);
			}
			else
			{
				WriteWaitCommand(s_GasInjectReady);

				// write signal command step
				CommandsHelper.WriteCommand(m_EditMethod, m_Page, SeparationMethodStage.InitMethod, s_ExternalGasValveOn);

				// get command symbol
				ICommand cmdOff   = m_EditMethod.SymbolTable.Child(CommandsHelper.GetSymbolPath(m_Page, s_ExternalGasValveOff)) as ICommand;
				// create new command step instance
				ICommandStep cmdStepOff = m_Page.Component.CreateStep(cmdOff) as ICommandStep;

				// set command to a certain timepoint after start of the method
				ITimeStep timeStepOff = m_EditMethod.GetOrCreateTimeStep(MethodTime.FromMinutes(GetGasValveDuration()));
				// add command to stage
				timeStepOff.SymbolSteps.Add(cmdStepOff);
			}
		}

		private void OnWizardFinish(object sender, EventArgs e)
		{
			SetCommands();
		}

		/// <summary>
		/// Returns the first step whose symbol path contains symbolName as a substring. The search
		/// covers only the stage's first time step, and the result is null when that stage has no
		/// time step or nothing matches.
		/// </summary>
		private ISymbolStep GetSymbolStepFromStage(string symbolName, SeparationMethodStage stage)
		{
			ITimeStep timeStep = m_EditMethod.Stages.GetFirstTimeStepOfStage(stage, false);

			// search for symbol in first time step of the stage
			if (timeStep != null)
				foreach (ISymbolStep step in timeStep.SymbolSteps)
				{
					if (step.Symbol.Path.Contains(symbolName))
						return step;
				}

			return null;
		}

		private void OnPageEnter(object sender, PageEnterArgs e)
		{
			if (m_EditMethod.Mode == EditMode.Edit)
			{
				// Finding either valve step selects gas. Both radio buttons share one parent, so
				// checking either one can flip the particle button and fire
				// OnParticleCheckedChanged.
				ICommandStep onCommand  = GetSymbolStepFromStage(s_ExternalGasValveOn,  SeparationMethodStage.InitMethod)  as ICommandStep;
				ICommandStep offCommand = GetSymbolStepFromStage(s_ExternalGasValveOff, SeparationMethodStage.SystemReady) as ICommandStep;

				// no external valve commands found -> particle
				if (onCommand == null && offCommand == null)
				{
					m_RadioButtonParticle.Checked = true;
				}
				else
				{
					m_RadioButtonGas.Checked = true;
				}
			}
		}

		/// <summary>
		/// Steps are removed across every time step before SetCommands runs, so repeated toggles do
		/// not stack duplicate Wait or valve steps.
		/// </summary>
		private void SaveChanges()
		{
			// delete possibly existing wait commands
			string name = m_Page.Component.Symbol.Name;
			foreach (ITimeStep step in m_EditMethod.Stages.GetAllTimeSteps())
			{
				// Matches Wait steps by their parameter path; with a device symbol named Pump1,
				// this looks for Pump1.ParticleInjectReady.
				ICommandStep waitCommand = DDKHelper.FindStepInStage(s_SystemCommandWait, step, name + "." + s_ParticleInjectReady) as ICommandStep;
				if (waitCommand != null)
				{
					waitCommand.Remove();
				}

				waitCommand = DDKHelper.FindStepInStage(s_SystemCommandWait, step, name + "." + s_GasInjectReady) as ICommandStep;
				if (waitCommand != null)
				{
					waitCommand.Remove();
				}

				// delete possibly existing external gas valve commands
				ISymbolStep cmdStep = DDKHelper.FindStepInStage(name + "." + s_ExternalGasValveOff, step);
				if (cmdStep != null)
					cmdStep.Remove();

				cmdStep = DDKHelper.FindStepInStage(name + "." + s_ExternalGasValveOn, step);
				if (cmdStep != null)
					cmdStep.Remove();

			}

			// set commands according to the selected injection type
			SetCommands();
		}

		private string GetModel()
		{
			IStringProperty model = m_Page.Component.Symbol.Child(s_Model) as IStringProperty;
			return model.Value;
		}

		private void OnPageLeave(object sender, PageLeaveArgs e)
		{
		}

		/// <summary>
		/// The property value is unwrapped with .Value and cast to double, because
		/// MethodTime.FromMinutes takes minutes as a double.
		/// </summary>
		private double GetGasValveDuration()
		{
			INumericProperty sourceActivation = m_Page.Component.Symbol.Child(s_GasValveDuration) as INumericProperty;
			return (double)sourceActivation.Value.Value;
		}
		#endregion

		/// <summary>
		/// Runs on the control's Load event, which InitializeComponent wires up.
		/// </summary>
		private void OnLoad(object sender, EventArgs e)
		{
			string model = GetModel();

			if (model == s_ModelC || model == s_ModelD)
			{
				m_RadioButtonParticle.Enabled = true;
				m_RadioButtonGas.Enabled = true;
			}
			else if (model == s_ModelA || model == s_ModelB)
			{
				m_RadioButtonParticle.Enabled = false;
				m_RadioButtonGas.Enabled = false;
			}

			m_LabelModelValue.Text = model;
		}

		/// <summary>
		/// Only the particle button has this handler. Outside edit mode, nothing is written until
		/// the wizard finishes.
		/// </summary>
		private void OnParticleCheckedChanged(object sender, EventArgs e)
		{
			// save changes only in edit mode
			if (m_EditMethod.Mode == EditMode.Edit)
			{
				SaveChanges();
			}
		}

		#region Dispose Members

		/// <summary>
		///  Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SystemSetup));
			this.m_RadioButtonParticle = new System.Windows.Forms.RadioButton();
			this.m_RadioButtonGas = new System.Windows.Forms.RadioButton();
			this.m_GroupBoxInjectionType = new System.Windows.Forms.GroupBox();
			this.m_LabelModel = new System.Windows.Forms.Label();
			this.m_LabelModelValue = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_RadioButtonParticle
			// 
			resources.ApplyResources(this.m_RadioButtonParticle, "m_RadioButtonParticle");
			this.m_RadioButtonParticle.Checked = true;
			this.m_RadioButtonParticle.Name = "m_RadioButtonParticle";
			this.m_RadioButtonParticle.TabStop = true;
			this.m_RadioButtonParticle.UseVisualStyleBackColor = true;
			this.m_RadioButtonParticle.CheckedChanged += new System.EventHandler(this.OnParticleCheckedChanged);
			// 
			// m_RadioButtonGas
			// 
			resources.ApplyResources(this.m_RadioButtonGas, "m_RadioButtonGas");
			this.m_RadioButtonGas.Name = "m_RadioButtonGas";
			this.m_RadioButtonGas.TabStop = true;
			this.m_RadioButtonGas.UseVisualStyleBackColor = true;
			// 
			// m_GroupBoxInjectionType
			// 
			resources.ApplyResources(this.m_GroupBoxInjectionType, "m_GroupBoxInjectionType");
			this.m_GroupBoxInjectionType.Name = "m_GroupBoxInjectionType";
			this.m_GroupBoxInjectionType.TabStop = false;
			// 
			// m_LabelModel
			// 
			resources.ApplyResources(this.m_LabelModel, "m_LabelModel");
			this.m_LabelModel.Name = "m_LabelModel";
			// 
			// m_LabelModelValue
			// 
			resources.ApplyResources(this.m_LabelModelValue, "m_LabelModelValue");
			this.m_LabelModelValue.Name = "m_LabelModelValue";
			// 
			// SystemSetup
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_LabelModelValue);
			this.Controls.Add(this.m_LabelModel);
			this.Controls.Add(this.m_RadioButtonGas);
			this.Controls.Add(this.m_RadioButtonParticle);
			this.Controls.Add(this.m_GroupBoxInjectionType);
			this.Name = "SystemSetup";
			this.Load += new System.EventHandler(this.OnLoad);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}


	#endregion
}
