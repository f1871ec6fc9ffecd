/*
 * Declares data set "STB" as a fixed record of numbered fields whose declared widths add up to 38
 * bytes. Its raw byte count comes from its own "len" field.
 */
using System;
using DataSetAttribute = Brimerel.Vanquish.VFLD.ModuleCommunication.DataSetAttribute;


namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
#pragma warning disable 612,618
	[Serializable]
	[DataSetAttribute("STB")]
	[StatusField("0", "len", typeof(UInt16))]
	[StatusField("1", "mwIndex", typeof(UInt16))]
	[StatusField("2", "type", typeof(UInt32))]
	[StatusField("3", "sequence", typeof(UInt32))]
	[StatusField("4", "timeStamp", typeof(UInt32))]
	[StatusField("6", "refData", typeof(Int32))]
	[StatusField("7", "pmt1Data", typeof(Int32))]
	[StatusField("8", "pmt2Data", typeof(Int32))]
	[StatusField("9", "wavelengthEx", typeof(Int16))]
	[StatusField("10", "wavelengthEm", typeof(Int16))]
	[StatusField("11", "filterNr", typeof(byte))]
	[StatusField("12", "selectedDetector", typeof(byte))]
	[StatusField("13", "flags", typeof(Int32))]
	public class MeasureData : DataSet 
	{
		/// <summary>
		/// The cast unboxes, so the stored "len" value must be a boxed UInt16, and the result lies
		/// between 0 and 65535.
		/// </summary>
		public override int GetAmountOfRawBytes()
		{
			return (ushort)GetObjectByMeaning("len");
		}
	}
}
