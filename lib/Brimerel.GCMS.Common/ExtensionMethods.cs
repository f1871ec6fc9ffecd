// The GC-MS common library's extension methods (Brimerel.GCMS.ExtensionMethods): enum values as
// the words of a message.

using System;
using System.Text;

namespace Brimerel.GCMS.ExtensionMethods
{
	public static class EnumExtensions
	{
		/// <summary>
		/// Writes an enum value as words for a message: "LeakCheckWaiting" becomes "Leak check
		/// waiting"; a value without a name is written as its number.
		/// </summary>
		public static string ToStringMsg(this Enum value)
		{
			string name = value.ToString();
			if (name.Length == 0 || char.IsDigit(name[0]) || name[0] == '-')
				return name;
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < name.Length; i++)
			{
				char c = name[i];
				if (c == '_')
				{
					text.Append(' ');
					continue;
				}
				bool wordStart = i > 0 && char.IsUpper(c) && (char.IsLower(name[i - 1]) || (i + 1 < name.Length && char.IsLower(name[i + 1]) && char.IsUpper(name[i - 1])));
				if (wordStart && text.Length > 0 && text[text.Length - 1] != ' ')
					text.Append(' ');
				text.Append(text.Length > 0 && wordStart ? char.ToLowerInvariant(c) : c);
			}
			return text.ToString();
		}
	}

	/// <summary>Enum values as the text a user reads.</summary>
	public static class EnumEx
	{
		/// <summary>Pressure units as their symbol; any other value as words.</summary>
		public static string ToString(Enum value)
		{
			if (value is Brimerel.GCMS.GC.PressureUnits)
			{
				switch ((Brimerel.GCMS.GC.PressureUnits)value)
				{
					case Brimerel.GCMS.GC.PressureUnits.kPa: return "kPa";
					case Brimerel.GCMS.GC.PressureUnits.PSI: return "psi";
					case Brimerel.GCMS.GC.PressureUnits.BAR: return "bar";
					case Brimerel.GCMS.GC.PressureUnits.ATM: return "atm";
				}
			}
			return value.ToStringMsg();
		}
	}
}
