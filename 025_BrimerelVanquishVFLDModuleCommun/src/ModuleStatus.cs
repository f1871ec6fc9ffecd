using System;
using System.Collections.Generic;
using System.Linq;

namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
	/// <summary>
	/// A status (or command argument list) of a module. A derived class names its status with
	/// <see cref="StatusAttribute"/> and its positional fields with <see cref="StatusFieldAttribute"/>.
	/// Values are kept by meaning; positions without a field description keep their key.
	/// </summary>
	[Serializable]
	public abstract class ModuleStatus
	{
		private static readonly AttributeTypeRegistry s_registry = new AttributeTypeRegistry(typeof(ModuleStatus),
			type => type.GetCustomAttributes(typeof(StatusAttribute), false).Cast<StatusAttribute>().Select(a => a.InternalId));

		protected Dictionary<string, object> m_values = new Dictionary<string, object>();

		public static Type GetModuleStatusType(string name)
		{
			return s_registry.Find(name);
		}

		public static string GetModuleStatusName(Type statusType)
		{
			StatusAttribute attribute = statusType.GetCustomAttributes(typeof(StatusAttribute), false).Cast<StatusAttribute>().FirstOrDefault();
			return attribute != null ? attribute.InternalId : null;
		}

		/// <summary>
		/// Field descriptions of a status by its name; empty for an unknown name.
		/// </summary>
		public static Dictionary<string, StatusFieldAttribute> GetFieldAttribute(string name)
		{
			Type statusType = GetModuleStatusType(name);
			return statusType != null ? GetFieldAttribute(statusType) : new Dictionary<string, StatusFieldAttribute>();
		}

		public static Dictionary<string, StatusFieldAttribute> GetFieldAttribute(Type statusType)
		{
			return AttributeTypeRegistry.GetFieldAttributes(statusType);
		}

		/// <summary>
		/// Takes values keyed by position ("0", "1", ...) or by meaning.
		/// </summary>
		public virtual void SetObjectData(Dictionary<string, object> content, string context)
		{
			Dictionary<string, StatusFieldAttribute> fields = GetFieldAttribute(GetType());
			foreach (KeyValuePair<string, object> entry in content)
			{
				StatusFieldAttribute field;
				if (fields.TryGetValue(entry.Key, out field))
				{
					m_values[field.Meaning] = entry.Value;
				}
				else
				{
					m_values[entry.Key] = entry.Value;
				}
			}
		}

		/// <summary>
		/// "Serialize" gives the described fields keyed by position, as the formatter writes them;
		/// any other context gives all values keyed by meaning.
		/// </summary>
		public virtual Dictionary<string, object> GetObjectData(string context)
		{
			if (context != "Serialize")
			{
				return new Dictionary<string, object>(m_values);
			}
			Dictionary<string, object> result = new Dictionary<string, object>();
			foreach (StatusFieldAttribute field in GetFieldAttribute(GetType()).Values)
			{
				object value;
				if (m_values.TryGetValue(field.Meaning, out value))
				{
					result[field.InternalElementName] = value;
				}
			}
			return result;
		}
	}
}
