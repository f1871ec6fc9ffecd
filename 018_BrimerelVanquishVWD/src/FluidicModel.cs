using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Common.Utilities.FluidicsAnalyzer;

using IDriverInfo = Brimerel.Vanquish.Utils.IDriverInfo;

#pragma warning disable 1591

namespace Brimerel.Vanquish.VWD
{
    /// <summary>
    /// Abstracts getting and updating the Vanquish fluidics,
    /// and interactions with a detector.
    /// </summary>
    internal class FluidicModel : IDisposable
    {
        /// <summary>True if a dual autosampler has been detected.</summary>
        internal bool DualAutosamplerDetected { get; private set; }

        /// <summary>Injection link Id of this device in the Vanquish instrument.
        /// Normally 2 if not injected by an autosampler.</summary>
        internal int LinkIdInjectSync { get; private set; }

        /// <summary>Possible event to indicate that UI should update.</summary>
        public event EventHandler Updated;

        /// <summary>Initialize the model.</summary>
        public FluidicModel(IDriverInfo driverInfo, MainDevice mainDevice,
            Mivotor.Torrerix.DDK.InstrumentID instrument)
        {
            // The timer created below first fires after 10 s and then every 15 s. Each tick starts
            // one request chain: total fluidics, then every valve position, then possibly the
            // autosampler model number.
            m_DriverInfo = driverInfo;
            m_MainDevice = mainDevice;
            m_Instrument = instrument;

            m_Lock = new object();
            m_UpdateRunning = false;

            // Set the defaults, since we have no valid description
            m_TotalFluidicsXml = string.Empty;
            m_Analyzer = null;
            m_MyDetector = null;
            m_ValvePositions = null;
            m_PendingCallbacks = 0;

            //Create and start the update timer
            m_UpdateTimer = new System.Threading.Timer(TimedUpdate, null, 10000, 15*1000);

            // When no instrument map is available, LinkIdInjectSync keeps its default of 0.
            if (m_DriverInfo.DDK.InstrumentMap != null)
                LinkIdInjectSync = (int)m_DriverInfo.DDK.InstrumentMap;
        }

        /// <summary>
        /// Method to be called just before we exit TimedUpdate
        /// </summary>
        private void DoneWithTimedUpdate()
        {
            // Every end of a request chain must come through here. Otherwise m_UpdateRunning stays
            // true and TimedUpdate skips every later tick.
            m_UpdateRunning = false;
            // Updated is raised after failed or early exits too, not only after a full analysis.
            // When called from the valve and fluidics callbacks, it runs while m_Lock is held.
            if (Updated != null)
            {
                Updated(this, new EventArgs());
            }
        }

        /// <summary>
        /// Callback for the request of the XML text of total instrument fluidics.
        /// </summary>
        private void CallbackTotalFluidics(RequestPropertyValueArgs args)
        {
            msticksStart = System.Environment.TickCount;

            lock (m_Lock)
            {
                if (args == null)
                {
                    DoneWithTimedUpdate();
                    return;
                }

                if (!args.Found)
                {
                    DoneWithTimedUpdate();
                    return;
                }

                // A missing or empty reply ends the update and leaves the previous analyzer,
                // detector and valve state as they were.
                if (String.IsNullOrEmpty(args.Value))
                {
                    DoneWithTimedUpdate();
                    return;
                }

                try
                {
                    m_TotalFluidicsXml = args.Value;

                    // Parsing or analysis errors are caught below, which clears the analyzer,
                    // detector and valve state.
                    var total = new FluidicDescription(new[] {m_TotalFluidicsXml});
                    m_Analyzer = new FluidicsAnalyzer(total);

                    // The detector is matched by the last dot-separated segment of its path
                    // against this device's name. It stays null when none matches, and that case
                    // is checked after all valves reply.
                    m_MyDetector =
                        total.Detectors.FirstOrDefault(
                            d => d.DevicePath.Split(new[] {'.'}).Last().Equals(m_MainDevice.Device.Name));

                    // With no valves, nothing is requested and the autosampler check never runs.
                    if (!total.Valves.Any())
                    {
                        DoneWithTimedUpdate();
                        return;
                    }

                    var instrumentName = m_DriverInfo.DDK.GetInstrumentName(m_Instrument);
                    m_ValvePositions =
                        new Dictionary<IValve, string>(total.Valves.Count());

                    m_PendingCallbacks = 0;
                    // Request all valves on this instrument
                    foreach (var valve in total.Valves)
                    {
                        // "???" marks a valve whose position has not arrived yet. The valve
                        // callback waits until no such mark remains.
                        m_ValvePositions[valve] = "???";
                        var devName = valve.DevicePath.Split(new[] {'.'}).Last();
                        // The counter is raised before the request is issued, so a reply cannot
                        // count down a request that is not yet counted.
                        m_PendingCallbacks ++;

                        m_DriverInfo.DDK.RequestPropertyValue(instrumentName, devName, valve.PropertyName,
                            CallbackValvePosition);
                        m_DriverInfo.DumpWithTime("FluidicModel requested valve position of {0}.{1}", devName,
                            valve.PropertyName);
                    }
                }
                catch (Exception)
                {
                    m_Analyzer = null; m_MyDetector = null; m_ValvePositions = null;
                    DoneWithTimedUpdate();
                }
            }
        }

        /// <summary>
        /// Callback for the requested device's valve positions.
        /// </summary>
        private void CallbackValvePosition(RequestPropertyValueArgs args)
        {
            m_PendingCallbacks--;

            lock (m_Lock)
            {
                if (args == null)
                {
                    DoneWithTimedUpdate();
                    return; // nothing to do
                }

                // An unusable reply ends the update at once, without waiting for other outstanding
                // valve replies.
                if (!args.Found)
                {
                    DoneWithTimedUpdate();
                    return; // nothing found, ignore
                }

                if (String.IsNullOrEmpty(args.Value))
                {
                    DoneWithTimedUpdate();
                    return; // no data, ignore
                }

                try
                {
                    // find which valve replied
                    var valve = m_Analyzer.Description.Valves.FirstOrDefault(
                        valve1 =>
                            valve1.DevicePath.Split(new[] { '.' }).Last() == args.DeviceName
                            &&
                            valve1.PropertyName == args.PropertyName
                        );

                    // A reply that matches no known valve still counts down m_PendingCallbacks but
                    // fills in no position.
                    if (valve != null)
                    {
                        m_Analyzer.SetValvePosition(valve, args.Value);

                        m_ValvePositions[valve] = args.Value;
                    }

                    // If there are still unknown valve position then keep on waiting
                    if (m_ValvePositions.ContainsValue("???"))
                    {
                        // When replies are still outstanding, the update keeps waiting. When none
                        // are outstanding but positions are still unknown, the update ends without
                        // the autosampler check.
                        if (m_PendingCallbacks > 0)
                        {
                            return;
                        }

                        DoneWithTimedUpdate();
                        return;
                    }
                    // else go on

                    if (m_MyDetector == null)
                    {
                        DoneWithTimedUpdate();
                        return;
                    }

                    // If all valve positions are known, find out if there is an autosampler injection valve on my path
                    var injectValve =
                        m_Analyzer.Description.Valves.Where(v => v.Name.Equals("InjectValve"))
                            .FirstOrDefault(
                                valve => m_Analyzer.HasPathBetween(
                                    valve.Ports.First(p => p.Name.Equals("2")),
                                    m_MyDetector.InPort));

                    // This is the first valve named "InjectValve" whose port "2" has a flow path
                    // to this detector's inlet under the positions just set. A valve without a
                    // port "2" makes First throw, and the catch below handles it.
                    if (injectValve != null)
                    {
                        var name = m_DriverInfo.DDK.GetInstrumentName(m_Instrument);
                        // The module to ask here is the first dot-separated segment, not the last
                        // one used for valve replies.
                        var dev = injectValve.DevicePath.Split(new[] { '.' }).First();

                        // Ask the injection valve the model number of the autosampler module...
                        m_DriverInfo.DDK.RequestPropertyValue(name, dev, "ModelNo", CallbackModelNo);
                    }
                    else
                    {
                        DoneWithTimedUpdate();
                    }
                }
                catch (Exception)
                {
                    m_Analyzer = null; m_MyDetector = null; m_ValvePositions = null;
                    DoneWithTimedUpdate();
                }
            }
        }

        /// <summary>
        /// This runs without m_Lock. DualAutosamplerDetected is only ever set to true here, so once
        /// set it stays set.
        /// </summary>
        private void CallbackModelNo(RequestPropertyValueArgs args)
        {
            if (args == null)
            {
                DoneWithTimedUpdate();
                return; // nothing to do
            }

            if (!args.Found)
            {
                DoneWithTimedUpdate();
                return; // nothing found, ignore
            }

            if (String.IsNullOrEmpty(args.Value))
            {
                DoneWithTimedUpdate();
                return; // no data, ignore
            }

            if (args.Value == "VH-A40-A" /* autosampler */
                || args.Value == "VF-A40-A" /* dual autosampler */
                )
            {
                DualAutosamplerDetected = true;
            }
            DoneWithTimedUpdate();
        }

        /// <summary>
        /// This method is called by the internal refresh timer to update the fluidics.
        /// </summary>
        private void TimedUpdate(object stateInfo)
        {
            // While disconnected, no request is made and m_UpdateRunning is left unchanged.
            if (!m_MainDevice.Connected)
                return;

            if (m_UpdateRunning)
            {
                return; // skip this timed execution, we are still pending something
            }

            m_UpdateRunning = true;

            String instrumentName = m_DriverInfo.DDK.GetInstrumentName(m_Instrument);
            m_DriverInfo.DDK.RequestPropertyValue(instrumentName, "System", "TotalFluidics", CallbackTotalFluidics);
            m_DriverInfo.DumpWithTime("Fluidics requested");
        }

        /// <summary>
        /// Turn off the timer
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Only the timer is released. The field is nulled, so a repeated Dispose does nothing.
            if (m_UpdateTimer != null)
            {
                m_UpdateTimer.Dispose();
                m_UpdateTimer = null;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary> Driver information. </summary>
        private readonly IDriverInfo m_DriverInfo;

        /// <summary> The driver. </summary>
        private readonly MainDevice m_MainDevice;

        /// <summary> The instrument. </summary>
        private readonly InstrumentID m_Instrument;

        /// <summary>
        /// Needed as we are likely to update the xml text from
        /// a callback function, which runs on another thread than the disposer.
        /// </summary>
        private readonly object m_Lock;

        /// <summary>
        /// True = an update request is in progress
        /// </summary>
        private bool m_UpdateRunning;

        /// <summary> XML of total fluidics. </summary>
        private string m_TotalFluidicsXml;

        /// <summary>
        /// The analyzer.
        /// </summary>
        private FluidicsAnalyzer m_Analyzer;

        /// <summary>
        /// The (monitoring) detector to which this model applies.
        /// </summary>
        private IDetector m_MyDetector;

        /// <summary>
        /// The last known position of each valve.
        /// </summary>
        private Dictionary<IValve, string> m_ValvePositions;

        /// <summary>
        /// Updates that are running.
        /// </summary>
        private int m_PendingCallbacks;

        private System.Threading.Timer m_UpdateTimer;
        private int msticksStart;
    }
}
