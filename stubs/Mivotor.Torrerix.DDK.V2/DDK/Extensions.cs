// Stand-in for the DDK V2 editor API extensions (namespaces
// Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions, .DataBlocks, .Extensions.CommonPlugInData,
// .Extensions.Rules): the later additions to the editor API that the editor (017) implements.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.XPath;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.DataBlocks;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions
{
    public interface IEditMethodExtensions : IEditMethod
    {
        IMethodRuntimeEditor RuntimeEditor { get; }
        void CleanupEmptyTimeStepsInStage(IStage stage);
        CommonPlugInData.ICommonPlugInData CommonPlugInData { get; }
        IEditMethodInfo EditMethodInfo { get; }
        string GetDDKHostLocation();
        Uri ParentLocation { get; }
        IXPathNavigable GetSymbolTableRootXml();
        IFluidicsInformation FluidicsInformation { get; }
    }

    public interface IEditorPlugInExtensions : IEditorPlugIn
    {
        CommonPlugInData.ICommonPlugInData PlugInData { get; }
    }

    public interface IEditorPlugInInfo
    {
        string DriverID { get; }
        ISymbol Symbol { get; }
        InstrumentMethodEditor.IMethodData MethodData { get; }
        IPlugInData PlugInData { get; }
    }

    /// <summary>The method data of IEditorPlugInInfo under its extension name.</summary>
    public interface IMethodData : InstrumentMethodEditor.IMethodData
    {
    }

    public interface IFluidicsInformation
    {
        bool HasConnection(IDevice fromDevice, IDevice toDevice);
    }

    public interface IInjectorDeviceCollectionExtensions : IInjectorDeviceCollection
    {
        int SelectedInjectorIndex { get; set; }
        IInjectorDevice SelectedInjector { get; }
        void SetSelectedInjector(IInjectorDevice injector);
        event EventHandler<InjectorSelectionChangeArgs> OnApplyInjectorSelection;
    }

    public interface IChannelDescriptionExtensions : IChannelDescription
    {
        IChannelEditor GetChannelEditor();
        event EventHandler OnChannelEditorCreated;
    }

    public interface ITimeStepExtensions : ITimeStep
    {
        void AddIfBlock(string conditionExpression, IEnumerable<ISymbolStep> ifSteps, IEnumerable<ISymbolStep> elseSteps);
        void InsertIfBlock(int index, string conditionExpression, IEnumerable<ISymbolStep> ifSteps, IEnumerable<ISymbolStep> elseSteps);
        void AddWhileBlock(string conditionExpression, IEnumerable<ISymbolStep> steps);
    }

    public interface IMethodRuntimeEditor : IDisposable
    {
        event EventHandler MinimumRunTimeChanged;
        MethodTime MinimumRunTime { get; }
        MethodTime CurrentRunTime { get; set; }
        bool AllowRemoveExistingTimeSteps { get; set; }
    }

    public interface IMethodVisualization
    {
        IGradientPlot CreateGradientPlot(bool hasZoomControllers);
        IGradientPlot CreatePumpGradientPlot(IPumpDescription pumpDescription);
    }

    public interface ITorrerixTypes
    {
        INumericSymbolValue CreateNumericSymbolValue(ITypeNumeric typeNumeric, bool allowNullValue);
        ITypeNumeric CreateNumericType(IRange<double> range, int digits, string unit, IEnumerable<KeyValuePair<string, double>> discreteValues);
        ITypeNumeric CreateNumericType(double minimum, double maximum, int digits, string unit, IEnumerable<KeyValuePair<string, double>> discreteValues);
        IStringSymbolValue CreateStringSymbolValue(ITypeString typeString, bool allowNullValue);
        ITypeString CreateStringType(IEnumerable<KeyValuePair<string, string>> discreteValues);
        ITypeString CreateStringType();
        IRange<double> CreateRange(double minimum, double maximum);
    }

    public interface IPageHelpSupport
    {
        Mivotor.Torrerix.Help.HelpTopicId TopicId { get; set; }
    }

    public interface IWizardPageCollectionExtensions : IWizardPageCollection
    {
        void Add(IPage page, SystemWizardPageOrder order);
    }

    /// <summary>Wizard positions relative to the host's own pages; the host uses the same numbers.</summary>
    public enum SystemWizardPageOrder
    {
        FirstPage = 0,
        BeforeSystemSettingsPage = 1000,
        HardwareConfiguration = 2000,
        AfterSystemSettingsPage = 2500,
        AfterInitialFunctionalConditionsPage = 5000,
        LastPage = 9000,
    }

    public enum ClipboardOperation
    {
        Cut = 0,
        Copy = 1,
        Paste = 2,
    }

    public class RequestClipboardOperationEventArgs : EventArgs
    {
        public RequestClipboardOperationEventArgs(ClipboardOperation operation)
        {
            Operation = operation;
        }

        public ClipboardOperation Operation { get; private set; }
        public bool Handled { get; set; }
    }
}

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.DataBlocks
{
    public class PlugInDataBlockId
    {
        public PlugInDataBlockId(string driverId, string symbolName, string dataTypeId)
        {
            DriverId = driverId;
            SymbolName = symbolName;
            DataTypeId = dataTypeId;
        }

        public string DriverId { get; private set; }
        public string SymbolName { get; private set; }
        public string DataTypeId { get; private set; }
    }

    public interface IPlugInDataBlock
    {
        byte[] BinaryData { get; set; }
        string FormattedXmlData { get; }
        string TypeShortDisplayName { get; }
        string TypeLongDisplayName { get; }
        PlugInDataBlockId PlugInDataBlockId { get; }
        void UpdateFormattedData(string formattedData, string typeShortDisplayName, string typeLongDisplayName);
    }

    public interface IPlugInDataBlocks : IEnumerable<IPlugInDataBlock>
    {
        bool ModifyBlockId(PlugInDataBlockId blockId, PlugInDataBlockId newBlockId);
        bool RemoveData(PlugInDataBlockId blockId);
        IPlugInDataBlock SetData(PlugInDataBlockId blockId, byte[] binaryData, string formattedData, string typeShortDisplayName, string typeLongDisplayName);
        IPlugInDataBlock FindData(PlugInDataBlockId blockId);
    }

    /// <summary>Named by an alias of the editor implementation; nothing of it is used yet.</summary>
    public static class PlugInDataBlocks
    {
    }

    public interface IPlugInData
    {
        IPlugInDataBlocks PlugInDataBlocks { get; }
        event EventHandler<ProvideFormattedDataEventArgs> OnProvideFormattedData;
        event EventHandler<ProvideLegacyFormattedDataEventArgs> OnProvideLegacyFormattedData;
    }

    public class ProvideFormattedDataEventArgs : EventArgs
    {
        public ProvideFormattedDataEventArgs(PlugInDataBlockId binaryDataBlockId, byte[] binaryData)
        {
            BinaryDataBlockId = binaryDataBlockId;
            BinaryData = binaryData;
        }

        public PlugInDataBlockId BinaryDataBlockId { get; private set; }
        public byte[] BinaryData { get; private set; }
        public string FormattedXmlData { get; private set; }
        public string TypeShortDisplayName { get; private set; }
        public string TypeLongDisplayName { get; private set; }
        public string Error { get; set; }

        public void SetFormattedData(string formattedXmlData, string typeShortDisplayName, string typeLongDisplayName)
        {
            FormattedXmlData = formattedXmlData;
            TypeShortDisplayName = typeShortDisplayName;
            TypeLongDisplayName = typeLongDisplayName;
        }
    }

    public class ProvideLegacyFormattedDataEventArgs : EventArgs
    {
        public ProvideLegacyFormattedDataEventArgs(string dataTypeId, byte[] binaryData)
        {
            DataTypeId = dataTypeId;
            BinaryData = binaryData;
        }

        public string DataTypeId { get; private set; }
        public byte[] BinaryData { get; private set; }
        public string FormattedDataId { get; private set; }
        public string FormattedXmlData { get; private set; }
        public string TypeShortDisplayName { get; private set; }
        public string TypeLongDisplayName { get; private set; }
        public string Error { get; set; }

        public void SetFormattedData(string formattedDataId, string formattedXmlData, string typeShortDisplayName, string typeLongDisplayName)
        {
            FormattedDataId = formattedDataId;
            FormattedXmlData = formattedXmlData;
            TypeShortDisplayName = typeShortDisplayName;
            TypeLongDisplayName = typeLongDisplayName;
        }
    }
}

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.CommonPlugInData
{
    /// <summary>Key of data shared between plug-ins: the owning driver and a key within it.</summary>
    public class CommonPlugInDataKey
    {
        public CommonPlugInDataKey(string driverId, string key)
        {
            DriverId = driverId;
            Key = key;
        }

        public string DriverId { get; private set; }
        public string Key { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as CommonPlugInDataKey;
            return other != null && other.DriverId == DriverId && other.Key == Key;
        }

        public override int GetHashCode() { return (DriverId ?? string.Empty).GetHashCode() ^ (Key ?? string.Empty).GetHashCode(); }
    }

    public interface IKnownCommonPlugInDataKeys
    {
        CommonPlugInDataKey InverseGradient { get; }
        CommonPlugInDataKey TandemContext { get; }
        CommonPlugInDataKey WizardPageCreationContext { get; }
    }

    public interface ICommonPlugInData
    {
        IKnownCommonPlugInDataKeys KnownKeys { get; }
        bool ContainsData(CommonPlugInDataKey key);
        void SetData(CommonPlugInDataKey key, object data);
        bool TryGetData(CommonPlugInDataKey key, out object data);
        T TryGetObject<T>(CommonPlugInDataKey key) where T : class;
    }

    public interface IInverseGradient : INotifyPropertyChanged
    {
        IDevice AnalyticalPump { get; }
        IDevice InverseGradientPump { get; }
        string Error { get; }
        event EventHandler InverseGradientChanged;
    }

    public enum TandemState
    {
        Compatible = 0,
        Incompatible = 1,
        Experiment = 2,
    }

    public class ConsistencyCheckItem
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class SolventNameConsistencyError
    {
        public string AnalyticalSolventName { get; set; }
        public string ReconditioningSolventName { get; set; }
        public string Channel { get; set; }
    }

    public interface ITandemContext : INotifyPropertyChanged
    {
        IDevice AnalyticalPump { get; }
        IDevice ReconditioningPump { get; }
        MethodTime MinimumPurgeTime { get; }
        double? VoidVolumeMl { get; }
        IEditMethod VirtualMethod { get; }
        void SplitVirtualMethod(MethodTime splitTime);
        IPumpDescription VirtualPumpDescription { get; }
        TandemState State { get; }
        IEnumerable<SolventNameConsistencyError> CheckSolventNameConsistency();
        IList<ConsistencyCheckItem> ConsistencyIssues { get; }
        string EditorViewName { get; set; }
    }

    public interface IWizardPageCreationContext
    {
        IEnumerable<ISymbol> GetDeviceOrder();
    }
}

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.Rules
{
    public interface IRule
    {
    }

    public interface IRuleFactory
    {
        IRule CreateNonZeroRule(INumericProperty property, string customMessage);
    }
}
