using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Brimerel.Torrerix.Adapt.Signature.SimpleExpressionEngine
{
    /// <summary>
    /// Splits an expression into tokens. Identifiers may hold dots, so "Pump.Pressure" is one
    /// token; "=" and "==" both mean Equal, "!=" and "&lt;&gt;" NotEqual.
    /// </summary>
    internal class Tokenizer
    {
        private readonly TextReader m_Reader;
        private char m_CurrentChar;

        internal Tokenizer(TextReader reader)
        {
            m_Reader = reader;
            NextChar();
            NextToken();
        }

        internal Token Token { get; private set; }

        internal double Number { get; private set; }

        internal string Identifier { get; private set; }

        private void NextChar()
        {
            int ch = m_Reader.Read();
            m_CurrentChar = ch < 0 ? '\0' : (char)ch;
        }

        internal void NextToken()
        {
            while (char.IsWhiteSpace(m_CurrentChar))
            {
                NextChar();
            }

            switch (m_CurrentChar)
            {
                case '\0': Token = Token.EOF; return;
                case '+': NextChar(); Token = Token.Add; return;
                case '-': NextChar(); Token = Token.Subtract; return;
                case '*': NextChar(); Token = Token.Multiply; return;
                case '/': NextChar(); Token = Token.Divide; return;
                case '(': NextChar(); Token = Token.OpenParens; return;
                case ')': NextChar(); Token = Token.CloseParens; return;
                case ',': NextChar(); Token = Token.Comma; return;
                case '=':
                    NextChar();
                    if (m_CurrentChar == '=') NextChar();
                    Token = Token.Equal;
                    return;
                case '!':
                    NextChar();
                    if (m_CurrentChar != '=') throw new InvalidDataException("Expected '=' after '!'");
                    NextChar();
                    Token = Token.NotEqual;
                    return;
                case '<':
                    NextChar();
                    Token = Token.LessThan;
                    if (m_CurrentChar == '=') { NextChar(); Token = Token.LessThanOrEqual; }
                    else if (m_CurrentChar == '>') { NextChar(); Token = Token.NotEqual; }
                    return;
                case '>':
                    NextChar();
                    Token = Token.GreaterThan;
                    if (m_CurrentChar == '=') { NextChar(); Token = Token.GreaterThanOrEqual; }
                    return;
            }

            if (char.IsDigit(m_CurrentChar) || m_CurrentChar == '.')
            {
                var sb = new StringBuilder();
                while (char.IsDigit(m_CurrentChar) || m_CurrentChar == '.' || char.ToLowerInvariant(m_CurrentChar) == 'e')
                {
                    var previous = char.ToLowerInvariant(m_CurrentChar);
                    sb.Append(m_CurrentChar);
                    NextChar();
                    if (previous == 'e' && (m_CurrentChar == '-' || m_CurrentChar == '+'))
                    {
                        sb.Append(m_CurrentChar);
                        NextChar();
                    }
                }
                Number = double.Parse(sb.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture);
                Token = Token.Number;
                return;
            }

            if (char.IsLetter(m_CurrentChar) || m_CurrentChar == '_')
            {
                var sb = new StringBuilder();
                while (char.IsLetterOrDigit(m_CurrentChar) || m_CurrentChar == '_' || m_CurrentChar == '.' || m_CurrentChar == ':')
                {
                    sb.Append(m_CurrentChar);
                    NextChar();
                }
                Identifier = sb.ToString();
                Token = Token.Identifier;
                return;
            }

            throw new InvalidDataException($"Unexpected character: {m_CurrentChar}");
        }
    }
}
