/*
 * Implements the DDK settings interface on top of a host SmartX settings object: it validates DDK
 * arguments, unwraps DDK symbols and types to their host counterparts, builds host nodes and
 * returns DDK wrappers around them. Device registration adds the host node to the host settings,
 * while the Create methods only build detached nodes that callers place themselves. The plug-in
 * and symbol factory passed in are shared with every wrapper it creates through the Settings
 * reference.
 */
using DDKSymbols = Mivotor.Torrerix.DDK.V2.Symbols.Client;
using DDKSymbolsCore = Mivotor.Torrerix.DDK.V2.Symbols;
using DDKInterface = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using System.Collections.Generic;
using System.Linq;
using System;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using SmartXCoInterface = Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;
using DDKSymbolsImpl = Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using CoDataTypes = Mivotor.Torrerix.Common.DataTypes;
using CoSymbols = Mivotor.Torrerix.Common.Symbols.Interfaces;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX
{
    internal class SmartXSettings : DDKInterface.ISmartXSettings
    {
        private SymbolFactory m_SymbolFactory;
        private SmartXCoInterface.SmartXSettings m_CoSettings;
        private SmartXPlugIn m_PlugIn;

        /// <summary>
        /// Concrete plug-in used by the node wrappers; for example, the custom gradient node
        /// reaches the runtime through it.
        /// </summary>
        internal SmartXPlugIn PlugInImpl
        {
            get
            {
                return m_PlugIn;
            }
        }

        /// <summary>
        /// Shared factory that node wrappers use to turn host symbols into DDK symbols.
        /// </summary>
        internal SymbolFactory SymbolFactory
        {
            get
            {
                return m_SymbolFactory;
            }
        }

        public DDKInterface.ISmartXPlugIn PlugIn
        {
            get
            {
                return m_PlugIn;
            }
        }

        public SmartXSettings(SmartXCoInterface.SmartXSettings coSettings, SmartXPlugIn plugIn, SymbolFactory symbolFactory)
        {
            m_CoSettings = coSettings;
            m_PlugIn = plugIn;
            m_SymbolFactory = symbolFactory;
        }

        /// <summary>
        /// The host device node gets the plug-in's DriverID and the given node ID but no device
        /// symbol, so GetRegisteredDevices skips it.
        /// </summary>
        public DDKInterface.ISmartXDeviceNode RegisterDevice(DDKInterface.DeviceCategory category, string nodeId)
        {
            var coNode = new SmartXCoInterface.SmartXDeviceNode(
                EnumMappings.GetHostDeviceCategory(category),
                m_PlugIn.DriverID,
                nodeId);

            var node = new SmartXDeviceNode(this, coNode);
            m_CoSettings.AddDevice(coNode);
            return node;
        }

        public DDKInterface.ISmartXDeviceNode RegisterDevice(DDKInterface.DeviceCategory category, DDKSymbols.ISymbol deviceSymbol)
        {
            // The DDK symbol is unwrapped to its host symbol to build the host node.
            var coNode = new SmartXCoInterface.SmartXDeviceNode(
                EnumMappings.GetHostDeviceCategory(category),
                m_PlugIn.DriverID,
                (deviceSymbol as DDKSymbolsImpl.Symbol).CoSymbol);

            var node = new SmartXDeviceNode(this, coNode);
            // The display name is taken from the device symbol's name.
            node.DisplayName = deviceSymbol.Name;
            m_CoSettings.AddDevice(coNode);
            return node;
        }

        /// <summary>
        /// The returned node is not attached to the settings tree here.
        /// </summary>
        public DDKInterface.ISmartXCategoryNode CreateCategoryNode(DDKInterface.SettingsID id, string displayName)
        {
            if (!id.Valid)
                throw new ArgumentException("ID is not valid", "id");

            var coNode = new SmartXCoInterface.SmartXCategoryNode(id.UniquePath);

            return new SmartXCategoryNode(this, coNode)
            {
                DisplayName = displayName
            };
        }

        /// <summary>
        /// Every text argument is required; the ID is built from the device symbol and userId, then
        /// the ID-based overload creates the node.
        /// </summary>
        public DDKInterface.ISmartXCategoryNode CreateCategoryNode(
            DDKSymbols.ISymbol deviceSymbol, 
            string userId, 
            string displayName,
            string helpText)
        {
            if (deviceSymbol == null)
                throw new ArgumentNullException("deviceSymbol");

            if (string.IsNullOrEmpty(userId))
                throw new DDKInterface.StringNullOrEmptyException("userId");

            if (string.IsNullOrEmpty(displayName))
                throw new DDKInterface.StringNullOrEmptyException("displayName");

            if (string.IsNullOrEmpty(helpText))
                throw new DDKInterface.StringNullOrEmptyException("helpText");

            var id = new DDKInterface.SettingsID(deviceSymbol, userId);

            var node = CreateCategoryNode(id, displayName);
            node.HelpText = helpText;
            return node;
        }

        public DDKInterface.ISmartXParameterNode CreateParameterNode(DDKInterface.SettingsID id, string displayName, DDKSymbols.IType type, object defaultValue)
        {
            if (!id.Valid)
                throw new ArgumentException("ID is not valid", "id");

            if (type == null)
                throw new ArgumentNullException("type");

            if (defaultValue == null)
                throw new ArgumentNullException("defaultValue");

            // Only TypeNumeric and TypeString are accepted; they are unwrapped to their host types
            // and any other type is rejected.
            CoDataTypes.IType coType;
            if (type is TypeNumeric)
                coType = ((TypeNumeric)type).CoType;
            else if (type is TypeString)
                coType = ((TypeString)type).CoType;
            else
                throw new ArgumentException("Unknown type", "type");

            var coNode = new SmartXCoInterface.SmartXParameterNode(id.UniquePath, coType, defaultValue);
            coNode.DisplayName = displayName;

            return new SmartXParameterNode(this, coNode);
        }

        public DDKInterface.ISmartXPropertyNode CreatePropertyNode(
            DDKSymbols.IProperty property,
            string displayName,
            object defaultValue)
        {
            if (property == null)
                throw new ArgumentNullException("property");

            // The settings ID is derived from the property itself.
            var id = new DDKInterface.SettingsID(property);

            return CreatePropertyNode(id, property, displayName, defaultValue);
        }

        public DDKInterface.ISmartXPropertyNode CreatePropertyNode(
            string propertyPath,
            string displayName,
            object defaultValue)
        {
            if (string.IsNullOrEmpty(propertyPath))
                throw new ArgumentException("Must not be null or empty", "propertyPath");

            // The path is resolved as a child of the plug-in's own symbol and must name a
            // property.
            var property = m_PlugIn.Symbol.Child(propertyPath) as DDKSymbols.IProperty;

            if (property == null)
                throw new ArgumentException("propertyPath doesn't resolve to a valid property", "propertyPath");

            return CreatePropertyNode(property, displayName, defaultValue);
        }

        public DDKInterface.ISmartXPropertyNode CreatePropertyNode(DDKInterface.SettingsID id, DDKSymbols.IProperty property, string displayName, object defaultValue)
        {
            if (!id.Valid)
                throw new ArgumentException("ID is not valid", "id");

            if (property == null)
                throw new ArgumentNullException("property");

            // The DDK property is unwrapped to its host property for the host node.
            var coProperty = (property as Symbol).CoSymbol as CoSymbols.IProperty;
            var coNode = new SmartXCoInterface.SmartXPropertyNode(id.UniquePath, coProperty, defaultValue);
            coNode.DisplayName = displayName;

            return new SmartXPropertyNode(this, coNode, SymbolFactory);
        }

        public DDKInterface.ISmartXCustomGradientNode CreateCustomGradientNode(DDKInterface.SettingsID id, DDKSymbols.ISymbol flowDevice, string displayName)
        {
            if (!id.Valid)
                throw new ArgumentException("ID is not valid", "id");

            if (flowDevice == null)
                throw new ArgumentNullException("flowDevice");

            // The gradient node uses the same host custom-settings node type as the custom dialog
            // node; the flow device is kept only on the DDK wrapper.
            var coNode = new SmartXCoInterface.SmartXCustomSettingsNode(id.UniquePath);
            coNode.DisplayName = displayName;

            return new SmartXCustomGradientNode(this, coNode, flowDevice);
        }

        public DDKInterface.ISmartXCustomDialogNode CreateCustomDialogNode(DDKInterface.SettingsID id, string displayName)
        {
            if (!id.Valid)
                throw new ArgumentException("ID is not valid", "id");

            var coNode = new SmartXCoInterface.SmartXCustomSettingsNode(id.UniquePath);
            coNode.DisplayName = displayName;

            return new SmartXCustomDialogNode(this, coNode);
        }

        public void CreateSingleSelectionGroup(
            IEnumerable<DDKInterface.ISmartXSettingsNode> controlledNodes,
            DDKInterface.ISmartXSettingsNode initalSelectedNode)
        {
            // Wrappers are unwrapped to their host nodes; the group object built from them is not
            // kept here.
            var coSelectedNode = (initalSelectedNode as SmartXSettingsNode).CoNode;

            new SmartXCoInterface.SingleSelectionGroup(
                controlledNodes.Select(node => (node as SmartXSettingsNode).CoNode),
                coSelectedNode);
        }

        /// <summary>
        /// Lazily scans only the root node's direct children, returning the DDK symbols of device
        /// nodes in the given category that have a device symbol.
        /// </summary>
        public IEnumerable<DDKSymbols.ISymbol> GetRegisteredDevices(DDKInterface.DeviceCategory category)
        {
            var hostCategory = EnumMappings.GetHostDeviceCategory(category);

            foreach (var coNode in m_CoSettings.RootNode.Children)
            {
                var device = coNode as SmartXCoInterface.SmartXDeviceNode;
                if (device != null && device.DeviceSymbol != null && device.DeviceCategory == hostCategory)
                    yield return SymbolFactory.GetSymbol(device.DeviceSymbol);
            }
        }

        /// <summary>
        /// Unlike GetRegisteredDevices, devices without a symbol are included; each enumeration
        /// creates new wrapper objects.
        /// </summary>
        public IEnumerable<DDKInterface.ISmartXDeviceNode> GetRegisteredDeviceNodes(DDKInterface.DeviceCategory category)
        {
            var hostCategory = EnumMappings.GetHostDeviceCategory(category);

            return m_CoSettings
                .RootNode
                .Children
                .OfType<SmartXCoInterface.SmartXDeviceNode>()
                .Where(coNode => coNode.DeviceCategory == hostCategory)
                .Select(coNode => new SmartXDeviceNode(this, coNode));
        }

        public DDKSymbols.ITypeNumeric CreateNumericType(DDKSymbolsCore.IRange<double> range, int digits, string unit, IEnumerable<KeyValuePair<string, double>> discreteValues)
        {
            return DDKSymbolsImpl.TypeNumeric.CreateType(range, digits, unit, discreteValues);
        }

        public DDKSymbols.ITypeString CreateStringType()
        {
            return DDKSymbolsImpl.TypeString.CreateType();
        }

        public DDKSymbols.ITypeString CreateStringType(IEnumerable<KeyValuePair<string, string>> discreteValues)
        {
            return DDKSymbolsImpl.TypeString.CreateType(discreteValues);
        }

        public DDKSymbols.ITypeNumeric CreateRackPositionType(DDKSymbols.IDevice samplerDevice)
        {
            if (samplerDevice == null)
                throw new ArgumentNullException("samplerDevice");

            return DDKSymbolsImpl.TypeNumeric.CreateRackPositionType(samplerDevice);
        }

        /// <summary>
        /// Wraps a host range of the given bounds in the DDK range type.
        /// </summary>
        public DDKSymbolsCore.IRange<double> CreateRange(double minimum, double maximum)
        {
            return new Range<double>(new CoDataTypes.Range<double>(minimum, maximum));
        }
    }
}
