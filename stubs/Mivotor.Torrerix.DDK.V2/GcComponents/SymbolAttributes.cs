// Stand-in for the attributes a driver publishes on its symbols (DDK V2 symbol client): read from the
// symbols XML, where a symbol element carries <Attribute Name="…" Category="…" Value="…"/> children
// (Category omitted = General).
using System;
using System.Linq;
using System.Xml;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using AttributeCategory = Mivotor.Torrerix.DDK.V2.Symbols.AttributeCategory;

namespace Mivotor.Torrerix.DDK.V2.Symbols
{
    /// <summary>The kinds of symbol attributes a driver publishes.</summary>
    public enum AttributeCategory
    {
        General = 0,
        VendorReserved = 1,
    }
}

namespace Mivotor.Torrerix.DDK.V2.Symbols.Client
{
    public static class SymbolAttributeExtensions
    {
        /// <summary>The value of the symbol's attribute of the General category, or null.</summary>
        public static string GetAttribute(this ISymbol symbol, string name)
        {
            return GetAttribute(symbol, AttributeCategory.General, name);
        }

        /// <summary>The value of the symbol's attribute of this category, or null.</summary>
        public static string GetAttribute(this ISymbol symbol, AttributeCategory category, string name)
        {
            XmlElement element = ElementOf(symbol);
            if (element == null)
                return null;
            XmlElement attribute = element.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.Name == "Attribute"
                && e.GetAttribute("Name") == name
                && string.Equals(e.HasAttribute("Category") ? e.GetAttribute("Category") : AttributeCategory.General.ToString(), category.ToString(), StringComparison.OrdinalIgnoreCase));
            return attribute == null ? null : attribute.GetAttribute("Value");
        }

        private static XmlElement ElementOf(ISymbol symbol)
        {
            var clientSymbol = symbol as Symbol;
            if (clientSymbol == null || clientSymbol.CoSymbol.XmlSymbolTable == null)
                return null;
            var document = clientSymbol.CoSymbol.XmlSymbolTable.RootNode as XmlNode;
            XmlNode node = document is XmlDocument ? ((XmlDocument)document).DocumentElement : document;
            if (node == null)
                return null;
            foreach (string part in symbol.Path.Split('.'))
            {
                node = node.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.Name != "Attribute" && e.GetAttribute("Name") == part);
                if (node == null)
                    return null;
            }
            return node as XmlElement;
        }
    }
}
