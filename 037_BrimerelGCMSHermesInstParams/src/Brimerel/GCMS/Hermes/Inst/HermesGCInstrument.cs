/*
 * Reads the oven method and the inlet method settings from the instrument and copies them into the
 * method objects it is given. Each method builds a list of parameter objects, fetches the whole
 * list with one GetParams call, and writes the results into the target only after that call
 * succeeds. Parameters that depend on configuration are added only when a flag or inlet subtype
 * allows them. The same test runs again after the fetch, so only fetched values are assigned.
 * GetInletMethod fills the fields shared by all inlets, then passes control to GetSSLMethod or
 * GetPTVMethod according to the inlet type.
 */
using System;
using System.Collections.Generic;
using Brimerel.GCMS.Hermes.Inst.Params;
using Brimerel.GCMS.Data;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst
{
    public partial class HermesGC : GCBase
    {
        /// <summary>
        /// Fills the oven method from the instrument and returns false if the fetch fails. The
        /// number of ramps the method uses is itself one of the fetched values. So every ramp slot
        /// is requested, and the count is applied only after the values come back.
        /// </summary>
        private bool GetOvenMethod(OvenMethod oven) {
            List<Param> parameters = new List<Param>();

            OvenMethod_TemperatureOn tempOn = new OvenMethod_TemperatureOn();
            parameters.Add(tempOn);
            Config_OvenMaxTemperature conTemp = new Config_OvenMaxTemperature();
            parameters.Add(conTemp);
            Config_OvenPrepRunTimeout conPRT = new Config_OvenPrepRunTimeout();
            parameters.Add(conPRT);
            Config_OvenEquilibrationTime conET = new Config_OvenEquilibrationTime();
            parameters.Add(conET);
            Config_OvenReadyDelay conRD = new Config_OvenReadyDelay();
            parameters.Add(conRD);
            Config_OvenCryogenicsEnable cryoEnable = new Config_OvenCryogenicsEnable();
            Config_OvenCryogenicsThreshold cryoThreshold = new Config_OvenCryogenicsThreshold();
            Config_OvenCryogenicsTimeout cryoTimeout = new Config_OvenCryogenicsTimeout();
            // The three cryogenics parameters are always constructed, but they are requested only
            // when the configuration reports oven cryogenics. The same test guards their
            // assignment further down, so values that were never fetched are never copied into the
            // method.
            if (Configuration.HasOvenCryogenics) {
                parameters.Add(cryoEnable);
                parameters.Add(cryoThreshold);
                parameters.Add(cryoTimeout);
            }
            OvenMethod_InitialTemperature ovenInitTemp = new OvenMethod_InitialTemperature();
            parameters.Add(ovenInitTemp);
            OvenMethod_InitialTime ovenInitTime = new OvenMethod_InitialTime();
            parameters.Add(ovenInitTime);
            OvenMethod_NumberRamps ovenNumRamps = new OvenMethod_NumberRamps();
            parameters.Add(ovenNumRamps);
            // Each of the 32 slots adds a rate, a temperature and a hold time. That is 96 ramp
            // parameters on top of the fixed ones, and every one is fetched even when the method
            // uses only a few ramps.
            int maxRamps = 32;
            OvenMethod_RampRate[] ovenRampRate = new OvenMethod_RampRate[maxRamps];
            OvenMethod_RampTemperature[] ovenRampTemp = new OvenMethod_RampTemperature[maxRamps];
            OvenMethod_RampHoldTime[] ovenRampHoldTime = new OvenMethod_RampHoldTime[maxRamps];
            for (int i = 0; i < maxRamps; i++) {
                ovenRampRate[i] = new OvenMethod_RampRate(i);
                parameters.Add(ovenRampRate[i]);
                ovenRampTemp[i] = new OvenMethod_RampTemperature(i);
                parameters.Add(ovenRampTemp[i]);
                ovenRampHoldTime[i] = new OvenMethod_RampHoldTime(i);
                parameters.Add(ovenRampHoldTime[i]);
            }

            // The oven object is not touched until this fetch succeeds. On failure it keeps its
            // previous values.
            if (!GetParams(parameters)) return false;

            oven.OvenOn = tempOn;
            oven.MaxTemperature = conTemp;
            oven.PrepRunTimeout = conPRT;
            oven.EquilibrationTime = conET;
            oven.ReadyDelay = conRD;
            if (Configuration.HasOvenCryogenics) {
                oven.CryogenicsEnable = cryoEnable;
                oven.CryogenicsThreshold = cryoThreshold;
                oven.CryogenicsTimeout = cryoTimeout;
            }
            oven.Ramps.Clear();
            // Entry 0 is always a flat segment with zero rate, built from the initial temperature
            // and initial time. The numbered ramps follow it, so a method with 5 ramps ends up
            // with 6 entries in Ramps.
            oven.Ramps.Add(new TemperatureRamp(TemperatureRate.Zero, ovenInitTemp, ovenInitTime));
            // The reported ramp count is capped at the number of slots fetched. A reported count
            // of 40 yields 32 ramps, and a count of zero or less runs the loop no times, leaving
            // only the initial segment.
            int numRamps = Math.Min(ovenNumRamps, maxRamps);
            for (int i = 0; i < numRamps; i++) {
                oven.Ramps.Add(new TemperatureRamp(ovenRampRate[i], ovenRampTemp[i], ovenRampHoldTime[i]));
            }

            return true;
        }

        private bool GetInletMethod(InletMethod inlet, Location location) {
            // A null inlet counts as success with nothing to read, so a caller can pass an absent
            // inlet without treating it as an error.
            if (inlet == null) return true;

            List<Param> parameters = new List<Param>();

            InletMethod_TemperatureOn tempOn = new InletMethod_TemperatureOn(location);
            parameters.Add(tempOn);
            InletMethod_TemperatureSet tempSet = new InletMethod_TemperatureSet(location);
            parameters.Add(tempSet);
            InletMethod_SurgePressure surgePress = new InletMethod_SurgePressure(location);
            parameters.Add(surgePress);
            InletMethod_SurgeTime surgeTime = new InletMethod_SurgeTime(location);
            parameters.Add(surgeTime);
            InletMethod_PurgeFlowSet purgeFlow = new InletMethod_PurgeFlowSet(location);
            parameters.Add(purgeFlow);
            InletMethod_ConstantSeptumPurgeOn constSeptum = new InletMethod_ConstantSeptumPurgeOn(location);
            parameters.Add(constSeptum);
            InletMethod_StopPurgeTime stopPurgeTime = new InletMethod_StopPurgeTime(location);
            parameters.Add(stopPurgeTime);
            InletMethod_CarrierMode carrierMode = new InletMethod_CarrierMode(location);
            parameters.Add(carrierMode);
            InletMethod_ColumnFlowOn colFlowOn = new InletMethod_ColumnFlowOn(location);
            parameters.Add(colFlowOn);
            InletMethod_ColumnFlowSet colFlowSet = new InletMethod_ColumnFlowSet(location);
            parameters.Add(colFlowSet);
            InletMethod_PressureOn presOn = new InletMethod_PressureOn(location);
            parameters.Add(presOn);
            InletMethod_PressureSet presSet = new InletMethod_PressureSet(location);
            parameters.Add(presSet);
            InletMethod_CarrierInitialTime carrierRampInitialTime = new InletMethod_CarrierInitialTime(location);
            parameters.Add(carrierRampInitialTime);
            InletMethod_CarrierNumberRamps carrierRampNum = new InletMethod_CarrierNumberRamps(location);
            parameters.Add(carrierRampNum);
            // Three carrier ramp slots are fetched. Each has a rate, a target value and a hold
            // time, which the loop below reads as either flow or pressure.
            int maxRamps = 3;
            InletMethod_CarrierRampRate[] carrierRampRate = new InletMethod_CarrierRampRate[maxRamps];
            InletMethod_CarrierRampValue[] carrierRampValue = new InletMethod_CarrierRampValue[maxRamps];
            InletMethod_CarrierRampHoldTime[] carrierRampTime = new InletMethod_CarrierRampHoldTime[maxRamps];
            for (int i = 0; i < maxRamps; i++) {
                carrierRampRate[i] = new InletMethod_CarrierRampRate(location, i);
                parameters.Add(carrierRampRate[i]);
                carrierRampValue[i] = new InletMethod_CarrierRampValue(location, i);
                parameters.Add(carrierRampValue[i]);
                carrierRampTime[i] = new InletMethod_CarrierRampHoldTime(location, i);
                parameters.Add(carrierRampTime[i]);
            }
            InletMethod_VacuumCompensationOn vacCompOn = new InletMethod_VacuumCompensationOn(location);
            parameters.Add(vacCompOn);
            InletMethod_GasSaverOn gasSaverOn = new InletMethod_GasSaverOn(location);
            parameters.Add(gasSaverOn);
            InletMethod_GasSaverFlow gasSaverFlow = new InletMethod_GasSaverFlow(location);
            parameters.Add(gasSaverFlow);
            InletMethod_GasSaverTime gasSaverTime = new InletMethod_GasSaverTime(location);
            parameters.Add(gasSaverTime);
            InletMethod_CTBackflushEnable ctBackflushEnable = new InletMethod_CTBackflushEnable(location);
            parameters.Add(ctBackflushEnable);
            InletMethod_CTBackflushStartTime ctBackflushStartTime = new InletMethod_CTBackflushStartTime(location);
            parameters.Add(ctBackflushStartTime);
            InletMethod_CTBackflushCustomDurationEnable ctBackflushCustomDurationEnable = new InletMethod_CTBackflushCustomDurationEnable(location);
            parameters.Add(ctBackflushCustomDurationEnable);
            InletMethod_CTBackflushCustomDuration ctBackflushCustomDuration = new InletMethod_CTBackflushCustomDuration(location);
            parameters.Add(ctBackflushCustomDuration);

            // If this fetch fails, the method returns before any inlet field is written.
            if (!GetParams(parameters)) return false;

            inlet.TemperatureEnable = tempOn;
            inlet.Temperature = tempSet;
            inlet.SurgePressure = surgePress;
            inlet.SurgeDuration = surgeTime;
            inlet.PurgeFlow = purgeFlow;
            inlet.ConstantSeptumPurge = constSeptum;
            inlet.StopPurgeTime = stopPurgeTime;
            inlet.CarrierMode = carrierMode;
            inlet.FlowEnable = colFlowOn;
            inlet.ConstantFlow = colFlowSet;
            inlet.PressureEnable = presOn;
            inlet.ConstantPressure = presSet;
            // Both ramp lists are cleared and rebuilt on every read, so ramps from an earlier read
            // never remain.
            inlet.FlowRamps.Clear();
            inlet.PressureRamps.Clear();
            // Both lists get an initial segment whatever the carrier mode. The flow list starts at
            // the constant flow setpoint, the pressure list at the constant pressure setpoint, and
            // both use the carrier initial time.
            inlet.FlowRamps.Add(new VolumeFlowRamp(VolumeFlowRate.Zero, colFlowSet, carrierRampInitialTime));
            inlet.PressureRamps.Add(new PressureRamp(PressureRate.Zero, presSet, carrierRampInitialTime));
            // The reported ramp count is capped at 3. A report of 5 adds three ramps, and a report
            // of 0 leaves only the initial segments.
            int numRamps = Math.Min(carrierRampNum, maxRamps);
            for (int i = 0; i < numRamps; i++) {
                // Each ramp parameter holds a value that can be read either way. In flow mode its
                // FlowRate and Flow go to the flow list; otherwise its PressureRate and Pressure
                // go to the pressure list. So only one list gains ramps beyond its initial
                // segment.
                if (inlet.IsCarrierFlowMode) {
                    inlet.FlowRamps.Add(new VolumeFlowRamp(carrierRampRate[i].FlowRate, carrierRampValue[i].Flow, carrierRampTime[i]));
                }
                else {
                    inlet.PressureRamps.Add(new PressureRamp(carrierRampRate[i].PressureRate, carrierRampValue[i].Pressure, carrierRampTime[i]));
                }
            }
            inlet.VacuumCompensation = vacCompOn;
            inlet.GasSaverEnable = gasSaverOn;
            inlet.GasSaverFlow = gasSaverFlow;
            inlet.GasSaverTime = gasSaverTime;
            inlet.BackflushEnable = ctBackflushEnable;
            inlet.BackflushStartTime = ctBackflushStartTime;
            inlet.BackflushUseCustomDuration = ctBackflushCustomDurationEnable;
            inlet.BackflushCustomDuration = ctBackflushCustomDuration;

            // The subtype reader runs only after the common fields are written. If it fails, or
            // the type is neither SSL nor PTV, the method returns false, but the common fields set
            // above stay in place.
            switch (inlet.InletType) {
                case InletType.SSL:
                    if (!GetSSLMethod(inlet as SSLMethod, location)) return false;
                    break;
                case InletType.PTV:
                    if (!GetPTVMethod(inlet as PTVMethod, location)) return false;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the split settings of an SSL inlet, plus the settings for the inlet subtype given
        /// by the configuration entry at this location. The location is cast to int to index
        /// Configuration.Inlet.
        /// </summary>
        private bool GetSSLMethod(SSLMethod ssl, Location location) {
            HermesConfig.InletConfig inletConfig = Configuration.Inlet[(int)location];
            List<Param> parameters = new List<Param>();
            InletMethod_SplitMode splitMode = new InletMethod_SplitMode(location);
            parameters.Add(splitMode);
            InletMethod_SplitFlowOn splitFlowOn = new InletMethod_SplitFlowOn(location);
            parameters.Add(splitFlowOn);
            InletMethod_SplitFlowSet splitFlowSet = new InletMethod_SplitFlowSet(location);
            parameters.Add(splitFlowSet);
            InletMethod_SplitlessTime splitlessTime = new InletMethod_SplitlessTime(location);
            parameters.Add(splitlessTime);
            InletMethod_SSL_GSVStartTime gsvStartTime = new InletMethod_SSL_GSVStartTime(location);
            InletMethod_SSL_GSVDuration gsvDuration = new InletMethod_SSL_GSVDuration(location);
            InletMethod_SSL_HeliumConsEnable heConsEnable = new InletMethod_SSL_HeliumConsEnable(location);
            InletMethod_SSL_HeliumConsDelay heConsDelay = new InletMethod_SSL_HeliumConsDelay(location);
            // Subtype parameters are requested only when subtypes are supported. GSV adds a start
            // time and a duration, MultiMode adds helium conservation enable and delay, and any
            // other subtype adds nothing.
            if (SupportsInletSubtype) {
                switch (inletConfig.InletSubtype) {
                    case InletSubtype.GSV:
                        parameters.Add(gsvStartTime);
                        parameters.Add(gsvDuration);
                        break;
                    case InletSubtype.MultiMode:
                        parameters.Add(heConsEnable);
                        parameters.Add(heConsDelay);
                        break;
                }
            }

            // The SSL fields are written only if this fetch succeeds.
            if (!GetParams(parameters)) return false;

            // The split mode is taken from the parameter's SSLMode property, not from the
            // parameter object.
            ssl.SplitMode = splitMode.SSLMode;
            ssl.SplitFlowEnable = splitFlowOn;
            ssl.SplitFlow = splitFlowSet;
            ssl.SplitlessTime = splitlessTime;
            // This branch repeats the tests made before the fetch, so only values that were
            // requested are assigned. Without subtype support the subtype is set to Unknown, and
            // the GSV and helium conservation fields are not assigned.
            if (!SupportsInletSubtype) {
                ssl.InletSubtype = InletSubtype.Unknown;
            }
            else {
                switch (inletConfig.InletSubtype) {
                    case InletSubtype.GSV:
                        ssl.InletSubtype = InletSubtype.GSV;
                        ssl.GSVStartTime = gsvStartTime;
                        ssl.GSVDuration = gsvDuration;
                        break;
                    case InletSubtype.MultiMode:
                        ssl.InletSubtype = InletSubtype.MultiMode;
                        ssl.HeliumConservationEnable = heConsEnable;
                        ssl.HeliumConservationDelay = heConsDelay;
                        break;
                    // A configured subtype other than GSV or MultiMode is recorded as Unknown. No
                    // subtype values were fetched for it, so none are assigned.
                    default:
                        ssl.InletSubtype = InletSubtype.Unknown;
                        break;
                }
            }

            return true;
        }
    }
}
