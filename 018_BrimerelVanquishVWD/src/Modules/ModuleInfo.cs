/*
 * Builds and maintains the detector's identity, status and flow-cell properties, each bound to a
 * device symbol through the inherited parameter queue. DoInit must run first: it creates every
 * property, seeds some from configuration and wires response and update handlers. Later device
 * responses reach those handlers, which store the parsed values and write audit messages when a
 * status changes. Flow-cell and serial-number updates rebuild an XML fluidics description. The
 * model type is stored so it can be checked against the configured detector variant, and a command
 * starts an on-demand lamp intensity measurement guarded by a busy flag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.VWD.Properties;
using ITypeString = Mivotor.Torrerix.Symbols.ITypeString;
using IStringProperty = Mivotor.Torrerix.Symbols.IStringProperty;
using CmHelpers;
using static CmHelpers.UnitConversion;
using VanquishUtilities = Brimerel.Vanquish.Utils.VanquishUtilities;
using ISymbol = Mivotor.Torrerix.Symbols.ISymbol;

namespace Brimerel.Vanquish.VWD.Modules
{
	/// <summary>
	/// Module for the detector's identity, door, leak, key, lamp-cover and flow-cell information;
	/// every field below stays null until DoInit runs.
	/// </summary>
	internal class ModuleInfo : Module
	{

		#region Parameters 

		/// <summary>
		/// Bit field of key states; each response is compared bit by bit with the stored value to
		/// log presses and releases.
		/// </summary>
		private VwdPropertyInt m_prop_Keys;
        private VwdPropertyInt m_prop_ModelType;
		private VwdPropertyString m_prop_ModelNo;
		private VwdPropertyString m_prop_FirmwareVersion;
		private VwdPropertyString m_prop_ModuleHardwareRevision;
		private VwdPropertyString m_prop_SerialNo;

		/// <summary>
		/// The four flow-cell strings below read positions 0 to 3 of the same "Info.FlowCell"
		/// symbol.
		/// </summary>
		private VwdPropertyString m_prop_SerialNo_Flowcell;
		private VwdPropertyString m_prop_ProductNumber_Flowcell;
		private VwdPropertyString m_prop_Type_Flowcell;
		private VwdPropertyString m_prop_WettedMaterial_Flowcell;

		private VwdPropertyInt m_prop_Leak;
		private VwdPropertyInt m_prop_DoorRight;
		private VwdPropertyInt m_prop_DoorLeft;
		private VwdPropertyInt m_prop_LampCoverStatus;
		/// <summary>
		/// Flow-cell volume in the unit declared when it is created ("nl"); it is used only when
		/// the product number has no fixed entry in GetFlowCellVolumeInMicroLiter.
		/// </summary>
		private VwdPropertyInt m_prop_VolumeFlowCell;

		/// <summary>
		/// XML description of the flow path, rebuilt by UpdateFluidicDescription.
		/// </summary>
		private IStringProperty m_prop_Fluidics;

		private ICommand m_cmd_UpdateLampIntensity;
		#endregion

		#region Methods
		// default constructor
        public ModuleInfo()
		{
		}

        /// <summary>
        /// Keeps the owning main device; UpdateFluidicDescription reads its name.
        /// </summary>
        public ModuleInfo(MainDevice mainDevice)
        {
            m_MainDevice = mainDevice;
        }

        #region Internal Methods
        /// <summary>
        /// Falls back to "Unknown" when the property has not been created yet or holds a null or
        /// empty value.
        /// </summary>
        internal string SerialNumberModule
		{
			get
			{
				if ((m_prop_SerialNo != null &&
					m_prop_SerialNo.Property != null &&
					!String.IsNullOrEmpty(m_prop_SerialNo.Property.Value)))
				{
					return m_prop_SerialNo.Property.Value;
				}
				else
				{
					return "Unknown";
				}
			}
		}

		/// <summary>
		/// Follows the same "Unknown" fallback as SerialNumberModule.
		/// </summary>
		internal string FirmwareVersionModule
		{
			get
			{
				if (m_prop_FirmwareVersion != null &&
					m_prop_FirmwareVersion.Property != null &&
					!String.IsNullOrEmpty(m_prop_FirmwareVersion.Property.Value))
				{
					return m_prop_FirmwareVersion.Property.Value;
				}
				else
				{
					return "Unknown";
				}
			}
		}

		internal ICommand UpdateLampIntensity
		{
			get
			{
				return m_cmd_UpdateLampIntensity;
			}
		}

        internal VwdPropertyString PropertyModelNo
        {
            get
            {
                return m_prop_ModelNo;
            }
        }

        internal VwdPropertyInt PropertyModelType
        {
            get
            {
                return m_prop_ModelType;
            }
        }

        #endregion

		#region Non-Public Methods

		/// <summary>
		/// Stores the driver info, link and owner, then creates the queues that
		/// AttachSymbolToPropertyQueue fills. The order matters: a property must exist before it is
		/// attached or before a handler is added to it.
		/// </summary>
		protected override void DoInit( IDriverInfo driverInfo, IVanquish_CommunicationLink commLink,
			IDevice owner )
		{
			m_DriverInfo = driverInfo as IVWDDriverInfo;
			m_CommLink = commLink;
			m_Owner = owner;

			m_ModuleQueue = new Queue<IVanquish_Module>();
			m_ParameterQueue = new Queue<IVanquish_Property>();

			#region Model No to Modules queue
			const int modelNO = 11;
			ITypeString modelNoTypeString = DDK.CreateString( modelNO );
			IStringProperty valueModelNumber = DDKMainDevice.CreateStandardProperty
				( StandardPropertyID.Model, modelNoTypeString );
			// Seeds the model number from the configured "Subtype" so it has a value before the
			// device answers.
			valueModelNumber.Update(Cfg.DeviceParameter("MainDevice", "Subtype", ""));
			m_prop_ModelNo = new VwdPropertyString( valueModelNumber);

			AttachSymbolToPropertyQueue( m_prop_ModelNo, "Model", true, false );
			#endregion
			#region Firmware Version to Module queue
			const int firmwareVersion = 12; 
			m_prop_FirmwareVersion = new VwdPropertyString( DDK, DDKMainDevice,
				"FirmwareVersion", Resources.HID_FirmwareVersion,
				AuditLevel.Maintenance, firmwareVersion );
			AttachSymbolToPropertyQueue( m_prop_FirmwareVersion, "FWVersion", true, false );
			
			// Verified firmware responses go through this handler, which stores the parsed string.
			m_prop_FirmwareVersion.ValueResponseHandler += FirmwareVersionOnValueResponseHandler;


			const int moduleRevision = 12; 
			m_prop_ModuleHardwareRevision = new VwdPropertyString( DDK, DDKMainDevice, 
				"ModuleHardwareRevision", Resources.HID_ModuleHardwareRevision,
				AuditLevel.Maintenance, moduleRevision );
			AttachSymbolToPropertyQueue( m_prop_ModuleHardwareRevision, "ModuleRevision", true, false );

			// The hardware revision starts as "NotAvailable" and keeps it until a response
			// replaces it.
			m_prop_ModuleHardwareRevision.Property.Update("NotAvailable");

			#endregion

			#region Serial to Module queue
			const int serialNo = 17;
			ITypeString serialNoTypeString = DDK.CreateString( serialNo );
			IStringProperty valueSerialNumber = DDKMainDevice.CreateStandardProperty
				( StandardPropertyID.SerialNo, serialNoTypeString );
			valueSerialNumber.AuditLevel = AuditLevel.Maintenance;
			m_prop_SerialNo = new VwdPropertyString( valueSerialNumber );
			AttachSymbolToPropertyQueue( m_prop_SerialNo, "Serial", true, false );
			// A serial-number change rebuilds the fluidics XML, because the serial appears in its
			// Driver element.
			m_prop_SerialNo.ValueUpdated += PropSerialNoOnValueUpdated;

			// Doors
			m_prop_DoorRight = new VwdPropertyInt( DDK, DDKMainDevice, "DoorRight",
				Resources.hidDoor, AuditLevel.Method | AuditLevel.Warning, typeof( DoorStatus ) );
			// The door properties are not attached to the queue; UpdateDoorStatus sets them from
			// door status packages.
			m_prop_DoorLeft = new VwdPropertyInt( DDK, DDKMainDevice, "DoorLeft",
				Resources.hidDoor, AuditLevel.Method | AuditLevel.Warning, typeof( DoorStatus ) );
			#endregion

			#region Attaching Flow Cell Specific Parameters
			const int serialNo_Flowcell = 13;
			m_prop_SerialNo_Flowcell = new VwdPropertyString( DDK, DDKMainDevice, "SerialNo_Flowcell",
						Resources.hidSerialNo_Flowcell,
						AuditLevel.Maintenance, serialNo_Flowcell );
			AttachSymbolToPropertyQueue( m_prop_SerialNo_Flowcell, "Info.FlowCell", 0, true, false,
				false, 
				VanquishUtilities.StringEncodingMode.AsciiDecimal );
			const int productNumber_Flowcell = 13;
			m_prop_ProductNumber_Flowcell = new VwdPropertyString( DDK, DDKMainDevice, "ProductNumber_Flowcell",
				Resources.hidProductNumber_Flowcell,
				AuditLevel.Maintenance, productNumber_Flowcell );
			// Only the product number and the volume below trigger a fluidics rebuild, because
			// they are the inputs to GetFlowCellVolumeInMicroLiter.
			AttachSymbolToPropertyQueue( m_prop_ProductNumber_Flowcell, "Info.FlowCell", 1, true, false,
				true, 
				VanquishUtilities.StringEncodingMode.AsciiDecimal );
			m_prop_ProductNumber_Flowcell.ValueUpdated += PropFlowCellValueUpdated;
			const int type_Flowcell = 26;
			m_prop_Type_Flowcell = new VwdPropertyString( DDK, DDKMainDevice, "Type_Flowcell",
				Resources.hidType_Flowcell,
				AuditLevel.Maintenance, type_Flowcell );
			AttachSymbolToPropertyQueue( m_prop_Type_Flowcell, "Info.FlowCell", 2, true, false,
				true, VanquishUtilities.StringEncodingMode.AsciiDecimal );
			const int wettedMaterial_Flowcell = 65;
			m_prop_WettedMaterial_Flowcell = new VwdPropertyString( DDK, DDKMainDevice, "WettedMaterial_Flowcell",
				Resources.hidWettedMaterial_Flowcell,
				AuditLevel.Maintenance, wettedMaterial_Flowcell );
			AttachSymbolToPropertyQueue( m_prop_WettedMaterial_Flowcell, "Info.FlowCell", 3, true, false,
				true, VanquishUtilities.StringEncodingMode.AsciiDecimal );
			m_prop_VolumeFlowCell = new VwdPropertyInt(DDK, DDKMainDevice, "Volume_FlowCell",
				Resources.hidDebug,
				AuditLevel.Reserved, 0, 1000000, "nl");
			// Reads position 6 of "Info.FlowCell" as an integer in the range 0 to 1000000.
			AttachSymbolToPropertyQueue(m_prop_VolumeFlowCell, "Info.FlowCell", 6, true, false, 1, true);
			m_prop_VolumeFlowCell.ValueUpdated += PropFlowCellValueUpdated;

		   #endregion
		   
			#region Attaching General Specific Parameters

			// Leak
			m_prop_Leak = new VwdPropertyInt(DDK, DDKMainDevice, "Leak",
				Resources.hidLeak,
				AuditLevel.Method | AuditLevel.Warning, typeof( LeakStatus ) );
			AttachSymbolToPropertyQueue( m_prop_Leak, "Leak", true, false );

			m_prop_Leak.ValueResponseHandler += PropLeakOnValueResponseHandler;

			// LampCover
			m_prop_LampCoverStatus = new VwdPropertyInt(DDK, DDKMainDevice, "LampCover",
				Resources.hidLampCover,
				AuditLevel.Maintenance, 0, 1);
			// The lamp cover is kept out of the symbol table but is still polled through
			// "Lamp.PowerDown"; 0 means Present and 1 means Removed.
			m_prop_LampCoverStatus.Property.ExcludeFromSymbolTable = true;
			m_prop_LampCoverStatus.Property.DataType.AddNamedValue("Present", 0);
			m_prop_LampCoverStatus.Property.DataType.AddNamedValue("Removed", 1);
			AttachSymbolToPropertyQueue(m_prop_LampCoverStatus, "Lamp.PowerDown", true, false);
			m_prop_LampCoverStatus.ValueResponseHandler += PropLCovOnValueResponseHandler;

			#region  Update LampIntensity
			//====Fix for: ECC-5804 NET Driver: Catch scan duplication when MeasureIntensity process is in progress  
			m_cmd_UpdateLampIntensity = DDKDevice.CreateCommand("UpdateLampIntensity",
						Resources.hidUpdateLampIntensity);
			m_cmd_UpdateLampIntensity.AuditLevel = AuditLevel.Maintenance;
			m_cmd_UpdateLampIntensity.OnCommand += OnUpdateLampIntensity;
			// The command is marked not ready at once, and its preflight defers to the main
			// device's busy check.
			m_cmd_UpdateLampIntensity.ImmediateNotReady = true;

			m_cmd_UpdateLampIntensity.OnPreflightCommand += OnPreflightUpdateLampIntensity;
			#endregion

			#endregion

			#region Model Selector
			
			m_prop_ModelType = new VwdPropertyInt(DDK, DDKMainDevice, "ModelType",
				Resources.hidModelType,
				AuditLevel.Maintenance, 0, 1);
			m_prop_ModelType.Property.DataType.AddNamedValue("DualChannelDetector", 0);
			m_prop_ModelType.Property.DataType.AddNamedValue("MultiChannelDetector", 1);
			m_prop_ModelType.ValueResponseHandler += PropModelTypeOnValueResponseHandler;
			// Seeding from configuration (dual gives 0, otherwise 1) means the mismatch check
			// compares against this value until a verified response overwrites it.
			int modelType = (Cfg.IsDualChannelDetector) ? 0 : 1;
			m_prop_ModelType.Property.Update(modelType);
						 
			AttachSymbolToPropertyQueue(m_prop_ModelType, "Model.Selector", 0, true, false, 1, false);	

			m_prop_Keys = new VwdPropertyInt(DDK, DDKMainDevice, "Keys",
			Resources.hidKeys,
			AuditLevel.Reserved, Int32.MinValue, Int32.MaxValue);
			// Keys is the only symbol attached with index -1 and a true second flag.
			AttachSymbolToPropertyQueue(m_prop_Keys, "Keys", -1, true, true, 1, false);
			m_prop_Keys.ValueResponseHandler += PropKeysOnValueResponseHandler;
			#endregion

			// The fluidics property is created last. The ValueUpdated handlers wired above call
			// UpdateFluidicDescription, which writes to it, so those events must not fire before
			// DoInit returns.
			ITypeString typeStringFluidics = DDK.CreateString(700);
			m_prop_Fluidics = DDKMainDevice.CreateStandardProperty(StandardPropertyID.Fluidics,
																   typeStringFluidics);
			m_prop_Fluidics.AuditLevel = AuditLevel.Reserved;
			m_prop_Fluidics.Update("<Fluidics></Fluidics>");
		}

		/// <summary>
		/// Packages that do not come from the "Door" property, or that have no integer parameter,
		/// are ignored and leave both doors unchanged.
		/// </summary>
		internal void UpdateDoorStatus( VanquishCommPackage package )
		{
			if ( package.IsStatusFromProperty( "Door" ) )
			{
				// The previous states are read before updating; a null previous value counts as
				// closed.
				bool oldDoorLeft = m_prop_DoorLeft.Property.Value == 1;
				bool oldDoorRight = m_prop_DoorRight.Property.Value == 1;
				int? intValue = Brimerel.Vanquish.Utils.VanquishUtilities.GetIntParameterFromResponse( package.Response );
				if ( intValue != null )
				{
					// Bit 1 is the left door and bit 0 the right door. For example, 2 gives left
					// open and right closed, and 3 gives both open.
					bool doorLeft = (intValue.Value & (1 << 1)) > 0;
					bool doorRight = (intValue.Value & (1 << 0)) > 0;
					m_prop_DoorLeft.Property.Update( doorLeft ? 1 : 0 );
					m_prop_DoorRight.Property.Update( doorRight ? 1 : 0 );

					// Only one message is written per package, and an opening takes priority: if
					// one door opens while the other closes, only DoorOpened is logged.
					if ((doorLeft && !oldDoorLeft)
						|| (doorRight && !oldDoorRight))
					{
						DDKMainDevice.AuditMessage( AuditLevel.Method,
							Resources.Message_DoorOpened );
					}
					else if ((!doorLeft && oldDoorLeft)
						|| (!doorRight && oldDoorRight))
					{
						DDKMainDevice.AuditMessage( AuditLevel.Method,
							Resources.Message_DoorClosed );
					}
				}
			}
		}
		#endregion

		#region Event Handling

		private void FirmwareVersionOnValueResponseHandler(VanquishCommPackage cmd)
		{
			// The result is recalculated from the package rather than read directly, and each
			// handler below switches on that value; other results are ignored.
			ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
			switch (result)
			{
				case ECommunicationResults.VERIFIED:
					{
						string strValue = VanquishUtilities.GetStringParameterFromResponse(cmd.Response);

						m_prop_FirmwareVersion.Property.Update(strValue);

					}
					break;

				case ECommunicationResults.ERRORED:
					// Errored responses only log the parsed device error; the stored firmware
					// version stays as it was.
					ParseErrorMessage.ParseAndWriteMessage(MainDevice, cmd.Response);
					break;
			}
		}		

		/// <summary>
		/// Handler for vanquish module response
		/// </summary>
		/// <param name="cmd"></param>
		private void PropLeakOnValueResponseHandler(VanquishCommPackage cmd)
		{
			ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
			switch (result)
			{
				case ECommunicationResults.VERIFIED:
					{
						int? intValue = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);

						// A null old value, as on the first response, matches neither status, so
						// no message is written until a known state changes.
						int? oldValue = m_prop_Leak.Property.Value;

						m_prop_Leak.Property.Update(intValue);

						// Only transitions between Leak and NoLeak are logged: a new leak is
						// written as an error and the end of a leak at Method level.
						if (oldValue == (int)LeakStatus.Leak && m_prop_Leak.Property.Value == (int)LeakStatus.NoLeak)
							DDKDevice.AuditMessage(AuditLevel.Method,
								Resources.Message_No_leak_detected);
						if (oldValue == (int)LeakStatus.NoLeak && m_prop_Leak.Property.Value == (int)LeakStatus.Leak)
							DDKDevice.AuditMessage(AuditLevel.Error,
								Resources.Err_SystemStatus_Bit14_Leak_detected);
					}
					break;

				case ECommunicationResults.ERRORED:
					ParseErrorMessage.ParseAndWriteMessage(MainDevice, cmd.Response);
					break;
			}
		}

        private void PropModelTypeOnValueResponseHandler(VanquishCommPackage cmd)
        {
            ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
            switch (result)
            {
                case ECommunicationResults.VERIFIED:
                    {
                        // Reads parameter index 0 of the response, unlike the other handlers, and
                        // stores it without checking its range.
                        int? intValue = VanquishUtilities.GetIntParameterFromResponse(cmd.Response, 0);
                        m_prop_ModelType.Property.Update(intValue);
                    }

                    break;

                case ECommunicationResults.ERRORED:
                    bool immediatelyReadAgain;
                    // The read-again flag is ignored here; only the error text is logged.
                    VwdParseErrorMessage.ParseAndWriteMessage(MainDevice, cmd.Response, out immediatelyReadAgain);
                    break;
            }
        }

        // ECC-8092 during boot model selector of operation type(single and multi ) with firmware report mismatch
        //A primary check is required to verify the compatibility of 
        //the user's selected instrument configuration with the actual 
        // hardware detected on the comm by Torrerix.
        //These combinations do not make sense:
        //Configured as "dual detector", but detected as "VF-D40-A"
        //Configured as "multi detector", but detected as "VC-D40-A"
        //Any other or missing firmware value is a mismatch as well.
        internal bool IsFirmwareModelTypeEqualToConfiguredModelType(out string errorMsg)
        {
            // The configured model string and the firmware string share one naming scheme, so both
            // can be written into the mismatch message.
            errorMsg = String.Empty;
			string configuredModelType = "VC-D40-A";
            if(!Cfg.IsDualChannelDetector) 
		        configuredModelType = "VF-D40-A";
		
			string firmwareType = String.Empty;
			// Model type 0 maps to the dual-channel string and 1 to the multi-channel string; any
			// other value leaves firmwareType empty.
			if (m_prop_ModelType.Property.Value.HasValue)
			{
				switch (m_prop_ModelType.Property.Value.Value)
				{
					case 0:
						firmwareType = "VC-D40-A";
						break;
					case 1:
						firmwareType = "VF-D40-A";
						break;
				}
			}

			// The check fails when there is no value, when the value is unknown, or when the
			// variant disagrees with configuration. For example, a configured dual detector with a
			// stored 1 returns false and the message gets both strings.
			if (m_prop_ModelType.Property.Value == null ||
			    firmwareType == String.Empty ||
			    (firmwareType == "VC-D40-A" && Cfg.IsDualChannelDetector == false) ||
			    (firmwareType == "VF-D40-A" && Cfg.IsDualChannelDetector == true))

            {
	            errorMsg =  string.Format(Resources.Err_VVWD_ModelSelector_mismatch, configuredModelType, firmwareType);
                return false;
            }
            return true;
        }

        private void PropKeysOnValueResponseHandler(VanquishCommPackage cmd)
		{
			ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
			switch (result)
			{
				case ECommunicationResults.VERIFIED:
					{
						// The first response, or one with no integer, is only stored, because the
						// comparison needs both the old and the new value.
						int? oldValue = m_prop_Keys.Property.Value;
						int? intValue = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);

						if (oldValue != null && intValue != null && (intValue.Value != oldValue.Value))
						{
							// XOR leaves only the bits that changed, and just the low 8 are
							// checked. For example, old 1 and new 4 give mask 5, so key 1 is
							// logged as released and key 3 as pressed.
							int changedBitsMask = intValue.Value ^ oldValue.Value;
							for (int keyNo = 0; keyNo < 8; keyNo++)
							{
								int bitMask = 1 << keyNo;

								if ((changedBitsMask & bitMask) != 0)
								{
									string keyName = GetKeyNameFromIndex
										(keyNo + 1);

									// The numbered fallback is used only when the resolved
									// resource string is null or empty.
									if (String.IsNullOrEmpty(keyName))
									{
										keyName = String.Format(Resources.KeyNo, keyNo + 1);
									}

									string logMessage;

									if ((bitMask & intValue.Value) != 0)
									{
										logMessage = String.Format(Resources.Message_KeyPressed, keyName);
									}
									else
									{
										logMessage = String.Format(Resources.Message_KeyReleased, keyName);
									}

									DDKDevice.AuditMessage(AuditLevel.Method, logMessage);
								}

							}
						}
						// The new value is stored after the loop, so the comparison above still
						// sees the old one.
						m_prop_Keys.Property.Update(intValue);
						break;
					}
				case ECommunicationResults.ERRORED:
					ParseErrorMessage.ParseAndWriteMessage(MainDevice, cmd.Response);
					break;
			}
		}

		/// <summary>
		/// Keys are numbered from 1: 1 to 3 have names, and every other index gives KeyUnknown.
		/// </summary>
		private string GetKeyNameFromIndex(int index)
		{
			switch (index)
			{
				case 1:
					return Resources.KeyMuteAlarm;
				case 2:
					return Resources.KeyUV;
				case 3:
					return Resources.KeyVIS;
				default:
					return Resources.KeyUnknown;
			}
		}

		private void PropLCovOnValueResponseHandler(VanquishCommPackage cmd)
		{
			ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
			switch (result)
			{
				case ECommunicationResults.VERIFIED:
					{
						int? oldValue = m_prop_LampCoverStatus.Property.Value;
						int? intValue = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);

						m_prop_LampCoverStatus.Property.Update(intValue);
						// Logs only changes between Present (0) and Removed (1): removal is
						// written as an error and replacement at Method level, while a null old
						// value logs nothing.
						if (oldValue == 1 && m_prop_LampCoverStatus.Property.Value == 0)
							DDKDevice.AuditMessage(AuditLevel.Method, Resources.lamp_cover_replaced);
						if (oldValue == 0 && m_prop_LampCoverStatus.Property.Value == 1)
							DDKDevice.AuditMessage(AuditLevel.Error, Resources.lamp_cover_removed);
					}
					break;
				case ECommunicationResults.ERRORED:
					ParseErrorMessage.ParseAndWriteMessage(MainDevice, cmd.Response);
					break;
			}
		}

		/// <summary>
		/// Starts an on demand lamp intensity measurement unless a scan
		/// or another intensity measurement is in progress.
		/// </summary>
		/// <param name="e"></param>
		private void OnUpdateLampIntensity(CommandEventArgs e)
		{
			//ECC-9055 NET Driver: Command "Update Lamp Intensity" - additional check is required in case of scan in progress
			if(MainDevice.ScanInProgress)
			{
				DDKDevice.AuditMessage(AuditLevel.Application, Resources.Err_Not_while_Scan);
				return;
			}
			// A second request during a running measurement returns silently; the flag is set
			// before sending so that any later request is blocked until the callback clears it.
			if ( BusyStateController.IsBusy( BusyFlag.MeasureIntensityInProgress ) ) return;

			BusyStateController.SetBusy( BusyFlag.MeasureIntensityInProgress, true );
			MainDevice.TaskSend( new VanquishCommPackage( "Intensity.Measure",
				MeasureIntensityCallback ) );
		}

		/// <summary>
		/// Clears the busy flag set by OnUpdateLampIntensity in every handled result except an
		/// error that asks for an immediate re-read; in that case the flag stays set.
		/// </summary>
		internal void MeasureIntensityCallback( VanquishCommPackage cmd )
		{
			ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage( cmd );
			switch ( result )
			{
				case ECommunicationResults.VERIFIED:
					{
						// Success is logged only on a verified result.
						BusyStateController.SetBusy( BusyFlag.MeasureIntensityInProgress, false );
						DDKDevice.AuditMessage( AuditLevel.Method, 
							Resources.Message_LampIntensity_Update_success );
						break;
					}
				case ECommunicationResults.ERRORED:
					bool immediatelyReadAgain;
					VwdParseErrorMessage.ParseAndWriteMessage( MainDevice, cmd.Response, out immediatelyReadAgain );
					// When the parser asks for an immediate re-read, no failure is logged and the
					// measurement is still counted as in progress.
					if ( !immediatelyReadAgain )
					{
						DDKDevice.AuditMessage( AuditLevel.Warning,
							Resources.Err_LampIntensity_Update_failed );
						BusyStateController.SetBusy( BusyFlag.MeasureIntensityInProgress, false );
					}
					break;
				case ECommunicationResults.TIMEOUT:
					// A timeout clears the flag without writing any message.
					BusyStateController.SetBusy( BusyFlag.MeasureIntensityInProgress, false );
					break;
				case ECommunicationResults.INVALID_RESPONSE:
					// Like a timeout, an invalid response clears the busy flag, so later
					// UpdateLampIntensity commands can start a new measurement.
					BusyStateController.SetBusy( BusyFlag.MeasureIntensityInProgress, false );
					break;
			}
		}

		private void OnPreflightUpdateLampIntensity(CommandEventArgs e)
		{
			// Leaves the busy decision to the main device, so the command is rejected in preflight
			// when the device reports busy.
			MainDevice.PreexecPreflightBusy( e );
		}

		/// <summary>
		/// Serial number changes rebuild the whole fluidics string.
		/// </summary>
		private void PropSerialNoOnValueUpdated(object sender, ValueUpdatedEventArgs args)
		{
			UpdateFluidicDescription();
		}

		private void PropFlowCellValueUpdated(object sender, ValueUpdatedEventArgs args)
		{
			UpdateFluidicDescription();
		}

		/// <summary>
		/// Gives 0 when the product number is missing, is "*", or is not in the table and no
		/// convertible volume is available.
		/// </summary>
		private double GetFlowCellVolumeInMicroLiter()
		{
			double result = 0;
			if (m_prop_ProductNumber_Flowcell != null &&
				m_prop_ProductNumber_Flowcell.Property != null &&
				m_prop_ProductNumber_Flowcell.Property.Value != null)
			{
				// Listed product numbers have fixed volumes. For example, "6077.0250" gives 20.8
				// and "6074.0285" gives 6.6, without reading the device volume.
				switch (m_prop_ProductNumber_Flowcell.Property.Value)
				{
					case "6077.0250":
						result = 20.8;
						break;
					case "6077.0360":
						result = 8.5;
						break;
					case "6077.0200":
						result = 41.7;
						break;
					case "6077.0300":
						result = 13.7;
						break;
					case "6074.0320":
						result = 59.8;
						break;
					case "6074.0285":
						result = 6.6;
						break;
					case "*":
						result = 0;
						break;
					default:
						if (m_prop_VolumeFlowCell != null &&
							m_prop_VolumeFlowCell.Property != null)
						{
							if (m_prop_VolumeFlowCell.Property.Value != null)
							{
								Int32 intVanCellVol = m_prop_VolumeFlowCell.Property.Value.Value;
								// ECC-7125: Use corrected unit 'nl' on default flow cell to avoid
                                //  fractional numbers
								PhysUnitEnum vanCellVolUnit =
									UnitConversionEx.PhysUnitFindName(
										m_prop_VolumeFlowCell.Property.DataType.Unit);

								// The declared unit is looked up by name, and conversion happens
								// only if it is a known unit that converts to microliters. For
								// example, 11000 with unit "nl" gives 11.0 µl.
								if (vanCellVolUnit != PhysUnitEnum.PHYS_UNIT_NONE &&
									UnitConversionEx.PhysUnitIsConvertible(vanCellVolUnit, PhysUnitEnum.PHYS_UNIT_VOLUME_MICROLITER))
								{
									result = UnitConversionEx.PhysUnitConvert(vanCellVolUnit, PhysUnitEnum.PHYS_UNIT_VOLUME_MICROLITER, intVanCellVol);
								}
							}
						}
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Rebuilds the full fluidics XML from the current flow-cell volume and serial number and
		/// replaces the property value.
		/// </summary>
		private void UpdateFluidicDescription()
		{
			double flowCellVolumeInMicroLiter = GetFlowCellVolumeInMicroLiter();

			// Invariant culture keeps a decimal point in the volumes; for example, 20.8 is written
			// as "20.8 µl". The inlet and outlet capillaries are always 0.0, and the serial number
			// fills the Driver's serial attribute.
			string fluidics = String.Format(CultureInfo.InvariantCulture,
				"<Fluidics>" +
				"<Driver name=\"{0}\" serial=\"{4}\">" +
				"<Objects name=\"Flowcell\">" +
				"<Connector name=\"Inlet\">" +
				"<Port name=\"In\" direction=\"in\"/>" +
				"<Port name=\"Out\" direction=\"out\"/>" +
				"</Connector>" +
				"<Capillary name=\"InCap\" volume=\"{1:0.0} µl\"/>" +
				"<Detector name=\"Cell\" volume=\"{2:0.0} µl\">" +
				"<Symbol device=\"{0}\"/>" +
				"<Port name=\"In\" direction=\"in\"/>" +
				"<Port name=\"Out\" direction=\"out\"/>" +
				"</Detector>" +
				"<Capillary name=\"OutCap\" volume=\"{3:0.0} µl\"/>" +
				"<Connector name=\"Outlet\">" +
				"<Port name=\"In\" direction=\"in\"/>" +
				"<Port name=\"Out\" direction=\"out\"/>" +
				"</Connector>" +
				"</Objects>" +
				"<Connections name=\"Flowcell\">" +
				"<Connection using=\"InCap\" from=\"Inlet.Out\" to=\"Cell.In\"/>" +
				"<Connection using=\"OutCap\" from=\"Cell.Out\" to=\"Outlet.In\"/>" +
				"</Connections>" +
				"</Driver>" +
				"</Fluidics>",
				m_MainDevice.DDKMainDevice.Name, 0.0, flowCellVolumeInMicroLiter, 0.0, m_prop_SerialNo.Property.Value);
			m_prop_Fluidics.Update(fluidics);
		}

		/// <summary>
		/// Lists the internal symbol names of all queued parameters in queue order, each name once,
		/// so entries that share a symbol are not repeated.
		/// </summary>
		internal override System.Collections.ArrayList GetListFWPropertiesMappedToVanquishProperties()
		{
			System.Collections.ArrayList propertiesMappedToVanquishProperties =
				new System.Collections.ArrayList();
			foreach (Brimerel.Vanquish.Utils.IVanquish_Property vanquishProperty in m_ParameterQueue)
			{
				if (!propertiesMappedToVanquishProperties.Contains(vanquishProperty.InternalSymbolName))
					propertiesMappedToVanquishProperties.Add(vanquishProperty.InternalSymbolName);
			}
			return propertiesMappedToVanquishProperties;
		}

		#endregion
		#endregion
	}
}
