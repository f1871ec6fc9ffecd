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

        private static string Stored(Enum item, ConfigurationOptionType type)
        {
            return type == ConfigurationOptionType.Global ? Preferences.GlobalSetting(item) : UserManager.GetUserConfigValue(item);
        }

        private static string ValueOf(Control control)
        {
            if (control is CheckBox)
                return ((CheckBox)control).Checked ? "1" : "0";
            return control.Text;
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
                    if (ValueOf(option.Key) != (Stored(option.Value.Key, option.Value.Value) ?? string.Empty) &&
                        !(option.Key is CheckBox && ValueOf(option.Key) == "0" && string.IsNullOrEmpty(Stored(option.Value.Key, option.Value.Value))))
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
                if (option.Value.Value == ConfigurationOptionType.Global)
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
    public class VolatileData
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
        private readonly Dictionary<string, List<string>> m_Variables = new Dictionary<string, List<string>>();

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

        public string GetConfigValue(string key, string sDefault, int context)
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

        public string SetConfigValue(string key, string value, int context)
        {
            return SetConfigValue(key, (object)value, context);
        }

        /// <summary>Marks a key as a variable (unlocked) of the current sample type, or not.</summary>
        public void Variable(string key, bool bVariable)
        {
            List<string> list;
            if (!m_Variables.TryGetValue(SampleType ?? string.Empty, out list))
                m_Variables[SampleType ?? string.Empty] = list = new List<string>();
            if (bVariable && !list.Contains(key))
                list.Add(key);
            else if (!bVariable)
                list.Remove(key);
        }

        /// <summary>The variable keys of a sample type; names of values are added to names.</summary>
        public List<string> Variables(string sampleType, Dictionary<string, string> names)
        {
            List<string> list;
            if (!m_Variables.TryGetValue(sampleType ?? string.Empty, out list))
                return new List<string>();
            if (names != null)
            {
                foreach (string key in list)
                    names[key] = GetConfigValue(key, string.Empty, 1);
            }
            return new List<string>(list);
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
