/*
 * Delegate signatures for instrument events. Most pass a sender and an event-args object, while
 * the method engine ones pass command and data strings.
 */
namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public delegate void AuditMessageEventHandler(object sender, AuditMessageEventArgs e);
    public delegate void DPDValueChangedEventHandler(object sender, DPDValueChangedEventArgs args);
    public delegate void EditFormulaEventHandler(object _sender, EditFormulaEventArgs _e);
    /// <summary>
    /// This is the only delegate with a return value. When several handlers are attached, invoking
    /// it returns the last handler's string.
    /// </summary>
    public delegate string MethodEngineAltVariableValueEventHandler(object _sender, string _command);
    public delegate void MethodEngineEventHandler(object _sender, string _command, string _data);
    public delegate void MethodEngineEventHandlerExtra(object _sender, string _command, string _data, int _endSequence);
    public delegate void OverlapASEventHandler(object sender, OverlapASEventArgs e);
    public delegate void StatusUpdateEventHandler(object sender, StatusUpdateEventArgs e);
    public delegate void TagCommandsEventHandler(object sender, TagCommandsEventArgs e);
}
