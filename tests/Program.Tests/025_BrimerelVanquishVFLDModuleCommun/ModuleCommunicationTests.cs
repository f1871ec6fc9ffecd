using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Brimerel.Vanquish.VFLD.ModuleCommunication;
using Xunit;
using VfldProgram = Brimerel.Vanquish.VFLD.ModuleCommunication.Program;

namespace Program.Tests.F025
{
    [Status("Pump")]
    [StatusField("0", "Flow", typeof(double))]
    [StatusField("1", "Label", typeof(string))]
    [StatusField("2", "Mode", typeof(int))]
    public class PumpStatus : ModuleStatus
    {
    }

    [Status("Sensitivity")]
    [StatusField("0", "Value", typeof(int))]
    public class SensitivityStatus : ModuleStatus
    {
    }

    public class RecordingTransport : BaseTransportLayer
    {
        public List<string> Sent = new List<string>();
        public override bool Connect() { return true; }
        public override bool Disconnect() { return true; }
        public override bool IsConnected() { return true; }
        public override TransactionStatus ForwardMessage(string text, Dictionary<string, string> header)
        {
            Sent.Add(text);
            return TransactionStatus.Forwarded;
        }
    }

    [Collection("F025")]
    public class ModuleCommunicationTests
    {
        private static List<CommunicationEvent> s_events = new List<CommunicationEvent>();

        static ModuleCommunicationTests()
        {
            EventManager.GetInstance().OnCommunicationEvent += e => { lock (s_events) s_events.Add(e); };
        }

        private static List<CommunicationEvent> Events(Communication type)
        {
            lock (s_events) return s_events.Where(e => e.Type == type).ToList();
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 500 && !condition(); i++) Thread.Sleep(10);
            Assert.True(condition());
        }

        private static T Status<T>(params object[] values) where T : ModuleStatus, new()
        {
            T status = new T();
            status.SetObjectData(values.Select((v, i) => new KeyValuePair<string, object>(i.ToString(), v))
                .Where(p => p.Value != null).ToDictionary(p => p.Key, p => p.Value), "Test");
            return status;
        }

        private static string Record(int len, int sequence, short excitation)
        {
            byte[] r = new byte[len];
            r[1] = (byte)len;
            r[11] = (byte)sequence;
            r[28] = (byte)(excitation >> 8); r[29] = (byte)excitation;
            return Convert.ToBase64String(r);
        }

        [Fact]
        public void ProgramParsesStaIntoOneRecordOf1024BigEndianValues()
        {
            MethodInfo main = typeof(VfldProgram).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            main.Invoke(null, new object[] { new string[0] });

            MethodInfo parse = typeof(VfldProgram).GetMethod("ParseDataSets", BindingFlags.NonPublic | BindingFlags.Static);
            byte[] data = Enumerable.Repeat((byte)1, 4096).ToArray();
            data[4] = 0x80;
            var sets = (List<DataSet>)parse.Invoke(null, new object[] { DataSet.GetDataSetType("STA"), data });

            MeasureData1 set = Assert.IsType<MeasureData1>(Assert.Single(sets));
            object[] values = set.GetValues();
            Assert.Equal(1024, values.Length);
            Assert.Equal(16843009, values[0]);
            Assert.Equal(unchecked((int)0x80010101), values[1]);
        }

        [Fact]
        public void DataPackageFieldsAreReadBigEndianAndRecordsFollowTheirLength()
        {
            var formatter = new MivotorFirmwarePlatformFormatter { Previous = CommunicationManager.GetInstance() };
            byte[] first = Convert.FromBase64String(Record(40, 7, -2));
            byte[] second = Convert.FromBase64String(Record(38, 8, 280));
            string payload = Convert.ToBase64String(first.Concat(second).Concat(new byte[10]).ToArray());
            int before = Events(Communication.DataPackageReceived).Count;

            formatter.MessageReceived("@STB0000002A0056" + payload, null);

            DataPackage package = (DataPackage)Events(Communication.DataPackageReceived).Skip(before).Single().AdditionalData;
            Assert.Equal(42, package.TransactionId);
            Assert.Equal(2, package.DataSets.Count);
            Assert.Equal((uint)7, package.DataSets[0].GetObjectByMeaning("sequence"));
            Assert.Equal((short)-2, package.DataSets[0].GetObjectByMeaning("wavelengthEx"));
            Assert.Equal((short)280, package.DataSets[1].GetObjectByMeaning("wavelengthEx"));
            Assert.Equal((ushort)38, package.DataSets[1].GetObjectByMeaning("len"));
        }

        [Fact]
        public void TransactionsAreFormattedAsFirmwareText()
        {
            var transport = new RecordingTransport();
            var formatter = new MivotorFirmwarePlatformFormatter { Next = transport };

            formatter.ForwardMessage(new CommunicationTransaction("Pump", CommunicationTransactionType.Command, Status<PumpStatus>(2.5, "a,b")), "002A");
            formatter.ForwardMessage(new CommunicationTransaction("Pump", CommunicationTransactionType.Command), "002B");
            formatter.ForwardMessage(new CommunicationTransaction("Pump", CommunicationTransactionType.GetModuleStatus, Status<PumpStatus>(1.0)), "002C");
            formatter.ForwardMessage(new CommunicationTransaction(null, CommunicationTransactionType.SetModuleStatus, Status<PumpStatus>(null, "x", 3)), "002D");
            TransactionStatus empty = formatter.ForwardMessage(new CommunicationTransaction("Pump", CommunicationTransactionType.SetModuleStatus, new PumpStatus()), "002E");

            Assert.Equal(new[] { "002A~Pump=2.50,\"a&2cb\"", "002B~Pump", "002C~Pump?", "002D~Pump=,\"x\",3" }, transport.Sent);
            Assert.Equal(TransactionStatus.NotExecuted, empty);
            Assert.Equal("0001", formatter.GetNextMessageId());
        }

        [Fact]
        public void RepliesBecomeEvents()
        {
            var formatter = new MivotorFirmwarePlatformFormatter { Previous = CommunicationManager.GetInstance() };
            lock (s_events) s_events.Clear();

            formatter.MessageReceived("2a~Pump=.", null);
            formatter.MessageReceived("002B~Pump=OK", null);
            formatter.MessageReceived("002C~Pump=!Pump,2,17,\"Flow too high\"", null);
            formatter.MessageReceived("~Err=!Pump,3,5,\"Leak\"", null);
            formatter.MessageReceived("002D~ErrorLog=1,1,1,0,1,0,5,\"Pump\",2,17,\"Flow&2c high\"", null);
            formatter.MessageReceived("002E~Pump=0.75,\"x\",.", null);
            formatter.MessageReceived("002F~Sensitivity=6", null);
            formatter.MessageReceived("0030~Pump", null);

            int invalid = Events(Communication.AuditMessage).Count;
            List<CommunicationEvent> replies;
            lock (s_events) replies = s_events.Where(e => e.Type != Communication.AuditMessage).ToList();
            Assert.Equal(new[] { Communication.TransactionExecuting, Communication.TransactionSucceeded, Communication.TransactionFailed,
                Communication.Error, Communication.ErrorLog, Communication.TransactionExecuting, Communication.ModuleStatusReceived },
                replies.Select(e => e.Type).ToArray());
            Assert.Equal("002A", replies[0].MessageId);
            var failure = ((ModuleStatus)replies[2].AdditionalData).GetObjectData("");
            Assert.Equal(17, failure["ErrorCode"]);
            Assert.Equal(AuditMessageLevel.Error, failure["Level"]);
            Assert.Null(replies[3].MessageId);
            Assert.Equal("Flow, high", ((ModuleStatus)replies[4].AdditionalData).GetObjectData("")["Message"]);
            Assert.Equal(0.75, Assert.IsType<PumpStatus>(replies[5].AdditionalData).GetObjectData("")["Flow"]);
            Assert.Equal((short)6, Assert.IsType<SensitivityStatus>(replies[6].AdditionalData).GetObjectData("")["Value"]);
            Assert.Equal(1, invalid);
        }

        [Fact]
        public void ReplyWithoutSeparatorIsInvalidAndAnUnpairedErrorParameterIsLeftOut()
        {
            var formatter = new MivotorFirmwarePlatformFormatter { Previous = CommunicationManager.GetInstance() };
            lock (s_events) s_events.Clear();

            formatter.MessageReceived("Pump", null);
            formatter.MessageReceived("0031~Pump=!Pump,2,17,\"Flow too high\",Max,\"5\",Unit", null);

            Assert.Single(Events(Communication.AuditMessage), e => e.Name == "InvalidMessageFormat");
            var failure = ((ModuleStatus)Events(Communication.TransactionFailed).Single().AdditionalData).GetObjectData("");
            Assert.Equal(new List<string> { "5" }, failure["Parameters"]);
        }

        [Fact]
        public void QueueRunsTransactionsOnTheWorkerAndHonoursBatchesAndDisconnects()
        {
            CommunicationManager manager = CommunicationManager.GetInstance();
            var queued = new CommunicationTransaction("Queued", CommunicationTransactionType.Command);
            queued.PostTransaction();
            manager.OnDisconnect(DisconnectReasonType.ReadFailure);
            Assert.Equal(TransactionStatus.NotExecuted, queued.TransactionStatus);
            Assert.Contains(Events(Communication.TansactionDisconnected), e => e.AdditionalData == queued);

            manager.Initialize();
            try
            {
                var single = new CommunicationTransaction("Sensitivity", CommunicationTransactionType.GetModuleStatus);
                single.SendTransaction();
                Assert.Equal(TransactionStatus.ExecutionFailed, single.TransactionStatus);
                Assert.Contains(Events(Communication.AuditMessage), e => e.Name == "NoCommunicationEstablished"
                    && ((object[])e.AdditionalData)[1].Equals("Sensitivity failed: the communication with the module is not initialized."));

                var batched = new CommunicationTransaction("Batched", CommunicationTransactionType.Command);
                batched.BeginBatchTransaction();
                try
                {
                    Assert.Throws<Exception>(() => batched.SendTransaction());
                    Thread.Sleep(50);
                    Assert.Equal(TransactionStatus.Initialized, batched.TransactionStatus);
                }
                finally
                {
                    batched.EndBatchTransaction();
                }
                WaitFor(() => batched.IsExecuted());
            }
            finally
            {
                manager.Shutdown();
            }
        }

        private static CommunicationManager Connect(string address, string dumpDirectory)
        {
            CommunicationManager manager = CommunicationManager.GetInstance();
            manager.Options = new Dictionary<string, object> { { "Product", "VFLD" }, { "ModuleAddress", address }, { "Dump", true }, { "DumpDirectory", dumpDirectory } };
            manager.Initialize();
            var connect = new TransactionConnect();
            connect.SendTransaction();
            Assert.Equal(TransactionStatus.ExecutionSuccess, connect.TransactionStatus);
            return manager;
        }

        [Fact]
        public void UsbTransportExchangesLinesWithTheModuleAndDumpsThem()
        {
            string dir = Path.Combine(Path.GetTempPath(), "F025_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            CommunicationManager manager = Connect("usb", dir);
            try
            {
                var set = new CommunicationTransaction("Sensitivity", CommunicationTransactionType.SetModuleStatus, Status<SensitivityStatus>(6));
                set.SendTransaction();
                var get = new CommunicationTransaction("Sensitivity", CommunicationTransactionType.GetModuleStatus);
                get.SendTransaction();
                var tooHigh = new CommunicationTransaction("Sensitivity", CommunicationTransactionType.SetModuleStatus, Status<SensitivityStatus>(9));
                tooHigh.SendTransaction();
                var log = new CommunicationTransaction("ErrorLog", CommunicationTransactionType.GetModuleStatus);
                log.SendTransaction();

                Assert.Contains(Events(Communication.AuditMessage), e => e.AdditionalData is object[] audit
                    && audit[0].Equals(AuditMessageLevel.Expert) && audit[1].Equals("Connected to the module at address usb."));
                Assert.Equal(TransactionStatus.ExecutionSuccess, set.TransactionStatus);
                Assert.Equal(6, Convert.ToInt32(get.Value.GetObjectData("")["Value"]));
                Assert.Equal(TransactionStatus.ExecutionFailed, tooHigh.TransactionStatus);
                Assert.Equal(TransactionStatus.ExecutionSuccess, log.TransactionStatus);
                Assert.Contains(Events(Communication.ErrorLog), e => e.MessageId == log.MessageId
                    && Convert.ToInt32(((ModuleStatus)e.AdditionalData).GetObjectData("")["ErrorCode"]) == 2);

                // the same transaction sent again waits for its new answer
                new CommunicationTransaction("Sensitivity", CommunicationTransactionType.SetModuleStatus, Status<SensitivityStatus>(7)).SendTransaction();
                get.SendTransaction();
                Assert.Equal(7, Convert.ToInt32(get.Value.GetObjectData("")["Value"]));
            }
            finally
            {
                manager.Shutdown();
            }
            Assert.False(manager.IsConnected());
            string sent = File.ReadAllText(Path.Combine(dir, "SentMessages.txt"));
            string received = File.ReadAllText(Path.Combine(dir, "ReceivedMessages.txt"));
            Assert.Contains("sent: 0001~Sensitivity=6", sent);
            Assert.Contains("response: 0001~Sensitivity=OK", received);
            Assert.Contains("response: 0002~Sensitivity=6", received);
            Directory.Delete(dir, true);

            manager.Options = new Dictionary<string, object> { { "Product", "None" } };
            manager.Initialize();
            try
            {
                var connect = new TransactionConnect();
                connect.SendTransaction();
                Assert.Equal(TransactionStatus.ExecutionFailed, connect.TransactionStatus);
                Assert.Contains("None", connect.GetLastException().Message);
            }
            finally
            {
                manager.Shutdown();
            }
        }

        [Fact]
        public void AcquisitionIsRecordedToASimulationFileAndAReceiveTimeoutIsReported()
        {
            FieldInfo limit = typeof(DataPackageOperator).GetField("s_limit", BindingFlags.NonPublic | BindingFlags.Static);
            object oldLimit = limit.GetValue(null);
            limit.SetValue(null, TimeSpan.FromMilliseconds(500));
            string file = Path.Combine(Path.GetDirectoryName(typeof(DataPackageOperator).Assembly.Location), "F025simExt");
            string dir = Path.Combine(Path.GetTempPath(), "F025_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            CommunicationManager manager = Connect("acq", dir);
            var start = new StartAcqTransaction("StartAcq", null, "STB", DataPackageOperatorRunMode.WritingSimulationData, "F025sim");
            try
            {
                start.SendTransaction();
                Assert.Equal(TransactionStatus.ExecutionSuccess, start.TransactionStatus);
                WaitFor(() => Events(Communication.DataPackageReceived).Count(e => ((DataPackage)e.AdditionalData).TransactionId == Convert.ToInt64(start.MessageId, 16)) >= 3);

                new CommunicationTransaction("StopAcq", CommunicationTransactionType.Command).SendTransaction();
                WaitFor(() => Events(Communication.MissingData).Any(e => e.AdditionalData == start));
            }
            finally
            {
                manager.Shutdown();
                limit.SetValue(null, oldLimit);
                Directory.Delete(dir, true);
            }
            string[] lines = File.ReadAllLines(file);
            File.Delete(file);
            Assert.StartsWith("Package;TransactionId;len;mwIndex;type;sequence;timeStamp;refData;pmt1Data", lines[0]);
            Assert.True(lines.Length >= 4);
            Assert.StartsWith("STB;" + Convert.ToInt64(start.MessageId, 16) + ";38;0;1;", lines[1]);
            Assert.EndsWith(";280;350;1;1;", lines[1]);
        }
    }
}
