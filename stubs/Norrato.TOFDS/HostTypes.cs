// Stands in for the TOFDS host's user manager, status digests, editors, validators and the
// small value types the host hands to its libraries.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace Norrato.TOFDS.GlobalObject
{
    /// <summary>Edition of the application.</summary>
    public enum ApplicationFlavour { Standard = 0, OEM = 1, Production = 2, EtdLandry = 3, Standalone = 4 }

    /// <summary>Units of a report column.</summary>
    public enum Units { None = 0, Seconds, Minutes, Mass, Area, Height }

    /// <summary>Status of a data processing or instrument module.</summary>
    public enum DPAStatus
    {
        Idle = 0, Ready, NotReady, Running, Busy, Error, Offline,
        // The instrument plug-ins' states (035): engine and queue states, then the sample
        // cycle the application drives. DPA_DIAGNOSTIC is a flag added to any of them.
        Unknown, Connecting, Active, Complete, Paused, Stopped, Fault, Queued, Preparing,
        PresetsSet, OverlapArmed, PostAnalysisColdTrapHold, ConfigurationError, MethodError,
        dpaStatusOffline, dpaHolding, STATUS_CLOSED, DPA_READY, DPA_HARDWARE_ERROR,
        SAMPLE_PREPARING, SAMPLE_PRIMARY_DESORB, SAMPLE_READY_TO_ACQUIRE, SAMPLE_ACQUIRING,
        SAMPLE_PREPARE_STOP,
        DPA_DIAGNOSTIC = 0x1000
    }

    /// <summary>A processing method offered for a file.</summary>
    public class MethodDefinition
    {
        public string m_desc;
        public string m_class;
        /// <summary>The method's number among an instrument's default methods.</summary>
        public int MethodIndex;
        /// <summary>The method's top element: the class that runs it and its stored parameters.</summary>
        public MethodElement m_root;

        public MethodDefinition()
        {
        }

        public MethodDefinition(string desc, string cls)
        {
            m_desc = desc;
            m_class = cls;
        }

        /// <summary>One element of a method: its class, description and archived parameters.</summary>
        public class MethodElement
        {
            public string className;
            public string description;
            public byte[] archiveParameters;
            public int iDDId;

            public MethodElement(string cls)
            {
                className = cls;
            }
        }
    }

    /// <summary>
    /// The signed-in user and their settings, held in memory.
    /// </summary>
    public static class UserManager
    {
        private static readonly Dictionary<string, string> m_values = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> m_defaults = new Dictionary<string, string>();

        public static string CurrentUser = Environment.UserName;

        private static string Key(Enum item)
        {
            return item.GetType().Name + "." + item.ToString();
        }

        public static void AddDefaultUserConfigurationValue(string key, object value)
        {
            lock (m_values)
                m_defaults[key] = value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static void AddDefaultUserConfigurationValue(Enum item, object value)
        {
            AddDefaultUserConfigurationValue(Key(item), value);
        }

        /// <summary>The user's value, else the default, else empty.</summary>
        public static string GetUserConfigValue(string key)
        {
            string value;
            lock (m_values)
            {
                if (m_values.TryGetValue(key, out value) || m_defaults.TryGetValue(key, out value))
                    return value;
            }
            return string.Empty;
        }

        public static string GetUserConfigValue(Enum item)
        {
            return GetUserConfigValue(Key(item));
        }

        public static bool GetUserConfigValueBool(Enum item)
        {
            string v = GetUserConfigValue(item);
            return v == "1" || string.Compare(v, "true", StringComparison.OrdinalIgnoreCase) == 0;
        }

        public static double GetUserConfigValueDbl(Enum item)
        {
            double d;
            return double.TryParse(GetUserConfigValue(item), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0;
        }

        public static void SetUserConfigValue(string key, string value)
        {
            lock (m_values)
                m_values[key] = value;
        }

        public static void SetUserConfigValue(Enum item, string value)
        {
            SetUserConfigValue(Key(item), value);
        }
    }

    /// <summary>A list item showing a text for a value.</summary>
    public class ListItemHolder
    {
        public object Value;
        public string Text;

        /// <summary>The item's name: its value as text.</summary>
        public string Name { get { return Value == null ? string.Empty : Value.ToString(); } }

        public ListItemHolder(object value, string text)
        {
            Value = value;
            Text = text;
        }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>A list item showing a text for an enum value.</summary>
    public class EnumItemHolder
    {
        public Enum Item;
        public string Text;

        public EnumItemHolder(Enum item, string text)
        {
            Item = item;
            Text = text;
        }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>One value an instrument reports in its status digest.</summary>
    public class StatusDigestEntry
    {
        public string Instrument;
        public string UntranslatedInstrument;
        public string Name;
        public string DisplayName;
        public string DisplayValue;
        public string Unit;
        public double Actual;
        public double SetPoint;

        public StatusDigestEntry()
        {
        }

        /// <summary>An entry with its set point and actual value (double.MinValue when unknown).</summary>
        public StatusDigestEntry(string instrument, string untranslatedInstrument, string name, string displayName, string unit, double setPoint, double actual)
        {
            Instrument = instrument;
            UntranslatedInstrument = untranslatedInstrument;
            Name = name;
            DisplayName = displayName;
            Unit = unit;
            SetPoint = setPoint;
            Actual = actual;
        }
    }

    /// <summary>
    /// An instrument's status digest: its status, summary, flags and values by category.
    /// </summary>
    public interface IStatusDigest
    {
        event EventHandler StatusUpdate;
        string InstrumentCategory { get; }
        DPAStatus StatusCode { get; }
        List<string> SummaryString { get; }
        List<KeyValuePair<string, bool>> BooleanItems { get; }
        List<string> Categories { get; }
        List<string> AllCategoryItems(string category);
        List<StatusDigestEntry> CategoryItems(string category, bool bShowAll);
        void ActivateItem(string instrument, string name, bool bActive);
        string LocalizeString(string text);
        void Close();
    }

    /// <summary>An editor of a sequence field that can draw its value as a thumbnail.</summary>
    public interface IParameterEditor
    {
        Image CreateThumbnail(string key, object value, SizeF size);
    }

    /// <summary>Gives the limits a sequence field's value must keep.</summary>
    public interface ISequenceFieldValidator
    {
        KeyValuePair<double, double> ValidationLimits(string validatorData, Dictionary<string, string> sampleValues);
    }
}
