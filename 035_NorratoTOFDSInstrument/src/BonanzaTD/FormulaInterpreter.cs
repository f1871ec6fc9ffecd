/*
 * Declares an exception type carrying an optional message, and two static methods that each
 * forward their string and provider unchanged to a three-argument overload, passing true as the
 * extra argument.
 */
using System;

using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public class FormulaInterpreterException : Exception
    {
        public FormulaInterpreterException(string _msg)
            : base(_msg) { }
        
        /// <summary>
        /// With no argument, the message is left at the base Exception default.
        /// </summary>
        public FormulaInterpreterException()
        { 
        }
    }

    public partial class FormulaInterpreter
    {
        public static string ComputeValue( string szFormula, IFormulaValueProvider cOwner )
        {
            return ComputeValue( szFormula, cOwner, true );
        }

        public static string ExecuteAction( string szActionList, IFormulaValueProvider cOwner )
        {
            return ExecuteAction( szActionList, cOwner, true );
        }
    }
}
