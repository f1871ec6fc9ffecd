/*
 * Extends the column record with 11 more bytes at offsets 176 to 186, which hold flow, capacity,
 * solvent and carbon content, pore size and end capping. These bytes are read and written only
 * when m_version is Version1, which callers set through SendVersion. The base fields and their
 * properties are handled by the inherited code, and the extra fields get no properties.
 */
using Pump3X00RSUtils;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Pump4000Driver
{
	internal class ChipCardInfo_SecondaryId_1 : ChipCardInfo_SecondaryId_0, IChipCardInfoWithVersion
	{
		#region struct members
		private float maxFlow;
		private ushort capacity;
		private byte maxSolventContent;
		private byte totalCarbonContent;
		private ushort poreSize;
		private byte endCapped;
		#endregion

		public override void Init(Pump4000_Driver driver, IDevice owner, SetChipcardInfoCallback cb, CanUpdateChipcardInfo canUpdate)
		{
			base.Init(driver, owner, cb, canUpdate);
		}

		#region IChipCardInfo
		#region IChipCardInfo.Size()
		public override uint Size
		{
			// The size is 176 base bytes plus 4 + 2 + 1 + 1 + 2 + 1 extra bytes. Because the base
			// SetContent checks this virtual Size, it needs 187 bytes here, whatever the version.
			get { return 187; }
		}
		#endregion

		#region ToByteArray (ref byte[] data, uint offset)
		public override void ToByteArray(byte[] data, uint offset)
		{
			// The extension bytes are written first and then the base record, which also writes
			// the counter byte at offset - 3.
			if (m_version == ChipCardStructVersion.Version1)
			{
				SetFloat(maxFlow, data, offset + 176);
				SetUInt16(capacity, data, offset + 180);
				data[offset + 182] = maxSolventContent;
				data[offset + 183] = totalCarbonContent;
				SetUInt16(poreSize, data, offset + 184);
				data[offset + 186] = endCapped;
			}
			base.ToByteArray(data, offset);
		}
		#endregion ToByteArray (ref byte[] data, uint offset)

		#region SetContent (byte[] data, uint offset)
		public override void SetContent(byte[] data, uint offset)
		{
			// This repeats the base length rule, so null or short data leaves the extension fields
			// unchanged.
			if ((m_version == ChipCardStructVersion.Version1) && (data != null) && (data.Length >= Size + offset))
			{
				maxFlow = ToFloat(data, offset + 176);
				capacity = ToUInt16(data, offset + 180);
				maxSolventContent = data[offset + 182];
				totalCarbonContent = data[offset + 183];
				poreSize = ToUInt16(data, offset + 184);
				endCapped = data[offset + 186];
			}
			base.SetContent(data, offset);
		}
		#endregion SetContent (byte[] data, uint offset)

		#region ClearData()
		public override void ClearData()
		{
			base.ClearData();
		}
		#endregion

		#region InitData()
		public override void InitData(bool all)
		{
			base.InitData(all);
		}
		#endregion

		#endregion IChipCardInfo

		#region IChipCardInfoWithVersion
		/// <summary>
		/// Selects which layout ToByteArray and SetContent handle. m_version is shared with the
		/// base class.
		/// </summary>
		public ChipCardStructVersion SendVersion
		{
			get { return this.m_version; }
			set { this.m_version = value; }
		}
		#endregion IChipCardInfoWithVersion
	}
}
