// Example: connects to the simulated VFLD module (stubs/Mivotor.UsbTcpComm), sets and reads a status
// value, runs the acquisition commands and prints the data packages received meanwhile.
// Run from the library's output directory: csharp -r:Brimerel.Vanquish.VFLD.ModuleCommunication.exe <this file>
using System.Threading;
using Brimerel.Vanquish.VFLD.ModuleCommunication;

[Status("Sensitivity")]
[StatusField("0", "Value", typeof(int))]
public class Sensitivity : ModuleStatus { }

public static class VfldExample
{
    public static void Run()
    {
        CommunicationManager manager = CommunicationManager.GetInstance();
        manager.Options = new Dictionary<string, object> { { "Product", "VFLD" }, { "ModuleAddress", "1" } };
        EventManager.GetInstance().OnCommunicationEvent += e =>
        {
            if (e.Type == Communication.DataPackageReceived)
            {
                DataSet first = ((DataPackage)e.AdditionalData).DataSets[0];
                Console.WriteLine("data package {0}: sequence {1}, pmt1Data {2}", e.Name, first.GetObjectByMeaning("sequence"), first.GetObjectByMeaning("pmt1Data"));
            }
        };
        manager.Initialize();

        TransactionConnect connect = new TransactionConnect();
        connect.SendTransaction();
        Console.WriteLine("connect: " + connect.TransactionStatus);

        Sensitivity sensitivity = new Sensitivity();
        sensitivity.SetObjectData(new Dictionary<string, object> { { "Value", 6 } }, "example");
        CommunicationTransaction set = new CommunicationTransaction("Sensitivity", CommunicationTransactionType.SetModuleStatus, sensitivity);
        set.SendTransaction();
        Console.WriteLine("set Sensitivity=6: " + set.TransactionStatus);

        CommunicationTransaction get = new CommunicationTransaction("Sensitivity", CommunicationTransactionType.GetModuleStatus);
        get.SendTransaction();
        Console.WriteLine("get Sensitivity: " + get.TransactionStatus + ", value " + get.Value.GetObjectData("")["Value"]);

        StartAcqTransaction start = new StartAcqTransaction("StartAcq", null, "STB", DataPackageOperatorRunMode.Validating, "");
        start.SendTransaction();
        Console.WriteLine("StartAcq: " + start.TransactionStatus);
        Thread.Sleep(350);
        CommunicationTransaction stop = new CommunicationTransaction("StopAcq", CommunicationTransactionType.Command);
        stop.SendTransaction();
        Console.WriteLine("StopAcq: " + stop.TransactionStatus);

        manager.Shutdown();
    }
}

VfldExample.Run();
