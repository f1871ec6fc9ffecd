/*
 * Acts as a driver-callback sink that drives no device; it watches unsolicited text responses to
 * collect the configuration the instrument reports. OnSendResponse passes each package to
 * BuildActualConfigInfo, but only when both a USB address and a VwdActualCfgInfo were supplied.
 * Each such package is fed to UpdateConfig until one starting with "~Firmware=OK" arrives; that
 * package marks the configuration as complete and signals the wait handle given to the
 * constructor. Callers wait on that handle, then read GotAllStatusInfo and GetSendReceiveCfgInfo;
 * most remaining callback members do nothing.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Text;
using System.Threading;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.Communication;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.VWD.Config;
using AuditLevel = Mivotor.Torrerix.Symbols.AuditLevel;

namespace Brimerel.Vanquish.VWD
{
    public class VanquishVWD_PseudoDriver : IVanquish_DriverCallbacks
    {
        /// <summary>
        /// If parsing the configuration string or creating the resource manager throws, the
        /// exception is traced rather than rethrown, so later fields in the try block stay null.
        /// </summary>
        internal VanquishVWD_PseudoDriver(string defaultCfgStr, string USBaddress, EventWaitHandle waitStatusPackageCompleteHandle, VwdActualCfgInfo sendReceiveCfgInfo)
        {
            try
            {
                m_bNoDumpExceptionYet = true;
                m_configuration = new VWDConfigurationParser(defaultCfgStr);
                m_USBAddress = USBaddress;
                m_ErrorCodesManager = new ResourceManager("Brimerel.Vanquish.VWD.Properties.ErrorMessages", GetType().Assembly);
                m_SendReceiveCfgInfo = sendReceiveCfgInfo;
            }
            catch (Exception ex)
            {
                DumpWithTime(ex.ToString(), Array.Empty<object>());
            }
            // Assigned outside the try, so the handle is stored even when the configuration setup
            // fails and BuildActualConfigInfo can still signal it.
            m_waitStatusPackageCompleteHandle = waitStatusPackageCompleteHandle;
        }

        public void DumpWithTime(string line, params object[] args)
        {
            try
            {
                StringBuilder stringBuilder = new StringBuilder();
                // With no arguments the text is appended verbatim, so braces inside it (for
                // example in exception text) are not parsed as format items.
                if (args.Length != 0)
                {
                    stringBuilder.AppendFormat(line, args);
                }
                else
                {
                    stringBuilder.Append(line);
                }
                Tracer.DumpWithTime(stringBuilder.ToString(), Array.Empty<object>());
            }
            catch (Exception)
            {
                // Tracing failures are swallowed; the flag only flips from true to false once and
                // nothing here reads it afterwards.
                if (m_bNoDumpExceptionYet)
                {
                    m_bNoDumpExceptionYet = false;
                }
            }
        }

        private VWDConfigurationParser Cfg => m_configuration;

        public string USBAddress => m_USBAddress;

        public string DeviceID => Cfg.DeviceID;

        TracerSingleton Tracer => m_Tracer;

        #region IVanquish_DriverCallbacks Members
        public void AuditMessage(AuditLevel level, string message)
        {
        }

        /// <summary>
        /// Both outputs start as empty strings and stay empty if ScanFirstTag fails; otherwise each
        /// Product or Version tag returned by ScanNextTag overwrites the previous one, so the last
        /// such tag wins.
        /// </summary>
        public void OpenHexFile(string filename, MScanSRecHexFile srec, out string product, out string version)
        {
            srec.rewind(filename);
            product = "";
            version = "";
            if (srec.ScanFirstTag())
            {
                string type = "";
                string contents = "";
                while (srec.ScanNextTag(ref type, ref contents))
                {
                    if (type == "Product")
                    {
                        product = contents;
                    }
                    if (type == "Version")
                    {
                        version = contents;
                    }
                }
            }
        }
        public bool ActivatePumpView => false;

        public void OnSendResponse(VanquishCommPackage cmd)
        {
            // Collection only runs when an instrument address was given and there is an object to
            // receive the configuration.
            if (!string.IsNullOrEmpty(USBAddress) && (m_SendReceiveCfgInfo != null))
            {
                BuildActualConfigInfo(cmd);
            }
        }

        public void TriggerForceDisconnect()
        {
        }
        public void TriggerNoMoreData()
        {
        }
        public void TriggerProcessSendQueue()
        {
        }
        public void PumpViewCommand(string cmd)
        {
        }
        #endregion

        internal bool GotAllStatusInfo()
        {
            return m_bGotAllStatusInfoForCfg;
        }

        internal VwdActualCfgInfo GetSendReceiveCfgInfo()
        {
            return m_SendReceiveCfgInfo;
        }

        private void BuildActualConfigInfo(VanquishCommPackage cmd)
        {
            // Once the completion flag is set, every later package is ignored; binary packages and
            // replies to our own commands are never used.
            if (!m_bGotAllStatusInfoForCfg && !cmd.IsBinary && cmd.IsUnsolicited)
            {
                // The comparison ignores case under the invariant culture, so "~firmware=ok..."
                // also completes collection; the completing package is itself fed to UpdateConfig
                // first.
                if (cmd.Response.StartsWith("~Firmware=OK", true, CultureInfo.InvariantCulture))
                {
                    // all status packages have been seen

                    if (m_SendReceiveCfgInfo != null)
                    {
                        m_SendReceiveCfgInfo.UpdateConfig(cmd);
                    }

                    // The flag is set before the handle is signalled, so a caller woken by the
                    // handle finds GotAllStatusInfo already true.
                    m_bGotAllStatusInfoForCfg = true;
                    m_waitStatusPackageCompleteHandle.Set(); // set that the configuration was received
                }
                else
                {
                    if (m_SendReceiveCfgInfo != null)
                    {
                        m_SendReceiveCfgInfo.UpdateConfig(cmd);
                    }
                }
            }
        }


        private ResourceManager m_ErrorCodesManager;

        private readonly VWDConfigurationParser m_configuration;

        private readonly EventWaitHandle m_waitStatusPackageCompleteHandle;

        private readonly string m_USBAddress; // when provided, the USB-Address of the instrument.

        /// <summary>
        /// Only ever set to true in this class; nothing resets it, so collection happens once per
        /// instance.
        /// </summary>
        private bool m_bGotAllStatusInfoForCfg;

        private readonly VwdActualCfgInfo m_SendReceiveCfgInfo;

        bool m_bNoDumpExceptionYet = true;

        private readonly TracerSingleton m_Tracer = TracerSingleton.Instance;
    }
}
