/*
 * Decides which flow and pressure ramp descriptions a column page offers for a column connected to
 * an inlet. The choice depends on inlet type, whether the column is defined and whether EPC is
 * installed. ComputeOptions rebuilds the list on every call by dispatching to one of two rule
 * sets, each of which may add either a flow-only pair or a flow-with-ramp pair of descriptions, or
 * nothing. NeedToDisplayColumnPage asks whether that list is non-empty. WarningMessage is set only
 * by the undefined-column rules and is never cleared afterwards, so it should be read after
 * ComputeOptions.
 */
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid.GcRampGrid;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.GC7890.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    public class ColumnInletGradientDependencies
    {
        readonly INumericProperty m_FlowModeProperty;
        List<GcRampDescription> m_AllowedOptions;
        readonly InletType m_GivenInletType;
        readonly bool m_IsColumnDefined;
        readonly bool m_IsEpcInstalled;
        readonly IDevice m_Inlet;
        string m_WarningMessage;
        readonly IDevice m_Column;

        /// <summary>
        /// Takes the EPC flag and the inlet device from the page. The page must also implement
        /// IGcPage, or the cast throws InvalidCastException.
        /// </summary>
        public ColumnInletGradientDependencies(IDevice column, INumericProperty flowModeProperty, InletType iType, bool isColumnDefined, IInletPage inletPage)
        {
            m_FlowModeProperty = flowModeProperty;
            m_GivenInletType = iType;
            m_IsEpcInstalled = inletPage.IsEpcInstalled;
            m_IsColumnDefined = isColumnDefined;
            m_WarningMessage = String.Empty;
            m_Column = column;
            m_Inlet = ((IGcPage)inletPage).Device;
        }

        /// <summary>
        /// Used without an inlet page: EPC counts as installed and there is no inlet, so the
        /// descriptions get a null FlowCtrl property.
        /// </summary>
        public ColumnInletGradientDependencies(IDevice column, INumericProperty flowModeProperty, InletType iType, bool isColumnDefined)
        {
            m_FlowModeProperty = flowModeProperty;
            m_GivenInletType = iType;
            m_IsEpcInstalled = true;
            m_IsColumnDefined = isColumnDefined;
            m_WarningMessage = String.Empty;
            m_Column = column;
            m_Inlet = null;
        }

        /// <summary>
        /// Runs ComputeOptions, which also replaces the stored options and may set the warning.
        /// </summary>
        public bool NeedToDisplayColumnPage()
        {
            IList<GcRampDescription> result = ComputeOptions();
            return result != null && result.Count > 0;
        }

        internal string WarningMessage
        {
            get { return m_WarningMessage; }
        }

        internal IList<GcRampDescription> ComputeOptions()
        {
            m_AllowedOptions = new List<GcRampDescription>();
            if (!m_IsColumnDefined)
            {
                GetOptionsForUndefinedColumn();
            }
            else
            {
                GetOptionsForDefinedColumn();
            }
            return m_AllowedOptions;
        }

        /// <summary>
        /// The two stages cover disjoint inlet types, so at most one adds options. PTV, Multimode,
        /// Pcm7890 and Unknown get constant flow plus pressure. Aci, or PurgedPacked with EPC, gets
        /// one flow description that includes ramped flow. With EPC, SplitSplitless and
        /// PackedOnColumn get constant flow plus pressure. Any other case, such as
        /// VolatilesInterface or SplitSplitless without EPC, yields an empty list.
        /// </summary>
        private void GetOptionsForUndefinedColumn()
        {
            if (InletType.ProgrammableTemperatureVaporizer == m_GivenInletType ||
                InletType.Multimode == m_GivenInletType ||
                InletType.Pcm7890 == m_GivenInletType ||
                InletType.Unknown == m_GivenInletType)
            {
                CreateOptionsForPressureMode();
                m_WarningMessage = Resources.WarningFlowModeNotSupported;
            }
            else if (m_GivenInletType == InletType.Aci || (m_GivenInletType == InletType.PurgedPacked && m_IsEpcInstalled == true))
            {
                m_AllowedOptions.Add(CreateFlowGradientDescription(true));
                m_WarningMessage = Resources.WarningPressureModeNotSupported;
            }

            if (m_IsEpcInstalled == true)
            {
                switch (m_GivenInletType)
                {
                    case InletType.SplitSplitless:
                    case InletType.PackedOnColumn:
                        CreateOptionsForPressureMode();
                        m_WarningMessage = Resources.WarningFlowModeNotSupported;
                        break;
                }
            }
        }

        /// <summary>
        /// PTV, Multimode, Pcm7890, Aci and Unknown always get flow with ramping plus pressure.
        /// SplitSplitless, PurgedPacked, PackedOnColumn and VolatilesInterface get the same only
        /// with EPC, otherwise an empty list. No warning is set here.
        /// </summary>
        private void GetOptionsForDefinedColumn()
        {
            if (InletType.ProgrammableTemperatureVaporizer == m_GivenInletType ||
                InletType.Multimode == m_GivenInletType ||
                InletType.Pcm7890 == m_GivenInletType ||
                InletType.Aci == m_GivenInletType ||
                InletType.Unknown == m_GivenInletType)
            {
                CreateOptionsForPressureAndFlowMode();
            }

            if (m_IsEpcInstalled == true)
            {
                switch (m_GivenInletType)
                {
                    case InletType.SplitSplitless:
                    case InletType.PurgedPacked:
                    case InletType.PackedOnColumn:
                    case InletType.VolatilesInterface:
                        CreateOptionsForPressureAndFlowMode();
                        break;
                }
            }
        }

        /// <summary>
        /// Despite its name, this adds a flow description without ramped flow as well as the
        /// pressure description.
        /// </summary>
        private void CreateOptionsForPressureMode()
        {
            m_AllowedOptions.Add(CreateFlowGradientDescription(false));
            m_AllowedOptions.Add(CreatePressureGradientDescription());
        }

        private void CreateOptionsForPressureAndFlowMode()
        {
            m_AllowedOptions.Add(CreateFlowGradientDescription(true));
            m_AllowedOptions.Add(CreatePressureGradientDescription());
        }

        /// <summary>
        /// The column must be non-null, since its Flow and Flow.Nominal children are read. Modes
        /// are registered in order: Constant, optional Gradient, Disabled, then Off. The as casts
        /// yield null when a child is not an INumericProperty.
        /// </summary>
        private GcRampDescription CreateFlowGradientDescription(bool addRampedFlow)
        {
            var result = new GcRampDescription(m_Column.Child("Flow"), m_Inlet == null ? null : m_Inlet.Child("FlowCtrl") as INumericProperty, m_Column.Child("Flow.Nominal") as INumericProperty, m_FlowModeProperty);
            result.AddSupportedRampMode(RampTypes.Constant, Resources.Text_ConstantFlow, 1);
            if (addRampedFlow)
            {
                result.AddSupportedRampMode(RampTypes.Gradient, Resources.Text_RampedFlow, 1);
            }
            result.AddSupportedRampMode(RampTypes.Disabled, Resources.Text_Disabled);
            result.AddSupportedRampMode(RampTypes.Off, Resources.Text_UseCurrentSettings);
            return result;
        }

        /// <summary>
        /// Mirrors the flow description using the column's Pressure children. Gradient is always
        /// offered here.
        /// </summary>
        private GcRampDescription CreatePressureGradientDescription()
        {
            var result = new GcRampDescription(m_Column.Child("Pressure"), m_Inlet == null ? null : m_Inlet.Child("FlowCtrl") as INumericProperty, m_Column.Child("Pressure.Nominal") as INumericProperty, m_FlowModeProperty);
            result.AddSupportedRampMode(RampTypes.Constant, Resources.Text_ConstantPressure, 0);
            result.AddSupportedRampMode(RampTypes.Gradient, Resources.Text_RampedPressure, 0);
            result.AddSupportedRampMode(RampTypes.Disabled, Resources.Text_Disabled);
            result.AddSupportedRampMode(RampTypes.Off, Resources.Text_UseCurrentSettings);
            return result;
        }
    }
}
