// Stand-in for the Torrerix data model: custom fields (user-defined columns) of injections and
// components, and the values items hold for them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Mivotor.Torrerix.Common.DataTypes
{
    /// <summary>The type of a custom field's values.</summary>
    public abstract class TypeDefinition
    {
        public abstract object ConvertValue(object value);
    }

    public class TypeNumeric : TypeDefinition
    {
        /// <summary>Digits shown after the decimal point.</summary>
        public int Digits { get; set; } = 6;

        public override object ConvertValue(object value) => value == null ? null : (object)Convert.ToDouble(value, CultureInfo.InvariantCulture);
    }

    public class TypeText : TypeDefinition
    {
        public override object ConvertValue(object value) => value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    /// <summary>A numeric value of a custom field.</summary>
    public interface INumericValue
    {
        double? Value { get; set; }
    }

    public class NumericValue : INumericValue
    {
        public double? Value { get; set; }

        public override string ToString() => Value?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
    }
}

namespace Mivotor.Torrerix.Data
{
    using Mivotor.Torrerix.Common.DataTypes;

    public interface ICustomField
    {
        string MappingName { get; }

        string ShortName { get; }

        string LongName { get; }

        TypeDefinition TypeDefinition { get; }
    }

    public class CustomField : ICustomField
    {
        public CustomField(string mappingName, string shortName, string longName, TypeDefinition type)
        {
            MappingName = mappingName;
            ShortName = shortName;
            LongName = longName;
            TypeDefinition = type;
        }

        public string MappingName { get; }

        public string ShortName { get; }

        public string LongName { get; }

        public TypeDefinition TypeDefinition { get; }
    }

    public interface ICustomFieldCollection : IEnumerable<ICustomField>
    {
        /// <summary>True when a field already shows the short name; existing gets that field's mapping name.</summary>
        bool IsShortNameUsed(string shortName, out string existing);

        ICustomField GetByMappingName(string mappingName);

        void Add(ICustomField field);
    }

    public class CustomFieldCollection : ICustomFieldCollection
    {
        private readonly List<ICustomField> m_Fields = new List<ICustomField>();

        public bool IsShortNameUsed(string shortName, out string existing)
        {
            existing = m_Fields.FirstOrDefault(f => string.Equals(f.ShortName, shortName, StringComparison.OrdinalIgnoreCase))?.MappingName;
            return existing != null;
        }

        public ICustomField GetByMappingName(string mappingName) => m_Fields.FirstOrDefault(f => string.Equals(f.MappingName, mappingName, StringComparison.OrdinalIgnoreCase));

        public void Add(ICustomField field)
        {
            if (GetByMappingName(field.MappingName) != null)
            {
                throw new ArgumentException("A custom field '" + field.MappingName + "' already exists.");
            }
            m_Fields.Add(field);
        }

        public IEnumerator<ICustomField> GetEnumerator() => m_Fields.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface ICustomFieldValue
    {
        ICustomField CustomField { get; }

        /// <summary>The value: an INumericValue for a numeric field, else the text.</summary>
        object Value { get; set; }
    }

    public class CustomFieldValue : ICustomFieldValue
    {
        private object m_Value;

        public CustomFieldValue(ICustomField field)
        {
            CustomField = field;
            if (field.TypeDefinition is TypeNumeric)
            {
                m_Value = new NumericValue();
            }
        }

        public ICustomField CustomField { get; }

        public object Value
        {
            get { return m_Value; }
            set
            {
                if (m_Value is INumericValue numeric && !(value is INumericValue))
                {
                    numeric.Value = (double?)CustomField.TypeDefinition.ConvertValue(value);
                }
                else
                {
                    m_Value = CustomField.TypeDefinition.ConvertValue(value is INumericValue n ? (object)n.Value : value);
                }
            }
        }

        public override string ToString() => Convert.ToString(m_Value, CultureInfo.InvariantCulture);
    }

    /// <summary>The value of a concentration level of a component.</summary>
    public class ConcentrationLevelValue : CustomFieldValue
    {
        public ConcentrationLevelValue(ICustomField field) : base(field)
        {
        }
    }

    /// <summary>The values an item holds, one per field of its collection (made when first asked for).</summary>
    public interface ICustomFieldValueCollection : IEnumerable<ICustomFieldValue>
    {
        bool ContainsMappingName(string mappingName);

        ICustomFieldValue GetByMappingName(string mappingName);

        bool TryGetByShortName(string shortName, out ICustomFieldValue value);
    }

    public class CustomFieldValueCollection : ICustomFieldValueCollection
    {
        private readonly ICustomFieldCollection m_Fields;
        private readonly Func<ICustomField, ICustomFieldValue> m_Create;
        private readonly Dictionary<ICustomField, ICustomFieldValue> m_Values = new Dictionary<ICustomField, ICustomFieldValue>();

        public CustomFieldValueCollection(ICustomFieldCollection fields, Func<ICustomField, ICustomFieldValue> create = null)
        {
            m_Fields = fields;
            m_Create = create ?? (f => new CustomFieldValue(f));
        }

        public bool ContainsMappingName(string mappingName) => m_Fields.GetByMappingName(mappingName) != null;

        public ICustomFieldValue GetByMappingName(string mappingName)
        {
            ICustomField field = m_Fields.GetByMappingName(mappingName);
            return field == null ? null : Of(field);
        }

        public bool TryGetByShortName(string shortName, out ICustomFieldValue value)
        {
            ICustomField field = m_Fields.FirstOrDefault(f => string.Equals(f.ShortName, shortName, StringComparison.OrdinalIgnoreCase));
            value = field == null ? null : Of(field);
            return value != null;
        }

        private ICustomFieldValue Of(ICustomField field)
        {
            if (!m_Values.TryGetValue(field, out ICustomFieldValue value))
            {
                value = m_Create(field);
                m_Values[field] = value;
            }
            return value;
        }

        public IEnumerator<ICustomFieldValue> GetEnumerator() => m_Fields.Select(Of).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Mivotor.Torrerix.Data
{
    using Mivotor.Torrerix.Common.DataTypes;
    using Mivotor.Torrerix.Data;

    /// <summary>Creates custom fields from .NET types and stores values in them.</summary>
    public static class CustomFieldManager
    {
        public static bool TryGetOrCreateCustomFieldFromType(ICustomFieldCollection fields, string mappingName, string shortName, string longName, Type type, out ICustomField field)
        {
            field = fields.GetByMappingName(mappingName);
            if (field != null)
            {
                return true;
            }
            bool numeric = type == typeof(double) || type == typeof(float) || type == typeof(int) || type == typeof(uint) || type == typeof(long) || type == typeof(short);
            field = new CustomField(mappingName, shortName, longName, numeric ? (TypeDefinition)new TypeNumeric() : new TypeText());
            fields.Add(field);
            return true;
        }

        public static void SetCustomFieldValue(object value, ICustomFieldValue field)
        {
            if (field != null)
            {
                field.Value = value is Enum ? value.ToString() : value;
            }
        }

        /// <summary>Stores the value in the field shown under the short name; false when there is none or it does not fit.</summary>
        public static bool TryPopulateCustomField(ICustomFieldValueCollection values, string shortName, object value)
        {
            try
            {
                if (values.TryGetByShortName(shortName, out ICustomFieldValue field))
                {
                    SetCustomFieldValue(value, field);
                    return true;
                }
            }
            catch (FormatException)
            {
            }
            catch (InvalidCastException)
            {
            }
            return false;
        }
    }
}
