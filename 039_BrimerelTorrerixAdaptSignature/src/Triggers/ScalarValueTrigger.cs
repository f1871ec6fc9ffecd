/*
 * Produces a single scalar signature value for an expression over online symbols whenever its
 * trigger condition fires. HasTriggered evaluates the trigger mode against the value provider and
 * stores the evaluated isAbout expression in m_PreviousValue. GetSignatureData then converts that
 * stored string into a numeric, boolean or string value. The stored value persists between calls,
 * which is what the "changed" mode compares against, so one instance must be reused across polls.
 */
using System.Collections.Generic;
using System.Globalization;
using Brimerel.Adapt.Signature.Contracts.Signature;
using log4net;

namespace Brimerel.Torrerix.Adapt.Signature.Triggers
{
    internal class ScalarValueTrigger : SymbolTableItemTrigger
    {
        private static readonly ILog s_Log = LogManager.GetLogger("Adapt.Signature");
        /// <summary>
        /// Holds the last evaluated isAbout result across calls. It is written only when a trigger
        /// fires.
        /// </summary>
        private string m_PreviousValue;

        internal ScalarValueTrigger(string trigger, string isAbout, string unit) : base(trigger, isAbout, unit)
        {
        }

        public override IEnumerable<SignatureData_ValueBase> GetSignatureData(IValueProvider<string> valueProvider)
        {
            List<SignatureData_ValueBase> signatureData = new List<SignatureData_ValueBase>();

            // Returns null, not an empty list, when nothing fired or the evaluated value is null.
            if (HasTriggered(valueProvider) == false || m_PreviousValue == null)
                return null;

            s_Log.Info($"condition '{Trigger}' for '{IsAbout}' triggered, Getting signature data");
            SignatureData_ScalarValue signatureData_Value = new SignatureData_ScalarValue();
            double result;

            // Parsing is tried in order number, boolean, string. For example, "1,234.5" becomes
            // 1234.5 under invariant culture with thousands separators, "True" becomes a boolean,
            // and "Idle" is kept as a string.
            if (double.TryParse(m_PreviousValue, NumberStyles.Float | NumberStyles.AllowThousands, NumberFormatInfo.InvariantInfo, out result))
                signatureData_Value.NumericValue = result;
            else if (bool.TryParse(m_PreviousValue, out bool boolresult))
                signatureData_Value.BooleanValue = boolresult;
            else
                signatureData_Value.StringValue = m_PreviousValue;

            signatureData.Add(signatureData_Value);

            return signatureData;
        }

        private bool HasTriggered(IValueProvider<string> valueProvider)
        {
            // Binds the trigger's unit into every symbol lookup, so expressions only pass names.
            string Getter(string name) => valueProvider.GetValue(name, Unit);

            switch (Trigger)
            {
                case "always":
                    m_PreviousValue = IsAboutSymbolExpression.Eval(this, Getter);
                    return true;

                // The first evaluation always fires, because m_PreviousValue starts null. For
                // example, reading "5" then "5" then "6" fires on the first and third calls only.
                case "changed":
                    string value = IsAboutSymbolExpression.Eval(this, Getter);
                    if (value == m_PreviousValue)
                        return false;

                    m_PreviousValue = value;
                    return true;

                // This mode never fires, so it never updates m_PreviousValue.
                case "running":
                    return false;

                // Any other trigger text is treated as an expression and fires only when its
                // evaluated result is the string "1", such as a comparison that holds.
                default:
                    if (TriggerSymbolExpression.Eval(this, Getter) == "1")
                    {
                        string m_OnlineValue = IsAboutSymbolExpression.Eval(this, Getter);

                        m_PreviousValue = m_OnlineValue;
                        return true;
                    }

                    return false;
            }
        }
    }
}
