/*
 * Fills PTV inlet and detector method objects with settings read from the instrument for one
 * location. Each reader builds a list of parameter objects bound to that location and passes the
 * whole list to GetParams in a single call. Only after that call succeeds does it copy each
 * parameter into the matching property of the method object. GetDetectorMethod reads the settings
 * every detector shares, then switches on DetectorType to one of five type-specific readers, and
 * each of those makes its own GetParams call. Which parameters are requested depends on the inlet
 * configuration's HasCryogenics and on the detector's UseAir, UseHydrogen and UseMakeupGas flags.
 */
using System.Collections.Generic;
using System.Linq;

using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Inst.Params;

namespace Brimerel.GCMS.Hermes.Inst
{
    public partial class HermesGC
    {
        #region sub-system methods

        /// <summary>
        /// Reads the PTV inlet method at the given location into ptv and returns false if the
        /// instrument read fails. Because every property is assigned only after GetParams succeeds,
        /// a failed read leaves ptv exactly as it was passed in.
        /// </summary>
        private bool GetPTVMethod(PTVMethod ptv, Location location)
        {
            // The Location enum value is cast to int and used as the index into the configured
            // inlets, so each location's numeric value must fall within that collection's range.
            HermesConfig.InletConfig config = this.Configuration.Inlet[(int)location];

            // list of parameters that need to be read from instrument
            List<Param> arrParams = new List<Param>();

            // The split mode, split flow switch, split flow setpoint and splitless time are
            // requested for every PTV, whatever mode the instrument reports.
            InletMethod_SplitMode pSplitMode = new InletMethod_SplitMode(location);
            arrParams.Add(pSplitMode);
            InletMethod_SplitFlowOn pSplitFlowOn = new InletMethod_SplitFlowOn(location);
            arrParams.Add(pSplitFlowOn);
            InletMethod_SplitFlowSet pSplitFlowSet = new InletMethod_SplitFlowSet(location);
            arrParams.Add(pSplitFlowSet);
            InletMethod_SplitlessTime pSplitlessTime = new InletMethod_SplitlessTime(location);
            arrParams.Add(pSplitlessTime);
            // The four cryogenics parameters are always constructed, but they join the request
            // list only when the inlet is configured with cryogenics. The same flag guards their
            // copy-back further down.
            Config_PTV_CryogenicsEnable pCryogenciEnable = new Config_PTV_CryogenicsEnable(location);
            Config_PTV_CryogenicsCoolStage pCryogenicCoolState = new Config_PTV_CryogenicsCoolStage(location);
            Config_PTV_CryogenicsThreshold pCryogenicThreshold = new Config_PTV_CryogenicsThreshold(location);
            Config_PTV_CryogenicsTimeout pCryogenicTimeout = new Config_PTV_CryogenicsTimeout(location);
            if (config.HasCryogenics)
            {
                arrParams.Add(pCryogenciEnable);
                arrParams.Add(pCryogenicCoolState);
                arrParams.Add(pCryogenicThreshold);
                arrParams.Add(pCryogenicTimeout);
            }

            // The evaporation, transfer and cleaning phase settings are requested even when the
            // matching phase switch is off. The method object therefore always receives the stored
            // values for every phase.
            InletMethod_PTV_EvapOn pEvapEnable = new InletMethod_PTV_EvapOn(location);
            arrParams.Add(pEvapEnable);
            InletMethod_PTV_CleanOn pCleanEnable = new InletMethod_PTV_CleanOn(location);
            arrParams.Add(pCleanEnable);
            InletMethod_PTV_PressureRampsOn pRampedPressure = new InletMethod_PTV_PressureRampsOn(location);
            arrParams.Add(pRampedPressure);
            InletMethod_PTV_TransferTemperatureDelay pTransferTimeout = new InletMethod_PTV_TransferTemperatureDelay(location);
            arrParams.Add(pTransferTimeout);
            InletMethod_PTV_PostCycleTemperatureMode pPostCycle = new InletMethod_PTV_PostCycleTemperatureMode(location);
            arrParams.Add(pPostCycle);
            InletMethod_PTV_InjectPressure pInjectPress = new InletMethod_PTV_InjectPressure(location);
            arrParams.Add(pInjectPress);
            InletMethod_PTV_InjectTime pInjectTime = new InletMethod_PTV_InjectTime(location);
            arrParams.Add(pInjectTime);
            InletMethod_PTV_VentFlow pInjectVent = new InletMethod_PTV_VentFlow(location);
            arrParams.Add(pInjectVent);
            InletMethod_PTV_InjEvapBackflushEnable pInjectBackflush = new InletMethod_PTV_InjEvapBackflushEnable(location);
            arrParams.Add(pInjectBackflush);
            InletMethod_PTV_EvapPressure pEvapPress = new InletMethod_PTV_EvapPressure(location);
            arrParams.Add(pEvapPress);
            InletMethod_PTV_EvapRate pEvapRate = new InletMethod_PTV_EvapRate(location);
            arrParams.Add(pEvapRate);
            InletMethod_PTV_EvapTemperature pEvapTemp = new InletMethod_PTV_EvapTemperature(location);
            arrParams.Add(pEvapTemp);
            InletMethod_PTV_EvapTime pEvapTime = new InletMethod_PTV_EvapTime(location);
            arrParams.Add(pEvapTime);
            InletMethod_PTV_EvapFlow pEvapPurgeFlow = new InletMethod_PTV_EvapFlow(location);
            arrParams.Add(pEvapPurgeFlow);
            InletMethod_PTV_TransferPressure pTransferPress = new InletMethod_PTV_TransferPressure(location);
            arrParams.Add(pTransferPress);
            InletMethod_PTV_TransferRate pTransferRate = new InletMethod_PTV_TransferRate(location);
            arrParams.Add(pTransferRate);
            InletMethod_PTV_TransferTemperature pTransferTemp = new InletMethod_PTV_TransferTemperature(location);
            arrParams.Add(pTransferTemp);
            InletMethod_PTV_TransferTime pTransferTime = new InletMethod_PTV_TransferTime(location);
            arrParams.Add(pTransferTime);
            InletMethod_PTV_CleanRate pCleanRate = new InletMethod_PTV_CleanRate(location);
            arrParams.Add(pCleanRate);
            InletMethod_PTV_CleanTemperature pCleanTemp = new InletMethod_PTV_CleanTemperature(location);
            arrParams.Add(pCleanTemp);
            InletMethod_PTV_CleanTime pCleanTime = new InletMethod_PTV_CleanTime(location);
            arrParams.Add(pCleanTime);
            InletMethod_PTV_CleanFlow pCleanPurgeFlow = new InletMethod_PTV_CleanFlow(location);
            arrParams.Add(pCleanPurgeFlow);
            InletMethod_PTV_CleanBackflushEnable pCleanBackflush = new InletMethod_PTV_CleanBackflushEnable(location);
            arrParams.Add(pCleanBackflush);

            // Get params from instrument
            if (!GetParams(arrParams))
                return false;

            // save parameters to method object
            ptv.SplitMode = pSplitMode.PTVMode;
            // The split mode is read before the check, and when it is Solvent it is overwritten
            // with LargeVolume. As a result, Solvent never reaches the caller from this method.
            if (ptv.SplitMode == PTVMode.Solvent)
            {
                // Solvent split mode is substituted with large volume mode
                System.Diagnostics.Trace.WriteLine("HermesGC: PTV was set to solvent split mode, changing to large volume mode.");
                ptv.SplitMode = PTVMode.LargeVolume;
            }
            // Each property is assigned directly from the parameter object that GetParams filled,
            // so the request list and these assignments must be kept in step when a parameter is
            // added or removed.
            ptv.SplitFlowEnable = pSplitFlowOn;
            ptv.SplitFlow = pSplitFlowSet;
            ptv.SplitlessTime = pSplitlessTime;

            // When HasCryogenics is false, the cryogenics properties on ptv are not touched and
            // keep whatever values the caller's object already held.
            if (config.HasCryogenics)
            {
                ptv.CryogenicsEnable = pCryogenciEnable;
                ptv.CryogenicsCoolStage = pCryogenicCoolState;
                ptv.CryogenicsThreshold = pCryogenicThreshold;
                ptv.CryogenicsTimeout = pCryogenicTimeout;
            }

            ptv.UseEvaporationPhase = pEvapEnable;
            ptv.UseCleaningPhase = pCleanEnable;
            ptv.UseRampedPressure = pRampedPressure;
            // TransferTemperatureDelay is filled from the transfer-temperature-delay parameter,
            // even though its local variable is called pTransferTimeout.
            ptv.TransferTemperatureDelay = pTransferTimeout;
            ptv.PostCycleTemperatureMode = pPostCycle;
            ptv.InjectPressure = pInjectPress;
            ptv.InjectTime = pInjectTime;
            // InjectFlow takes the value of the vent-flow parameter for the inject phase.
            ptv.InjectFlow = pInjectVent;
            ptv.InjectBackflush = pInjectBackflush;
            ptv.EvapPressure = pEvapPress;
            ptv.EvapRate = pEvapRate;
            ptv.EvapTemperature = pEvapTemp;
            ptv.EvapTime = pEvapTime;
            ptv.EvapFlow = pEvapPurgeFlow;
            ptv.TransferPressure = pTransferPress;
            ptv.TransferRate = pTransferRate;
            ptv.TransferTemperature = pTransferTemp;
            ptv.TransferTime = pTransferTime;
            ptv.CleanRate = pCleanRate;
            ptv.CleanTemperature = pCleanTemp;
            ptv.CleanTime = pCleanTime;
            ptv.CleanFlow = pCleanPurgeFlow;
            ptv.CleanBackflush = pCleanBackflush;

            // This point is reached only after the single GetParams call has succeeded and every
            // requested value has been copied.
            return true;
        }

        /// <summary>
        /// Reads the general detector settings, then the settings for the detector's own type.
        /// Returns false if either read fails or the type is not one of the five handled.
        /// </summary>
        private bool GetDetectorMethod(DetectorMethod detector, Location location)
        {
            if (detector == null)
                return true;   // this is valid since there can be only one detector 

            // list of parameters that need to be read from instrument
            List<Param> arrParams = new List<Param>();

            // The temperature switch and setpoint are requested for every detector, whatever its
            // type.
            DetMethod_TemperatureOn pTemperatureEnable = new DetMethod_TemperatureOn(location);
            arrParams.Add(pTemperatureEnable);
            DetMethod_TemperatureSet pTemperature = new DetMethod_TemperatureSet(location);
            arrParams.Add(pTemperature);

            // These locals stay null unless the detector uses air. The copy-back below is guarded
            // by the same flag, so a null parameter is never assigned.
            DetMethod_AirFlowOn pAirEnable = null;
            DetMethod_AirFlowSet pAir = null;
            if (detector.UseAir)
            {
                pAirEnable = new DetMethod_AirFlowOn(location);
                arrParams.Add(pAirEnable);
                pAir = new DetMethod_AirFlowSet(location);
                arrParams.Add(pAir);
            }

            // Hydrogen settings follow the same pattern as air: they are requested and copied back
            // only when UseHydrogen is true.
            DetMethod_HydrogenFlowOn pHydrogenEnable = null;
            DetMethod_HydrogenFlowSet pHydrogen = null;
            if (detector.UseHydrogen)
            {
                pHydrogenEnable = new DetMethod_HydrogenFlowOn(location);
                arrParams.Add(pHydrogenEnable);
                pHydrogen = new DetMethod_HydrogenFlowSet(location);
                arrParams.Add(pHydrogen);
            }

            // Makeup gas settings follow the same pattern: they are requested and copied back only
            // when UseMakeupGas is true.
            DetMethod_MakeupFlowOn pMakeupEnable = null;
            DetMethod_MakeupFlowSet pMakeup = null;
            if (detector.UseMakeupGas)
            {
                pMakeupEnable = new DetMethod_MakeupFlowOn(location);
                arrParams.Add(pMakeupEnable);
                pMakeup = new DetMethod_MakeupFlowSet(location);
                arrParams.Add(pMakeup);
            }

            // The digital filter selection is read as a value and is only reduced to a yes/no flag
            // further down.
            DetMethod_DigitalFilterSelect pDigitalFilter = new DetMethod_DigitalFilterSelect(location);
            arrParams.Add(pDigitalFilter);

            // Get params from instrument
            if (!GetParams(arrParams))
                return false;
                                    
            // Nothing is written to the detector until the shared read has succeeded. From here
            // on, however, those shared values stay on the detector even if the type-specific read
            // below returns false.
            detector.TemperatureEnable = pTemperatureEnable;
            detector.Temperature = pTemperature;
            // The Use flags are read again from the detector rather than tested through the
            // locals. The flags must therefore not change between building the request list and
            // this point.
            if (detector.UseAir)
            {
                detector.AirEnable = pAirEnable;
                detector.AirFlow = pAir;
            }
            if (detector.UseHydrogen)
            {
                detector.HydrogenEnable = pHydrogenEnable;
                detector.HydrogenFlow = pHydrogen;
            }
            if (detector.UseMakeupGas)
            {
                detector.MakeupGasEnable = pMakeupEnable;
                detector.MakeupGasFlow = pMakeup;
            }
            // AcquireData is set to true on every successful shared read; no instrument value is
            // involved.
            detector.AcquireData = true;
            // Any selection above zero turns the filter on. For example, a value of 0 gives false,
            // while 1 or 3 gives true.
            detector.UseDigitalFilter = ((int)pDigitalFilter > 0); 

            // The detector's reported type chooses the follow-up reader, which makes its own
            // separate GetParams call.
            switch (detector.DetectorType)
            {
                // The 'as' cast depends on the detector's runtime class matching DetectorType,
                // because a mismatch hands the reader null instead of a typed object.
                case DetectorType.FID: if (!GetFIDMethod(detector as FIDMethod, location)) return false; break;
                case DetectorType.ECD: if (!GetECDMethod(detector as ECDMethod, location)) return false; break;
                case DetectorType.TCD: if (!GetTCDMethod(detector as TCDMethod, location)) return false; break;
                case DetectorType.NPD: if (!GetNPDMethod(detector as NPDMethod, location)) return false; break;
                case DetectorType.FPD: if (!GetFPDMethod(detector as FPDMethod, location)) return false; break;
                // An unlisted detector type fails the whole read, even though the shared settings
                // were already stored on the detector.
                default:
                    return false;
            }

            // Success means both the shared read and the type-specific read completed.
            return true;
        }

        /// <summary>
        /// Reads the FID flame switch and ignition threshold in a single GetParams call. The object
        /// is left unchanged if that call fails.
        /// </summary>
        private bool GetFIDMethod(FIDMethod fid, Location location)
        {
            // list of parameters that need to be read from instrument
            List<Param> arrParams = new List<Param>();

            DetMethod_FID_FlameOn pFlameOn = new DetMethod_FID_FlameOn(location);
            arrParams.Add(pFlameOn);
            DetMethod_FID_IgnitionThreshold pIgnitionThreshold = new DetMethod_FID_IgnitionThreshold(location);
            arrParams.Add(pIgnitionThreshold);

            // Get params from instrument
            if (!GetParams(arrParams))
                return false;

            // Both values are copied only after the read succeeds, so the FID object is never
            // partly updated.
            fid.FlameOn = pFlameOn;
            fid.IgnitionThreshold = pIgnitionThreshold;

            return true;
        }

        /// <summary>
        /// Reads the ECD reference current, negative pulse width and negative pulse amplitude in
        /// one call.
        /// </summary>
        private bool GetECDMethod(ECDMethod ecd, Location location)
        {
            // list of parameters that need to be read from instrument
            List<Param> arrParams = new List<Param>();

            DetMethod_ECD_ReferenceCurrent pReferenceCurrent = new DetMethod_ECD_ReferenceCurrent(location);
            arrParams.Add(pReferenceCurrent);
            DetMethod_ECD_NegativePulseWidth pPulseWidth = new DetMethod_ECD_NegativePulseWidth(location);
            arrParams.Add(pPulseWidth);
            DetMethod_ECD_NegativePulseAmplitude pPulseAmplitude = new DetMethod_ECD_NegativePulseAmplitude(location);
            arrParams.Add(pPulseAmplitude);

            // Get params from instrument
            if (!GetParams(arrParams))
                return false;

            ecd.ReferenceCurrent = pReferenceCurrent;
            // The pulse width parameter is stored in a property whose name says microseconds, so
            // that property's unit follows the instrument parameter it comes from.
            ecd.PulseWidthMicroseconds = pPulseWidth;
            ecd.PulseAmplitude = pPulseAmplitude;

            return true;
        }

        /// <summary>
        /// Reads the TCD filament, polarity and reference-flow settings, together with the carrier
        /// source.
        /// </summary>
        private bool GetTCDMethod(TCDMethod tcd, Location location)
        {
            // list of parameters that need to be read from instrument
            List<Param> arrParams = new List<Param>();

            DetMethod_TCD_FilamentTemperatureSet pFilamentTemperature = new DetMethod_TCD_FilamentTemperatureSet(location);
            arrParams.Add(pFilamentTemperature);
            DetMethod_TCD_FilamentPowerOn pFilamentOn = new DetMethod_TCD_FilamentPowerOn(location);
            arrParams.Add(pFilamentOn);
            DetMethod_TCD_NegativePolarity pIsNegativePolarity = new DetMethod_TCD_NegativePolarity(location);
            arrParams.Add(pIsNegativePolarity);
            DetMethod_TCD_ReferenceFlowOn pRefFlowOn = new DetMethod_TCD_ReferenceFlowOn(location);
            arrParams.Add(pRefFlowOn);
            DetMethod_TCD_ReferenceFlowSet pRefFlowSet = new DetMethod_TCD_ReferenceFlowSet(location);
            arrParams.Add(pRefFlowSet);
            // The carrier source is a configuration parameter, not a method parameter. It is still
            // fetched in the same call and stored on the method object.
            Config_TCD_CarrierSource pCarrierSource = new Config_TCD_CarrierSource(location);
            arrParams.Add(pCarrierSource);

            // Get params from instrument
            if (!GetParams(arrParams))
                return false;

            // All six values are assigned together after a successful read; a failure leaves the
            // TCD object untouched.
            tcd.FilamentTemperature = pFilamentTemperature;
            tcd.FilamentPowerOn = pFilamentOn;
            tcd.SignalNegativePolarity = pIsNegativePolarity;
            tcd.ReferenceGasEnable = pRefFlowOn;
            tcd.ReferenceGasFlow = pRefFlowSet;
            tcd.CarrierSource = pCarrierSource;

            return true;
        }

        /// <summary>
        /// Reads the NPD source current switch and setpoint, the source saver switch and the
        /// polarization voltage in one call.
        /// </summary>
        private bool GetNPDMethod(NPDMethod npd, Location location)
        {
            // list of parameters that need to be read from instrument
            List<Param> arrParams = new List<Param>();

            DetMethod_NPD_SourceCurrentOn pIsSourceCurrentOn = new DetMethod_NPD_SourceCurrentOn(location);
            arrParams.Add(pIsSourceCurrentOn);
            DetMethod_NPD_SourceCurrentSet pSourceCurrent = new DetMethod_NPD_SourceCurrentSet(location);
            arrParams.Add(pSourceCurrent);
            DetMethod_NPD_SourceSaverOn pIsSaverOn = new DetMethod_NPD_SourceSaverOn(location);
            arrParams.Add(pIsSaverOn);
            DetMethod_NPD_PolarizationVoltageSet pPolarVoltage = new DetMethod_NPD_PolarizationVoltageSet(location);
            arrParams.Add(pPolarVoltage);

            // Get params from instrument
            if (!GetParams(arrParams))
                return false;

            // The NPD object changes only when all four values were read successfully.
            npd.SourceCurrentEnable = pIsSourceCurrentOn;
            npd.SourceCurrent = pSourceCurrent;
            npd.SourceSaverEnable = pIsSaverOn;
            npd.PolarizationVoltage = pPolarVoltage;

            return true;
        }

        /// <summary>
        /// Reads the FPD flame switch, ignition threshold, photomultiplier voltage and cell
        /// temperature settings in one call.
        /// </summary>
        private bool GetFPDMethod(FPDMethod fpd, Location location)
        {
            // list of parameters that need to be read from instrument
            List<Param> arrParams = new List<Param>();

            DetMethod_FPD_FlameOn pFlameOn = new DetMethod_FPD_FlameOn(location);
            arrParams.Add(pFlameOn);
            DetMethod_FPD_IgnitionThreshold pIgnitionThreshold = new DetMethod_FPD_IgnitionThreshold(location);
            arrParams.Add(pIgnitionThreshold);
            DetMethod_FPD_PMTVoltageSet pPMTVoltage = new DetMethod_FPD_PMTVoltageSet(location);
            arrParams.Add(pPMTVoltage);
            DetMethod_FPD_CellTemperatureOn pIsCellTemperatureOn = new DetMethod_FPD_CellTemperatureOn(location);
            arrParams.Add(pIsCellTemperatureOn);
            DetMethod_FPD_CellTemperatureSet pCellTemperature = new DetMethod_FPD_CellTemperatureSet(location);
            arrParams.Add(pCellTemperature);

            // Get params from instrument
            if (!GetParams(arrParams))
                return false;

            // The PMT voltage parameter fills PhotoMultiplierVoltage. As with the other readers,
            // nothing is written unless GetParams returned true.
            fpd.FlameOn = pFlameOn;
            fpd.IgnitionThreshold = pIgnitionThreshold;
            fpd.PhotoMultiplierVoltage = pPMTVoltage;
            fpd.CellTemperatureEnable = pIsCellTemperatureOn;
            fpd.CellTemperature = pCellTemperature;

            return true;
        }

        #endregion


    }
}
