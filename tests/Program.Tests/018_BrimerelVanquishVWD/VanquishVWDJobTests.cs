using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Brimerel.Vanquish.Communication;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.VWD;
using Mivotor.Torrerix.DDK.DiagnosticsV2;
using Xunit;
using static Program.Tests.F018.VanquishVWDDriverTests;

namespace Program.Tests.F018
{
    /// <summary>Settings, commands, diagnostics and the configuration dialog's queries on the virtual detector.</summary>
    public class VanquishVWDJobTests
    {
        [Fact]
        public void SettingsAndCommandsAreAnsweredByTheDevice()
        {
            using (Server server = new Server(Config()))
            {
                server.Ok(server.Ddk.WriteProperty("UV_VIS_1.PeakWavelength", "254"));
                Assert.True(server.WaitUntil(() => server.Dbl("UV_VIS_1.PeakWavelength") == 254.0));
                server.Ok(server.Ddk.WriteProperty("UV.Analog1_Range", "1"));
                Assert.True(server.WaitUntil(() => server.Int("UV.Analog1_Range") == 1), "analog output range echoed");
                Assert.Equal(1, server.Int("Input_1.State"));
                server.Ok(server.Ddk.WriteProperty("Relay_1.State", "1"));
                Assert.True(server.WaitUntil(() => server.Int("Relay_1.State") == 1), "relay switching echoed");

                server.Ok(server.Ddk.RunCommand("UV.Autozero", new string[0]));
                Assert.True(server.WaitUntil(() => server.Str("UV.NotReadyCauses") == "Autozero"), "not ready while the autozero runs");
                Assert.True(server.WaitUntil(() => server.Int("UV.Ready") == 1));
                // a value out of the data collection rates the detector has is refused
                Assert.NotNull(server.Ddk.WriteProperty("UV.Data_Collection_Rate", "3"));
            }
        }

        [Fact]
        public void ExceptionLogClearedIsNoFatalMessage()
        {
            using (Server server = new Server(Config()))
            {
                server.Ok(server.Ddk.RunCommand("UV_Wellness.ExceptionLogClear", new string[0]));
                Assert.True(server.WaitUntil(() => server.Audited("Exception log cleared")));
                Assert.DoesNotContain(server.Ddk.AuditTrail, a => a.Level == Mivotor.Torrerix.Symbols.AuditLevel.Abort);
            }
        }

        [Fact]
        public void DiagnosticsTestRunsAndCanBeAborted()
        {
            using (Server server = new Server(Config()))
            {
                server.Ok(server.Ddk.RunCommand("UV_Diagnostics.Shutter_Motor_Test_Run", new string[0]));
                Assert.True(server.WaitUntil(() => server.Int("UV_Diagnostics.Diagnostics_Progress") == 100, 20), "simulated progress");
                Assert.True(server.WaitUntil(() => server.Ddk.DiagnosticsRecords.Any(r => r.EndsWith(": result Passed"))));
                Assert.Equal(0, server.Int("UV_Diagnostics.Shutter_Motor_Test_Running"));

                server.Ok(server.Ddk.RunCommand("UV_Diagnostics.Grating_Motor_Test_Run", new string[0]));
                Assert.True(server.WaitUntil(() => server.Int("UV_Diagnostics.Diagnostics_Progress") >= 20, 20));
                server.Ok(server.Ddk.RunCommand("UV_Diagnostics.Diagnostics_Abort", new string[0]));
                Assert.True(server.WaitUntil(() => server.Int("UV_Diagnostics.Grating_Motor_Test_Result") == (int)Result.Aborted, 20));

                // the simulated firmware passes every test; a failing one reports the result -1
                Assert.True(server.WaitUntil(() => !VanquishVWD_BusyState.GetSingletonInstance().IsBusy(BusyFlag.DiagnosticsInProgress)));
                Driver driver = server.Driver;
                typeof(Driver).GetField("m_Comm", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .SetValue(driver, new FailingShutterTest(driver.Comm, driver));
                server.Ok(server.Ddk.RunCommand("UV_Diagnostics.Shutter_Motor_Test_Run", new string[0]));
                Assert.True(server.WaitUntil(() => server.Ddk.DiagnosticsRecords.Any(r => r.EndsWith(": result Failed"))));
                Assert.Equal((int)Result.Failed, server.Int("UV_Diagnostics.Shutter_Motor_Test_Result"));
                Assert.Equal(0, server.Int("UV_Diagnostics.Shutter_Motor_Test_Running"));
            }
        }

        /// <summary>The detector's link, except that the shutter test fails as the firmware answers it: busy, the status with the result -1, OK.</summary>
        private sealed class FailingShutterTest : IVanquish_Communication
        {
            private readonly IVanquish_Communication m_Link;
            private readonly IVanquish_DriverCallbacks m_Driver;

            public FailingShutterTest(IVanquish_Communication link, IVanquish_DriverCallbacks driver)
            {
                m_Link = link;
                m_Driver = driver;
            }

            public void Send(VanquishCommPackage cmd)
            {
                if (cmd.ID != "Diagnostics.Shutter")
                {
                    m_Link.Send(cmd);
                    return;
                }
                m_Driver.OnSendResponse(new VanquishCommPackage(cmd) { Response = "Diagnostics.Shutter=." });
                m_Driver.OnSendResponse(new VanquishCommPackage { Response = "~Diagnostics.Shutter.Status=-1,1700000000,0,user,1" });
                cmd.Response = "Diagnostics.Shutter=OK";
                m_Driver.OnSendResponse(cmd);
            }

            public void Attach(IVanquish_DriverCallbacks drv) => m_Link.Attach(drv);
            public void Detach() => m_Link.Detach();
            public void Connect() => m_Link.Connect();
            public void Disconnect() => m_Link.Disconnect();
            public ConnectedWith ConnectedWithInstance => m_Link.ConnectedWithInstance;
            public EFirmwareDownloadStatus EFirmwareDownloadStatus => m_Link.EFirmwareDownloadStatus;
            public string FirmwareVersionHexFile(string filename) => m_Link.FirmwareVersionHexFile(filename);
            public void PerformDownload(string filename) => m_Link.PerformDownload(filename);
        }

        private static string Ask(Server server, string request)
        {
            XmlDocument answer = new XmlDocument();
            answer.LoadXml(server.Ddk.SendReceive(request));
            return answer.DocumentElement.InnerXml;
        }

        [Fact]
        public void ConfigurationDialogQueries()
        {
            string hex = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VVWD_Test.hex");
            File.WriteAllLines(hex, new[] { SRecord("Product=VVWD"), SRecord("Version=1.40.2"), "S9030000FC" });
            try
            {
                using (Server server = new Server(Config()))
                {
                    Assert.Equal("<HardwareList />", Ask(server, "<BrowseForHardware state=\"begin\"/>"));
                    Assert.Equal("<HardwareList />", Ask(server, "<BrowseForHardware state=\"poll\"/>"));
                    Assert.Equal("<HardwareList />", Ask(server, "<BrowseForHardware state=\"end\"/>"));
                    string firmware = Ask(server, "<GetFirmwareList/>");
                    Assert.Contains("<Module><Version>00.00.00-a</Version></Module>", firmware);
                    Assert.Contains("<Name>VVWD_Test.hex</Name><Version>1.40.2</Version>", firmware);
                    Assert.Contains("VanquishVWD_Demo.vvwd", Ask(server, "<GetVirtualModeFiles/>"));
                    Assert.Contains("<Result>true</Result>", Ask(server, "<IsFirmwareDownloadPossible/>"));
                    server.Ok(server.Ddk.RunCommand("UV_VIS_1.AcqOn", new string[0]));
                    Assert.True(server.WaitUntil(() => Ask(server, "<IsFirmwareDownloadPossible/>").Contains("<Result>false</Result><FailReason>0</FailReason>")),
                        "no download while acquiring");
                }
            }
            finally
            {
                File.Delete(hex);
            }
        }

        /// <summary>An S0 record carrying one tag, as the firmware files have them.</summary>
        private static string SRecord(string tag)
        {
            byte[] data = Encoding.ASCII.GetBytes(tag);
            int count = data.Length + 3, sum = count;
            StringBuilder record = new StringBuilder("S0" + count.ToString("X2") + "0000");
            foreach (byte b in data)
            {
                record.Append(b.ToString("X2"));
                sum += b;
            }
            return record.Append(((~sum) & 0xFF).ToString("X2")).ToString();
        }

        [Fact]
        public void DeviceErrorTextsAndTheDebugDump()
        {
            using (Server server = new Server(Config()))
            {
                IVanquish_CommunicationLink link = server.Driver.MainDevice;
                bool ignored;
                VwdParseErrorMessage.ParseAndWriteMessage(link, "~Err=!lamp,0,7042,\"Lamp cooling down. Code 7042.\"", out ignored);
                Assert.False(ignored);
                Assert.True(server.Audited("Lamp cooling down. Code 7042."));
                // code 95 (autozero failed) is ignored: no text of it reaches the audit trail
                VwdParseErrorMessage.ParseAndWriteMessage(link, "~Err=!detector,0,95,\"Autozero failed\"", out ignored);
                Assert.True(ignored);
                Assert.False(server.Audited("Autozero failed"));
                // the debug dump goes to the server's log as well
                Assert.Contains(((Mivotor.Torrerix.DDK.Implementation.ServerLog)server.Ddk.Logger).Lines, l => l.Contains("Received EndOfStatus Package"));
            }
        }
    }
}
