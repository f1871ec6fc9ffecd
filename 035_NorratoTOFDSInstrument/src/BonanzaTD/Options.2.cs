using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class Options
    {
        /// <summary>
        /// A value of a Windows INI file ("[Section]" lines, then "Field=Value" lines; ';'
        /// starts a comment). The file is found as ParseRelativePath finds it; the section and
        /// field names ignore case. Empty when the file, section or field is missing.
        /// </summary>
        public string GetINIFile(string sFile, string sSection, string sField)
        {
            string path = ParseRelativePath(sFile);
            if (!File.Exists(path))
                return string.Empty;
            bool inSection = false;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";"))
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = string.Compare(line.Substring(1, line.Length - 2).Trim(), sSection, true) == 0;
                    continue;
                }
                int pos = line.IndexOf('=');
                if (inSection && pos > 0 && string.Compare(line.Substring(0, pos).Trim(), sField, true) == 0)
                    return line.Substring(pos + 1).Trim();
            }
            return string.Empty;
        }

        /// <summary>Removes a whole section of the instrument's settings.</summary>
        public void DeleteSetting(string sSection)
        {
            RegistryKey key = Preferences.NorratoRegistryKey;
            if (null == key)
                return;
            try
            {
                key.DeleteSubKeyTree(m_sBase + "\\" + sSection, false);
            }
            finally
            {
                key.Close();
            }
        }

        /// <summary>
        /// Loads a new document from XML text (starting with '&lt;') or from a file into docXml;
        /// a document the caller held there is left as it was. A failure gives false and is
        /// traced; with bReportError the trace carries the exception, otherwise one line.
        /// </summary>
        public static bool LoadDomDocument(ref XmlDocument docXml, string sXMLFile, bool bReportError)
        {
            docXml = new XmlDocument();
            try
            {
                if (string.IsNullOrEmpty(sXMLFile))
                    return false;
                if (sXMLFile.TrimStart().StartsWith("<"))
                    docXml.LoadXml(sXMLFile);
                else
                    docXml.Load(sXMLFile);
                return true;
            }
            catch (Exception ex)
            {
                if (bReportError)
                    Tracer.Exception(ex);
                else
                    Tracer.Info("LoadDomDocument: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The rest of the provider that evaluates the configuration template's formulas from
        /// the stored options. The template only tests values and options; the run-time actions
        /// are not available while the configuration is built.
        /// </summary>
        public partial class OptionsInterpreterStub
        {
            /// <summary>An option is installed when its stored value is "1" or "True".</summary>
            public virtual bool IsOptionInstalled(string sOption)
            {
                string s = GetVariableValue(sOption);
                return s == "1" || string.Compare(s, "True", true) == 0;
            }

            /// <summary>Sets a template variable for the formulas that follow.</summary>
            public virtual void SetVariable(string sVarName, string sVarValue)
            {
                m_colVarValues[sVarName] = sVarValue;
            }

            public virtual string QueryUser(string sCaption, string sPrompt, string sButtons, string sFields)
            {
                throw new NotImplementedException("QueryUser not implemented in OptionsInterpreterStub IForumlaValueProvider stub.");
            }
            public virtual string FindVial(string sContainer, string sIndex)
            {
                throw new NotImplementedException("FindVial not implemented in OptionsInterpreterStub IForumlaValueProvider stub.");
            }
            public virtual void ApplyState(string sState)
            {
                throw new NotImplementedException("ApplyState not implemented in OptionsInterpreterStub IForumlaValueProvider stub.");
            }
            public virtual void JumpToState(string sState)
            {
                throw new NotImplementedException("JumpToState not implemented in OptionsInterpreterStub IForumlaValueProvider stub.");
            }
            public virtual void AuditMessage(string sState)
            {
                throw new NotImplementedException("AuditMessage not implemented in OptionsInterpreterStub IForumlaValueProvider stub.");
            }
            public virtual void TagCommands(string sState)
            {
                throw new NotImplementedException("TagCommands not implemented in OptionsInterpreterStub IForumlaValueProvider stub.");
            }
            public virtual void RestartSample()
            {
                throw new NotImplementedException("RestartSample not implemented in OptionsInterpreterStub IForumlaValueProvider stub.");
            }
            public virtual void NextSample(string sError)
            {
                throw new NotImplementedException("NextSample not implemented in OptionsInterpreterStub IForumlaValueProvider stub.");
            }
            public virtual void NextState()
            {
                throw new NotImplementedException("NextState not implemented in OptionsInterpreterStub IForumlaValueProvider stub.");
            }
            public virtual void PauseSample(string sError)
            {
                throw new NotImplementedException("PauseSample not implemented in OptionsInterpreterStub IForumlaValueProvider stub.");
            }
            public virtual void Warning(string sError)
            {
                throw new NotImplementedException("Warning not implemented in OptionsInterpreterStub IForumlaValueProvider stub.");
            }
            public virtual void EndSequence(string sError)
            {
                throw new NotImplementedException("EndSequence not implemented in OptionsInterpreterStub IForumlaValueProvider stub.");
            }
        }
    }
}
