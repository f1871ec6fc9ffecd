// Stand-in for the parts of the DDK V2 that the diode-array detector plug-in (014) names beyond the
// other editor plug-ins: format info of values, the step base interface, the default-value request of
// the channel grid.
using System;
using System.Globalization;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.Symbols
{
    /// <summary>How a value is written as text: the culture (NumericFormatInfo adds digits and units).</summary>
    public class FormatInfo
    {
        public FormatInfo() : this(CultureInfo.CurrentCulture) { }

        public FormatInfo(CultureInfo culture)
        {
            Culture = culture;
        }

        /// <summary>The current culture.</summary>
        public static readonly FormatInfo DefaultFormat = new FormatInfo();

        public CultureInfo Culture { get; protected set; }
    }

    /// <summary>The outcome of ITypeNumeric.TryParse: why the text is refused (null when it is read).</summary>
    public class ParseResult
    {
        public ParseResult(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public bool Succeeded { get { return ErrorMessage == null; } }
        public bool Success { get { return Succeeded; } }
        public string ErrorMessage { get; private set; }
    }
}

namespace Mivotor.Torrerix.DDK.V2.Symbols.Client
{
    public static class DiscreteValueLookup
    {
        /// <summary>The named value of this number, or null when the type names none.</summary>
        public static IDiscreteValue<double> Find(this System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, double>> values, double value)
        {
            foreach (var named in values)
                if (named.Value == value)
                    return new DiscreteValue<double>(named.Key, named.Value);
            return null;
        }
    }
}

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor
{
    /// <summary>Any step of a method (property, command or symbol step).</summary>
    public interface IStep
    {
        bool Removed { get; }
        void Remove();
    }
}

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    /// <summary>
    /// Asked by ChannelGridControl.ApplyDefaultValues for each property of each channel: the handler
    /// may give the value (SetDefaultValue) or keep the property as it is (Cancel); else the
    /// property's own default (its driver's current value) is written.
    /// </summary>
    public class RequestPropertyDefaultValueArgs : EventArgs
    {
        public RequestPropertyDefaultValueArgs(IChannelDescription channel, INumericProperty property)
        {
            Channel = channel;
            Property = property;
        }

        public IChannelDescription Channel { get; private set; }
        public INumericProperty Property { get; private set; }
        public bool Cancel { get; set; }
        public double? DefaultValue { get; private set; }
        public bool DefaultValueSet { get; private set; }

        public void SetDefaultValue(double? value)
        {
            DefaultValue = value;
            DefaultValueSet = true;
        }
    }
}
