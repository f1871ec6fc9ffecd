// The GC-MS driver framework's device and channel bases (Brimerel.GCMS.Torrerix.Driver): they
// create the DDK device or channel and, by reflection over the attributed C# properties, its
// typed DDK properties (range, digits, unit, value names, help, audit level), hand written
// values to the [SendProperty] handlers and turn [Command] methods into DDK commands.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;

namespace Brimerel.GCMS.Torrerix.Driver
{
	/// <summary>A DDK device built from the attributes of the derived class.</summary>
	public abstract class DeviceBase<TDriver> where TDriver : class
	{
		private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		private readonly Dictionary<string, IProperty> m_properties = new Dictionary<string, IProperty>();
		private ResourceManager m_resources;

		protected DeviceBase(string name, IDDK ddk, TDriver driver)
		{
			DDK = ddk;
			Driver = driver;
			Device = CreateSymbol(name);
			CreateProperties();
			CreateCommands();
		}

		/// <summary>Gets the DDK.</summary>
		public IDDK DDK { get; private set; }

		/// <summary>Gets the driver the device belongs to.</summary>
		public TDriver Driver { get; private set; }

		/// <summary>Gets the DDK device.</summary>
		public IDevice Device { get; private set; }

		/// <summary>Gets the device kind's name (the Name resource of the class attribute).</summary>
		public string Name { get; private set; }

		#region Symbols

		/// <summary>Creates the DDK symbol; a channel base creates a channel instead.</summary>
		protected virtual IDevice CreateSymbol(string name)
		{
			DeviceAttribute attribute = GetType().GetCustomAttributes(typeof(DeviceAttribute), true).OfType<DeviceAttribute>().FirstOrDefault();
			Name = attribute != null ? GetText(attribute.Name) : name;
			return DDK.CreateDevice(name, attribute != null ? GetText(attribute.HelpText) : name);
		}

		/// <summary>Sets the kind name (for derived bases that create their own symbol).</summary>
		protected void SetKindName(string name)
		{
			Name = name;
		}

		/// <summary>Returns false to leave an attributed property out of the device.</summary>
		protected virtual bool QueryAddProperty(string name)
		{
			return true;
		}

		private void CreateProperties()
		{
			foreach (PropertyInfo info in AttributedProperties())
			{
				PropertyAttribute attribute = (PropertyAttribute)info.GetCustomAttributes(typeof(PropertyAttribute), true)[0];
				if (m_properties.ContainsKey(info.Name) || !QueryAddProperty(info.Name))
					continue;

				IProperty property = CreateProperty(info.Name, attribute);
				property.Writeable = !attribute.IsReadOnly;
				if (attribute.HasAuditLevel)
					property.AuditLevel = attribute.AuditLevel;
				if (!attribute.IsReadOnly)
					property.OnSetProperty += OnSetProperty;
				m_properties[info.Name] = property;
			}
		}

		private IEnumerable<PropertyInfo> AttributedProperties()
		{
			// Base class properties first, so a device lists its common properties before its own.
			List<Type> types = new List<Type>();
			for (Type type = GetType(); type != null && type != typeof(object); type = type.BaseType)
				types.Insert(0, type);
			foreach (Type type in types)
			{
				foreach (PropertyInfo info in type.GetProperties(MemberFlags | BindingFlags.DeclaredOnly))
				{
					if (info.IsDefined(typeof(PropertyAttribute), true))
						yield return info;
				}
			}
		}

		private IProperty CreateProperty(string name, PropertyAttribute attribute)
		{
			string help = GetText(attribute.HelpText);
			string unit = GetText(attribute.UnitResource);

			DoublePropertyAttribute d = attribute as DoublePropertyAttribute;
			if (d != null)
			{
				ITypeDouble type = DDK.CreateDouble(d.MinValue, d.MaxValue, d.DecimalDigits);
				type.Unit = unit;
				return Device.CreateProperty(name, help, type);
			}

			IntPropertyAttribute i = attribute as IntPropertyAttribute;
			if (i != null)
			{
				ITypeInt type = DDK.CreateInt(i.MinValue, i.MaxValue);
				type.Unit = unit;
				for (int n = 0; n < i.ValueNames.Length; n++)
					type.AddNamedValue(GetText(i.ValueNames[n]), i.MinValue + n);
				return i.StandardProperty.HasValue
					? Device.CreateStandardProperty(i.StandardProperty.Value, type)
					: Device.CreateProperty(name, help, type);
			}

			BoolPropertyAttribute b = attribute as BoolPropertyAttribute;
			if (b != null)
				return Device.CreateBooleanProperty(name, help, GetText(b.StringFalse), GetText(b.StringTrue));

			StringPropertyAttribute s = (StringPropertyAttribute)attribute;
			return Device.CreateProperty(name, help, DDK.CreateString(s.MaxLength));
		}

		private void CreateCommands()
		{
			foreach (MethodInfo method in GetType().GetMethods(MemberFlags))
			{
				CommandAttribute attribute = (CommandAttribute)method.GetCustomAttributes(typeof(CommandAttribute), true).FirstOrDefault();
				if (attribute == null || method.GetParameters().Length != 0)
					continue;
				ICommand command = Device.CreateCommand(method.Name, GetText(attribute.HelpText));
				command.AuditLevel = attribute.AuditLevel;
				MethodInfo target = method;
				command.OnCommand += args => target.Invoke(this, null);
			}
		}

		/// <summary>
		/// A written property goes to its [SendProperty] handler, which sends it to the instrument
		/// and updates the property; without a handler the value is taken as it is.
		/// </summary>
		private void OnSetProperty(SetPropertyEventArgs args)
		{
			string name = m_properties.First(p => p.Value == args.Property).Key;
			object value = NewValue(args);
			if (value == null)
				return;

			MethodInfo handler = GetType().GetMethods(MemberFlags).FirstOrDefault(m =>
				m.GetCustomAttributes(typeof(SendPropertyAttribute), true).OfType<SendPropertyAttribute>().Any(a => a.PropertyName == name));
			if (handler == null)
			{
				SetValue(args.Property, value);
				return;
			}

			Type parameterType = handler.GetParameters()[0].ParameterType;
			if (parameterType == typeof(bool))
				value = Convert.ToInt32(value, CultureInfo.InvariantCulture) != 0;
			else
				value = Convert.ChangeType(value, parameterType, CultureInfo.InvariantCulture);
			try
			{
				handler.Invoke(this, new[] { value });
			}
			catch (TargetInvocationException ex)
			{
				Device.AuditMessage(AuditLevel.Error, name + ": " + ex.InnerException.Message);
			}
		}

		private static object NewValue(SetPropertyEventArgs args)
		{
			SetDoublePropertyEventArgs d = args as SetDoublePropertyEventArgs;
			if (d != null)
				return d.NewValue;
			SetIntPropertyEventArgs i = args as SetIntPropertyEventArgs;
			if (i != null)
				return i.NewValue;
			SetStringPropertyEventArgs s = args as SetStringPropertyEventArgs;
			return s != null ? s.NewValue : null;
		}

		private static void SetValue(IProperty property, object value)
		{
			if (property is IDoubleProperty)
				((IDoubleProperty)property).Update(Convert.ToDouble(value, CultureInfo.InvariantCulture));
			else if (property is IIntProperty)
				((IIntProperty)property).Update(Convert.ToInt32(value, CultureInfo.InvariantCulture));
			else if (property is IStringProperty)
				((IStringProperty)property).Update(Convert.ToString(value, CultureInfo.InvariantCulture));
		}

		#endregion

		#region Property access

		/// <summary>Gets the DDK property of an attributed C# property, or null when it was left out.</summary>
		public T GetProperty<T>(string name) where T : class, IProperty
		{
			IProperty property;
			return m_properties.TryGetValue(name, out property) ? property as T : null;
		}

		protected double? GetDoubleProperty(string name)
		{
			IDoubleProperty property = GetProperty<IDoubleProperty>(name);
			return property == null ? null : property.Value;
		}

		protected int? GetIntProperty(string name)
		{
			IIntProperty property = GetProperty<IIntProperty>(name);
			return property == null ? null : property.Value;
		}

		protected bool? GetBoolProperty(string name)
		{
			int? value = GetIntProperty(name);
			return value.HasValue ? value.Value != 0 : (bool?)null;
		}

		protected string GetStringProperty(string name)
		{
			IStringProperty property = GetProperty<IStringProperty>(name);
			return property == null ? null : property.Value;
		}

		protected void UpdateProperty(string name, double? value)
		{
			IDoubleProperty property = GetProperty<IDoubleProperty>(name);
			if (property != null)
				property.Update(value);
		}

		protected void UpdateProperty(string name, int? value)
		{
			IProperty property = GetProperty<IProperty>(name);
			if (property is IIntProperty)
				((IIntProperty)property).Update(value);
			else if (property is IDoubleProperty)
				((IDoubleProperty)property).Update(value);
		}

		protected void UpdateProperty(string name, bool? value)
		{
			IIntProperty property = GetProperty<IIntProperty>(name);
			if (property != null)
				property.Update(value.HasValue ? (value.Value ? 1 : 0) : (int?)null);
		}

		protected void UpdateProperty(string name, string value)
		{
			IStringProperty property = GetProperty<IStringProperty>(name);
			if (property != null)
				property.Update(value);
		}

		/// <summary>Changes the range of a numeric property.</summary>
		protected void SetPropertyMinMax(string name, double min, double max)
		{
			IProperty property = GetProperty<IProperty>(name);
			if (property is IDoubleProperty)
			{
				((IDoubleProperty)property).DataType.Minimum = min;
				((IDoubleProperty)property).DataType.Maximum = max;
			}
			else if (property is IIntProperty)
			{
				((IIntProperty)property).DataType.Minimum = (int)min;
				((IIntProperty)property).DataType.Maximum = (int)max;
			}
		}

		/// <summary>Makes this device a sub-device of another device of the driver.</summary>
		public void SetOwner(DeviceBase<TDriver> owner)
		{
			Device.SetOwner(owner.Device);
		}

		/// <summary>Stores a text attribute of the device.</summary>
		public void AddAttribute(AttributeCategory category, string value)
		{
			Device.AddAttribute(category, value);
		}

		#endregion

		#region Resources

		/// <summary>
		/// Looks a resource key up in the driver's resources (Properties/Resources of the driver
		/// assembly); a key that is not there is taken as the text.
		/// </summary>
		protected string GetText(string key)
		{
			if (string.IsNullOrEmpty(key))
				return key;
			if (m_resources == null)
			{
				Assembly assembly = typeof(TDriver).Assembly;
				string resource = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(".Properties.Resources.resources", StringComparison.Ordinal));
				if (resource == null)
					return key;
				m_resources = new ResourceManager(resource.Substring(0, resource.Length - ".resources".Length), assembly);
			}
			return m_resources.GetString(key, CultureInfo.CurrentUICulture) ?? key;
		}

		#endregion
	}

	/// <summary>A DDK channel built from the attributes of the derived class, with its acquisition.</summary>
	public abstract class ChannelBase<TDriver> : DeviceBase<TDriver> where TDriver : class
	{
		protected ChannelBase(string name, IDDK ddk, TDriver driver)
			: base(name, ddk, driver)
		{
			// A channel starts with its acquisition off.
			if (!Channel.AcquisitionStateProperty.Value.HasValue)
				Channel.AcquisitionStateProperty.Update((int)AcqState.Off);
			Channel.AcquisitionOnCommand.OnCommand += args => OnAcquisitionOn(args);
			Channel.AcquisitionOffCommand.OnCommand += args => OnAcquisitionOff(args);
			Channel.OnDataFinished += args => OnDataFinished(args);
		}

		/// <summary>Gets the DDK channel.</summary>
		public IChannel Channel { get { return (IChannel)Device; } }

		/// <summary>Gets whether the channel acquires (acquisition switched on and not finished).</summary>
		public bool IsAcquiring { get; private set; }

		public event EventHandler<CommandEventArgs> AcquisitionOn;
		public event EventHandler<CommandEventArgs> AcquisitionOff;
		public event EventHandler<DataFinishedEventArgs> DataFinished;

		protected override IDevice CreateSymbol(string name)
		{
			ChannelAttribute attribute = GetType().GetCustomAttributes(typeof(ChannelAttribute), true).OfType<ChannelAttribute>().FirstOrDefault();
			if (attribute == null)
				attribute = new ChannelAttribute(name);
			SetKindName(GetText(attribute.Name));
			ITypeDouble signal = DDK.CreateDouble(attribute.MinOutput, attribute.MaxOutput, attribute.DecimalDigits);
			signal.Unit = GetText(attribute.UnitResource);
			return DDK.CreateChannel(name, GetText(attribute.HelpText) ?? name, signal);
		}

		/// <summary>
		/// Gets whether a run only monitors the baseline: a manual acquisition that is not a
		/// sample.
		/// </summary>
		protected static bool IsBaselineMonitor(IRunContext context)
		{
			return context != null && context.IsManual && !context.IsSample;
		}

		protected virtual void OnAcquisitionOn(CommandEventArgs args)
		{
			IsAcquiring = true;
			if (AcquisitionOn != null)
				AcquisitionOn(this, args);
		}

		protected virtual void OnAcquisitionOff(CommandEventArgs args)
		{
			if (AcquisitionOff != null)
				AcquisitionOff(this, args);
		}

		protected virtual void OnDataFinished(DataFinishedEventArgs args)
		{
			IsAcquiring = false;
			if (DataFinished != null)
				DataFinished(this, args);
		}
	}
}
