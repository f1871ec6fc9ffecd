using System;
using System.Runtime.InteropServices;
using BonanzaTDSimulator;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    /// <summary>
    /// The native engine's communications proxy (UDP to the TD); not present. The engine object
    /// below is the handle of the simulated engine that stands in for the native one.
    /// </summary>
    internal struct CUDPCommsProxy
    {
    }

    internal struct CMethodEngine
    {
        /// <summary>GCHandle of the SimulatedTD behind this engine.</summary>
        public IntPtr Engine;
    }

    /// <summary>
    /// The native half of the method engine. The native TD method engine could not be had; its
    /// calls go to the simulated engine (stubs/BonanzaTDSimulator), whose events come back
    /// through the same raise_* plumbing the native callbacks used.
    /// </summary>
    public partial class MethodEngine
    {
        private SimulatedTD m_engine;

        /// <summary>The simulated TD behind this engine, null until opened.</summary>
        public SimulatedTD Simulator { get { return m_engine; } }

        /// <summary>The engine every MethodEngine opens on, so a host or test can watch it.</summary>
        public static Func<SimulatedTD> EngineFactory = () => new SimulatedTD();

        public unsafe void Open(string sConfig, string sBasePath)
        {
            lock (lockObj)
            {
                mreClosed.Reset();
                m_engine = EngineFactory();
                m_engine.QueueEvent += (c, d) => raise_QueueEvent(this, c, d);
                m_engine.MethodEvent += (c, d) => raise_MethodEvent(this, c, d);
                m_engine.EquipmentEvent += (c, d) => raise_EquipmentEvent(this, c, d);
                m_engine.AuditEvent += (c, d, e) => raise_AuditEvent(this, c, d, e);
                m_engine.TagCommandsEvent += (c, d) => raise_TagCommandsEvent(this, c, d);
                m_engine.TraceEvent += (c, d) => raise_TraceEvent(this, c, d);
                m_engine.FirmwareEvent += (d, r) => raise_FirmwareEvent(this, d, r.ToString());
                m_engine.AltVariableValue = c => raise_AltVariableValueEvent(this, c);
                pMethodEngine = (CMethodEngine*)Marshal.AllocHGlobal(sizeof(CMethodEngine)).ToPointer();
                pMethodEngine->Engine = GCHandle.ToIntPtr(GCHandle.Alloc(m_engine));
                m_engine.Open(sConfig, sBasePath);
            }
        }

        public unsafe void Close()
        {
            mreClosed.Set();
            lock (lockObj)
            {
                if (m_engine != null)
                    m_engine.Close();
                if (pMethodEngine != null)
                {
                    GCHandle.FromIntPtr(pMethodEngine->Engine).Free();
                    Marshal.FreeHGlobal(new IntPtr(pMethodEngine));
                    pMethodEngine = null;
                }
            }
        }

        public void SignalProxy(string sName, string sValue) { if (m_engine != null) m_engine.SignalProxy(sName, sValue); }
        public void reconfigure(string sConfig) { if (m_engine != null) m_engine.Reconfigure(sConfig); }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isSimulated() { return m_engine != null && m_engine.IsSimulated; }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool addSample(string sBasePath, string sXML, Guid methodId)
        {
            RunningMethodID = methodId;
            return m_engine != null && m_engine.AddSample(sBasePath, sXML, methodId);
        }

        public int directExecute(string sDevice, string sCommand, [MarshalAs(UnmanagedType.U1)] bool bSet, [MarshalAs(UnmanagedType.U1)] bool bNoStandby, ref string sRes)
        {
            if (m_engine == null)
                return -10;
            return m_engine.DirectExecute(sDevice, sCommand, bSet, bNoStandby, ref sRes);
        }

        public void directControl(string sName, [MarshalAs(UnmanagedType.U1)] bool bOn) { if (m_engine != null) m_engine.DirectControl(sName, bOn); }

        public void diagnosticStatePeltier(string sState, DiagnosticCommand dcType, [MarshalAs(UnmanagedType.U1)] bool _update, [MarshalAs(UnmanagedType.U1)] bool _peltier)
        {
            if (m_engine != null)
                m_engine.DiagnosticState(sState, (int)dcType, _update, _peltier);
        }

        public int evaluateExpression(string sExpr) { return m_engine == null ? 0 : m_engine.EvaluateExpression(sExpr); }
        public void externalReady(string sReady) { if (m_engine != null) m_engine.ExternalReady(sReady); }
        public void flashFirmware(string sDevice, string sFile) { if (m_engine != null) m_engine.FlashFirmware(sDevice, sFile); }
        public string getAllSettings() { return m_engine == null ? string.Empty : m_engine.GetAllSettings(); }
        public void updateSettings(string sXML) { if (m_engine != null) m_engine.UpdateSettings(sXML); }
        public void pauseSample() { if (m_engine != null) m_engine.PauseSample(); }
        public void resumeSample() { if (m_engine != null) m_engine.ResumeSample(); }
        public void removeSample(int iId) { if (m_engine != null) m_engine.RemoveSample(iId); }
        public void stopSequence() { if (m_engine != null) m_engine.StopSequence(); }
        public void resetVariables() { if (m_engine != null) m_engine.ResetVariables(); }
        public void transmitCurrentConfig() { if (m_engine != null) m_engine.TransmitCurrentConfig(); }
        public void transmitEquipmentId() { if (m_engine != null) m_engine.TransmitEquipmentId(); }
        public void transmitEquipmentStatus() { if (m_engine != null) m_engine.TransmitEquipmentStatus(); }
        public void updateLogSettings(string sPath, [MarshalAs(UnmanagedType.U1)] bool bSample, [MarshalAs(UnmanagedType.U1)] bool bInstrument) { if (m_engine != null) m_engine.UpdateLogSettings(sPath, bSample, bInstrument); }
        public void updateSchedule() { if (m_engine != null) m_engine.UpdateSchedule(); }
    }
}
