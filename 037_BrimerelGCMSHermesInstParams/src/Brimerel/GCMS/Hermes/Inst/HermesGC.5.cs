/*
 * Reads the auxiliary, event-default and run-time-event parts of a GC method from the instrument,
 * and sends a whole method to it. Each read builds a list of parameter objects for the parts that
 * the configuration says are present. It fetches that list in one GetParams call, then copies the
 * filled values into the caller's method object. The arrays built in the first pass are indexed
 * again in the second, so both passes must test the same configuration flags. SendMethod checks
 * the configuration, the method match and the run status, then gathers every section into one list
 * and sends it with one SendParams call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Brimerel.GCMS.Data;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;
using Brimerel.GCMS.Hermes.Inst.Params;

namespace Brimerel.GCMS.Hermes.Inst
{
    public partial class HermesGC : GCBase
    {
        /// <summary>
        /// Fills aux with the aux heater zones, the valve oven zones and the aux carrier channels
        /// read from the GC. It returns false if the fetch fails; in that case nothing has been
        /// written to aux yet.
        /// </summary>
        private bool GetAuxMethod(AuxMethod aux)
        {
            // One list collects every parameter so that the whole aux section is fetched in a
            // single request.
            var auxParams = new List<Param>();

            // There is one slot per heater. Slots for heaters that are not fitted stay null, and
            // the copy pass below only reads slots whose heater flag is set.
            var auxTempOvenTempOnParams = new AuxTempMethod_TemperatureOn[2];
            var auxTempOvenTempSetParams = new AuxTempMethod_TemperatureSet[2];

            for (int i = 0; i < 2; ++i)
            {
                // Index 0 tests heater 1 and index 1 tests heater 2. The same pattern picks module
                // and heater flags throughout this file.
                if ((i == 0) ? Configuration.HasAuxHeater1 : Configuration.HasAuxHeater2)
                {
                    // The first constructor argument is 0 for these oven heaters and 1 for the
                    // valve oven heaters below. The second argument is the heater index.
                    auxTempOvenTempOnParams[i] = new AuxTempMethod_TemperatureOn(0, i);
                    auxTempOvenTempSetParams[i] = new AuxTempMethod_TemperatureSet(0, i);

                    auxParams.Add(auxTempOvenTempOnParams[i]);
                    auxParams.Add(auxTempOvenTempSetParams[i]);
                }
            }

            var auxTempValveOvenTempOnParams = new AuxTempMethod_TemperatureOn[2];
            var auxTempValveOvenTempSetParams = new AuxTempMethod_TemperatureSet[2];

            // Valve oven heaters are only requested when the GC supports a valve oven. The copy
            // pass repeats this check so that it never reads slots that were left null.
            if (SupportsValveOven)
            {
                for (int i = 0; i < 2; ++i)
                {
                    if ((i == 0) ? Configuration.HasValveOvenHeater1 : Configuration.HasValveOvenHeater2)
                    {
                        auxTempValveOvenTempOnParams[i] = new AuxTempMethod_TemperatureOn(1, i);
                        auxTempValveOvenTempSetParams[i] = new AuxTempMethod_TemperatureSet(1, i);

                        auxParams.Add(auxTempValveOvenTempOnParams[i]);
                        auxParams.Add(auxTempValveOvenTempSetParams[i]);
                    }
                }
            }

            // These sizes are 2 modules, 3 channels per module and 3 ramp slots per channel. The
            // loops below use the literals 2 and 3 instead, so a change to one needs the same
            // change to the other.
            const int auxModuleCount = 2;
            const int carrierChannelCount = 3;
            const int carrierRampCount = 3;
            var auxCarrierModeParams = new AuxCarrierMethod_CarrierMode[auxModuleCount, carrierChannelCount];
            var auxCarrierFlowEnableParams = new AuxCarrierMethod_ColumnFlowOn[auxModuleCount, carrierChannelCount];
            var auxCarrierFlowSetParams = new AuxCarrierMethod_ColumnFlowSet[auxModuleCount, carrierChannelCount];
            var auxCarrierPressureEnableParams = new AuxCarrierMethod_PressureOn[auxModuleCount, carrierChannelCount];
            var auxCarrierPressureSetParams = new AuxCarrierMethod_PressureSet[auxModuleCount, carrierChannelCount];
            var auxCarrierInitTimeParams = new AuxCarrierMethod_InitialTime[auxModuleCount, carrierChannelCount];
            var auxCarrierNumRampsParams = new AuxCarrierMethod_NumberRamps[auxModuleCount, carrierChannelCount];
            // The ramp arrays have a third index for the ramp slot.
            var auxCarrierRampRateParams = new AuxCarrierMethod_RampRate[auxModuleCount, carrierChannelCount, carrierRampCount];
            var auxCarrierRampValueParams = new AuxCarrierMethod_RampValue[auxModuleCount, carrierChannelCount, carrierRampCount];
            var auxCarrierRampTimeParams = new AuxCarrierMethod_RampHoldTime[auxModuleCount, carrierChannelCount, carrierRampCount];

            for (int i = 0; i < 2; ++i)
            {
                if ((i == 0) ? Configuration.HasAuxCarrierModule1 : Configuration.HasAuxCarrierModule2)
                {
                    for (int j = 0; j < 3; ++j)
                    {
                        // Basic carriers only fetch pressure on and pressure set, which is 6
                        // parameters for one module. Enhanced carriers also fetch mode, flow on,
                        // flow set, initial time, ramp count and three ramp slots. That is 7 plus
                        // 9, or 16 per channel, and 48 for one module.
                        if (!SupportsEnhancedAuxCarriers)
                        {
                            auxCarrierPressureEnableParams[i, j] = new AuxCarrierMethod_PressureOn(i, j);
                            auxParams.Add(auxCarrierPressureEnableParams[i, j]);

                            auxCarrierPressureSetParams[i, j] = new AuxCarrierMethod_PressureSet(i, j);
                            auxParams.Add(auxCarrierPressureSetParams[i, j]);
                        }
                        else
                        {
                            auxCarrierModeParams[i, j] = new AuxCarrierMethod_CarrierMode(i, j);
                            auxParams.Add(auxCarrierModeParams[i, j]);

                            auxCarrierFlowEnableParams[i, j] = new AuxCarrierMethod_ColumnFlowOn(i, j);
                            auxParams.Add(auxCarrierFlowEnableParams[i, j]);

                            auxCarrierFlowSetParams[i, j] = new AuxCarrierMethod_ColumnFlowSet(i, j);
                            auxParams.Add(auxCarrierFlowSetParams[i, j]);

                            auxCarrierPressureEnableParams[i, j] = new AuxCarrierMethod_PressureOn(i, j);
                            auxParams.Add(auxCarrierPressureEnableParams[i, j]);

                            auxCarrierPressureSetParams[i, j] = new AuxCarrierMethod_PressureSet(i, j);
                            auxParams.Add(auxCarrierPressureSetParams[i, j]);

                            auxCarrierInitTimeParams[i, j] = new AuxCarrierMethod_InitialTime(i, j);
                            auxParams.Add(auxCarrierInitTimeParams[i, j]);

                            auxCarrierNumRampsParams[i, j] = new AuxCarrierMethod_NumberRamps(i, j);
                            auxParams.Add(auxCarrierNumRampsParams[i, j]);

                            // All three ramp slots are requested whatever the ramp count is,
                            // because the count is only known after this same fetch returns.
                            for (int k = 0; k < 3; ++k)
                            {
                                auxCarrierRampRateParams[i, j, k] = new AuxCarrierMethod_RampRate(i, j, k);
                                auxParams.Add(auxCarrierRampRateParams[i, j, k]);

                                auxCarrierRampValueParams[i, j, k] = new AuxCarrierMethod_RampValue(i, j, k);
                                auxParams.Add(auxCarrierRampValueParams[i, j, k]);

                                auxCarrierRampTimeParams[i, j, k] = new AuxCarrierMethod_RampHoldTime(i, j, k);
                                auxParams.Add(auxCarrierRampTimeParams[i, j, k]);
                            }
                        }
                    }
                }
            }

            // One request fills every parameter added above. A failure returns here, before aux is
            // touched.
            if (!GetParams(auxParams))
            {
                return false;
            }

            for (int i = 0; i < 2; ++i)
            {
                // A zone is only stored when its heater is fitted and the caller supplied a
                // TemperatureZone array.
                if (((i == 0) ? Configuration.HasAuxHeater1 : Configuration.HasAuxHeater2) && aux.TemperatureZone != null)
                {
                    aux.TemperatureZone[i] = new AuxMethod.AuxZone<Temperature>(auxTempOvenTempOnParams[i], auxTempOvenTempSetParams[i]);
                }
            }

            if (SupportsValveOven)
            {
                for (int i = 0; i < 2; ++i)
                {
                    if (((i == 0) ? Configuration.HasValveOvenHeater1 : Configuration.HasValveOvenHeater2) && aux.ValveOvenZone != null)
                    {
                        aux.ValveOvenZone[i] = new AuxMethod.AuxZone<Temperature>(auxTempValveOvenTempOnParams[i], auxTempValveOvenTempSetParams[i]);
                    }
                }
            }

            for (int i = 0; i < 2; ++i)
            {
                if ((i == 0) ? Configuration.HasAuxCarrierModule1 : Configuration.HasAuxCarrierModule2)
                {
                    for (int j = 0; j < 3; ++j)
                    {
                        // Each channel gets a new Carrier, so values from one channel never carry
                        // over into the next.
                        var carrier = new AuxMethod.Carrier();

                        if (!SupportsEnhancedAuxCarriers)
                        {
                            // Basic carriers have no mode parameter, so they are always treated as
                            // constant pressure.
                            carrier.CarrierMode = CarrierMode.ConstantPressure;
                            carrier.PressureEnable = auxCarrierPressureEnableParams[i, j];
                            carrier.ConstantPressure = auxCarrierPressureSetParams[i, j];
                        }
                        else
                        {
                            carrier.CarrierMode = auxCarrierModeParams[i, j];
                            carrier.FlowEnable = auxCarrierFlowEnableParams[i, j];
                            carrier.ConstantFlow = auxCarrierFlowSetParams[i, j];
                            carrier.PressureEnable = auxCarrierPressureEnableParams[i, j];
                            carrier.ConstantPressure = auxCarrierPressureSetParams[i, j];

                            // Both ramp lists are cleared and then seeded with an initial entry.
                            // That entry has a zero rate, the set value as its target and the
                            // initial time as its hold, and the fetched ramps follow it.
                            carrier.FlowRamps.Clear();
                            carrier.PressureRamps.Clear();

                            carrier.FlowRamps.Add(new VolumeFlowRamp(VolumeFlowRate.Zero, auxCarrierFlowSetParams[i, j], auxCarrierInitTimeParams[i, j]));
                            carrier.PressureRamps.Add(new PressureRamp(PressureRate.Zero, auxCarrierPressureSetParams[i, j], auxCarrierInitTimeParams[i, j]));

                            // The ramp count is capped at the 3 slots that were fetched. For
                            // example, a reported count of 5 uses slots 0 to 2 only. A count of
                            // zero or less leaves only the initial entry.
                            var numRamps = Math.Min(auxCarrierNumRampsParams[i, j], 3);

                            for (int r = 0; r < numRamps; ++r)
                            {
                                var rampRateParam = auxCarrierRampRateParams[i, j, r];
                                var rampValueParam = auxCarrierRampValueParams[i, j, r];
                                var rampHoldTimeParam = auxCarrierRampTimeParams[i, j, r];

                                // IsFlowMode depends on the CarrierMode set above, so the ramps go
                                // to only one list. The other list keeps just its initial entry.
                                if (carrier.IsFlowMode)
                                {
                                    carrier.FlowRamps.Add(new VolumeFlowRamp(rampRateParam.FlowRate, rampValueParam.Flow, rampHoldTimeParam));
                                }
                                else
                                {
                                    carrier.PressureRamps.Add(new PressureRamp(rampRateParam.PressureRate, rampValueParam.Pressure, rampHoldTimeParam));
                                }
                            }
                        }

                        // Module 0 fills Carrier1 and module 1 fills Carrier2, with the channel j
                        // as the slot index. A null target array means that channel is read but
                        // not stored.
                        if (i == 0)
                        {
                            if (aux.Carrier1 != null)
                            {
                                aux.Carrier1[j] = carrier;
                            }
                        }
                        else
                        {
                            if (aux.Carrier2 != null)
                            {
                                aux.Carrier2[j] = carrier;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the initial on state of the 8 external events and the 8 valve oven events. Each
        /// group is only read when the caller supplied its array and the instrument has that
        /// feature.
        /// </summary>
        private bool GetExtEventDefaultsMethod(EventsMethod events)
        {
            var extEventsParams = new List<Param>();

            // Group 0 is used here for external events and group 1 below for valve oven events.
            // The event index is the second argument.
            var extEventsInitOnParams = new AuxTempMethod_ValveInitialOn[8];
            // This condition is repeated in the copy pass, so that only slots filled here are
            // copied out.
            if ((events.ExternalEventDefaults != null) && Configuration.HasExternalEvents)
            {
                for (int i = 0; i < 8; ++i)
                {
                    extEventsInitOnParams[i] = new AuxTempMethod_ValveInitialOn(0, i);
                    extEventsParams.Add(extEventsInitOnParams[i]);
                }
            }

            var valveOvenEventsInitOnParams = new AuxTempMethod_ValveInitialOn[8];
            if ((events.ValveOvenEventDefaults != null) && SupportsValveOven && Configuration.HasValveOvenEvents)
            {
                for (int i = 0; i < 8; ++i)
                {
                    valveOvenEventsInitOnParams[i] = new AuxTempMethod_ValveInitialOn(1, i);
                    extEventsParams.Add(valveOvenEventsInitOnParams[i]);
                }
            }

            // One request covers both groups; on failure neither array in events is changed.
            if (!GetParams(extEventsParams))
            {
                return false;
            }

            if ((events.ExternalEventDefaults != null) && Configuration.HasExternalEvents)
            {
                for (int i = 0; i < 8; ++i)
                {
                    // The fetched parameter objects are stored into the caller's array by index.
                    events.ExternalEventDefaults[i] = extEventsInitOnParams[i];
                }
            }

            if ((events.ValveOvenEventDefaults != null) && SupportsValveOven && Configuration.HasValveOvenEvents)
            {
                for (int i = 0; i < 8; ++i)
                {
                    events.ValveOvenEventDefaults[i] = valveOvenEventsInitOnParams[i];
                }
            }

            return true;
        }

        /// <summary>
        /// Rebuilds events.Events from the run-time event table on the GC. It needs two fetches,
        /// because the event count decides how many per-event parameters to request.
        /// </summary>
        private bool GetRunTimeEventsMethod(EventsMethod events)
        {
            var lastNumEvents = new EventsMethod_NumberEvents();
            if (!GetParams(new Param[] { lastNumEvents }))
            {
                return false;
            }
            // The first fetch's count sizes the four per-event arrays below.
            int numEvents = lastNumEvents;

            var methodParams = new List<Param>();

            var eventsRunTimeParams = new EventsMethod_RunTime[numEvents];
            var eventsTypeParams = new EventsMethod_EventType[numEvents];
            var eventsActionParams = new EventsMethod_EventAction[numEvents];
            var eventsValueParams = new EventsMethod_EventValue[numEvents];

            // Each event has four parameters: run time, type, action and value. For example, 5
            // events make 20 parameters in the second request.
            for (int i = 0; i < numEvents; ++i)
            {
                eventsRunTimeParams[i] = new EventsMethod_RunTime(i);
                eventsTypeParams[i] = new EventsMethod_EventType(i);
                eventsActionParams[i] = new EventsMethod_EventAction(i);
                eventsValueParams[i] = new EventsMethod_EventValue(i);

                methodParams.Add(eventsRunTimeParams[i]);
                methodParams.Add(eventsTypeParams[i]);
                methodParams.Add(eventsActionParams[i]);
                methodParams.Add(eventsValueParams[i]);
            }

            if (!GetParams(methodParams))
            {
                return false;
            }

            // The list is cleared only after both fetches have succeeded, so a failed read leaves
            // the previous events in place.
            events.Events.Clear();

            for (int i = 0; i < numEvents; ++i)
            {
                EventsMethod.Event evt = null;

                // The type is tested as detector, then external, then valve oven, then aux
                // carrier. Any other type is logged and dropped.
                if (eventsTypeParams[i].IsDetectorEvent)
                {
                    var detEvt = new EventsMethod.DetectorEvent();

                    detEvt.Location = eventsTypeParams[i].DetectorLocation;
                    // The detector type comes from the configuration entry at the event's
                    // location. The action must suit that type to be kept.
                    detEvt.Detector = Configuration.Detector[(int)detEvt.Location].DetectorType;
                    detEvt.Action = eventsActionParams[i].DetectorActionType;

                    // Each action is only kept for the detector types that accept it. Otherwise
                    // detEvt becomes null and the event is not added.
                    switch (detEvt.Action)
                    {
                        case EventsMethod.DetectorEvent.ActionType.IonSourceTempOn:
                            if (detEvt.Detector == DetectorType.None)
                            {
                                detEvt = null;
                            }
                            else
                            {
                                detEvt.On = eventsValueParams[i].Enable;
                            }
                            break;
                        case EventsMethod.DetectorEvent.ActionType.Enable:
                            // The Enable action is kept only for the two detector types named
                            // here.
                            if ((detEvt.Detector != DetectorType.DualInjectorQMS) && (detEvt.Detector != DetectorType.Deprecated39))
                            {
                                detEvt = null;
                            }
                            else
                            {
                                detEvt.On = eventsValueParams[i].Enable;
                            }
                            break;
                        case EventsMethod.DetectorEvent.ActionType.FIDFuelOn:
                            if (detEvt.Detector != DetectorType.FIDTCD)
                            {
                                detEvt = null;
                            }
                            else
                            {
                                detEvt.On = eventsValueParams[i].Enable;
                            }
                            break;
                        case EventsMethod.DetectorEvent.ActionType.NPDSetSourceCurrent:
                            if (detEvt.Detector != DetectorType.NPD)
                            {
                                detEvt = null;
                            }
                            else
                            {
                                detEvt.NPDSourceCurrent = eventsValueParams[i].Current;
                            }
                            break;
                        // An unknown action code is logged as two hex digits and the event is
                        // dropped.
                        default:
                            Trace.WriteLine(String.Format("HermesGC: Unknown detector event type received {0:X2}", (int)detEvt.Action));
                            detEvt = null;
                            break;
                    }

                    evt = detEvt;
                }
                else if (eventsTypeParams[i].IsExternalEvent)
                {
                    var extEvt = new EventsMethod.ExternalEvent();

                    // The action parameter carries the external event index, and the value
                    // parameter carries its on state.
                    extEvt.Index = eventsActionParams[i].ExternalIndex;
                    extEvt.On = eventsValueParams[i].Enable;

                    evt = extEvt;
                }
                else if (eventsTypeParams[i].IsValveOvenEvent)
                {
                    var valveOvenEvt = new EventsMethod.ValveOvenEvent();

                    valveOvenEvt.Index = eventsActionParams[i].ValveOvenIndex;
                    valveOvenEvt.ValveType = eventsActionParams[i].ValveOvenValveType;

                    // A toggle valve uses the on state from the value parameter, and a timed valve
                    // uses its duration. Any other valve type is logged and dropped.
                    switch (valveOvenEvt.ValveType)
                    {
                        case ValveType.Toggle:
                            valveOvenEvt.On = eventsValueParams[i].Enable;
                            break;
                        case ValveType.Timed:
                            valveOvenEvt.Duration = eventsValueParams[i].Duration;
                            break;
                        default:
                            Trace.WriteLine(String.Format("HermesGC: Unknown aux. oven valve type received {0:X2}", (int)valveOvenEvt.ValveType));
                            valveOvenEvt = null;
                            break;
                    }

                    evt = valveOvenEvt;
                }
                else if (eventsTypeParams[i].IsAuxCarrierEvent)
                {
                    var auxCarrierEvt = new EventsMethod.AuxCarrierEvent();

                    auxCarrierEvt.Action = eventsActionParams[i].AuxCarrierAction;
                    // The index flattens module and channel using 3 channels per module. For
                    // example, module 1 channel 2 gives 1*3+2 = 5.
                    auxCarrierEvt.Index = (eventsTypeParams[i].AuxCarrierModule * 3) + eventsActionParams[i].AuxCarrierIndex;

                    // Each aux carrier action reads a different quantity from the value parameter:
                    // an on state, a pressure or a flow.
                    switch (auxCarrierEvt.Action)
                    {
                        case EventsMethod.AuxCarrierEvent.ActionType.Status:
                            auxCarrierEvt.On = eventsValueParams[i].Enable;
                            break;
                        case EventsMethod.AuxCarrierEvent.ActionType.SetConstantPressure:
                            auxCarrierEvt.Pressure = eventsValueParams[i].Pressure;
                            break;
                        case EventsMethod.AuxCarrierEvent.ActionType.SetConstantFlow:
                            auxCarrierEvt.Flow = eventsValueParams[i].Flow;
                            break;
                        default:
                            Trace.WriteLine(String.Format("HermesGC: Unknown aux carrier event type received {0:X2}", (int)auxCarrierEvt.Action));
                            auxCarrierEvt = null;
                            break;
                    }

                    evt = auxCarrierEvt;
                }
                else
                {
                    Trace.WriteLine(String.Format("HermesGC: Unknown event type received {0:X2}", eventsTypeParams[i].Value));
                    evt = null;
                }

                // Dropped events are skipped, so events.Events can end up with fewer entries than
                // the count the GC reported.
                if (evt != null)
                {
                    // Events flagged as prep-run get a run time of minus one minute instead of a
                    // fetched time.
                    evt.RunTime = (eventsRunTimeParams[i].IsPrepRun) ? TimeSpan.FromMinutes(-1.0) : eventsRunTimeParams[i].Value;
                    events.Events.Add(evt);
                }
            }

            return true;
        }

        /// <summary>
        /// Sends a whole method to the GC. A null method throws. It returns false, with a trace
        /// line, when the configuration is missing, the method does not match it, the GC is busy,
        /// or sending fails.
        /// </summary>
        public bool SendMethod(HermesMethod method)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            if (Configuration == null)
            {
                Trace.WriteLine("HermesGC: Cannot send method, no configuration available from GC.");
                return false;
            }

            // On a mismatch, MatchesConfig fills the out value, which is logged so the reason can
            // be seen.
            ConfigMismatch mismatch = default(ConfigMismatch);
            if (!method.MatchesConfig(Configuration, out mismatch))
            {
                Trace.WriteLine("HermesGC: Cannot send method, configuration mismatch: " + mismatch.ToString());
                return false;
            }

            // Sending is refused while the GC is waiting for ready, waiting for prep or running.
            // Other states are allowed.
            if ((LastStatus == GCMainStatus.GCWaitForInstReady)
                || (LastStatus == GCMainStatus.GCWaitForPrep)
                || (LastStatus == GCMainStatus.GCRun))
            {
                Trace.WriteLine("HermesGC: Cannot send method, GC is currently in a run.");
                return false;
            }

            // All sections go into one list and are sent in a single SendParams call, in the order
            // they are added here.
            var methodParams = new List<Param>();

            AddOvenMethodParams(methodParams, method.Oven);
            for (int i = 0; i < method.Inlet.Length; ++i)
            {
                // The array position is cast to Location, so the order of method.Inlet and
                // method.Detector must follow the Location values.
                AddInletMethodParams(methodParams, method.Inlet[i], (Location)i);
            }
            for (int i = 0; i < method.Detector.Length; ++i)
            {
                AddDetectorMethodParams(methodParams, method.Detector[i], (Location)i);
            }
            AddAuxMethodParams(methodParams, method.Aux);
            AddExtEventDefaultsMethodParams(methodParams, method.Events);
            AddRunTimeEventsMethodParams(methodParams, method.Events);

            if (!SendParams(methodParams))
            {
                Trace.WriteLine("HermesGC: Error sending method parameters.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Appends the oven section to list. A null oven adds nothing, so the oven settings on the
        /// GC are left as they are.
        /// </summary>
        private void AddOvenMethodParams(IList<Param> list, OvenMethod oven)
        {
            if (oven == null)
            {
                return;
            }

            // Auto prep run is always written as disabled, whatever the method holds.
            list.Add(new Config_OvenAutoPrepRunEnable(false));
            list.Add(new OvenMethod_TemperatureOn(oven.OvenOn));
            list.Add(new Config_OvenMaxTemperature(oven.MaxTemperature));
            list.Add(new Config_OvenPrepRunTimeout(oven.PrepRunTimeout));
            list.Add(new Config_OvenEquilibrationTime(oven.EquilibrationTime));
            list.Add(new Config_OvenReadyDelay(oven.ReadyDelay));
            // Cryogenics settings are only sent when the configuration reports oven cryogenics.
            if (Configuration.HasOvenCryogenics)
            {
                list.Add(new Config_OvenCryogenicsEnable(oven.CryogenicsEnable));
                list.Add(new Config_OvenCryogenicsThreshold(oven.CryogenicsThreshold));
                list.Add(new Config_OvenCryogenicsTimeout(oven.CryogenicsTimeout));
            }

            // Ramps[0] is the initial segment: its final value is the initial temperature and its
            // hold time is the initial time. Ramps must therefore hold at least one entry.
            list.Add(new OvenMethod_InitialTemperature(oven.Ramps[0].FinalValue));
            list.Add(new OvenMethod_InitialTime(oven.Ramps[0].HoldTime));

            // The entries after the first are the ramps, capped at 32. For example, 5 entries send
            // 4 ramps, and 40 entries send 32 with the rest dropped.
            var numRamps = Math.Min(oven.Ramps.Count - 1, 32);

            list.Add(new OvenMethod_NumberRamps(numRamps));
            for (int i = 0; i < numRamps; ++i)
            {
                // The offset of one skips the initial segment, so ramp slot i on the GC takes list
                // entry i+1.
                TemperatureRamp ramp = oven.Ramps[i + 1];

                list.Add(new OvenMethod_RampRate(i, ramp.Rate));
                list.Add(new OvenMethod_RampTemperature(i, ramp.FinalValue));
                list.Add(new OvenMethod_RampHoldTime(i, ramp.HoldTime));
            }
        }
    }
}
