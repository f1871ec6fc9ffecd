// Stand-in for an ECD-3000RS detector, which is not here: a simulated instrument on a USB port with
// four potentiostat slots, each of which may hold a cell with or without an ID chip.
using System;

namespace Mivotor.ECD3000RS.Driver
{
    public class SimulatedEcd
    {
        /// <summary>What a slot holds; the numbers are what the CHIPID reply reports (field 3).</summary>
        public enum SlotContent
        {
            Empty = 0,
            ChipCell = 1,
            CellWithoutChip = 2,
        }

        /// <summary>Number of values of a chip record.</summary>
        public const int RecordLength = 20;

        private readonly SlotContent[] m_Slots = new SlotContent[4];
        private readonly string[][] m_Chips = new string[4][];

        public SimulatedEcd(int usbPort, string serialNumber, bool ethernet)
        {
            UsbPort = usbPort;
            SerialNumber = serialNumber;
            Ethernet = ethernet;
        }

        public int UsbPort { get; private set; }

        public string Address
        {
            get { return "USB" + UsbPort; }
        }

        public string SerialNumber { get; private set; }

        public bool Ethernet { get; private set; }

        /// <summary>Bits 0, 2, 4 and 6 are set for the potentiostats of slots 1 to 4 that are fitted.</summary>
        public uint PstatBits { get; set; }

        /// <summary>Puts a cell into a slot (1 to 4); a chip cell gets a blank chip.</summary>
        public void InsertCell(int slot, SlotContent content)
        {
            m_Slots[slot - 1] = content;
            m_Chips[slot - 1] = content == SlotContent.ChipCell
                ? new[] { "", "", "0", "", "unknown", "01JAN2001", "0", "0", "0", "0", "0", "0", "0", "0", "0", "0", "0", "0", "0", "0" }
                : null;
        }

        /// <summary>The reply to SYSTEM:CHIPID,&lt;slot&gt;: echo, slot, cell present, content, then the record.</summary>
        public string ReadChip(int slot)
        {
            CheckSlot(slot);
            string reply = "SYSTEM:CHIPID," + slot + "," + (m_Slots[slot - 1] == SlotContent.Empty ? "0" : "1") + "," + (int)m_Slots[slot - 1];
            if (m_Chips[slot - 1] != null)
            {
                reply += "," + string.Join(",", m_Chips[slot - 1]);
            }
            return reply + "\n";
        }

        /// <summary>Writes the whole record of the chip in a slot.</summary>
        public void WriteChip(int slot, string[] record)
        {
            CheckChip(slot);
            if (record.Length != RecordLength)
            {
                throw new ArgumentException("A chip record has " + RecordLength + " values, not " + record.Length + ".");
            }
            m_Chips[slot - 1] = (string[])record.Clone();
        }

        /// <summary>Writes only the working electrode material and the operating mode.</summary>
        public void WriteMaterialAndMode(int slot, string material, string mode)
        {
            CheckChip(slot);
            m_Chips[slot - 1][18] = material;
            m_Chips[slot - 1][19] = mode;
        }

        private static void CheckSlot(int slot)
        {
            if (slot < 1 || slot > 4)
            {
                throw new ArgumentException("There is no slot " + slot + ".");
            }
        }

        private void CheckChip(int slot)
        {
            CheckSlot(slot);
            if (m_Chips[slot - 1] == null)
            {
                throw new InvalidOperationException("The cell in slot " + slot + " has no ID chip.");
            }
        }
    }
}
