using System.Collections.Generic;
using System.IO;

namespace Brimerel.Torrerix.Adapt.Signature.SimpleExpressionEngine
{
    /// <summary>
    /// Builds the node tree of one expression. Precedence from low to high: comparisons, + and -,
    /// * and /, unary + and -, then numbers, names, function calls and parentheses.
    /// </summary>
    internal class Parser
    {
        private readonly Tokenizer m_Tokenizer;

        internal Parser(Tokenizer tokenizer)
        {
            m_Tokenizer = tokenizer;
        }

        /// <summary>
        /// Parses the whole input; text left over after the expression throws.
        /// </summary>
        internal Node ParseExpression()
        {
            var expression = ParseComparison();
            if (m_Tokenizer.Token != Token.EOF)
            {
                throw new InvalidDataException("Unexpected characters at end of expression");
            }
            return expression;
        }

        private Node ParseComparison()
        {
            var lhs = ParseAddSubtract();
            while (m_Tokenizer.Token >= Token.LessThan && m_Tokenizer.Token <= Token.GreaterThanOrEqual)
            {
                var op = new Operator(m_Tokenizer.Token);
                m_Tokenizer.NextToken();
                lhs = new NodeBinary(lhs, ParseAddSubtract(), op);
            }
            return lhs;
        }

        private Node ParseAddSubtract()
        {
            var lhs = ParseMultiplyDivide();
            while (m_Tokenizer.Token == Token.Add || m_Tokenizer.Token == Token.Subtract)
            {
                var op = new Operator(m_Tokenizer.Token);
                m_Tokenizer.NextToken();
                lhs = new NodeBinary(lhs, ParseMultiplyDivide(), op);
            }
            return lhs;
        }

        private Node ParseMultiplyDivide()
        {
            var lhs = ParseUnary();
            while (m_Tokenizer.Token == Token.Multiply || m_Tokenizer.Token == Token.Divide)
            {
                var op = new Operator(m_Tokenizer.Token);
                m_Tokenizer.NextToken();
                lhs = new NodeBinary(lhs, ParseUnary(), op);
            }
            return lhs;
        }

        private Node ParseUnary()
        {
            if (m_Tokenizer.Token == Token.Add || m_Tokenizer.Token == Token.Subtract)
            {
                var op = new Operator(m_Tokenizer.Token);
                m_Tokenizer.NextToken();
                return new NodeUnary(ParseUnary(), op);
            }
            return ParseLeaf();
        }

        private Node ParseLeaf()
        {
            switch (m_Tokenizer.Token)
            {
                case Token.Number:
                    var number = new NodeNumber(m_Tokenizer.Number);
                    m_Tokenizer.NextToken();
                    return number;

                case Token.OpenParens:
                    m_Tokenizer.NextToken();
                    var inner = ParseComparison();
                    Expect(Token.CloseParens);
                    return inner;

                case Token.Identifier:
                    var name = m_Tokenizer.Identifier;
                    m_Tokenizer.NextToken();
                    if (m_Tokenizer.Token != Token.OpenParens)
                    {
                        return new NodeVariable(name);
                    }
                    m_Tokenizer.NextToken();
                    var arguments = new List<Node>();
                    while (m_Tokenizer.Token != Token.CloseParens)
                    {
                        arguments.Add(ParseComparison());
                        if (m_Tokenizer.Token == Token.Comma)
                        {
                            m_Tokenizer.NextToken();
                        }
                        else if (m_Tokenizer.Token != Token.CloseParens)
                        {
                            throw new InvalidDataException("Expected ',' or ')' in call of " + name);
                        }
                    }
                    m_Tokenizer.NextToken();
                    return new NodeFunctionCall(name, arguments.ToArray());

                default:
                    throw new InvalidDataException($"Unexpected token: {m_Tokenizer.Token}");
            }
        }

        private void Expect(Token token)
        {
            if (m_Tokenizer.Token != token)
            {
                throw new InvalidDataException($"Expected {token} but found {m_Tokenizer.Token}");
            }
            m_Tokenizer.NextToken();
        }
    }
}
