using System;
using System.Collections.Generic;
using Norrato.TOFDS.GlobalObject;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    /// <summary>
    /// The rest of the standby page's formula provider. The page only evaluates the enable and
    /// dependency formulas of its parameters: values come from the options, and the run-time
    /// actions are not available on an options page, as on the other options pages.
    /// </summary>
    public partial class StandbySettings
    {
        public virtual string GetSampleId()
        {
            return "Sample 1";
        }

        public virtual string GetINIFileValue(string sINIFile, string sINISection, string sINIField)
        {
            return this.m_arrOptions.GetINIFile(sINIFile, sINISection, sINIField);
        }

        public virtual string QueryUser(string sCaption, string sPrompt, string sButtons, string sFields)
        {
            throw new NotImplementedException("QueryUser not implemented in StandbySettings IForumlaValueProvider stub.");
        }
        public virtual string FindVial(string sContainer, string sIndex)
        {
            throw new NotImplementedException("FindVial not implemented in StandbySettings IForumlaValueProvider stub.");
        }
        public virtual void ApplyState(string sState)
        {
            throw new NotImplementedException("ApplyState not implemented in StandbySettings IForumlaValueProvider stub.");
        }
        public virtual void JumpToState(string sState)
        {
            throw new NotImplementedException("JumpToState not implemented in StandbySettings IForumlaValueProvider stub.");
        }
        public virtual void AuditMessage(string sState)
        {
            throw new NotImplementedException("AuditMessage not implemented in StandbySettings IForumlaValueProvider stub.");
        }
        public virtual void TagCommands(string sState)
        {
            throw new NotImplementedException("TagCommands not implemented in StandbySettings IForumlaValueProvider stub.");
        }
        public virtual void SetVariable(string sVarName, string sVarValue)
        {
            throw new NotImplementedException("SetVariable not implemented in StandbySettings IForumlaValueProvider stub.");
        }
        public virtual void RestartSample()
        {
            throw new NotImplementedException("RestartSample not implemented in StandbySettings IForumlaValueProvider stub.");
        }
        public virtual void NextSample(string sError)
        {
            throw new NotImplementedException("NextSample not implemented in StandbySettings IForumlaValueProvider stub.");
        }
        public virtual void NextState()
        {
            throw new NotImplementedException("NextState not implemented in StandbySettings IForumlaValueProvider stub.");
        }
        public virtual void PauseSample(string sError)
        {
            throw new NotImplementedException("PauseSample not implemented in StandbySettings IForumlaValueProvider stub.");
        }
        public virtual void Warning(string sError)
        {
            throw new NotImplementedException("Warning not implemented in StandbySettings IForumlaValueProvider stub.");
        }
        public virtual void EndSequence(string sError)
        {
            throw new NotImplementedException("EndSequence not implemented in StandbySettings IForumlaValueProvider stub.");
        }

        /// <summary>
        /// The id of the most recent issue of the method with this name, from the sequencer's
        /// methods; Guid.Empty when there is no sequencer or no such method.
        /// </summary>
        private Guid FindMostRecentMethodIssue(string sMethodName)
        {
            Guid found = Guid.Empty;
            if (null != this.SequenceEngine)
            {
                foreach (KeyValuePair<Guid, string> method in this.SequenceEngine.AllMethodIds())
                {
                    if (string.Compare(method.Value, sMethodName, true) == 0)
                        found = method.Key;
                }
            }
            return found;
        }
    }
}
