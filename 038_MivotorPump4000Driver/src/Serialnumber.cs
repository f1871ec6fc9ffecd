/*
 * Defines two chip-card info blocks that copy their fields into and out of a byte buffer at a
 * given offset, with a counter byte kept three bytes before that offset. ChipCardInfo_ChipId holds
 * a 24-byte block of version, flags, erase count, erase date and a 16-character ID that InitData
 * generates. ChipCardInfo_CustomInfo holds a 128-byte block of two 64-character texts, exposed as
 * writable Application and Comment properties. Init must run first, because it stores the driver,
 * owner and callbacks that the property handlers use. When setting a property changes a text, the
 * stored callback is called to request writing the CustomInfo block.
 */
using System;
using System.Runtime.InteropServices;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Pump4000Driver
{
    // main chip management
    // ********************************************************
    // contain all parameter to calculate a constant ID
    // read from hardware when hardware ready
    // a counter to check if uninitialized
    // ********************************************************
    internal class ChipCardInfo_ChipId : ChipCardInfoStructure, IChipCardInfo
    {
        /// <summary>
        /// Sixteen characters written after the 8-byte header, copied to and from the buffer by
        /// SetChar and ToChar.
        /// </summary>
        private char[] chipID = new char[16];
        private byte structVersion = 0;

        private byte flags = 0; // masked => none to be seen currently
        private ushort eraseNumber = 0;
        private uint lastEraseDate = 0;

        /// <summary>
        /// Milliseconds since system start, used only as seed bytes for a new chip ID.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int GetTickCount();

        /// <summary>
        /// Stored version byte cast to the enum type; IsValidVersion tells whether it is one of the
        /// two known versions.
        /// </summary>
        internal ChipCardStructVersion ChipVersion
        {
            get
            {
                try
                {
                    return (ChipCardStructVersion)structVersion;
                }
                catch
                {
                    return ChipCardStructVersion.Version0;
                }
            }
        }

        internal int ChipFormatVersion
        {
            get
            {
                return (int)structVersion;
            }
        }

        internal bool IsValidVersion
        {
            get
            {
                return structVersion == (byte)ChipCardStructVersion.Version0 || structVersion == (byte)ChipCardStructVersion.Version1;
            }
        }

        public void Init(Pump4000_Driver driver, IDevice owner, SetChipcardInfoCallback cb, CanUpdateChipcardInfo canUpdate)
        {
            m_driver = driver;
            m_owner = owner;
            m_setCallback = cb;
            m_canUpdate = canUpdate;
        }

        // 1_byte(version), 1_byte(flags), 2_byte(erase number), 4_byte(last erase date), 16_byte(chipid)
        public UInt32 Size
        {
            get
            {
                // 1 + 1 + 2 + 4 + 16 = 24 bytes, matching the offsets used in ToByteArray and
                // SetContent.
                return 1 + 1 + 2 + 4 + 16;
            }
        }

        public void ToByteArray(byte[] data, uint offset)
        {
            // Returns silently unless the buffer is longer than Size + offset, e.g. offset 10
            // needs at least 35 bytes.
            if (data == null || data.Length <= (Size + offset))
            {
                return;
            }
            // The counter advances by one: 0 becomes 1, 2 becomes 3, and 3 or more becomes 0.
            data[offset - 3] = (byte)((countID < 3) ? countID + 1 : 0);
            data[offset] = structVersion;
            data[offset + 1] = flags;

            SetUInt16(eraseNumber, data, offset + 2);
            SetUInt32(lastEraseDate, data, offset + 4);

            SetChar(chipID, data, offset + 8);
        }

        public void SetContent(byte[] data, uint offset)
        {
            if (data == null || data.Length <= (Size + offset))
            {
                return;
            }
            // Reads back the counter byte stored by ToByteArray.
            countID = data[offset - 3];
            structVersion = data[offset];
            flags = data[offset + 1];

            eraseNumber = ToUInt16(data, offset + 2);
            lastEraseDate = ToUInt32(data, offset + 4);

            ToChar(chipID, data, offset + 8);
        }

        public void ClearData()
        {
        }

        public void InitData(bool all)
        {
            // just notice, here we do not have something specified
            // we only create a random string
            int ticks = GetTickCount();
            // The four bytes of the tick count fill characters 0 to 3, characters 4 to 7 get fixed
            // bytes, and the rest are set to 0xff.
            byte[] temp = BitConverter.GetBytes(ticks);
            for (int i = 0; i < temp.Length; i++)
            {
                chipID[i] = (char)temp[i];
            }

            chipID[4] = (char)0xde;
            chipID[5] = (char)0xad;
            chipID[6] = (char)0xde;
            chipID[7] = (char)0xad;

            for (int i = 8; i < chipID.Length; i++)
            {
                chipID[i] = (char)0xff;
            }

            // Each init counts as an erase: the erase number rises by one and the erase date
            // becomes the current local time as time_t.
            ++eraseNumber;
            lastEraseDate = ChipCardInfoStructure.DateTime_To_Time_t(DateTime.Now);

            // we do not touch state info
            ClearData();
        }
    }

    // serial number : masked as custom info
    // read with torrerix variables
    internal class ChipCardInfo_CustomInfo : ChipCardInfoStructure, IChipCardInfo
    {
        private Mivotor.Torrerix.Symbols.IStringProperty m_prop_comment;
        private Mivotor.Torrerix.Symbols.IStringProperty m_prop_application;

        /// <summary>
        /// Each text is stored as exactly 64 characters; comment comes first in the block, and
        /// application follows 64 bytes later.
        /// </summary>
        private char[] comment = new char[64];
        private char[] application = new char[64];

        public void Init(Pump4000_Driver driver, IDevice owner, SetChipcardInfoCallback cb, CanUpdateChipcardInfo canUpdate)
        {
            m_driver = driver;
            m_owner = owner;
            m_setCallback = cb;
            m_canUpdate = canUpdate;

            // now create channels
            Mivotor.Torrerix.Symbols.ITypeString itypeString = driver.DDK.CreateString(64);

            // Both properties share one 64-character string type and are audited at Inform;
            // OnPreflightCheckCardStatus runs on preflight of each set.
            m_prop_application = owner.CreateProperty("Application", Properties.Resources.HID_ColApplikation, itypeString);
            m_prop_application.Writeable = true;
            m_prop_application.AuditLevel = Mivotor.Torrerix.Symbols.AuditLevel.Inform;
            m_prop_application.OnSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(m_prop_application_OnSetProperty);
            m_prop_application.OnPreflightSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(OnPreflightCheckCardStatus);

            m_prop_comment = owner.CreateProperty("Comment", Properties.Resources.HID_ColComment, itypeString);
            m_prop_comment.Writeable = true;
            m_prop_comment.AuditLevel = Mivotor.Torrerix.Symbols.AuditLevel.Inform;
            m_prop_comment.OnSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(m_prop_comment_OnSetProperty);
            m_prop_comment.OnPreflightSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(OnPreflightCheckCardStatus);
        }

        private void m_prop_application_OnSetProperty(Mivotor.Torrerix.Symbols.SetPropertyEventArgs args)
        {
            // Only a change reported by UpdateStringValue triggers the callback, so setting the
            // same text again requests no write.
            if (ChipCardInfoStructure.UpdateStringValue(application, args))
            {
                // new content and need updated
                m_setCallback(ChipCardStructID.CustomInfo, ChipCardStructVersion.Version0);
            }
        }

        private void m_prop_comment_OnSetProperty(Mivotor.Torrerix.Symbols.SetPropertyEventArgs args)
        {
            if (ChipCardInfoStructure.UpdateStringValue(comment, args))
            {
                // new content and need update
                m_setCallback(ChipCardStructID.CustomInfo, ChipCardStructVersion.Version0);
            }
        }

        public UInt32 Size { get { return 128; } }


        public void ToByteArray(byte[] data, uint offset)
        {
            // Uses the same counter rule as the chip ID block.
            data[offset - 3] = (byte)((countID < 3) ? countID + 1 : 0);

            SetChar(comment, data, offset);
            SetChar(application, data, offset + 64);
        }

        public void SetContent(byte[] data, uint offset)
        {
            if (data == null || data.Length <= (Size + offset))
            {
                return;
            }

            countID = data[offset - 3];

            ToChar(comment, data, offset);
            // A text whose first character is 0 is shown as empty.
            m_prop_comment.Update((comment[0] != 0) ? new string(comment) : "");

            ToChar(application, data, offset + 64);
            m_prop_application.Update((application[0] != 0) ? new string(application) : "");
        }

        /// <summary>
        /// Clears only the displayed properties; the stored character arrays keep their contents.
        /// </summary>
        public void ClearData()
        {
            // write empty
            m_prop_comment.Update("");
            m_prop_application.Update("");
        }

        public void InitData(bool all)
        {
            // Unlike ClearData, this also zeroes both character arrays, so a later ToByteArray
            // writes empty texts.
            m_prop_comment.Update("");
            ChipCardInfoStructure.ClearCharArray(comment);

            m_prop_application.Update("");
            ChipCardInfoStructure.ClearCharArray(application);
        }
    }
}
