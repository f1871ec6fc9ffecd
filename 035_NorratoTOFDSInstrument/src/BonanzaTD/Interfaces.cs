/*
 * Contracts between the instrument code and its hosts: settings read and written by section and
 * name, callbacks a formula uses to read values and steer a running sample sequence, the data a
 * method editor exposes, and the control surface of the method engine wrapper. The interfaces hold
 * no state themselves; implementers supply it.
 */
namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    using System.Collections.Generic;
    using System.Xml;

    public interface IConfigurationProvider
    {
        string GetAllSettings();
        string GetSetting(string sSection, string sSetting, bool bExpand);
        void LogMessage(string sMsg);
        void SetSetting(string sSection, string sName, string sType, string sValue);
        /// <summary>
        /// Takes a whole XmlNodeList, so settings arrive as a batch, unlike the single value
        /// SetSetting writes.
        /// </summary>
        void UpdateSettings(XmlNodeList xmlNewSettings);
    }

    /// <summary>
    /// Members split into readers that return strings or a bool, and void calls that take a state
    /// name or error text.
    /// </summary>
    public interface IFormulaValueProvider
    {
        void ApplyState(string sState);
        void AuditMessage(string sState);
        void EndSequence(string sError);
        string FindVial(string sContainer, string sIndex);
        string GetINIFileValue(string sINIFile, string sINISection, string sINIField);
        string GetSampleId();
        string GetVariableValue(string sVarName);
        bool IsOptionInstalled(string sOption);
        void JumpToState(string sState);
        void NextSample(string sError);
        void NextState();
        void PauseSample(string sError);
        string QueryUser(string sCaption, string sPrompt, string sButtons, string sFields);
        void RestartSample();
        void SetVariable(string sVarName, string sVarValue);
        void TagCommands(string sState);
        void Warning(string sError);
    }
    
    public interface IMethodEditor
    {
        List<TriggerDefinition> AllTriggers { get; }
        BonanzaConfiguration Configuration { get; }
        List<string> InputEvents { get; }
        List<string> OutputEvents { get; }
        List<string> ParameterNames { get; }
        XmlNode CurrentState { get; }
        /// <summary>
        /// objKey is typed as object, so the interface places no constraint on what identifies the
        /// saved item.
        /// </summary>
        void SaveFormula(object objKey, string sFormula);
        void SaveTriggers(object objKey, List<TriggerDefinition> listTriggers);
    }

    public interface IMethodEngineWrapper
    {
        void AddSample(string sXML);
        void ApplyStandbyState(bool _fallback);
        bool ConnectionComplete { get; }
        /// <summary>
        /// Takes a map of named fields as objects, unlike CreateSysInfoFile, which takes only a
        /// message and an error flag.
        /// </summary>
        string CreateMiSysInfoFileSysInfo(Dictionary<string, object> mapFields, string sMessage, bool bErrorEvent, bool bCreateFile);
        string CreateSysInfoFile(string _message, bool _error, bool bCreateFile);
        ConfigurationErrorData ConfigurationErrors { get; }
        BonanzaConfiguration CurrentConfig { get; }
        string DirectExecute(string sDevice, string sCommand, bool bSet);
        /// <summary>
        /// Works like DirectExecute but also returns a numeric result code through the ref
        /// parameter, so callers must pass an initialized int.
        /// </summary>
        string DirectExecuteEx(string sDevice, string sCommand, bool bSet, ref int dwResCode);
        bool DirectControl { get; set; }
        void DiagnosticState(string sState, DiagnosticCommand dcType, bool _update);
        int EvaluateExpression(string sExpr);

        event MethodEngineEventHandler EquipmentUpdate;
        
        void FlashFirmware(string sDevice, string sFile);

        event FirmwareEventHandler FirmwareUpdateEvent;

        bool IsOpen { get; }
        void PauseCalibrationCheck(bool _pauseCalibrationCheck);
        void ReconfigureSystem();
        void ResetLastUpdateTime();
        void StandbySettingsChanged();
        void StopSequence();

        event StatusUpdateEventHandler StatusUpdate;
        
        string StatusMessage { get; }
        void TransmitEquipmentStatus();
        void Close();
    }
}
