/*
 * Keeps an in-memory copy of a 176-byte chip card record that describes a separation column, and
 * exposes each of its fourteen fields as a writable property of the owning device. Init must run
 * first, because it creates the properties and wires their handlers, and SetContent and ClearData
 * use those properties. SetContent decodes the card bytes into the private fields and pushes
 * display values to the properties, scaling hundredths and converting pressure from bar. A
 * property write goes the other way: its handler stores the value in the matching field and, when
 * the base helper returns true, calls the driver callback so the card can be rewritten.
 * ToByteArray then serialises the fields at the same offsets SetContent reads.
 */
using Pump3X00RSUtils;
using System;
using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.Services.Symbols;
using Mivotor.Torrerix.PropertyStorage;
using Mivotor.Torrerix.Utilities;
using Mivotor.Pump4000Driver.Properties;
using CmHelpers;
using Mivotor.Torrerix;

namespace Mivotor.Pump4000Driver
{
	/// <summary>
	/// Repesents a chipcard memory structure for carrying informations about separation columns.
	/// </summary>
	internal class ChipCardInfo_SecondaryId_0 : ChipCardInfoStructure, IChipCardInfo
	{
		#region member variables and properties

		#region private member variables
		/// <summary>
		/// The buffers have fixed sizes that match the card layout: 16 and 64 chars take 16 and 64
		/// bytes at the offsets used by ToByteArray and SetContent, so changing a length shifts
		/// every later field.
		/// </summary>
		private char[] manufacturer = new char[16];
		private UInt32 expirationDate = 0;
		private UInt32 injectionsLimit = 0;
		private char[] columnDescription = new char[64];
		/// <summary>
		/// Fields ending in 100 hold hundredths as unsigned 16-bit values; for example, 460 stands
		/// for 4.60. The range is therefore 0 to 655.35, and negative values cannot be stored.
		/// </summary>
		private UInt16 diameter100 = 0;
		private UInt16 length100 = 0;
		private float particleSize = 0f;
		private char[] packingMaterial = new char[64];
		private float voidVolumne = 0f;
		/// <summary>
		/// This field is kept in bar whatever unit the user sees. SetContent converts from bar on
		/// read, and the set handler converts to bar on write.
		/// </summary>
		private float maxPressure = 0f;
		private UInt16 minTemp100 = 0;
		private UInt16 maxTemp100 = 0;
		private UInt16 minpH100 = 0;
		private UInt16 maxpH100 = 0;
		#endregion private member variables


		#region properties

		#region TemperatureLowerLimit

		/// <summary>
		/// Zero in minTemp100 means the card gives no limit, so the getter returns null. Otherwise
		/// it returns the stored number times ten; for example, 2500 gives 25000, and the largest
		/// value, 65535, gives 655350, which fits a uint.
		/// </summary>
		internal uint? TemperatureLowerLimit
		{
			get
			{
				if (minTemp100 != 0)
					return Convert.ToUInt32(minTemp100 * 10.0); // unit is 0.1°C
				return null;       // unknown
			}
		}
		#endregion

		#region TemperatureUpperLimit
		/// <summary>
		/// This uses the same zero-means-unknown rule and the same factor of ten as
		/// TemperatureLowerLimit, applied to maxTemp100.
		/// </summary>
		internal uint? TemperatureUpperLimit
		{
			get
			{
				if (maxTemp100 != 0)
					return Convert.ToUInt32(maxTemp100 * 10.0);  // unit is 0.1°C
				return null;       // unknown
			}
		}
		#endregion

		#region MaxPressure
		/// <summary>
		/// Returns the card value in bar, without converting it to the pressure module's display
		/// unit. It is 0 until SetContent or the set handler fills it.
		/// </summary>
		internal double MaxPressure
		{
			get
			{
				return Convert.ToDouble(maxPressure);
			}
		}
		#endregion

		#endregion


		#region symbol properties

		#region maufacturer
		/// <summary>
		/// Each m_prop_ field is the device property that mirrors the card field of the same name.
		/// They stay null until Init assigns them.
		/// </summary>
		private Mivotor.Torrerix.Symbols.IStringProperty m_prop_manufacturer;
		#endregion

		#region columnDescription
		private Mivotor.Torrerix.Symbols.IStringProperty m_prop_columnDescription;
		#endregion

		#region expirationDate
		private Mivotor.Torrerix.Symbols.IStringProperty m_prop_expirationDate;
		#endregion

		#region injectionsLimit
		private Mivotor.Torrerix.Symbols.IIntProperty m_prop_injectionsLimit;
		#endregion

		#region diameter100
		private Mivotor.Torrerix.Symbols.IDoubleProperty m_prop_diameter100;
		#endregion

		#region length100
		private Mivotor.Torrerix.Symbols.IDoubleProperty m_prop_length100;
		#endregion

		#region particleSize
		private Mivotor.Torrerix.Symbols.IDoubleProperty m_prop_particleSize;
		#endregion

		#region packingMaterial
		private Mivotor.Torrerix.Symbols.IStringProperty m_prop_packingMaterial;
		#endregion

		#region voidVolumne
		private Mivotor.Torrerix.Symbols.IDoubleProperty m_prop_voidVolumne;
		#endregion

		#region maxPressure
		private Mivotor.Torrerix.Symbols.IDoubleProperty m_prop_maxPressure;
		#endregion

		#region minTemp100
		private Mivotor.Torrerix.Symbols.IDoubleProperty m_prop_minTemp100;
		#endregion

		#region maxTemp100
		private Mivotor.Torrerix.Symbols.IDoubleProperty m_prop_maxTemp100;
		#endregion

		#region minpH100
		private Mivotor.Torrerix.Symbols.IDoubleProperty m_prop_minpH100;
		#endregion

		#region maxpH100
		private Mivotor.Torrerix.Symbols.IDoubleProperty m_prop_maxpH100;
		#endregion

		#endregion symbol properties

		#endregion member variables and properties


		#region c'tor

		#region Init

		/// <summary>
		/// Version 1 call-back methode to create the cardinfo symbols as children of this card.
		/// </summary>
		public virtual void Init(Pump4000_Driver driver, IDevice owner, SetChipcardInfoCallback cb, CanUpdateChipcardInfo canUpdate)
		{
			// This helper is used only to look up the unit names given to the diameter, particle
			// size and void volume types below.
			CmHelpers.UnitConversion db = new CmHelpers.UnitConversion();
			// m_driver must be assigned before the pressure and temperature types are built,
			// because those types read their limits and units through m_driver.Main.
			m_driver = driver;
			m_owner = owner;
			this.m_setCallback = cb;    // used to inform the driver to update the MESP
			this.m_canUpdate = canUpdate;

			// These string types are sized to match the 16- and 64-char card fields they mirror.
			Mivotor.Torrerix.Symbols.ITypeString typeString16 = driver.DDK.CreateString(16);
			Mivotor.Torrerix.Symbols.ITypeString typeString64 = driver.DDK.CreateString(64);

			// Manufacturer
			m_prop_manufacturer = owner.CreateProperty("Manufacturer", Resources.HID_ColManufacturer, typeString16);
			// Every property follows the same pattern: it is writable, marked CallerDoesNotAudit,
			// has a set handler that copies the value into its field, and shares
			// OnPreflightCheckCardStatus as its preflight handler.
			m_prop_manufacturer.Writeable = true;
			m_prop_manufacturer.AuditLevel = AuditLevel.CallerDoesNotAudit;
			m_prop_manufacturer.OnSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(m_prop_manufacturer_OnSetProperty);
			m_prop_manufacturer.OnPreflightSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(OnPreflightCheckCardStatus);

			// Description
			m_prop_columnDescription = owner.CreateProperty("Description", Resources.HID_ColDescription, typeString64);
			m_prop_columnDescription.Writeable = true;
			m_prop_columnDescription.AuditLevel = AuditLevel.CallerDoesNotAudit;
			m_prop_columnDescription.OnSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(m_prop_columnDescription_OnSetProperty);
			m_prop_columnDescription.OnPreflightSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(OnPreflightCheckCardStatus);

			// Expiration date
			m_prop_expirationDate = owner.CreateProperty("DateOfExpiration", Resources.HID_ColDateOfExpiration, typeString16);
			// The date is exposed as a 16-char string, while the card holds a 32-bit time value.
			// SetContent and UpdateDateValue in the handler convert between the two forms.
			m_prop_expirationDate.Writeable = true;
			m_prop_expirationDate.AuditLevel = AuditLevel.CallerDoesNotAudit;
			m_prop_expirationDate.OnSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(m_prop_expirationDate_OnSetProperty);
			m_prop_expirationDate.OnPreflightSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(OnPreflightCheckCardStatus);

			// Injections Limit
			Mivotor.Torrerix.Symbols.ITypeInt intType = driver.DDK.CreateInt(0, 1000000);
			// The value 0 is named NoLimit, so a card value of 0 reads as no limit rather than as
			// zero injections.
			intType.AddNamedValue("NoLimit", 0);
			m_prop_injectionsLimit = owner.CreateProperty("Injections_Limit", Resources.HID_ColInjectionsLimit, intType);
			m_prop_injectionsLimit.Writeable = true;
			m_prop_injectionsLimit.AuditLevel = AuditLevel.CallerDoesNotAudit;
			m_prop_injectionsLimit.OnSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(m_prop_injectionsLimit_OnSetProperty);
			m_prop_injectionsLimit.OnPreflightSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(OnPreflightCheckCardStatus);

			// Column Diameter
			Mivotor.Torrerix.Symbols.ITypeDouble diameterPropType = driver.DDK.CreateDouble(0.0, 1000.0, 2);
			// The type uses millimetres with two decimals, which lines up with the hundredths
			// stored on the card: 4.6 mm is stored as 460.
			diameterPropType.Unit = db.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.MILLIMETER);
			m_prop_diameter100 = owner.CreateProperty("Diameter", Resources.HID_ColDiameter, diameterPropType);
			m_prop_diameter100.Writeable = true;
			m_prop_diameter100.AuditLevel = AuditLevel.CallerDoesNotAudit;
			m_prop_diameter100.OnSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(m_prop_diameter100_OnSetProperty);
			m_prop_diameter100.OnPreflightSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(OnPreflightCheckCardStatus);

			// Column Length
			m_prop_length100 = owner.CreateProperty("Length", Resources.HID_ColLength, diameterPropType);
			// Length reuses the diameter type, so it shares the 0 to 1000 mm range, the two
			// decimals and the millimetre unit.
			m_prop_length100.Writeable = true;
			m_prop_length100.AuditLevel = AuditLevel.CallerDoesNotAudit;
			m_prop_length100.OnSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(m_prop_length100_OnSetProperty);
			m_prop_length100.OnPreflightSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(OnPreflightCheckCardStatus);

			// Particle Size
			Mivotor.Torrerix.Symbols.ITypeDouble particleSizePropType = driver.DDK.CreateDouble(0.0, 1000.0, 2);
			// Particle size and void volume are floats on the card, so unlike diameter they are
			// not scaled by 100.
			particleSizePropType.Unit = db.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.MIKROMETER);
			m_prop_particleSize = owner.CreateProperty("ParticleSize", Resources.HID_ColParticleSize, particleSizePropType);
			m_prop_particleSize.Writeable = true;
			m_prop_particleSize.AuditLevel = AuditLevel.CallerDoesNotAudit;
			m_prop_particleSize.OnSetProperty += new SetPropertyEventHandler(m_prop_particleSize_OnSetProperty);
			m_prop_particleSize.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightCheckCardStatus);

			// Packing Material
			m_prop_packingMaterial = owner.CreateProperty("PackingMaterial", Resources.HID_ColPackingMaterial, typeString64);
			m_prop_packingMaterial.Writeable = true;
			m_prop_packingMaterial.AuditLevel = AuditLevel.CallerDoesNotAudit;
			m_prop_packingMaterial.OnSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(m_prop_packingMaterial_OnSetProperty);
			m_prop_packingMaterial.OnPreflightSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(OnPreflightCheckCardStatus);

			// Void Volume
			Mivotor.Torrerix.Symbols.ITypeDouble voidVolumePropType = driver.DDK.CreateDouble(0.0, 1000000.0, 1);
			voidVolumePropType.Unit = db.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.UL);
			m_prop_voidVolumne = owner.CreateProperty("VoidVolume", Resources.HID_ColVoidVolume, voidVolumePropType);
			m_prop_voidVolumne.Writeable = true;
			m_prop_voidVolumne.AuditLevel = AuditLevel.CallerDoesNotAudit;
			m_prop_voidVolumne.OnSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(m_prop_voidVolumne_OnSetProperty);
			m_prop_voidVolumne.OnPreflightSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(OnPreflightCheckCardStatus);

			// Max Pressure
			Mivotor.Torrerix.Symbols.ITypeDouble maxPressurePropType = driver.DDK.CreateDouble(0.0, m_driver.Main.NanoFlowHandlerModule.PressureModule.PressureUpperLimit, m_driver.Main.NanoFlowHandlerModule.PressureModule.PressureDigits);
			// Range, digits and unit come from the pressure module, so the property works in the
			// instrument's display unit while the field stays in bar.
			maxPressurePropType.Unit = m_driver.Main.NanoFlowHandlerModule.PressureModule.PressureUnit;
			m_prop_maxPressure = owner.CreateProperty("Pressure_UpperLimit", Resources.HID_ColPressureUpperLimit, maxPressurePropType);
			m_prop_maxPressure.Writeable = true;
			m_prop_maxPressure.AuditLevel = AuditLevel.CallerDoesNotAudit;
			m_prop_maxPressure.OnSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(m_prop_maxPressure_OnSetProperty);
			m_prop_maxPressure.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightCheckCardStatus);

			// Min Temp
			Mivotor.Torrerix.Symbols.ITypeDouble tempPropType = driver.DDK.CreateDouble(m_driver.Main.OvenModule.TemperatureModule.TemperatureLowerLimit, m_driver.Main.OvenModule.TemperatureModule.TemperatureUpperLimit, m_driver.Main.OvenModule.TemperatureModule.TemperatureDigits);
			// One type serves both temperature limits, with its range, digits and unit taken from
			// the oven's temperature module.
			tempPropType.Unit = m_driver.Main.OvenModule.TemperatureModule.TemperatureUnit;
			m_prop_minTemp100 = owner.CreateProperty("Temp_LowerLimit", Resources.HID_ColTempLowerLimit, tempPropType);
			m_prop_minTemp100.Writeable = true;
			m_prop_minTemp100.AuditLevel = AuditLevel.CallerDoesNotAudit;
			m_prop_minTemp100.OnSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(m_prop_minTemp100_OnSetProperty);
			m_prop_minTemp100.OnPreflightSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(OnPreflightCheckCardStatus);

			// Max Temp
			m_prop_maxTemp100 = owner.CreateProperty("Temp_UpperLimit", Resources.HID_ColTempUpperLimit, tempPropType);
			m_prop_maxTemp100.Writeable = true;
			m_prop_maxTemp100.AuditLevel = AuditLevel.CallerDoesNotAudit;
			m_prop_maxTemp100.OnSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(m_prop_maxTemp100_OnSetProperty);
			m_prop_maxTemp100.OnPreflightSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(OnPreflightCheckCardStatus);

			// Min pH Value
			Mivotor.Torrerix.Symbols.ITypeDouble pHPropType = driver.DDK.CreateDouble(0.0, 14.0, 1);
			// Both pH limits share a type with a range of 0 to 14 and one decimal. On the card
			// they are hundredths; for example, 7.5 is stored as 750.
			m_prop_minpH100 = owner.CreateProperty("pH_LowerLimit", Resources.HID_ColpHLowerLimit, pHPropType);
			m_prop_minpH100.Writeable = true;
			m_prop_minpH100.AuditLevel = AuditLevel.CallerDoesNotAudit;
			m_prop_minpH100.OnSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(m_prop_minpH100_OnSetProperty);
			m_prop_minpH100.OnPreflightSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(OnPreflightCheckCardStatus);

			// Max pH Value
			m_prop_maxpH100 = owner.CreateProperty("pH_UpperLimit", Resources.HID_ColpHUpperLimit, pHPropType);
			m_prop_maxpH100.Writeable = true;
			m_prop_maxpH100.AuditLevel = AuditLevel.CallerDoesNotAudit;
			m_prop_maxpH100.OnSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(m_prop_maxpH100_OnSetProperty);
			m_prop_maxpH100.OnPreflightSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(OnPreflightCheckCardStatus);

			return;
		}
		#endregion Init

		#endregion c'tor
		//-- constructors END


		#region IChipCardInfo

		#region IChipCardInfo.Size

		public virtual UInt32 Size
		{
			get
			{
				// This is the sum of the field sizes: char blocks of 16, 64 and 64 bytes, five
				// 4-byte values and six 2-byte values, so 144 + 20 + 12 = 176.
				return 176;
			}
		}
		#endregion IChipCardInfo.Size

		#region IChipCardInfo.ToByteArray()

		public virtual void ToByteArray(byte[] data, UInt32 offset)
		{     // offset-3 !!! the first bytes were already written
			// offset must be at least 3, and data must hold offset + 176 bytes. The byte three
			// positions before the record receives a counter: a countID of 0, 1 or 2 writes 1, 2
			// or 3, and 3 or more writes 0. countID itself is not changed here.
			data[offset - 3] = (byte)(countID < 3 ? countID + 1 : 0);

			// Each offset below must match the corresponding read in SetContent.
			SetChar(manufacturer, data, offset);
			SetChar(columnDescription, data, offset + 16);
			SetUInt32(expirationDate, data, offset + 80);
			SetUInt32(injectionsLimit, data, offset + 84);
			SetUInt16(diameter100, data, offset + 88);
			SetUInt16(length100, data, offset + 90);
			SetFloat(particleSize, data, offset + 92);
			SetChar(packingMaterial, data, offset + 96);
			// Void volume starts at 160, right after the 64-byte packing material block, which
			// covers 96 to 159.
			SetFloat(voidVolumne, data, offset + 160);
			SetFloat(maxPressure, data, offset + 164);
			SetUInt16(minTemp100, data, offset + 168);
			SetUInt16(maxTemp100, data, offset + 170);
			SetUInt16(minpH100, data, offset + 172);
			SetUInt16(maxpH100, data, offset + 174);

			return;
		}
		#endregion IChipCardInfo.ToByteArray()

		#region IChipCardInfo.SetContent()

		public virtual void SetContent(byte[] data, UInt32 offset)
		{
			// Needs offset + Size bytes. Null or shorter data counts as an empty card,
			// and fields and properties keep their values. Size is virtual, so a derived layout
			// raises this bound.
			if ((data == null) || (data.Length < Size + offset))		// card was empty
				return;

			// countID comes from the same byte, three positions before the record, that
			// ToByteArray later overwrites with the next counter value.
			countID = data[offset - 3];
			ToChar(manufacturer, data, offset);
			// A zero first char gives an empty string. Otherwise the whole 16-char buffer becomes
			// the string, including any zero chars after the text.
			m_prop_manufacturer.Update(manufacturer[0] != 0 ? new string(manufacturer) : "");

			ToChar(columnDescription, data, offset + 16);
			m_prop_columnDescription.Update(columnDescription[0] != 0 ? new string(columnDescription) : "");

			expirationDate = ToUInt32(data, offset + 80);
			// The card holds a 32-bit time value, which the base class helper turns into the
			// string the date property holds.
			m_prop_expirationDate.Update(ChipCardInfoStructure.Time_t_32_To_Date(expirationDate));

			injectionsLimit = ToUInt32(data, offset + 84);
			m_prop_injectionsLimit.Update((int)injectionsLimit);

			diameter100 = ToUInt16(data, offset + 88);
			// Hundredths become display units here; for example, 460 becomes 4.6 mm. Length, both
			// temperatures and both pH limits below use the same 0.01 scale.
			m_prop_diameter100.Update(diameter100 * 0.01);

			length100 = ToUInt16(data, offset + 90);
			m_prop_length100.Update(length100 * 0.01);

			particleSize = ToFloat(data, offset + 92);
			m_prop_particleSize.Update(particleSize);

			ToChar(packingMaterial, data, offset + 96);
			m_prop_packingMaterial.Update(packingMaterial[0] != 0 ? new string(packingMaterial) : "");

			voidVolumne = ToFloat(data, offset + 160);
			m_prop_voidVolumne.Update(voidVolumne);

			maxPressure = ToFloat(data, offset + 164);
			CmHelpers.UnitConversion cmhelper = new CmHelpers.UnitConversion();
			// The card value is in bar and is converted into the pressure module's current unit
			// before display. The field itself keeps the bar value.
			double convertedPressure = cmhelper.PhysUnitConvert(CmHelpers.UnitConversion.PhysUnitEnum.BAR, cmhelper.PhysUnitFindName(m_driver.Main.NanoFlowHandlerModule.PressureModule.PressureUnit), Convert.ToDouble(maxPressure));
			m_prop_maxPressure.Update(convertedPressure);

			minTemp100 = ToUInt16(data, offset + 168);
			m_prop_minTemp100.Update(minTemp100 * 0.01);

			maxTemp100 = ToUInt16(data, offset + 170);
			m_prop_maxTemp100.Update(maxTemp100 * 0.01);

			minpH100 = ToUInt16(data, offset + 172);
			m_prop_minpH100.Update(minpH100 * 0.01);

			maxpH100 = ToUInt16(data, offset + 174);
			m_prop_maxpH100.Update(maxpH100 * 0.01);

			return;
		}
		#endregion IChipCardInfo.SetContent()

		#region IChipCardInfo.ClearData()

		public virtual void ClearData()
		{
			// Only the properties are blanked here. The private fields keep the last card values,
			// so a later ToByteArray still writes them.
			m_prop_manufacturer.Update("");
			m_prop_columnDescription.Update("");
			m_prop_expirationDate.Update("");
			m_prop_injectionsLimit.Update(null);
			m_prop_diameter100.Update(null);
			m_prop_length100.Update(null);
			m_prop_particleSize.Update(null);
			m_prop_packingMaterial.Update("");
			m_prop_voidVolumne.Update(null);
			m_prop_maxPressure.Update(null);
			m_prop_minTemp100.Update(null);
			m_prop_maxTemp100.Update(null);
			m_prop_minpH100.Update(null);
			m_prop_maxpH100.Update(null);
		}
		#endregion IChipCardInfo.ClearData()

		#region IChipCardInfo.InitData()

		public virtual void InitData(bool all)
		{
			// This blanks the properties first, then resets the numeric fields to zero and clears
			// the char buffers, so the fields and properties agree again.
			ClearData();
			ClearCharArray(manufacturer);
			ClearCharArray(columnDescription);
			expirationDate = 0;
			injectionsLimit = 0;
			diameter100 = 0;
			length100 = 0;
			particleSize = 0f;
			ClearCharArray(packingMaterial);
			voidVolumne = 0f;
			maxPressure = 0f;
			minTemp100 = 0;
			maxTemp100 = 0;
			minpH100 = 0;
			maxpH100 = 0;

			return;
		}
		#endregion IChipCardInfo.InitData()

		#endregion IChipCardInfo


		#region symbol setproperty event handlers

		#region maufacturer
		private void m_prop_manufacturer_OnSetProperty(SetPropertyEventArgs args)
		{
			// The driver callback runs only when the helper returns true. It passes Secondary and
			// Version0 as the card structure to rewrite.
			if (UpdateStringValue(this.manufacturer, args))
				m_setCallback(ChipCardStructID.Secondary, ChipCardStructVersion.Version0);
		}
		#endregion

		#region columnDescription
		private void m_prop_columnDescription_OnSetProperty(SetPropertyEventArgs args)
		{
			if (UpdateStringValue(this.columnDescription, args))
				m_setCallback(ChipCardStructID.Secondary, ChipCardStructVersion.Version0);
		}
		#endregion

		#region expirationDate
		private void m_prop_expirationDate_OnSetProperty(SetPropertyEventArgs args)
		{
			// UpdateDateValue assigns expirationDate through its out parameter, so the helper call
			// itself sets the field.
			if (UpdateDateValue(out this.expirationDate, args))
				m_setCallback(ChipCardStructID.Secondary, ChipCardStructVersion.Version0);
		}
		#endregion

		#region injectionsLimit
		private void m_prop_injectionsLimit_OnSetProperty(SetPropertyEventArgs args)
		{
			// injectionsLimit is stored as a full 32-bit value, so no scale is passed.
			if (UpdateUInt32Value(out this.injectionsLimit, args))
				m_setCallback(ChipCardStructID.Secondary, ChipCardStructVersion.Version0);
		}
		#endregion

		#region diameter100
		private void m_prop_diameter100_OnSetProperty(SetPropertyEventArgs args)
		{
			// The scale of 100 turns displayed millimetres into stored hundredths, the inverse of
			// the 0.01 that SetContent applies.
			if (UpdateUInt16Value(out this.diameter100, 100, args))
				m_setCallback(ChipCardStructID.Secondary, ChipCardStructVersion.Version0);
		}
		#endregion

		#region length100
		private void m_prop_length100_OnSetProperty(SetPropertyEventArgs args)
		{
			if (UpdateUInt16Value(out this.length100, 100, args))
				m_setCallback(ChipCardStructID.Secondary, ChipCardStructVersion.Version0);
		}
		#endregion

		#region particleSize
		private void m_prop_particleSize_OnSetProperty(SetPropertyEventArgs args)
		{
			if (UpdateFloatValue(out this.particleSize, args))
				m_setCallback(ChipCardStructID.Secondary, ChipCardStructVersion.Version0);
		}
		#endregion

		#region packingMaterial
		private void m_prop_packingMaterial_OnSetProperty(SetPropertyEventArgs args)
		{
			if (UpdateStringValue(this.packingMaterial, args))
				m_setCallback(ChipCardStructID.Secondary, ChipCardStructVersion.Version0);
		}
		#endregion

		#region voidVolumne
		private void m_prop_voidVolumne_OnSetProperty(SetPropertyEventArgs args)
		{
			if (UpdateFloatValue(out this.voidVolumne, args))
				m_setCallback(ChipCardStructID.Secondary, ChipCardStructVersion.Version0);
		}
		#endregion

		#region maxPressure
		private void m_prop_maxPressure_OnSetProperty(SetPropertyEventArgs args)
		{
			CmHelpers.UnitConversion cmhelper = new CmHelpers.UnitConversion();
			// Converting 1.0 from the display unit to bar gives the bar value of one display unit.
			// Passing that as the factor keeps maxPressure in bar, as SetContent expects.
			double convertFactor = cmhelper.PhysUnitConvert(cmhelper.PhysUnitFindName(m_driver.Main.NanoFlowHandlerModule.PressureModule.PressureUnit), UnitConversion.PhysUnitEnum.BAR, 1.0);
			if (UpdateFloatValue(out this.maxPressure, args, convertFactor))
				m_setCallback(ChipCardStructID.Secondary, ChipCardStructVersion.Version0);
		}
		#endregion

		#region minTemp100
		private void m_prop_minTemp100_OnSetProperty(SetPropertyEventArgs args)
		{
			// Temperatures are stored as unsigned hundredths, scaled by 100 like the diameter.
			if (UpdateUInt16Value(out this.minTemp100, 100, args))
				m_setCallback(ChipCardStructID.Secondary, ChipCardStructVersion.Version0);
		}
		#endregion

		#region maxTemp100
		private void m_prop_maxTemp100_OnSetProperty(SetPropertyEventArgs args)
		{
			if (UpdateUInt16Value(out this.maxTemp100, 100, args))
				m_setCallback(ChipCardStructID.Secondary, ChipCardStructVersion.Version0);
		}
		#endregion

		#region minpH100
		private void m_prop_minpH100_OnSetProperty(SetPropertyEventArgs args)
		{
			// pH limits use the same hundredths scaling, so 7.5 is stored as 750.
			if (UpdateUInt16Value(out this.minpH100, 100, args))
				m_setCallback(ChipCardStructID.Secondary, ChipCardStructVersion.Version0);
		}
		#endregion

		#region maxpH100
		private void m_prop_maxpH100_OnSetProperty(SetPropertyEventArgs args)
		{
			if (UpdateUInt16Value(out this.maxpH100, 100, args))
				m_setCallback(ChipCardStructID.Secondary, ChipCardStructVersion.Version0);
		}
		#endregion

		#endregion symbol setproperty event handlers
	}
}
