/*
 * Shows fraction-collection settings as editor controls bound to component symbols, and appends
 * fixed start-up steps to the instrument method when the method wizard finishes. Initialize must
 * run first: it stores the page and edit method that both event handlers read, and it subscribes
 * those handlers. On wizard finish, an inject wash value is set; then, if an Event0 stage exists
 * and collection is not marked NotInUse, drain, end-fraction, collect, delay and drain commands
 * are added at time zero, except for the variant IsMicroFC reports, followed by a
 * move-to-initial-position command. A change of collection mode enables or disables the page and
 * its component together.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Mivotor.DDK.V2.FractionCollection.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.WPS3000.EditorPlugIn
{
	/// <summary>
	/// Both a designer-built control and an IInitPage, so one object owns the layout and the
	/// step-writing logic.
	/// </summary>
	public class BasicFractionationPage : System.Windows.Forms.UserControl, IInitPage
	{
		/// <summary>
		/// Null until Initialize runs; the event handlers dereference it without checks.
		/// </summary>
		IPage m_Page = null;
		IEditMethod m_EditMethod = null;
		/// <summary>
		/// May be null; Initialize and UpdatePageEnabled treat null as collection in use, and the
		/// pump lookups catch its failures.
		/// </summary>
		FractionCollectionContext m_FractionCollectionContext = null;

		private System.ComponentModel.IContainer components;

        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLineGeneralSettings;
        private Panel panelGeneralSettings;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_ComboBoxMeanderingScheme;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_ComboBoxSamplesFractionsSplitPoint;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox m_CheckBoxDisableAirDry;
        private Label labelMeanderingScheme;
        private Label labelSamplesFractionsSplitPoint;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_PropertyRangeLabelMeanderingScheme;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_PropertyRangeLabelSamplesFractionsSplitPoint;
        private Panel panelVialWellType;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox m_CheckBoxCapped;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLineVialWellType;
        private Panel panelFractionValveOperation;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_ComboBoxDrainCollectOnTubeChange;
        private Label labelDrainCollectOnTubeChange;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_PropertyRangeLabelDrainCollectOnTubeChange;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLineFractionValveOperation;
        private Panel panel1;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox propertyStepComboBox1;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox propertyStepComboBox2;
        private Label label1;
        private Label label2;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel propertyRangeLabel1;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel propertyRangeLabel2;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLine1;

		/// <summary>
		/// The context is stored as given, null included, and is read later by Initialize.
		/// </summary>
		public BasicFractionationPage(FractionCollectionContext fractionCollectionContext)
		{
			InitializeComponent();
            this.m_FractionCollectionContext = fractionCollectionContext;
		}

        #region IInitPage Members

        /// <summary>
        /// The handlers subscribed here read m_Page and m_EditMethod, which are assigned just
        /// before.
        /// </summary>
        public void Initialize(Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.IPage page, Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.IEditMethod editMethod)
        {
            m_Page = page;
            m_EditMethod = editMethod;
			(page as IPageHelpSupport).TopicId = Mivotor.DDK.V2.FractionCollection.Components.Help.DDK_FC_M_Basic_Fractionation_Page;
            page.Component.WizardFinishEvent += new System.EventHandler<System.EventArgs>(Component_WizardFinishEvent);
            if (m_FractionCollectionContext != null)
            {
                m_FractionCollectionContext.FractionCollectionModeChanged += new EventHandler<EventArgs>(FractionCollectionContext_FractionCollectionModeChanged);
            }
        }

        /// <summary>
        /// Fires right after the method wizard has been closed.  
        /// </summary>
        void Component_WizardFinishEvent(object sender, EventArgs e)
        {
			// Set the inject wash to 1 minute
			{
				// Each missing link, whether stage, time step, symbol or step, silently skips the
				// inject wash setting.
				IStage stage = m_EditMethod.Stages.GetStage(SeparationMethodStage.EquilibrationInitial);
				if (stage != null)
				{
					ITimeStep timeStep = stage.TimeSteps.GetOrCreateTimeStep(MethodTime.Initial);
					if (timeStep != null)
					{
						ISymbol symbol = m_Page.Component.Symbol.Child("InjectWash");
						if (symbol != null)
						{
							IPropertyStep step = m_EditMethod.CreateStep(symbol, m_Page.Component) as IPropertyStep;
							if (step != null)
							{
								(step.SymbolValue as INumericSymbolValue).Value = 1.0;
								timeStep.SymbolSteps.Add(step);
							}
						}
					}
				}
			}

			// Safety checks
			IStage equilibrationStage = m_EditMethod.Stages.GetStage(SeparationMethodStage.Event0, true);
			// The inject wash step above is already added before this return, so it applies even
			// when collection is not in use.
			if (equilibrationStage == null || (m_FractionCollectionContext != null && m_FractionCollectionContext.FractionCollectionMode == FractionCollectionMode.NotInUse))
			    return;

            MethodTime time = MethodTime.FromMinutes(0.0);
            // A single time-zero step in Event0 receives every command below, in the order of the
            // Add calls: EndFraction, Collect, Delay, Drain, MoveToInitialTubePosition.
            ITimeStep equilibrationTimeStep = equilibrationStage.TimeSteps.GetOrCreateTimeStep(time);

			// When IsMicroFC is true, only the move to the initial position is added.
			if (!IsMicroFC())
			{
				// Move to drain position
				{
					ISymbol drainSymbol = m_Page.Component.Symbol.Child("Drain");
					ISymbol endFractionSymbol = m_Page.Component.Symbol.Child("EndFraction");
					ISymbol collectSymbol = m_Page.Component.Symbol.Child("Collect");
					// Delay is looked up in the method's symbol table, not under this component's
					// symbol.
					ISymbol delaySymbol = m_EditMethod.SymbolTable.Child("Delay");

					{
						IStage stageInjectInitial = m_EditMethod.Stages.GetStage(SeparationMethodStage.InjectInitial, true);
						if (stageInjectInitial != null)
						{
							// Add drain command 0.1 minutes before injection
							MethodTime timeBeforeInjection = MethodTime.FromMinutes(-0.1);
							// The drain before injection goes to the InjectInitial stage at -0.1
							// minutes, separate from the time-zero step.
							ITimeStep timeBeforeInjectionTimeStep = stageInjectInitial.TimeSteps.GetOrCreateTimeStep(timeBeforeInjection);
							if (timeBeforeInjectionTimeStep != null && drainSymbol != null)
							{
								ICommandStep commandStep = m_EditMethod.CreateStep(drainSymbol, m_Page.Component) as ICommandStep;
								if (commandStep != null)
								{
									timeBeforeInjectionTimeStep.SymbolSteps.Add(commandStep);
								}
							}
						}
					}

					if (equilibrationTimeStep != null)
					{
						// End the current fraction
						if (endFractionSymbol != null)
						{
							ICommandStep step = m_EditMethod.CreateStep(endFractionSymbol, m_Page.Component) as ICommandStep;
							if (step != null)
							{
								equilibrationTimeStep.SymbolSteps.Add(step);
							}
						}

						if (collectSymbol != null)
						{
							ICommandStep step = m_EditMethod.CreateStep(collectSymbol, m_Page.Component) as ICommandStep;
							if (step != null)
							{
								equilibrationTimeStep.SymbolSteps.Add(step);
							}
						}

						// Wait to drain
						if (delaySymbol != null)
						{
							ICommandStep step = m_EditMethod.CreateStep(delaySymbol, m_Page.Component) as ICommandStep;
							if (step != null)
							{
								const double WaitTimeKappaConstant = 5.0;
								// With the 3.0 µL default needle volume, this gives 15 µL.
								double waitVolumeMicroLiter = WaitTimeKappaConstant * NeedleVolumeMicroLiter();

								// Express the wait volume in the volume unit of the pump flow
								Mivotor.Common.PhysicalUnits.Unit volumeUnit;
								try
								{
									// Any failure here, including a null context or pump
									// description, lands in the catch block and selects
									// microliters.
									Mivotor.Common.PhysicalUnits.Unit flowUnit = Mivotor.Common.PhysicalUnits.FindForLocalizedName(m_FractionCollectionContext.PumpDescription.FlowProperty.Property.DataType.DefaultUnit);
									switch (flowUnit)
									{
										case Mivotor.Common.PhysicalUnits.Unit.NanoLiterPerMinute:
										case Mivotor.Common.PhysicalUnits.Unit.NanoLiterPerHour:
											volumeUnit = Mivotor.Common.PhysicalUnits.Unit.NanoLiter;
											break;
										case Mivotor.Common.PhysicalUnits.Unit.MilliLiterPerMinute:
										case Mivotor.Common.PhysicalUnits.Unit.MilliLiterPerHour:
											volumeUnit = Mivotor.Common.PhysicalUnits.Unit.MilliLiter;
											break;
										default:
											volumeUnit = Mivotor.Common.PhysicalUnits.Unit.MicroLiter;
											break;
									}
								}
								catch (System.Exception)
								{
									volumeUnit = Mivotor.Common.PhysicalUnits.Unit.MicroLiter;
								}

								// For example, 15 µL with a mL/min pump flow becomes 0.015, and
								// the expression reads "(6+((0.015/Pump.Flow)*60))" when the
								// device name is Pump.
								double waitVolume = Mivotor.Common.PhysicalUnits.Convert(Mivotor.Common.PhysicalUnits.Unit.MicroLiter, volumeUnit, waitVolumeMicroLiter);
								// The number is formatted with the current culture, so its decimal
								// separator follows the user's regional settings.
								string delayParameter = string.Format("(6+(({0}/{1}.Flow)*60))", waitVolume.ToString(System.Globalization.CultureInfo.CurrentCulture), PumpDeviceName());
								// The first Delay parameter is bound to an expression instead of a
								// fixed number, so the wait depends on the Flow symbol of the pump
								// named in it.
								step.Parameters[0].BindingValue = delayParameter;

								// A failure to add the delay is swallowed, and the drain step
								// below is still added.
								try
								{
									equilibrationTimeStep.SymbolSteps.Add(step);
								}
								catch (System.Exception)
								{
									// Ignore failure to add the step
								}
							}
						}

						// Drain the needle
						if (drainSymbol != null)
						{
							ICommandStep step = m_EditMethod.CreateStep(drainSymbol, m_Page.Component) as ICommandStep;
							if (step != null)
							{
								equilibrationTimeStep.SymbolSteps.Add(step);
							}
						}
					}
				}
			}

			// Move to initial position
			{
				// Added whether or not the drain sequence ran.
				ISymbol symbol = m_Page.Component.Symbol.Child("MoveToInitialTubePosition");
				if (equilibrationTimeStep != null && symbol != null)
				{
					ICommandStep step = m_EditMethod.CreateStep(symbol, m_Page.Component) as ICommandStep;
					if (step != null)
					{
						equilibrationTimeStep.SymbolSteps.Add(step);
					}
				}
			}
        }

		/// <summary>
		/// Determines if this is a Micro FC.
		/// </summary>
		/// <returns>True if this is a Micro FC, false otherwise.</returns>
		private bool IsMicroFC()
		{
			// A ModelVariant with a nonzero value always means not micro; a missing or empty
			// ModelVariant falls through to the InjectMode test.
			INumericProperty modelVariant = m_Page.Component.Symbol.Child("ModelVariant") as INumericProperty;
			if (modelVariant != null && modelVariant.Value.HasValue && modelVariant.Value.Value != 0.0)
			{
				return false;
			}
			INumericProperty injectMode = m_Page.Component.Symbol.Child("InjectMode") as INumericProperty;
			// True only when InjectMode exists and none of its discrete values is named "Partial";
			// with no discrete values, All also returns true.
			if (injectMode != null && injectMode.DataType.DiscreteValues.All(dv => dv.Name != "Partial"))
			{
			    return true; // Micro FC
			}
			return false;
		}

		/// <summary>
		/// Get the needle volume from the needle volume symbol.
		/// </summary>
        /// <returns>The needle volume in micro liters.</returns>
        private double NeedleVolumeMicroLiter()
		{
			// Converts from the symbol's default unit to microliters; a missing symbol or an empty
			// value yields 3.0.
			INumericProperty needleVolume = m_Page.Component.Symbol.Child("NeedleVolume") as INumericProperty;
			if (needleVolume != null)
			{
				if (needleVolume.Value.HasValue)
				{
					double value = needleVolume.Value.Value;
					return Mivotor.Common.PhysicalUnits.Convert(Mivotor.Common.PhysicalUnits.FindForLocalizedName(needleVolume.DataType.DefaultUnit), Mivotor.Common.PhysicalUnits.Unit.MicroLiter, value);
				}
			}

			// Return a default value
			return 3.0;
		}

		/// <summary>
		/// Get the pump device name from the Pump symbol.
		/// </summary>
		/// <returns>The pump device name.</returns>
		private string PumpDeviceName()
		{
			try
			{
				// Any exception, such as from a null context or description, returns the fallback
				// name "Pump" used in the delay expression.
				string pumpInstrumentName = m_FractionCollectionContext.PumpDescription.DeviceSymbol.Name;
				return pumpInstrumentName;
			}
			catch (System.Exception)
			{
				// In case this information is not available, return a default value
				return "Pump";
			}
		}

        #endregion

        private void FractionCollectionContext_FractionCollectionModeChanged(object sender, System.EventArgs e)
        {
            // Passing true makes the component's Enabled follow the page's Enabled.
            UpdatePageEnabled(true);
        }

        private void UpdatePageEnabled(bool updateScript)
        {
            // Enabled unless a context exists and its mode is NotInUse.
            m_Page.Enabled = m_FractionCollectionContext == null || m_FractionCollectionContext.FractionCollectionMode != FractionCollectionMode.NotInUse;
            if (updateScript)
            {
                // Applied only when updateScript is true; the one caller here always passes true.
                m_Page.Component.Enabled = m_Page.Enabled;
            }
        }

		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose, not from the finalizer
			// path.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Designer-generated layout: each step control or range label is linked to a component
		/// symbol through SymbolPath, and texts and positions come from the resources. Panel layout
		/// is suspended while children are added and then resumed. In panel1, propertyRangeLabel1
		/// shows NeedleExtension and propertyRangeLabel2 shows FractionHeight, the reverse of the
		/// combo box numbering, and m_CheckBoxDisableAirDry binds the AirDry symbol.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Mivotor.DDK.V2.WPS3000.EditorPlugIn.BasicFractionationPage));
            this.separatorLineGeneralSettings = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.panelGeneralSettings = new System.Windows.Forms.Panel();
            this.m_ComboBoxSamplesFractionsSplitPoint = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.m_ComboBoxMeanderingScheme = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.m_CheckBoxDisableAirDry = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
            this.labelMeanderingScheme = new System.Windows.Forms.Label();
            this.labelSamplesFractionsSplitPoint = new System.Windows.Forms.Label();
            this.m_PropertyRangeLabelMeanderingScheme = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_PropertyRangeLabelSamplesFractionsSplitPoint = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.panelVialWellType = new System.Windows.Forms.Panel();
            this.m_CheckBoxCapped = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
            this.separatorLineVialWellType = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.panelFractionValveOperation = new System.Windows.Forms.Panel();
            this.m_ComboBoxDrainCollectOnTubeChange = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.labelDrainCollectOnTubeChange = new System.Windows.Forms.Label();
            this.m_PropertyRangeLabelDrainCollectOnTubeChange = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.separatorLineFractionValveOperation = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.panel1 = new System.Windows.Forms.Panel();
            this.propertyStepComboBox1 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.propertyStepComboBox2 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.propertyRangeLabel1 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.propertyRangeLabel2 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.separatorLine1 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.panelGeneralSettings.SuspendLayout();
            this.panelVialWellType.SuspendLayout();
            this.panelFractionValveOperation.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // separatorLineGeneralSettings
            // 
            this.separatorLineGeneralSettings.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineGeneralSettings.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLineGeneralSettings, "separatorLineGeneralSettings");
            this.separatorLineGeneralSettings.Name = "separatorLineGeneralSettings";
            this.separatorLineGeneralSettings.TabStop = false;
            // 
            // panelGeneralSettings
            // 
            this.panelGeneralSettings.Controls.Add(this.m_ComboBoxSamplesFractionsSplitPoint);
            this.panelGeneralSettings.Controls.Add(this.m_ComboBoxMeanderingScheme);
            this.panelGeneralSettings.Controls.Add(this.m_CheckBoxDisableAirDry);
            this.panelGeneralSettings.Controls.Add(this.labelMeanderingScheme);
            this.panelGeneralSettings.Controls.Add(this.labelSamplesFractionsSplitPoint);
            this.panelGeneralSettings.Controls.Add(this.m_PropertyRangeLabelMeanderingScheme);
            this.panelGeneralSettings.Controls.Add(this.m_PropertyRangeLabelSamplesFractionsSplitPoint);
            this.panelGeneralSettings.Controls.Add(this.separatorLineGeneralSettings);
            resources.ApplyResources(this.panelGeneralSettings, "panelGeneralSettings");
            this.panelGeneralSettings.Name = "panelGeneralSettings";
            // 
            // m_ComboBoxSamplesFractionsSplitPoint
            // 
            this.m_ComboBoxSamplesFractionsSplitPoint.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxSamplesFractionsSplitPoint, "m_ComboBoxSamplesFractionsSplitPoint");
            this.m_ComboBoxSamplesFractionsSplitPoint.Name = "m_ComboBoxSamplesFractionsSplitPoint";
            this.m_ComboBoxSamplesFractionsSplitPoint.SymbolPath = "SamplesFractionsSplitPoint";
            // 
            // m_ComboBoxMeanderingScheme
            // 
            this.m_ComboBoxMeanderingScheme.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxMeanderingScheme, "m_ComboBoxMeanderingScheme");
            this.m_ComboBoxMeanderingScheme.Name = "m_ComboBoxMeanderingScheme";
            this.m_ComboBoxMeanderingScheme.SymbolPath = "MeanderingScheme";
            // 
            // m_CheckBoxDisableAirDry
            // 
            resources.ApplyResources(this.m_CheckBoxDisableAirDry, "m_CheckBoxDisableAirDry");
            this.m_CheckBoxDisableAirDry.Name = "m_CheckBoxDisableAirDry";
            this.m_CheckBoxDisableAirDry.SymbolPath = "AirDry";
            this.m_CheckBoxDisableAirDry.UseVisualStyleBackColor = true;
            // 
            // labelMeanderingScheme
            // 
            resources.ApplyResources(this.labelMeanderingScheme, "labelMeanderingScheme");
            this.labelMeanderingScheme.Name = "labelMeanderingScheme";
            // 
            // labelSamplesFractionsSplitPoint
            // 
            resources.ApplyResources(this.labelSamplesFractionsSplitPoint, "labelSamplesFractionsSplitPoint");
            this.labelSamplesFractionsSplitPoint.Name = "labelSamplesFractionsSplitPoint";
            // 
            // m_PropertyRangeLabelMeanderingScheme
            // 
            resources.ApplyResources(this.m_PropertyRangeLabelMeanderingScheme, "m_PropertyRangeLabelMeanderingScheme");
            this.m_PropertyRangeLabelMeanderingScheme.Name = "m_PropertyRangeLabelMeanderingScheme";
            this.m_PropertyRangeLabelMeanderingScheme.SymbolPath = "MeanderingScheme";
            // 
            // m_PropertyRangeLabelSamplesFractionsSplitPoint
            // 
            resources.ApplyResources(this.m_PropertyRangeLabelSamplesFractionsSplitPoint, "m_PropertyRangeLabelSamplesFractionsSplitPoint");
            this.m_PropertyRangeLabelSamplesFractionsSplitPoint.Name = "m_PropertyRangeLabelSamplesFractionsSplitPoint";
            this.m_PropertyRangeLabelSamplesFractionsSplitPoint.SymbolPath = "SamplesFractionsSplitPoint";
            // 
            // panelVialWellType
            // 
            this.panelVialWellType.Controls.Add(this.m_CheckBoxCapped);
            this.panelVialWellType.Controls.Add(this.separatorLineVialWellType);
            resources.ApplyResources(this.panelVialWellType, "panelVialWellType");
            this.panelVialWellType.Name = "panelVialWellType";
            // 
            // m_CheckBoxCapped
            // 
            resources.ApplyResources(this.m_CheckBoxCapped, "m_CheckBoxCapped");
            this.m_CheckBoxCapped.Name = "m_CheckBoxCapped";
            this.m_CheckBoxCapped.SymbolPath = "Capped";
            this.m_CheckBoxCapped.UseVisualStyleBackColor = true;
            // 
            // separatorLineVialWellType
            // 
            this.separatorLineVialWellType.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineVialWellType.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLineVialWellType, "separatorLineVialWellType");
            this.separatorLineVialWellType.Name = "separatorLineVialWellType";
            this.separatorLineVialWellType.TabStop = false;
            // 
            // panelFractionValveOperation
            // 
            this.panelFractionValveOperation.Controls.Add(this.m_ComboBoxDrainCollectOnTubeChange);
            this.panelFractionValveOperation.Controls.Add(this.labelDrainCollectOnTubeChange);
            this.panelFractionValveOperation.Controls.Add(this.m_PropertyRangeLabelDrainCollectOnTubeChange);
            this.panelFractionValveOperation.Controls.Add(this.separatorLineFractionValveOperation);
            resources.ApplyResources(this.panelFractionValveOperation, "panelFractionValveOperation");
            this.panelFractionValveOperation.Name = "panelFractionValveOperation";
            // 
            // m_ComboBoxDrainCollectOnTubeChange
            // 
            this.m_ComboBoxDrainCollectOnTubeChange.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxDrainCollectOnTubeChange, "m_ComboBoxDrainCollectOnTubeChange");
            this.m_ComboBoxDrainCollectOnTubeChange.Name = "m_ComboBoxDrainCollectOnTubeChange";
            this.m_ComboBoxDrainCollectOnTubeChange.SymbolPath = "DrainCollectOnTubeChange";
            // 
            // labelDrainCollectOnTubeChange
            // 
            resources.ApplyResources(this.labelDrainCollectOnTubeChange, "labelDrainCollectOnTubeChange");
            this.labelDrainCollectOnTubeChange.Name = "labelDrainCollectOnTubeChange";
            // 
            // m_PropertyRangeLabelDrainCollectOnTubeChange
            // 
            resources.ApplyResources(this.m_PropertyRangeLabelDrainCollectOnTubeChange, "m_PropertyRangeLabelDrainCollectOnTubeChange");
            this.m_PropertyRangeLabelDrainCollectOnTubeChange.Name = "m_PropertyRangeLabelDrainCollectOnTubeChange";
            this.m_PropertyRangeLabelDrainCollectOnTubeChange.SymbolPath = "DrainCollectOnTubeChange";
            // 
            // separatorLineFractionValveOperation
            // 
            this.separatorLineFractionValveOperation.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineFractionValveOperation.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLineFractionValveOperation, "separatorLineFractionValveOperation");
            this.separatorLineFractionValveOperation.Name = "separatorLineFractionValveOperation";
            this.separatorLineFractionValveOperation.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.propertyStepComboBox1);
            this.panel1.Controls.Add(this.propertyStepComboBox2);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.propertyRangeLabel1);
            this.panel1.Controls.Add(this.propertyRangeLabel2);
            this.panel1.Controls.Add(this.separatorLine1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // propertyStepComboBox1
            // 
            this.propertyStepComboBox1.FormattingEnabled = true;
            resources.ApplyResources(this.propertyStepComboBox1, "propertyStepComboBox1");
            this.propertyStepComboBox1.Name = "propertyStepComboBox1";
            this.propertyStepComboBox1.SymbolPath = "FractionHeight";
            // 
            // propertyStepComboBox2
            // 
            this.propertyStepComboBox2.FormattingEnabled = true;
            resources.ApplyResources(this.propertyStepComboBox2, "propertyStepComboBox2");
            this.propertyStepComboBox2.Name = "propertyStepComboBox2";
            this.propertyStepComboBox2.SymbolPath = "NeedleExtension";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // propertyRangeLabel1
            // 
            resources.ApplyResources(this.propertyRangeLabel1, "propertyRangeLabel1");
            this.propertyRangeLabel1.Name = "propertyRangeLabel1";
            this.propertyRangeLabel1.SymbolPath = "NeedleExtension";
            // 
            // propertyRangeLabel2
            // 
            resources.ApplyResources(this.propertyRangeLabel2, "propertyRangeLabel2");
            this.propertyRangeLabel2.Name = "propertyRangeLabel2";
            this.propertyRangeLabel2.SymbolPath = "FractionHeight";
            // 
            // separatorLine1
            // 
            this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine1, "separatorLine1");
            this.separatorLine1.Name = "separatorLine1";
            this.separatorLine1.TabStop = false;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panelVialWellType);
            this.Controls.Add(this.panelFractionValveOperation);
            this.Controls.Add(this.panelGeneralSettings);
            this.Name = "BasicFractionationPage";
            this.panelGeneralSettings.ResumeLayout(false);
            this.panelGeneralSettings.PerformLayout();
            this.panelVialWellType.ResumeLayout(false);
            this.panelVialWellType.PerformLayout();
            this.panelFractionValveOperation.ResumeLayout(false);
            this.panelFractionValveOperation.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }
	}
}
