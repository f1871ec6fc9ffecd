using System;
using System.Linq;
using System.Linq.Expressions;
using System.Globalization;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.Corona.EditorPlugIn
{
    /// <summary>
    /// Class UltimateMethodTransfer. This class holds special Method Transfer implementation for Corona ULTRA 
    /// related modules
    ///
    /// </summary>
    internal class UltimateMethodTransfer : MethodTransferBase
    {

        #region -- Lifetime Management --

        /// <summary>
        /// Constructs an instance of the UltimateMethodTransfer class.
        /// </summary>
        /// <param name="mainDevice">The main device.</param>
        internal UltimateMethodTransfer(ISymbol mainDevice)
            : base(mainDevice)
        {

        }

        #endregion

        #region -- Public Functions --

        /// <summary>
        /// Function which allow to get translation target for specific source IDevice
        /// </summary>
        /// <param name="queryArgs">The instance with all arguments which describe source
        /// and target template</param>
        internal void GetTranslateTarget(QueryTargetDeviceEventArgs queryArgs)
        {
            // to meet the main device check
            IDevice sourceMainDevice = GetSourceMainDevice(queryArgs.SourceDevice);

            // the source device is the source main device, it maps directly to the target main device
            if (queryArgs.SourceDevice.Path.Equals(sourceMainDevice.Path, StringComparison.InvariantCulture))
            {
                // The source main device always maps to the target main device as a full match,
                // and the return skips the module checks below.
                queryArgs.MatchLevel = ModuleMatchLevel.Full;
                queryArgs.DefaultTargetDevicePath = m_TargetMainDevice.Path;
                return;
            }

            // Co2Control modules are matched by what they expose rather than by name. Each check
            // runs only at AuditLevel.Full, so at any other level all three flags stay false and
            // the module falls through to the name match.
            if (queryArgs.SourceDevice.Type == SymbolType.Co2Control)
            {
                bool isTargetPressure = false;
                if (queryArgs.SourceDevice.AuditLevel == AuditLevel.Full)
                    isTargetPressure = (queryArgs.SourceDevice.Child("PowerFunction") is INumericProperty);
                // Special handling if the source is a temperature module
                bool isTargetTemperature = false;
                if (queryArgs.SourceDevice.AuditLevel == AuditLevel.Full)
                {
                    INumericProperty prop = queryArgs.SourceDevice.Child("Signal") as INumericProperty;
                    isTargetTemperature = (prop != null) && (prop.DataType.DefaultUnit == "°C");
                }
                // Special handling if the source is a pressure module
                bool isTargetSecondaryPressure = false;
                if (queryArgs.SourceDevice.AuditLevel == AuditLevel.Full)
                {
                    INumericProperty prop = queryArgs.SourceDevice.Child("Signal") as INumericProperty;
                    isTargetSecondaryPressure = (prop != null) && 
                        ((prop.DataType.DefaultUnit == "bar") ||
                         (prop.DataType.DefaultUnit == "psi") ||
                         (prop.DataType.DefaultUnit == "kPa"));
                }

                // The checks below overwrite targetDevice in order, so the last true flag wins. A
                // module with a PowerFunction and a "bar" Signal goes to "GRP", not "CAD".
                // Temperature and secondary pressure cannot both be true, because they test
                // different units of the same property.
                ISymbol targetDevice = null;

                if (isTargetPressure)
                {
                    targetDevice = FindTargetDeviceByInternalName("CAD", SymbolType.Co2Control);
                }

                if (isTargetTemperature)
                {
                    targetDevice = FindTargetDeviceByInternalName("ETT", SymbolType.Co2Control);
                }

                if (isTargetSecondaryPressure)
                {
                    targetDevice = FindTargetDeviceByInternalName("GRP", SymbolType.Co2Control);
                }

                // A null result can mean no flag was set or the named module is absent on the
                // target. Either way the name match below is tried.
                if (targetDevice != null)
                {
                    queryArgs.MatchLevel = ModuleMatchLevel.Full;
                    queryArgs.DefaultTargetDevicePath = targetDevice.Path;
                    return;
                }
            }

            // If no child of the target main device has the same name, MatchLevel and
            // DefaultTargetDevicePath are left as the caller set them.
            ISymbol targetDeviceByName = FindTargetDeviceByName(queryArgs.SourceDevice.Name, m_TargetMainDevice);
            if (targetDeviceByName != null)
            {
                queryArgs.MatchLevel = ModuleMatchLevel.Full;
                queryArgs.DefaultTargetDevicePath = targetDeviceByName.Path;
            }
        }

        /// <summary>
        /// TranslateSymbol event handler. It is used to decide which source symbols are not transferred
        /// to the target when performing method translate.
        /// </summary>
        /// <param name="args">The instance containing the source symbol and the suggested target symbol path.
        /// </param>
        internal void TranslateSymbol(TranslateSymbolEventArgs args)
        {
            //to meet with the main device check
            IDevice sourceMainDevice = GetSourceMainDevice(args.SourceSymbol);

            //
            // Check is the symbol from the main device
            //
            if (args.SourceSymbol.Parent == sourceMainDevice)
            {
                // Only direct children of the source main device reach this switch. An empty
                // TargetSymbolPath means the symbol is not transferred, and names not listed keep
                // the suggested path.
                switch( args.SourceSymbol.Name )
                {
                    case "Standby":
                        // the vHLC does not support Standby, default vHLC will set
                        args.TargetSymbolPath = String.Empty;
                        break;

                    case "GasRegMode":
                        if (TargetIsVcadF())
                        {
                            args.TargetSymbolPath = String.Empty;
                        }
                        break;

                    case "CmdString":
                    case "GasRegMicroLcFactor":
                    case "SignalCalibration":
                    case "DrainPumpSpeed":
                    case "Alarms":
                    case "CopyBackup":
                    case "ManufResetFactors":
                    case "ManufSetFactors":
                    case "ManufResetSvcLog":
                    case "ManufClearErrorLog":
                    case "CadSerialNumber":
                    case "EngineSerialNumber":
                    case "SpraySerialNumber":
                    case "TrapPower":
                    case "ElectrometerScale":
                    case "UpdateWellness":
                    case "Engine_TempCtrl":
                    case "Engine_WaitForTempReady":
                    case "Engine_WaitForTempReadyDelta":
                    case "Engine_TemperatureNominal":
                        //we never have to copy these symbols
                        args.TargetSymbolPath = String.Empty;
                        break;
                }
            }
            else // Symbols on module level
            {
                // This branch takes every symbol that is not a direct child of the main device,
                // including deeper descendants.
                switch (args.SourceSymbol.Name)
                {
                    case "DetectorFlowState":
                        args.TargetSymbolPath = String.Empty;
                        break;
                    // On a vHLC you can't set the offset.
                    case "Offset":
                        args.TargetSymbolPath = String.Empty;
                        break;
                }
            }

            
            // This runs after the switches and only ever clears the path, so it cannot undo an
            // earlier drop. It applies only to GainRange and Offset on modules that sit directly
            // under the source main device.
            if (!TargetHasDAC())
            {
                // In case the target has no DAC avoid GainRange and Offset
                if (args.SourceSymbol.Name.Equals("GainRange", System.StringComparison.InvariantCulture))
                {
                    if (args.SourceSymbol.Parent != null && args.SourceSymbol.Parent.Parent == sourceMainDevice)
                    {
                        args.TargetSymbolPath = String.Empty;
                    }
                }
                if (args.SourceSymbol.Name.Equals("Offset", System.StringComparison.InvariantCulture))
                { 
                    if (args.SourceSymbol.Parent != null && args.SourceSymbol.Parent.Parent == sourceMainDevice)
                    {
                        args.TargetSymbolPath = String.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the target system is a VF-D20-A
        /// </summary>
        private bool TargetIsVcadF()
        {
            // A missing ModelNo property gives an empty model number, so the comparison is false.
            return GetModelNo(m_TargetMainDevice) == "VF-D20-A";
        }

        /// <summary>
        /// Determines whether the target system is a VH-D20-A
        /// </summary>
        private bool TargetIsVcadH()
        {
            return GetModelNo(m_TargetMainDevice) == "VH-D20-A";
        }

        private bool TargetHasDAC()
        {
            // A target counts as having a DAC when at least one Co2Control child of its main
            // device has a GainRange child.
            return m_TargetMainDevice.ChildrenOfType(SymbolType.Co2Control).Any(
                c => c.Child("GainRange") != null);
        }

        private string GetModelNo(ISymbol mainDevice)
        {
            if (mainDevice != null)
            {
                IStringProperty modelNoProp = mainDevice.Child("ModelNo") as IStringProperty;
                if (modelNoProp != null)
                {
                    return modelNoProp.Value;
                }
            }
            // The result is empty when the device is null or has no string ModelNo child.
            return String.Empty;
        }


        /// <summary>
        /// Ultra implementation of method transfer actions.
        /// </summary>
        /// <param name="component">The editor component</param>
        /// <param name="action">The action to execute</param>
        /// <returns>True in case of success, else false</returns>
        internal bool ExecuteMethodTransferAction(MethodTransferAction action, IEditorComponent component)
        {
            // Unknown action types report failure without touching the method. Every handler also
            // returns false, with no change, when the target property or the first run-setting
            // time step is missing.
            switch (action.ActionType)
            {
                case MethodTransferActionTypes.SettingEvaporatorTemperatureNominal:
                    {
                        return TransferActionSettingEvaporator_TemperatureNominal(component, action.Parameters);
                    }
                case MethodTransferActionTypes.SettingGasRegMode:
                    {
                        return TransferActionSettingGasRegMode(component, action.Parameters);
                    }
                case MethodTransferActionTypes.SettingGasRegPressureNominal:
                    {
                        // This action takes no parameters, because the value it writes is fixed.
                        return TransferActionSettingGasRegPressureNominal(component);
                    }
                case MethodTransferActionTypes.SettingDataCollectionRate:
                    {
                        return TransferActionSettingData_Collection_Rate(component, action.Parameters);
                    }
                case MethodTransferActionTypes.SettingGainRange:
                    {
                        return TransferActionSettingGainRange(component, action.Parameters);
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// Sets the Evaporator_TemperatureNominal property to the first step of the target with the given parameter
        /// </summary>
        /// <returns>True if the property is set, false otherwise</returns>
        private bool TransferActionSettingEvaporator_TemperatureNominal(IEditorComponent component, string[] parameter)
        {
            // If the main device is null or has no numeric Evaporator_TemperatureNominal child,
            // the method returns false before the method is read.
            INumericProperty evaporatorTemperatureNominalProp = (m_TargetMainDevice == null) ? null : m_TargetMainDevice.Child("Evaporator_TemperatureNominal") as INumericProperty;
            if (evaporatorTemperatureNominalProp == null)
            {
                return false;
            }

            // The value goes into the first time step of the run-setting stage, so it acts as a
            // start value of the run.
            ITimeStep firstStageTimeStep = component.EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.StageRunSetting, false);
            if (firstStageTimeStep == null)
            {
                return false;
            }

            // The value stays null when no parameter is given or it does not parse, and the step
            // value is then set to null. For example, "12.5" gives 12.5 and "abc" gives null.
            double? parameterNumber = null;
            if (parameter != null && parameter.Length > 0)
            {
                double dblVal;
                if (Double.TryParse(parameter[0], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out dblVal))
                {
                    parameterNumber = dblVal;
                }
            }

            // If the first step already holds several steps for this path, only the last one is
            // updated. Otherwise a new step is appended at the end of the step list.
            IPropertyStep foundStep = firstStageTimeStep.SymbolSteps.LastOrDefault(s => s.Symbol.Path.Equals(evaporatorTemperatureNominalProp.Path, StringComparison.InvariantCulture)) as IPropertyStep;
            if (foundStep == null)
            {
                foundStep = component.CreateStep(evaporatorTemperatureNominalProp) as IPropertyStep;
                (foundStep.SymbolValue as INumericSymbolValue).Value = parameterNumber;
                firstStageTimeStep.SymbolSteps.Add(foundStep);
            }
            else
            {
                (foundStep.SymbolValue as INumericSymbolValue).Value = parameterNumber;
            }

            return true;
        }
        /// <summary>
        /// Sets the GasRegMode property to the first step of the target with the given parameter
        /// </summary>
        /// <returns>True if the property is set, false otherwise</returns>
        private bool TransferActionSettingGasRegMode(IEditorComponent component, string[] parameter)
        {
            INumericProperty gasRegModeProp = (m_TargetMainDevice == null) ? null : m_TargetMainDevice.Child("GasRegMode") as INumericProperty;
            if (gasRegModeProp == null)
            {
                return false;
            }

            ITimeStep firstStageTimeStep = component.EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.StageRunSetting, false);
            if (firstStageTimeStep == null)
            {
                return false;
            }

            IPropertyStep foundStep = firstStageTimeStep.SymbolSteps.LastOrDefault(s => s.Symbol.Path.Equals(gasRegModeProp.Path, StringComparison.InvariantCulture)) as IPropertyStep;
            if (foundStep == null)
            {
                foundStep = component.CreateStep(gasRegModeProp) as IPropertyStep;
                (foundStep.SymbolValue as INumericSymbolValue).Value = Double.Parse(parameter[0]);
                firstStageTimeStep.SymbolSteps.Add(foundStep);
            }
            else
            {
                (foundStep.SymbolValue as INumericSymbolValue).Value = Double.Parse(parameter[0]);
            }
            return true;
        }
        /// <summary>
        /// Sets the GasRegPressureNominal property to the first step of the target to 60
        /// </summary>
        /// <returns>True if the property is set, false otherwise</returns>
        private bool TransferActionSettingGasRegPressureNominal(IEditorComponent component)
        {
            INumericProperty gasRegModeProp = (m_TargetMainDevice == null) ? null : m_TargetMainDevice.Child("GasRegPressureNominal") as INumericProperty;
            if (gasRegModeProp == null)
            {
                return false;
            }

            ITimeStep firstStageTimeStep = component.EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.StageRunSetting, false);
            if (firstStageTimeStep == null)
            {
                return false;
            }

            IPropertyStep foundStep = firstStageTimeStep.SymbolSteps.LastOrDefault(s => s.Symbol.Path.Equals(gasRegModeProp.Path, StringComparison.InvariantCulture)) as IPropertyStep;
            if (foundStep == null)
            {
                foundStep = component.CreateStep(gasRegModeProp) as IPropertyStep;
                (foundStep.SymbolValue as INumericSymbolValue).Value = 60;
                firstStageTimeStep.SymbolSteps.Add(foundStep);
            }
            else
            {
                (foundStep.SymbolValue as INumericSymbolValue).Value = 60;
            }

            return true;
        }
        /// <summary>
        /// Sets the Data_Collection_Rate property to the first step of the target with the given parameter
        /// </summary>
        /// <returns>True if the property is set, false otherwise</returns>
        private bool TransferActionSettingData_Collection_Rate(IEditorComponent component, string[] parameter)
        {
            INumericProperty dataCollectionRateProp = (m_TargetMainDevice == null) ? null : m_TargetMainDevice.Child("Data_Collection_Rate") as INumericProperty;
            if (dataCollectionRateProp == null)
            {
                return false;
            }

            ITimeStep firstStageTimeStep = component.EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.StageRunSetting, false);
            if (firstStageTimeStep == null)
            {
                return false;
            }

            IPropertyStep foundStep = firstStageTimeStep.SymbolSteps.LastOrDefault(s => s.Symbol.Path.Equals(dataCollectionRateProp.Path, StringComparison.InvariantCulture)) as IPropertyStep;
            if (foundStep == null)
            {
                foundStep = component.CreateStep(dataCollectionRateProp) as IPropertyStep;
                (foundStep.SymbolValue as INumericSymbolValue).Value = Double.Parse(parameter[0], CultureInfo.InvariantCulture);
                firstStageTimeStep.SymbolSteps.Add(foundStep);
            }
            else
            {
                (foundStep.SymbolValue as INumericSymbolValue).Value = Double.Parse(parameter[0], CultureInfo.InvariantCulture);
            }
            return true;
        }

        /// <summary>
        /// Sets the GainRange property to the first step of the target with the given parameter
        /// </summary>
        /// <returns>True if the property is set, false otherwise</returns>
        private bool TransferActionSettingGainRange(IEditorComponent component, string[] parameter)
        {

            // A null main device returns false before any child is searched.
            if (m_TargetMainDevice == null)
            {
                return false;
            }

            // Unlike TargetHasDAC, this search does not filter by SymbolType. The first child of
            // any type with a GainRange is used.
            ISymbol childWithGainRange = m_TargetMainDevice.Children.FirstOrDefault(s => s.Child("GainRange") != null);
            INumericProperty gainRangeProp = (childWithGainRange == null) ? null : childWithGainRange.Child("GainRange") as INumericProperty;
            if (gainRangeProp == null)
            {
                return false;
            }

            ITimeStep firstStageTimeStep = component.EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.StageRunSetting, false);
            if (firstStageTimeStep == null)
            {
                return false;
            }

            IPropertyStep foundStep = firstStageTimeStep.SymbolSteps.LastOrDefault(s => s.Symbol.Path.Equals(gainRangeProp.Path, StringComparison.InvariantCulture)) as IPropertyStep;
            if (foundStep == null)
            {
                foundStep = component.CreateStep(gainRangeProp) as IPropertyStep;
                (foundStep.SymbolValue as INumericSymbolValue).Value = Double.Parse(parameter[0]);
                firstStageTimeStep.SymbolSteps.Add(foundStep);
            }
            else
            {
                (foundStep.SymbolValue as INumericSymbolValue).Value = Double.Parse(parameter[0]);
            }
            return true;
        }

        #endregion
    }
}
