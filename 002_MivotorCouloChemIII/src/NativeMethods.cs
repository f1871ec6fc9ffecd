using System.Runtime.InteropServices;
using Mivotor.CouloChemIII.Properties;

namespace Mivotor.CouloChemIII;

/// <summary>
/// Every call that uses an open connection locks this instance, so only one request and reply
/// exchange runs at a time. Listing devices and the in-use check are not locked.
/// </summary>
internal class UsbPort
{
    internal uint GetDeviceList(int lProductID, int lProductID2, ref short numDevices, short[] idList, string fileName)
    {
        return NativeMethods.GetDeviceList(lProductID, lProductID2, ref numDevices, idList, fileName);
    }

    internal bool DeviceIsInUse(short idUSB)
    {
        // Only a native result of exactly 1 counts as in use; any other value gives false.
        return NativeMethods.DeviceIsInUse(idUSB) == 1;
    }

    internal uint InitializeDeviceConnectionByID(short idUSB, string fileName, bool bSupportFwDl)
    {
        lock (this)
        {
            return NativeMethods.InitializeDeviceConnectionByID(idUSB, fileName, bSupportFwDl);
        }
    }

    /// <summary>
    /// Returns the native status code. replyMsg is written only when the code is 0 and otherwise
    /// keeps the caller's value. Code 2, a reply that did not match the expected one, gets exactly
    /// one retry; any other non-zero code is returned at once.
    /// </summary>
    internal uint SendReceiveMsgPacket(string requestMsg, string expectedReplyMsg, ref string replyMsg)
    {
        lock (this)
        {
            // this functions expects a 1024 char array, even though only 99 characters will be returned when calling the reply message functions of the device.
            // 1025 is because the MSVC++ 7.1 throws an exception when no space is left for termination     
            char[] reply = new char[1024 + 1];
            uint ret_c = NativeMethods.SendReceiveMsgPacket(requestMsg, expectedReplyMsg, reply, 1024 + 1);

            if (ret_c == 0)
            {
                //reply set because of return value 0
                int count = reply.Length;
                replyMsg = new string(reply, 0, count);
                // The library writes a NUL-terminated string, so the text is cut at the first NUL
                // and the unused tail of the buffer is dropped.
                replyMsg = replyMsg.Remove(replyMsg.IndexOf('\0'));

                return ret_c;
            }

            //Message from device did not match expected reply, try again.
            if (ret_c == 2)
            {
                ret_c = NativeMethods.SendReceiveMsgPacket(requestMsg, expectedReplyMsg, reply, 1024 + 1);

                if (ret_c == 0)
                {
                    //reply set because of return value 0
                    int count = reply.Length;
                    replyMsg = new string(reply, 0, count);
                    replyMsg = replyMsg.Remove(replyMsg.IndexOf('\0'));

                    return ret_c;
                }

                return ret_c;
            }

            return ret_c;
        }
    }

    /// <summary>
    /// Uses the same buffer size and NUL trimming as the reply path, but no status code is given
    /// back to the caller.
    /// </summary>
    internal void GetEventMessage(out string msg)
    {
        lock (this)
        {
            char[] reply = new char[1024 + 1];
            NativeMethods.GetEventMsgPacket(reply, 1024 + 1);
            int count = reply.Length;
            msg = new string(reply, 0, count);
            msg = msg.Remove(msg.IndexOf('\0'));
        }
    }

    internal uint ShutdownDevice(short idUSB)
    {
        lock (this)
        {
            return NativeMethods.ShutdownDeviceConnection(idUSB);
        }
    }
}

/// <summary>
/// Class to encapsulated the external methods and avoid the exported name into
/// global namespace. Only static functions are declared to avoid instantiation,
/// the DllImport can not be made virtual and DLLs don't define runtime classes.
/// This class is intentionally internal to be used by the USB port helper class
/// </summary>
internal static class NativeMethods
{
    /// <summary>
    /// With best-fit mapping off and ThrowOnUnmappableChar on, a string that cannot be converted to
    /// the ANSI code page throws instead of being silently altered.
    /// </summary>
    [DllImport("ecdusblib.dll", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    internal static extern uint GetDeviceList(int lProductID, int lProductID2, ref short numDevices, short[] idList, string fileName);

    [DllImport("ecdusblib.dll", CharSet = CharSet.Ansi)]
    internal static extern int DeviceIsInUse(short idUSB);

    [DllImport("ecdusblib.dll", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    internal static extern uint InitializeDeviceConnectionByID(short idUSB, string fileName, bool bSupportFwDl);

    [DllImport("ecdusblib.dll", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    internal static extern uint SendReceiveMsgPacket(string requestMsg, string expectedReplyMsg, [In, Out] char[] replyMsg, int replyMsgBufSize);

    [DllImport("ecdusblib.dll", CharSet = CharSet.Ansi)]
    internal static extern uint ShutdownDeviceConnection(short idUSB);

    [DllImport("ecdusblib.dll", CharSet = CharSet.Ansi)]
    internal static extern void GetEventMsgPacket([In, Out] char[] replyMsg, int msgBufSize);
}
