using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
	/// <summary>
	/// The data sets of one streamed message ("@" + package id + transaction id + data).
	/// </summary>
	[Serializable]
	public class DataPackage
	{
		private string m_id;
		private long m_transactionId;
		private long m_packageSize;
		private List<DataSet> m_dataSets;

		public DataPackage(string id, long transactionId, long packageSize, List<DataSet> dataSets)
		{
			m_id = id;
			m_transactionId = transactionId;
			m_packageSize = packageSize;
			m_dataSets = dataSets ?? new List<DataSet>();
		}

		public string Id
		{
			get { return m_id; }
		}

		public long TransactionId
		{
			get { return m_transactionId; }
		}

		public long PackageSize
		{
			get { return m_packageSize; }
		}

		public List<DataSet> DataSets
		{
			get { return m_dataSets; }
		}

		/// <summary>
		/// Header line of a simulation file: package id and the column names of its data sets,
		/// separated by ';'. Empty while the package holds no data set.
		/// </summary>
		public string SerializeHeader()
		{
			if (m_dataSets.Count == 0)
			{
				return "";
			}
			Type dataSetType = m_dataSets[0].GetType();
			List<string> columns = new List<string> { "Package", "TransactionId" };
			StatusFieldAttribute array = DataSet.GetFieldAttribute(dataSetType).Values.FirstOrDefault(f => f.IsArray);
			if (array != null)
			{
				columns.Add(String.Format(CultureInfo.InvariantCulture, "{0}[{1}]", array.ContentType.Name, array.ArrayLength));
			}
			else
			{
				columns.AddRange(DataSet.GetFieldsInOrder(dataSetType).Select(f => f.Meaning));
			}
			return String.Join(";", columns);
		}

		/// <summary>
		/// One line per data set: package id, transaction id and the values, separated by ';'.
		/// </summary>
		public List<string> Serialize()
		{
			List<string> lines = new List<string>();
			foreach (DataSet dataSet in m_dataSets)
			{
				IEnumerable<string> values = dataSet.GetValues().Select(v => Convert.ToString(v, CultureInfo.InvariantCulture));
				lines.Add(m_id + ";" + m_transactionId.ToString(CultureInfo.InvariantCulture) + ";" + String.Join(";", values));
			}
			return lines;
		}
	}
}
