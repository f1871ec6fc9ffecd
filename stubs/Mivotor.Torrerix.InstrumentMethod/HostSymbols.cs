// Stand-in for the Torrerix symbol table: reads the symbols a driver would publish from a symbols XML
// file (stubs/TorrerixHost/Symbols/<DriverID>.xml) into host symbols (devices, numeric and string
// properties with type, range and unit, structs, commands with parameters, channels).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Common.Symbols.Interfaces;
using Mivotor.Torrerix.Common.Symbols.Xml;

namespace Mivotor.Torrerix.InstrumentMethod.Host
{
    public class HostSymbol : ISymbol
    {
        private readonly List<HostSymbol> m_Children = new List<HostSymbol>();

        internal HostSymbol(HostSymbolTable table, HostSymbol parent, XmlElement element, SymbolKind kind)
        {
            Table = table ?? (HostSymbolTable)this;
            Parent = parent;
            Element = element;
            Kind = kind;
            Name = element.GetAttribute("Name");
            AuditLevel = element.HasAttribute("AuditLevel") ? int.Parse(element.GetAttribute("AuditLevel"), CultureInfo.InvariantCulture) : 3;
        }

        internal HostSymbolTable Table { get; private set; }
        internal XmlElement Element { get; private set; }
        internal List<HostSymbol> ChildList { get { return m_Children; } }

        public string Name { get; private set; }
        public SymbolKind Kind { get; private set; }
        public int AuditLevel { get; private set; }
        public ISymbol Parent { get; private set; }
        public IEnumerable<ISymbol> Children { get { return m_Children; } }
        public XmlSymbolTable XmlSymbolTable { get { return Table.Xml; } }

        public string Path
        {
            get { return Parent == null || Parent is HostSymbolTable ? Name : ((HostSymbol)Parent).Path + "." + Name; }
        }

        public ISymbol Child(string name)
        {
            return m_Children.FirstOrDefault(c => c.Name == name);
        }

        public IEnumerable<ISymbol> SelectSymbols(string xpath)
        {
            return Table.SymbolsOf(Element.SelectNodes(xpath));
        }

        public override string ToString() { return Path; }
    }

    public class HostSymbolTable : HostSymbol, ISymbolTable
    {
        private readonly Dictionary<XmlNode, HostSymbol> m_ByElement = new Dictionary<XmlNode, HostSymbol>();

        private HostSymbolTable(XmlDocument document)
            : base(null, null, document.DocumentElement, SymbolKind.SymbolTable)
        {
            Xml = new XmlSymbolTable(document);
            m_ByElement.Add(document.DocumentElement, this);
            ReadChildren(this);
        }

        internal XmlSymbolTable Xml { get; private set; }

        /// <summary>Reads a symbols file: nested Device, NumericProperty, StringProperty, Struct, Command,
        /// NumericParameter, StringParameter, Channel and Unit elements, each with a Name; a Property element
        /// is a string property with Type="String", else a numeric one.</summary>
        public static HostSymbolTable Load(string path)
        {
            var document = new XmlDocument();
            document.Load(path);
            return new HostSymbolTable(document);
        }

        public static HostSymbolTable Parse(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return new HostSymbolTable(document);
        }

        /// <summary>The device element whose DriverID attribute names the driver.</summary>
        public HostSymbol FindDevice(string driverId)
        {
            return FindDevices(driverId).FirstOrDefault();
        }

        /// <summary>Every device published by the driver (each has the DriverID), in file order.</summary>
        public IEnumerable<HostSymbol> FindDevices(string driverId)
        {
            return m_ByElement.Values.Where(s => s.Kind == SymbolKind.Device && s.Element.GetAttribute("DriverID") == driverId);
        }

        public ResolvePathResult ResolvePath(string path, ResolvePathOptions options)
        {
            ISymbol current = this;
            foreach (string part in (path ?? string.Empty).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                current = current.Child(part);
                if (current == null)
                    return null;
            }
            return new ResolvePathResult(current);
        }

        public new IEnumerable<ISymbol> SelectSymbols(string xpath)
        {
            return SymbolsOf(Element.OwnerDocument.SelectNodes(xpath));
        }

        internal IEnumerable<ISymbol> SymbolsOf(XmlNodeList nodes)
        {
            foreach (XmlNode node in nodes)
            {
                HostSymbol symbol;
                if (m_ByElement.TryGetValue(node, out symbol))
                    yield return symbol;
            }
        }

        private void ReadChildren(HostSymbol parent)
        {
            foreach (XmlElement element in parent.Element.ChildNodes.OfType<XmlElement>())
            {
                HostSymbol symbol = Create(parent, element);
                if (symbol == null)
                    continue;
                parent.ChildList.Add(symbol);
                m_ByElement.Add(element, symbol);
                ReadChildren(symbol);
            }
        }

        private HostSymbol Create(HostSymbol parent, XmlElement e)
        {
            switch (e.Name)
            {
                case "Device": return new HostDevice(this, parent, e);
                case "NumericProperty": return new HostNumericProperty(this, parent, e, NumericTypeOf(e));
                case "StringProperty": return new HostStringProperty(this, parent, e, StringTypeOf(e));
                case "Property": return e.GetAttribute("Type") == "String" ? (HostSymbol)new HostStringProperty(this, parent, e, StringTypeOf(e))
                    : new HostNumericProperty(this, parent, e, NumericTypeOf(e));
                case "Struct": return new HostStruct(this, parent, e);
                case "Command": return new HostCommand(this, parent, e);
                case "NumericParameter": return new HostNumericParameter(this, parent, e, NumericTypeOf(e));
                case "StringParameter": return new HostStringParameter(this, parent, e, StringTypeOf(e));
                case "Channel": return new HostSymbol(this, parent, e, e.GetAttribute("Virtual") == "true" ? SymbolKind.VirtualChannel : SymbolKind.Channel);
                case "Unit": return new HostSymbol(this, parent, e, SymbolKind.Unit);
                default: return null; // Value elements of a type
            }
        }

        private static double Number(XmlElement e, string attribute, double fallback)
        {
            return e.HasAttribute(attribute) ? double.Parse(e.GetAttribute(attribute), CultureInfo.InvariantCulture) : fallback;
        }

        private static IType NumericTypeOf(XmlElement e)
        {
            var values = e.ChildNodes.OfType<XmlElement>().Where(v => v.Name == "Value")
                .Select(v => new KeyValuePair<string, double>(v.GetAttribute("Name"), Number(v, "Number", 0)));
            return new NumericType(Number(e, "Min", double.MinValue), Number(e, "Max", double.MaxValue), (int)Number(e, "Digits", 2), e.GetAttribute("Unit"), values);
        }

        private static IType StringTypeOf(XmlElement e)
        {
            return new StringType(e.ChildNodes.OfType<XmlElement>().Where(v => v.Name == "Value")
                .Select(v => new KeyValuePair<string, string>(v.GetAttribute("Name"), v.GetAttribute("Text"))));
        }
    }

    public class HostDevice : HostSymbol, IDevice
    {
        internal HostDevice(HostSymbolTable table, HostSymbol parent, XmlElement element) : base(table, parent, element, SymbolKind.Device) { }

        public string DriverID { get { return Element.GetAttribute("DriverID"); } }
    }

    public class HostProperty : HostSymbol, IProperty
    {
        protected internal HostProperty(HostSymbolTable table, HostSymbol parent, XmlElement element, SymbolKind kind, IType type)
            : base(table, parent, element, kind)
        {
            DataType = type;
            Writeable = element.GetAttribute("Writeable") != "false";
        }

        public bool Writeable { get; private set; }
        public IType DataType { get; private set; }
    }

    public class HostStruct : HostSymbol, IStruct
    {
        internal HostStruct(HostSymbolTable table, HostSymbol parent, XmlElement element) : base(table, parent, element, SymbolKind.Struct) { }

        public IProperty DefaultSetProperty { get { return Child(Element.GetAttribute("DefaultSet")) as IProperty; } }
    }

    public class HostCommand : HostSymbol, ICommand
    {
        internal HostCommand(HostSymbolTable table, HostSymbol parent, XmlElement element) : base(table, parent, element, SymbolKind.Command) { }

        public IEnumerable<IParameter> Parameters { get { return Children.OfType<IParameter>(); } }
    }

    public class HostParameter : HostSymbol, IParameter
    {
        protected internal HostParameter(HostSymbolTable table, HostSymbol parent, XmlElement element, SymbolKind kind, IType type)
            : base(table, parent, element, kind)
        {
            DataType = type;
        }

        public IType DataType { get; private set; }
    }
}

namespace Mivotor.Torrerix.InstrumentMethod.Host
{
    public class HostNumericProperty : HostProperty, INumericProperty
    {
        internal HostNumericProperty(HostSymbolTable table, HostSymbol parent, XmlElement element, IType type)
            : base(table, parent, element, SymbolKind.NumericProperty, type) { }

        /// <summary>The current value: the element's Value attribute (a number or the name of a value).</summary>
        public double? Value
        {
            get
            {
                string text = Element.GetAttribute("Value");
                if (text.Length == 0)
                    return null;
                var named = ((ITypeNumeric)DataType).DiscreteValues.Where(v => v.Key == text).ToList();
                return named.Count > 0 ? named[0].Value : double.Parse(text, CultureInfo.InvariantCulture);
            }
        }
    }

    public class HostStringProperty : HostProperty, IStringProperty
    {
        internal HostStringProperty(HostSymbolTable table, HostSymbol parent, XmlElement element, IType type)
            : base(table, parent, element, SymbolKind.StringProperty, type) { }

        /// <summary>The value published by the driver: the element's Value attribute.</summary>
        public string Value { get { return Element.HasAttribute("Value") ? Element.GetAttribute("Value") : null; } }
    }

    public class HostNumericParameter : HostParameter, INumericParameter
    {
        internal HostNumericParameter(HostSymbolTable table, HostSymbol parent, XmlElement element, IType type)
            : base(table, parent, element, SymbolKind.NumericParameter, type) { }
    }

    public class HostStringParameter : HostParameter, IStringParameter
    {
        internal HostStringParameter(HostSymbolTable table, HostSymbol parent, XmlElement element, IType type)
            : base(table, parent, element, SymbolKind.StringParameter, type) { }
    }
}
