using System;
using System.Collections.Generic;
using System.Linq;

namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
	/// <summary>
	/// One record of a data package. A derived class names its package id with
	/// <see cref="DataSetAttribute"/> and describes its binary layout with
	/// <see cref="StatusFieldAttribute"/>: either fields keyed "0", "1", ... or one array.
	/// </summary>
	[Serializable]
	public abstract class DataSet
	{
		private static readonly AttributeTypeRegistry s_registry = new AttributeTypeRegistry(typeof(DataSet),
			type => type.GetCustomAttributes(typeof(DataSetAttribute), false).Cast<DataSetAttribute>().Select(a => a.InternalId));

		/// <summary>
		/// Array records keep their elements here, field records their values keyed by meaning.
		/// </summary>
		protected object[] m_arrayData;
		protected Dictionary<string, object> m_fieldData = new Dictionary<string, object>();

		/// <summary>
		/// The data set class registered for a package id ("STA", "STB", ...), or null.
		/// </summary>
		public static Type GetDataSetType(string name)
		{
			return s_registry.Find(name);
		}

		public static Dictionary<string, StatusFieldAttribute> GetFieldAttribute(Type dataSetType)
		{
			return AttributeTypeRegistry.GetFieldAttributes(dataSetType);
		}

		/// <summary>
		/// Takes the parsed values: an object[] for array records, a dictionary keyed by meaning
		/// for field records.
		/// </summary>
		public virtual void SetObjectData(object data, string context)
		{
			object[] array = data as object[];
			if (array != null)
			{
				m_arrayData = array;
				return;
			}
			Dictionary<string, object> fields = data as Dictionary<string, object>;
			if (fields != null)
			{
				m_fieldData = new Dictionary<string, object>(fields);
			}
		}

		public object GetObjectByMeaning(string meaning)
		{
			object value;
			m_fieldData.TryGetValue(meaning, out value);
			return value;
		}

		/// <summary>
		/// The values in layout order: the array elements, or the fields in key order.
		/// </summary>
		public object[] GetValues()
		{
			if (m_arrayData != null)
			{
				return m_arrayData;
			}
			return GetFieldsInOrder(GetType()).Select(f => GetObjectByMeaning(f.Meaning)).ToArray();
		}

		/// <summary>
		/// Bytes one record takes in a data package, as declared by its attributes.
		/// </summary>
		public virtual int GetAmountOfRawBytes()
		{
			int count = 0;
			foreach (StatusFieldAttribute field in GetFieldAttribute(GetType()).Values)
			{
				int size = AttributeTypeRegistry.GetElementSize(field.ElementType);
				count += field.IsArray ? size * field.ArrayLength : size;
			}
			return count;
		}

		internal static List<StatusFieldAttribute> GetFieldsInOrder(Type dataSetType)
		{
			return GetFieldAttribute(dataSetType).Values.Where(f => !f.IsArray)
				.OrderBy(f => { int key; return Int32.TryParse(f.InternalElementName, out key) ? key : Int32.MaxValue; })
				.ToList();
		}
	}
}
