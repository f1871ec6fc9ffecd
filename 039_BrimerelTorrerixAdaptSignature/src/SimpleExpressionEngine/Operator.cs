/*
 * Maps an expression-engine Token to a binary numeric delegate, plus a unary numeric or string
 * delegate for some tokens, once at construction. Each Evaluate overload then only checks that its
 * delegate was set and invokes it. Comparison and equality results are returned as 1 for true and
 * 0 for false, so they can feed back into numeric arithmetic. Only Add and Subtract can be used as
 * unary operators, and only Equal and NotEqual compare strings; any other pairing throws
 * NotSupportedException.
 */
using System;

namespace Brimerel.Torrerix.Adapt.Signature.SimpleExpressionEngine
{
    internal class Operator
    {
        /// <summary>
        /// Each delegate stays null unless the constructor's switch assigns it for this token. A
        /// null delegate is what makes the matching Evaluate overload reject the call.
        /// </summary>
        private readonly Func<double, double, double> m_NumericOperator;
        private readonly Func<double, double> m_UnaryOperator;
        private readonly Func<string, string, double> m_StringOperator;

        /// <summary>
        /// The token must be one of the cases listed below, otherwise construction fails. Every
        /// supported token gets a binary numeric delegate.
        /// </summary>
        internal Operator(Token operation)
        {
            Operation = operation;

            switch (Operation)
            {
                case Token.Add:
                    m_NumericOperator = (a, b) => a + b;
                    // Unary plus returns the operand unchanged, while unary minus below negates
                    // it, so "-5" evaluates to -5.
                    m_UnaryOperator = a => +a;
                    break;

                case Token.Subtract:
                    m_NumericOperator = (a, b) => a - b;
                    m_UnaryOperator = a => -a;
                    break;

                case Token.Multiply:
                    m_NumericOperator = (a, b) => a * b;
                    break;

                case Token.Divide:
                    m_NumericOperator = (a, b) => a / b;
                    break;

                case Token.LessThan:
                    // Truth is encoded numerically: 2 < 3 yields 1 and 3 < 2 yields 0. The same
                    // encoding applies to the other comparisons.
                    m_NumericOperator = (a, b) => a < b ? 1 : 0;
                    break;

                case Token.LessThanOrEqual:
                    m_NumericOperator = (a, b) => a <= b ? 1 : 0;
                    break;

                case Token.GreaterThan:
                    m_NumericOperator = (a, b) => a > b ? 1 : 0;
                    break;

                case Token.GreaterThanOrEqual:
                    m_NumericOperator = (a, b) => a >= b ? 1 : 0;
                    break;

                case Token.Equal:
                    m_NumericOperator = (a, b) => NearlyEqual(a, b, double.Epsilon) ? 1 : 0;
                    // The string comparison ignores case under ordinal rules, so "ON" and "on"
                    // yield 1.
                    m_StringOperator = (x, y) => string.Equals(x, y, StringComparison.OrdinalIgnoreCase) ? 1 : 0;
                    break;

                case Token.NotEqual:
                    m_NumericOperator = (a, b) => NearlyEqual(a, b, double.Epsilon) ? 0 : 1;
                    m_StringOperator = (x, y) => string.Equals(x, y, StringComparison.OrdinalIgnoreCase) ? 0 : 1;
                    break;

                // Unlisted tokens, such as parentheses or function-call tokens, cannot become
                // operators.
                default:
                    throw new NotSupportedException(nameof(Operation));
            }
        }

        internal Token Operation { get; private set; }

        /// <summary>
        /// Available for every supported token, because each case assigns a binary numeric
        /// delegate.
        /// </summary>
        internal double Evaluate(double lhs, double rhs)
        {
            if (m_NumericOperator == null)
                throw new NotSupportedException(nameof(Operation));
            return m_NumericOperator(lhs, rhs);
        }

        /// <summary>
        /// Only tokens that assigned a unary delegate (Add and Subtract) get past the null check.
        /// </summary>
        internal double Evaluate(double rhs)
        {
            if (m_UnaryOperator == null)
                throw new NotSupportedException(nameof(Operation));
            return m_UnaryOperator(rhs);
        }

        /// <summary>
        /// Restricted to Equal and NotEqual. A null operand is rejected with an exception before
        /// the comparison runs.
        /// </summary>
        internal double Evaluate(string lhs, string rhs)
        {
            if (m_StringOperator == null)
                throw new NotSupportedException(nameof(Operation));
            if (lhs == null)
                throw new NullReferenceException(nameof(lhs));
            if (rhs == null)
                throw new NullReferenceException(nameof(rhs));
            return m_StringOperator(lhs, rhs);
        }

        /// <summary>
        /// Outside the exact-match and near-zero branches, the absolute difference is divided by
        /// the sum of magnitudes. For example, a=100 and b=100.001 give 0.001/200.001 ≈ 5e-6, which
        /// is then tested against epsilon.
        /// </summary>
        internal static bool NearlyEqual(double a, double b, double epsilon)
        {
            const double minNormal = 2.2250738585072014E-308d;
            double absA = Math.Abs(a);
            double absB = Math.Abs(b);
            double diff = Math.Abs(a - b);

            if (a.Equals(b))
            { // shortcut, handles infinities
                return true;
            }

            if (a == 0 || b == 0 || (absA + absB) < minNormal)
            {
                // a or b is zero or both are extremely close to it
                // relative error is less meaningful here
                return diff < epsilon * minNormal;
            }

            // use relative error
            return diff / (absA + absB) < epsilon;
        }
    }
}
