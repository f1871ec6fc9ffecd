// The GC-MS driver framework's serialization (Brimerel.GCMS.Torrerix.Driver): instrument settings
// stored as method blobs, data contracts as XML text, and the XML service requests a GC-MS driver
// answers with their data.

using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;
using Brimerel.GCMS.Hermes;
using Brimerel.GCMS.Hermes.Inst;

namespace Brimerel.GCMS.Torrerix.Driver
{
	/// <summary>Instrument settings (e.g. a method) as the bytes stored with the instrument method.</summary>
	public static class InstrumentSettings<T> where T : class
	{
		public static byte[] Serialize(T settings)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new BinaryFormatter().Serialize(stream, settings);
				return stream.ToArray();
			}
		}

		/// <summary>Returns the settings, or null when the bytes do not hold a T.</summary>
		public static T Deserialize(byte[] data)
		{
			if (data == null || data.Length == 0)
				return null;
			try
			{
				using (MemoryStream stream = new MemoryStream(data))
					return new BinaryFormatter().Deserialize(stream) as T;
			}
			catch (SerializationException)
			{
				return null;
			}
		}
	}

	/// <summary>Data contracts to and from XML text.</summary>
	public static class DataContractUtil
	{
		public static string SerializeString<T>(T value)
		{
			DataContractSerializer serializer = new DataContractSerializer(typeof(T));
			StringBuilder text = new StringBuilder();
			using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
				serializer.WriteObject(writer, value);
			return text.ToString();
		}

		public static T DeserializeString<T>(string text)
		{
			DataContractSerializer serializer = new DataContractSerializer(typeof(T));
			using (XmlReader reader = XmlReader.Create(new StringReader(text)))
				return (T)serializer.ReadObject(reader);
		}
	}

	/// <summary>A service request to a GC-MS driver: what is asked and its data.</summary>
	[DataContract]
	[KnownType(typeof(InletLocation))]
	[KnownType(typeof(Location))]
	[KnownType(typeof(MaintenanceCool))]
	[KnownType(typeof(MaintenanceItem))]
	[KnownType(typeof(LeakCheckParamsData))]
	[KnownType(typeof(ColumnInfoData))]
	[KnownType(typeof(MeasuredFlowData))]
	public class XmlRequest
	{
		public enum RequestType
		{
			Unknown = 0,
			GetStatus,
			GetDiagnostics,
			GetRunLog,
			StartLeakCheck,
			StopLeakCheck,
			GetLeakCheckParams,
			SendLeakCheckParams,
			GetLeakCheckRunStatus,
			StartColumnEval,
			StopColumnEval,
			GetColumnInfo,
			SendColumnInfo,
			SendMeasuredFlow,
			GetColumnEvalStatus,
			StartMaintenanceCooldown,
			StopMaintenanceCooldown,
			GetMaintenanceRecord,
			SetMaintenanceItem,
			AppendCustomMaintenanceItem,
			DeleteMaintenanceItem,
			DeleteCustomMaintenanceItem,
			ClearMaintenanceRecord,
			GetConfiguration,
			StartBackOven,
			StopBackOven,
			ZeroTCD,
			GetMaintenanceCool,
		}

		public XmlRequest()
		{
		}

		public XmlRequest(RequestType type, object data)
		{
			Type = type;
			Data = data;
		}

		[DataMember]
		public RequestType Type { get; set; }

		[DataMember]
		public object Data { get; set; }
	}

	/// <summary>The data of SendLeakCheckParams.</summary>
	[DataContract]
	public class LeakCheckParamsData
	{
		[DataMember]
		public InletLocation Location { get; set; }

		[DataMember]
		public LeakCheckParams LeakCheckParams { get; set; }
	}

	/// <summary>The data of SendColumnInfo.</summary>
	[DataContract]
	public class ColumnInfoData
	{
		[DataMember]
		public InletLocation Location { get; set; }

		[DataMember]
		public ColumnInfo ColumnInfo { get; set; }
	}

	/// <summary>The data of SendMeasuredFlow.</summary>
	[DataContract]
	public class MeasuredFlowData
	{
		[DataMember]
		public InletLocation Location { get; set; }

		[DataMember]
		public VolumeFlow Flow { get; set; }
	}
}
