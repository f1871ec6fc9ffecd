using System;
using System.Globalization;
using System.Linq;

namespace Brimerel.Torrerix.Adapt.Signature.SimpleExpressionEngine
{
    /// <summary>
    /// A node of a parsed expression. Eval gives text: a name gives its resolved value as is, a
    /// calculation its number (invariant culture), a comparison "1" or "0". Null means the value
    /// is unknown.
    /// </summary>
    internal abstract class Node
    {
        internal abstract string Eval(IContext context, Func<string, string> valueRetriever);

        /// <summary>
        /// A number in invariant culture, or on/off as 1/0; NaN for anything else.
        /// </summary>
        protected static double ToNumber(string value)
        {
            if (double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, NumberFormatInfo.InvariantInfo, out var number))
            {
                return number;
            }
            switch (value?.ToLowerInvariant())
            {
                case "on": return 1;
                case "off": return 0;
                default: return double.NaN;
            }
        }

        protected static string FromNumber(double value)
        {
            return double.IsNaN(value) ? null : value.ToString("R", CultureInfo.InvariantCulture);
        }
    }

    internal class NodeNumber : Node
    {
        private readonly double m_Number;

        internal NodeNumber(double number)
        {
            m_Number = number;
        }

        internal override string Eval(IContext context, Func<string, string> valueRetriever)
        {
            return FromNumber(m_Number);
        }
    }

    internal class NodeVariable : Node
    {
        private readonly string m_Name;

        internal NodeVariable(string name)
        {
            m_Name = name;
        }

        internal override string Eval(IContext context, Func<string, string> valueRetriever)
        {
            return context.TryResolveVariable(m_Name, valueRetriever, out var value) ? value : null;
        }
    }

    internal class NodeUnary : Node
    {
        private readonly Node m_Operand;
        private readonly Operator m_Operator;

        internal NodeUnary(Node operand, Operator op)
        {
            m_Operand = operand;
            m_Operator = op;
        }

        internal override string Eval(IContext context, Func<string, string> valueRetriever)
        {
            return FromNumber(m_Operator.Evaluate(ToNumber(m_Operand.Eval(context, valueRetriever))));
        }
    }

    /// <summary>
    /// Two numbers are compared or calculated as numbers; otherwise Equal and NotEqual compare the
    /// texts, ignoring case.
    /// </summary>
    internal class NodeBinary : Node
    {
        private readonly Node m_Lhs;
        private readonly Node m_Rhs;
        private readonly Operator m_Operator;

        internal NodeBinary(Node lhs, Node rhs, Operator op)
        {
            m_Lhs = lhs;
            m_Rhs = rhs;
            m_Operator = op;
        }

        internal override string Eval(IContext context, Func<string, string> valueRetriever)
        {
            var lhs = m_Lhs.Eval(context, valueRetriever);
            var rhs = m_Rhs.Eval(context, valueRetriever);
            var lhsNumber = ToNumber(lhs);
            var rhsNumber = ToNumber(rhs);
            if ((double.IsNaN(lhsNumber) || double.IsNaN(rhsNumber))
                && (m_Operator.Operation == Token.Equal || m_Operator.Operation == Token.NotEqual))
            {
                return FromNumber(m_Operator.Evaluate(lhs, rhs));
            }
            return FromNumber(m_Operator.Evaluate(lhsNumber, rhsNumber));
        }
    }

    internal class NodeFunctionCall : Node
    {
        private readonly string m_Name;
        private readonly Node[] m_Arguments;

        internal NodeFunctionCall(string name, Node[] arguments)
        {
            m_Name = name;
            m_Arguments = arguments;
        }

        internal override string Eval(IContext context, Func<string, string> valueRetriever)
        {
            var arguments = m_Arguments.Select(a => ToNumber(a.Eval(context, valueRetriever))).ToArray();
            return FromNumber(context.CallFunction(m_Name, arguments));
        }
    }
}
