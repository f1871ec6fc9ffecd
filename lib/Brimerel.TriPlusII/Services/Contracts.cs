using System;
using System.Collections.Generic;
using System.Net;
using System.ServiceModel;

using Brimerel.GCMS.Services;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Definitions;
using Brimerel.TriPlusII.Response;
using Ctc.Palplus.Integration.Driver.Modules;

namespace Brimerel.TriPlusII.Services
{
    /// <summary>
    /// Contract of the TriPlus II virtual-instrument service: the sequence calls of the data system's
    /// TriPlus II client, the virtual terminal and the configuration pages.
    /// </summary>
    [ServiceContract(Namespace = "Brimerel.TriPlusII.Services")]
    public interface ITriPlusIIVirtualInstrument
    {
        [OperationContract] bool PrepareForRun2(string rawFileName, string methodFileName, SequenceInfo sequenceInfo, int sampleRow, StartMode startMode, string vial, double injectionVolume, RunFlags flags);
        [OperationContract] string PrepareForRun3(byte[] methodDataInfo, SequenceInfo sequenceInfo, int sampleRow, string vial, double injectionVolume, bool resetSequence, ref int overlappedSamples, bool doInject);
        [OperationContract] bool CheckAvailability(string strAddress, int port, string gcName);
        [OperationContract] bool IsSameModelConnected(string strAddress, int port, string gcName);
        [OperationContract] bool IsConnected();
        [OperationContract] bool IsLogicalConnected();
        [OperationContract] bool Inject(ref bool lockError);
        [OperationContract] bool IsStatusMonitorConnected();
        [OperationContract] void SetStatusMonitorConnected(bool value);
        [OperationContract] bool IsVirtualTerminalConnected();
        [OperationContract] bool SetVirtualTerminalConnected(bool value);
        [OperationContract] bool LockOperation();
        [OperationContract] bool UnlockOperation();
        [OperationContract] bool CheckLockOperation();
        [OperationContract] bool DownloadMethod(string methodName, IDictionary<string, DataValue> methodParameters, string methodScript);
        [OperationContract] void AddMethodScript(string methodName, string methodScript);
        [OperationContract] string ValidateMethod2(string methodName, IDictionary<string, DataValue> methodParameters, string methodScript);
        [OperationContract] string ValidateMethodForRun(string methodName, IDictionary<string, DataValue> methodParameters, string methodScript);
        [OperationContract] string GetModules();
        [OperationContract] bool DoCommand(int ID, MessageData parameters);
        [OperationContract] bool SendOnOffCommand(int OnOff, int agitatorStatus, int syringStatus, int ActuatorStatus);
        [OperationContract] string GetModuleConfiguration2();
        [OperationContract] void SetModuleConfiguration2(string xmlString);
        [OperationContract] byte[] GetModuleConfiguration();
        [OperationContract] void SetModuleConfiguration(byte[] value);
        [OperationContract] byte[] GetClientConfiguration();
        [OperationContract] byte[] GetSchedulerControlCollectorDataPackage();
        [OperationContract] byte[] GetSyringeConfiguration();
        [OperationContract] void SetSyringeConfiguration(byte[] value, string userName);
        [OperationContract] IEnumerable<string> GetMethodNames();
        [OperationContract] bool StartOfflineRun(String methodName, IDictionary<String, DataValue> methodParameters, IDictionary<String, DataValue> sampleParameters, String methodScript, String[] vials, bool isGetResult, int repetition);
        [OperationContract] bool StartRunWithVials(int firstVial, int lastVial, int repetition);
        [OperationContract] bool RunFinish(ref string errMsg, ref SampleResultInfo[] retrieveResults);
        [OperationContract] bool IsBarcodeAvailable();
        [OperationContract] bool IsBarcodeDisable();
        [OperationContract] double GetInjectionVolume();
        [OperationContract] bool IsOverlappedMethod(string methodName);
        [OperationContract] bool IsRunningXcaliburSequence();
        [OperationContract] bool IsHasSampleIndexParameter(string scriptName, string methodScript);
        [OperationContract] bool GetBarcode(string vial, ref SampleResultInfo barcode);
        [OperationContract] bool GetBarcode2(int vial, ref SampleResultInfo barcode);
        [OperationContract] bool GetVialStrings(int firstVial, int lastVial, ref List<string> vialList);
        [OperationContract] bool StartReadBarcode(string vial);
        [OperationContract] void SetConfiguration(TriPlusIIConfigurationData value);
        [OperationContract] uint ValidateVial(string strVial, string strTrayName, bool bAcquisition);
        [OperationContract] uint GetNextVial(ref string strNextVial, string strCurrentVial, string strTrayName);
        [OperationContract] IDictionary<string, TriPlusIIParameterDefinition> ReadMethodScript(string methodName, string fileName, ref string cycleName, ref string methodDescription);
        [OperationContract] byte[] ReadMethodEditorData(string methodName, string fileName, ref string cycleName, ref string methodDescription);
        [OperationContract] string GetRouterServiceAddress(List<IPAddress> ipAddressList);
        [OperationContract] TriPlusIIStatusData GetInstStatus();
        [OperationContract] IEnumerable<string> GetTrayContainerNames();
        [OperationContract] IEnumerable<ITray> GetTraysForContainerName(string trayContainerName);
        [OperationContract] IModule GetAgitatorModule();
        [OperationContract] VirInstStatus2 GetStatus2();
        [OperationContract] void GetMinMaxVial(ref int min, ref int max);
        [OperationContract] void AddClientMonitor(String name, eMonitorType type);
        [OperationContract] void RemoveClientMonitor(String name, eMonitorType type);
        [OperationContract] void SetClientAlive(String name);
    }

    /// <summary>
    /// Contract of the TriPlus II status service read by status displays.
    /// </summary>
    [ServiceContract(Namespace = "Brimerel.TriPlusII.Services")]
    public interface ITriPlusIIStatusService
    {
        [OperationContract]
        TriPlusIIStatusData GetStatus();
    }

    /// <summary>
    /// Status the services report to their clients (both contracts return it).
    /// </summary>
    public class TriPlusIIStatusData
    {
        public string DeviceName { get; set; }
        public string FirmwareVersion { get; set; }
        public string HardwareVersion { get; set; }
        public string StatusMessage { get; set; }
        public string LastError { get; set; }
        public bool IsAlive { get; set; }
        public VirInstStatus VirInstStatus { get; set; }
        public bool IsNotInSequenceRun { get; set; }
        public bool IsPreviousSampleInjected { get; set; }
        public bool IsPreviousSampleDone { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsHasErrorInSequenceRun { get; set; }
        public bool IsRunningBatch { get; set; }
    }
}
