/*
 * Edits the names, heater types and minimum/maximum temperature limits of two auxiliary heater
 * slots held in the configuration of a ConfigurationDialog. Each slot index picks, from parallel
 * arrays, its combo box, name box, two up-downs, its BindingSource and its cached config object.
 * Bind must run before any handler or override touches the config, because they all read
 * m_ConfigUi and the cached arrays. User changes then flow back to the config objects through data
 * binding or explicit assignment, followed by SetControlLimits, ValidateControls and
 * EnableDisableControls as needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TRACE1110Utils;
using GcUtils;
using Defines = GcUtils.Defines;

namespace TRACE1110ConfigUI
{
	public partial class AuxiliaryHeatersControl : ControlBase
	{
		/// <summary>
		/// Sizes every per-slot array; slot 0 maps to the "1" controls and slot 1 to the "2"
		/// controls.
		/// </summary>
		private const int HeaterCount = 2;

		private ConfigurationDialog m_ConfigUi;

		private readonly ComboBox[] m_ComboBoxHeaterTypes;
		private readonly TextBox[] m_TextBoxNames;
		private readonly NumericUpDown[] m_UpDownMinTemps;
		private readonly NumericUpDown[] m_UpDownMaxTemps;
		private readonly BindingSource[] m_BindingSources = new BindingSource[HeaterCount];
		/// <summary>
		/// Config object per slot, or null when the configuration has no entry at that index; null
		/// slots are skipped by validation and enabling.
		/// </summary>
		private readonly TRACE1110AuxTemperatureConfig[] m_InstalledAuxTemperatureTypes = new TRACE1110AuxTemperatureConfig[HeaterCount];
		private readonly List<TRACE1110AuxTemperatureConfig>[] m_SupportedAuxTemperatureTypes = new List<TRACE1110AuxTemperatureConfig>[HeaterCount];
		/// <summary>
		/// True while Bind runs, so combo selection changes raised by rebinding are not treated as
		/// user edits.
		/// </summary>
		private bool m_Binding;

		#region Construction
		public AuxiliaryHeatersControl()
		{
			InitializeComponent();

			// Control order in these arrays must match slot order, because handlers find the slot
			// by the sender's position.
			m_ComboBoxHeaterTypes = new[] { comboBoxHeater1, comboBoxHeater2 };
			m_TextBoxNames = new[] { textBoxName1, textBoxName2 };
			m_UpDownMinTemps = new[] { upDownMinTemp1, upDownMinTemp2 };
			m_UpDownMaxTemps = new[] { upDownMaxTemp1, upDownMaxTemp2 };

			for (var i = 0; i < HeaterCount; i++)
			{
				m_BindingSources[i] = new BindingSource();

				m_ComboBoxHeaterTypes[i].SelectedIndexChanged += OnComboBoxHeaterSelectedIndexChanged;
				m_UpDownMaxTemps[i].ValueChanged += OnMinMaxTemperatureChanged;
				m_UpDownMinTemps[i].ValueChanged += OnMinMaxTemperatureChanged;
				m_TextBoxNames[i].Leave += OnTextBoxNameLeave;
			}
		}

		/// <summary>
		/// Rebinds all slots to the dialog's current configuration; the finally block resets
		/// m_Binding even if binding throws.
		/// </summary>
		public void Bind(ConfigurationDialog configUi)
		{
			try
			{
				m_Binding = true;

				m_ConfigUi = configUi;

				var labels = new[] { labelHeater1, labelHeater2 };

				// Cleared so a slot missing from a new configuration does not keep the previous
				// configuration's object.
				Array.Clear(m_InstalledAuxTemperatureTypes, 0, m_InstalledAuxTemperatureTypes.Length);
				Array.Clear(m_SupportedAuxTemperatureTypes, 0, m_SupportedAuxTemperatureTypes.Length);

				for (var i = 0; i < HeaterCount; i++)
				{
					m_TextBoxNames[i].DataBindings.Clear();
					m_ComboBoxHeaterTypes[i].DataBindings.Clear();
					m_UpDownMinTemps[i].DataBindings.Clear();
					m_UpDownMaxTemps[i].DataBindings.Clear();
					m_BindingSources[i].Clear();

					var auxConfigMod = m_ConfigUi.Config.InstalledAuxTempConfigs != null && m_ConfigUi.Config.InstalledAuxTempConfigs.Count > i ? m_ConfigUi.Config.InstalledAuxTempConfigs[i] : null;
					if (auxConfigMod != null)
					{
						// Outside debug mode, a heater type not in the supported list is reset to
						// None and marked unused before binding, so the combo never shows an
						// unsupported value.
						if (!(m_ConfigUi.IsDebugModeActive || m_ConfigUi.SupportedAuxHeaterTypes.Contains(auxConfigMod.AuxHeaterType)))
						{
							auxConfigMod.IsUsed = false;
							auxConfigMod.AuxHeaterType = AuxHeater.None;
						}
					}

					if (i < HeaterCount && m_ConfigUi.Config.InstalledAuxTempConfigs != null && m_ConfigUi.Config.InstalledAuxTempConfigs.Count > i)
					{
						m_InstalledAuxTemperatureTypes[i] = m_ConfigUi.Config.InstalledAuxTempConfigs[i];
						m_SupportedAuxTemperatureTypes[i] = m_ConfigUi.Config.SupportedAuxTempConfigs;
					}

					if (m_InstalledAuxTemperatureTypes[i] != null)
					{
						m_BindingSources[i].Add(m_InstalledAuxTemperatureTypes[i]);

						m_TextBoxNames[i].DataBindings.Add("Text", m_BindingSources[i], "ModuleName");
						// The combo is bound only when the type is in the supported list; the
						// reset above makes that hold outside debug mode.
						if (m_ConfigUi.SupportedAuxHeaterTypes.Contains(m_InstalledAuxTemperatureTypes[i].AuxHeaterType))
						{
							BindComboBox(m_ComboBoxHeaterTypes[i], m_BindingSources[i], "AuxHeaterType", m_ConfigUi.SupportedAuxHeaterTypes, aux => aux.ToString());
						}
						// OnPropertyChanged writes each up-down change to the config immediately
						// rather than on focus loss.
						m_UpDownMinTemps[i].DataBindings.Add("Value", m_BindingSources[i], "TemperatureConfig.LowerLimit", true, DataSourceUpdateMode.OnPropertyChanged);
						m_UpDownMaxTemps[i].DataBindings.Add("Value", m_BindingSources[i], "TemperatureConfig.UpperLimit", true, DataSourceUpdateMode.OnPropertyChanged);

						labels[i].Enabled = m_TextBoxNames[i].Enabled = m_UpDownMinTemps[i].Enabled = m_UpDownMaxTemps[i].Enabled = m_ComboBoxHeaterTypes[i].Enabled = true;
					}
					else
					{
						labels[i].Enabled = m_TextBoxNames[i].Enabled = m_UpDownMinTemps[i].Enabled = m_UpDownMaxTemps[i].Enabled = m_ComboBoxHeaterTypes[i].Enabled = false;
					}
				}
			}
			finally
			{
				m_Binding = false;
			}
		}
		#endregion

		#region Event Handling
		/// <summary>
		/// Copies the name into the config explicitly, then revalidates so duplicate or invalid
		/// names are flagged once the user leaves the box.
		/// </summary>
		private void OnTextBoxNameLeave(object sender, EventArgs e)
		{
			// FindIndex gives -1 for a sender not in the array, which skips the assignment but
			// still validates.
			var index = m_TextBoxNames.ToList().FindIndex(tb => tb == sender);

			if (index != -1 && m_InstalledAuxTemperatureTypes.Length > index && m_InstalledAuxTemperatureTypes[index] != null)
			{
				m_InstalledAuxTemperatureTypes[index].ModuleName = m_TextBoxNames[index].Text;
			}

			ValidateControls();
		}

		private void OnComboBoxHeaterSelectedIndexChanged(object sender, EventArgs e)
		{
			if (!m_Binding)
			{
				var index = m_ComboBoxHeaterTypes.ToList().FindIndex(cb => cb == sender);
				if (index != -1)
				{
					// IsUsed follows the selected type: any value other than zero, such as a real
					// heater, marks the slot used; None is assumed to be zero here.
					m_InstalledAuxTemperatureTypes[index].IsUsed = (uint)m_InstalledAuxTemperatureTypes[index].AuxHeaterType != 0;
				}

                // Limits are refreshed before validation and enabling so both see the current
                // ranges.
                SetControlLimits();
				ValidateControls();
				EnableDisableControls();
			}
		}

		/// <summary>
		/// Setting a NumericUpDown's Minimum above its Value raises the Value to match, so if min
		/// is set to 30 while max shows 20, max becomes 30.
		/// </summary>
		private void OnMinMaxTemperatureChanged(object sender, EventArgs e)
		{
			//User cannot go from upDownMinTemp... to a value that is bigger than the Max and cannot a  Max  < Min => call that
			if (sender == upDownMinTemp1)
			{
				//The Max cannot go below the Min
				upDownMaxTemp1.Minimum = upDownMinTemp1.Value;
			}
			else if (sender == upDownMaxTemp1)
			{
				//The Min cannot go above the Max
				upDownMinTemp1.Maximum = upDownMaxTemp1.Value;
			}
			else if (sender == upDownMinTemp2)
			{
				//The Max cannot go below the Min
				upDownMaxTemp2.Minimum = upDownMinTemp2.Value;
			}
			else if (sender == upDownMaxTemp2)
			{
				//The Min cannot go above the Max
				upDownMinTemp2.Maximum = upDownMaxTemp2.Value;
			}
		}
		#endregion

		#region Data Management
		protected override void ValidateControls()
		{
			// Errors are rebuilt from scratch each time, so a fixed name loses its mark.
			ClearErrors();

			for (var i = 0; i < HeaterCount; i++)
			{
				if (m_InstalledAuxTemperatureTypes.Length > i && m_InstalledAuxTemperatureTypes[i] != null)
				{
                    // Unused slots are never flagged, whatever their name.
                    if (m_InstalledAuxTemperatureTypes[i].IsUsed)
                    {
						string error;

						// The validity check runs first; with short-circuiting, only its error is
						// shown when both checks would fail.
						if (!m_ConfigUi.CheckModuleNameIsValid(m_InstalledAuxTemperatureTypes[i], out error) ||
							!CheckAuxNameUnique(m_InstalledAuxTemperatureTypes[i], out error))
						{
							SetError(m_TextBoxNames[i], error);
						}
					}
				}
			}
		}

		/// <summary>
		/// Compares against the other slots by reference, so a slot never clashes with itself;
		/// names match with ordinary string equality, so "Aux" and "aux" count as different.
		/// </summary>
		private bool CheckAuxNameUnique(TRACE1110AuxTemperatureConfig aux, out string error)
		{
			foreach (var auxCfg in m_InstalledAuxTemperatureTypes)
			{
				if (aux != null && auxCfg != null && aux != auxCfg && aux.ModuleName == auxCfg.ModuleName)
				{
					error = string.Format(Properties.Resources.ERR_NameNotUnique, auxCfg.ModuleName);
					return false;
				}
			}
			error = null;
			return true;
		}

		protected override void SetControlLimits()
		{
			base.SetControlLimits();

			// Both slots take decimal places and the lower bound from the supported config at
			// index 1, while each takes its upper bound from its own installed config; the range
			// label shows the same two bounds.
			if (m_InstalledAuxTemperatureTypes[0] != null && m_InstalledAuxTemperatureTypes[0].TemperatureConfig != null)
			{
				upDownMaxTemp1.DecimalPlaces = upDownMinTemp1.DecimalPlaces = m_ConfigUi.Config.SupportedAuxTempConfigs[1].TemperatureConfig.Digits;
				upDownMaxTemp1.Maximum = upDownMinTemp1.Maximum = (decimal)m_ConfigUi.Config.InstalledAuxTempConfigs[0].TemperatureConfig.RangeLabelUpperLimit;
				upDownMaxTemp1.Minimum = upDownMinTemp1.Minimum = (decimal)m_ConfigUi.Config.SupportedAuxTempConfigs[1].TemperatureConfig.LowerLimit;

				labelRange1.Text = GetRangeLabel(m_ConfigUi.Config.SupportedAuxTempConfigs[1].TemperatureConfig, m_ConfigUi.Config.SupportedAuxTempConfigs[1].TemperatureConfig.LowerLimit, m_ConfigUi.Config.InstalledAuxTempConfigs[0].TemperatureConfig.RangeLabelUpperLimit);
			}

			if (m_InstalledAuxTemperatureTypes[1] != null && m_InstalledAuxTemperatureTypes[1].TemperatureConfig != null)
			{
				upDownMaxTemp2.DecimalPlaces = upDownMinTemp2.DecimalPlaces = m_ConfigUi.Config.SupportedAuxTempConfigs[1].TemperatureConfig.Digits;
				upDownMaxTemp2.Maximum = upDownMinTemp2.Maximum = (decimal)m_ConfigUi.Config.InstalledAuxTempConfigs[1].TemperatureConfig.RangeLabelUpperLimit;
				upDownMaxTemp2.Minimum = upDownMinTemp2.Minimum = (decimal)m_ConfigUi.Config.SupportedAuxTempConfigs[1].TemperatureConfig.LowerLimit;

				labelRange2.Text = GetRangeLabel(m_ConfigUi.Config.SupportedAuxTempConfigs[1].TemperatureConfig, m_ConfigUi.Config.SupportedAuxTempConfigs[1].TemperatureConfig.LowerLimit, m_ConfigUi.Config.InstalledAuxTempConfigs[1].TemperatureConfig.RangeLabelUpperLimit);
			}
		}

		protected override void EnableDisableControls()
		{
			base.EnableDisableControls();

			for (var i = 0; i < HeaterCount; i++)
			{
				if (m_InstalledAuxTemperatureTypes.Length > i && m_InstalledAuxTemperatureTypes[i] != null)
				{
                    // Heater type can only be changed in single-channel mode; the name and limit
                    // fields follow whether the slot is used.
                    m_ComboBoxHeaterTypes[i].Enabled = (m_ConfigUi.Config.OperationMode == Defines.OperationMode.SingleChannel);
					m_TextBoxNames[i].Enabled = m_UpDownMaxTemps[i].Enabled = m_UpDownMinTemps[i].Enabled = m_InstalledAuxTemperatureTypes[i].IsUsed;
				}
			}
		}

		/// <summary>
		/// Public entry point that reapplies the enable rules after a configuration has been
		/// loaded.
		/// </summary>
		public void EnableDisableControlsAfterGetConfig()
		{
			EnableDisableControls();
		}
		#endregion
	}
}
