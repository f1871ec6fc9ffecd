/*
 * Loads per-language XML string tables into a process-wide cache and looks up translated text in
 * it. addStrings turns a path into an En variant and a language variant, reads each String
 * element, applies an optional registry-based filter and stores the text under file name, type and
 * name, with later loads overwriting earlier ones. Each instance keeps its own ordered list of
 * file names, so translate searches only the files this instance loaded, in load order, and
 * otherwise returns the caller's default. The language set by setLanguage at the time of an
 * addStrings call picks the subfolder that is read.
 */
namespace Norrato.TOFDS.Instrument
{
    using Norrato.TOFDS.TracerUtils;
    using Microsoft.Win32;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Xml;

    public class Localize
    {
        /// <summary>
        /// Process-wide cache shared by every instance: lowercased file name, then lowercased type
        /// attribute, then lowercased name attribute, to the entry. The file name has no directory,
        /// so the En copy and the localized copy of one table land in the same slot.
        /// </summary>
        private static Dictionary<string, Dictionary<string, Dictionary<string, SValue>>> s_mapStrings = new Dictionary<string, Dictionary<string, Dictionary<string, SValue>>>();
        /// <summary>
        /// Lowercased file names this instance searches, in the order they were first loaded;
        /// translate scans them in this order and stops at the first hit.
        /// </summary>
        private List<string> m_mapStrings;
        /// <summary>
        /// Base key name put in front of InstrumentConfiguration\Options when filter attributes are
        /// checked in the registry.
        /// </summary>
        private string m_sBase;
        /// <summary>
        /// Language code used as a subfolder name; null after construction until setLanguage runs.
        /// </summary>
        private string m_sLang;

        /// <summary>
        /// Loads the En table first and then the current language's table under the same file key,
        /// so localized entries overwrite English ones and names the localization lacks keep their
        /// English text. The comparison ignores case, so a language of en loads only once.
        /// </summary>
        public void addStrings(string strXMLFile)
        {
            if (string.Compare(this.m_sLang, "En", true) != 0)
            {
                this.addStrings("En", strXMLFile);
            }
            this.addStrings(this.m_sLang, strXMLFile);
        }

        /// <summary>
        /// Builds the language-specific path, parses it and merges its String elements into the
        /// shared cache, registering the file with this instance. A missing file does nothing,
        /// unreadable XML is traced and skipped, and any other exception is traced by the outer
        /// catch, which ends processing of the rest of that file.
        /// </summary>
        private void addStrings(string sLang, string strXMLFile)
        {
            XmlNode node;
            XmlNode filterNode;
            int num;
            string str;
            int num2;
            string str2;
            string str3;
            XmlNodeList list = null;
            XmlDocument document = null;
            XmlNode root = null;
            IEnumerator enumerator = null;
            node = null;
            root = null;
            str2 = null;
            filterNode = null;
            str = null;
            str3 = null;
            try
            {
                // Both separators are searched so paths with backslashes, forward slashes or both
                // are handled; the later of the two wins below.
                num = strXMLFile.LastIndexOf(@"\");
                num2 = strXMLFile.LastIndexOf("/");
                document = new XmlDocument();
                // With no resolver, Load does not fetch external DTDs or entities the file refers
                // to.
                document.XmlResolver = null;
                // An empty language loads nothing.
                if (string.Compare(sLang, "") != 0)
                {
                    if (((num >= 0) && (num2 >= 0)) && (num2 > num))
                    {
                        num = num2;
                    }
                    else if ((num < 0) && (num2 >= 0))
                    {
                        num = num2;
                    }
                    if (num >= 0)
                    {
                        // Inserts the language folder before the file name, e.g.
                        // C:\res\strings.xml with De becomes C:\res\De\strings.xml, and a bare
                        // strings.xml becomes De\strings.xml.
                        strXMLFile = strXMLFile.Substring(0, num + 1) + sLang + @"\" + strXMLFile.Substring(num + 1);
                    }
                    else
                    {
                        strXMLFile = sLang + @"\" + strXMLFile;
                    }
                    if (File.Exists(strXMLFile))
                    {
                        try
                        {
                            document.Load(strXMLFile);
                        }
                        catch (Exception exception)
                        {
                            Tracer.Info("Invalid localization XML file:" + strXMLFile);
                            Tracer.Exception(exception, true, false);
                            return;
                        }
                        root = document.DocumentElement;
                        // Only direct String children of the root are read; type and name are
                        // lowercased so lookups ignore case.
                        list = root.SelectNodes("String");
                        enumerator = list.GetEnumerator();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                node = (XmlNode) enumerator.Current;
                                str3 = node.Attributes.GetNamedItem("type").Value.ToLower();
                                str = node.Attributes.GetNamedItem("name").Value.ToLower();
                                // An entry is included unless a non-empty filter attribute says
                                // otherwise.
                                bool flag = true;
                                filterNode = node.Attributes.GetNamedItem("filter");
                                if (null != filterNode)
                                {
                                    str2 = node.Attributes.GetNamedItem("filter").Value.ToLower();
                                    if (!string.IsNullOrEmpty(str2))
                                    {
                                        bool flag2 = false;
                                        // A leading ! inverts the filter: the entry is then kept
                                        // only when the option is not enabled.
                                        if (str2[0] == '!')
                                        {
                                            flag2 = true;
                                            str2 = str2.Substring(1);
                                        }
                                        flag = false;
                                        RegistryKey key3 = null;
                                        RegistryKey key = null;
                                        try
                                        {
                                            key3 = Preferences.NorratoRegistryKey;
                                            if (null != key3)
                                            {
                                                // Opened read-only. The option counts as enabled
                                                // only when its value is 1 or, ignoring case, True;
                                                // a missing key or a missing value, seen through the
                                                // n/a default, leaves the entry out, or in when
                                                // inverted.
                                                key = key3.OpenSubKey(this.m_sBase + @"\InstrumentConfiguration\Options", false);
                                                if (null != key)
                                                {
                                                    object strA = key.GetValue(str2, "n/a");
                                                    if ((strA != null) && (string.Compare(strA.ToString(), "n/a") != 0))
                                                    {
                                                        if (string.Compare(strA.ToString(), "1") == 0)
                                                        {
                                                            flag = true;
                                                        }
                                                        else if (string.Compare(strA.ToString(), "True", true) == 0)
                                                        {
                                                            flag = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        finally
                                        {
                                            // Both the options subkey and the root key obtained
                                            // for this entry are closed whether or not the lookup
                                            // succeeded.
                                            if (key != null)
                                            {
                                                key.Close();
                                                key.Dispose();
                                            }
                                            if (key3 != null)
                                            {
                                                key3.Close();
                                                key3.Dispose();
                                            }
                                        }
                                        if (flag2)
                                        {
                                            flag = !flag;
                                        }
                                    }
                                }
                                if (flag)
                                {
                                    // The replace attribute has the form N:c, where N is the
                                    // 1-based position in the default text where the substituted
                                    // part starts and the optional c is the character that ends
                                    // it; it is lowercased, so c is stored lowercase. Without the
                                    // attribute the entry gets start -1 and end '\0', meaning
                                    // plain text.
                                    string str4 = (node.Attributes.GetNamedItem("replace") != null) ? node.Attributes.GetNamedItem("replace").Value.ToLower() : string.Empty;
                                    str2 = str4;
                                    str4 = node.InnerText;
                                    num = -1;
                                    char ch = '\0';
                                    if (!string.IsNullOrEmpty(str2))
                                    {
                                        // The end character is taken only when something follows
                                        // the colon: 6:) gives start 6 and end ')', while 6: gives
                                        // start 6 and no end character.
                                        if (str2.IndexOf(':') < (str2.Length - 1))
                                        {
                                            ch = str2[str2.Length - 1];
                                        }
                                        num = Convert.ToInt32(str2.Substring(0, str2.IndexOf(':')));
                                        // A start of 0 is treated as 1 so translate's
                                        // Substring(start - 1) never gets -1.
                                        if (num == 0)
                                        {
                                            num = 1;
                                        }
                                    }
                                    try
                                    {
                                        // Writes to the static cache are serialized on the
                                        // dictionary itself because all instances share it.
                                        Monitor.Enter(s_mapStrings);
                                        string item = Path.GetFileName(strXMLFile).ToLower();
                                        if (!s_mapStrings.ContainsKey(item))
                                        {
                                            s_mapStrings.Add(item, new Dictionary<string, Dictionary<string, SValue>>());
                                        }
                                        if (!s_mapStrings[item].ContainsKey(str3))
                                        {
                                            s_mapStrings[item].Add(str3, new Dictionary<string, SValue>());
                                        }
                                        // A repeated type and name replaces the earlier entry,
                                        // which is how a later load overrides English text.
                                        if (!s_mapStrings[item][str3].ContainsKey(str))
                                        {
                                            s_mapStrings[item][str3].Add(str, new SValue(str4, num, ch));
                                        }
                                        else
                                        {
                                            s_mapStrings[item][str3][str] = new SValue(str4, num, ch);
                                        }
                                        if (!this.m_mapStrings.Contains(item))
                                        {
                                            this.m_mapStrings.Add(item);
                                        }
                                    }
                                    finally
                                    {
                                        Monitor.Exit(s_mapStrings);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // The enumerator is disposed when it supports it, as foreach would do.
                            IDisposable disposable = enumerator as IDisposable;
                            if (disposable != null)
                            {
                                disposable.Dispose();
                            }
                        }
                    }
                }
            }
            catch (Exception exception2)
            {
                Tracer.InfoFormat("Exception adding {0}", new object[] { strXMLFile });
                Tracer.Exception(exception2);
            }
        }

        /// <summary>
        /// sBase is used only to build the registry path for filters.
        /// </summary>
        public Localize(string sBase)
        {
            this.m_sBase = sBase;
            this.m_mapStrings = new List<string>();
        }

        /// <summary>
        /// Clears only this instance's search list; the shared cache keeps its entries, and a later
        /// addStrings of the same file overwrites them.
        /// </summary>
        public void clear()
        {
            this.m_mapStrings.Clear();
        }

        /// <summary>
        /// Matches against the lowercased bare file names stored by addStrings, so only a file name
        /// without a directory removes anything. The shared cache is left as is.
        /// </summary>
        public void removeStrings(string strXMLFile)
        {
            string item = strXMLFile.ToLower();
            if (this.m_mapStrings.Contains(item))
            {
                this.m_mapStrings.Remove(item);
            }
        }

        /// <summary>
        /// Affects later addStrings calls, which pick the subfolder from it, and translate, which
        /// returns defaults while the language is empty.
        /// </summary>
        public void setLanguage(string sLang)
        {
            this.m_sLang = sLang;
        }

        /// <summary>
        /// Returns the localized text for a type and name, or sDef when nothing matches or the
        /// language is empty. sDef is both the fallback and the source from which a replace segment
        /// is copied into the {0} of the stored value.
        /// </summary>
        public string translate(string sType, string sName, string sDef)
        {
            SValue value2;
            SValue value3;
            string str = null;
            string key = null;
            string str3 = null;
            string str4 = null;
            string candidate = null;
            key = null;
            value3 = null;
            str4 = null;
            value2 = null;
            str3 = null;
            str = sDef;
            if (string.Compare(this.m_sLang, "") != 0)
            {
                // Lookups use lowercase keys, as addStrings stored them.
                sType = sType.ToLower();
                str4 = sName.ToLower();
                foreach (string str5 in this.m_mapStrings)
                {
                    key = str5;
                    if (s_mapStrings[key].ContainsKey(sType))
                    {
                        if (s_mapStrings[key][sType].ContainsKey(str4))
                        {
                            value3 = s_mapStrings[key][sType][str4];
                            // Substitution happens only when the entry has a start position and
                            // its text contains {0}; otherwise the stored text is returned
                            // unchanged.
                            if ((value3.iRepStart >= 0) && value3.value.Contains("{0}"))
                            {
                                if (value3.cRepEnd != '\0')
                                {
                                    // Copies from 1-based position iRepStart through the end
                                    // character inclusive. Example: replace 6:) and sDef Gain
                                    // (dB): ')' is found at index 8, so Substring(5, 8 - 6 + 2)
                                    // gives (dB), and a stored value Amp {0} becomes Amp (dB).
                                    str = value3.value.Replace("{0}", sDef.Substring(value3.iRepStart - 1, (sDef.IndexOf(value3.cRepEnd, value3.iRepStart) - value3.iRepStart) + 2));
                                    break;
                                }
                                // Without an end character the rest of sDef from the start
                                // position is copied.
                                str = value3.value.Replace("{0}", sDef.Substring(value3.iRepStart - 1));
                                break;
                            }
                            str = value3.value;
                            break;
                        }
                        // For querytext with no exact name match, each stored name is treated as a
                        // pattern with {0}: the segment of sDef is put into it and the result
                        // compared to sDef ignoring case, so text with a varying part can still
                        // find its translation.
                        if (sType == "querytext")
                        {
                            bool flag = false;
                            foreach (string str6 in s_mapStrings[key][sType].Keys)
                            {
                                str3 = str6;
                                value2 = s_mapStrings[key][sType][str3];
                                // Entries whose start lies beyond sDef are skipped so Substring
                                // stays in range.
                                if ((value2.iRepStart >= 0) && (value2.iRepStart < sDef.Length))
                                {
                                    if (value2.cRepEnd != '\0')
                                    {
                                        int index = sDef.IndexOf(value2.cRepEnd, value2.iRepStart);
                                        if (index >= 0)
                                        {
                                            // This path copies up to but not including the end
                                            // character: with 6:) and Gain (dB) it takes
                                            // Substring(5, 3), which is (dB, so a stored name gain
                                            // {0}) rebuilds gain (dB) and matches.
                                            candidate = str3.Replace("{0}", sDef.Substring(value2.iRepStart - 1, (index - value2.iRepStart) + 1));
                                        }
                                        else
                                        {
                                            // If the end character is absent the candidate is
                                            // empty, which cannot equal sDef because sDef is
                                            // longer than the start position here.
                                            candidate = "";
                                        }
                                    }
                                    else
                                    {
                                        candidate = str3.Replace("{0}", sDef.Substring(value2.iRepStart - 1));
                                    }
                                    if (string.Compare(candidate, sDef, true) == 0)
                                    {
                                        if (value2.cRepEnd != '\0')
                                        {
                                            // The same segment goes into the stored translation.
                                            str = value2.value.Replace("{0}", sDef.Substring(value2.iRepStart - 1, (sDef.IndexOf(value2.cRepEnd, value2.iRepStart) - value2.iRepStart) + 1));
                                        }
                                        else
                                        {
                                            str = value2.value.Replace("{0}", sDef.Substring(value2.iRepStart - 1));
                                        }
                                        flag = true;
                                        break;
                                    }
                                }
                            }
                            // A pattern match ends the search over files; otherwise the next
                            // loaded file is tried.
                            if (flag)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            // Turns the {#956}/{#0956} and {#176}/{#0176} placeholders used in the tables into the
            // micro and degree signs, the reverse of SValue.ToString.
            if (!string.IsNullOrEmpty(str))
            {
                str = str.Replace("{#956}", "μ").Replace("{#176}", "°").Replace("{#0956}", "μ").Replace("{#0176}", "°");
            }
            return str;
        }

        /// <summary>
        /// One stored entry: the text, its 1-based replace start (-1 when none) and its end
        /// character ('\0' when none).
        /// </summary>
        public class SValue
        {
            public char cRepEnd;
            public int iRepStart;
            public string value;

            public SValue(string t, int i, [MarshalAs(UnmanagedType.U2)] char c)
            {
                this.value = t;
                this.iRepStart = i;
                this.cRepEnd = c;
            }

            /// <summary>
            /// Writes the entry as XML elements. Ampersands are escaped first so the &amp;lt; and
            /// &amp;gt; added later are not escaped twice; micro and degree signs go back to their
            /// placeholders, and the end character is written as its numeric code or as an empty
            /// repend element.
            /// </summary>
            public override string ToString()
            {
                string str = "";
                str = str + "<value>" + this.value.Replace("&", "&amp;").Replace("μ", "{#0956}").Replace("°", "{#0176}").Replace("<", "&lt;").Replace(">", "&gt;") + "</value>";
                str = str + "<repstart>" + this.iRepStart.ToString() + "</repstart>";
                if (this.cRepEnd == '\0')
                {
                    return (str + "<repend/>");
                }
                return (str + string.Format("<repend>{0}</repend>", (int) this.cRepEnd));
            }
        }
    }
}
