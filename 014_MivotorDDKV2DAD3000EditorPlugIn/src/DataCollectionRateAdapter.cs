/*
 * Translates the detector-specific parts of an instrument method when it moves from a source
 * device to its mapped target device, and collects the resulting edit actions and warnings in the
 * event arguments it is handed. Adapt is the only entry point. It stores the arguments, the method
 * and both device symbols in fields, resets and fills the two flag objects, and reads the initial
 * slit width before any helper runs, because the helpers read those fields. It then adds
 * standby-to-shutter, slit-width and data-collection-rate actions in that order, and finally turns
 * the collected flags into messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.DAD3000.EditorPlugIn.Properties;
using IDevice = Mivotor.Torrerix.DDK.V2.Symbols.Client.IDevice;
using ISymbol = Mivotor.Torrerix.DDK.V2.Symbols.Client.ISymbol;

// ReSharper disable PossibleInvalidOperationException

namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{
    /// <summary>
    /// Keeps per-call state in fields, so one instance should serve one Adapt call at a time. Every
    /// field except the two flag objects is overwritten at the start of Adapt.
    /// </summary>
    internal class DataCollectionRateAdapter
    {
        /// <summary>
        /// Event arguments of the current Adapt call. Their StoredActions and Messages receive
        /// every action and warning this class produces.
        /// </summary>
        private CollectActionsAndMessagesEventArgs m_CollectActionsAndMessagesEventArgs;
        /// <summary>
        /// Target device that the default name mapping assigns to the source device's path. Helpers
        /// that build target actions look up child properties on it.
        /// </summary>
        private ISymbol m_TargetDeviceSymbol;
        private IEditMethod m_EditMethod;
        /// <summary>
        /// ModelNo text of the target, or empty. It is used as a format argument in the lamp and
        /// DAC warnings.
        /// </summary>
        private string m_CommercialNameTarget;
        private ISymbol m_SourceDeviceSymbol;

        /// <summary>
        /// Created once and reset at the start of every Adapt, so warnings from an earlier call do
        /// not carry into the next one.
        /// </summary>
        private readonly UserInfoFlags m_UserInfoFlags;
        private readonly TranslationFlags m_TranslationFlags;
        /// <summary>
        /// Constant value of the source's SlitWidth in the first instrument-setup time step. It is
        /// null when that value is absent or not a constant, and it drives the slit-width mapping
        /// below.
        /// </summary>
        private double? m_SlitWidth;

        internal DataCollectionRateAdapter()
        {
            m_UserInfoFlags = new UserInfoFlags();
            m_TranslationFlags = new TranslationFlags();
        }

        /// <summary>
        /// Expects e.SourceDevice to be set. The assert below checks this when tracing is enabled,
        /// and the source symbol is dereferenced directly afterwards by GetCommercialName and
        /// TranslationFlags.Init.
        /// </summary>
        internal void Adapt(CollectActionsAndMessagesEventArgs e)
        {
            // Initialization of member variables
            m_CollectActionsAndMessagesEventArgs = e;
            m_TargetDeviceSymbol = e.DeviceNameMapping.DefaultTargetDevice(e.SourceDevice.Path);
            m_EditMethod = e.EditMethod;
            m_SourceDeviceSymbol = e.SourceDevice;

            System.Diagnostics.Trace.Assert(m_SourceDeviceSymbol != null);
            string commercialNameSource = GetCommercialName(m_SourceDeviceSymbol);
            m_CommercialNameTarget = GetCommercialName(m_TargetDeviceSymbol);

            m_UserInfoFlags.ResetAll();
            m_TranslationFlags.Init(m_SourceDeviceSymbol, m_TargetDeviceSymbol, m_EditMethod);
            // Read once here, so the slit-width step below works from the value the method starts
            // with.
            m_SlitWidth = Initial("SlitWidth");


            // Check Service Level Deviation
            foreach (IStage currentStage in m_EditMethod.Stages)
            {
                foreach (ITimeStep currentStep in currentStage.TimeSteps)
                {
                    foreach (ISymbolStep currentSymbolStep in currentStep.SymbolSteps)
                    {
                        if ((currentSymbolStep != null) && (currentSymbolStep.Symbol != null))
                        {
                            // A step on a command parameter has the command as its parent, so the
                            // owning symbol is one level higher. Otherwise the parent is the
                            // owner.
                            var rootSymbol = currentSymbolStep.Symbol.Parent.Type == SymbolType.Command
                                ? currentSymbolStep.Symbol.Parent.Parent
                                : currentSymbolStep.Symbol.Parent;

                            // Strips the owner's path and the following dot once, leaving the path
                            // relative to the owner. For example, owner A.B with symbol A.B.C
                            // gives C.
                            var regEx = new Regex("^" + rootSymbol.Path + @"\.");
                            var propertyOrCommandOnlyspecificPath = regEx.Replace(currentSymbolStep.Symbol.Path, "", 1);


                            // Only steps owned by the source device are checked. Steps for other
                            // devices in the method are left alone.
                            if (MethodTranslationHelper.GetMainDevice(rootSymbol) == m_SourceDeviceSymbol)
                            {
                                var equivalentTargetDevice =
                                    m_CollectActionsAndMessagesEventArgs.DeviceNameMapping.DefaultTargetDevice(
                                        rootSymbol.Path);

                                if (equivalentTargetDevice != null)
                                {
                                    // Looks up the same relative path on the mapped target, so
                                    // each source property or command is compared with its target
                                    // counterpart.
                                    var targetSymbol = equivalentTargetDevice.Child(propertyOrCommandOnlyspecificPath);

                                    // A target counterpart restricted to service level cannot keep
                                    // the step, so a property warning or a command warning flag is
                                    // raised. A missing counterpart raises nothing here.
                                    if (targetSymbol != null && targetSymbol.AuditLevel == AuditLevel.ServiceLevel)
                                    {
                                        if (targetSymbol is IProperty) // is a Property
                                        {
                                            m_UserInfoFlags.WarnServiceLevelAssignmentsToBeRemoved = true;
                                        }
                                        else // is a Command
                                        {
                                            m_UserInfoFlags.WarnServiceLevelCommandsToBeRemoved = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Check Lamp
            if (!m_TranslationFlags.TargetHasUvLamp || !m_TranslationFlags.TargetHasVisLamp)
            {
                // The else-if means at most one lamp warning is raised. Each one needs the source
                // to have the lamp the target lacks, and the method to use that lamp's properties.
                if (!m_TranslationFlags.TargetHasVisLamp && m_TranslationFlags.SourceHasVisLamp &&
                    m_TranslationFlags.EditMethodHasVisibleLampProperties)
                    m_UserInfoFlags.WarnTargetHasUvLampButNoVisLamp = true;
                else if (!m_TranslationFlags.TargetHasUvLamp && m_TranslationFlags.SourceHasUvLamp &&
                         m_TranslationFlags.EditMethodHasUvLampProperties)
                    m_UserInfoFlags.WarnTargetHasVisLampButNoUvLamp = true;
            }

            // Check Dac
            if (m_TranslationFlags.SourceHasDac && !m_TranslationFlags.TargetHasDac &&
                m_TranslationFlags.EditMethodHasDacProperties)
            {
                // Raised only when DAC settings would be lost: the source has an Analog1_Offset
                // child, the target has none, and the method sets DAC properties.
                m_UserInfoFlags.WarnDacPropertiesToBeRemoved = true;
            }

            // Check Wavelength Range
            if (m_TranslationFlags.TargetHasVisLamp && !m_TranslationFlags.TargetHasUvLamp &&
                m_TranslationFlags.EditMethodHasWavelengthsBelowEqual345nm)
            {
                // A target with only a visible lamp cannot serve the method's wavelengths at or
                // below 345 nm.
                m_UserInfoFlags.ErrWavelengthRangeVisLamp = true;
            }

            // Standby
            List<IMethodTransferAction> lstStandByref = AnalyzeStandby(m_TargetDeviceSymbol, m_EditMethod,
                m_SourceDeviceSymbol);
            // AnalyzeStandby returns null when any input is null, so both a null and an empty
            // result skip adding.
            if (lstStandByref != null && lstStandByref.Count > 0)
            {
                foreach (IMethodTransferAction translactionAction in lstStandByref)
                {
                    m_CollectActionsAndMessagesEventArgs.StoredActions.AddAction(translactionAction);
                }
            }

            // Slit Width
            var targetSlitWidth = m_TargetDeviceSymbol?.Child("SlitWidth") as INumericProperty;
            // The target must expose a numeric SlitWidth for any slit action. Otherwise the whole
            // slit-width step is skipped.
            if (targetSlitWidth != null)
            {
                if (SourceHasSlitWidth())
                {
                    // A source that has SlitWidth but no constant initial value gets no slit
                    // action at all.
                    if (m_SlitWidth.HasValue)
                    {
                        // For a VH-D10-A target, widths from the other listed models are replaced
                        // by 4, while a VH-D10-A source keeps its own value.
                        if (TargetIsH())
                        {
                            if (SourceModelNoIs("DAD-3000RS"))
                            {
                                m_CollectActionsAndMessagesEventArgs.StoredActions.AddPropertyStepAction(targetSlitWidth,
                                    4);
                            }

                            if (SourceModelNoIs("MWD-3000RS"))
                            {
                                m_CollectActionsAndMessagesEventArgs.StoredActions.AddPropertyStepAction(targetSlitWidth,
                                    4);
                            }

                            if (SourceModelNoIs("VH-D10-A"))
                            {
                                m_CollectActionsAndMessagesEventArgs.StoredActions.AddPropertyStepAction(targetSlitWidth,
                                    m_SlitWidth);
                            }

                            if (SourceModelNoIs("VF-D11-A"))
                            {
                                m_CollectActionsAndMessagesEventArgs.StoredActions.AddPropertyStepAction(targetSlitWidth,
                                    4);
                            }
                        }

                        if (TargetIsF())
                        {
                            if (SourceModelNoIs("DAD-3000RS"))
                            {
                                double newSlitwidthValue = 2.0;

                                // The cast to int truncates the width. A width of 0 or 0.x maps to
                                // 1, 1 or 1.5 maps to 2.0, and any other width falls back to the
                                // default 2.0.
                                switch ((int) m_SlitWidth)
                                {
                                    case 0:
                                        newSlitwidthValue = 1;
                                        break;
                                    case 1:
                                        newSlitwidthValue = 2.0;
                                        break;
                                }

                                m_CollectActionsAndMessagesEventArgs.StoredActions.AddPropertyStepAction(targetSlitWidth,
                                    newSlitwidthValue);
                            }

                            if (SourceModelNoIs("MWD-3000RS"))
                            {
                                double newSlitwidthValue = 2.0;

                                // Same mapping as for DAD-3000RS: 0 gives 1, 1 gives 2.0, and
                                // anything else keeps 2.0.
                                switch ((int) m_SlitWidth)
                                {
                                    case 0:
                                        newSlitwidthValue = 1;
                                        break;
                                    case 1:
                                        newSlitwidthValue = 2.0;
                                        break;
                                }

                                m_CollectActionsAndMessagesEventArgs.StoredActions.AddPropertyStepAction(targetSlitWidth,
                                    newSlitwidthValue);
                            }

                            if (SourceModelNoIs("VH-D10-A"))
                            {
                                double newSlitwidthValue = 2.0;

                                // Widths 1 and 2 become 1, and 4 and 8 become 2.0. Any other
                                // truncated value, for example 3, keeps the default 2.0.
                                switch ((int) m_SlitWidth)
                                {
                                    case 1:
                                        newSlitwidthValue = 1;
                                        break;
                                    case 2:
                                        newSlitwidthValue = 1;
                                        break;
                                    case 4:
                                        newSlitwidthValue = 2.0;
                                        break;
                                    case 8:
                                        newSlitwidthValue = 2.0;
                                        break;
                                }

                                m_CollectActionsAndMessagesEventArgs.StoredActions.AddPropertyStepAction(targetSlitWidth,
                                    newSlitwidthValue);
                            }

                            if (SourceModelNoIs("VF-D11-A"))
                            {
                                // The source already has the target's model, so its width is
                                // copied unchanged.
                                m_CollectActionsAndMessagesEventArgs.StoredActions.AddPropertyStepAction(targetSlitWidth,
                                    m_SlitWidth);
                            }
                        }
                    }
                }
                else
                {
                    // Without a source SlitWidth property the target gets a fixed width: 4 for
                    // VH-D10-A and 2 for VF-D11-A.
                    if (TargetIsH())
                    {
                        m_CollectActionsAndMessagesEventArgs.StoredActions.AddPropertyStepAction(targetSlitWidth, 4);
                    }

                    if (TargetIsF())
                    {
                        m_CollectActionsAndMessagesEventArgs.StoredActions.AddPropertyStepAction(targetSlitWidth, 2);
                    }
                }
            }

            // Data Collection Rate
            List<IMethodTransferAction> lstDcRef = AnalyzeDcr(m_TargetDeviceSymbol, m_EditMethod, m_SourceDeviceSymbol,
                SeparationMethodStage.InstrumentSetup);
            // The value of the first instrument-setup DCR change, if any, is taken as the proposed
            // new rate. The cast holds because AnalyzeDcr adds only
            // TranslationActionStepChangeValue entries.
            double? newDcr = null;
            if (lstDcRef != null && lstDcRef.Count > 0)
                newDcr = ((TranslationActionStepChangeValue) lstDcRef[0]).Value;
            // A validation error for the proposed rate, combined with the source response time and
            // peak width, selects the recalculation path. Rate, peak width and response time are
            // then set together, and later settings of them are removed.
            if (CheckTranslationOfDcrRtRaisingInfo(m_SourceDeviceSymbol, m_EditMethod, newDcr).Count > 0)
            {
                AssignNewDcrRtPw(m_SourceDeviceSymbol, m_TargetDeviceSymbol, m_EditMethod, newDcr);
                m_CollectActionsAndMessagesEventArgs.Messages.AddMessage(AuditLevel.Warning,
                    string.Format(Resources.WarningRemoveDcrTcPwAfterInstrumentSetupStage));
                m_CollectActionsAndMessagesEventArgs.StoredActions.AddAction(
                    new TranslationAction(TranslationActionTypes.RemoveDcrTcPwAfterInstrumentSetupStage));
            }
            else
            {
                // Otherwise each DCR step in any stage whose value exceeds the calculated limit,
                // or is not a legal target value, gets its own change action.
                List<IMethodTransferAction> lstRef = AnalyzeDcr(m_TargetDeviceSymbol, m_EditMethod, m_SourceDeviceSymbol);
                if (lstRef != null && lstRef.Count > 0)
                {
                    m_CollectActionsAndMessagesEventArgs.Messages.AddMessage(AuditLevel.Warning,
                        Resources.Warn_DataCollectionRate_WillBeAdapted);
                    foreach (IMethodTransferAction currentTranslationAction in lstRef)
                    {
                        m_CollectActionsAndMessagesEventArgs.StoredActions.AddAction(currentTranslationAction);
                    }
                }

                // Time Constant
                if (m_TranslationFlags.EditMethodHasTimeConstant)
                {
                    // Time-constant steps are flagged for conversion. The action type names the
                    // same 2.2 factor that this file uses to turn a time constant into a response
                    // time.
                    m_CollectActionsAndMessagesEventArgs.Messages.AddMessage(AuditLevel.Warning,
                        string.Format(Resources.WarningCorrectResponseTime));
                    m_CollectActionsAndMessagesEventArgs.StoredActions.AddAction(
                        new TranslationAction(TranslationActionTypes.CorrectResponseTimeByFactor22));
                }
            }

            // Finally add messages to Translate Dialog
            AddUserInfoMessages(commercialNameSource);
        }

        /// <summary>
        /// Builds the source's effective rate, response time and peak width from the first matching
        /// step of each in the instrument-setup stage, and returns the validation errors for that
        /// combination. A supplied newDcr overrides the method's own rate. Response time comes from
        /// the ResponseTime step, or else from the time constant times 2.2, so a time constant of
        /// 0.5 gives 1.1. Values that cannot be found are passed on as null.
        /// </summary>
        private List<ValidationError> CheckTranslationOfDcrRtRaisingInfo(ISymbol sourceMainDevice,
            IEditMethod editMethod, double? newDcr = null)
        {
            List<ISymbolStep> lstDc = null;
            List<ISymbolStep> lstTc = null;
            List<ISymbolStep> lstRt = null;
            List<ISymbolStep> lstPw = null;

            // Any of these children may be absent on the source device. Its step list then stays
            // null, and the matching value is treated as unset.
            var dcrSymbol = sourceMainDevice.Child("Data_Collection_Rate");
            var tcSymbol = sourceMainDevice.Child("TimeConstant");
            var rtSymbol = sourceMainDevice.Child("ResponseTime");
            var pwSymbol = sourceMainDevice.Child("PeakWidth");
            if (dcrSymbol != null)
                lstDc = Utils.ScriptGetAllSymbolSteps(editMethod, dcrSymbol.Path,
                    SeparationMethodStage.InstrumentSetup);
            if (tcSymbol != null)
                lstTc = Utils.ScriptGetAllSymbolSteps(editMethod, tcSymbol.Path,
                    SeparationMethodStage.InstrumentSetup);
            if (rtSymbol != null)
                lstRt = Utils.ScriptGetAllSymbolSteps(editMethod, rtSymbol.Path,
                    SeparationMethodStage.InstrumentSetup);
            if (pwSymbol != null)
                lstPw = Utils.ScriptGetAllSymbolSteps(editMethod, pwSymbol.Path,
                    SeparationMethodStage.InstrumentSetup);

            double? sourceDcr = null;
            double? sourcePw = null;
            double? sourceRt = null;
            if (newDcr.HasValue)
                sourceDcr = newDcr;
            else if (lstDc != null && lstDc.Count > 0)
                sourceDcr = MethodTranslationHelper.ExtractDoubleValue(lstDc[0]);

            if (lstPw != null && lstPw.Count > 0)
                sourcePw = MethodTranslationHelper.ExtractDoubleValue(lstPw[0]);

            if (lstRt != null && lstRt.Count > 0)
                sourceRt = MethodTranslationHelper.ExtractDoubleValue(lstRt[0]);
            else if (lstTc != null && lstTc.Count > 0)
            {
                var sourceTc = MethodTranslationHelper.ExtractDoubleValue(lstTc[0]);
                if (sourceTc.HasValue)
                    sourceRt = sourceTc.Value * 2.2;
            }

            return MethodTranslationHelper.ValidateDCR_ResponseTime(sourceDcr, sourceRt, sourcePw);
        }


        /// <summary>
        /// Turns the wavelength, lamp and DAC flags into warnings. The lamp and DAC texts get the
        /// source and target commercial names as format arguments.
        /// </summary>
        private void AddUserInfoMessages(string commercialNameSource)
        {
            if (m_UserInfoFlags.ErrWavelengthRangeVisLamp)
            {
                m_CollectActionsAndMessagesEventArgs.Messages.AddMessage(AuditLevel.Warning,
                    Resources.Warn_WavelengthRangeNoVisLampConfigured);
            }

            if (m_UserInfoFlags.WarnTargetHasUvLampButNoVisLamp)
            {
                m_CollectActionsAndMessagesEventArgs.Messages.AddMessage(AuditLevel.Warning,
                    String.Format(Resources.Warn_TargetHasUvLampButNoVisLamp, commercialNameSource,
                        m_CommercialNameTarget));
            }

            if (m_UserInfoFlags.WarnTargetHasVisLampButNoUvLamp)
            {
                m_CollectActionsAndMessagesEventArgs.Messages.AddMessage(AuditLevel.Warning,
                    String.Format(Resources.Warn_TargetHasVisLampButNoUvLamp, commercialNameSource,
                        m_CommercialNameTarget));
            }

            if (m_UserInfoFlags.WarnDacPropertiesToBeRemoved)
            {
                m_CollectActionsAndMessagesEventArgs.Messages.AddMessage(AuditLevel.Warning,
                    String.Format(Resources.Warn_TargetDacPropertiesToBeRemoved, commercialNameSource,
                        m_CommercialNameTarget));
            }
        }

        /// <summary>
        /// Returns the device's ModelNo text, or an empty string when the device has no
        /// string-typed ModelNo child.
        /// </summary>
        private string GetCommercialName(ISymbol root)
        {
            if (root.Child("ModelNo") is IStringProperty modelNoProp)
            {
                return modelNoProp.Value;
            }

            return string.Empty;
        }

        #region Translation Z-Detector VF-Detector -> DAD-3000/MWD-3000 in general
        /// <summary>
        /// Sets the target's rate, peak width and response time so that they agree. With a newDcr
        /// it first changes the first source DCR step to that value, which relies on such a step
        /// existing. With a known rate, DcrCalculatorVDAD derives peak width and response time from
        /// the target's properties. Existing PW and RT steps are changed, otherwise new property
        /// steps are added. Without any rate, the time-constant step becomes a ResponseTime step
        /// with its value times 2.2.
        /// </summary>
        private void AssignNewDcrRtPw(ISymbol sourceMainDevice, ISymbol targetMainDevice, IEditMethod editMethod,
            double? newDcr)
        {
            List<ISymbolStep> lstDc = null;
            List<ISymbolStep> lstTc = null;
            List<ISymbolStep> lstRt = null;
            List<ISymbolStep> lstPw = null;

            var dcrSymbol = sourceMainDevice.Child("Data_Collection_Rate");
            var tcSymbol = sourceMainDevice.Child("TimeConstant");
            var rtSymbol = sourceMainDevice.Child("ResponseTime");
            var pwSymbol = sourceMainDevice.Child("PeakWidth");
            if (dcrSymbol != null)
                lstDc = Utils.ScriptGetAllSymbolSteps(editMethod, dcrSymbol.Path,
                    SeparationMethodStage.InstrumentSetup);
            if (tcSymbol != null)
                lstTc = Utils.ScriptGetAllSymbolSteps(editMethod, tcSymbol.Path,
                    SeparationMethodStage.InstrumentSetup);
            if (rtSymbol != null)
                lstRt = Utils.ScriptGetAllSymbolSteps(editMethod, rtSymbol.Path,
                    SeparationMethodStage.InstrumentSetup);
            if (pwSymbol != null)
                lstPw = Utils.ScriptGetAllSymbolSteps(editMethod, pwSymbol.Path,
                    SeparationMethodStage.InstrumentSetup);

            double? sourceDcr = null;
            double? sourceRt = null;
            if (newDcr.HasValue)
            {
                sourceDcr = newDcr;
                m_CollectActionsAndMessagesEventArgs.StoredActions.AddAction(
                    new TranslationActionStepChangeValue(lstDc[0],
                        m_TargetDeviceSymbol.Child("Data_Collection_Rate") as INumericProperty,
                        sourceDcr, 0));
            }
            else if (lstDc != null && lstDc.Count > 0)
                sourceDcr = MethodTranslationHelper.ExtractDoubleValue(lstDc[0]);

            if (sourceDcr.HasValue)
            {
                var dcr = targetMainDevice.Child("Data_Collection_Rate");
                var rt = targetMainDevice.Child("ResponseTime");
                var pw = targetMainDevice.Child("PeakWidth");
                var dcrCalculatorVdad = new DcrCalculatorVDAD(dcr as INumericProperty, rt as INumericProperty,
                    pw as INumericProperty);
                // The rate is passed as a string in invariant culture, so the decimal separator is
                // a dot whatever the user's locale.
                dcrCalculatorVdad.CalcFromDcr(sourceDcr.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                // Both derived values come from the calculator's state after CalcFromDcr, so that
                // call must come first.
                double? newPw = dcrCalculatorVdad.CalcPeakWidth();
                sourceRt = dcrCalculatorVdad.CalcResponseTime();

                if (lstPw != null && lstPw.Count > 0)
                {
                    m_CollectActionsAndMessagesEventArgs.StoredActions.AddAction(
                        new TranslationActionStepChangeValue(lstPw[0],
                            m_TargetDeviceSymbol.Child("PeakWidth") as INumericProperty,
                            newPw, 0));
                }
                else
                {
                    m_CollectActionsAndMessagesEventArgs.StoredActions.AddPropertyStepAction(
                        pw as INumericProperty, newPw);
                }

                if (lstRt != null && lstRt.Count > 0)
                {
                    m_CollectActionsAndMessagesEventArgs.StoredActions.AddAction(
                        new TranslationActionStepChangeValue(lstRt[0],
                            m_TargetDeviceSymbol.Child("ResponseTime") as INumericProperty,
                            sourceRt, 0));
                }
                else
                {
                    m_CollectActionsAndMessagesEventArgs.StoredActions.AddPropertyStepAction(
                        rt as INumericProperty, sourceRt);
                }
            }

            // The time-constant conversion runs only when no rate is known. When a rate is known,
            // the response time already comes from the calculator.
            if (!sourceDcr.HasValue && lstTc != null && lstTc.Count > 0)
            {
                var sourceTc = MethodTranslationHelper.ExtractDoubleValue(lstTc[0]);
                if (sourceTc.HasValue)
                    sourceRt = sourceTc.Value * 2.2;
                if (sourceRt.HasValue)
                {
                    m_CollectActionsAndMessagesEventArgs.StoredActions.AddAction(
                        new TranslationActionStepChangeValue(lstTc[0],
                            m_TargetDeviceSymbol.Child("ResponseTime") as INumericProperty,
                            sourceRt, 0));
                }
            }
        }

        /// <summary>
        /// Collects a shutter action for each translatable Standby step in every time step. It
        /// returns null if any argument is null, and otherwise a list that may be empty.
        /// </summary>
        private List<IMethodTransferAction> AnalyzeStandby(ISymbol plugInSymbol, IEditMethod editMethod,
            ISymbol sourceDeviceSymbol)
        {
            var returnActions = new List<IMethodTransferAction>();

            if (plugInSymbol == null || editMethod == null || sourceDeviceSymbol == null)
            {
                return null;
            }

            foreach (var st in editMethod.Stages)
            {
                foreach (var ti in st.TimeSteps)
                {
                    // Counts Standby steps within one time step, including those that produce no
                    // action, so each action carries its own step's position among them.
                    int numOccurrenceInSameTimeStepOfStandby = 0;
                    foreach (var currentSymbolStep in ti.SymbolSteps)
                    {
                        if ((currentSymbolStep != null)
                            && (currentSymbolStep.Symbol != null)
                            && (currentSymbolStep.Symbol.Name == "Standby"))
                        {
                            var mappedMethodTransferAction =
                                TranslateStandby(currentSymbolStep, m_TargetDeviceSymbol,
                                    numOccurrenceInSameTimeStepOfStandby);
                            if (mappedMethodTransferAction != null)
                            {
                                returnActions.Add(mappedMethodTransferAction);
                            }

                            numOccurrenceInSameTimeStepOfStandby += 1;
                        }
                    }
                }
            }

            return returnActions;
        }

        /// <summary>
        /// Maps a constant standby value to the target's Shutter: NoStandby (0) gives Open (0), and
        /// Standby (1) gives Closed (1). Any other state, a non-constant expression, or a target
        /// without a numeric Shutter yields null, so no action is made.
        /// </summary>
        private TranslationActionStepChangeValue TranslateStandby(ISymbolStep sourceSymbolStep,
            ISymbol targetSymbol, int numOccurrenceInSameTimeStepOfStandby)
        {
            double? shutterValue = null;
            var propertyStep = sourceSymbolStep as IPropertyStep;
            double? standbyState = MethodTranslationHelper.ExtractDoubleValue(sourceSymbolStep);
            double? constValue = propertyStep.ValueExpression.ValueAsConstantDouble;
            if (constValue != null)
            {
                if (standbyState == (int)StandbyState.NoStandby)
                {
                    shutterValue = (double)ShutterStateTorrerix.Open;
                }
                else if (standbyState == (int)StandbyState.Standby)
                {
                    shutterValue = (double)ShutterStateTorrerix.Closed;
                }

                var targetPropertyOwnerSymbol = targetSymbol?.Child("Shutter");

                if (standbyState != null && (targetPropertyOwnerSymbol is INumericProperty) && shutterValue != null)
                {
                    return new TranslationActionStepChangeValue(propertyStep,
                        m_TargetDeviceSymbol.Child("Shutter") as INumericProperty,
                        shutterValue, numOccurrenceInSameTimeStepOfStandby);
                }
            }

            return null;
        }

        /// <summary>
        /// Finds DCR steps that the target cannot accept and proposes replacements. A stage limits
        /// the scan to that stage and to the instrument-setup check; without one, all time steps
        /// and the all-stage check are used. A first pass feeds every step to the property
        /// controller to compute rate limits. A second pass over the same time steps builds the
        /// change actions.
        /// </summary>
        private List<IMethodTransferAction> AnalyzeDcr(ISymbol plugInSymbol, IEditMethod editMethod, ISymbol sourceDeviceSymbol,
            SeparationMethodStage? stage = null)
        {
            if (plugInSymbol == null || editMethod == null || sourceDeviceSymbol == null)
            {
                return null;
            }

            var lstActions = new List<IMethodTransferAction>();
            var propertyController = new MethodPropertyController();
            propertyController.InitializePropertiesForSyntaxCheck(plugInSymbol, editMethod);

            IEnumerable<ITimeStep> timeSteps;
            if (stage != null)
            {
                timeSteps = editMethod.Stages.GetStage(stage.Value).TimeSteps;
            }
            else
            {
                timeSteps = editMethod.Stages.GetAllTimeSteps();
                if (timeSteps == null)
                {
                    return null;
                }
            }

            // Materialized so that both passes walk the same sequence of time steps.
            var lstTimeSteps = timeSteps.ToList();
            foreach (ITimeStep ti in lstTimeSteps)
            {
                foreach (ISymbolStep currentSymbolStep in ti.SymbolSteps)
                {
                    propertyController.TrackSteps(currentSymbolStep, sourceDeviceSymbol);
                    if (stage != null)
                    {
                        propertyController.CheckInInstrumentSetupStage();
                    }
                    else
                    {
                        propertyController.CheckAllStages();
                    }
                }
            }

            // Despite its name, this keeps the smallest calculated limit: limits of 200 and 50
            // give 50, so the strictest limit wins. It stays null when no limit was calculated,
            // and then no step is changed.
            Double? maxVal = null;
            foreach (var currentCalcMaxDcr in propertyController.CalculatedMaxDcr)
            {
                if (maxVal == null || (maxVal > currentCalcMaxDcr))
                {
                    maxVal = currentCalcMaxDcr;
                }
            }

            foreach (ITimeStep ti in lstTimeSteps)
            {
                // Per-time-step index of DCR steps, counted whether or not a step is changed. This
                // lets the action address the right step when a time step sets the rate more than
                // once.
                int numOccurrenceInSameTimeStepOfDataCollectionRate = 0;
                foreach (var currentSymbolStep in ti.SymbolSteps)
                {
                    var currentPropertyStep = currentSymbolStep as IPropertyStep;
                    if (currentPropertyStep != null)
                    {
                        var symbolValue = currentPropertyStep.SymbolValue as INumericSymbolValue;
                        if ((symbolValue != null)
                            && currentSymbolStep.Symbol.Name.Equals("Data_Collection_Rate"))
                        {
                            // A step is changed when its value exceeds the limit or is not one of
                            // the target's discrete values. For example, limit 50 and value 100
                            // produce a change to 50.
                            if ((symbolValue.Value != null) && (maxVal != null) &&
                                ((maxVal < symbolValue.Value.Value) ||
                                 !IsInLegalValues(m_TargetDeviceSymbol.Child("Data_Collection_Rate"), symbolValue.Value.Value)))
                            {
                                var translationAction =
                                    GetRoundUpToClosestDcrInRange(
                                        m_TargetDeviceSymbol.Child("Data_Collection_Rate"),
                                        symbolValue.Value.Value, maxVal.Value);
                                if (translationAction != null)
                                {
                                    lstActions.Add(
                                        new TranslationActionStepChangeValue(currentPropertyStep,
                                            m_TargetDeviceSymbol.Child("Data_Collection_Rate") as
                                                INumericProperty,
                                            translationAction, numOccurrenceInSameTimeStepOfDataCollectionRate));
                                }
                            }

                            numOccurrenceInSameTimeStepOfDataCollectionRate += 1;
                        }
                    }
                }
            }

            return lstActions;
        }

        /// <summary>
        /// False when the symbol is not numeric or the value is not in its discrete value list. Without
        /// a list every value is legal.
        /// </summary>
        private bool IsInLegalValues(ISymbol symbol, double value)
        {
            bool bIsLegal = false;
            var numProp = symbol as INumericProperty;
            if (numProp != null)
            {
                var val = numProp.DataType.DiscreteValues?.Find(value);
                if (val != null || numProp.DataType.DiscreteValues == null)
                {
                    bIsLegal = true;
                }
            }

            return bIsLegal;
        }

        /// <summary>
        /// Returns the limit when the value exceeds it, and the value itself when it is legal.
        /// Otherwise it returns the first discrete value, in list order, that is at or above the
        /// value and not above the limit, or else the last value not above the limit. With values
        /// 1, 2, 5, 10, 20 and limit 10: 3 gives 5, 12 gives 10, and 2 gives 2. With limit 15, 11
        /// gives 10. A non-numeric symbol gives null.
        /// </summary>
        private double? GetRoundUpToClosestDcrInRange(ISymbol symbol, double valueToBeRounded, double maxPossibleDcr)
        {
            bool isLegal = false;

            var numProp = symbol as INumericProperty;
            if (numProp != null)
            {
                var val = numProp.DataType.DiscreteValues?.Find(valueToBeRounded);
                if (val != null || numProp.DataType.DiscreteValues == null)
                {
                    isLegal = true;
                }

                // This check comes before the legality test, so the limit is returned even when it
                // is not itself a discrete value.
                if (valueToBeRounded > maxPossibleDcr)
                {
                    return maxPossibleDcr;
                }

                if (isLegal)
                {
                    return valueToBeRounded;
                }
                else
                {
                    var discreteValuesWithFilteredMaxAllowedDcr =
                        numProp.DataType.DiscreteValues.Where(value => value.Value <= maxPossibleDcr).ToList();

                    foreach (var dcrVal in discreteValuesWithFilteredMaxAllowedDcr)
                    {
                        if (dcrVal.Value - valueToBeRounded >= 0)
                        {
                            return dcrVal.Value;
                        }
                    }

                    if (discreteValuesWithFilteredMaxAllowedDcr.Count > 0)
                    {
                        return discreteValuesWithFilteredMaxAllowedDcr.Last().Value;
                    }
                }
            }

            return null;
        }
        #endregion

        /// <summary>
        /// True only when the source device exists and exposes SlitWidth as a numeric property.
        /// </summary>
        private bool SourceHasSlitWidth()
        {
            if ((m_SourceDeviceSymbol != null) &&
                (m_SourceDeviceSymbol.Child("SlitWidth") is INumericProperty))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares the source's ModelNo by exact ordinal string equality. Returns false when the
        /// device or a string-typed ModelNo is missing.
        /// </summary>
        private bool SourceModelNoIs(string modelNo)
        {
            if (m_SourceDeviceSymbol != null)
            {
                if (m_SourceDeviceSymbol.Child("ModelNo") is IStringProperty modelNoProp)
                {
                    return modelNoProp.Value == modelNo;
                }
            }

            return false;
        }

        /// <summary>
        /// Identifies the target by the exact ModelNo VH-D10-A. TargetIsF below does the same for
        /// VF-D11-A.
        /// </summary>
        private bool TargetIsH()
        {
            if (m_TargetDeviceSymbol != null)
            {
                if (m_TargetDeviceSymbol.Child("ModelNo") is IStringProperty modelNoProp)
                {
                    return modelNoProp.Value == "VH-D10-A";
                }
            }

            return false;
        }

        private bool TargetIsF()
        {
            if (m_TargetDeviceSymbol != null)
            {
                if (m_TargetDeviceSymbol.Child("ModelNo") is IStringProperty modelNoProp)
                {
                    return modelNoProp.Value == "VF-D11-A";
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the constant value the method assigns to the named source property in the first
        /// instrument-setup time step. If that step sets the property more than once, the last
        /// assignment wins. Returns null if there is no such time step, no numeric property, no
        /// assignment, or a value that is not a constant.
        /// </summary>
        private double? Initial(string propertyName)
        {
            ITimeStep firstTimeStepOfInstrumentSetupStage =
                m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.InstrumentSetup, false);

            if (firstTimeStepOfInstrumentSetupStage == null)
            {
                return null;
            }

            if (!(m_SourceDeviceSymbol?.Child(propertyName) is INumericProperty nominalTemperatureProp))
            {
                return null;
            }

            IPropertyStep symbolStepSetNominalTemperature =
                firstTimeStepOfInstrumentSetupStage.SymbolSteps.LastOrDefault(s =>
                    s.Symbol.Path.Equals(nominalTemperatureProp.Path, StringComparison.InvariantCulture)) as
                    IPropertyStep;

            if (symbolStepSetNominalTemperature == null)
            {
                return null;
            }

            var value =
                symbolStepSetNominalTemperature.ValueExpression.ValueAsConstantDouble;
            return value;
        }

        /// <summary>
        /// Warning switches set during one Adapt call and read afterwards when the messages are
        /// built.
        /// </summary>
        private class UserInfoFlags
        {
            internal bool WarnServiceLevelAssignmentsToBeRemoved { get; set; }
            internal bool WarnServiceLevelCommandsToBeRemoved { get; set; }
            internal bool WarnTargetHasUvLampButNoVisLamp { get; set; }
            internal bool WarnTargetHasVisLampButNoUvLamp { get; set; }
            internal bool WarnDacPropertiesToBeRemoved { get; set; }
            internal bool ErrWavelengthRangeVisLamp { get; set; }

            internal void ResetAll()
            {
                WarnServiceLevelAssignmentsToBeRemoved = false;
                WarnServiceLevelCommandsToBeRemoved = false;
                WarnTargetHasUvLampButNoVisLamp = false;
                WarnTargetHasVisLampButNoUvLamp = false;
                WarnDacPropertiesToBeRemoved = false;
                ErrWavelengthRangeVisLamp = false;
            }
        }

        /// <summary>
        /// Capability and usage facts recomputed by Init on every Adapt. Their setters are private,
        /// so Init is the only way to change them.
        /// </summary>
        private class TranslationFlags
        {
            internal bool TargetHasUvLamp { get; private set; }
            internal bool TargetHasVisLamp { get; private set; }
            internal bool TargetHasDac { get; private set; }

            internal bool SourceHasUvLamp { get; private set; }
            internal bool SourceHasVisLamp { get; private set; }
            internal bool SourceHasDac { get; private set; }

            internal bool EditMethodHasTimeConstant { get; private set; }
            internal bool EditMethodHasVisibleLampProperties { get; private set; }
            internal bool EditMethodHasUvLampProperties { get; private set; }
            internal bool EditMethodHasDacProperties { get; private set; }
            internal bool EditMethodHasWavelengthsBelowEqual345nm { get; private set; }

            private void ResetAll()
            {
                TargetHasUvLamp = false;
                TargetHasVisLamp = false;
                TargetHasDac = false;

                SourceHasUvLamp = false;
                SourceHasVisLamp = false;
                SourceHasDac = false;

                EditMethodHasTimeConstant = false;
                EditMethodHasVisibleLampProperties = false;
                EditMethodHasUvLampProperties = false;
                EditMethodHasDacProperties = false;
                EditMethodHasWavelengthsBelowEqual345nm = false;
            }

            internal void Init(ISymbol sourceMainSymbol, ISymbol targetMainSymbol, IEditMethod editMethod)
            {
                ResetAll();

                // A device counts as having a lamp or a DAC when it has a child of that name,
                // whatever the child's type. Analog1_Offset stands for the DAC.
                TargetHasUvLamp = targetMainSymbol.Child("UV_Lamp") != null;
                TargetHasVisLamp = targetMainSymbol.Child("Visible_Lamp") != null;
                TargetHasDac = targetMainSymbol.Child("Analog1_Offset") != null;

                SourceHasUvLamp = sourceMainSymbol.Child("UV_Lamp") != null;
                SourceHasVisLamp = sourceMainSymbol.Child("Visible_Lamp") != null;
                SourceHasDac = sourceMainSymbol.Child("Analog1_Offset") != null;

                EditMethodHasTimeConstant = Utils.HasMethodSteps(sourceMainSymbol as IDevice,
                    "TimeConstant", editMethod);
                // True if the method uses any symbol from any of the four lists for this category
                // under the source device's path.
                EditMethodHasVisibleLampProperties = Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path,
                                                         MethodTranslationHelper.ListUdadVisLampSymbols).Count > 0 ||
                                                     Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path,
                                                         MethodTranslationHelper.ListVdadVisLampSymbols).Count > 0 ||
                                                     Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path,
                                                         MethodTranslationHelper.ListVvwdVisLampSymbols).Count > 0 ||
                                                     Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path,
                                                         MethodTranslationHelper.ListUvwdVisLampSymbols).Count > 0;
                EditMethodHasUvLampProperties = Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path,
                                                    MethodTranslationHelper.ListUdadUvLampSymbols).Count > 0 ||
                                                Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path,
                                                    MethodTranslationHelper.ListVdadUvLampSymbols).Count > 0 ||
                                                Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path,
                                                    MethodTranslationHelper.ListVvwdUvLampSymbols).Count > 0 ||
                                                Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path,
                                                    MethodTranslationHelper.ListUvwdUvLampSymbols).Count > 0;
                EditMethodHasDacProperties = Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path,
                                                 MethodTranslationHelper.ListUdadDac).Count > 0 ||
                                             Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path,
                                                 MethodTranslationHelper.ListVdadDac).Count > 0 ||
                                             Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path,
                                                 MethodTranslationHelper.ListVvwdDac).Count > 0 ||
                                             Utils.ScriptGetSymbols(editMethod, sourceMainSymbol.Path,
                                                 MethodTranslationHelper.ListUvwdDac).Count > 0;

                // Wavelength use is judged over the whole method, not limited to the source
                // device's path.
                EditMethodHasWavelengthsBelowEqual345nm = MethodTranslationHelper.IsWavelengthBelowEqual345(editMethod);
            }
        }

        /// <summary>
        /// Enumeration for the shutter state when dealing with Torrerix
        /// </summary>
        public enum ShutterStateTorrerix
        {
            /// <summary>
            /// Shutter state when the Torrerix shutter is open
            /// </summary>
            Open = 0,

            /// <summary>
            /// Shutter state when the Torrerix shutter is closed
            /// </summary>
            Closed = 1
        }

        /// <summary>
        /// Values run from 0 to 4 in declared order. TranslateStandby compares step values only
        /// with NoStandby (0) and Standby (1).
        /// </summary>
        public enum StandbyState
        {
            NoStandby = 0,
            Standby,
            StandbyExtended,
            WakingUp,
            EnteringStandby,
        }
    }
}
