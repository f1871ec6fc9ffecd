/*
 * Declares the lexer's token kinds and the context an evaluator uses to look up variables through
 * a value callback and to call named functions on double arguments.
 */
namespace Brimerel.Torrerix.Adapt.Signature.SimpleExpressionEngine
{
   internal interface IContext
   {
      bool TryResolveVariable(string name, System.Func<string, string> valueRetriever, out string value);
      double CallFunction(string name, double[] arguments);
   }

   /// <summary>
   /// Tokens of the lexer.
   /// </summary>
   internal enum Token
   {
      /// <summary>
      /// EOF is pinned to zero, so a default Token value reads as end of input.
      /// </summary>
      EOF = 0, Add, Subtract, Multiply, Divide, LessThan, LessThanOrEqual,
      Equal, NotEqual, GreaterThan, GreaterThanOrEqual, OpenParens,
      CloseParens, Comma, Identifier, Number
   }
}
