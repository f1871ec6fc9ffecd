/*
 * Keeps the pump's system-information chip-card record: first and last use times, an injection
 * count, the highest pressure, the lowest and highest temperature and a pH pair, plus three
 * further values in the version 1 subclass. SetContent decodes the record from a byte buffer and
 * pushes readable values into device properties, and ToByteArray encodes the raw fields back at
 * the same offsets. NewInjectionOccurred, NewPressureValue and NewTemperatureValue change the raw
 * fields and call NeedChipCardUpdate, which sets a pending-write flag under a lock. A one-shot 10
 * ms timer, re-armed after every tick, picks up that flag and hands the write to the callback
 * given to Init. Init must run before the other methods, since they update the properties it
 * creates.
 */
using System;
using System.Timers;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Utils;
using Mivotor.Pump4000Driver.Properties;

namespace Mivotor.Pump4000Driver
{
    /// <summary>
    /// Sytem Information provided from the Pump unit
    /// </summary>
    internal class ChipCardInfo_SystemInfo_0 : ChipCardInfoStructure, IChipCardInfo
    {
        /// <summary>
        /// Raw fields mirror the card record as stored. The dates are 32-bit time values passed to
        /// Time_t_32_To_DateAndTime, and a firstUseDate of 0 means no use has been recorded yet.
        /// </summary>
        private UInt32 firstUseDate;
        private UInt32 lastUseDate;
        private UInt32 noInjections;
        /// <summary>
        /// Highest pressure, kept in bar as a float. SetContent and NewPressureValue convert it
        /// only for the property.
        /// </summary>
        private float sysMaxPressure;
        /// <summary>
        /// Temperatures are in hundredths of a degree, so 2537 is shown as 25.37. The pH pair is
        /// read and written with the record but is never exposed as a property.
        /// </summary>
        private Int16 sysMinTemp100;
        private Int16 sysMaxTemp100;
        private UInt16 sysMinpH100;
        private UInt16 sysMaxpH100;

        private IStringProperty   m_prop_firstUseDate;
        private IStringProperty   m_prop_lastUseDate;
        private IIntProperty      m_prop_noInjections;
        private IStringProperty   m_prop_systemPressureDevice;
        private IDoubleProperty   m_prop_sysMaxPressure;
        private IDoubleProperty   m_prop_sysMinTemp100;
        private IDoubleProperty   m_prop_sysMaxTemp100;

        private double? m_currentPressure = null; // temporary variable, so we don't need to convert over and over again

        /// <summary>
        /// Guards m_bChipUpdateRequired and m_chipCardVersionForUpdate between the callers of
        /// NeedChipCardUpdate and the timer thread.
        /// </summary>
        private object m_chipCardUpdateSyncObject = new object();
        private bool m_bChipUpdateRequired;                         // an update to the chip card will happen
        /// <summary>
        /// Holds the highest version requested since the last hand-off, and is reset to Version0
        /// once the timer passes it on.
        /// </summary>
        private ChipCardStructVersion m_chipCardVersionForUpdate;   // version to write into pump => old pump with old structs protect
        private System.Timers.Timer m_sendChipcardInfoTimer;        // synchronization timer for chip card updates

        /// <summary>
        /// Stores the driver, owner and callbacks in the base fields before the property steps,
        /// which read m_driver (for example the configuration lookup and the pressure module
        /// limits).
        /// </summary>
        public virtual void Init(Pump4000_Driver driver, IDevice owner, SetChipcardInfoCallback cb, CanUpdateChipcardInfo canUpdate)
        {
            // Register the synchronization timer for chip card updates
            m_sendChipcardInfoTimer = new Timer(10);
            m_sendChipcardInfoTimer.AutoReset = false; // false => perform update only once, but more reliable
            m_sendChipcardInfoTimer.Elapsed += new ElapsedEventHandler(m_sendChipcardInfoTimer_Elapsed);
            // Enabling starts the first 10 ms countdown. Because AutoReset is false, the Elapsed
            // handler re-enables the timer itself, giving a poll about every 10 ms plus the
            // handler's run time.
            m_sendChipcardInfoTimer.Enabled = true;

            // Base class initialization
            this.m_driver = driver;
            this.m_owner = owner;
            this.m_setCallback = cb;
            this.m_canUpdate = canUpdate;

            // A 24-character string type shared by both date properties.
            ITypeString ttDateString = driver.DDK.CreateString(24);

            // Register the properties
            m_prop_firstUseDate = owner.CreateProperty("DateOfFirstUse", Resources.HID_ColDateOfFirstUse, ttDateString);
            m_prop_firstUseDate.Writeable = false;
            m_prop_firstUseDate.AuditLevel = Torrerix.Symbols.AuditLevel.ExclFromAuditTrail;

            m_prop_lastUseDate =  owner.CreateProperty("DateOfLastUse", Resources.HID_ColDateOfLastUse, ttDateString);
            m_prop_lastUseDate.Writeable = false;
            m_prop_lastUseDate.AuditLevel = Torrerix.Symbols.AuditLevel.ExclFromAuditTrail;

            // Create new ITypeInt type instance
            ITypeInt ttNoInjections = driver.DDK.CreateInt(0, 1000000);

            m_prop_noInjections = owner.CreateProperty("InjectionCounter", Resources.HID_ColInjectionCounter, ttNoInjections);
            m_prop_noInjections.Writeable = false;
            m_prop_noInjections.AuditLevel = Torrerix.Symbols.AuditLevel.ExclFromAuditTrail;

            ITypeString ttStringWithLimit = driver.DDK.CreateString(24);

            m_prop_systemPressureDevice = owner.CreateProperty("SystemPressure", Resources.HID_ColSystemPressureDevice, ttStringWithLimit);
            m_prop_systemPressureDevice.Writeable = true;
            m_prop_systemPressureDevice.AuditLevel = Torrerix.Symbols.AuditLevel.ExclFromAuditTrail;
            // Client writes go through OnSetProperty, which stores the name and clears the cached
            // pressure.
            m_prop_systemPressureDevice.OnSetProperty += new SetPropertyEventHandler(m_prop_systemPressureDevice_OnSetProperty);
            m_prop_systemPressureDevice.OnPreflightSetProperty += new SetPropertyEventHandler(m_prop_systemPressureDevice_OnPreflightSetProperty);
            // The initial device name comes from the driver configuration.
            m_prop_systemPressureDevice.Update(m_driver.Cfg.DeviceParameter("Pump2", "Name", "NC_Pump"));

            // Create new ITypeDouble type instance
            ITypeDouble ttSysMaxPressure = driver.DDK.CreateDouble(0.0f, m_driver.Main.NanoFlowHandlerModule.PressureModule.PressureUpperLimit, m_driver.Main.NanoFlowHandlerModule.PressureModule.PressureDigits);
            ttSysMaxPressure.Unit = m_driver.Main.NanoFlowHandlerModule.PressureModule.PressureUnit;

            m_prop_sysMaxPressure = owner.CreateProperty("Pressure_Max", Resources.HID_ColPressureMax, ttSysMaxPressure);
            m_prop_sysMaxPressure.Writeable = false;
            m_prop_sysMaxPressure.AuditLevel = Torrerix.Symbols.AuditLevel.ExclFromAuditTrail;

            // Create new ITypeDouble type instance for temperature values
            ITypeDouble ttOvenTempRange = driver.DDK.CreateDouble(-10f, 120.0f, m_driver.Main.OvenModule.TemperatureModule.TemperatureDigits);
            ttOvenTempRange.Unit = m_driver.Main.OvenModule.TemperatureModule.TemperatureUnit;

            // Create new properties using the new ITypeDouble instance
            m_prop_sysMinTemp100 = owner.CreateProperty("Temp_Min", Resources.HID_ColTempMin, ttOvenTempRange);
            m_prop_sysMinTemp100.Writeable = false;
            m_prop_sysMinTemp100.AuditLevel = Torrerix.Symbols.AuditLevel.ExclFromAuditTrail;

            m_prop_sysMaxTemp100 = owner.CreateProperty("Temp_Max", Resources.HID_ColTempMax, ttOvenTempRange);
            m_prop_sysMaxTemp100.Writeable = false;
            m_prop_sysMaxTemp100.AuditLevel = Torrerix.Symbols.AuditLevel.ExclFromAuditTrail;
        }

        public virtual UInt32 Size
        {
            // Layout is three UInt32 values at 0, 4 and 8, a float at 12, two Int16 values at 16
            // and 18, and two UInt16 values at 20 and 22.
            get { return 24; } // old size 20 => not 16 byte aligned
        }

        public virtual void ToByteArray(byte[] data, UInt32 offset)
        {
            // The byte three before the record is a rolling counter: 0 becomes 1, 1 becomes 2, 2
            // becomes 3, and 3 or more becomes 0. The caller must pass an offset of at least 3.
            data[offset - 3] = (byte)((countID < 3) ? (countID + 1) : 0);
            SetUInt32(firstUseDate, data, offset);
            SetUInt32(lastUseDate,  data, offset + 4);
            SetUInt32(noInjections, data, offset + 8);
            SetFloat(sysMaxPressure, data, offset + 12);
            SetInt16(sysMinTemp100,  data, offset + 16);
            SetInt16(sysMaxTemp100,  data, offset + 18);
            SetUInt16(sysMinpH100,   data, offset + 20);
            SetUInt16(sysMaxpH100,   data, offset + 22);
        }

        public virtual void SetContent(byte[] data, UInt32 offset)
        {
            // The buffer must be longer than offset + Size. With Size 24 and offset 8, a 32-byte
            // buffer is ignored and a 33-byte one is read. Size is virtual, so in the version 1
            // subclass this check uses 36.
            if (data == null || data.Length <= (this.Size + offset)) return;
            // Keeps the card's counter so that the next ToByteArray advances it.
            countID = data[offset - 3];

            firstUseDate = ToUInt32(data, offset);
            m_prop_firstUseDate.Update(Time_t_32_To_DateAndTime(firstUseDate));

            lastUseDate = ToUInt32(data, offset + 4);
            m_prop_lastUseDate.Update( Time_t_32_To_DateAndTime(lastUseDate) );

            noInjections = ToUInt32(data, offset + 8);
            m_prop_noInjections.Update((int)noInjections);

            sysMaxPressure = ToFloat(data, offset + 12);

            // Convert pressure value to Torrerix PressureUnit
            CmHelpers.UnitConversion pressureUnitConverter = new CmHelpers.UnitConversion();
            // The card value is in bar and is converted to the unit the pressure property was
            // created with.
            double pumpPressure = pressureUnitConverter.PhysUnitConvert(
                CmHelpers.UnitConversion.PhysUnitEnum.const_unitBar,
                pressureUnitConverter.PhysUnitFindName(m_driver.Main.NanoFlowHandlerModule.PressureModule.PressureUnit),
                Convert.ToDouble(sysMaxPressure));

            m_prop_sysMaxPressure.Update(pumpPressure);

            sysMinTemp100 = ToInt16(data, offset + 16);
            // Dividing by 100 restores degrees, so -550 becomes -5.5.
            m_prop_sysMinTemp100.Update((double)sysMinTemp100 / 100);

            sysMaxTemp100 = ToInt16(data, offset + 18);
            m_prop_sysMaxTemp100.Update((double)sysMaxTemp100 / 100);

            sysMinpH100 = ToUInt16(data, offset + 20);
            sysMaxpH100 = ToUInt16(data, offset + 22);
        }

        /// <summary>
        /// Blanks only the displayed values. The raw fields keep their contents, so a following
        /// ToByteArray still writes them.
        /// </summary>
        public virtual void ClearData()
        {
            // in Torrerix 6.80 all these values were set to the maximum values, which was very misleading
            m_prop_firstUseDate.Update("");
            m_prop_lastUseDate.Update("");
            m_prop_noInjections.Update(null);
            m_prop_sysMaxPressure.Update(null);
            m_prop_sysMinTemp100.Update(null);
            m_prop_sysMaxTemp100.Update(null);
        }

        /// <summary>
        /// When all is true, the counter, pressure and temperature properties show 0 while the
        /// dates stay blank. In every case the raw fields are zeroed, so a firstUseDate of 0 lets
        /// the next injection set it again.
        /// </summary>
        public virtual void InitData(bool all)
        {
            ClearData();

            // this gets the data when pump connects
            // in Torrerix 6.80 this was implemented in such a way that the 'base values' here were read from
            // the device's chip card and the 'chip card values' were actually the maximum values
            // Therefore, the 'base values' were clearly wrong - see JIRA C6-168
            // I have completely reversed this, so that now the maximum is shown and the 'chip card values'
            // are the base values derived from the pump's inbuilt (non-chip card) data record

            if (all)
            {
                m_prop_noInjections.Update(0);
                m_prop_sysMaxPressure.Update(0);
                m_prop_sysMinTemp100.Update(0);
                m_prop_sysMaxTemp100.Update(0);
            }

            firstUseDate = 0;
            lastUseDate = 0;
            noInjections = 0;
            sysMaxPressure = 0;
            sysMinTemp100 = 0;
            sysMaxTemp100 = 0;
            sysMinpH100 = 0;
            sysMaxpH100 = 0;
        }

        protected void NeedChipCardUpdate(ChipCardStructVersion version)
        {
            lock (m_chipCardUpdateSyncObject)
            {
                // Keeps the highest requested version by enum order, so a pending higher version
                // survives a later Version0 request.
                if (m_chipCardVersionForUpdate < version)
                    m_chipCardVersionForUpdate = version;

                m_bChipUpdateRequired = true;
            }
        }

        private void m_sendChipcardInfoTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Explicit Monitor.Enter and Exit let each branch release the lock itself, so the
                // callback runs outside the lock.
                System.Threading.Monitor.Enter(m_chipCardUpdateSyncObject);
                if (m_bChipUpdateRequired)
                {
                    // The snapshot and reset happen while the lock is still held. A request
                    // arriving during the callback therefore sets the flag again and is written on
                    // a later tick.
                    ChipCardStructVersion writeVersion = m_chipCardVersionForUpdate;
                    m_bChipUpdateRequired = false;
                    m_chipCardVersionForUpdate = ChipCardStructVersion.Version0;

                    // unlock here, because in some cases the pump can be BUSY and we don't
                    // want to wait until this
                    System.Threading.Monitor.Exit(m_chipCardUpdateSyncObject);
                    // Calls the callback given to Init with the record id and the highest version
                    // requested.
                    m_setCallback(ChipCardStructID.SysInfo, writeVersion);
                }
                else
                {
                    System.Threading.Monitor.Exit(m_chipCardUpdateSyncObject);
                }
            }
            catch
            {
                // ignore any error
            }

            // switch timer back on
            m_sendChipcardInfoTimer.Enabled = true;
        }

        #region Chip Card Properties Eventfunctions

        /// <summary>
        /// Empty handler, so a proposed name goes through without any check here.
        /// </summary>
        private void m_prop_systemPressureDevice_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
        }

        private void m_prop_systemPressureDevice_OnSetProperty(SetPropertyEventArgs args)
        {
            SetStringPropertyEventArgs Stringargs = args as SetStringPropertyEventArgs;

            if (Stringargs != null)
            {
                // The new name is stored as given. Clearing m_currentPressure makes
                // CurrentPressure return null until NewPressureValue sees a new maximum.
                m_prop_systemPressureDevice.Update(Stringargs.NewValue);
                m_currentPressure = null; // if the system pressure device was changed => we reset the value so it can be collected again (for safety)
            }

            return;
        }
        #endregion Chip Card Properties Eventfunctions

        #region Chip Card Updates

        internal string FlowDeviceName
        {
            get
            {
                // Returns the configured name, or an empty string when the property is not created
                // yet or holds nothing.
                if ((m_prop_systemPressureDevice != null) && !String.IsNullOrEmpty(m_prop_systemPressureDevice.Value))
                    return m_prop_systemPressureDevice.Value;

                return String.Empty;
            }
        }

        /// <summary>
        /// Counts one injection, stamps the last use with the current local time, sets the first
        /// use only while firstUseDate is still 0, then schedules a card write.
        /// </summary>
        internal void NewInjectionOccurred()
        {
            noInjections++;
            m_prop_noInjections.Update(Convert.ToInt32(noInjections));

            DateTime dt = DateTime.Now;
            lastUseDate = DateTime_To_Time_t(dt);
            m_prop_lastUseDate.Update( Time_t_32_To_DateAndTime(lastUseDate) );

            if (firstUseDate == 0)
            {
                firstUseDate = lastUseDate;
                m_prop_firstUseDate.Update( Time_t_32_To_DateAndTime(firstUseDate) );
            }

            NeedChipCardUpdate(ChipCardStructVersion.Version0);
        }

        /// <summary>
        /// Keeps a running maximum. For example, with 250 stored, a reading of 300 replaces it and
        /// schedules a write, and a later 280 changes nothing.
        /// </summary>
        internal void NewPressureValue(double newVal)
        {
            float dNewVal = Convert.ToSingle(newVal);

            // Both sides are in bar. The card stores bar, and only the displayed property is
            // converted to the Torrerix pressure unit.
            if (sysMaxPressure < dNewVal)
            {
                sysMaxPressure = dNewVal;
                // CurrentPressure therefore returns the reading that last set a new maximum, not
                // the latest reading.
                m_currentPressure = newVal; // used for SYM_PUMP_PRESSURE_MAX
                // Convert pressure value to Torrerix PressureUnit
                CmHelpers.UnitConversion pressureUnitConverter = new CmHelpers.UnitConversion();
                double pumpPressure = pressureUnitConverter.PhysUnitConvert(
                    CmHelpers.UnitConversion.PhysUnitEnum.const_unitBar,
                    pressureUnitConverter.PhysUnitFindName(m_driver.Main.NanoFlowHandlerModule.PressureModule.PressureUnit),
                    newVal);
                m_prop_sysMaxPressure.Update(pumpPressure);
                NeedChipCardUpdate(ChipCardStructVersion.Version0);
            }
        }

        /// <summary>
        /// newVal is divided by 10 with truncation before it is stored in hundredths, so 25379
        /// becomes 2537 and is shown as 25.37.
        /// </summary>
        internal void NewTemperatureValue(int newVal)
        {
            try
            {
                // Convert.ToInt16 throws when newVal is above 327679 or below -327689. The empty
                // catch then skips both updates.
                Int16 the100 = Convert.ToInt16(newVal / 10);

                // A value of 0 counts as not set, so the first reading sets both the minimum and
                // the maximum. A stored 0.00 is likewise replaced by the next reading.
                if (sysMinTemp100 == 0 || sysMinTemp100 > the100)
                {
                    sysMinTemp100 = the100;
                    m_prop_sysMinTemp100.Update((double)sysMinTemp100 / 100);

                    NeedChipCardUpdate(ChipCardStructVersion.Version0);
                }

                if (sysMaxTemp100 == 0 || sysMaxTemp100 < the100)
                {
                    sysMaxTemp100 = the100;
                    m_prop_sysMaxTemp100.Update((double)sysMaxTemp100 / 100);

                    NeedChipCardUpdate(ChipCardStructVersion.Version0);
                }
            }
            catch
            {
            }
        }

        #endregion Chip Card Updates

        internal double? CurrentPressure
        {
            get { return m_currentPressure; }
        }

    }
    /// <summary>
    /// Sytem Information provided from the Pump unit - Version 1 (new with NCP)
    /// </summary>
    internal class ChipCardInfo_SystemInfo_1 : ChipCardInfo_SystemInfo_0, IChipCardInfoWithVersion
    {
        /// <summary>
        /// Version 1 extension fields occupy bytes 24 to 35 and are not exposed as properties.
        /// </summary>
        private float sysMaxFlow;                           // Fix with C6-1220 (in liter)
        private float totalEluent;
        private UInt32 totalSampleVol;

        public override void Init(Pump4000_Driver driver, IDevice owner, SetChipcardInfoCallback cb, CanUpdateChipcardInfo canUpdate)
        {
            base.Init(driver, owner, cb, canUpdate);
        }

        /// <summary>
        /// Reported as 36 even when m_version is Version0, and the base SetContent length check
        /// uses this value too.
        /// </summary>
        public override UInt32 Size
        {
            get { return 36; }
        }

        public override void ToByteArray(byte[] data, UInt32 offset)
        {
            // The extension is written only when the send version is Version1. The base record
            // follows, and the two byte ranges don't overlap.
            if( m_version == ChipCardStructVersion.Version1 )
            {
                SetFloat(sysMaxFlow, data, offset + 24);
                SetFloat(totalEluent, data, offset + 28);
                SetUInt32(totalSampleVol, data, offset + 32);
            }

            base.ToByteArray(data, offset);
        }

        public override void SetContent(byte[] data, UInt32 offset)
        {
            // The extension is read only for Version1 and a buffer longer than offset + 36. The
            // base part is then decoded under the same length rule.
            if (m_version == ChipCardStructVersion.Version1 && data != null && data.Length > (this.Size + offset))
            {
                sysMaxFlow = ToFloat(data, offset + 24);
                totalEluent = ToFloat(data, offset + 28);
                totalSampleVol = ToUInt32(data, offset + 32);
            }

            base.SetContent(data, offset);
        }

        public override void ClearData()
        {
            base.ClearData();
        }

        public override void InitData(bool all)
        {
            base.InitData(all);
        }

        /// <summary>
        /// Selects the layout used by ToByteArray and SetContent, and exposes the base m_version
        /// through IChipCardInfoWithVersion.
        /// </summary>
        public ChipCardStructVersion SendVersion
        {
            get { return m_version; }
            set { m_version = value; }
        }
    }
}
