using System;
using System.Globalization;

namespace Mivotor.Pump4000Utils
{
    /// <summary>
    /// One field of the pump head's memory (MEP) list: its name, position and how its raw value is
    /// shown (plain, as a date, as an enum name or divided by a factor with a unit).
    /// </summary>
    public class MEPData
    {
        static readonly DateTime s_timeReference = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        readonly string m_name;
        readonly Type m_enumType;
        readonly double? m_factor;
        readonly string m_unit;
        readonly bool m_isDate;

        /// <summary>A plain number, or a date (seconds since 1970) when isDate is set.</summary>
        public MEPData(string name, int index, bool isDate)
        {
            m_name = name;
            IndexInMEPList = index;
            m_isDate = isDate;
        }

        public MEPData(string name, int index, Type enumType)
        {
            m_name = name;
            IndexInMEPList = index;
            m_enumType = enumType;
        }

        /// <summary>The raw value divided by the factor, in the unit.</summary>
        public MEPData(string name, int index, double factor, string unit)
        {
            m_name = name;
            IndexInMEPList = index;
            m_factor = factor;
            m_unit = unit;
        }

        public string Name { get { return m_name; } }
        public int IndexInMEPList { get; }

        public string GetAuditLine(int value)
        {
            string text;
            if (m_isDate)
            {
                text = s_timeReference.AddSeconds(value).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            else if (m_enumType != null)
            {
                text = Enum.IsDefined(m_enumType, value) ? Enum.GetName(m_enumType, value) : value.ToString(CultureInfo.InvariantCulture);
            }
            else if (m_factor.HasValue && m_factor.Value != 0.0)
            {
                text = (value / m_factor.Value).ToString("0.###", CultureInfo.InvariantCulture) + (string.IsNullOrEmpty(m_unit) ? "" : " " + m_unit);
            }
            else
            {
                text = value.ToString(CultureInfo.InvariantCulture);
            }
            return m_name + ": " + text;
        }
    }
}
