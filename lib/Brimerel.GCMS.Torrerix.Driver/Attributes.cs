// The GC-MS driver framework's attributes (Brimerel.GCMS.Torrerix.Driver): a device or channel
// class and its C# properties, commands and send handlers are marked with these, and DeviceBase
// turns them into DDK symbols. Names, help texts and units are resource keys of the driver.

using System;
using Mivotor.Torrerix.Symbols;

namespace Brimerel.GCMS.Torrerix.Driver
{
	/// <summary>Audit levels the attributes use beyond the DDK's names.</summary>
	public static class AuditFlags
	{
		/// <summary>Every audit flag.</summary>
		public const AuditLevel All = unchecked((AuditLevel)(-1));
	}

	/// <summary>Marks a device class: its name and help text resource keys.</summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class DeviceAttribute : Attribute
	{
		public DeviceAttribute(string name, string helpText)
		{
			Name = name;
			HelpText = helpText;
		}

		public string Name { get; private set; }
		public string HelpText { get; set; }
	}

	/// <summary>Marks a channel class: name, help text, signal range, digits and unit.</summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class ChannelAttribute : Attribute
	{
		public ChannelAttribute(string name)
		{
			Name = name;
			MinOutput = -1e9;
			MaxOutput = 1e9;
			DecimalDigits = 3;
		}

		public ChannelAttribute(string name, string helpText, double minOutput, double maxOutput, int decimalDigits, string unitResource)
			: this(name)
		{
			HelpText = helpText;
			MinOutput = minOutput;
			MaxOutput = maxOutput;
			DecimalDigits = decimalDigits;
			UnitResource = unitResource;
		}

		public string Name { get; private set; }
		public string HelpText { get; set; }
		public double MinOutput { get; set; }
		public double MaxOutput { get; set; }
		public int DecimalDigits { get; set; }
		public string UnitResource { get; set; }
	}

	/// <summary>What every property attribute holds: help text, writability, unit, audit level.</summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = true)]
	public abstract class PropertyAttribute : Attribute
	{
		private AuditLevel? m_auditLevel;

		protected PropertyAttribute(string helpText, bool writable)
		{
			HelpText = helpText;
			IsReadOnly = !writable;
		}

		public string HelpText { get; private set; }

		/// <summary>Gets or sets whether the server may not write the property.</summary>
		public bool IsReadOnly { get; set; }

		public string UnitResource { get; set; }

		public AuditLevel AuditLevel
		{
			get { return m_auditLevel ?? AuditLevel.Normal; }
			set { m_auditLevel = value; }
		}

		/// <summary>Gets whether an audit level was given.</summary>
		public bool HasAuditLevel { get { return m_auditLevel.HasValue; } }
	}

	/// <summary>A floating-point property with its range and decimal digits.</summary>
	public class DoublePropertyAttribute : PropertyAttribute
	{
		public DoublePropertyAttribute(string helpText) : base(helpText, false)
		{
			MinValue = double.MinValue;
			MaxValue = double.MaxValue;
			DecimalDigits = 2;
		}

		public DoublePropertyAttribute(string helpText, bool writable, double minValue, double maxValue, int decimalDigits)
			: base(helpText, writable)
		{
			MinValue = minValue;
			MaxValue = maxValue;
			DecimalDigits = decimalDigits;
		}

		public double MinValue { get; set; }
		public double MaxValue { get; set; }
		public int DecimalDigits { get; set; }
	}

	/// <summary>An integer property with its range and, optionally, a name resource per value.</summary>
	public class IntPropertyAttribute : PropertyAttribute
	{
		public IntPropertyAttribute(string helpText, bool writable, int minValue, int maxValue, params string[] valueNames)
			: base(helpText, writable)
		{
			MinValue = minValue;
			MaxValue = maxValue;
			ValueNames = valueNames ?? new string[0];
		}

		/// <summary>A property with a meaning the server knows; it takes the server's name.</summary>
		public IntPropertyAttribute(StandardPropertyID standardProperty, bool writable, int minValue, int maxValue, params string[] valueNames)
			: this((string)null, writable, minValue, maxValue, valueNames)
		{
			StandardProperty = standardProperty;
		}

		public int MinValue { get; set; }
		public int MaxValue { get; set; }
		public string[] ValueNames { get; private set; }
		public StandardPropertyID? StandardProperty { get; private set; }
	}

	/// <summary>An on/off property with the resource keys of its two value names.</summary>
	public class BoolPropertyAttribute : PropertyAttribute
	{
		public BoolPropertyAttribute(string helpText) : base(helpText, false)
		{
		}

		public BoolPropertyAttribute(string helpText, bool writable, string stringFalse, string stringTrue)
			: base(helpText, writable)
		{
			StringFalse = stringFalse;
			StringTrue = stringTrue;
		}

		public string StringFalse { get; set; }
		public string StringTrue { get; set; }
	}

	/// <summary>A text property with its longest length.</summary>
	public class StringPropertyAttribute : PropertyAttribute
	{
		public StringPropertyAttribute(string helpText, bool writable, int maxLength)
			: base(helpText, writable)
		{
			MaxLength = maxLength;
		}

		public int MaxLength { get; set; }
	}

	/// <summary>Marks the method that sends a written property's value to the instrument.</summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = true)]
	public class SendPropertyAttribute : Attribute
	{
		public SendPropertyAttribute(string propertyName)
		{
			PropertyName = propertyName;
		}

		public string PropertyName { get; private set; }
	}

	/// <summary>Marks a method (without parameters) the server may call as a device command.</summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = true)]
	public class CommandAttribute : Attribute
	{
		public CommandAttribute(string helpText)
		{
			HelpText = helpText;
			AuditLevel = AuditLevel.Normal;
		}

		public string HelpText { get; private set; }
		public AuditLevel AuditLevel { get; set; }
	}
}
