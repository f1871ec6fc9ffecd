// The members of the native glue (Module1*.cs, left out of the build) that the managed files call.
using System;
using System.Runtime.InteropServices;
using System.Threading;

internal static partial class Module1
{
    public static void Sleep(uint dwMilliseconds)
    {
        Thread.Sleep((int)dwMilliseconds);
    }

    public static void SysFreeString(IntPtr bstrString)
    {
        if (bstrString != IntPtr.Zero)
            Marshal.FreeBSTR(bstrString);
    }

    public static unsafe void SysFreeString(char* bstrString)
    {
        SysFreeString(new IntPtr(bstrString));
    }
}

internal static unsafe partial class Module1
{
    /// <summary>The engine's keep-alive for a running sample (native engine: its simulated stand-in).</summary>
    public static bool nkr(Norrato.TOFDS.Instrument.BonanzaTD.CMethodEngine* pEngine, char* pKey)
    {
        return Engine(pEngine).KeepAlive(System.Runtime.InteropServices.Marshal.PtrToStringAuto(new System.IntPtr(pKey)));
    }

    /// <summary>Lets the engine go on to the next sample after a "continue".</summary>
    public static bool nks(Norrato.TOFDS.Instrument.BonanzaTD.CMethodEngine* pEngine, char* pKey)
    {
        return Engine(pEngine).NextSampleAfterContinue(System.Runtime.InteropServices.Marshal.PtrToStringAuto(new System.IntPtr(pKey)));
    }

    private static BonanzaTDSimulator.SimulatedTD Engine(Norrato.TOFDS.Instrument.BonanzaTD.CMethodEngine* pEngine)
    {
        return (BonanzaTDSimulator.SimulatedTD)System.Runtime.InteropServices.GCHandle.FromIntPtr(pEngine->Engine).Target;
    }
}
