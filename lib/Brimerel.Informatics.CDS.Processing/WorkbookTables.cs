// The workbook's own on-disk form (this project's, see README "Atlas workbook folder"): a workbook
// "<name>" in a folder is the file "<name>.wbk" and its tables, one CSV file per table:
// "<name>.<table>.mth" for the method tables and "<name>.<table>.ana" for the analysis tables.
// The first line names the columns (the cfs field names, plus key columns such as "method",
// "sam_no", "sam_inj_no" and "channel_no" that place a row); each further line is one row.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Brimerel.Informatics.CDS.Processing.AtlasDataReaders
{
    /// <summary>The files of a workbook.</summary>
    public static class WorkbookFiles
    {
        public const string WorkbookExtension = ".wbk";
        public const string MethodTableExtension = ".mth";
        public const string AnalysisTableExtension = ".ana";

        public static string WorkbookFile(string folder, string name) => Path.Combine(folder, name + WorkbookExtension);

        public static string MethodTable(string folder, string name, string table) => Path.Combine(folder, name + "." + table + MethodTableExtension);

        public static string AnalysisTable(string folder, string name, string table) => Path.Combine(folder, name + "." + table + AnalysisTableExtension);
    }
}

namespace Brimerel.Informatics.CDS.Processing.DataSetMgr
{
    /// <summary>A table of the workbook: its column names and its rows as texts.</summary>
    public sealed class CfsTable
    {
        private CfsTable(string path, string[] columns, List<string[]> rows)
        {
            Path = path;
            Columns = columns;
            Rows = rows;
        }

        public string Path { get; }

        public string[] Columns { get; }

        public List<string[]> Rows { get; }

        /// <summary>The table in the file, or null when there is no such file.</summary>
        public static CfsTable Load(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            List<string[]> lines = new List<string[]>();
            using (StreamReader reader = new StreamReader(path, Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length > 0)
                    {
                        lines.Add(Split(line, path));
                    }
                }
            }
            if (lines.Count == 0)
            {
                return new CfsTable(path, new string[0], new List<string[]>());
            }
            string[] columns = lines[0].Select(c => c.Trim()).ToArray();
            foreach (string[] row in lines.Skip(1))
            {
                if (row.Length != columns.Length)
                {
                    throw new FormatException(string.Format(CultureInfo.InvariantCulture, "'{0}': a row has {1} values for {2} columns.", path, row.Length, columns.Length));
                }
            }
            return new CfsTable(path, columns, lines.Skip(1).ToList());
        }

        /// <summary>The text of the column in the row, or null when the table has no such column.</summary>
        public string Get(string[] row, string column)
        {
            int index = Array.FindIndex(Columns, c => string.Equals(c, column, StringComparison.OrdinalIgnoreCase));
            return index < 0 ? null : row[index];
        }

        private static string[] Split(string line, string path)
        {
            List<string> values = new List<string>();
            StringBuilder value = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                    {
                        value.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        value.Append(c);
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    values.Add(value.ToString());
                    value.Clear();
                }
                else
                {
                    value.Append(c);
                }
            }
            if (quoted)
            {
                throw new FormatException("'" + path + "': unterminated quote in '" + line + "'.");
            }
            values.Add(value.ToString());
            return values.ToArray();
        }
    }
}

namespace Brimerel.Informatics.CDS.Processing.CDSTypes
{
    /// <summary>Turns the texts of a table into the types of the cfs fields.</summary>
    public static class CfsValueParser
    {
        public static object Parse(string text, Type type)
        {
            text = text?.Trim() ?? string.Empty;
            if (type == typeof(string))
            {
                return text.Length == 0 ? null : text;
            }
            if (text.Length == 0)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(bool))
            {
                if (text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                if (text == "0" || string.Equals(text, "false", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                throw new FormatException("'" + text + "' is not a yes/no value.");
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            if (type == typeof(DateTime))
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}

namespace Brimerel.Informatics.CDS.Processing.AtlasDataReader
{
    using Brimerel.Informatics.CDS.Processing.CDSTypes;
    using Brimerel.Informatics.CDS.Processing.DataSetMgr;

    /// <summary>Reads the rows of a table as cfs entries: each column sets the property of its name (same case).</summary>
    public static class CfsTableReader
    {
        /// <summary>The rows the filter takes (all when null); none when the table is missing.</summary>
        public static T[] Read<T>(CfsTable table, Func<string[], bool> filter = null, Action<T, string, string> otherColumn = null) where T : new()
        {
            if (table == null)
            {
                return new T[0];
            }
            PropertyInfo[] properties = table.Columns.Select(c => typeof(T).GetProperty(c, BindingFlags.Public | BindingFlags.Instance)).ToArray();
            List<T> entries = new List<T>();
            foreach (string[] row in table.Rows.Where(r => filter == null || filter(r)))
            {
                T entry = new T();
                for (int i = 0; i < properties.Length; i++)
                {
                    try
                    {
                        if (properties[i] != null && properties[i].CanWrite && properties[i].GetSetMethod() != null)
                        {
                            properties[i].SetValue(entry, CfsValueParser.Parse(row[i], properties[i].PropertyType), null);
                        }
                        else if (properties[i] == null)
                        {
                            otherColumn?.Invoke(entry, table.Columns[i], row[i]);
                        }
                    }
                    catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException || e is InvalidCastException)
                    {
                        throw new FormatException(string.Format(CultureInfo.InvariantCulture, "'{0}': '{1}' is not a value of column {2}.", table.Path, row[i], table.Columns[i]), e);
                    }
                }
                entries.Add(entry);
            }
            return entries.ToArray();
        }

        /// <summary>A filter on the rows whose key columns hold the given numbers.</summary>
        public static Func<string[], bool> Where(CfsTable table, params KeyValuePair<string, int>[] keys)
        {
            return row => keys.All(k => int.TryParse(table.Get(row, k.Key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) && v == k.Value);
        }
    }
}
