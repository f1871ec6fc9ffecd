using System;
using System.Globalization;
using System.Text;

namespace Mivotor.ECD3000RS.Shared
{
	/// <summary>
	/// The ID chip of an ECD-3000RS cell, as the detector reads it with SYSTEM:CHIPID,&lt;n&gt;.
	/// The reply is comma separated: field 0 echoes the command, field 1 is the chip number,
	/// field 2 is 1 when a cell is plugged in, field 3 the kind of cell (enumCellTypes), and
	/// fields 4 to 23 hold the chip record in the order it is written.
	/// </summary>
	public class ECD3000RS_IdChip
	{
		/// <summary>
		/// Material codes of the working electrode, as written to the chip. A code is also the
		/// index of its text in cellWorkingElectrodeMatls.
		/// </summary>
		public enum enumWorkingElectrodeMatls
		{
			E_WEMATERIAL_UNKNOWN = 0,
			E_WEMATERIAL_GOLD_OR_PLATINUM_RING_DISK_DEGASSE = 1,
			E_WEMATERIAL_MULTI_MODE_GOLD_WORKING_ELECTRODE = 3,
			E_WEMATERIAL_MULTI_MODE_3_4MM = 4,
			E_WEMATERIAL_MULTI_MODE_3_0MM = 5,
			E_WEMATERIAL_MULTI_MODE_2_2MM = 6,
			E_WEMATERIAL_MULTI_MODE_1_9MM = 7,
		}

		/// <summary>What is plugged into a bay, as field 3 of the reply tells.</summary>
		public enum enumCellTypes
		{
			E_ECD3RS_CELLTYPE_NONE = 0,
			E_ECD3RS_CELLTYPE_CHIP = 1,
			E_ECD3RS_CELLTYPE_NOCHIP = 2,
		}

		/// <summary>Cell descriptions; the index is the code of the description.</summary>
		public readonly string[] cellDescriptions = new string[]
		{
			"unknown", "ultra.guard", "ultra.conditioning", "ultra.microdialysis", "ultra.coulometric", "ultra.array",
			"ultra.amperometric", "reactor.micro", "reactor.analytical", "reactor.semiprep", "simulator",
		};

		/// <summary>Operating modes; the index is the code written to the chip.</summary>
		public readonly string[] cellOperatingModes = new string[]
		{
			"unknown", "single electrode", "dual electrode", "four electrode array",
		};

		/// <summary>Working electrode materials; the index is the code written to the chip.</summary>
		public readonly string[] cellWorkingElectrodeMatls = new string[]
		{
			"unknown", "gold or platinum ring disk (degasser)", "porous graphite", "multi-mode gold working electrode",
			"multi-mode 3.4 mm", "multi-mode 3.0 mm", "multi-mode 2.2 mm", "multi-mode 1.9 mm", "simulator",
		};

		/// <summary>Number of values in the chip record (reply fields 4 to 23).</summary>
		public const int RecordLength = 20;

		private const int FirstRecordField = 4;

		public ECD3000RS_IdChip()
		{
			SerialNumber = string.Empty;
			ProductNumber = string.Empty;
			CellModel = string.Empty;
			CellDescription = string.Empty;
			ManufactureDate = string.Empty;
			ChanUsageTimeSec = new int[4];
			ChanIntegration = new double[4];
		}

		/// <summary>
		/// Reads a SYSTEM:CHIPID reply. A reply without a chip record leaves the chip empty
		/// with the cell type of field 3 (none when missing).
		/// </summary>
		public ECD3000RS_IdChip(string chipIdReply)
			: this()
		{
			string[] f = chipIdReply.Split(new char[] { ',', '\n' }, 25);
			int type;
			if (f.Length > 3 && int.TryParse(f[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out type))
			{
				CellType = (enumCellTypes)type;
			}
			if (f.Length < FirstRecordField + RecordLength)
			{
				return;
			}
			SerialNumber = f[4];
			ProductNumber = f[5];
			CellTypeCode = ParseUInt(f[6]);
			CellModel = f[7];
			CellDescription = f[8];
			ManufactureDate = f[9];
			NumElectrodes = ParseUInt(f[10]);
			OperatingTime = (int)ParseDouble(f[11]);
			MaxCurrent = (int)ParseDouble(f[12]);
			for (int i = 0; i < 4; i++)
			{
				ChanUsageTimeSec[i] = (int)ParseDouble(f[13 + i]);
				ChanIntegration[i] = ParseDouble(f[17 + i]);
			}
			CellChangeCount = ParseUInt(f[21]);
			WorkingElectrodeMatl = (enumWorkingElectrodeMatls)ParseUInt(f[22]);
			OperatingMode = ParseUInt(f[23]);
		}

		public enumCellTypes CellType { get; set; }

		public string SerialNumber { get; set; }

		public string ProductNumber { get; set; }

		/// <summary>1 coulometric, 2 array, 3 amperometric, 4 simulator.</summary>
		public uint CellTypeCode { get; set; }

		public string CellModel { get; set; }

		public string CellDescription { get; set; }

		/// <summary>Date of manufacture as written to the chip, e.g. 14FEB2012.</summary>
		public string ManufactureDate { get; set; }

		public uint NumElectrodes { get; set; }

		/// <summary>Operating time in seconds.</summary>
		public int OperatingTime { get; set; }

		public int MaxCurrent { get; set; }

		public int[] ChanUsageTimeSec { get; private set; }

		public double[] ChanIntegration { get; private set; }

		public uint CellChangeCount { get; set; }

		public enumWorkingElectrodeMatls WorkingElectrodeMatl { get; set; }

		public uint OperatingMode { get; set; }

		/// <summary>
		/// The chip data as text for a bay (1 to 4, shown as A to D). With all set, the usage
		/// counters of the four channels are listed too.
		/// </summary>
		public string FormatChipData(int bay, bool all)
		{
			StringBuilder text = new StringBuilder();
			text.AppendFormat(CultureInfo.InvariantCulture, "Bay {0}:", bay >= 1 && bay <= 4 ? ((char)('A' + bay - 1)).ToString() : bay.ToString(CultureInfo.InvariantCulture));
			if (CellType != enumCellTypes.E_ECD3RS_CELLTYPE_CHIP)
			{
				text.Append(CellType == enumCellTypes.E_ECD3RS_CELLTYPE_NONE ? " no cell" : " cell without ID chip");
				return text.ToString();
			}
			text.Append("\r\nSerial number: " + SerialNumber);
			text.Append("\r\nProduct number: " + ProductNumber);
			text.Append("\r\nModel: " + CellModel + " (" + CellDescription + ")");
			text.Append("\r\nCell type: " + CellTypeName(CellTypeCode));
			text.Append("\r\nManufactured: " + ManufactureDate);
			text.Append("\r\nElectrodes: " + NumElectrodes.ToString(CultureInfo.InvariantCulture));
			text.Append("\r\nWorking electrode: " + TableText(cellWorkingElectrodeMatls, (int)WorkingElectrodeMatl));
			text.Append("\r\nOperating mode: " + TableText(cellOperatingModes, (int)OperatingMode));
			if (all)
			{
				text.AppendFormat(CultureInfo.InvariantCulture, "\r\nOperating time: {0} s, max current: {1}, cell changes: {2}",
					OperatingTime, MaxCurrent, CellChangeCount);
				for (int i = 0; i < 4; i++)
				{
					text.AppendFormat(CultureInfo.InvariantCulture, "\r\nChannel {0}: usage {1} s, integration {2}",
						i + 1, ChanUsageTimeSec[i], ChanIntegration[i]);
				}
			}
			return text.ToString();
		}

		/// <summary>
		/// True when the chip holds the 20 values given, as they were written (the date to the day).
		/// </summary>
		public bool Compare(string serialNumber, string productNumber, uint cellType, string cellModel, string cellDescription,
			DateTime manufDate, uint numElectrodes, int operatingTime, int maxCurrent,
			int chan1UsageTimeSec, int chan2UsageTimeSec, int chan3UsageTimeSec, int chan4UsageTimeSec,
			double chan1Integration, double chan2Integration, double chan3Integration, double chan4Integration,
			uint cellChangeCount, uint cellWorkingElectrodeMatl, uint cellOperatingMode)
		{
			return SerialNumber == serialNumber && ProductNumber == productNumber && CellTypeCode == cellType
				&& CellModel == cellModel && CellDescription == cellDescription
				&& string.Equals(ManufactureDate, manufDate.ToString("ddMMMyyyy", CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase)
				&& NumElectrodes == numElectrodes && OperatingTime == operatingTime && MaxCurrent == maxCurrent
				&& ChanUsageTimeSec[0] == chan1UsageTimeSec && ChanUsageTimeSec[1] == chan2UsageTimeSec
				&& ChanUsageTimeSec[2] == chan3UsageTimeSec && ChanUsageTimeSec[3] == chan4UsageTimeSec
				&& ChanIntegration[0] == chan1Integration && ChanIntegration[1] == chan2Integration
				&& ChanIntegration[2] == chan3Integration && ChanIntegration[3] == chan4Integration
				&& CellChangeCount == cellChangeCount && (uint)WorkingElectrodeMatl == cellWorkingElectrodeMatl
				&& OperatingMode == cellOperatingMode;
		}

		private static string CellTypeName(uint code)
		{
			switch (code)
			{
				case 1: return "Coulometric";
				case 2: return "Array";
				case 3: return "Amperometric";
				case 4: return "Simulator";
				default: return "Unknown";
			}
		}

		private static string TableText(string[] table, int index)
		{
			return index >= 0 && index < table.Length ? table[index] : "code " + index.ToString(CultureInfo.InvariantCulture);
		}

		private static uint ParseUInt(string text)
		{
			return (uint)ParseDouble(text);
		}

		// The dialogs write numbers in the invariant culture (a comma separates the fields); the
		// chip keeps them as text.
		private static double ParseDouble(string text)
		{
			return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
		}
	}
}
