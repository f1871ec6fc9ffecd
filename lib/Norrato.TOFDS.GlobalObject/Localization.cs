using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.GlobalObject
{
    /// <summary>
    /// The text of a message id when no string file gives one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DefaultMessageAttribute : Attribute
    {
        public DefaultMessageAttribute(string message) { Message = message; }
        public string Message { get; private set; }
    }

    /// <summary>
    /// Marks a control whose texts Localization.Localize replaces.
    /// </summary>
    public interface ILocalisedControl { }

    /// <summary>
    /// Texts of message ids and enum values in the current language, from the string tables
    /// (Properties.Resources) of the TOFDS assemblies: a message id under
    /// "Class_Member" (the class that declares its enum), an enum value under
    /// "Enum_EnumName_Number" and a control's text under "Class_Control_Text". A message without
    /// a text uses its DefaultMessage attribute, else its name split into words.
    /// </summary>
    public static class Localization
    {
        private static readonly Dictionary<Assembly, ResourceManager> m_tables = new Dictionary<Assembly, ResourceManager>();
        private static CultureInfo m_culture = CultureInfo.CurrentUICulture;

        /// <summary>Language of the texts; tables without it give their neutral (English) texts.</summary>
        public static string Language
        {
            get { return m_culture.TwoLetterISOLanguageName; }
            set { m_culture = string.IsNullOrEmpty(value) ? CultureInfo.InvariantCulture : new CultureInfo(value); }
        }

        private static ResourceManager Table(Assembly assembly)
        {
            lock (m_tables)
            {
                ResourceManager rm;
                if (m_tables.TryGetValue(assembly, out rm))
                    return rm;
                rm = null;
                if (!assembly.IsDynamic)
                {
                    foreach (string name in assembly.GetManifestResourceNames())
                    {
                        if (name.EndsWith(".Properties.Resources.resources", StringComparison.Ordinal))
                        {
                            rm = new ResourceManager(name.Substring(0, name.Length - ".resources".Length), assembly);
                            break;
                        }
                    }
                }
                m_tables[assembly] = rm;
                return rm;
            }
        }

        /// <summary>
        /// The text under a key: the given assembly's table first, then the tables of the
        /// other loaded assemblies.
        /// </summary>
        private static string Lookup(Assembly first, string key)
        {
            string text = Get(first, key);
            if (text != null)
                return text;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly != first && (text = Get(assembly, key)) != null)
                    return text;
            }
            return null;
        }

        private static string Get(Assembly assembly, string key)
        {
            ResourceManager rm = Table(assembly);
            if (rm == null)
                return null;
            try
            {
                return rm.GetString(key, m_culture);
            }
            catch (MissingManifestResourceException)
            {
                return null;
            }
        }

        private static string Text(Type enumType, string member)
        {
            string text = Lookup(enumType.Assembly, (enumType.DeclaringType != null ? enumType.DeclaringType.Name : enumType.Name) + "_" + member);
            if (text != null)
                return text;
            FieldInfo field = enumType.GetField(member, BindingFlags.Public | BindingFlags.Static);
            if (field != null)
            {
                object[] attrs = field.GetCustomAttributes(typeof(DefaultMessageAttribute), false);
                if (attrs.Length > 0)
                    return ((DefaultMessageAttribute)attrs[0]).Message;
            }
            return SplitWords(member);
        }

        /// <summary>"SortByName" gives "Sort by name"; underscores become spaces.</summary>
        private static string SplitWords(string name)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (c == '_')
                {
                    sb.Append(' ');
                    continue;
                }
                if (i > 0 && char.IsUpper(c) && char.IsLower(name[i - 1]))
                {
                    sb.Append(' ');
                    sb.Append(char.ToLowerInvariant(c));
                }
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The text of a message id, with {0}… filled from args.
        /// </summary>
        public static string LocalizeString(this Enum id, params object[] args)
        {
            return Format(Text(id.GetType(), id.ToString()), args);
        }

        /// <summary>
        /// The text of a message id of another class's table (e.g. a form's MsgIds looked up
        /// for the class that shows it).
        /// </summary>
        public static string LocalizeString(Type context, Enum id, params object[] args)
        {
            string text = Lookup(context.Assembly, context.Name + "_" + id.ToString());
            if (text != null)
                return args == null || args.Length == 0 ? text : string.Format(text, args);
            return LocalizeString(id, args);
        }

        /// <summary>The display text of an enum value.</summary>
        public static string EnumString(this Enum value)
        {
            Type type = value.GetType();
            string text = Lookup(type.Assembly, "Enum_" + type.Name + "_" + Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
            return text ?? SplitWords(value.ToString());
        }

        /// <summary>
        /// The display texts of an enum's values in the order of Enum.GetValues, one for each
        /// value: a value with aliases, which Enum.GetValues lists once per name, gives one text,
        /// so menus built from it list each value once and can tag items by position. For an
        /// enum without aliases, callers can index this and Enum.GetValues alike.
        /// </summary>
        public static string[] AllEnumStrings(Type enumType)
        {
            List<string> texts = new List<string>();
            foreach (object value in Enum.GetValues(enumType).Cast<object>().Distinct())
                texts.Add(EnumString((Enum)value));
            return texts.ToArray();
        }

        /// <summary>
        /// The enum value whose display text (or name) is text; null when there is none.
        /// </summary>
        public static Enum LocalizeEnum(Type enumType, string text)
        {
            foreach (string name in Enum.GetNames(enumType))
            {
                if (string.Compare(EnumString((Enum)Enum.Parse(enumType, name)), text, StringComparison.CurrentCultureIgnoreCase) == 0 ||
                    string.Compare(name, text, StringComparison.OrdinalIgnoreCase) == 0)
                    return (Enum)Enum.Parse(enumType, name);
            }
            return null;
        }

        /// <summary>
        /// Replaces the texts of a control (a form or user control) and of its children and tool
        /// strip items by the table's "Class_Control_Text" texts, where the table has them.
        /// </summary>
        public static void Localize(Control control, ToolTip toolTip = null)
        {
            Type owner = control.GetType();
            string text = Lookup(owner.Assembly, owner.Name + "_" + owner.Name + "_Text");
            if (text != null)
                control.Text = text;
            Localize(control, owner);
        }

        private static void Localize(Control parent, Type owner)
        {
            string text;
            foreach (Control control in parent.Controls)
            {
                if (!string.IsNullOrEmpty(control.Name) && (text = Lookup(owner.Assembly, owner.Name + "_" + control.Name + "_Text")) != null)
                    control.Text = text;
                ToolStrip strip = control as ToolStrip;
                if (strip != null)
                {
                    foreach (ToolStripItem item in strip.Items)
                    {
                        if (!string.IsNullOrEmpty(item.Name) && (text = Lookup(owner.Assembly, owner.Name + "_" + item.Name + "_Text")) != null)
                            item.Text = text;
                    }
                }
                Localize(control, owner);
            }
        }

        /// <summary>
        /// Replaces the texts of a menu's items by the calling class's "Class_Item_Text" texts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Localize(Menu menu)
        {
            Type owner = new StackFrame(1).GetMethod().DeclaringType;
            while (owner.DeclaringType != null && owner.Name.Contains("<"))
                owner = owner.DeclaringType;
            Localize(menu, owner);
        }

        private static void Localize(Menu menu, Type owner)
        {
            string text;
            foreach (MenuItem item in menu.MenuItems)
            {
                if (!string.IsNullOrEmpty(item.Name) && (text = Lookup(owner.Assembly, owner.Name + "_" + item.Name + "_Text")) != null)
                    item.Text = text;
                Localize(item, owner);
            }
        }

        /// <summary>
        /// A text stored under a plain key (e.g. "labelOvenTemp_Text") in the calling
        /// assembly's table, then the others; else the key in words. {0}… are filled from args.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string LocalizeString(string key, params object[] args)
        {
            return Format(Lookup(Assembly.GetCallingAssembly(), key) ?? SplitWords(key ?? string.Empty), args);
        }

        /// <summary>A text stored under "Context_key", else as LocalizeString(key).</summary>
        public static string LocalizeString(Type context, string key, params object[] args)
        {
            return Format(Lookup(context.Assembly, context.Name + "_" + key) ?? Lookup(context.Assembly, key) ?? SplitWords(key ?? string.Empty), args);
        }

        private static string Format(string text, object[] args)
        {
            if (args == null || args.Length == 0)
                return text;
            try
            {
                return string.Format(text, args);
            }
            catch (FormatException ex)
            {
                Tracer.Exception(ex);
                return text;
            }
        }

        public static DialogResult LocalizeMsgBox(IWin32Window owner, Enum message, params object[] args)
        {
            return Show(owner, LocalizeString(message, args), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        public static DialogResult LocalizeMsgBox(IWin32Window owner, Enum caption, Enum message)
        {
            return Show(owner, LocalizeString(message), LocalizeString(caption), MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        public static DialogResult LocalizeMsgBox(IWin32Window owner, Enum message, MessageBoxButtons buttons, params object[] args)
        {
            return Show(owner, LocalizeString(message, args), Application.ProductName, buttons, MessageBoxIcon.None);
        }

        public static DialogResult LocalizeMsgBox(IWin32Window owner, Enum message, MessageBoxIcon icon, params object[] args)
        {
            return Show(owner, LocalizeString(message, args), Application.ProductName, MessageBoxButtons.OK, icon);
        }

        public static DialogResult LocalizeMsgBox(IWin32Window owner, Enum message, MessageBoxIcon icon)
        {
            return LocalizeMsgBox(owner, message, MessageBoxButtons.OK, icon);
        }

        public static DialogResult LocalizeMsgBox(IWin32Window owner, Enum message, MessageBoxButtons buttons, MessageBoxIcon icon, params object[] args)
        {
            return Show(owner, LocalizeString(message, args), Application.ProductName, buttons, icon);
        }

        public static DialogResult LocalizeMsgBox(IWin32Window owner, Enum caption, Enum message, MessageBoxButtons buttons)
        {
            return Show(owner, LocalizeString(message), LocalizeString(caption), buttons, MessageBoxIcon.None);
        }

        public static DialogResult LocalizeMsgBox(IWin32Window owner, Enum caption, Enum message, MessageBoxButtons buttons, MessageBoxIcon icon, params object[] args)
        {
            return Show(owner, LocalizeString(message, args), LocalizeString(caption), buttons, icon);
        }

        public static DialogResult LocalizeMsgBox(IWin32Window owner, Enum caption, Enum message, MessageBoxIcon icon, params object[] args)
        {
            return Show(owner, LocalizeString(message, args), LocalizeString(caption), MessageBoxButtons.OK, icon);
        }

        private static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Tracer.Info(caption + ": " + text);
            return owner == null ? MessageBox.Show(text, caption, buttons, icon) : MessageBox.Show(owner, text, caption, buttons, icon);
        }
    }
}
