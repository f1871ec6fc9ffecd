/*
 * Builds the parameter lists sent to the GC and reads state back from it. Method objects cover
 * auxiliary heater and valve-oven zones, auxiliary carrier channels, event-output defaults and
 * timed run events, and each becomes a flat list of Param objects addressed by module, channel and
 * ramp indices. On the way back, raw values are decoded into run log entries, detector samples and
 * status fields. The shared Configuration is assigned in OnConnected and cleared in
 * OnDisconnected, and the list builders and scaling helpers read it to decide what hardware
 * exists. The TRACE define keeps the Trace.WriteLine diagnostics compiled into this file.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Diagnostics;

using Brimerel.GCMS.Data;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.DeviceInfo;
using Brimerel.GCMS.Hermes.Inst.Params;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst
{
    public partial class HermesGC : GCBase
    {
        /// <summary>
        /// Appends heater, valve-oven and aux-carrier setpoints to the list, adding entries only
        /// for hardware the Configuration reports as installed. The first constructor argument of
        /// the AuxTemp params selects the group: 0 for the aux heaters and 1 for the valve oven.
        /// The second argument is the heater or channel index. Whenever aux is non-null the carrier
        /// loop reads Configuration, so this is meant to run after OnConnected has assigned it.
        /// </summary>
        private void AddAuxMethodParams(IList<Param> list, AuxMethod aux)
        {
            // With no aux method nothing is added, and the list is left as the caller built it.
            if (aux == null)
            {
                return;
            }

            if (aux.TemperatureZone != null && Configuration.HasAuxControlModule)
            {
                // There are two heater slots, and the ternary picks which installed flag applies
                // to slot i. Each installed heater contributes its on flag followed by its
                // setpoint, in that order.
                for (int i = 0; i < 2; i++)
                {
                    if (i == 0 ? Configuration.HasAuxHeater1 : Configuration.HasAuxHeater2)
                    {
                        list.Add(new AuxTempMethod_TemperatureOn(0, i, aux.TemperatureZone[i].Enable));
                        list.Add(new AuxTempMethod_TemperatureSet(0, i, aux.TemperatureZone[i].Value));
                    }
                }
            }

            // The valve oven needs both model support (SupportsValveOven) and the installed
            // module; either one missing skips the whole group.
            if (aux.ValveOvenZone != null && SupportsValveOven && Configuration.HasValveOvenModule)
            {
                for (int i = 0; i < 2; i++)
                {
                    if (i == 0 ? Configuration.HasValveOvenHeater1 : Configuration.HasValveOvenHeater2)
                    {
                        list.Add(new AuxTempMethod_TemperatureOn(1, i, aux.ValveOvenZone[i].Enable));
                        list.Add(new AuxTempMethod_TemperatureSet(1, i, aux.ValveOvenZone[i].Value));
                    }
                }
            }

            // The outer index i selects carrier module 1 or 2, and each present module then has
            // three channels j (0–2), so at most six channels are emitted.
            for (int i = 0; i < 2; i++)
            {
                if ((i == 0 ? (aux.Carrier1 != null && Configuration.HasAuxCarrierModule1) : (aux.Carrier2 != null && Configuration.HasAuxCarrierModule2)))
                {
                    for (int j = 0; j < 3; j++)
                    {
                        AuxMethod.Carrier carrier = (i == 0 ? aux.Carrier1[j] : aux.Carrier2[j]);

                        // Without enhanced aux carrier support, only constant-pressure channels
                        // produce params (an on flag and a setpoint). Flow-mode and programmed
                        // channels add nothing at all.
                        if (!SupportsEnhancedAuxCarriers)
                        {
                            if (carrier.CarrierMode == CarrierMode.ConstantPressure)
                            {
                                list.Add(new AuxCarrierMethod_PressureOn(i, j, carrier.PressureEnable));
                                list.Add(new AuxCarrierMethod_PressureSet(i, j, carrier.ConstantPressure));
                            }
                        }
                        else
                        {
                            // The mode param always goes first so the values that follow are read
                            // in the right mode. Flow mode then sends a flow pair, and every other
                            // mode sends a pressure pair.
                            list.Add(new AuxCarrierMethod_CarrierMode(i, j, carrier.CarrierMode));
                            if (carrier.IsFlowMode)
                            {
                                list.Add(new AuxCarrierMethod_ColumnFlowOn(i, j, carrier.FlowEnable));
                                // In program mode ramp 0 is the initial segment rather than a real
                                // ramp: its FinalValue becomes the starting setpoint and its
                                // HoldTime becomes the initial time below.
                                list.Add(new AuxCarrierMethod_ColumnFlowSet(i, j, carrier.IsProgramMode ? carrier.FlowRamps[0].FinalValue : carrier.ConstantFlow));
                            }
                            else
                            {
                                list.Add(new AuxCarrierMethod_PressureOn(i, j, carrier.PressureEnable));
                                list.Add(new AuxCarrierMethod_PressureSet(i, j, carrier.IsProgramMode ? carrier.PressureRamps[0].FinalValue : carrier.ConstantPressure));
                            }
                            TimeSpan initialTime = carrier.IsFlowMode ? carrier.FlowRamps[0].HoldTime : carrier.PressureRamps[0].HoldTime;
                            list.Add(new AuxCarrierMethod_InitialTime(i, j, initialTime));
                            // Ramps after the initial segment, capped at three device slots. For
                            // example, five flow ramps give min(4, 3) = 3 and a single ramp gives
                            // 0, so only the initial setpoint is sent.
                            int numberRamps = Math.Min(carrier.IsFlowMode ? carrier.FlowRamps.Count - 1 : carrier.PressureRamps.Count - 1, 3);
                            list.Add(new AuxCarrierMethod_NumberRamps(i, j, (int)numberRamps));
                            // Device ramp slot k is filled from list entry k + 1, skipping the
                            // initial segment. Each slot sends rate, final value and hold time in
                            // that order.
                            for (int k = 0; k < numberRamps; k++)
                            {
                                if (carrier.IsFlowMode)
                                {
                                    VolumeFlowRamp ramp = carrier.FlowRamps[k + 1];
                                    list.Add(new AuxCarrierMethod_RampRate(i, j, k, ramp.Rate));
                                    list.Add(new AuxCarrierMethod_RampValue(i, j, k, ramp.FinalValue));
                                    list.Add(new AuxCarrierMethod_RampHoldTime(i, j, k, ramp.HoldTime));
                                }
                                else
                                {
                                    PressureRamp ramp = carrier.PressureRamps[k + 1];
                                    list.Add(new AuxCarrierMethod_RampRate(i, j, k, ramp.Rate));
                                    list.Add(new AuxCarrierMethod_RampValue(i, j, k, ramp.FinalValue));
                                    list.Add(new AuxCarrierMethod_RampHoldTime(i, j, k, ramp.HoldTime));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the initial on/off state of the eight external event outputs (group 0) and the
        /// eight valve-oven event outputs (group 1). Both groups reuse the
        /// AuxTempMethod_ValveInitialOn param, which is addressed by group and output index.
        /// </summary>
        private void AddExtEventDefaultsMethodParams(IList<Param> list, EventsMethod events)
        {
            if (events == null)
            {
                return;
            }

            // Each defaults array is indexed 0–7 here, so when present it must hold at least eight
            // entries.
            if (events.ExternalEventDefaults != null && Configuration.HasExternalEvents)
            {
                for (int i = 0; i < 8; i++)
                {
                    list.Add(new AuxTempMethod_ValveInitialOn(0, i, events.ExternalEventDefaults[i]));
                }
            }

            if (events.ValveOvenEventDefaults != null && SupportsValveOven && Configuration.HasValveOvenEvents)
            {
                for (int i = 0; i < 8; i++)
                {
                    list.Add(new AuxTempMethod_ValveInitialOn(1, i, events.ValveOvenEventDefaults[i]));
                }
            }
        }

        /// <summary>
        /// Serializes the timed event table. The event count goes first, then for each event index
        /// i its run time, type, action and, where the action takes one, a value. Every per-event
        /// param carries i so the device can match the pieces of each event.
        /// </summary>
        private void AddRunTimeEventsMethodParams(IList<Param> list, EventsMethod events)
        {
            if (events == null)
            {
                return;
            }

            list.Add(new EventsMethod_NumberEvents(events.Events.Count));
            for (int i = 0; i < events.Events.Count; i++)
            {
                EventsMethod.Event ev = events.Events[i];

                // A prep-run event is flagged with true instead of a time, which marks it to fire
                // at prep run rather than at an elapsed run time.
                if (ev.IsPrepRun)
                {
                    list.Add(new EventsMethod_RunTime(i, true));
                }
                else
                {
                    list.Add(new EventsMethod_RunTime(i, ev.RunTime));
                }

                if (ev is EventsMethod.DetectorEvent)
                {
                    EventsMethod.DetectorEvent detEvent = (EventsMethod.DetectorEvent)ev;
                    EventsMethod_EventType.EventType locationType;
                    switch (detEvent.Location)
                    {
                        case Location.Front:
                            locationType = EventsMethod_EventType.EventType.DetectorFront;
                            break;
                        case Location.Back:
                            locationType = EventsMethod_EventType.EventType.DetectorBack;
                            break;
                        case Location.AuxRight:
                            locationType = EventsMethod_EventType.EventType.DetectorAuxRight;
                            break;
                        case Location.AuxLeft:
                            locationType = EventsMethod_EventType.EventType.DetectorAuxLeft;
                            break;
                        default:
                            Trace.WriteLine("HermesGC: Unknown detector event location.");
                            locationType = EventsMethod_EventType.EventType.Invalid;
                            break;
                    }

                    // An unrecognised detector location skips the type, action and value for this
                    // index. The RunTime param already added for i stays in the list.
                    if (locationType == EventsMethod_EventType.EventType.Invalid)
                    {
                        continue;
                    }

                    list.Add(new EventsMethod_EventType(i, locationType));
                    list.Add(new EventsMethod_EventAction(i, detEvent.Action));
                    // Only these three actions carry a value. Any other action sends just its type
                    // and action.
                    switch (detEvent.Action)
                    {
                        case EventsMethod.DetectorEvent.ActionType.MakeUpGasFlow:
                            list.Add(new EventsMethod_EventValue(i, detEvent.NPDSourceCurrent));
                            break;
                        case EventsMethod.DetectorEvent.ActionType.Purge:
                            list.Add(new EventsMethod_EventValue(i, detEvent.On));
                            break;
                        case EventsMethod.DetectorEvent.ActionType.Polarity:
                            list.Add(new EventsMethod_EventValue(i, detEvent.On));
                            break;
                        default:
                            break;
                    }
                }
                else if (ev is EventsMethod.ExternalEvent)
                {
                    EventsMethod.ExternalEvent extEvent = (EventsMethod.ExternalEvent)ev;
                    list.Add(new EventsMethod_EventType(i, EventsMethod_EventType.EventType.External));
                    // For external events the output index travels in the action slot and the
                    // on/off state in the value slot.
                    list.Add(new EventsMethod_EventAction(i, extEvent.Index));
                    list.Add(new EventsMethod_EventValue(i, extEvent.On));
                }
                else if (ev is EventsMethod.ValveOvenEvent)
                {
                    EventsMethod.ValveOvenEvent valveEvent = (EventsMethod.ValveOvenEvent)ev;

                    list.Add(new EventsMethod_EventType(i, EventsMethod_EventType.EventType.ValveOven));
                    // Valve-oven actions pair the valve type with its index. External valves send
                    // on/off, injector pulses send a duration, and other types send no value.
                    list.Add(new EventsMethod_EventAction(i, valveEvent.ValveType, valveEvent.Index));
                    switch (valveEvent.ValveType)
                    {
                        case ValveType.External:
                            list.Add(new EventsMethod_EventValue(i, valveEvent.On));
                            break;
                        case ValveType.InjectorPulse:
                            list.Add(new EventsMethod_EventValue(i, valveEvent.Duration));
                            break;
                        default:
                            break;
                    }
                }
                else if (ev is EventsMethod.AuxCarrierEvent)
                {
                    EventsMethod.AuxCarrierEvent auxRevent = (EventsMethod.AuxCarrierEvent)ev;

                    // Aux carrier event indices 0–5 cover both modules of three channels each:
                    // index ≥ 3 selects module 2 and index % 3 gives the channel. For example,
                    // index 4 becomes module 2, channel 1.
                    EventsMethod_EventType.EventType eventType = (auxRevent.Index >= 3) ? EventsMethod_EventType.EventType.AuxCarrierModule2 : EventsMethod_EventType.EventType.AuxCarrierModule1;
                    list.Add(new EventsMethod_EventType(i, eventType));
                    list.Add(new EventsMethod_EventAction(i, auxRevent.Action, auxRevent.Index % 3));
                    switch (auxRevent.Action)
                    {
                        case EventsMethod.AuxCarrierEvent.ActionType.CarrierEnable:
                            list.Add(new EventsMethod_EventValue(i, auxRevent.On));
                            break;
                        case EventsMethod.AuxCarrierEvent.ActionType.Bernoulli:
                            list.Add(new EventsMethod_EventValue(i, auxRevent.Pressure));
                            break;
                        case EventsMethod.AuxCarrierEvent.ActionType.Flow:
                            list.Add(new EventsMethod_EventValue(i, auxRevent.Flow));
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Events of an unrecognised class leave only their RunTime param in the list.
                    Trace.WriteLine("HermesGC: Unknown event type.");
                }
            }
        }

        /// <summary>
        /// Turns a raw run log record into a typed entry. It searches RunLogCodeItems linearly for
        /// the code, and the first match decides the entry class. Current entries also take the
        /// table's detector type and voltage entries its scale. A code missing from the table keeps
        /// type Unknown, matches no case, is logged, and becomes a plain integer entry.
        /// </summary>
        private RunLogEntry CreateRunLogEntry(RunLogCode code, uint runTime, uint oldValue, uint newValue)
        {
            // The default info carries type Unknown so that a code absent from the table falls
            // through to the fallback after the switch.
            RunLogCodeInfo info = new RunLogCodeInfo();
            info.Type = RunLogCodeType.Unknown;
            foreach (RunLogCodeInfo item in RunLogCodeItems)
            {
                if (item.Code == code)
                {
                    info = item;
                    break;
                }
            }
            switch (info.Type)
            {
                case RunLogCodeType.Event:
                    return new RunLogEvent(runTime, code);
                case RunLogCodeType.Boolean:
                    return new RunLogBoolean(runTime, code, oldValue, newValue);
                case RunLogCodeType.Integer:
                    return new RunLogInteger(runTime, code, oldValue, newValue);
                case RunLogCodeType.Temperature:
                    return new RunLogTemperature(runTime, code, oldValue, newValue);
                case RunLogCodeType.Pressure:
                    return new RunLogPressure(runTime, code, oldValue, newValue);
                case RunLogCodeType.Flow:
                    return new RunLogFlow(runTime, code, oldValue, newValue);
                case RunLogCodeType.TemperatureRate:
                    return new RunLogTemperatureRate(runTime, code, oldValue, newValue);
                case RunLogCodeType.PressureRate:
                    return new RunLogPressureRate(runTime, code, oldValue, newValue);
                case RunLogCodeType.FlowRate:
                    return new RunLogFlowRate(runTime, code, oldValue, newValue);
                case RunLogCodeType.Time:
                    return new RunLogTime(runTime, code, oldValue, newValue);
                case RunLogCodeType.PulseTime:
                    return new RunLogPulseTime(runTime, code, oldValue, newValue);
                case RunLogCodeType.Current:
                    return new RunLogCurrent(runTime, code, oldValue, newValue, info.DetType);
                case RunLogCodeType.Voltage:
                    return new RunLogVoltage(runTime, code, oldValue, newValue, info.Scale);
            }
            // The code is logged as four uppercase hex digits, for example 0x1A becomes 001A.
            Trace.WriteLine(String.Format("HermesGC: Unknown run log code - {0:X4}", (int)code));
            return new RunLogInteger(runTime, code, oldValue, newValue);
        }

        /// <summary>
        /// Runs in a fixed order: read firmware info, read configuration, then set the GC clock,
        /// and only then call the base handler. Each failure is traced but does not stop the
        /// sequence, so base.OnConnected runs even when some or all of the reads failed.
        /// </summary>
        protected override void OnConnected()
        {
            if (!GetFirmwareInfo())
            {
                Trace.WriteLine("HermesGC: Unable to get firmware information.");
            }

            HermesConfig configuration;
            if (!GetConfiguration(out configuration))
            {
                Trace.WriteLine("HermesGC: Unable to get configuration.");
                // The out value is discarded on failure, so Configuration becomes null rather than
                // holding a partly read object.
                configuration = null;
            }

            // From here on Configuration is what the list builders, status code and scaling
            // helpers read.
            Configuration = configuration;

            if (!SetGCTime())
            {
                Trace.WriteLine("HermesGC: Unable to set GC time.");
            }

            base.OnConnected();
        }

        /// <summary>
        /// Clears device-identity state before calling the base handler, so nothing from the
        /// previous connection survives into the next one.
        /// </summary>
        protected override void OnDisconnected()
        {
            Configuration = null;
            SerialNumber = null;
            HardwareVersion = null;
            FirmwareVersion = null;

            base.OnDisconnected();
        }

        /// <summary>
        /// Converts detector samples to integers by multiplying by a factor chosen from the
        /// channel's detector type, rounding, and clamping to the int range. With a factor of 1000,
        /// a sample of 1.2345 gives 1234.5, which Math.Round's default to-even rounding turns into
        /// 1234. The params array lets callers pass one value or many.
        /// </summary>
        private int[] ScaleDataToInteger(int channel, params float[] data)
        {
            double scale = DeviceInfo.Detector.GetDataIntegerScaleFactor(Configuration.Detector[channel].DetectorType);

            int[] result = new int[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                double value = Math.Round((data[i] * scale));
                // The clamp is needed because converting an out-of-range double to int in
                // unchecked C# gives an unspecified value rather than saturating.
                if (value >= int.MaxValue)
                {
                    result[i] = int.MaxValue;
                }
                else if (value <= int.MinValue)
                {
                    result[i] = int.MinValue;
                }
                else
                {
                    result[i] = (int)value;
                }
            }
            return result;
        }

        /// <summary>
        /// The older integer format applies a fixed factor per detector type, adds a 300000
        /// baseline, divides by the sample rate, rounds, and clamps to 0..int.MaxValue. For a TCD
        /// channel at sample rate 10, a sample of 0.5 gives (0.5 × 100000 + 300000) / 10 = 35000.
        /// </summary>
        private int[] ScaleDataToLegacy(int channel, params float[] data)
        {
            // use legacy integer scaling method
            const int LFidScaleFactor = 0, LFpdScaleFactor = 10000, LTcdScaleFactor = 100000, LNpdScaleFactor = 10000, LMsScaleFactor = 10;
            const int LBaseline = 300000;

            float scale;
            switch (Configuration.Detector[channel].DetectorType)
            {
                case DetectorType.FID:
                    scale = LFidScaleFactor;
                    break;
                case DetectorType.NPD:
                case DetectorType.FPD:
                case DetectorType.ECD:
                    scale = LFpdScaleFactor;
                    break;
                case DetectorType.TCD:
                    scale = LTcdScaleFactor;
                    break;
                case DetectorType.USPMD:
                    scale = LNpdScaleFactor;
                    break;
                // MS and any unlisted detector type share the same factor of 10.
                case DetectorType.MS:
                default:
                    scale = LMsScaleFactor;
                    break;
            }
            // A sample rate of zero or below is treated as 1, so the division never divides by
            // zero or flips the sign.
            int sampleRate = Math.Max(1, Configuration.Detector[channel].SampleRate);

            int[] result = new int[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                double value = Math.Round((data[i] * scale + LBaseline) / sampleRate);
                if (value >= int.MaxValue)
                {
                    result[i] = int.MaxValue;
                }
                else if (value < 0)
                {
                    result[i] = 0;
                }
                else
                {
                    result[i] = (int)value;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the serial number and both firmware version forms in one GetParams round trip,
        /// with the Param objects filled in place. On failure SerialNumber and FirmwareVersion are
        /// cleared so stale identity is never reported.
        /// </summary>
        private bool GetFirmwareInfo()
        {
            List<Param> list = new List<Param>();

            Config_MainUnitSerialNumber pSerial = new Config_MainUnitSerialNumber();
            list.Add(pSerial);
            Main_FirmwareVersion pFirmware = new Main_FirmwareVersion();
            list.Add(pFirmware);
            Main_FirmwareVersionBinary pFirmwareBinary = new Main_FirmwareVersionBinary();
            list.Add(pFirmwareBinary);

            if (!GetParams(list))
            {
                SerialNumber = null;
                FirmwareVersion = null;
                return false;
            }

            SerialNumber = pSerial;
            // The binary version param is preferred when the device supplied it; otherwise the
            // text version is used. Either one is converted through an explicit Version cast.
            FirmwareVersion = pFirmwareBinary.HasValue ? (Version)pFirmwareBinary : (Version)pFirmware;

            return true;
        }

        /// <summary>
        /// Fills a short or full status depending on whether the object is a GCStatus. When
        /// disconnected it reports Offline and returns true without talking to the device. Buffer
        /// layout: bytes 0–1 are the LED bits (big-endian), byte 2 is the GC state, byte 3 holds
        /// the acquisition flags, and a full status continues with times from byte 4.
        /// </summary>
        private bool UpdateStatus(GCStatusShort status)
        {
            try
            {
                bool fullStatus = (status is GCStatus);

                if (!IsConnected)
                {
                    status.Status = GCMainStatus.Offline;
                    return true;
                }

                byte[] buffer;
                if (!GetStatus(fullStatus, out buffer))
                {
                    status.Status = GCMainStatus.CommunicationError;
                    return false;
                }
                // Four bytes is the minimum needed for the LEDs, state and flags, and any shorter
                // reply counts as a communication error.
                if (buffer.Length < 4)
                {
                    status.Status = GCMainStatus.CommunicationError;
                    return false;
                }

                int index = 0;
                status.LEDs = BigEndianBitConverter.ToUInt16(buffer, index);
                index += 2;
                status.Status = ConvertToMainStatus((GCState)buffer[index++]);
                byte flags = buffer[index++];
                // Bit 0 is the display-changed flag and bits 1–4 are data-acquisition channels
                // 1–4. For example, flags 0x06 means channels 1 and 2 are acquiring.
                status.DisplayChanged = ((flags & 0x01) != 0);
                status.DataAcqChannel1 = ((flags & 0x02) != 0);
                status.DataAcqChannel2 = ((flags & 0x04) != 0);
                status.DataAcqChannel3 = ((flags & 0x08) != 0);
                status.DataAcqChannel4 = ((flags & 0x10) != 0);

                if (fullStatus)
                {
                    GCStatus gcStatus = (status as GCStatus);

                    // A full reply must hold at least 151 bytes. This code decodes only bytes 4–11
                    // of it, as elapsed and remaining time.
                    if (buffer.Length < 151)
                    {
                        status.Status = GCMainStatus.CommunicationError;
                        return false;
                    }

                    // Times are big-endian counts of 1/256 second. For example, 0x00000600 = 1536
                    // gives 1536 / 256 = 6 seconds.
                    gcStatus.ElapsedTime = TimeSpan.FromSeconds(BigEndianBitConverter.ToUInt32(buffer, index) / 256.0);
                    index += 4;

                    gcStatus.RemainingTime = TimeSpan.FromSeconds(BigEndianBitConverter.ToUInt32(buffer, index) / 256.0);
                    index += 4;
                }

                return true;
            }
            finally
            {
                // The finally block makes LastStatus match the status object on every return path,
                // including early failures and exceptions.
                LastStatus = status.Status;
            }
        }

        /// <summary>
        /// Maps the device state byte to the shared status enum. The error bit is tested first
        /// because a state with that bit set alongside another value would match no case below. Any
        /// state not listed maps to CommunicationError.
        /// </summary>
        private GCMainStatus ConvertToMainStatus(GCState state)
        {
            if ((state & GCState.Error) != 0)
            {
                return GCMainStatus.Error;
            }
            switch (state)
            {
                case GCState.Startup:
                    return GCMainStatus.Startup;
                case GCState.Initial:
                    return GCMainStatus.Initialize;
                case GCState.StandBy:
                    return GCMainStatus.StandBy;
                case GCState.PrepRun:
                    return GCMainStatus.PrepRun;
                case GCState.Ready:
                    return GCMainStatus.Ready;
                case GCState.Run:
                    return GCMainStatus.Run;
                case GCState.PostRun:
                    return GCMainStatus.PostRun;
                case GCState.Cool:
                    return GCMainStatus.Cool;
                case GCState.CoolingForMaintenance:
                    return GCMainStatus.CoolingForMaintenance;
                case GCState.ReadyForMaintenance:
                    return GCMainStatus.ReadyForMaintenance;
                case GCState.LeakCheckPressureOn:
                    return GCMainStatus.LeakCheckPressureOn;
                case GCState.LeakCheckWaiting:
                    return GCMainStatus.LeakCheckWaiting;
                case GCState.ColumnEvalRunning:
                    return GCMainStatus.ColumnEvalRunning;
                default:
                    return GCMainStatus.CommunicationError;
            }
        }
    }
}
