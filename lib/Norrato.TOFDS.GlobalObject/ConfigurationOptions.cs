using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Norrato.TOFDS.GlobalObject
{
    /// <summary>
    /// A page of the options dialog. Controls bound with AddConfigOption show a global or
    /// user setting; ApplyChanges stores them and IsConfigurationChanged compares them with the
    /// stored values.
    /// </summary>
    public class ConfigurationOptions : UserControl
    {
        private readonly List<KeyValuePair<Control, KeyValuePair<Enum, ConfigurationOptionType>>> m_options = new List<KeyValuePair<Control, KeyValuePair<Enum, ConfigurationOptionType>>>();

        /// <summary>Raised when a bound control's value changes.</summary>
        public event EventHandler ConfigValueChanged;

        /// <summary>The heading the page is listed under.</summary>
        public virtual string Category { get { return string.Empty; } }

        /// <summary>Position of the page among the options pages.</summary>
        public virtual int Order { get { return 0; } }

        /// <summary>
        /// The instrument class the page belongs to; the page is shown only when that instrument
        /// is configured. Empty for application pages.
        /// </summary>
        public virtual string InstrumentConfigured { get { return string.Empty; } }

        /// <summary>True when the page needs the sequencer, handed over by SetSequenceEngine.</summary>
        public virtual bool UsesSequenceEngine { get { return false; } }

        public virtual void SetSequenceEngine(Norrato.TOFDS.Sequencing.TOFDSSequencer seqEngine)
        {
            SequenceEngine = seqEngine;
        }

        /// <summary>The sequencer handed over by SetSequenceEngine, or null.</summary>
        public Norrato.TOFDS.Sequencing.TOFDSSequencer SequenceEngine { get; private set; }

        /// <summary>
        /// Binds a control to a setting and shows the stored value in it.
        /// </summary>
        public void AddConfigOption(Control control, Enum item, ConfigurationOptionType type)
        {
            m_options.Add(new KeyValuePair<Control, KeyValuePair<Enum, ConfigurationOptionType>>(control, new KeyValuePair<Enum, ConfigurationOptionType>(item, type)));
            ShowValue(control, Stored(item, type));
            if (control is CheckBox)
                ((CheckBox)control).CheckedChanged += (s, e) => FireConfigValueChanged();
            else
                control.TextChanged += (s, e) => FireConfigValueChanged();
        }

        protected void FireConfigValueChanged()
        {
            if (ConfigValueChanged != null)
                ConfigValueChanged(this, EventArgs.Empty);
        }

        /// <summary>Raises ConfigValueChanged for a change a page's own handler saw.</summary>
        protected void FireConfigValueChanged(object sender, EventArgs e)
        {
            if (ConfigValueChanged != null)
                ConfigValueChanged(sender, e ?? EventArgs.Empty);
        }

        /// <summary>Puts the page's texts in the user's language.</summary>
        protected void localizeStrings()
        {
            Localization.Localize(this);
        }

        protected void raise_ConfigValueChanged(object sender, EventArgs e)
        {
            FireConfigValueChanged(sender, e);
        }

        private static string Stored(Enum item, ConfigurationOptionType type)
        {
            return type != ConfigurationOptionType.User ? Preferences.GlobalSetting(item) : UserManager.GetUserConfigValue(item);
        }

        private static string ValueOf(Control control)
        {
            if (control is CheckBox)
                return ((CheckBox)control).Checked ? "1" : "0";
            return control.Text;
        }

        /// <summary>A stored value as its control gives it back: a check box's "1"/"True" is "1", anything else "0".</summary>
        private static string Comparable(Control control, string stored)
        {
            if (control is CheckBox)
                return stored == "1" || string.Compare(stored, "true", StringComparison.OrdinalIgnoreCase) == 0 ? "1" : "0";
            return stored ?? string.Empty;
        }

        private static void ShowValue(Control control, string value)
        {
            if (control is CheckBox)
                ((CheckBox)control).Checked = value == "1" || string.Compare(value, "true", StringComparison.OrdinalIgnoreCase) == 0;
            else
                control.Text = value ?? string.Empty;
        }

        /// <summary>True when a bound control differs from its stored value.</summary>
        public virtual bool IsConfigurationChanged
        {
            get
            {
                foreach (var option in m_options)
                {
                    if (ValueOf(option.Key) != Comparable(option.Key, Stored(option.Value.Key, option.Value.Value)))
                        return true;
                }
                return false;
            }
        }

        /// <summary>Shows the stored values again.</summary>
        public virtual void InvalidateControls()
        {
            foreach (var option in m_options)
                ShowValue(option.Key, Stored(option.Value.Key, option.Value.Value));
        }

        /// <summary>Stores the values of the bound controls.</summary>
        public virtual void ApplyChanges()
        {
            foreach (var option in m_options)
            {
                if (option.Value.Value != ConfigurationOptionType.User)
                    Preferences.UpdateGlobalSetting(option.Value.Key, ValueOf(option.Key));
                else
                    UserManager.SetUserConfigValue(option.Value.Key, ValueOf(option.Key));
            }
        }
    }

    public delegate void MethodReloadEventHandler(object sender, VolatileData newVData);
}

namespace Norrato.TOFDS
{
    using Norrato.TOFDS.GlobalObject;

    /// <summary>
    /// A method's settings: values by key and context (1 value, 2 minimum, 3 maximum…), the
    /// keys that are variables per sample type, and the events that tell its pages of changes.
    /// </summary>
    public partial class VolatileData
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
        /// <summary>The keys that are variables: entered per sample rather than fixed in the method.</summary>
        protected List<string> m_Variables = new List<string>();

        public event MethodChangedEventHandler MethodChanged;
        public event MethodChangedEventHandler MethodReload;

        public string Name;
        /// <summary>The sample type whose variables apply.</summary>
        public string SampleType = string.Empty;
        /// <summary>The data source the method processes, if any.</summary>
        public IChartDataSource ChartDataSource;

        private static string Slot(string key, int context)
        {
            return context.ToString() + ":" + key;
        }

        public virtual string GetConfigValue(string key, string sDefault, int context)
        {
            object value;
            return m_values.TryGetValue(Slot(key, context), out value) && value != null ? value.ToString() : sDefault;
        }

        public object GetConfigValue(string key, object oDefault, int context)
        {
            object value;
            return m_values.TryGetValue(Slot(key, context), out value) ? value : oDefault;
        }

        /// <summary>
        /// Stores a value and raises MethodChanged. Returns an error text, empty when stored.
        /// A value outside the stored minimum (context 2) or maximum (context 3) is refused.
        /// </summary>
        public string SetConfigValue(string key, object value, int context)
        {
            double d, limit;
            if (context == 1 && value is string && double.TryParse((string)value, out d))
            {
                if (double.TryParse(GetConfigValue(key, "", 2), out limit) && d < limit)
                    return key + " < " + limit;
                if (double.TryParse(GetConfigValue(key, "", 3), out limit) && d > limit)
                    return key + " > " + limit;
            }
            m_values[Slot(key, context)] = value;
            if (MethodChanged != null)
                MethodChanged(this, this);
            return string.Empty;
        }

        public virtual string SetConfigValue(string key, string value, int context)
        {
            return SetConfigValue(key, (object)value, context);
        }

        /// <summary>Marks a key as a variable (unlocked), or not.</summary>
        public virtual void Variable(string key, bool bVariable)
        {
            if (bVariable && !m_Variables.Contains(key))
                m_Variables.Add(key);
            else if (!bVariable)
                m_Variables.Remove(key);
        }

        /// <summary>The variable keys (for any sample type); their values are added to names.</summary>
        public List<string> Variables(string sampleType, Dictionary<string, string> names)
        {
            if (names != null)
            {
                foreach (string key in m_Variables)
                    names[key] = GetConfigValue(key, string.Empty, 1);
            }
            return new List<string>(m_Variables);
        }

        public void ClearVariables()
        {
            m_Variables.Clear();
        }

        /// <summary>Takes over the MethodChanged handlers of another method.</summary>
        public void CopyMethodChanged(VolatileData other)
        {
            if (other != null && other.MethodChanged != null)
            {
                foreach (Delegate d in other.MethodChanged.GetInvocationList())
                    MethodChanged += (MethodChangedEventHandler)d;
            }
        }

        /// <summary>Tells the method's pages to load it again.</summary>
        public void FireReloadEvent(object sender)
        {
            if (MethodReload != null)
                MethodReload(sender, this);
        }

        public void FireMethodChanged(object sender)
        {
            if (MethodChanged != null)
                MethodChanged(sender, this);
        }
    }
}
