using System;
using System.Globalization;
using Brimerel.Automation.Motion.Devices.Common;
using Brimerel.Automation.Motion.Devices.ThermotorClient;

namespace Brimerel.Automation.Motion.Devices.ThermotorLoaderClient
{
    /// <summary>
    /// Client library for the Thermotor boot loader, which a module runs after
    /// Thermotor.BootLoader. It answers at its own address with the Thermotor packet scheme and
    /// gives access to the module's program flash.
    /// </summary>
    public class ThermotorLoader
    {
        /// <summary>
        /// Largest block of flash moved by one Write or Read.
        /// </summary>
        public const Int32 BlockLength = 32;

        enum CommandCode
        {
            LD_RESET = 0x53,
            LD_ERASE = 0x70,
            LD_WRITE = 0x71,
            LD_READ = 0x72
        };

        private ITransportLayer messageTransport;
        private UInt64 address;

        public ITransportLayer MessageTransport
        {
            get { return this.messageTransport; }
            set { this.messageTransport = value; }
        }

        public UInt64 Address
        {
            get { return this.address; }
            set { this.address = value; }
        }

        public ThermotorLoader(ITransportLayer messageTransport)
        {
            this.messageTransport = messageTransport;
        }

        private Byte[] Execute(Byte[] command, Int32 minimumReplyLength)
        {
            Byte[] reply;
            this.messageTransport.Transaction(this.address, command, out reply);
            Byte result = (reply == null || reply.Length < 1) ? (Byte)Thermotor.ModuleErrorCodes.ShortResultPacket : reply[0];
            if (result == 0 && reply.Length < minimumReplyLength)
            {
                result = (Byte)Thermotor.ModuleErrorCodes.ShortResultPacket;
            }
            if (result != 0)
            {
                ThermotorException exception = new ThermotorException(String.Format(CultureInfo.InvariantCulture,
                    "Boot loader at address {0} reported error 0x{1:x2} ({2}).", this.address, result, (Thermotor.ModuleErrorCodes)result));
                exception.ModuleErrorCode = result;
                throw exception;
            }
            return reply;
        }

        /// <summary>
        /// Leave the boot loader and start the firmware held in flash.
        /// </summary>
        public void Reset()
        {
            Execute(new Byte[] { (Byte)CommandCode.LD_RESET }, 1);
        }

        /// <summary>
        /// Erase the whole program flash.
        /// </summary>
        public void Erase()
        {
            Execute(new Byte[] { (Byte)CommandCode.LD_ERASE }, 1);
        }

        /// <summary>
        /// Program up to BlockLength bytes of flash at flashAddress.
        /// </summary>
        public void Write(UInt32 flashAddress, Byte[] data, Int32 index, Byte length)
        {
            Byte[] command = new Byte[6 + length];
            command[0] = (Byte)CommandCode.LD_WRITE;
            Array.Copy(BitConverter.GetBytes(flashAddress), 0, command, 1, 4);
            command[5] = length;
            Array.Copy(data, index, command, 6, length);
            Execute(command, 1);
        }

        /// <summary>
        /// Read up to BlockLength bytes of flash at flashAddress.
        /// </summary>
        public void Read(UInt32 flashAddress, Byte length, out Byte[] data)
        {
            Byte[] command = new Byte[6];
            command[0] = (Byte)CommandCode.LD_READ;
            Array.Copy(BitConverter.GetBytes(flashAddress), 0, command, 1, 4);
            command[5] = length;
            Byte[] reply = Execute(command, 1 + length);
            data = new Byte[length];
            Array.Copy(reply, 1, data, 0, length);
        }
    }
}
