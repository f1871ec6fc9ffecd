/*
 * Turns a GC method's inlet and detector settings for one location into instrument parameters,
 * appending Param objects to a list the caller supplies. AddInletMethodParams adds the settings
 * every inlet shares, then hands off to the split/splitless or PTV helper. AddDetectorMethodParams
 * adds the shared detector settings, then hands off to the FID, ECD, TCD, NPD or FPD helper. Flags
 * on the method objects and the location's entry in Configuration decide which parameters appear,
 * so the list length varies. The helpers only append; they never remove or reorder what the caller
 * already put in the list.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using Brimerel.GCMS.Data;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;
using Brimerel.GCMS.Hermes.Inst.Protocol;
using Brimerel.GCMS.Hermes.Inst.Protocol.Parsers;
using Brimerel.GCMS.Hermes.Inst.Params;
using TermCommon = Brimerel.GCMS.Hermes.Inst.Protocol.TermCommon;


namespace Brimerel.GCMS.Hermes.Inst
{
    public partial class HermesGC : GCBase
    {
        #region Private Methods
        /// <summary>
        /// Appends inlet parameters in this order: temperature, surge, purge, carrier mode and
        /// setpoint, initial hold, ramp table, vacuum compensation, gas saver, backflush, then the
        /// settings for the inlet's type.
        /// </summary>
        private void AddInletMethodParams(IList<Param> list, InletMethod inlet, Location location)
        {
            // A null inlet or InletType.None returns before any parameter is added, so the list is
            // unchanged and no type-specific helper runs.
            if (inlet == null || inlet.InletType == InletType.None)
                return;

            list.Add(new InletMethod_TemperatureOn(location, inlet.TemperatureEnable));
            list.Add(new InletMethod_TemperatureSet(location, inlet.Temperature));

            // Surge pressure and duration are sent only when the inlet is in surge mode.
            if (inlet.IsSurge)
            {
                list.Add(new InletMethod_SurgePressure(location, inlet.SurgePressure));
                list.Add(new InletMethod_SurgeTime(location, inlet.SurgeDuration));
            }

            // Purge parameters are skipped only for the split/splitless gas sampling valve
            // combination; PTV inlets and other subtypes always get a purge flow, and the
            // splitless purge settings are added only on top of that.
            if (!(inlet.InletType == InletType.SplitSplitless && inlet.InletSubtype == InletSubtype.GasSamplingValve))
            {
                list.Add(new InletMethod_PurgeFlowSet(location, inlet.PurgeFlow));
                if (inlet.IsSplitless)
                {
                    list.Add(new InletMethod_ConstantSeptumPurgeOn(location, inlet.ConstantSeptumPurge));
                    list.Add(new InletMethod_StopPurgeTime(location, inlet.StopPurgeTime));
                }
            }

            // The carrier mode is always sent, followed by either the flow pair or the pressure
            // pair, never both, as chosen by IsCarrierFlowMode.
            list.Add(new InletMethod_CarrierMode(location, inlet.CarrierMode));
            if (inlet.IsCarrierFlowMode)
            {
                list.Add(new InletMethod_ColumnFlowOn(location, inlet.FlowEnable));
                // In program mode the setpoint is FinalValue of ramp entry 0, the initial segment,
                // so FlowRamps must then hold at least one entry.
                list.Add(new InletMethod_ColumnFlowSet(location,
                    inlet.IsCarrierProgramMode ? inlet.FlowRamps[0].FinalValue : inlet.ConstantFlow));
            }
            else
            {
                list.Add(new InletMethod_PressureOn(location, inlet.PressureEnable));
                // The pressure branch works the same way as the flow branch, reading
                // PressureRamps[0] in program mode and ConstantPressure otherwise.
                list.Add(new InletMethod_PressureSet(location,
                    inlet.IsCarrierProgramMode ? inlet.PressureRamps[0].FinalValue : inlet.ConstantPressure));
            }


            // The initial hold time is read from ramp entry 0 even in constant mode, so the list
            // matching the carrier mode must hold at least one entry whenever an inlet gets this
            // far.
            if (inlet.IsCarrierFlowMode)
            {
                list.Add(new InletMethod_CarrierInitialTime(location, inlet.FlowRamps[0].HoldTime));
            }
            else
            {
                list.Add(new InletMethod_CarrierInitialTime(location, inlet.PressureRamps[0].HoldTime));
            }

            // Entry 0 is the initial segment, so the ramp count is Count − 1, capped at 3. For
            // example, five flow ramps give min(4, 3) = 3, so entries 1–3 are sent and entry 4 is
            // dropped, while one entry gives 0 and the loop below is skipped.
            int numberRamps = Math.Min((inlet.IsCarrierFlowMode) ? (inlet.FlowRamps.Count - 1) : (inlet.PressureRamps.Count - 1), 3);
            list.Add(new InletMethod_CarrierNumberRamps(location, numberRamps));
            {
                // Instrument ramp i is read from list entry i + 1, past the initial segment, and
                // adds rate, final value and hold time in that order, so three ramps add nine
                // parameters.
                for (int i = 0; i < numberRamps; i++)
                {
                    if (inlet.IsCarrierFlowMode)
                    {
                        // The flow and pressure branches add the same parameter types and differ
                        // only in the ramp list they read.
                        VolumeFlowRamp ramp = inlet.FlowRamps[i + 1];
                        list.Add(new InletMethod_CarrierRampRate(location, i, ramp.Rate));
                        list.Add(new InletMethod_CarrierRampValue(location, i, ramp.FinalValue));
                        list.Add(new InletMethod_CarrierRampHoldTime(location, i, ramp.HoldTime));
                    }
                    else
                    {
                        PressureRamp ramp = inlet.PressureRamps[i + 1];
                        list.Add(new InletMethod_CarrierRampRate(location, i, ramp.Rate));
                        list.Add(new InletMethod_CarrierRampValue(location, i, ramp.FinalValue));
                        list.Add(new InletMethod_CarrierRampHoldTime(location, i, ramp.HoldTime));
                    }
                }
            }

            // Vacuum compensation and all three gas saver settings are sent on every run; the gas
            // saver flow and time go out even when the gas saver is off.
            list.Add(new InletMethod_VacuumCompensationOn(location, inlet.VacuumCompensation));
            list.Add(new InletMethod_GasSaverOn(location, inlet.GasSaverEnable));
            list.Add(new InletMethod_GasSaverFlow(location, inlet.GasSaverFlow));
            list.Add(new InletMethod_GasSaverTime(location, inlet.GasSaverTime));

            // Backflush depends on the hardware configuration for this location, found by casting
            // Location to int as an index into Configuration.Inlet. Split/splitless inlets with
            // the helium saver subtype are then excluded.
            if (Configuration.Inlet[(int)location].HasBackflush)
            {
                if (!(inlet.InletType == InletType.SplitSplitless && inlet.InletSubtype == InletSubtype.HeliumSaver))
                {
                    list.Add(new InletMethod_CTBackflushEnable(location, inlet.BackflushEnable));
                    list.Add(new InletMethod_CTBackflushStartTime(location, inlet.BackflushStartTime));
                    list.Add(new InletMethod_CTBackflushCustomDurationEnable(location, inlet.BackflushUseCustomDuration));
                    list.Add(new InletMethod_CTBackflushCustomDuration(location, inlet.BackflushCustomDuration));
                }
            }

            //inlet type specific methods
            switch (inlet.InletType)
            {
                // The as casts give null when the object isn't the matching subclass, and the
                // helper then adds nothing; inlet types that reach default get only the shared
                // parameters above.
                case InletType.SplitSplitless:
                    AddSSLMethodParams(list, inlet as SSLMethod, location);
                    break;
                case InletType.ProgrammableTemperatureVaporizing:
                    AddPTVMethodParams(list, inlet as PTVMethod, location);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds the split settings and the splitless time, then subtype parameters only when
        /// SupportsInletSubtype is true; a conventional subtype adds nothing more.
        /// </summary>
        private void AddSSLMethodParams(IList<Param> list, SSLMethod ssl, Location location)
        {
            if (ssl == null)
                return;

            list.Add(new InletMethod_SplitMode(location, ssl.SplitMode));
            list.Add(new InletMethod_SplitFlowOn(location, ssl.SplitFlowEnable));
            list.Add(new InletMethod_SplitFlowSet(location, ssl.SplitFlow));

            if (ssl.IsSplitless)
            {
                list.Add(new InletMethod_SplitlessTime(location, ssl.SplitlessTime));
            }

            // When SupportsInletSubtype is false, no subtype parameters are sent, even if the
            // method names a gas sampling valve or helium saver subtype.
            if (SupportsInletSubtype)
            {
                switch (ssl.InletSubtype)
                {
                    case InletSubtype.Conventional:
                        break;

                    case InletSubtype.GasSamplingValve:
                        // Gas sampling valve timing is sent only in split (non-splitless)
                        // operation.
                        if (!ssl.IsSplitless)
                        {
                            list.Add(new InletMethod_SSL_GSVStartTime(location, ssl.GSVStartTime));
                            list.Add(new InletMethod_SSL_GSVDuration(location, ssl.GSVDuration));
                        }
                        break;

                    case InletSubtype.HeliumSaver:
                        // The helium conservation flag is always sent for this subtype, but its
                        // delay is added only when not splitless and conservation is enabled.
                        list.Add(new InletMethod_SSL_HeliumConsEnable(location, ssl.HeliumConservationEnable));
                        if (!ssl.IsSplitless && ssl.HeliumConservationEnable)
                        {
                            list.Add(new InletMethod_SSL_HeliumConsDelay(location, ssl.HeliumConservationDelay));
                        }
                        break;

                    default:
                        // An unrecognised subtype is only written to the trace output; nothing is
                        // added and no exception is raised.
                        Trace.WriteLine(string.Format("HermesGC: Unknown inlet subtype - {0}", ssl.InletSubtype));
                        break;
                }
            }
        }

        /// <summary>
        /// Adds the same split trio as split/splitless inlets. Phase parameters follow only in PTV
        /// mode, and cryogenics only when the location's configuration has it, whatever the mode.
        /// </summary>
        private void AddPTVMethodParams(IList<Param> list, PTVMethod ptv, Location location)
        {
            if (ptv == null)
                return;

            list.Add(new InletMethod_SplitMode(location, ptv.SplitMode));
            list.Add(new InletMethod_SplitFlowOn(location, ptv.SplitFlowEnable));
            list.Add(new InletMethod_SplitFlowSet(location, ptv.SplitFlow));

            if (ptv.IsSplitless)
            {
                list.Add(new InletMethod_SplitlessTime(location, ptv.SplitlessTime));
            }

            // With IsPTVMode false, the list gets only the split settings and, if configured,
            // cryogenics.
            if (ptv.IsPTVMode)
            {
                // The evaporation, cleaning and ramped-pressure flags are always sent in PTV mode,
                // even when the phases they switch are off and their own parameters are left out.
                list.Add(new InletMethod_PTV_EvapOn(location, ptv.UseEvaporationPhase));
                list.Add(new InletMethod_PTV_CleanOn(location, ptv.UseCleaningPhase));
                list.Add(new InletMethod_PTV_PressureRampsOn(location, ptv.UseRampedPressure));

                // The transfer temperature delay, vent flow, inject backflush and evaporation flow
                // are sent only in solvent split or large volume operation.
                if (ptv.IsSolventSplitOrLargeVolume)
                {
                    list.Add(new InletMethod_PTV_TransferTemperatureDelay(location, ptv.TransferTemperatureDelay));
                }

                list.Add(new InletMethod_PTV_PostCycleTemperatureMode(location, ptv.PostCycleTemperatureMode));

                // Each phase's pressure (inject, evaporation, transfer) goes out only when
                // UseRampedPressure is set, while that phase's rates, temperatures and times are
                // sent regardless.
                if (ptv.UseRampedPressure)
                {
                    list.Add(new InletMethod_PTV_InjectPressure(location, ptv.InjectPressure));
                }

                list.Add(new InletMethod_PTV_InjectTime(location, ptv.InjectTime));

                if (ptv.IsSolventSplitOrLargeVolume)
                {
                    // The vent flow parameter is filled from InjectFlow.
                    list.Add(new InletMethod_PTV_VentFlow(location, ptv.InjectFlow));
                    list.Add(new InletMethod_PTV_InjEvapBackflushEnable(location, ptv.InjectBackflush));
                }

                // The evaporation phase parameters are added only when that phase is enabled, and
                // its pressure still also needs ramped pressure.
                if (ptv.UseEvaporationPhase)
                {
                    if (ptv.UseRampedPressure)
                    {
                        list.Add(new InletMethod_PTV_EvapPressure(location, ptv.EvapPressure));
                    }
                    list.Add(new InletMethod_PTV_EvapRate(location, ptv.EvapRate));
                    list.Add(new InletMethod_PTV_EvapTemperature(location, ptv.EvapTemperature));
                    list.Add(new InletMethod_PTV_EvapTime(location, ptv.EvapTime));
                    if (ptv.IsSolventSplitOrLargeVolume)
                    {
                        list.Add(new InletMethod_PTV_EvapFlow(location, ptv.EvapFlow));
                    }
                }

                if (ptv.UseRampedPressure)
                {
                    list.Add(new InletMethod_PTV_TransferPressure(location, ptv.TransferPressure));
                }

                // The transfer phase has no on/off flag, so its rate, temperature and time are
                // always sent in PTV mode.
                list.Add(new InletMethod_PTV_TransferRate(location, ptv.TransferRate));
                list.Add(new InletMethod_PTV_TransferTemperature(location, ptv.TransferTemperature));
                list.Add(new InletMethod_PTV_TransferTime(location, ptv.TransferTime));

                // The cleaning phase adds rate, temperature, time, flow and backflush, all five
                // together or none.
                if (ptv.UseCleaningPhase)
                {
                    list.Add(new InletMethod_PTV_CleanRate(location, ptv.CleanRate));
                    list.Add(new InletMethod_PTV_CleanTemperature(location, ptv.CleanTemperature));
                    list.Add(new InletMethod_PTV_CleanTime(location, ptv.CleanTime));
                    list.Add(new InletMethod_PTV_CleanFlow(location, ptv.CleanFlow));
                    list.Add(new InletMethod_PTV_CleanBackflushEnable(location, ptv.CleanBackflush));
                }
            }

            // Cryogenics is governed by hardware configuration rather than by method flags, and is
            // sent as Config_ parameters alongside the method ones.
            if (Configuration.Inlet[(int)location].HasCryogenics)
            {
                list.Add(new Config_PTV_CryogenicsEnable(location, ptv.CryogenicsEnable));
                list.Add(new Config_PTV_CryogenicsCoolStage(location, ptv.CryogenicsCoolStage));
                list.Add(new Config_PTV_CryogenicsThreshold(location, ptv.CryogenicsThreshold));
                list.Add(new Config_PTV_CryogenicsTimeout(location, ptv.CryogenicsTimeout));
            }
        }

        /// <summary>
        /// Appends detector parameters: temperature, then the air, hydrogen and makeup gas pairs
        /// each gated by its Use flag, then the digital filter and the settings for the detector's
        /// type. A null detector or DetectorType.None adds nothing.
        /// </summary>
        private void AddDetectorMethodParams(IList<Param> list, DetectorMethod detector, Location location)
        {
            if (detector == null || detector.DetectorType == DetectorType.None)
                return;

            list.Add(new DetMethod_TemperatureOn(location, detector.TemperatureEnable));
            list.Add(new DetMethod_TemperatureSet(location, detector.Temperature));

            if (detector.UseAir)
            {
                list.Add(new DetMethod_AirFlowOn(location, detector.AirEnable));
                list.Add(new DetMethod_AirFlowSet(location, detector.AirFlow));
            }

            if (detector.UseHydrogen)
            {
                list.Add(new DetMethod_HydrogenFlowOn(location, detector.HydrogenEnable));
                list.Add(new DetMethod_HydrogenFlowSet(location, detector.HydrogenFlow));
            }

            if (detector.UseMakeupGas)
            {
                list.Add(new DetMethod_MakeupFlowOn(location, detector.MakeupGasEnable));
                list.Add(new DetMethod_MakeupFlowSet(location, detector.MakeupGasFlow));
            }

            // The boolean filter setting is mapped to exactly two selector values, 3 when the
            // filter is used and 0 when it isn't.
            list.Add(new DetMethod_DigitalFilterSelect(location, detector.UseDigitalFilter ? 3 : 0));

            // The switch has no default branch, so other detector types, or objects whose as cast
            // fails, get only the shared parameters above.
            switch (detector.DetectorType)
            {
                case DetectorType.FID:
                    AddFIDMethodParams(list, detector as FIDMethod, location);
                    break;
                case DetectorType.ECD:
                    AddECDMethodParams(list, detector as ECDMethod, location);
                    break;
                case DetectorType.TCD:
                    AddTCDMethodParams(list, detector as TCDMethod, location);
                    break;
                case DetectorType.NPD:
                    AddNPDMethodParams(list, detector as NPDMethod, location);
                    break;
                case DetectorType.FPD:
                    AddFPDMethodParams(list, detector as FPDMethod, location);
                    break;
            }
        }

        private void AddFIDMethodParams(IList<Param> list, FIDMethod fid, Location location)
        {
            if (fid == null)
                return;

            list.Add(new DetMethod_FID_FlameOn(location, fid.FlameOn));
            list.Add(new DetMethod_FID_IgnitionThreshold(location, fid.IgnitionThreshold));
            // Flame-out retry is always sent as enabled; nothing in FIDMethod controls it.
            list.Add(new DetMethod_FID_FlameOutRetryOn(location, true));
        }

        private void AddECDMethodParams(IList<Param> list, ECDMethod ecd, Location location)
        {
            if (ecd == null)
                return;

            // The pulse width is taken from PulseWidthMicroseconds, and the reference current and
            // pulse amplitude are passed on unchanged.
            list.Add(new DetMethod_ECD_ReferenceCurrent(location, ecd.ReferenceCurrent));
            list.Add(new DetMethod_ECD_NegativePulseWidth(location, ecd.PulseWidthMicroseconds));
            list.Add(new DetMethod_ECD_NegativePulseAmplitude(location, ecd.PulseAmplitude));
        }

        private void AddTCDMethodParams(IList<Param> list, TCDMethod tcd, Location location)
        {
            if (tcd == null)
                return;

            // The carrier source is a configuration parameter sent together with the TCD method
            // settings, before the filament and reference flow values.
            list.Add(new Config_TCD_CarrierSource(location, tcd.CarrierSource));
            list.Add(new DetMethod_TCD_FilamentTemperatureSet(location, tcd.FilamentTemperature));
            list.Add(new DetMethod_TCD_FilamentPowerOn(location, tcd.FilamentPowerOn));
            list.Add(new DetMethod_TCD_NegativePolarity(location, tcd.SignalNegativePolarity));
            list.Add(new DetMethod_TCD_ReferenceFlowOn(location, tcd.ReferenceGasEnable));
            list.Add(new DetMethod_TCD_ReferenceFlowSet(location, tcd.ReferenceGasFlow));
        }

        private void AddNPDMethodParams(IList<Param> list, NPDMethod npd, Location location)
        {
            if (npd == null)
                return;

            // The NPD source current goes out as an enable flag plus a setpoint, followed by the
            // source saver flag and the polarization voltage.
            list.Add(new DetMethod_NPD_SourceCurrentOn(location, npd.SourceCurrentEnable));
            list.Add(new DetMethod_NPD_SourceCurrentSet(location, npd.SourceCurrent));
            list.Add(new DetMethod_NPD_SourceSaverOn(location, npd.SourceSaverEnable));
            list.Add(new DetMethod_NPD_PolarizationVoltageSet(location, npd.PolarizationVoltage));
        }

        private void AddFPDMethodParams(IList<Param> list, FPDMethod fpd, Location location)
        {
            if (fpd == null)
                return;

            // The FPD gets flame and ignition settings like the FID, without the retry flag, plus
            // the photomultiplier voltage and the cell temperature pair.
            list.Add(new DetMethod_FPD_FlameOn(location, fpd.FlameOn));
            list.Add(new DetMethod_FPD_IgnitionThreshold(location, fpd.IgnitionThreshold));
            list.Add(new DetMethod_FPD_PMTVoltageSet(location, fpd.PhotoMultiplierVoltage));
            list.Add(new DetMethod_FPD_CellTemperatureOn(location, fpd.CellTemperatureEnable));
            list.Add(new DetMethod_FPD_CellTemperatureSet(location, fpd.CellTemperature));
        }
        #endregion
    }
}
