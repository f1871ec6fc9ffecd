/*
 * Manages one oven column of the pump. It creates the column's DDK device with format, erase, dump
 * and reinit commands and CardState and ActiveColumn properties, and keeps five chip card info
 * structures in step with the column's chip card. Each info block exists on the card twice, the
 * second copy c_chipinfo_max_size bytes after the first. Reads compare both copies and repair the
 * older or failed one, while writes go to both. Status packages from the main device drive card
 * state, door state, temperature warnings and throttled pressure requests to a flow device. Card
 * I/O shares the m_DataRead and m_DataSend buffers and is serialized on m_cbWaitObject, and Init
 * must run before Connect.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Utils;
using System.Reflection;
using CmHelpers;
using System.Globalization;
using System.Diagnostics;

namespace Mivotor.Pump4000Driver
{
    #region fields, constructor, and access properties
    internal partial class Pump4000_ModuleColumn : IPump4000_Module
    {
        #region fields: Driver, MainDevice, and communication helper class
        /// <summary>
        /// Card size used to size the shared buffers (this plus one, 2049 bytes) and to bound the
        /// reinit range.
        /// </summary>
        private const int c_chip_max_size = 2048;
        private const int c_number_of_copies = 2;
        /// <summary>
        /// Distance between the two copies of every info block: a block at offset o has its second
        /// copy at o + 1024.
        /// </summary>
        private const int c_chipinfo_max_size = 1024;

        /// <summary>
        /// Set only in Init; until then the DDK and Cfg properties return null.
        /// </summary>
        private Pump4000_Driver m_Driver = null;
        private Pump4000_MainDevice m_MainDevice = null;
        private IDevice m_DDKDevice = null;
        private IDevice m_owner = null;
        /// <summary>
        /// Used to build both the internal name prefix and the "column_{n}" configuration key in
        /// Init.
        /// </summary>
        private int m_columnIdx = -1;
        /// <summary>
        /// Prefix for the column's pump-side property names, also handed to the card reader and
        /// used for the CardState symbol and dump requests.
        /// </summary>
        private String m_InternalColumnName = null;

        /// <summary>
        /// Receives a block read from the first copy. After TaskUpdateChipcardInformation returns
        /// true it holds the content that survived comparison or repair, which the info structures
        /// parse from index 3.
        /// </summary>
        private byte[] m_DataRead = new byte[c_chip_max_size+1];
        /// <summary>
        /// SetChipcardInfo serializes a structure into this buffer from index 3, and
        /// TaskWriteChipInformation then writes it to both copies on the card.
        /// </summary>
        private byte[] m_DataSend = new byte[c_chip_max_size+1];

        private ChipCardCommunication m_chipCardReader;
        #endregion
        #region member fields: chip row info (as datastructures)
        /// <summary>
        /// Every package in OnStatusChange is passed to each parameter here; Init enqueues only the
        /// CardState parameter.
        /// </summary>
        private Queue<IPump4000_Parameter> m_parameterQueue = null;

        /// <summary>
        /// the structure version of the inserted chip card.
        /// </summary>
        private ChipCardStructVersion m_cardVersion;
        /// <summary>
        ///  chip card id information.
        /// </summary>
        private ChipCardInfo_ChipId m_chipID;
        private ChipCardInfo_PrimaryId m_primary;
        private ChipCardInfo_SecondaryId_1 m_secondary1;
        private ChipCardInfo_SystemInfo_1 m_system1;
        private ChipCardInfo_CustomInfo m_custom;
        /// <summary>
        /// here we store one instance of each of the above defined chip card row info structures.
        /// </summary>
        private Queue<IChipCardInfo> m_chipCardInfo = null;

        /// <summary>
        /// Time of the last pressure request; OnStatusChange sends a new one only after more than
        /// 200 ms.
        /// </summary>
        private DateTime m_latestPressureCall = DateTime.Now;
        /// <summary>
        /// Serializes card reads and writes between Connect, the thread pool update and
        /// SetChipcardInfo. Monitor locks are reentrant, so FormatChipCard can call SetChipcardInfo
        /// from inside a read that already holds this lock.
        /// </summary>
        private object m_cbWaitObject = new object();
        /// <summary>
        /// Null until Init creates it; CurrentChipcardStatus and Connect check for that.
        /// </summary>
        private Pump4000_ParameterInt m_prop_cardState = null;

        /// <summary>
        /// IsActiveColumn reads this property; it gates pressure requests, pressure warnings and
        /// injection counting.
        /// </summary>
        private IIntProperty m_prop_ActiveColumn;
        private ICommand m_cmd_FormatCard;
        private ICommand m_cmd_EraseCard;
        #endregion
        #region private methods: constructor, access methods for driver, DDK, and main device
        /// <summary>
        /// standard constructor
        /// </summary>
        internal Pump4000_ModuleColumn(Pump4000_MainDevice mainDevice, int columnIndex)
        {
            m_MainDevice = mainDevice;
            m_columnIdx = columnIndex;
            // 65 is the ASCII code of 'A', so column index 1 gives "Oven.ColID.A." and index 2
            // gives "Oven.ColID.B.".
            m_InternalColumnName = String.Format("Oven.ColID.{0:c}.", (Char)(65 + ((int)columnIndex - 1)));
            m_chipCardReader = new ChipCardCommunication(mainDevice, m_InternalColumnName);

            m_parameterQueue = new Queue<IPump4000_Parameter>();
            m_chipCardInfo = new Queue<IChipCardInfo>();

            // The structures are enqueued in the order ChipID, Primary, Secondary, SysInfo,
            // CustomInfo; Init, ClearChipcardProperties and FormatChipCard walk the queue in this
            // order.
            m_chipID = new ChipCardInfo_ChipId();
            m_chipCardInfo.Enqueue(m_chipID);
            m_primary = new ChipCardInfo_PrimaryId();
            m_chipCardInfo.Enqueue(m_primary);
            m_secondary1 = new ChipCardInfo_SecondaryId_1();
            m_chipCardInfo.Enqueue(m_secondary1);
            m_system1 = new ChipCardInfo_SystemInfo_1();
            m_chipCardInfo.Enqueue(m_system1);
            m_custom = new ChipCardInfo_CustomInfo();
            m_chipCardInfo.Enqueue(m_custom);

            // Version0 is assumed until a ChipID read in TaskUpdateAllChipcardInformation sets the
            // real version.
            m_cardVersion = ChipCardStructVersion.Version0;
            m_latestChipcardStatus = ChipcardStatus.Unknown;
            m_bHaveIssuedWriteError = false;
            m_bValidChipCardInformation = false;

            // int.MinValue differs from any real reading, so the first temperature status is
            // always forwarded to m_system1.
            m_currentTemperature = int.MinValue;
            m_issueTemperatureWarning = true;
        }

        /// <summary>
        /// read access to the driver instance
        /// </summary>
        private IDDK DDK
        {
            get
            {
                // Null before Init; Init assigns m_Driver before its first use of DDK and Cfg.
                if (m_Driver == null)
                {
                    return null;
                }
                return m_Driver.DDK;
            }
        }

        /// <summary>
        /// read access to the Configuration object of the driver instance
        /// </summary>
        private ConfigurationParser Cfg
        {
            get
            {
                if (m_Driver == null)
                {
                    return null;
                }
                return m_Driver.Cfg;
            }
        }

        /// <summary>
        /// read access to the main device of the driver instance
        /// </summary>
        private IDevice MainDDKDevice
        {
            get
            {
                if (m_MainDevice == null)
                {
                    return null;
                }
                return m_MainDevice.DDKMainDevice;
            }
        }

        /// <summary>
        /// read access to the current chipcard status for this column.
        /// </summary>
        internal ChipcardStatus CurrentChipcardStatus
        {
            get
            {
                // Reads the live property rather than m_latestChipcardStatus. A missing property,
                // a null value, a value outside the enum or an exception all yield Unknown.
                int? cardStateValue = null;
                try
                {
                    if (m_prop_cardState != null && m_prop_cardState.Property != null)
                    {
                        cardStateValue = m_prop_cardState.Property.Value;
                    }

                    if (cardStateValue != null && Enum.IsDefined(typeof(ChipcardStatus), cardStateValue.Value))
                    {
                        return (ChipcardStatus)cardStateValue.Value;
                    }
                    return ChipcardStatus.Unknown;
                }
                catch
                {
                    return ChipcardStatus.Unknown;
                }
            }
        }

        internal bool IsActiveColumn
        {
            get
            {
                // A missing property or value counts as inactive; any nonzero value counts as
                // active.
                bool res = false;
                if (m_prop_ActiveColumn != null)
                {
                    if (m_prop_ActiveColumn.Value != null)
                    {
                        res = (m_prop_ActiveColumn.Value.Value != 0);
                    }
                }
                return res;
            }
        }

        #endregion

    }
    #endregion

    #region row info interpretation: version definitions, and lifetime of row access to DDK properties
    /// <summary>
    /// holds all relevant information about the processing layer device, and handles the setting of 
    /// data and device states of the driver layer
    /// </summary>
    internal partial class Pump4000_ModuleColumn : IPump4000_Module
    {
        #region chip row version evaluation methods
        /// <summary>
        /// Rows are the first counter and columns the second, as two-bit counters that wrap. The
        /// first counts as newer when it is one or two steps ahead modulo 4, so 0 is newer than 3
        /// after a wrap, and equal counters are never newer.
        /// </summary>
        private static bool[,] m_c_isnewer_array = new bool[,] {   //newer if #0 #1 #2 #3 set
            //0..3 versions, 0 ... lowest, 3 ... highest
            {false, false, true, true  } ,   //0
            {true , false, false, true } ,   //1
            {true , true , false, false} ,   //2
            {false, true , true , false}     //3
        };

        /// <summary>
        /// returns true iff the first count is newer than the second count.
        /// Format: 3='11', 2='10'      count2 -->
        ///         1='01', 0='00'
        ///   count1 |
        ///          V
        /// </summary>
        static private bool FirstIsNewerThanSecond(int firstCount, int secondCount)
        {
            // Out-of-range counters give false. Callers pass raw bytes, so a counter byte above 3
            // makes the first copy count as not newer.
            if (firstCount >= 0 && firstCount < 4 &&
                secondCount >= 0 && secondCount < 4)
            {
                return m_c_isnewer_array[firstCount, secondCount];
            }

            return false;
        }
        #endregion
    }
    #endregion

    #region chip row content dumping, handling of chip row content, and writing of chipinfo content
    internal partial class Pump4000_ModuleColumn : IPump4000_Module
    {
        #region implementation of the ddk "ipump4000_module" interface
        /// <summary>
        /// creates the column device together with its commands and properties.
        /// </summary>
        public void Init(Pump4000_Driver driver, IDevice owner)
        {
            m_Driver = driver;
            m_owner = owner;
            // For column 1 the key is "column_1"; Cfg maps it to the device name shown in the DDK.
            String columnKey = String.Format("column_{0:d}", m_columnIdx);
            m_DDKDevice = DDK.CreateDevice(Cfg.ColumnName(columnKey), Properties.Resources.HID_ColumnDevice);
            m_DDKDevice.SetOwner(owner);

            // Each info object gets the column device and two callbacks: OnSetChipcardInfo to
            // write its own structure, and OnCanSyncChipcardInfo to ask whether card access is
            // allowed.
            foreach (IChipCardInfo info in m_chipCardInfo)
            {
                info.Init(driver, m_DDKDevice, new SetChipcardInfoCallback(OnSetChipcardInfo), new CanUpdateChipcardInfo(OnCanSyncChipcardInfo));
            }

            // Format needs Expert level and passes the validation check, so it is refused while
            // the card holds valid info. Erase needs Service level and ignores that check; both
            // then run FormatChipCard.
            m_cmd_FormatCard = DDKDevice.CreateCommand("FormatChipCard", Properties.Resources.HID_Command_FormatChipCard);
            m_cmd_FormatCard.AuditLevel = AuditLevel.Expert;
            m_cmd_FormatCard.OnCommand += new CommandEventHandler(m_cmd_FormatCard_OnCommand);
            m_cmd_FormatCard.OnPreflightCommand += new CommandEventHandler(m_cmd_FormatCard_OnPreflightCommand);

            m_cmd_EraseCard = DDKDevice.CreateCommand("EraseChipCard", Properties.Resources.HID_Command_EraseChipCard);
            m_cmd_EraseCard.AuditLevel = AuditLevel.Service;
            m_cmd_EraseCard.OnCommand += new CommandEventHandler(m_cmd_EraseCard_OnCommand);
            m_cmd_EraseCard.OnPreflightCommand += new CommandEventHandler(m_cmd_EraseCard_OnPreflightCommand);

            // The two hidden commands have no help text: one dumps the raw card to Trace, the
            // other overwrites it with 0xFF.
            ICommand dumpCmd = DDKDevice.CreateCommand("_DumpChipCard", "");
            dumpCmd.AuditLevel = AuditLevel.Service;
            dumpCmd.OnCommand += new CommandEventHandler(storeCmd_OnCommand);

            ICommand reinitCmd = DDKDevice.CreateCommand("_ReinitChipCard", "");
            reinitCmd.AuditLevel = AuditLevel.Service;
            reinitCmd.OnCommand += new CommandEventHandler(reinitChipcardCmd_OnCommand);

            // The value range is -1 to 10, typed as ChipcardStatus. The symbol becomes e.g.
            // "Oven.ColID.A.status". Enqueuing makes OnStatusChange update it, and its
            // ValueUpdated event drives card insert and removal handling.
            m_prop_cardState = new Pump4000_ParameterInt(driver.DDK, m_DDKDevice, "CardState", Properties.Resources.HID_CardState, -1, 10, typeof(ChipcardStatus));
            if (m_prop_cardState != null)
            {
                m_prop_cardState.InitSymbol(driver, m_InternalColumnName + "status", AuditLevel.Advanced, true);
                m_prop_cardState.ValueUpdated += new ValueUpdatedEventHandler(m_prop_cardState_ValueUpdated);
                m_parameterQueue.Enqueue(m_prop_cardState);
            }

            // Writable boolean with "No"/"Yes" labels; its set handler stores the value and resets
            // the pressure history.
            m_prop_ActiveColumn = m_DDKDevice.CreateBooleanProperty("ActiveColumn", Properties.Resources.HID_ColumnActive, "No", "Yes");
            m_prop_ActiveColumn.AuditLevel = AuditLevel.Advanced;
            m_prop_ActiveColumn.Writeable = true;
            m_prop_ActiveColumn.OnSetProperty += new SetPropertyEventHandler(m_prop_ActiveColumn_OnSetProperty);

            m_DDKDevice.OnBroadcast += new BroadcastEventHandler(m_DDKDevice_OnBroadcast);
        }

        public bool Connect()
        {
            // Displayed card data is cleared first so values from an earlier session are not shown
            // when the card cannot be read now.
            ClearChipcardProperties();

            // The read runs synchronously only when the card reports Ok and the door has not been
            // reported open; the lock keeps a queued background read from running at the same
            // time.
            if (CurrentChipcardStatus == ChipcardStatus.Ok && m_bOvenDoorOpen == false)
            {
                lock (m_cbWaitObject)
                {
                    m_bValidChipCardInformation = TaskUpdateAllChipcardInformation();
                }
            }
            else
            {
                m_bValidChipCardInformation = false;
            }
            
            // Every connect starts with the column inactive.
            m_prop_ActiveColumn.Update(0);

            //get chip card status for this column oven
            if (m_prop_cardState != null && m_prop_cardState.Property != null)
            {
                // Seeds m_latestChipcardStatus from the property, because the unsolicited handler
                // ignores changes until m_bConnected is set below.
                if (m_prop_cardState.Property.Value != null &&
                    Enum.IsDefined(typeof(ChipcardStatus), m_prop_cardState.Property.Value.Value))
                {
                    m_latestChipcardStatus = (ChipcardStatus)m_prop_cardState.Property.Value.Value;
                }
            }
           
            // Set last so that card state changes, temperature, pressure and injection handling
            // stay off while Connect is still reading.
            m_bConnected = true;
            
            return true;
        }

        public bool Disconnect()
        {
            // Resets the same state as the constructor, so after reconnect one write error message
            // and the temperature warning are armed again.
            m_bConnected = false;
            m_latestChipcardStatus = ChipcardStatus.Unknown;
            m_bHaveIssuedWriteError = false;
            m_bValidChipCardInformation = false;  
            m_currentTemperature = int.MinValue;
            m_issueTemperatureWarning = true;
            return true;
        }

        public bool ReadyForInject()
        {
            return true;
        }

        public string ModuleName()
        {
            return "";
        }

        public IDevice DDKDevice
        {
            get
            {
                return m_DDKDevice;
            }
        }

        /// <summary>
        /// Changed only by Oven.DoorClosed status packages; an unreadable value leaves the door
        /// counted as closed.
        /// </summary>
        bool m_bOvenDoorOpen = false;
        public void OnStatusChange(Pump4000ComPackage package)
        {
            // Each queued parameter receives every package and takes its own status from it.
            foreach (IPump4000_Parameter iparameter in m_parameterQueue)
            {
                if (iparameter != null)
                {
                    iparameter.UpdateParameter(package);
                }
            }
            
            { //Oven.DoorClosed not inside the parameterqueue if doorClosedState is propagated via other commands
                int? ocState = null; //indicates that data could not be retrieved, otherwise ==0 --> Open, !=0 --> Closed

                if (package.IsStatusFromProperty("Oven.DoorClosed"))
                {
                    ocState = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
                    // Only a parsed value of 0 means open; null and nonzero both count as closed.
                    m_bOvenDoorOpen = (ocState != null && ocState.Value == 0);
                    if (m_bOvenDoorOpen == false)
                    { // if door just got closed: check if we need to read the chipcard information.
                        // This runs on each DoorClosed status that does not report open, not only
                        // on a change. The read is queued on the thread pool so card I/O does not
                        // block status handling.
                        if (m_bValidChipCardInformation == false && m_latestChipcardStatus == ChipcardStatus.Ok)
                        {// we need to read the chipcard
                            ThreadPool.QueueUserWorkItem(new WaitCallback(UpdateChipcardInformationThreadFunc), null);
                        }
                    }
                }

                // Temperature and pressure handling need a connected column with card status Ok
                // and a completed, valid read.
                if (m_bConnected==true && m_bValidChipCardInformation &&
                    m_latestChipcardStatus == ChipcardStatus.Ok)
                {
                    //----- check for temperat
                    if (package.IsStatusFromProperty("Oven.Temperature"))
                    {
                        int? newTemp = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
                        if (newTemp != null)
                        {
                            // Only changed temperatures are forwarded to m_system1.
                            if (newTemp.Value != m_currentTemperature)
                            {
                                m_currentTemperature = newTemp.Value;
                                m_system1.NewTemperatureValue(newTemp.Value);
                            }
                        }

                        // A limit counts only when set and above zero. Values are divided by 1000
                        // for the message: with an upper limit of 60000 and a reading of 61500,
                        // the warning shows 61.5 and 60. A null reading makes all lifted
                        // comparisons false and takes the else branch.
                        if ((m_secondary1.TemperatureUpperLimit != null &&
                            m_secondary1.TemperatureUpperLimit > 0 && newTemp > m_secondary1.TemperatureUpperLimit ) ||
                            (m_secondary1.TemperatureLowerLimit != null &&
                            m_secondary1.TemperatureLowerLimit > 0 && newTemp < m_secondary1.TemperatureLowerLimit))
                        {
                            // The warning is issued once per excursion; the else branch re-arms it
                            // when a reading is back within the limits.
                            if (m_issueTemperatureWarning == true)
                            {
                                String warning = String.Format(Properties.Resources.Warn_ColTemperatureLimits,
                                    System.Convert.ToDouble(newTemp)/1000,
                                    System.Convert.ToDouble(m_secondary1.TemperatureLowerLimit) / 1000,
                                    System.Convert.ToDouble(m_secondary1.TemperatureUpperLimit) / 1000);
                                m_DDKDevice.AuditMessage(AuditLevel.Warning, warning);
                                m_issueTemperatureWarning = false;
                            }
                        }
                        else
                        {
                            m_issueTemperatureWarning = true;
                        }
                    }
                    //----- check for pressure adjustment call to associated flow meter device
                    TimeSpan timeElapsed = (DateTime.Now - m_latestPressureCall);
                    // With status packages every 100 ms, roughly every third one sends a request,
                    // since more than 200 ms must pass and the timestamp resets only when a
                    // request goes out.
                    if (m_bConnected && IsActiveColumn && timeElapsed.TotalMilliseconds > 200)
                    {
                        // The request goes to the device named by m_system1.FlowDeviceName in the
                        // same instrument; its answer arrives in CallbackExternalPressure.
                        String instrumentName = DDK.GetInstrumentName((InstrumentID)m_DDKDevice.InstrumentMap);

                        m_Driver.DDK.RequestPropertyValue(instrumentName, m_system1.FlowDeviceName, "Pressure",
                            new RequestPropertyValueCallback(CallbackExternalPressure));
                        
                        m_latestPressureCall = DateTime.Now;
                    }
                }
            }
        }

        public void OnRevoked(IPort_User port)
        { }
        #endregion
        #region column ddk command callbacks, ddk callbacks, and ddk parameter sync handling routines

        private void m_cmd_FormatCard_OnPreflightCommand(CommandEventArgs args)
        {
            // Preflight only audits the warning or error; nothing is written.
            CheckMayFormatChipCard(false);
        }

        private void m_cmd_FormatCard_OnCommand(CommandEventArgs args)
        {
            // The check is repeated at execution because card, door or validity may change after
            // preflight, so the audit message appears again.
            if (CheckMayFormatChipCard(false))
            {
                FormatChipCard();
            }
        }

        private void m_cmd_EraseCard_OnPreflightCommand(CommandEventArgs args)
        {
            CheckMayFormatChipCard(true);
        }

        private void m_cmd_EraseCard_OnCommand(CommandEventArgs args)
        {
            if (CheckMayFormatChipCard(true))
            {
                FormatChipCard();
            }
        }

        /// <summary>
        /// this method checks, wether the "formatchipcard" may be executed. If it is executed (e.g. if all
        /// conditions could be met), this will issue a warning, else an error.
        /// 
        /// returns true iff "FormatChipCard" will be executed.
        /// </summary>
        private bool CheckMayFormatChipCard(bool ignoreValidation)
        {
            // Allowed gives a Warning, refused gives an Error with the cause; the return value is
            // derived from the chosen level.
            String auditMessage;
            AuditLevel auditLevel = AuditLevel.Error;
            String cause;
            if (MayFormatChipCard(ignoreValidation, out cause))
            {
                auditMessage = Properties.Resources.Warn_Pf_ChipCardFormat;
                auditLevel = AuditLevel.Warning;
            }
            else
            {
                auditMessage = String.Format(Properties.Resources.Err_Pf_Cant_Format_ChipCard_F, cause);
            }
            DDKDevice.AuditMessage(auditLevel, auditMessage);

            return auditLevel == AuditLevel.Warning;
        }
        /// <summary>
        /// Property Synchronization routine called from "ChipcardInfo"-Object-Callback
        /// </summary>
        internal void OnSetChipcardInfo(ChipCardStructID id, ChipCardStructVersion version)
        {
            // Writes triggered by an info object are never forced, so OnCanSyncChipcardInfo
            // decides whether they happen.
            SetChipcardInfo(id, version, false);
        }
        /// <summary>
        /// Method in which a chipcard-info-object may check, wether a sync or read-action may be applied.
        /// (appropriate strings for the cause are handed via reference)
        /// </summary>
        internal bool OnCanSyncChipcardInfo(ChipCardStructID id, ChipCardStructVersion version, out string cause)
        {
            // Checks run in this order: an open door wins over everything, then an Ok card without
            // valid info, then the status mapping. The result is true only for an Ok card with
            // valid info and a closed door; Busy and Error share the hardware cause.
            cause = String.Empty;
            ChipcardStatus status = m_latestChipcardStatus;
            if (m_bOvenDoorOpen)
            {
                cause = Properties.Resources.Door_is_open;
                return false;
            }
            if (status == ChipcardStatus.Ok && m_bValidChipCardInformation == false)
            {
                cause = Properties.Resources.ChipcardInvalidInformation;
                return false;
            }
            switch (status)
            {
                case ChipcardStatus.Unknown:
                    cause = Properties.Resources.ChipcardUnknownError;
                    break;
                case ChipcardStatus.Busy:
                case ChipcardStatus.Error:
                    cause = Properties.Resources.ChipcardHardwareError;
                    break;
                case ChipcardStatus.NoChip:
                    cause = Properties.Resources.ChipcardNoChipError;
                    break;
                default:
                    cause = String.Empty;
                    break;
            }
            return (status == ChipcardStatus.Ok);
        }

        internal bool MayFormatChipCard(bool ignoreValidation, out String cause)
        {
            cause = String.Empty;
            // Needs an Ok card and a closed door. With validation on, valid info blocks
            // formatting, so Format only works on cards whose read failed. Erase and reinit pass
            // ignoreValidation as true.
            ChipcardStatus status = m_latestChipcardStatus;
            if (status != ChipcardStatus.Ok)
            {
                cause = Properties.Resources.ChipCardNotReadyForWrite;
                return false;
            }
            if (this.m_bOvenDoorOpen)
            {
                cause = Properties.Resources.Door_is_open;
                return false;
            }
            if(ignoreValidation == false && this.m_bValidChipCardInformation)
            {
                cause = Properties.Resources.ChipcardValidInformation;
                return false;
            }
            
            return true;
        }


        void m_prop_cardState_ValueUpdated(object sender, ValueUpdatedEventArgs args)
        {
            ValueUpdatedEventArgsInt realArgs = args as ValueUpdatedEventArgsInt;
            // Only unsolicited changes to an enum value while connected are handled; replies to
            // requests and undefined values are ignored.
            if (m_bConnected && realArgs != null && realArgs.Unsolicited &&
                Enum.IsDefined(typeof(ChipcardStatus), realArgs.NewValue))
            {
                try
                {
                    ChipcardStatus currentCardStatus = (ChipcardStatus)realArgs.NewValue;

                    // Leaving Ok always invalidates the info. Only NoChip also audits the removal
                    // and clears displayed data, so Busy or Error keep the old values shown but
                    // marked invalid.
                    if (currentCardStatus != ChipcardStatus.Ok && m_latestChipcardStatus == ChipcardStatus.Ok)
                    {
                        if (currentCardStatus == ChipcardStatus.NoChip)
                        {
                            m_DDKDevice.AuditMessage(AuditLevel.Message, Properties.Resources.ChipCardRemoved);
                            ClearChipcardProperties();
                        }
                        m_bValidChipCardInformation = false;
                    }
                    else if (currentCardStatus == ChipcardStatus.Ok && m_latestChipcardStatus != ChipcardStatus.Ok)
                    {
                        if (m_latestChipcardStatus == ChipcardStatus.NoChip)
                        {
                            m_DDKDevice.AuditMessage(AuditLevel.Message, Properties.Resources.ChipCardInserted);
                            m_prop_ActiveColumn.Update(0);
                        }
                        if (m_bOvenDoorOpen == false)
                        { /* we need to read the chipcard */
                            ThreadPool.QueueUserWorkItem(new WaitCallback(UpdateChipcardInformationThreadFunc), null);
                        }
                    }
                    // Stored after handling so that the next change is compared with this one.
                    m_latestChipcardStatus = currentCardStatus;
                }
                catch
                {
                    // On an exception the info is invalidated and m_latestChipcardStatus keeps its
                    // old value.
                    m_bValidChipCardInformation = false;
                }
            }
        }

        /// <summary>
        /// depening on overidden CanSync rules a column meta property may be synchronized
        /// from ddk layer to driver layer and to the pump (current version of chip card + crc).
        /// </summary>
        /// <param name="force">If set, the card is written without checking whether it may be written.</param>
        private bool SetChipcardInfo(ChipCardStructID id, ChipCardStructVersion version, bool force)
        {
            // Stays false on refusal, on an exception and on a failed write.
            bool writeSucceeded = false;
            try
            {
                // Enter sits inside the try with Exit in finally, so every return path releases
                // the lock, including the early return on refusal.
                Monitor.Enter(m_cbWaitObject);

                String cause;
                if (force == false)
                {
                    // force skips this check. m_bHaveIssuedWriteError limits refusals to one audit
                    // message until the next background update or Disconnect clears it.
                    if (OnCanSyncChipcardInfo(id, version, out cause) == false)
                    {
                        if (m_bHaveIssuedWriteError == false)
                        {
                            m_bHaveIssuedWriteError = true;
                            m_DDKDevice.AuditMessage(AuditLevel.Error, String.Format(Properties.Resources.Err_Pf_Cannot_Write_Read_ChipcardInfo_F, cause));
                        }
                        return writeSucceeded;
                    }
                }

                // A Version1 write to a Version0 card throws; the catch below logs it and returns
                // false.
                if (version == ChipCardStructVersion.Version1 && m_cardVersion == ChipCardStructVersion.Version0)
                {
                    throw new Exception("chipcard version upgrade not supported yet!");
                }
                // Each structure is serialized into m_DataSend from index 3. Secondary and SysInfo
                // get the card version first, as they do before parsing on read. An id not listed
                // leaves m_DataSend with its previous content.
                switch (id)
                {
                    case ChipCardStructID.ChipID:
                        m_chipID.ToByteArray(m_DataSend, 3);
                        break;
                    case ChipCardStructID.Primary:
                        m_primary.ToByteArray(m_DataSend, 3);
                        break;
                    case ChipCardStructID.Secondary:
                        m_secondary1.SendVersion = m_cardVersion;
                        m_secondary1.ToByteArray(m_DataSend, 3);
                        break;
                    case ChipCardStructID.SysInfo:
                        m_system1.SendVersion = m_cardVersion;
                        m_system1.ToByteArray(m_DataSend, 3);
                        break;
                    case ChipCardStructID.CustomInfo:
                        m_custom.ToByteArray(m_DataSend, 3);
                        break;
                }
                // Offsets and lengths come from m_cardVersion; the version argument only feeds the
                // upgrade check and OnCanSyncChipcardInfo.
                writeSucceeded = TaskWriteChipInformation(id, m_cardVersion);

                StringBuilder debugSB = new StringBuilder();
                // Compares the whole read and send buffers byte by byte and logs any differing
                // positions; the log entry is written even when nothing differs.
                for (int i = 0; i < m_DataRead.Length; i++)
                {
                    if (m_DataRead[i] != m_DataSend[i])
                    {
                        debugSB.AppendFormat("Read_Send differs: {0:d}\t {1:d}\t {2:d}\n", i, m_DataRead[i], m_DataSend[i]);
                    }
                }
                m_Driver.DumpWithTime(debugSB.ToString());
            }
            catch (Exception e)
            {
                m_Driver.DumpWithTime("Exception during 'SetChipcardInfo' call:\n {0:s}\n\n{1:s}", e.Message, e.StackTrace);
                writeSucceeded = false;
            }
            finally
            {
                Monitor.Exit(m_cbWaitObject);
            }
            return writeSucceeded;
        }

        #region more low-level functionality to handle chip card iinteraction at low level data field level
        /// <summary>
        /// task to write info into both copies on the chipcard column
        /// </summary>
        /// <returns></returns>
        private bool TaskWriteChipInformation(ChipCardStructID id, ChipCardStructVersion version)
        {
            // Both values depend on the block id and the card version.
            uint offset = ChipCardConstants.GetOffset(id, version);
            uint length = ChipCardConstants.GetLength(id, version);
            // The second copy at offset + 1024 is written from the same buffer, and only if the
            // first write succeeded; a failed first write leaves the second copy unchanged.
            ChipCardResult result = m_chipCardReader.WriteBlock(offset, m_DataSend, length);
            if (result == ChipCardResult.Ok)
            {
                ChipCardResult secondResult = m_chipCardReader.WriteBlock(offset + (uint)c_chipinfo_max_size, m_DataSend, length);
                if (secondResult == ChipCardResult.Ok)
                {
                    return true;
                }
                else
                {
                    // In this branch result is Ok, so the error reported is secondResult.
                    InterpretChipCardError(CRCDirection.Write, id, (result != ChipCardResult.Ok) ? result : secondResult);
                    return false;
                }
            }
            else
            {
                InterpretChipCardError(CRCDirection.Write, id, result);
                return false;
            }
        }

        /// <summary>
        /// this task overwrites the chip card content with the value 0xFF
        /// </summary>
        private void TaskReinitChipCard()
        {
            // With c_chip_max_size 2048 the end is 2048 − 25 = 2023: seven chunks of 255 bytes
            // reach 1785, one chunk of 238 reaches 2023, then length 0 ends the loop. The last 25
            // bytes are not written.
            int offset = 0;
            int length = 255;
            bool finished = false;
            m_DDKDevice.AuditMessage(AuditLevel.Service, "Start erasing chip card content ...");
            byte[] invertedFF_Max_Array_Of_Bytes = new byte[255];
            for (int i = 0; i < 255; i++)
            {
                invertedFF_Max_Array_Of_Bytes[i] = 0xFF;
            }
            do
            {
                // Each pass uses the remaining room, capped at 255, the size of the fill buffer.
                length = c_chip_max_size - 25 - offset;
                if (length > 255)
                {
                    length = 255;
                }
                if (length > 0)
                {
                    m_chipCardReader.WriteBlock((uint)offset, invertedFF_Max_Array_Of_Bytes, (uint)length);
                    offset += length;
                }
                else
                {
                    finished = true;
                }
            }
            while (!finished);
            m_DDKDevice.AuditMessage(AuditLevel.Service, "... done!");
        }
        #endregion
        #endregion
    }
    #endregion

    #region task execution: chipcard interaction
    internal partial class Pump4000_ModuleColumn : IPump4000_Module
    {
        /// <summary>
        /// runs a check whether the information on the primary and secondary side is synchronized
        /// this method will issue warnings and handle the sync, and set all other states.
        /// </summary>
        private void UpdateChipcardInformationThreadFunc(Object dummy)
        {
            // The lock keeps this read apart from Connect's read and from writes; the write error
            // flag is re-armed after every full read.
            lock (m_cbWaitObject)
            {
                m_bValidChipCardInformation = TaskUpdateAllChipcardInformation();
                m_bHaveIssuedWriteError = false;
            }
        }

        /// <summary>
        /// this method updates the complete chipcard information
        /// </summary>
        private bool TaskUpdateAllChipcardInformation()
        {
            // ChipID is read first because its version selects offsets and lengths for the other
            // blocks. An invalid version returns false at once without reading them. A failed
            // ChipID read does not stop them; they use m_chipID.ChipVersion as it stands.
            bool result = true;
            
            if (TaskUpdateChipcardInformation(ChipCardStructID.ChipID, ChipCardStructVersion.Version0, false))
            {
                // Content starts at index 3, the same position SetChipcardInfo serializes to.
                m_chipID.SetContent(m_DataRead, 3);
                m_cardVersion = m_chipID.ChipVersion;
                if (m_chipID.IsValidVersion == false)
                {
                    if (m_chipID.ChipVersion == ChipCardStructVersion.VersionFlowSplitter)
                    {
                        m_DDKDevice.AuditMessage(AuditLevel.Error, Properties.Resources.ChipCard_Error_FlowSplitterVersion);
                    }
                    else
                    {
                        String error = String.Format(Properties.Resources.ChipCard_Error_UnknownVersion_F, m_chipID.ChipFormatVersion);
                        m_DDKDevice.AuditMessage(AuditLevel.Error, error);
                    }
                    return false; //this is the case if the chipcard wants to upgrade ore larger version
                }
            }
            else
            {
                result = false;
            }

            // Each remaining block is read on its own; a failed one leaves its structure unchanged
            // and makes the overall result false, which marks the card info invalid.
            if (TaskUpdateChipcardInformation(ChipCardStructID.Primary, m_chipID.ChipVersion, false))
            {
                m_primary.SetContent(m_DataRead, 3);
            }
            else
            {
                result = false;
            }

            if (TaskUpdateChipcardInformation(ChipCardStructID.Secondary, m_chipID.ChipVersion, false))
            {
                // SendVersion is set to the card version before parsing, as SetChipcardInfo does
                // before serializing.
                m_secondary1.SendVersion = m_cardVersion;
                m_secondary1.SetContent(m_DataRead, 3);
            }
            else
            {
                result = false;
            }

            if (TaskUpdateChipcardInformation(ChipCardStructID.SysInfo, m_chipID.ChipVersion, false))
            {
                m_system1.SendVersion = m_cardVersion;
                m_system1.SetContent(m_DataRead, 3);
            }
            else
            {
                result = false;
            }

            if (TaskUpdateChipcardInformation(ChipCardStructID.CustomInfo, m_chipID.ChipVersion, false))
            {
                m_custom.SetContent(m_DataRead, 3);
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// this task reads both copies of the given chip card section and restores an inconsistent copy.
        /// </summary>
        private bool TaskUpdateChipcardInformation(ChipCardStructID id, ChipCardStructVersion version, bool secondTry)
        {
            // The first copy goes into m_DataRead and the second, at offset + 1024, into a local
            // buffer of the same size.
            uint offset = ChipCardConstants.GetOffset(id, version);
            uint length = ChipCardConstants.GetLength(id, version);

            byte count1 = 0;
            byte count2 = 0;

            byte[] leftBlock2049 = new byte[c_chip_max_size + 1];
            ChipCardResult firstReadSuccess = m_chipCardReader.ReadBlock(offset, m_DataRead, length);
            ChipCardResult secondReadSuccess = m_chipCardReader.ReadBlock(offset + (uint)c_chipinfo_max_size, leftBlock2049, length);

            bool writeFirst = false;
            bool writeSecond = false;

            // When both copies are empty on the first try, a ChipID block triggers a warning and a
            // format with default data, and any block is then read once more with secondTry set.
            // The retry's result is audited as init success or failure. When both are still empty
            // on the second try, the first result is reported.
            if (firstReadSuccess == ChipCardResult.Empty && secondReadSuccess == ChipCardResult.Empty)
            {
                if (secondTry == false)
                {
                    if (id == ChipCardStructID.ChipID)
                    {
                        m_DDKDevice.AuditMessage(AuditLevel.Warning, Properties.Resources.ChipCardNotInitialized);
                        FormatChipCard();
                    }
                    bool result = TaskUpdateChipcardInformation(id, version, true);
                    if (result)
                    {
                        m_DDKDevice.AuditMessage(AuditLevel.Warning, Properties.Resources.ChipCardInitializeSuccess);
                    }
                    else
                    {
                        m_DDKDevice.AuditMessage(AuditLevel.Error, Properties.Resources.ChipCardInitializeError);
                    }
                    return result;
                }
                InterpretChipCardError(CRCDirection.Read, id, firstReadSuccess); // output the error
                return false;
            }
            else
            {
                // Both failed without both being empty, so no copy is usable and nothing is
                // repaired.
                if (firstReadSuccess != ChipCardResult.Ok && secondReadSuccess != ChipCardResult.Ok)
                {
                    InterpretChipCardError(CRCDirection.Read, id, firstReadSuccess);
                    return false;
                }
                else
                {
                    // Exactly one copy failed and is rebuilt from the other; a failed first copy
                    // is handled before the second is looked at.
                    if (firstReadSuccess != ChipCardResult.Ok)
                    {
                        InterpretChipCardError(CRCDirection.Read, id, firstReadSuccess);
                        writeFirst = true;
                    }
                    else if (secondReadSuccess != ChipCardResult.Ok)
                    {
                        InterpretChipCardError(CRCDirection.Read, id, secondReadSuccess);
                        writeSecond = true;
                    }
                    else //ok both could be read
                    {
                        // Byte 0 acts as a two-bit write counter. With count1 3 and count2 0,
                        // FirstIsNewerThanSecond(3, 0) is false, so the first copy is overwritten
                        // with the second. With count1 1 and count2 0 the first is newer, so the
                        // second is overwritten.
                        if (m_DataRead[0] != leftBlock2049[0])
                        {//check for inconsistency
                            count1 = m_DataRead[0];
                            count2 = leftBlock2049[0];
                            writeFirst = (FirstIsNewerThanSecond(count1, count2) == false);
                            writeSecond = !(writeFirst);
                        }
                        else
                        {//backup test (should be redundant...)
                            // The counters match, so the first length bytes are compared. Any
                            // difference logs the positions and lets the second copy win.
                            bool mismatch = false;
                            StringBuilder debugSB = new StringBuilder();
                            debugSB.AppendFormat("\nStart {0:d}\n", offset);
                            for (uint i = 0; i < length; i++)
                            {
                                if (m_DataRead[i] != leftBlock2049[i])
                                {
                                    mismatch = true;
                                    debugSB.AppendFormat("Found read difference: {0:d}\t {1:d}\t {2:d}\n", i, (int)(m_DataRead[i]), (int)(leftBlock2049[i]));
                                }
                            }
                            if (mismatch)
                            {
                                m_Driver.DumpWithTime(debugSB.ToString());
                                writeFirst = true;
                            }
                        }
                    }
                }
            }

            if (writeFirst) //check if we need to write the root block first
            {
                // Copying the second copy into m_DataRead makes both the rewritten first copy and
                // the data the caller parses equal to it.
                leftBlock2049.CopyTo(m_DataRead, 0);
                ChipCardResult writeResult = m_chipCardReader.WriteBlock(offset, m_DataRead, length);
                if (writeResult != ChipCardResult.Ok)
                {
                    InterpretChipCardError(CRCDirection.Repair, id, writeResult);
                    DDKDevice.AuditMessage(AuditLevel.Abort, Properties.Resources.ChipCardRestoreError);
                    return false;
                }
                else
                {
                    DDKDevice.AuditMessage(AuditLevel.Message, Properties.Resources.ChipCardRestoreSucceeded);
                }
            }
            else if (writeSecond) //else: check if we need to rewrite the backup block
            {
                // The first copy is copied into the local buffer and written to the second
                // location; m_DataRead keeps the content the caller parses.
                m_DataRead.CopyTo(leftBlock2049, 0);
                ChipCardResult writeResult = m_chipCardReader.WriteBlock(offset + c_chipinfo_max_size, leftBlock2049, length);
                if (writeResult != ChipCardResult.Ok)
                {
                    InterpretChipCardError(CRCDirection.RepairReference, id, writeResult);
                    DDKDevice.AuditMessage(AuditLevel.Abort, Properties.Resources.ChipCardRestoreError);
                    return false;
                }
                else
                {
                    DDKDevice.AuditMessage(AuditLevel.Message, Properties.Resources.ChipCardRestoreSucceeded);
                }
            }
            // True also after a successful repair, with m_DataRead holding the surviving content.
            return true; //all read operations were successful
        }

        private void InterpretChipCardError(CRCDirection mode, ChipCardStructID id, ChipCardResult result)
        {
            String error = String.Empty;
            String causeResult = String.Empty;
            // Results not listed, Empty among them, fall through to the unknown cause text.
            switch (result)
            {
                case ChipCardResult.IllegalParam:
                    causeResult = Properties.Resources.ChipCardRead_Err_IllegalParam;
                    break;
                case ChipCardResult.NotConnected:
                    causeResult = Properties.Resources.ChipCardRead_Err_NotConnected;
                    break;
                case ChipCardResult.ReadWriteError:
                    causeResult = Properties.Resources.ChipCardRead_Err_ReadError;
                    break;
                case ChipCardResult.Timeout:
                    causeResult = Properties.Resources.ChipCardRead_Err_ReadTimeout;
                    break;
                case ChipCardResult.WrongCRC:
                    causeResult = Properties.Resources.ChipCardRead_Err_WrongCRC;
                    break;
                default:
                    causeResult = Properties.Resources.ChipCardRead_Err_Unknown;
                    break;
            }
            // The message combines the direction (read, write or repair), the block id and the
            // cause.
            error = String.Format(Properties.Resources.ChipCardCommunicationError, mode.ToString(), id.ToString(), causeResult);
            m_DDKDevice.AuditMessage(AuditLevel.Error, error);
        }

        /// <summary>
        /// Used in Connect and when the card is removed, so stale values are not displayed.
        /// </summary>
        private void ClearChipcardProperties()
        {
            if (m_chipCardInfo != null)
            {
                foreach (IChipCardInfo info in m_chipCardInfo)
                {
                    if (info != null)
                    {
                        info.ClearData();
                    }
                }
            }
        }
        /// <summary>
        /// This method initializes all chipcard information to default data, then updates all pump information.
        /// </summary>
        private void FormatChipCard()
        {
            // Every structure first loads its defaults. The forced writes then go in queue order
            // and stop at the first failure, leaving later blocks unwritten. Forcing skips
            // OnCanSyncChipcardInfo, so formatting works while the info is invalid.
            if (m_chipCardInfo != null)
            {
                foreach (IChipCardInfo info in m_chipCardInfo)
                {
                    if (info != null)
                    {
                        info.InitData(true);
                    }
                }
            }

            if (!SetChipcardInfo(ChipCardStructID.ChipID, ChipCardStructVersion.Version0, true)) return;
            if (!SetChipcardInfo(ChipCardStructID.Primary, ChipCardStructVersion.Version0, true)) return;
            if (!SetChipcardInfo(ChipCardStructID.Secondary, ChipCardStructVersion.Version0, true)) return;
            if (!SetChipcardInfo(ChipCardStructID.SysInfo, ChipCardStructVersion.Version0, true)) return;
            if (!SetChipcardInfo(ChipCardStructID.CustomInfo, ChipCardStructVersion.Version0, true)) return;
        }

        private void m_prop_ActiveColumn_OnSetProperty(SetPropertyEventArgs args)
        {
            // Non-integer args and null values are ignored. Resetting m_lastPressureRecorded to 0
            // lets the next pressure above the maximum warn again.
            SetIntPropertyEventArgs realArgs = args as SetIntPropertyEventArgs;
            if (realArgs != null)
            {
                if (realArgs.NewValue != null)
                {
                    m_prop_ActiveColumn.Update(realArgs.NewValue);
                    m_lastPressureRecorded = 0;
                 }
            }
        }

        /// <summary>
        /// this callback gets called by an external flow meter device. It gives the 
        /// current pressure to be written to the chipcard.
        /// 
        /// it also checks for the response: if there is a "max_pressue" defined on the chipcard, and the pressure
        /// rises above it, a warning is issued.
        /// </summary>
        internal void CallbackExternalPressure(RequestPropertyValueArgs args)
        {
            double newPressure = 0;
            // The reply must be found and have a value and a unit, and the value must parse;
            // otherwise nothing changes, not even the pressure history.
            if (args != null && args.Found && !String.IsNullOrEmpty(args.Value) && !String.IsNullOrEmpty(args.Unit) &&
                Double.TryParse(args.Value, out newPressure))
            {
                UnitConversion unitConvert = new UnitConversion();
                UnitConversion.PhysUnitEnum fromUnit = unitConvert.PhysUnitFindName(args.Unit);
                //conversion to PA
                newPressure = unitConvert.PhysUnitConvert(fromUnit, UnitConversion.PhysUnitEnum.PA, Double.Parse(args.Value, CultureInfo.InvariantCulture));
                // The value, converted to Pa, is stored via NewPressureValue whether or not the
                // column is active.
                m_system1.NewPressureValue(newPressure);

                // Warnings need an active column, valid card info and a maximum pressure above
                // zero.
                if (IsActiveColumn && m_bValidChipCardInformation && m_secondary1.MaxPressure > 0)
                {
                    if (newPressure > m_secondary1.MaxPressure)
                    {
                        // Warns only when crossing from at or below the maximum to above it. With
                        // a maximum of 5e6 Pa, a previous 4.9e6 and a new 5.1e6 give a warning; a
                        // following 5.2e6 does not. A null history, before any reading, suppresses
                        // it.
                        if (m_lastPressureRecorded != null && m_lastPressureRecorded <= m_secondary1.MaxPressure)
                        { //issue warning
                            // The limit is shown in the unit of the pressure module, converted
                            // back from Pa.
                            UnitConversion.PhysUnitEnum usedUnit = unitConvert.PhysUnitFindName(m_Driver.Main.NanoFlowHandlerModule.PressureModule.PressureUnit);
                            double pressure = unitConvert.PhysUnitConvert(UnitConversion.PhysUnitEnum.PA, usedUnit,
                                m_secondary1.MaxPressure);
                            String warning = String.Format(Properties.Resources.Warn_Col_Pressure_Exceeded, 
                                pressure, m_Driver.Main.NanoFlowHandlerModule.PressureModule.PressureUnit,
                                m_system1.FlowDeviceName);
                            m_DDKDevice.AuditMessage(AuditLevel.Warning, warning);
                        }
                    }
                }
                // Every accepted reading becomes the reference for the next crossing check.
                m_lastPressureRecorded = newPressure;
            }
        }

        internal void CallbackExternalProperties(RequestPropertyValueArgs args)
        {
            //nothing to do here...
        }

        /// <summary>
        /// Null until the first accepted reading; setting ActiveColumn resets it to 0.
        /// </summary>
        private double? m_lastPressureRecorded = null;

        private void m_DDKDevice_OnBroadcast(BroadcastEventArgs args)
        {
            // Injections are counted only on a connected, active column.
            if (m_bConnected == true && IsActiveColumn && args.Broadcast == Broadcast.InjectionEvent && m_system1 != null)
            {
                m_system1.NewInjectionOccurred();
            }
        }

        #region column info CCs: store content of chipcard to event log
        void storeCmd_OnCommand(CommandEventArgs args)
        {
            // Requests 16 bytes at offsets 0, 16 and so on up to 2016, the last offset below 2024.
            // The handler polls every 10 ms until the callback answers, so the calling thread is
            // blocked for the whole dump. A request looks like "Oven.ColID.A.get=32,16".
            m_DDKDevice.AuditMessage(AuditLevel.Service, "Start dumping chip card content ...");
            m_sbDumpChipCard = new StringBuilder();
            m_dumpChipCardWriteIdx = 0;
            m_bReadyForNextRead = true;
            m_bAbortDump = false;
            for (int offset = 0; offset < 2024; offset += 16)
            {
                if (m_bAbortDump)
                {
                    break;
                }
                String request = String.Format("{0:s}get={1:d},16", m_InternalColumnName, offset);
                m_MainDevice.TaskSend(new Pump4000ComPackage(request, new Pump4000CommCallback(storeCmd_OnCommandCallback)));
                // Cleared after sending; the callback sets it again to release the polling loop.
                m_bReadyForNextRead = false;
                while (m_bReadyForNextRead == false)
                {
                    System.Threading.Thread.Sleep(10);
                }
            }
            m_DDKDevice.AuditMessage(AuditLevel.Service, "... done!");
        }

        private void storeCmd_OnCommandCallback(Pump4000ComPackage cmd)
        {
            if (cmd.Result == ECommunicationResults.RESULT_OK)
            {
                // Element 0 is the reported start index; the remaining values are appended
                // comma-separated, with a line break after every 16th value.
                String[] response = Pump4000Utilities.GetStringParametersFromResponse(cmd.Response);
                for (int i = 1; i < response.Length; i++)
                {
                    m_dumpChipCardWriteIdx++;
                    m_sbDumpChipCard.Append(response[i]);
                    m_sbDumpChipCard.Append(",");
                    if (m_dumpChipCardWriteIdx % 16 == 0)
                    {
                        m_sbDumpChipCard.Append("\n");
                    }
                }
                m_bReadyForNextRead = true;

                // Once the reported start index reaches 2008, the collected dump is written to
                // Trace between separator lines.
                int lastIdx = int.Parse(response[0]);
                if (lastIdx >= 2008)
                {
                    Trace.Write("--------------------------------------------------------------------\n");
                    Trace.Write(m_sbDumpChipCard.ToString());
                    Trace.Write("--------------------------------------------------------------------\n");
                }
            }
            else if (cmd.Result != ECommunicationResults.RESULT_TIMEOUT)
            {
                // A timeout neither aborts nor adds data, so the loop moves on to the next offset;
                // any other failure stops the remaining requests.
                m_DDKDevice.AuditMessage(AuditLevel.Abort, "Dumping Chip card failed");
                m_bAbortDump = true;
            }  
            // Set on every path so the polling loop never waits forever after a callback.
            m_bReadyForNextRead = true;
        }

        void reinitChipcardCmd_OnCommand(CommandEventArgs args)
        {
            // Reinit uses the same check as Erase, with the validation check ignored.
            if (CheckMayFormatChipCard(true))
            {
                TaskReinitChipCard();
            }
        }

        #endregion

        #region member fields
        /// <summary>
        /// Last known card status, updated only in Connect, Disconnect and the unsolicited
        /// CardState handler; the sync and format checks use it instead of the live property.
        /// </summary>
        private ChipcardStatus m_latestChipcardStatus = ChipcardStatus.Unknown;
        /// <summary>
        /// True only after a complete successful read; cleared when the card leaves Ok, on handler
        /// exceptions and on Disconnect.
        /// </summary>
        private bool m_bValidChipCardInformation = false;
        /// <summary>
        /// Ensures only one refused-write error is audited per update cycle.
        /// </summary>
        private bool m_bHaveIssuedWriteError = false;

        /// <summary>
        /// The constructor and Disconnect set this to int.MinValue so the next reading always
        /// counts as changed.
        /// </summary>
        private int? m_currentTemperature = null;
        private bool m_issueTemperatureWarning = true;

        private bool m_bConnected = false;

        /// <summary>
        /// Dump state shared between the dump command and its callback, which run on different
        /// threads.
        /// </summary>
        private StringBuilder m_sbDumpChipCard = null;
        private bool m_bAbortDump = false;
        private int m_dumpChipCardWriteIdx = 0;
        private bool m_bReadyForNextRead = true;
        #endregion
    }
#endregion
}
