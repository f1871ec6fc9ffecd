// Stand-in for the DDK V2 method-transfer API (namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer):
// declarations the editor implementation (017) compiles against; they stay plain until a plug-in's
// method-transfer job reaches them.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.DataBlocks;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer
{
    public interface ITransferPlugInInfo : IEditorPlugInInfo
    {
        IMethodTransferInfo MethodTransferInfo { get; }
    }

    public interface IMethodTransferInfo
    {
        event EventHandler<QueryTranslationCapabilitiesEventArgs> OnQueryTranslationCapabilities;
        event EventHandler<QueryTargetDeviceEventArgs> OnQueryTargetDevice;
        event EventHandler<TranslateSymbolEventArgs> OnTranslateSymbol;
        event EventHandler<CreateDevicePageEventArgs> OnCreateDevicePage;
        event EventHandler<CollectActionsAndMessagesEventArgs> OnCollectActionsAndMessages;
        event EventHandler<ExecuteActionEventArgs> OnExecuteTransferAction;
        event EventHandler<QueryResolveDataBlockEventArgs> OnQueryResolveDataBlock;
        event EventHandler<ResolveDataBlockEventArgs> OnResolveDataBlock;
    }

    public interface IMethodTransferAction
    {
        string Description { get; }
    }

    public interface IMethodTransferActionCollection : IList<IMethodTransferAction>
    {
        void AddAction(IMethodTransferAction action);
        void RemoveAction(IMethodTransferAction action);
        void RemoveAll();
        void AddPropertyStepAction(INumericProperty property, double? value, string description = null);
        void AddPropertyStepAction(string stageName, MethodTime time, INumericProperty property, double? value, string description = null);
        void AddPropertyStepAction(IStringProperty property, string value, string description = null);
        void AddPropertyStepAction(string stageName, MethodTime time, IStringProperty property, string value, string description = null);
    }

    public interface IMethodTransferMessageCollection
    {
        void Clear();
        void AddMessage(AuditLevel auditLevel, string message);
    }

    public interface IDeviceNameMappingAccess
    {
        string DefaultTargetDevicePath(string sourceDevicePath);
        IDevice DefaultTargetDevice(string sourceDevicePath);
    }

    public interface IMethodTransferPage : IDeviceNameMappingAccess
    {
        string Title { get; set; }
        string Description { get; set; }
        bool Visible { get; set; }
        IMethodTransferActionCollection StoredActions { get; }
        IMethodTransferMessageCollection Messages { get; }
        event EventHandler PageEnterEvent;
        event EventHandler<PageLeaveArgs> PageLeaveEvent;
        event EventHandler<PageValidationArgs> PageValidationEvent;
    }

    public interface IInitTransferDevicePage
    {
        void Initialize(IMethodTransferPage page, ISymbol plugInSymbol, IEditMethod editMethod, ISymbol sourceSymbol);
    }

    public class PageLeaveArgs : EventArgs
    {
        public PageLeaveArgs(PageEventContext context) { Context = context; }
        public PageEventContext Context { get; private set; }
    }

    public class PageValidationArgs : EventArgs
    {
        public PageValidationArgs(PageEventContext context) { Context = context; }
        public PageEventContext Context { get; private set; }
        public bool Failed { get; private set; }
        public string ErrorMessage { get; private set; }
        public Control Control { get; private set; }

        public void Fail(string errorMessage, Control control = null)
        {
            Failed = true;
            ErrorMessage = errorMessage;
            Control = control;
        }
    }

    /// <summary>
    /// 017 hands the capability to the host by name (None, Download, Upload); the names the plug-ins use
    /// carry the value of the member they mean: a target that takes the source's method translates it in
    /// (Download), Blocked and Unavailable take nothing (None).
    /// </summary>
    public enum TranslationCapability
    {
        None, Download, Upload,
        Translate = Download, PartlyTranslate = Download, Full = Download, Partial = Download,
        Blocked = None, Unavailable = None,
        NotSupported = None, TranslateSymbolsWithCustomPage = Download,
        Supported = Download,
    }

    /// <summary>
    /// 017 hands the match level to the host by name; the plug-ins' names carry the value of the member
    /// they mean: exact and perfect are PerfectMatch, one step GoodMatch, two steps (or the same series,
    /// model or a suggested type) LimitedMatch, the rest NoMatch.
    /// </summary>
    public enum ModuleMatchLevel
    {
        NoMatch, LimitedMatch, GoodMatch, PerfectMatch,
        ExactMatch = PerfectMatch, Perfect = PerfectMatch, OneStepMatch = GoodMatch, TwoStepMatch = LimitedMatch,
        Series = GoodMatch, Model = PerfectMatch, SameTypeSuggested = LimitedMatch,
        DoesNotMatch = NoMatch, None = NoMatch, Unavailable = NoMatch,
        Full = PerfectMatch, TypeNameID = GoodMatch,
        Medium = GoodMatch,
    }
    public enum PlugInResolvingCapability { None, Limited, Full }

    public class QueryTranslationCapabilitiesEventArgs : EventArgs
    {
        public QueryTranslationCapabilitiesEventArgs(string sourceDriverID) { SourceDriverID = sourceDriverID; }
        public string SourceDriverID { get; private set; }
        public TranslationCapability Result { get; set; }
    }

    public class QueryTargetDeviceEventArgs : EventArgs
    {
        public QueryTargetDeviceEventArgs(string sourceDriverID, IDevice sourceDevice, IEditMethod editMethod, string targetParentDevicePath)
        {
            SourceDriverID = sourceDriverID;
            SourceDevice = sourceDevice;
            EditMethod = editMethod;
            TargetParentDevicePath = targetParentDevicePath;
            MatchingTargetDevicePaths = new List<string>();
        }

        public string SourceDriverID { get; private set; }
        public IDevice SourceDevice { get; private set; }
        public IEditMethod EditMethod { get; private set; }
        public string TargetParentDevicePath { get; private set; }
        public ModuleMatchLevel MatchLevel { get; set; }
        /// <summary>The target device the source device goes to (empty: none of them by default).</summary>
        public string DefaultTargetDevicePath { get; set; }
        public IList<string> MatchingTargetDevicePaths { get; private set; }
        public string IncompatibilityWarning { get; set; }
    }

    public class TranslateSymbolEventArgs : EventArgs
    {
        private string m_TargetSymbolPath;

        public TranslateSymbolEventArgs(string sourceDriverID, ISymbol sourceSymbol, string mappedTargetDevicePath)
        {
            SourceDriverID = sourceDriverID;
            SourceSymbol = sourceSymbol;
            MappedTargetDevicePath = mappedTargetDevicePath;
        }

        public string SourceDriverID { get; private set; }
        public ISymbol SourceSymbol { get; private set; }
        public string MappedTargetDevicePath { get; private set; }
        public bool TargetPathSet { get; private set; }

        public string TargetSymbolPath
        {
            get { return m_TargetSymbolPath; }
            set { m_TargetSymbolPath = value; TargetPathSet = true; }
        }
    }

    public class CreateDevicePageEventArgs : EventArgs
    {
        public CreateDevicePageEventArgs(string sourceDriverID) { SourceDriverID = sourceDriverID; }
        public string SourceDriverID { get; private set; }
        public object PageControl { get; set; }
        public TransferPageOrder PageOrder { get; set; }
    }

    /// <summary>
    /// The place of a transfer page: the plug-ins give a wizard page order, 017 hands the host its
    /// number.
    /// </summary>
    public struct TransferPageOrder
    {
        private readonly int m_Order;

        private TransferPageOrder(int order)
        {
            m_Order = order;
        }

        public static implicit operator TransferPageOrder(WizardPageOrder order) { return new TransferPageOrder((int)order); }
        public static implicit operator int(TransferPageOrder order) { return order.m_Order; }
        public override string ToString() { return ((WizardPageOrder)m_Order).ToString(); }
    }

    public class CollectActionsAndMessagesEventArgs : EventArgs
    {
        public CollectActionsAndMessagesEventArgs(string sourceDriverID, IDevice sourceDevice, IEditMethod editMethod,
            IDeviceNameMappingAccess deviceNameMapping, IMethodTransferActionCollection storedActions, IMethodTransferMessageCollection messages)
        {
            SourceDriverID = sourceDriverID;
            SourceDevice = sourceDevice;
            EditMethod = editMethod;
            DeviceNameMapping = deviceNameMapping;
            StoredActions = storedActions;
            Messages = messages;
        }

        public string SourceDriverID { get; private set; }
        public IDevice SourceDevice { get; private set; }
        public IEditMethod EditMethod { get; private set; }
        public IDeviceNameMappingAccess DeviceNameMapping { get; private set; }
        public IMethodTransferActionCollection StoredActions { get; private set; }
        public IMethodTransferMessageCollection Messages { get; private set; }
    }

    public class ExecuteActionEventArgs : EventArgs
    {
        public ExecuteActionEventArgs(IMethodTransferAction action, IEditorComponent component)
        {
            Action = action;
            Component = component;
        }

        public IMethodTransferAction Action { get; private set; }
        public IEditorComponent Component { get; private set; }
        public bool Failed { get; set; }
        public string Error { get; set; }
    }

    public class QueryResolveDataBlockEventArgs : EventArgs
    {
        public QueryResolveDataBlockEventArgs(IPlugInDataBlock dataBlock) { DataBlock = dataBlock; }
        public IPlugInDataBlock DataBlock { get; private set; }
        public PlugInResolvingCapability QueryResolveDataBlockResult { get; set; }
    }

    public class ResolveDataBlockEventArgs : EventArgs
    {
        public ResolveDataBlockEventArgs(IPlugInDataBlock dataBlock) { DataBlock = dataBlock; }
        public IPlugInDataBlock DataBlock { get; private set; }
        public string ErrorMessage { get; set; }
        public bool Succeeded { get; set; }
    }
}
