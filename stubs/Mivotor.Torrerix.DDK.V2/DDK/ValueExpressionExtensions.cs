// Stand-in for the DDK V2 value expressions: the one-argument Parse the plug-ins call, which parses
// with the standard options (no further options).
namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor
{
    public static class ValueExpressionExtensions
    {
        public static void Parse(this IValueExpression expression, string text)
        {
            expression.Parse(text, ExpressionParseOptions.Standard);
        }
    }
}
