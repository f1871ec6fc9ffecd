using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Brimerel.Adapt.Signature.Contracts.Signature;
using Brimerel.Torrerix.Adapt.Signature.SimpleExpressionEngine;

namespace Brimerel.Torrerix.Adapt.Signature.Triggers
{
    /// <summary>
    /// Base for triggers over the instrument symbol table. Both texts are parsed once here, and
    /// every evaluation reuses the same trees. The class also acts as the evaluation context that
    /// resolves variables and functions.
    /// </summary>
    internal abstract class SymbolTableItemTrigger : IItemTrigger<string, SignatureData_ValueBase>,
        SimpleExpressionEngine.IContext
    {
        internal Node TriggerSymbolExpression { get; }
        internal Node IsAboutSymbolExpression { get; }

        protected string Trigger { get; }
        protected string IsAbout { get; }
        protected string Unit { get; }

        /// <summary>
        /// Trigger and isAbout must be non-blank. Unit may be null and is passed unchanged to every
        /// value lookup.
        /// </summary>
        protected SymbolTableItemTrigger(string trigger, string isAbout, string unit)
        {
            if (String.IsNullOrWhiteSpace(trigger))
                throw new ArgumentException("trigger field is null or empty");

            if (String.IsNullOrWhiteSpace(isAbout))
                throw new ArgumentException("isAbout field is null or empty");

            Trigger = trigger;

            // Keyword triggers are parsed too. Subclasses switch on the raw Trigger text and
            // evaluate this tree only for non-keyword triggers.
            using (StringReader sr = new StringReader(trigger))
            {
                Tokenizer tokenizer = new Tokenizer(sr);
                Parser parser = new Parser(tokenizer);
                TriggerSymbolExpression = parser.ParseExpression();
            }

            IsAbout = isAbout;

            using (StringReader sr = new StringReader(isAbout))
            {
                Tokenizer tokenizer = new Tokenizer(sr);
                Parser parser = new Parser(tokenizer);
                IsAboutSymbolExpression = parser.ParseExpression();
            }

            Unit = unit;
        }

        public virtual IEnumerable<SignatureData_ValueBase> GetSignatureData(IValueProvider<string> valueProvider)
        {
            return null;
        }

        /// <summary>
        /// Numeric resolution order: the looked-up value as an invariant-culture number, then that
        /// value as on/off, then the name itself as on/off. Examples: "2,000" gives 2000 and "On"
        /// gives 1. With a null retriever or no match, the result is NaN and false.
        /// </summary>
        internal bool TryResolveVariable(string name, Func<string, string> valueRetriever, out double value)
        {
            if (valueRetriever != null)
            {
                string resolvedValue = valueRetriever(name);

                // Attempt direct conversion to a double
                if (double.TryParse(resolvedValue, NumberStyles.Float | NumberStyles.AllowThousands, NumberFormatInfo.InvariantInfo, out double doubleValue))
                {
                    value = doubleValue;
                    return true;
                }

                // Remap name to a known boolean type then try to parse it
                if (TryParseVariable(resolvedValue, out doubleValue))
                {
                    value = doubleValue;
                    return true;
                }

                // Sometimes we get broken names
                if (TryParseVariable(name, out doubleValue))
                {
                    value = doubleValue;
                    return true;
                }
            }

            value = Double.NaN;
            return false;
        }

        /// <summary>
        /// A non-empty looked-up value wins. Otherwise a non-blank name is taken as a string
        /// literal, unless a dotted prefix of it has a ModelNo symbol. In that case it counts as a
        /// real symbol without a value, and resolution fails. A name with no dot, such as Idle, is
        /// always literal.
        /// </summary>
        bool IContext.TryResolveVariable(string name, Func<string, string> valueRetriever, out string value)
        {
            if (valueRetriever != null)
            {
                string resolvedValue = valueRetriever(name);

                // We have a valid string variable so return it
                if (!string.IsNullOrEmpty(resolvedValue))
                {
                    value = resolvedValue;
                    return true;
                }
                // We don't have a valid string variable so try it as a fully qualified symbol then treat it as a string literal
                else if (!string.IsNullOrWhiteSpace(name) && !IsValidSymbol(name, valueRetriever))
                {
                    value = name;
                    return true;
                }
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Verify if the symbol name passed is valid.
        /// </summary>
        /// <remarks>
        /// Not all Variable nodes will be Symbol references because we may parse string
        /// literals into variable nodes. We need to verify that the parsed nodes name is
        /// a valid symbol then look for the model no and that it evaluates to a valid entry.
        /// </remarks>
        private static bool IsValidSymbol(string name, Func<string, string> valueRetriever)
        {
            // Walks the prefixes from the right. For "A.B.C" it checks "A.B.ModelNo" and then
            // "A.ModelNo", and it stops when no dot remains.
            int lastDot = name.LastIndexOf('.');

            if (lastDot >= 0)
            {
                string prefixName = name.Substring(0, lastDot);

                return valueRetriever(prefixName + ".ModelNo") != null || IsValidSymbol(prefixName, valueRetriever);
            }

            return false;
        }

        /// <summary>
        /// Names are case-insensitive. Each function reads exactly the first two arguments: fewer
        /// throw IndexOutOfRangeException, and extra ones are ignored. Any other name throws with
        /// the name as the message.
        /// </summary>
        double IContext.CallFunction(string name, double[] arguments)
        {
            switch (name.ToLowerInvariant())
            {
                case "min":
                    return Math.Min(arguments[0], arguments[1]);
                case "max":
                    return Math.Max(arguments[0], arguments[1]);
                default:
                    throw new InvalidOperationException(name);
            }
        }

        /// <summary>
        /// Case-insensitive mapping of off to 0 and on to 1. Null input returns false.
        /// </summary>
        private static bool TryParseVariable(string resolvedValue, out double numericValue)
        {
            switch (resolvedValue?.ToLower())
            {
                case "off":
                    numericValue = 0;
                    return true;
                case "on":
                    numericValue = 1;
                    return true;
                default:
                    numericValue = Double.NaN;
                    return false;
            }
        }
    }
}
