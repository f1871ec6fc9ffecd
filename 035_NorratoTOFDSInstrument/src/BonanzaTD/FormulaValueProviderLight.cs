/*
 * Implements IFormulaValueProvider with members that all throw NotImplementedException, so a call
 * that reaches any member not overridden fails at once instead of returning a value. Every member
 * is virtual, which lets a derived class override only the lookups and sequence actions it needs
 * while the rest keep throwing. The class holds no fields, so there is no shared state and no
 * required call order.
 */
using System;
using TofTrace;
using Norrato.TOFDS.Variables;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
	/// <summary>
	/// Minimal IFormulaValueProvider stub; none of its members are implemented.
	/// </summary>
	public class FormulaValueProviderLight : IFormulaValueProvider
	{
        /// <summary>
        /// A caller gets an exception here, never null or an empty string, so a missing override
        /// cannot pass for an unset variable.
        /// </summary>
        public virtual string GetVariableValue(string sVarName)
        {
            throw new NotImplementedException("GetVariableValue not implemented in FormulaValueProviderLight IForumlaValueProvider stub.");
        }

        public virtual string GetSampleId()
        {
            throw new NotImplementedException("GetSampleId not implemented in FormulaValueProviderLight IForumlaValueProvider stub.");
        }

        /// <summary>
        /// Throws rather than returning false, so a caller cannot read a missing override as an
        /// option that is not installed.
        /// </summary>
        public virtual bool IsOptionInstalled(string sOption)
        {
            throw new NotImplementedException("IsOptionInstalled not implemented in FormulaValueProviderLight IForumlaValueProvider stub.");
        }

        public virtual string GetINIFileValue(string sINIFile, string sINISection, string sINIField)
        {
            throw new NotImplementedException("GetINIFileValue not implemented in FormulaValueProviderLight IForumlaValueProvider stub.");
        }

        public virtual string QueryUser(string sCaption, string sPrompt, string sButtons, string sFields)
        {
            throw new NotImplementedException("QueryUser not implemented in FormulaValueProviderLight IForumlaValueProvider stub.");
        }

        public virtual string FindVial(string sContainer, string sIndex)
        {
            throw new NotImplementedException("FindVial not implemented in FormulaValueProviderLight IForumlaValueProvider stub.");
        }

        /// <summary>
        /// The void actions throw as well; none has a silent no-op default, so a subclass must
        /// override each one it expects to be invoked.
        /// </summary>
        public virtual void ApplyState(string sState)
        {
            throw new NotImplementedException("ApplyState not implemented in FormulaValueProviderLight IForumlaValueProvider stub.");
        }

        public virtual void JumpToState(string sState)
        {
            throw new NotImplementedException("JumpToState not implemented in FormulaValueProviderLight IForumlaValueProvider stub.");
        }

        public virtual void AuditMessage(string sState)
        {
            throw new NotImplementedException("AuditMessage not implemented in FormulaValueProviderLight IForumlaValueProvider stub.");
        }

        public virtual void TagCommands(string sState)
        {
            throw new NotImplementedException("TagCommands not implemented in FormulaValueProviderLight IForumlaValueProvider stub.");
        }

        /// <summary>
        /// Writes fail the same way reads do: overriding GetVariableValue alone still leaves
        /// SetVariable throwing.
        /// </summary>
        public virtual void SetVariable(string sVarName, string sVarValue)
        {
            throw new NotImplementedException("SetVariable not implemented in FormulaValueProviderLight IForumlaValueProvider stub.");
        }

        /// <summary>
        /// The sample and sequence control members from here to the end follow the same pattern and
        /// throw on every call.
        /// </summary>
        public virtual void RestartSample()
        {
            throw new NotImplementedException("RestartSample not implemented in ReportingOptions IForumlaValueProvider stub.");
        }

        public virtual void NextSample(string sError)
        {
            throw new NotImplementedException("NextSample not implemented in ReportingOptions IForumlaValueProvider stub.");
        }

        public virtual void NextState()
        {
            throw new NotImplementedException("NextState not implemented in ReportingOptions IForumlaValueProvider stub.");
        }

        public virtual void PauseSample(string sError)
        {
            throw new NotImplementedException("PauseSample not implemented in ReportingOptions IForumlaValueProvider stub.");
        }

        public virtual void Warning(string sError)
        {
            throw new NotImplementedException("Warning not implemented in ReportingOptions IForumlaValueProvider stub.");
        }

        public virtual void EndSequence(string sError)
        {
            throw new NotImplementedException("EndSequence not implemented in ReportingOptions IForumlaValueProvider stub.");
        }


	}
}
