using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    /// <summary>
    /// Evaluates the formulas of modes, parameters and options, and runs trigger actions.
    /// A formula is made of {Variable} and {Device.Component.Property} references (values from
    /// the IFormulaValueProvider), numbers, "text", bare words (taken as text), the functions
    /// OptionInstalled, Conditional, INIFileValue, abs, round, QueryUser, FindVial and Not, the
    /// operators + - * / Mod, comparisons &lt; &lt;= = == != &lt;&gt; &gt;= &gt;, And, Or and
    /// brackets. Conditions give "1" or "0"; "True" and "False" count as 1 and 0; "+" of two
    /// non-numbers joins the texts.
    /// Actions are calls such as NextState( ) or SetVariable( Name, {A} + 1 ), one per line or
    /// separated by ';'.
    /// </summary>
    public partial class FormulaInterpreter
    {
        private readonly string m_text;
        private readonly IFormulaValueProvider m_provider;
        private bool m_evaluate;
        private int m_pos;

        private FormulaInterpreter(string text, IFormulaValueProvider provider, bool evaluate)
        {
            m_text = text ?? string.Empty;
            m_provider = provider;
            m_evaluate = evaluate;
        }

        /// <summary>
        /// With bEvaluate the value of the formula (empty when it cannot be evaluated, which is
        /// traced); without, the formula is only checked: the result is the error text, empty
        /// when the formula is valid.
        /// </summary>
        public static string ComputeValue(string szFormula, IFormulaValueProvider cOwner, bool bEvaluate)
        {
            try
            {
                FormulaInterpreter fi = new FormulaInterpreter(szFormula, cOwner, bEvaluate);
                string value = fi.ParseExpression();
                fi.SkipSpace();
                if (fi.m_pos < fi.m_text.Length)
                    throw new FormulaInterpreterException("Unexpected '" + fi.m_text.Substring(fi.m_pos) + "'");
                return bEvaluate ? value : string.Empty;
            }
            catch (FormulaInterpreterException ex)
            {
                if (!bEvaluate)
                    return ex.Message;
                Tracer.Info("Formula '" + szFormula + "': " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// With bExecute runs each action on the provider in order; without, only checks them.
        /// The result is the error text of the first action that is not valid, empty when all are.
        /// </summary>
        public static string ExecuteAction(string szActionList, IFormulaValueProvider cOwner, bool bExecute)
        {
            // Actions end at a line break or a ';' outside quotes: AuditMessage("Desorb Temp;%t%") is one action.
            foreach (string line in System.Text.RegularExpressions.Regex.Split(szActionList ?? string.Empty, "[\r\n]+|;(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)"))
            {
                string action = line.Trim();
                if (action.Length == 0)
                    continue;
                try
                {
                    FormulaInterpreter fi = new FormulaInterpreter(action, cOwner, bExecute);
                    fi.RunAction();
                }
                catch (FormulaInterpreterException ex)
                {
                    Tracer.Info("Action '" + action + "': " + ex.Message);
                    return ex.Message;
                }
            }
            return string.Empty;
        }

        private void RunAction()
        {
            string name = ReadWord();
            List<string> args = new List<string>();
            SkipSpace();
            if (Peek() == '(')
            {
                m_pos++;
                args = ParseArguments();
            }
            SkipSpace();
            if (m_pos < m_text.Length)
                throw new FormulaInterpreterException("Unexpected '" + m_text.Substring(m_pos) + "'");
            string a0 = args.Count > 0 ? args[0] : string.Empty;
            int needed = 0;
            Action run = null;
            switch (name)
            {
                case "NextState": run = () => m_provider.NextState(); break;
                case "NextSample": run = () => m_provider.NextSample(a0); break;
                case "JumpToState": needed = 1; run = () => m_provider.JumpToState(a0); break;
                case "ApplyState": needed = 1; run = () => m_provider.ApplyState(a0); break;
                case "SetVariable": needed = 2; run = () => m_provider.SetVariable(a0, args[1]); break;
                case "Warning": run = () => m_provider.Warning(a0); break;
                case "AuditMessage": run = () => m_provider.AuditMessage(a0); break;
                case "TagCommands": needed = 1; run = () => m_provider.TagCommands(a0); break;
                case "RestartSample": run = () => m_provider.RestartSample(); break;
                case "PauseSample": run = () => m_provider.PauseSample(a0); break;
                case "EndSequence": run = () => m_provider.EndSequence(a0); break;
                // Stop ends the sequence; CriticalStop does the same and says why.
                case "Stop": run = () => m_provider.EndSequence(a0); break;
                case "CriticalStop": run = () => m_provider.EndSequence(string.IsNullOrEmpty(a0) ? "CriticalStop" : a0); break;
                default: throw new FormulaInterpreterException("Unknown action '" + name + "'");
            }
            if (args.Count < needed)
                throw new FormulaInterpreterException(name + " needs " + needed.ToString(CultureInfo.InvariantCulture) + " argument(s)");
            if (m_evaluate)
                run();
        }

        private char Peek()
        {
            return m_pos < m_text.Length ? m_text[m_pos] : '\0';
        }

        private void SkipSpace()
        {
            while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos]))
                m_pos++;
        }

        private string ReadWord()
        {
            SkipSpace();
            int start = m_pos;
            while (m_pos < m_text.Length && (char.IsLetterOrDigit(m_text[m_pos]) || m_text[m_pos] == '_' || m_text[m_pos] == '.'))
                m_pos++;
            return m_text.Substring(start, m_pos - start);
        }

        /// <summary>Matches a keyword (And, Or, Mod, Not) as a whole word, ignoring case.</summary>
        private bool MatchWord(string word)
        {
            SkipSpace();
            if (string.Compare(m_text, m_pos, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) != 0)
                return false;
            int end = m_pos + word.Length;
            if (end < m_text.Length && (char.IsLetterOrDigit(m_text[end]) || m_text[end] == '_'))
                return false;
            m_pos = end;
            return true;
        }

        private bool MatchSymbol(string symbol)
        {
            SkipSpace();
            if (string.CompareOrdinal(m_text, m_pos, symbol, 0, symbol.Length) != 0)
                return false;
            m_pos += symbol.Length;
            return true;
        }

        /// <summary>A number; the check-box values "True" and "False" count as 1 and 0.</summary>
        private static bool IsNumber(string s, out double d)
        {
            if (string.Compare(s, "True", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(s, "False", StringComparison.OrdinalIgnoreCase) == 0)
            {
                d = s.Length == 4 ? 1 : 0;
                return true;
            }
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        }

        private static string Number(double d)
        {
            return d.ToString("0.##########", CultureInfo.InvariantCulture);
        }

        /// <summary>"1", "True" and any non-zero number are true.</summary>
        private static bool IsTrue(string s)
        {
            double d;
            if (IsNumber(s, out d))
                return d != 0;
            return string.Compare(s, "True", StringComparison.OrdinalIgnoreCase) == 0;
        }

        private static string Bool(bool b)
        {
            return b ? "1" : "0";
        }

        private string ParseExpression()
        {
            string left = ParseAnd();
            while (MatchWord("Or"))
            {
                string right = ParseAnd();
                left = Bool(IsTrue(left) || IsTrue(right));
            }
            return left;
        }

        private string ParseAnd()
        {
            string left = ParseComparison();
            while (MatchWord("And"))
            {
                string right = ParseComparison();
                left = Bool(IsTrue(left) && IsTrue(right));
            }
            return left;
        }

        private string ParseComparison()
        {
            string left = ParseSum();
            string[] ops = new string[] { "<=", ">=", "!=", "<>", "==", "<", ">", "=" };
            foreach (string op in ops)
            {
                if (MatchSymbol(op))
                {
                    string right = ParseSum();
                    double a, b;
                    int c = IsNumber(left, out a) && IsNumber(right, out b) ? a.CompareTo(b) : string.Compare(left, right, StringComparison.OrdinalIgnoreCase);
                    switch (op)
                    {
                        case "<=": return Bool(c <= 0);
                        case ">=": return Bool(c >= 0);
                        case "<": return Bool(c < 0);
                        case ">": return Bool(c > 0);
                        case "!=":
                        case "<>": return Bool(c != 0);
                        default: return Bool(c == 0);
                    }
                }
            }
            return left;
        }

        private string ParseSum()
        {
            string left = ParseProduct();
            while (true)
            {
                bool plus = MatchSymbol("+");
                if (!plus && !MatchSymbol("-"))
                    return left;
                string right = ParseProduct();
                double a, b;
                if (IsNumber(left, out a) && IsNumber(right, out b))
                    left = Number(plus ? a + b : a - b);
                else if (plus)
                    left = left + right;
                else if (m_evaluate)
                    throw new FormulaInterpreterException("'" + left + "' - '" + right + "' is not a number");
            }
        }

        private string ParseProduct()
        {
            string left = ParseUnary();
            while (true)
            {
                char op;
                if (MatchSymbol("*")) op = '*';
                else if (MatchSymbol("/")) op = '/';
                else if (MatchWord("Mod")) op = '%';
                else return left;
                string right = ParseUnary();
                if (!m_evaluate)
                    continue;
                double a, b;
                if (!IsNumber(left, out a) || !IsNumber(right, out b))
                    throw new FormulaInterpreterException("'" + left + "' " + op + " '" + right + "' is not a number");
                if (op != '*' && b == 0)
                    throw new FormulaInterpreterException("Division by zero");
                left = Number(op == '*' ? a * b : op == '/' ? a / b : a % b);
            }
        }

        private string ParseUnary()
        {
            if (MatchSymbol("-"))
            {
                string v = ParseUnary();
                double d;
                if (!IsNumber(v, out d))
                {
                    if (m_evaluate)
                        throw new FormulaInterpreterException("'-" + v + "' is not a number");
                    return v;
                }
                return Number(-d);
            }
            return ParsePrimary();
        }

        private string ParsePrimary()
        {
            SkipSpace();
            char c = Peek();
            if (c == '(')
            {
                m_pos++;
                string v = ParseExpression();
                if (!MatchSymbol(")"))
                    throw new FormulaInterpreterException("Missing ')'");
                return v;
            }
            if (c == '{')
            {
                int end = m_text.IndexOf('}', m_pos);
                if (end < 0)
                    throw new FormulaInterpreterException("Missing '}'");
                string name = m_text.Substring(m_pos + 1, end - m_pos - 1).Trim();
                m_pos = end + 1;
                if (name.Length == 0)
                    throw new FormulaInterpreterException("Empty reference {}");
                return m_evaluate ? (m_provider.GetVariableValue(name) ?? string.Empty) : "0";
            }
            if (c == '"' || c == '\'')
            {
                int end = m_text.IndexOf(c, m_pos + 1);
                if (end < 0)
                    throw new FormulaInterpreterException("Missing closing quote");
                string s = m_text.Substring(m_pos + 1, end - m_pos - 1);
                m_pos = end + 1;
                return s;
            }
            if (char.IsDigit(c) || c == '.')
            {
                int start = m_pos;
                while (m_pos < m_text.Length && (char.IsDigit(m_text[m_pos]) || m_text[m_pos] == '.'))
                    m_pos++;
                if (m_pos < m_text.Length && (m_text[m_pos] == 'e' || m_text[m_pos] == 'E'))
                {
                    m_pos++;
                    if (Peek() == '+' || Peek() == '-')
                        m_pos++;
                    while (m_pos < m_text.Length && char.IsDigit(m_text[m_pos]))
                        m_pos++;
                }
                double d;
                string n = m_text.Substring(start, m_pos - start);
                if (!IsNumber(n, out d))
                    throw new FormulaInterpreterException("'" + n + "' is not a number");
                return Number(d);
            }
            if (char.IsLetter(c) || c == '_')
            {
                string word = ReadWord();
                SkipSpace();
                if (Peek() == '(')
                {
                    m_pos++;
                    return CallFunction(word);
                }
                return word;
            }
            if (c == '\0')
                throw new FormulaInterpreterException("Unexpected end of formula");
            throw new FormulaInterpreterException("Unexpected '" + c + "'");
        }

        /// <summary>The arguments after '(' up to the matching ')'.</summary>
        private List<string> ParseArguments()
        {
            List<string> args = new List<string>();
            if (MatchSymbol(")"))
                return args;
            do
            {
                args.Add(ParseExpression());
            } while (MatchSymbol(","));
            if (!MatchSymbol(")"))
                throw new FormulaInterpreterException("Missing ')'");
            return args;
        }

        private static void Need(string name, List<string> args, int count)
        {
            if (args.Count < count)
                throw new FormulaInterpreterException(name + " needs " + count.ToString(CultureInfo.InvariantCulture) + " argument(s)");
        }

        private string CallFunction(string name)
        {
            if (string.Compare(name, "Conditional", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Only the branch that is chosen is evaluated.
                string condition = ParseExpression();
                if (!MatchSymbol(","))
                    throw new FormulaInterpreterException("Conditional needs 3 arguments");
                bool evaluate = m_evaluate;
                bool take = !evaluate || IsTrue(condition);
                string ifTrue, ifFalse;
                SetEvaluate(evaluate && take);
                ifTrue = ParseExpression();
                if (!MatchSymbol(","))
                    throw new FormulaInterpreterException("Conditional needs 3 arguments");
                SetEvaluate(evaluate && !take);
                ifFalse = ParseExpression();
                SetEvaluate(evaluate);
                if (!MatchSymbol(")"))
                    throw new FormulaInterpreterException("Missing ')'");
                return evaluate ? (take ? ifTrue : ifFalse) : string.Empty;
            }
            List<string> args = ParseArguments();
            double d;
            switch (name.ToLowerInvariant())
            {
                case "optioninstalled":
                    Need(name, args, 1);
                    return m_evaluate ? Bool(m_provider.IsOptionInstalled(args[0])) : "0";
                case "inifilevalue":
                    Need(name, args, 3);
                    return m_evaluate ? (m_provider.GetINIFileValue(args[0], args[1], args[2]) ?? string.Empty) : string.Empty;
                case "abs":
                    Need(name, args, 1);
                    if (!m_evaluate)
                        return "0";
                    if (!IsNumber(args[0], out d))
                        throw new FormulaInterpreterException("abs: '" + args[0] + "' is not a number");
                    return Number(Math.Abs(d));
                case "round":
                    Need(name, args, 1);
                    if (!m_evaluate)
                        return "0";
                    double places = 0;
                    if (!IsNumber(args[0], out d) || (args.Count > 1 && !IsNumber(args[1], out places)))
                        throw new FormulaInterpreterException("round: not a number");
                    return Number(Math.Round(d, (int)places, MidpointRounding.AwayFromZero));
                case "queryuser":
                    Need(name, args, 2);
                    return m_evaluate ? (m_provider.QueryUser(args[0], args[1], args.Count > 2 ? args[2] : string.Empty, args.Count > 3 ? args[3] : string.Empty) ?? string.Empty) : string.Empty;
                case "findvial":
                    Need(name, args, 2);
                    return m_evaluate ? (m_provider.FindVial(args[0], args[1]) ?? string.Empty) : string.Empty;
                case "not":
                    Need(name, args, 1);
                    return Bool(!IsTrue(args[0]));
                default:
                    throw new FormulaInterpreterException("Unknown function '" + name + "'");
            }
        }

        /// <summary>Switches evaluation off for a branch that is only parsed.</summary>
        private void SetEvaluate(bool evaluate)
        {
            m_evaluate = evaluate;
        }
    }
}
