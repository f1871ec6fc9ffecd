/*
 * Maps a chip card's primary identification block (product id, serial number, batch number,
 * manufacture date and custom id) between a 68-byte region of a card image and five writable
 * string properties on the owning device. Init creates the properties and attaches their preflight
 * and set handlers. SetContent fills the local buffers and properties from card bytes, and
 * ToByteArray writes the buffers back. Preflight handlers make each field write-once and consult
 * the can-update delegate. A successful set updates the matching buffer and reports the change
 * through the callback passed to Init.
 */
using System;
using System.Drawing;
using System.Resources;

using Mivotor.Torrerix.Symbols;
using Mivotor.UsbTcpComm;
using Mivotor.Pump4000Driver.Properties;

namespace Mivotor.Pump4000Driver
{
    class ChipCardInfo_PrimaryId : ChipCardInfoStructure, IChipCardInfo
    {
        /// <summary>
        /// Raw 16-char buffers matching the on-card fields. ToByteArray serialises these buffers,
        /// while the properties hold what is displayed.
        /// </summary>
        private char[] productId = new char[16];
        private char[] serialNumber = new char[16];
        private char[] batchNumber = new char[16];
        /// <summary>
        /// Raw 32-bit date as stored on the card. The date preflight check treats zero as "not
        /// set".
        /// </summary>
        private uint manufacturerDate;
        private char[] customId = new char[16];

        IStringProperty m_prop_productId;
        IStringProperty m_prop_serialNo;
        IStringProperty m_prop_batchNo;
        IStringProperty m_prop_manufactDate;
        IStringProperty m_prop_customId;

        /// <summary>
        /// Must run before any other member, because SetContent, ClearData and all handlers
        /// dereference the properties and delegates stored here.
        /// </summary>
        public void Init(Pump4000_Driver driver, IDevice owner, SetChipcardInfoCallback cb,
            CanUpdateChipcardInfo canUpdate)
        {
            m_driver = driver;
            m_owner = owner;
            m_setCallback = cb;
            m_canUpdate = canUpdate;
            // One 16-character string type is shared by all five properties. This includes the
            // date, which is shown as text rather than as its raw number.
            ITypeString t_col = driver.DDK.CreateString(16);
            m_prop_productId = owner.CreateProperty("ProductId", Resources.HID_ProductId, t_col);
            m_prop_productId.Writeable = true;
            m_prop_productId.AuditLevel = AuditLevel.SystemDebug | AuditLevel.UserConfiguration;
            m_prop_productId.OnPreflightSetProperty += OnPreflightSetPrimaryProperty;
            m_prop_productId.OnSetProperty += m_prop_productId_OnSetProperty;

            m_prop_serialNo = owner.CreateStandardProperty(StandardPropertyID.ColumnSerialNo, t_col);
            m_prop_serialNo.HelpText = Resources.HID_ColumnSerialNo;
            m_prop_serialNo.Writeable = true;
            m_prop_serialNo.AuditLevel = AuditLevel.SystemDebug | AuditLevel.UserConfiguration;
            m_prop_serialNo.OnPreflightSetProperty += OnPreflightSetPrimaryProperty;
            m_prop_serialNo.OnSetProperty += m_prop_serialNo_OnSetProperty;

            m_prop_batchNo = owner.CreateProperty("BatchNumber", Resources.HID_BatchNo, t_col);
            m_prop_batchNo.Writeable = true;
            m_prop_batchNo.AuditLevel = AuditLevel.SystemDebug | AuditLevel.UserConfiguration;
            m_prop_batchNo.OnPreflightSetProperty += OnPreflightSetPrimaryProperty;
            m_prop_batchNo.OnSetProperty += m_prop_batchNo_OnSetProperty;

            m_prop_manufactDate = owner.CreateProperty("DateOfManufacture", Resources.HID_DateOfManufacturer, t_col);
            m_prop_manufactDate.Writeable = true;
            m_prop_manufactDate.AuditLevel = AuditLevel.SystemDebug | AuditLevel.UserConfiguration;
            m_prop_manufactDate.OnSetProperty += m_prop_manufactDate_OnSetProperty;
            m_prop_manufactDate.OnPreflightSetProperty += m_prop_manufactDate_OnPreflightSetProperty;

            m_prop_customId = owner.CreateProperty("CustomId", Resources.HID_CustomId, t_col);
            m_prop_customId.Writeable = true;
            m_prop_customId.AuditLevel = AuditLevel.SystemDebug | AuditLevel.UserConfiguration;
            m_prop_customId.OnPreflightSetProperty += OnPreflightSetPrimaryProperty;
            m_prop_customId.OnSetProperty += m_prop_customId_OnSetProperty;
        }

        /// <summary>
        /// 68 bytes is three 16-char fields (48), plus the 4-byte date, plus the 16-char custom id.
        /// The offsets used below follow this layout: 0, 16, 32, 48 and 52.
        /// </summary>
        public uint Size { get { return 68; } }

        public void ToByteArray(byte[] data, uint offset)
        {
            // The strict greater-than requires at least one byte beyond offset + 68. If the buffer
            // is too short, nothing is written.
            if (data != null && data.Length > Size + offset)
            {
                // The byte three positions before offset holds a counter that advances on each
                // serialisation and wraps after 3 (0→1, 1→2, 2→3, 3→0). Any value above 3 also
                // becomes 0. Offset must be at least 3.
                data[offset - 3] = (byte)(countID < 3 ? countID + (byte)0x1 : 0);
                SetChar(productId, data, offset);
                SetChar(serialNumber, data, offset + 16);
                SetChar(batchNumber, data, offset + 32);
                SetUInt32(manufacturerDate, data, offset + 48);
                SetChar(customId, data, offset + 52);
            }
        }

        public void SetContent(byte[] data, uint offset)
        {
            if (data != null && data.Length > Size + offset)
            {
                // Reads the counter as stored, without advancing it. The next ToByteArray advances
                // it.
                countID = data[offset - 3];
                ToChar(productId, data, offset);
                // A leading zero char marks an empty field, so the property shows "" instead of a
                // string of null chars.
                m_prop_productId.Update(productId[0] != 0 ? new string(productId) : "");
                ToChar(serialNumber, data, offset + 16);
                m_prop_serialNo.Update(serialNumber[0] != 0 ? new string(serialNumber) : "");
                ToChar(batchNumber, data, offset + 32);
                m_prop_batchNo.Update(batchNumber[0] != 0 ? new string(batchNumber) : "");
                manufacturerDate = ToUInt32(data, offset + 48);
                // The raw value is kept for ToByteArray and the date preflight check. Only the
                // property receives the converted date text.
                m_prop_manufactDate.Update(Time_t_32_To_Date(manufacturerDate));
                ToChar(customId, data, offset + 52);
                m_prop_customId.Update(customId[0] != 0 ? new string(customId) : "");
            }
        }

        /// <summary>
        /// Clears only what the properties show. The raw buffers and date keep their contents, so a
        /// later ToByteArray still writes them.
        /// </summary>
        public void ClearData()
        {
            m_prop_productId.Update("");
            m_prop_serialNo.Update("");
            m_prop_batchNo.Update("");
            m_prop_manufactDate.Update("");
            m_prop_customId.Update("");
        }

        /// <summary>
        /// With all false, nothing is reset. With all true, both properties and buffers are
        /// cleared, and manufacturerDate = 0 lets the date be set again.
        /// </summary>
        public void InitData(bool all)
        {
            if (all)
            {
                ClearData();
                ClearCharArray(productId);
                ClearCharArray(serialNumber);
                ClearCharArray(batchNumber);
                manufacturerDate = 0;
                ClearCharArray(customId);
            }
        }

        /// <summary>
        /// Shared by the product, serial, batch and custom id properties. A non-empty current value
        /// is rejected with an audit error, which makes each field write-once. Otherwise the
        /// can-update delegate, if one was given, may refuse, and its reason goes into the message.
        /// The base card-status check runs only when neither rejection happened. Args that are not
        /// string-set args skip both checks and go straight to it.
        /// </summary>
        private void OnPreflightSetPrimaryProperty(SetPropertyEventArgs args)
        {
            var valueSet = args as SetStringPropertyEventArgs;
            bool abort = false;
            if (valueSet != null)
            {
                var strProperty = args.Property as IStringProperty;
                if (strProperty != null && !string.IsNullOrEmpty(strProperty.Value) && strProperty.Value.Length > 0)
                {
                    var err = String.Format(Resources.Err_Column_Primary_AlreadySet, args.Property.Name);
                    m_owner.AuditMessage(AuditLevel.UserError, err);
                    abort = true;
                }
                else
                {
                    string info_firstCause;
                    if (m_canUpdate != null && !m_canUpdate(ChipCardStructID.Primary, ChipCardStructVersion.Version0, out info_firstCause))
                    {
                        var err = String.Format(Resources.Err_Pf_Cannot_Write_Read_ChipcardInfo_F, info_firstCause);
                        m_owner.AuditMessage(AuditLevel.UserError, err);
                        abort = true;
                    }
                }
            }
            if (!abort)
            {
                OnPreflightCheckCardStatus(args);
            }
        }

        private void m_prop_manufactDate_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            bool abort = false;
            // Decides "already set" from the raw stored date rather than from the property text.
            if (manufacturerDate != 0)
            {
                var err = String.Format(Resources.Err_Column_Primary_AlreadySet, args.Property.Name);
                m_owner.AuditMessage(AuditLevel.UserError, err);
                abort = true;
            }
            else
            {
                string info_firstCause;
                if (m_canUpdate != null && !m_canUpdate(ChipCardStructID.Primary, ChipCardStructVersion.Version0, out info_firstCause))
                {
                    var err = String.Format(Resources.Err_Pf_Cannot_Write_Read_ChipcardInfo_F, info_firstCause);
                    m_owner.AuditMessage(AuditLevel.UserError, err);
                    abort = true;
                }
            }
            // The parse check runs even after an earlier rejection, so a single request can log
            // two errors. The new text must be parseable by DateTime.TryParse.
            var valueSet = args as SetStringPropertyEventArgs;
            DateTime dt;
            if (!DateTime.TryParse(valueSet.NewValue, out dt))
            {
                m_owner.AuditMessage(AuditLevel.UserError, String.Format(Resources.PF_Error_CantSetTime, valueSet.NewValue));
                abort = true;
            }
            if (!abort)
            {
                OnPreflightCheckCardStatus(args);
            }
        }

        /// <summary>
        /// All set handlers follow this pattern. The base helper copies the new value into the
        /// matching buffer. Only when the helper returns true is the callback told that the primary
        /// version-0 structure changed.
        /// </summary>
        private void m_prop_customId_OnSetProperty(SetPropertyEventArgs args)
        {
            if (UpdateStringValue(customId, args))
            {
                m_setCallback(ChipCardStructID.Primary, ChipCardStructVersion.Version0);
            }
        }

        private void m_prop_manufactDate_OnSetProperty(SetPropertyEventArgs args)
        {
            // Because manufacturerDate is passed as out, the helper always assigns it, even when
            // it returns false.
            if (UpdateDateValue(out manufacturerDate, args))
            {
                m_setCallback(ChipCardStructID.Primary, ChipCardStructVersion.Version0);
            }
        }

        private void m_prop_batchNo_OnSetProperty(SetPropertyEventArgs args)
        {
            if (UpdateStringValue(batchNumber, args))
            {
                m_setCallback(ChipCardStructID.Primary, ChipCardStructVersion.Version0);
            }
        }

        private void m_prop_serialNo_OnSetProperty(SetPropertyEventArgs args)
        {
            if (UpdateStringValue(serialNumber, args))
            {
                m_setCallback(ChipCardStructID.Primary, ChipCardStructVersion.Version0);
            }
        }

        private void m_prop_productId_OnSetProperty(SetPropertyEventArgs args)
        {
            if (UpdateStringValue(productId, args))
            {
                m_setCallback(ChipCardStructID.Primary, ChipCardStructVersion.Version0);
            }
        }
    }
}
