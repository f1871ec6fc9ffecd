/*
 * Exposes a two-channel analog output to the symbol table and turns firmware responses into
 * property values and audit messages. DoInit must run first, because it creates every property,
 * command and queue used here. For channels A and B (firmware index 0 and 1) it creates offset,
 * resolution and range properties, plus an availability property and three service commands. The
 * negated DAC-board check is passed along when each channel property is attached, and the commands
 * are excluded from the symbol table when that check fails. Range replies go to one shared handler
 * that refreshes both channels, while availability replies only produce audit messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CmHelpers;
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.VWD.Properties;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.VWD.Modules
{
    internal class ModuleAnalogOut : Module
    {
        #region Fields

        /// <summary>
        /// Holds the availability code reported by the firmware; its response handler only writes
        /// audit messages based on it.
        /// </summary>
        private VwdPropertyInt m_prop_AnalogOut_Available;
        /// <summary>
        /// The A fields configure output channel index 0 and the B fields index 1; each pair is
        /// attached under the same symbol name with a different index.
        /// </summary>
        private VwdPropertyInt m_prop_AnalogOut_OffsetA;
        private VwdPropertyInt m_prop_AnalogOut_OffsetB;
        private VwdPropertyInt m_prop_AnalogOut_RangeA;
        private VwdPropertyInt m_prop_AnalogOut_RangeB;
        private VwdPropertyInt m_prop_AnalogOut_ResolutionA;
        private VwdPropertyInt m_prop_AnalogOut_ResolutionB;
        /// <summary>
        /// Service-level commands whose handlers each forward one fixed task name to the main
        /// device.
        /// </summary>
        private ICommand m_cmd_AnalogOut_Reset;
        private ICommand m_cmd_AnalogOut_Calibrate;
        private ICommand m_cmd_AnalogOut_AutoRange;

        #endregion

        #region Constructor, Destructor

        public ModuleAnalogOut()
        {
        }

        public ModuleAnalogOut(MainDevice mainDevice)
        {
            m_MainDevice = mainDevice;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reading this before DoInit throws, because the backing field is still null.
        /// </summary>
        internal IIntProperty AnalogOutAvailable => m_prop_AnalogOut_Available.Property;

        /// <summary>
        /// True when channel A's range property is included in the symbol table; channel B is not
        /// consulted, and reading this before DoInit throws.
        /// </summary>
        internal bool IsAnalogOutBoardConfigured => !m_prop_AnalogOut_RangeA.Property.ExcludeFromSymbolTable;

        #endregion

        #region Methods

        /// <summary>
        /// Replaces both queues with new empty ones, so calling this again drops anything queued
        /// earlier; unit names come from a fresh UnitConversion.
        /// </summary>
        protected override void DoInit(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            m_DriverInfo = driverInfo as IVWDDriverInfo;
            m_CommLink = commLink;
            m_Owner = owner;
            m_ModuleQueue = new Queue<IVanquish_Module>();
            m_ParameterQueue = new Queue<IVanquish_Property>();
            UnitConversion unitConversion = new UnitConversion();

            // Offset
            m_prop_AnalogOut_OffsetA = new VwdPropertyInt(DDK, DDKMainDevice, "Analog1_Offset",
                Resources.hidAnalog1_Offset, AuditLevel.Advanced, 0, 100,
                unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.Default));
            // Offset accepts 0 to 100 in the default unit; channel A uses index 0 of the symbol.
            AttachSymbolToPropertyQueue(m_prop_AnalogOut_OffsetA, "AnalogOut.Offset", 0, false, !Cfg.IsDACBoardConfigured());

            m_prop_AnalogOut_OffsetB = new VwdPropertyInt(DDK, DDKMainDevice, "Analog2_Offset",
                Resources.hidAnalog2_Offset, AuditLevel.Advanced, 0, 100,
                unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.Default));
            // Channel B uses index 1 of the same symbol, and only the B entries pass the two extra
            // arguments.
            AttachSymbolToPropertyQueue(m_prop_AnalogOut_OffsetB, "AnalogOut.Offset", 1, false,
                !Cfg.IsDACBoardConfigured(), 1, true);

            // Resolution
            m_prop_AnalogOut_ResolutionA = new VwdPropertyInt(DDK, DDKMainDevice, "Analog1_Resolution",
                Resources.hidAnalog1_Resolution, AuditLevel.Advanced,
                100,
                10000000,
                unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.Microvolts));
            // Resolution ranges from 100 to 10,000,000 microvolts, that is from 0.1 mV to 10 V.
            AttachSymbolToPropertyQueue(m_prop_AnalogOut_ResolutionA, "AnalogOut.Resolution", 0, false,
                !Cfg.IsDACBoardConfigured());

            m_prop_AnalogOut_ResolutionB = new VwdPropertyInt(DDK, DDKMainDevice, "Analog2_Resolution",
                Resources.hidAnalog2_Resolution, AuditLevel.Advanced,
                100,
                10000000,
                unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.Microvolts));
            AttachSymbolToPropertyQueue(m_prop_AnalogOut_ResolutionB, "AnalogOut.Resolution", 1, false,
                !Cfg.IsDACBoardConfigured(), 1, true);

            // Range
            m_prop_AnalogOut_RangeA = new VwdPropertyInt(DDK, DDKMainDevice, "Analog1_Range",
                Resources.hidAnalog1_Range, AuditLevel.Expert, -1,
                1);
            // A '*' reply is represented as -1, which the named values below label Off.
            m_prop_AnalogOut_RangeA.ReplaceValueByAsterix(-1);
            m_prop_AnalogOut_RangeA.Property.DataType.AddNamedValue("Off", -1);
            m_prop_AnalogOut_RangeA.Property.DataType.AddNamedValue("1V", 0);
            m_prop_AnalogOut_RangeA.Property.DataType.AddNamedValue("10V", 1);
            // Restricts the type to the named values -1 (Off), 0 (1V) and 1 (10V).
            m_prop_AnalogOut_RangeA.Property.DataType.NamedValuesOnly = true;
            // Both channels register the same handler, which refreshes A and B together from each
            // response.
            m_prop_AnalogOut_RangeA.ValueResponseHandler += PropAnalogOutRangeOnValueResponseHandler;
            AttachSymbolToPropertyQueue(m_prop_AnalogOut_RangeA, "AnalogOut.Range", 0, false,
                !Cfg.IsDACBoardConfigured());

            m_prop_AnalogOut_RangeB = new VwdPropertyInt(DDK, DDKMainDevice, "Analog2_Range",
                Resources.hidAnalog2_Range, AuditLevel.Expert, -1,
                1);
            m_prop_AnalogOut_RangeB.ReplaceValueByAsterix(-1);
            m_prop_AnalogOut_RangeB.Property.DataType.AddNamedValue("Off", -1);
            m_prop_AnalogOut_RangeB.Property.DataType.AddNamedValue("1V", 0);
            m_prop_AnalogOut_RangeB.Property.DataType.AddNamedValue("10V", 1);
            m_prop_AnalogOut_RangeB.Property.DataType.NamedValuesOnly = true;
            m_prop_AnalogOut_RangeB.ValueResponseHandler += PropAnalogOutRangeOnValueResponseHandler;
            AttachSymbolToPropertyQueue(m_prop_AnalogOut_RangeB, "AnalogOut.Range", 1, false,
                !Cfg.IsDACBoardConfigured(), 1, true);
            
            // Available
            m_prop_AnalogOut_Available = new VwdPropertyInt(DDK, DDKMainDevice, "AnalogOut_Available", string.Empty,
                AuditLevel.Service, 0, 1, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.Microvolts));
            // Unlike the channel properties, availability is attached with index -1 and fixed
            // flags, so it is attached the same way whether or not a DAC board is configured.
            AttachSymbolToPropertyQueue(m_prop_AnalogOut_Available, "AnalogOut.Available", -1, true, true);
            m_prop_AnalogOut_Available.ValueResponseHandler += PropAnalogOutAvailableOnValueResponseHandler;

            // Reset
            m_cmd_AnalogOut_Reset = DDKDevice.CreateCommand("AnalogOut_Reset", Resources.hidAnalogOutReset);
            m_cmd_AnalogOut_Reset.AuditLevel = AuditLevel.Service;
            m_cmd_AnalogOut_Reset.OnCommand += OnAnalogOutReset;
            // The command is hidden from the symbol table when the configuration has no DAC board;
            // the calibrate and auto-range commands below follow the same rule.
            m_cmd_AnalogOut_Reset.ExcludeFromSymbolTable = !Cfg.IsDACBoardConfigured();

            // Calibrate
            m_cmd_AnalogOut_Calibrate =
                DDKDevice.CreateCommand("AnalogOut_Calibrate", Resources.hidAnalogOutCalibrate);
            m_cmd_AnalogOut_Calibrate.AuditLevel = AuditLevel.Service;
            m_cmd_AnalogOut_Calibrate.OnCommand += OnAnalogOutCalibrate;
            m_cmd_AnalogOut_Calibrate.ExcludeFromSymbolTable = !Cfg.IsDACBoardConfigured();

            // AutoRange
            m_cmd_AnalogOut_AutoRange =
                DDKDevice.CreateCommand("AnalogOut_AutoRange", Resources.hidAnalogOutAutoRange);
            m_cmd_AnalogOut_AutoRange.AuditLevel = AuditLevel.Service;
            m_cmd_AnalogOut_AutoRange.OnCommand += OnAnalogOutAutoRange;
            m_cmd_AnalogOut_AutoRange.ExcludeFromSymbolTable = !Cfg.IsDACBoardConfigured();
        }
        
        /// <summary>
        /// Compares the firmware's availability code with the configured DAC board and reports the
        /// outcome as audit messages. Example: code "1" with a configured board logs DAC 2
        /// configured, and without one logs DAC 1 not configured. Codes outside "0" to "3" log
        /// nothing.
        /// </summary>
        private void PropAnalogOutAvailableOnValueResponseHandler(VanquishCommPackage cmd)
        {
            var result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);

            if (result == ECommunicationResults.Success)
            {
                var value =
                    VanquishUtilities.GetStringParameterFromResponse(cmd.Response, 0);

                // Empty or '*' replies carry no availability code and are ignored.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                if (value == "*")
                {
                    return;
                }

                switch (value)
                {
                    case "0":
                        // Code 0 produces messages only when a DAC board is configured, and code 3
                        // only when none is.
                        if (m_DriverInfo.Cfg.IsDACBoardConfigured())
                        {
                            m_DriverInfo.DDKMainDevice.AuditMessage(AuditLevel.Information,
                                Resources.Message_DAC_1_configured);
                            m_DriverInfo.DDKMainDevice.AuditMessage(AuditLevel.Information,
                                Resources.Message_DAC_2_configured);
                        }

                        break;
                    case "1":
                        if (m_DriverInfo.Cfg.IsDACBoardConfigured())
                        {
                            m_DriverInfo.DDKMainDevice.AuditMessage(AuditLevel.Information,
                                Resources.Message_DAC_2_configured);
                        }

                        if (!m_DriverInfo.Cfg.IsDACBoardConfigured())
                        {
                            m_DriverInfo.DDKMainDevice.AuditMessage(AuditLevel.Information,
                                Resources.Message_DAC_1_not_configured);
                        }

                        break;
                    case "2":
                        if (m_DriverInfo.Cfg.IsDACBoardConfigured())
                        {
                            m_DriverInfo.DDKMainDevice.AuditMessage(AuditLevel.Information,
                                Resources.Message_DAC_1_configured);
                        }

                        if (!m_DriverInfo.Cfg.IsDACBoardConfigured())
                        {
                            m_DriverInfo.DDKMainDevice.AuditMessage(AuditLevel.Information,
                                Resources.Message_DAC_2_not_configured);
                        }

                        break;
                    case "3":
                        if (!m_DriverInfo.Cfg.IsDACBoardConfigured())
                        {
                            m_DriverInfo.DDKMainDevice.AuditMessage(AuditLevel.Information,
                                Resources.Message_DAC_1_not_configured);
                            m_DriverInfo.DDKMainDevice.AuditMessage(AuditLevel.Information,
                                Resources.Message_DAC_2_not_configured);
                        }
                        break;
                }
            }
            else
            {
                // Failures other than ErrorMessage are dropped without any message.
                if (result == ECommunicationResults.ErrorMessage)
                    ParseErrorMessage.ParseAndWriteMessage(MainDevice, cmd.Response);
            }
        }

        /// <summary>
        /// Whichever channel's reply arrives, both range properties are updated from parameters 0
        /// and 1 of that same response.
        /// </summary>
        private void PropAnalogOutRangeOnValueResponseHandler(VanquishCommPackage cmd)
        {
            var result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);

            if (result == ECommunicationResults.Success)
            {
                UpdateAnalogOutRange(cmd, 0, m_prop_AnalogOut_RangeA);
                UpdateAnalogOutRange(cmd, 1, m_prop_AnalogOut_RangeB);
            }
            else
            {
                if (result == ECommunicationResults.ErrorMessage)
                    ParseErrorMessage.ParseAndWriteMessage(MainDevice, cmd.Response);
            }
        }

        /// <summary>
        /// Maps the parameter at index to the property: '*' becomes -1 (Off), '0' and '1' pass
        /// through, and any other text leaves the property unchanged. The response must hold at
        /// least index + 1 parameters, because the list is indexed directly. Example: parameters
        /// ['1', '*'] set A to 1 (10V) and B to -1 (Off).
        /// </summary>
        private void UpdateAnalogOutRange(VanquishCommPackage cmd, uint index, VwdPropertyInt propertyInt)
        {
            var result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);

            if (result == ECommunicationResults.Success)
            {
                var stringParameters = VanquishUtilities.GetStringParametersFromResponse(cmd.Response);
                var value = stringParameters[(int) index];

                switch (value)
                {
                    case "*":
                        propertyInt.Property.Update(-1);
                        break;
                    case "0":
                        propertyInt.Property.Update(0);
                        break;
                    case "1":
                        propertyInt.Property.Update(1);
                        break;
                }
            }
            else
            {
                if (result == ECommunicationResults.ErrorMessage)
                    ParseErrorMessage.ParseAndWriteMessage(MainDevice, cmd.Response);
            }
        }

        /// <summary>
        /// This handler and the two below ignore their event arguments and forward a fixed task
        /// name to the main device.
        /// </summary>
        private void OnAnalogOutAutoRange(CommandEventArgs args)
        {
            MainDevice.TaskSend("AnalogOut.AutoRange");
        }

        private void OnAnalogOutCalibrate(CommandEventArgs args)
        {
            MainDevice.TaskSend("AnalogOut.Calibrate");
        }

        private void OnAnalogOutReset(CommandEventArgs args)
        {
            MainDevice.TaskSend("AnalogOut.Reset");
        }

        /// <summary>
        /// Returns each distinct InternalSymbolName found in m_ParameterQueue, in queue order; a
        /// name shared by several queued properties is listed once.
        /// </summary>
        internal override ArrayList GetListFWPropertiesMappedToVanquishProperties()
        {
            var list = new ArrayList();
            foreach (var IVanquish_Property in m_ParameterQueue)
                if (!list.Contains(IVanquish_Property.InternalSymbolName))
                    list.Add(IVanquish_Property.InternalSymbolName);
            return list;
        }

        #endregion
    }
}
