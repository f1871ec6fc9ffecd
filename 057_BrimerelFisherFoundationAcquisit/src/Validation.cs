using System;

namespace BrimerelFisher.Foundation.Utilities
{
	/// <summary>
	/// Argument checks used by the acquisition data types.
	/// </summary>
	public static class Validation
	{
		public static void CheckNull(object value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
		}

		/// <summary>
		/// Throws when value is not one of the named values of enumType.
		/// </summary>
		public static void CheckEnum(object value, Type enumType)
		{
			if (!Enum.IsDefined(enumType, value))
			{
				throw new ArgumentOutOfRangeException("value", value, "Not a value of " + enumType.Name);
			}
		}
	}
}
