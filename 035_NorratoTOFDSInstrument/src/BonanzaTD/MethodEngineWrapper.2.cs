using System;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class MethodEngineWrapper
    {
        /// <summary>
        /// An audit line from the engine: "Error" lines become ErrorMessage, "OverlapAS" lines
        /// (data "1" on, else off) become OverlapAS, all others AuditMessage with the name, value
        /// and end-of-sequence flag. Each is relayed to proxies too.
        /// </summary>
        private void OnAuditEvent(object sender, string sCmd, string sData, int endSequence)
        {
            Tracer.FunctionPrologue();
            try
            {
                if (string.Compare(sCmd, "Error", true) == 0)
                {
                    AuditMessageEventArgs args = new AuditMessageEventArgs(string.Empty, sCmd, sData, endSequence);
                    m_sLastInstError = sData;
                    RaiseErrorMessage(this, args);
                    InvokeFireEvent("ErrorMessage", new object[] { args });
                }
                else if (string.Compare(sCmd, "OverlapAS", true) == 0)
                {
                    OverlapASEventArgs args = new OverlapASEventArgs(sData == "1");
                    m_bOverlappedSignalled = args.OverlapOn;
                    RaiseOverlapAS(this, args);
                    InvokeFireEvent("OverlapAS", new object[] { args });
                }
                else
                {
                    AuditMessageEventArgs args = new AuditMessageEventArgs(string.Empty, sCmd, sData, endSequence);
                    RaiseAuditMessage(this, args);
                    InvokeFireEvent("AuditMessage", new object[] { args });
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }
    }
}
