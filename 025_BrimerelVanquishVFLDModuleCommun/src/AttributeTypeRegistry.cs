using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
	/// <summary>
	/// Finds the classes derived from a base class (DataSet, ModuleStatus) by the internal ids of
	/// their class attributes. Assemblies that reference this library are searched again whenever
	/// an id is unknown and new assemblies were loaded since the last search.
	/// </summary>
	internal class AttributeTypeRegistry
	{
		private static readonly Dictionary<Type, Dictionary<string, StatusFieldAttribute>> s_fieldAttributes =
			new Dictionary<Type, Dictionary<string, StatusFieldAttribute>>();

		private readonly Type m_baseType;
		private readonly Func<Type, IEnumerable<string>> m_getIds;
		private readonly Dictionary<string, Type> m_types = new Dictionary<string, Type>();
		private int m_assemblyCount;

		public AttributeTypeRegistry(Type baseType, Func<Type, IEnumerable<string>> getIds)
		{
			m_baseType = baseType;
			m_getIds = getIds;
		}

		public Type Find(string id)
		{
			if (id == null)
			{
				return null;
			}
			lock (m_types)
			{
				Type type;
				if (!m_types.TryGetValue(id, out type))
				{
					Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
					if (assemblies.Length != m_assemblyCount)
					{
						m_assemblyCount = assemblies.Length;
						Scan(assemblies);
						m_types.TryGetValue(id, out type);
					}
				}
				return type;
			}
		}

		private void Scan(Assembly[] assemblies)
		{
			Assembly own = typeof(AttributeTypeRegistry).Assembly;
			string ownName = own.GetName().Name;
			foreach (Assembly assembly in assemblies)
			{
				if (assembly != own && !assembly.IsDynamic && !assembly.GetReferencedAssemblies().Any(a => a.Name == ownName))
				{
					continue;
				}
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types.Where(t => t != null).ToArray();
				}
				catch (NotSupportedException)
				{
					continue;
				}
				foreach (Type type in types)
				{
					if (type.IsAbstract || !type.IsSubclassOf(m_baseType))
					{
						continue;
					}
					foreach (string id in m_getIds(type))
					{
						if (!m_types.ContainsKey(id))
						{
							m_types[id] = type;
						}
					}
				}
			}
		}

		/// <summary>
		/// The field descriptions of a class keyed by their internal element name. The attribute
		/// constructors leave ElementType unset, so it is taken from the content type here unless
		/// the declaration names it.
		/// </summary>
		public static Dictionary<string, StatusFieldAttribute> GetFieldAttributes(Type type)
		{
			lock (s_fieldAttributes)
			{
				Dictionary<string, StatusFieldAttribute> result;
				if (!s_fieldAttributes.TryGetValue(type, out result))
				{
					result = new Dictionary<string, StatusFieldAttribute>();
					foreach (StatusFieldAttribute attribute in type.GetCustomAttributes(typeof(StatusFieldAttribute), true))
					{
						if (attribute.ElementType == ElementType.None)
						{
							attribute.ElementType = GetElementType(attribute.ContentType);
						}
						result[attribute.InternalElementName] = attribute;
					}
					s_fieldAttributes[type] = result;
				}
				return result;
			}
		}

		public static ElementType GetElementType(Type contentType)
		{
			if (contentType == typeof(byte)) return ElementType.Byte;
			if (contentType == typeof(Int16)) return ElementType.Int16;
			if (contentType == typeof(UInt16)) return ElementType.UInt16;
			if (contentType == typeof(Int32)) return ElementType.Int32;
			if (contentType == typeof(UInt32)) return ElementType.UInt32;
			if (contentType == typeof(Int64)) return ElementType.Int64;
			if (contentType == typeof(UInt64)) return ElementType.UInt64;
			return ElementType.None;
		}

		/// <summary>
		/// Bytes one element of the type takes in a data package.
		/// </summary>
		public static int GetElementSize(ElementType elementType)
		{
			switch (elementType)
			{
				case ElementType.Byte: return 1;
				case ElementType.Int16:
				case ElementType.UInt16: return 2;
				case ElementType.Int32:
				case ElementType.UInt32: return 4;
				case ElementType.Int64:
				case ElementType.UInt64: return 8;
				default: return 0;
			}
		}
	}
}
