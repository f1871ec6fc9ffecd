/*
 * Provides a service-level DDK device for one flow unit of the pump. Init creates a "_Service"
 * child device under the owner and adds commands and parameters chosen by the flow unit type. It
 * collects the parameters that follow device status in m_ParameterQueue. OnStatusChange passes
 * every incoming status package to those parameters, and also picks out the operational state and
 * the left and right calibration tables. Command handlers send packages through the main device's
 * TaskSend, and their callbacks write audit messages and clear the busy flags the handlers set.
 * Init must run before any other member, because it assigns the driver, device and queue they all
 * use.
 */
#region Using directives

using System;
using System.Collections.Generic;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Utils;
using Mivotor.Pump4000Driver;
using Mivotor.Pump4000Driver.Properties;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;

#endregion

namespace Mivotor.Pump4000Driver
{
	/// <summary>
	/// The flow unit type given to the constructor decides in Init which symbols exist, so members
	/// that use NanoCap-only or ProFlow-only symbols check them for null first.
	/// </summary>
	internal class Pump4000_ModuleServiceFlowDevice	:	IPump4000_Module
	{
		/// <summary>
		/// Set by Init; the DDK property returns null until then, so nothing that uses it may run
		/// earlier.
		/// </summary>
		Pump4000_Driver

							m_Driver;
		IPump4000_DriverInfo			m_DriverInfo;
		/// <summary>
		/// Every firmware command of this module goes out through its TaskSend, and parsed error
		/// messages are written to it.
		/// </summary>
		Pump4000_MainDevice				m_MainDevice;
		/// <summary>
		/// Created in Init and exposed as DDKDevice; every command, property and audit message of
		/// this module belongs to it.
		/// </summary>
		IDevice							m_DDKServiceDevice;
		/// <summary>
		/// Filled only in Init, in creation order; OnStatusChange hands every status package to
		/// each entry.
		/// </summary>
		Queue<IPump4000_Parameter>		m_ParameterQueue;
		/// <summary>
		/// Prefix for firmware names, e.g. internal name "Pump" gives "Pump.Selftest=" and
		/// "Pump.Pressure.UpperLimit.Max".
		/// </summary>
		String							m_internalName	= null;

		/// <summary>
		/// Set when a self test is sent; cleared by a finished, error or unexpected response, and
		/// by Connect. The self test preflight reports an error while it is set.
		/// </summary>
		Boolean							m_bSelftestRunning = false;

		/// <summary>
		/// Overwritten by the constructor; Init branches on it to choose the NanoCap or non-NanoCap
		/// symbol set.
		/// </summary>
		EFlowHandlerType				m_flowUnitType = EFlowHandlerType.ProFlow2500;
        /// <summary>
        /// Holds null until the first Flm.CalibTableL or Flm.CalibTableR status arrives, and an
        /// empty string after Disconnect.
        /// </summary>
        String                          m_leftSolventList = null;
        String                          m_rightSolventList = null;

		// for now expose it for let legacy code dealing with the device
		private IDDK DDK { get { if( m_Driver == null ) return null; return m_Driver.DDK; } }
		private ConfigurationParser Cfg { get { if( m_Driver == null ) return null; return m_Driver.Cfg; } }
		private IDevice	MainDDKDevice { get { if( m_MainDevice == null ) return null; return m_MainDevice.DDKMainDevice; } }

		#region Symbols

		/// <summary>
		/// Labels "No"/"Yes" make 0 mean failed and 1 mean passed; ReadyForInject and
		/// OnPreflightEnd read it.
		/// </summary>
		ICommand						m_cmd_Selftest;
		IIntProperty					m_prop_SelfTestPassed;

		ICommand						m_cmd_SetPressureZero;

		/// <summary>
		/// Only the NanoCap branch of Init creates these parameters; for other unit types they stay
		/// null.
		/// </summary>
		Pump4000_ParameterDouble		m_prop_NanoHeaterPWM;
		Pump4000_ParameterDouble		m_prop_NominalFlow;
		Pump4000_ParameterInt			m_prop_MaxPressure;
		Pump4000_ParameterInt			m_prop_PressUnit;
		Pump4000_ParameterInt			m_prop_FlowMeterVersion;
		Pump4000_ParameterDouble		m_prop_NanoDisableRegTime;
		ICommand						m_cmd_WriteFlowMeter;

		ICommand						m_cmd_ResetMixingValveCounter;
		/// <summary>
		/// Blocks a second write-to-flow-selector request until the response to the first one ends
		/// it.
		/// </summary>
		Boolean							m_bWritingResistance	= false;

		/// <summary>
		/// Shared between the reset command handler, which polls m_bResetCallbackPending, and
		/// ResetValveCounterCallback, which clears it.
		/// </summary>
		Boolean							m_bResetPending = false;
		Boolean							m_bResetCallbackPending = false;
		Boolean							m_bResetErrorOccurred = false;

		/// <summary>
		/// Ten of each type, created only for NanoCap. Setting one just stores the new value back
		/// into the property.
		/// </summary>
		IStringProperty[]				m_prop_genericString;
		IDoubleProperty[]				m_prop_genericDouble;
		IDoubleProperty[]				m_prop_genericFloat;
		IIntProperty[]					m_prop_genericLong;
		IIntProperty[]					m_prop_genericBool;

		#endregion	// Symbols

		#region Events

		/// <summary>
		/// Raised only after all four valve counters were reset without error.
		/// </summary>
		internal event ResetProportioningValves OnResetProportioningValves;

		#endregion	// Events

		#region Constructor / Destructor

		/// <summary>
		/// Only stores its arguments; Init must run before the module is used.
		/// </summary>
		internal Pump4000_ModuleServiceFlowDevice( String internalName, EFlowHandlerType flowUnitType )
		{
			this.m_internalName = internalName;
			m_flowUnitType = flowUnitType;
		}

		#endregion	// Constructor / Destructor

		#region Symbol Properties

		/// <summary>
		/// Null when the unit is NanoCap (the parameter is never created) or when no value has
		/// arrived yet.
		/// </summary>
		internal Int32? MaxPressure
		{
			get
			{
				if( this.m_prop_MaxPressure != null &&
					this.m_prop_MaxPressure.Property != null )
				{
					return this.m_prop_MaxPressure.Property.Value;
				}

				return null;
			}
		}

		/// <summary>
		/// A board revision of 3 gives NewNanoCap. The initial -1, any other value, no value, or a
		/// non-NanoCap unit all give OldNanoCap.
		/// </summary>
		internal Int32 FlowmeterType
		{
			get
			{
				if( this.m_prop_FlowMeterVersion != null &&
					this.m_prop_FlowMeterVersion.Property != null )
				{
					// new nano cap has flowmeter version 3
					if( this.m_prop_FlowMeterVersion.Property.Value.HasValue )
					{
						if( this.m_prop_FlowMeterVersion.Property.Value.Value == 3 )
							return (int)CalibrationEnum.NewNanoCap;
					}
				}

				return (int)CalibrationEnum.OldNanoCap;
			}
		}

		/// <summary>
		/// Semicolon-separated list produced by OnStatusChange from the Flm.CalibTableL status.
		/// </summary>
		internal String LeftProFlowSolventList
		{
			get
			{
			    return this.m_leftSolventList;
			}
		}

		internal String RightProFlowSolventList
		{
			get
			{
				return this.m_rightSolventList;
			}
		}

		#endregion

		#region Init

		/// <summary>
		/// Assigns the driver fields first, because the DDK property used on the next lines reads
		/// m_Driver.
		/// </summary>
		public void Init( Pump4000_Driver driver, IDevice owner )
		{
			this.m_Driver = driver;
			// This cast throws InvalidCastException if the driver does not implement
			// IPump4000_DriverInfo.
			this.m_DriverInfo = (IPump4000_DriverInfo)driver;
			this.m_MainDevice = driver.Main;

			CmHelpers.UnitConversion unitConvert = new CmHelpers.UnitConversion( );

			// create DDK device
			m_DDKServiceDevice = DDK.CreateDeviceOnInstrument( owner.Name + "_Service", Resources.HID_MainServiceDevice, owner.InstrumentMap );
			// Parents the service device to the owner passed in.
			m_DDKServiceDevice.SetOwner( owner );
			m_DDKServiceDevice.AuditLevel = AuditLevel.Off;

			// create parameter queue
			m_ParameterQueue = new Queue<IPump4000_Parameter>( );

			// create symbols
			m_cmd_Selftest = m_DDKServiceDevice.CreateCommand( "SelfTest", Resources.HID_SelfTest );
			// Audit off, so starting a self test is not logged by the DDK itself; the response
			// handler writes its own messages.
			m_cmd_Selftest.AuditLevel = AuditLevel.Off;
			m_cmd_Selftest.OnPreflightCommand += new CommandEventHandler( m_cmd_Selftest_OnPreflightCommand );
			m_cmd_Selftest.OnCommand += new CommandEventHandler( m_cmd_Selftest_OnCommand );

			m_prop_SelfTestPassed = m_DDKServiceDevice.CreateBooleanProperty( "SelfTestPassed", Resources.HID_SelfTestPassed, "No", "Yes" );
			m_prop_SelfTestPassed.AuditLevel = AuditLevel.Off;
			// Starts as passed, so ReadyForInject is true and preflight stays quiet until a self
			// test or status says otherwise.
			m_prop_SelfTestPassed.Update( 1 );

			m_cmd_SetPressureZero = m_DDKServiceDevice.CreateCommand( "SetPressureZero", Resources.HID_SetPressureZero );
			m_cmd_SetPressureZero.AuditLevel = AuditLevel.Off;
			m_cmd_SetPressureZero.OnPreflightCommand += new CommandEventHandler( m_cmd_SetPressureZero_OnPreflightCommand );
			m_cmd_SetPressureZero.OnCommand += new CommandEventHandler( m_cmd_SetPressureZero_OnCommand );

			// Runs after preflight so a failed self test can be reported for sample runs.
			m_DDKServiceDevice.OnPreflightEnd += new PreflightEventHandler( OnPreflightEnd );

			// NanoCap units get the flowmeter parameters, the pressure unit and the generic
			// properties.
			if( m_flowUnitType == EFlowHandlerType.NanoCap )
			{
				// DDKDevice returns m_DDKServiceDevice, so this parameter is on the same service
				// device as the others.
				m_prop_FlowMeterVersion = new Pump4000_ParameterInt( m_Driver.DDK, DDKDevice, "FlowmeterVersion", Resources.HID_InternalFlowmeterType, -1, 0x7FFFFFFD, typeof( SpecialValuesOldFirmware ) );
				if( m_prop_FlowMeterVersion != null )
				{
					m_prop_FlowMeterVersion.InitSymbol( m_Driver, "Flm.BoardRevision", AuditLevel.Off, true );
					// Starts at -1 so FlowmeterType reports OldNanoCap until a Flm.BoardRevision
					// status arrives.
					m_prop_FlowMeterVersion.Property.Update( -1 );
					m_ParameterQueue.Enqueue( m_prop_FlowMeterVersion );
				}

				// The heater power parameter and the write command exist only when the NanoCap
				// does not use a ProFlow flowmeter.
				if( m_Driver.NanoWithProFlowFlowmeter == false )
				{
					m_prop_NanoHeaterPWM = new Pump4000_ParameterDouble( m_Driver.DDK, m_DDKServiceDevice, "FlowmeterHeatingPower", Resources.HID_FlowmeterPower, 0.0, 100, 1, unitConvert.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.GenUni_pct ), 0, 40.95 );
					if( m_prop_NanoHeaterPWM != null )
					{
						m_prop_NanoHeaterPWM.InitSymbol( m_Driver, "Flm.HeaterPWM", AuditLevel.Off, true );
						m_ParameterQueue.Enqueue( m_prop_NanoHeaterPWM );
					}
				}

				m_prop_NominalFlow = new Pump4000_ParameterDouble( m_Driver.DDK, m_DDKServiceDevice, "FlowSelectorNominal", Resources.HID_FlowSelectorNominal, 0.0, 50, 3, unitConvert.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.VolumeFlow_ml_min ), 0, 1000 );
				if( m_prop_NominalFlow != null )
				{
					m_prop_NominalFlow.InitSymbol( m_Driver, "Flm.NominalFlow", AuditLevel.Off, true );
					m_ParameterQueue.Enqueue( m_prop_NominalFlow );
				}

				m_prop_NanoDisableRegTime = new Pump4000_ParameterDouble( m_Driver.DDK, m_DDKServiceDevice, "DisableRegulationTime", Resources.HID_DisableRegulationTime, 0, 36000, 2, unitConvert.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.GenUni_min ), 0, 60 );
				if( m_prop_NanoDisableRegTime != null )
				{
					// This parameter follows the NC.DisableRegTime status; unlike its neighbours,
					// it passes false as the last InitSymbol argument.
					m_prop_NanoDisableRegTime.InitSymbol( m_Driver, "NC.DisableRegTime", AuditLevel.Off, false );
					m_ParameterQueue.Enqueue( m_prop_NanoDisableRegTime );
				}

				// Has no firmware name and is not queued, so only the configuration value read
				// here ever sets it.
				m_prop_PressUnit = new Pump4000_ParameterInt( m_Driver.DDK, m_DDKServiceDevice, "PressureUnit", "", 0, 255, "", typeof( PressureUnitEnum ) );
				if( m_prop_PressUnit != null )
				{
					m_prop_PressUnit.InitSymbol( m_Driver, "", AuditLevel.Off, true );
					// With two flow units the "Pump2" section is read, otherwise "Pump". A missing
					// entry falls back to "bar".
					String unit = m_Driver.Cfg.LimitParameter( (m_Driver.NumberOfFlowUnits == 2) ? "Pump2" : "Pump", "Pressure", "Unit", "bar" );
					// Enum.IsDefined with a string matches member names exactly, so any name that
					// is not a PressureUnitEnum member ends up as 255.
					if( Enum.IsDefined( typeof( PressureUnitEnum ), unit ) )
					{
						PressureUnitEnum key = (PressureUnitEnum) Enum.Parse( typeof( PressureUnitEnum ), unit );
						m_prop_PressUnit.Property.Update( (Int32) key );
					}
					else
					{
						m_prop_PressUnit.Property.Update( 255 );
					}
				}

				// only P4 has removable flowmeter
				if( m_Driver.NanoWithProFlowFlowmeter == false )
				{
					m_cmd_WriteFlowMeter = m_DDKServiceDevice.CreateCommand( "WriteValuesToFlowSelector", Resources.HID_WriteFlowSelector );
					m_cmd_WriteFlowMeter.OnCommand += new CommandEventHandler( OnWriteResistance );
				}
				// Each array holds exactly ten properties, filled by the five loops below with
				// names suffixed 0 to 9.
				m_prop_genericBool = new IIntProperty[10];
				m_prop_genericLong = new IIntProperty[10];
				m_prop_genericFloat = new IDoubleProperty[10];
				m_prop_genericDouble = new IDoubleProperty[10];
				m_prop_genericString = new IStringProperty[10];

				ITypeDouble doubleType = this.DDK.CreateDouble( float.MinValue, float.MaxValue, 6 );
				// Gives a symmetric range of ±(int.MaxValue - 10), that is ±2147483637.
				ITypeInt intType = this.DDK.CreateInt( 0 - (int.MaxValue - 10), int.MaxValue - 10 );
				// 5 * 32 + 2 evaluates to 162 characters.
				ITypeString stringType = this.DDK.CreateString( 5 * 32 + 2 );

				for( int i = 0; i < 10; ++i )
				{
					String propName = String.Format( "GenericBool{0:d}", i );

					// Boolean properties are IIntProperty, so they share the integer setter with
					// the GenericLong properties.
					m_prop_genericBool[i] = DDKDevice.CreateBooleanProperty( propName, "", "Off", "On" );
					m_prop_genericBool[i].OnSetProperty += new SetPropertyEventHandler( OnSetGenericIntProperty );
					m_prop_genericBool[i].AuditLevel = AuditLevel.Off;
				}

				for( int i = 0; i < 10; ++i )
				{
					String propName = String.Format( "GenericLong{0:d}", i );

					// The "as" cast yields null if CreateProperty returns another kind, and the
					// next line would then throw NullReferenceException.
					m_prop_genericLong[i] = DDKDevice.CreateProperty( propName, "", intType ) as IIntProperty;
					m_prop_genericLong[i].OnSetProperty += new SetPropertyEventHandler( OnSetGenericIntProperty );
					m_prop_genericLong[i].AuditLevel = AuditLevel.Off;
				}

				for( int i = 0; i < 10; ++i )
				{
					String propName = String.Format( "GenericFloat{0:d}", i );

					// Float and double properties share one double type and one setter, so they
					// differ only in name.
					m_prop_genericFloat[i] = DDKDevice.CreateProperty( propName, "", doubleType ) as IDoubleProperty;
					m_prop_genericFloat[i].OnSetProperty += new SetPropertyEventHandler( OnSetGenericDoubleProperty );
					m_prop_genericFloat[i].AuditLevel = AuditLevel.Off;
				}

				for( int i = 0; i < 10; ++i )
				{
					String propName = String.Format( "GenericDouble{0:d}", i );

					m_prop_genericDouble[i] = DDKDevice.CreateProperty( propName, "", doubleType ) as IDoubleProperty;
					m_prop_genericDouble[i].OnSetProperty += new SetPropertyEventHandler( OnSetGenericDoubleProperty );
					m_prop_genericDouble[i].AuditLevel = AuditLevel.Off;
				}

				for( int i = 0; i < 10; ++i )
				{
					String propName = String.Format( "GenericString{0:d}", i );

					m_prop_genericString[i] = DDKDevice.CreateProperty( propName, "", stringType ) as IStringProperty;
					m_prop_genericString[i].OnSetProperty += new SetPropertyEventHandler( OnSetGenericStringProperty );
					m_prop_genericString[i].AuditLevel = AuditLevel.Off;
				}
			}

			// Only a ProFlow2500 unit that is neither HPG nor Isocratic gets the valve counter
			// reset command.
			if( m_DriverInfo.PumpType != PumpModelVariantEnums.HPG 
				&& m_DriverInfo.PumpType != PumpModelVariantEnums.Isocratic
				&& m_flowUnitType == EFlowHandlerType.ProFlow2500 )
			{
				m_cmd_ResetMixingValveCounter = m_DDKServiceDevice.CreateCommand( "ResetProportioningValveCounters", Resources.HID_ResetPropValveCycles );
				if( m_cmd_ResetMixingValveCounter != null )
				{
					m_cmd_ResetMixingValveCounter.OnPreflightCommand += new CommandEventHandler( m_cmd_ResetMixingValveCounter_OnPreflightCommand );
					m_cmd_ResetMixingValveCounter.OnCommand += new CommandEventHandler( m_cmd_ResetMixingValveCounter_OnCommand );
				}
			}

			// Every non-NanoCap unit gets the upper pressure limit, read from "<internal
			// name>.Pressure.UpperLimit.Max" and kept current through the queue.
			if( m_flowUnitType != EFlowHandlerType.NanoCap )
			{
				m_prop_MaxPressure = new Pump4000_ParameterInt( m_Driver.DDK, m_DDKServiceDevice, "MaxPressureUpperLimit", Resources.HID_MaxPressureUpperLimit, 0, 1000000, unitConvert.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.Pump4000_kPa ) );
				if( m_prop_MaxPressure != null )
				{
					m_prop_MaxPressure.InitSymbol( m_Driver, m_internalName + ".Pressure.UpperLimit.Max", AuditLevel.Off, true );
					m_ParameterQueue.Enqueue( m_prop_MaxPressure );
				}
			}
		}

		#endregion	// Init

		#region IPump4000_Module Members

		/// <summary>
		/// Clears both busy flags, so a response lost across a reconnect cannot leave the self test
		/// or resistance write blocked.
		/// </summary>
		public Boolean Connect()
		{
			m_bSelftestRunning = false;
			m_bWritingResistance = false;

			return true;
		}

		/// <summary>
		/// Sets the solvent lists to empty strings rather than null, so both getters return ""
		/// after a disconnect.
		/// </summary>
		public Boolean Disconnect()
		{
            m_leftSolventList = "";
            m_rightSolventList = "";
			return true;
		}

		/// <summary>
		/// Returns false only when SelfTestPassed holds 0; a missing property or no value counts as
		/// ready.
		/// </summary>
		public Boolean ReadyForInject()
		{
			if( this.m_prop_SelfTestPassed != null )
			{
				if( this.m_prop_SelfTestPassed.Value.HasValue )
					return this.m_prop_SelfTestPassed.Value.Value != 0;
			}

			return true;
		}

		public String ModuleName()
		{
			return "";
		}

		public IDevice DDKDevice
		{
			get { return this.m_DDKServiceDevice; }
		}

		/// <summary>
		/// Every queued parameter sees every package and takes what belongs to it. The three
		/// branches below are exclusive and match by firmware name.
		/// </summary>
		public void OnStatusChange( Pump4000ComPackage package )
		{
			foreach( IPump4000_Parameter para in m_ParameterQueue )
			{
				if( para != null )
				{
					para.UpdateParameter( package );
				}
			}

			// The operational state is copied into SelfTestPassed; a value that cannot be parsed
			// leaves it unchanged.
			if( package.IsStatusFromProperty( this.m_internalName + ".Operational" ) )
			{
				Int32? v = Pump4000Utilities.GetIntParameterFromResponse( package.Response );
				if( v != null )
				{
					m_prop_SelfTestPassed.Update( v );
				}
			}
            else if (package.IsStatusFromProperty("Flm.CalibTableL"))
            {
                // Example: the response "Water","ACN" becomes Water;ACN. A null or empty response
                // is stored as it is.
                m_leftSolventList = Pump4000Utilities.GetStringParameterFromResponse(package.Response);
                if (String.IsNullOrEmpty(m_leftSolventList) == false)
                {
                    // remove the "," and replace it with ";"
                    m_leftSolventList = m_leftSolventList.Replace(',', ';');
                    // remove the quotation marks
                    m_leftSolventList = m_leftSolventList.Replace("\"", "");
                }
            }
            else if (package.IsStatusFromProperty("Flm.CalibTableR"))
            {
                m_rightSolventList = Pump4000Utilities.GetStringParameterFromResponse(package.Response);
                if (String.IsNullOrEmpty(m_rightSolventList) == false )
                {
                    // remove the "," and replace it with ";"
                    m_rightSolventList = m_rightSolventList.Replace(',', ';');
                    // remove the quotation marks
                    m_rightSolventList = m_rightSolventList.Replace("\"", "");
                }
            }
		}

		/// <summary>
		/// No state depends on the port, so nothing needs to be released.
		/// </summary>
		public void OnRevoked( IPort_User port )
		{

		}

		#endregion	// IPump4000_Module Members

		#region Self Test

		/// <summary>
		/// Reports an error only when the self test is marked failed (0) and the run is both a
		/// ready check and a sample.
		/// </summary>
		private void OnPreflightEnd( PreflightEventArgs args )
		{
			if( this.m_prop_SelfTestPassed != null )
			{
				if( this.m_prop_SelfTestPassed.Value.HasValue )
				{
					if( this.m_prop_SelfTestPassed.Value.Value == 0 )
					{
						if( ( args.RunContext.IsReadyCheck == true ) &&
							( args.RunContext.IsSample == true ) )
						{
							this.m_DDKServiceDevice.AuditMessage( AuditLevel.Error, Mivotor.Pump4000Driver.Properties.Resources.PF_Err_Selftest_Failed );
						}
					}
				}
			}
		}

		/// <summary>
		/// Reports an error during a ready check while an earlier self test is still running.
		/// </summary>
		private void m_cmd_Selftest_OnPreflightCommand( CommandEventArgs args )
		{
			if( this.m_bSelftestRunning == true )
			{
				if( args.RunContext.IsReadyCheck == true )
				{
					this.m_DDKServiceDevice.AuditMessage( AuditLevel.Error, Mivotor.Pump4000Driver.Properties.Resources.PF_Err_SelftestRunning );
				}
			}
		}

		/// <summary>
		/// The flag is set before sending, so a ready check made while the response is pending
		/// already sees the test as running.
		/// </summary>
		private void m_cmd_Selftest_OnCommand( CommandEventArgs args )
		{
			m_bSelftestRunning = true;

			// and now the command
			String cmd = m_internalName + ".Selftest=";
			m_MainDevice.TaskSend( new Pump4000ComPackage( cmd, new Pump4000CommCallback( OnSelfTestResponse ) ) );
		}

		/// <summary>
		/// Success means the test started, so it is marked failed (0) while m_bSelftestRunning
		/// stays set. Finished marks it passed; error and any other result mark it failed and end
		/// the run.
		/// </summary>
		public void OnSelfTestResponse( Pump4000ComPackage package )
		{
			switch( package.Result )
			{
				case ECommunicationResults.success:
					this.m_DDKServiceDevice.AuditMessage( AuditLevel.Normal, Mivotor.Pump4000Driver.Properties.Resources.InitSelfTest );
					this.m_prop_SelfTestPassed.Update( 0 );
					break;

				case ECommunicationResults.finished:
					this.m_DDKServiceDevice.AuditMessage( AuditLevel.Normal, Mivotor.Pump4000Driver.Properties.Resources.SelfTestPassed );
					this.m_prop_SelfTestPassed.Update( 1 );
					this.m_bSelftestRunning = false;
					break;

				case ECommunicationResults.error:
					this.m_DDKServiceDevice.AuditMessage( AuditLevel.Error, Mivotor.Pump4000Driver.Properties.Resources.SelfTestError );

					ParseErrorMessage.ParseAndWriteMessage( this.m_MainDevice, package.Response, m_Driver.ErrorCodesManager );

					this.m_prop_SelfTestPassed.Update( 0 );
					this.m_bSelftestRunning = false;
					break;

				default:
					this.m_DDKServiceDevice.AuditMessage( AuditLevel.Error, Mivotor.Pump4000Driver.Properties.Resources.SelfTestError );
					this.m_prop_SelfTestPassed.Update( 0 );
					this.m_bSelftestRunning = false;
					break;
			}
		}

		#endregion	// Self Test

		#region Set Pressure Zero

		private void m_cmd_SetPressureZero_OnPreflightCommand( CommandEventArgs args )
		{
		}

		/// <summary>
		/// No busy flag is kept here, so each invocation sends its own zeroing command.
		/// </summary>
		private void m_cmd_SetPressureZero_OnCommand( CommandEventArgs args )
		{
			String cmd = m_internalName + ".SetPressureZero=";

			m_MainDevice.TaskSend( new Pump4000ComPackage( cmd, new Pump4000CommCallback( OnSetPressureZeroResponse ) ) );
		}

		/// <summary>
		/// The error and default branches set SelfTestPassed to 0, which makes ReadyForInject
		/// return false until a later self test or Operational status sets it again.
		/// </summary>
		public void OnSetPressureZeroResponse( Pump4000ComPackage package )
		{
			switch( package.Result )
			{
				case ECommunicationResults.success:
					this.m_DDKServiceDevice.AuditMessage( AuditLevel.Normal, Mivotor.Pump4000Driver.Properties.Resources.InitSetPressureZero );
					break;

				case ECommunicationResults.finished:
					this.m_DDKServiceDevice.AuditMessage( AuditLevel.Normal, Mivotor.Pump4000Driver.Properties.Resources.SetPressureZeroPassed );
					break;

				case ECommunicationResults.error:
					this.m_DDKServiceDevice.AuditMessage( AuditLevel.Error, Mivotor.Pump4000Driver.Properties.Resources.SetPressureZeroError );

					ParseErrorMessage.ParseAndWriteMessage( this.m_MainDevice, package.Response, m_Driver.ErrorCodesManager );

					this.m_prop_SelfTestPassed.Update( 0 );
					break;

				default:
					this.m_DDKServiceDevice.AuditMessage( AuditLevel.Error, Mivotor.Pump4000Driver.Properties.Resources.SetPressureZeroError );
					this.m_prop_SelfTestPassed.Update( 0 );
					break;
			}
		}

		#endregion

		#region Write Resistance

		/// <summary>
		/// Called when the user have clicked the Write Resistance Command
		/// </summary>
		private void OnWriteResistance( CommandEventArgs args )
		{
			// While a write is pending, a second request only writes an error message and sends
			// nothing.
			if( m_bWritingResistance == false )
			{
				m_bWritingResistance = true;
				m_MainDevice.TaskSend( new Pump4000ComPackage( "Flm.WriteFlowSelector", new Pump4000CommCallback( OnWriteResistanceResponse ) ) );
			}
			else
				this.m_DDKServiceDevice.AuditMessage( AuditLevel.Error, Mivotor.Pump4000Driver.Properties.Resources.Err_WriteResistanceInProgress );
		}

		/// <summary>
		/// Success leaves the flag set; only finished, error or another result end the write.
		/// </summary>
		public void OnWriteResistanceResponse( Pump4000ComPackage package )
		{
			switch( package.Result )
			{
				case ECommunicationResults.success:
					this.m_DDKServiceDevice.AuditMessage( AuditLevel.Normal, Mivotor.Pump4000Driver.Properties.Resources.WriteResistanceStarted );
					break;

				case ECommunicationResults.finished:
					this.m_DDKServiceDevice.AuditMessage( AuditLevel.Normal, Mivotor.Pump4000Driver.Properties.Resources.WriteResistanceDone );
					m_bWritingResistance = false;
					break;

				case ECommunicationResults.error:
					this.m_DDKServiceDevice.AuditMessage( AuditLevel.Error, Mivotor.Pump4000Driver.Properties.Resources.WriteResistanceError );

					ParseErrorMessage.ParseAndWriteMessage( this.m_MainDevice, package.Response, m_Driver.ErrorCodesManager );

					m_bWritingResistance = false;
					break;

				default:
					this.m_DDKServiceDevice.AuditMessage( AuditLevel.Error, Mivotor.Pump4000Driver.Properties.Resources.WriteResistanceError );
					m_bWritingResistance = false;
					break;
			}
		}

		#endregion

		#region Proportioning Cycles

		private void m_cmd_ResetMixingValveCounter_OnPreflightCommand( CommandEventArgs args )
		{
			// A reset still in progress is reported as a preflight error.
			if( m_bResetPending == true )
			{
				this.m_DDKServiceDevice.AuditMessage( AuditLevel.Error, Mivotor.Pump4000Driver.Properties.Resources.Pf_Err_ResetPropValvesPending );
			}
		}

		/// <summary>
		/// Runs synchronously: it sends one reset per valve and waits for each callback before
		/// going on, so this handler blocks for up to about ten seconds per valve.
		/// </summary>
		private void m_cmd_ResetMixingValveCounter_OnCommand( CommandEventArgs args )
		{
			m_bResetPending = true;
			m_bResetErrorOccurred = false;
			m_bResetCallbackPending = false;

			try
			{
				// Covers valves A, B, C and D, and stops at the first error set by a timeout or a
				// callback.
				for( char valve = 'A'; valve <= 'D'; ++valve )
				{
					if( m_bResetErrorOccurred == true )
						break;

					ResetValveCounter( valve );
				}
			}
			catch
			{
				// for faulty users
			}

			// On error nothing more is written, because the callback or the timeout has already
			// written an abort message.
			if( m_bResetErrorOccurred == false )
			{
				this.m_DDKServiceDevice.AuditMessage( AuditLevel.Normal, Mivotor.Pump4000Driver.Properties.Resources.ResetPropValveFinished );

				// The null check skips raising the event when no handler is subscribed.
				if( OnResetProportioningValves != null )
					OnResetProportioningValves( );
			}
			else
			{
				// don't write value gradient device => already should be written by the error messages
			}

			// All three flags are cleared so the next reset command starts fresh and its preflight
			// passes.
			m_bResetPending = false;
			m_bResetErrorOccurred = false;
			m_bResetCallbackPending = false;
		}

		private void ResetValveCounter( char valve )
		{
			// Example: internal name "Pump" with valve 'B' gives "Pump.CounterValveB".
			String cmd = String.Format( "{0:s}.CounterValve{1:c}", m_internalName, valve );

			// Set before sending so that a callback arriving quickly, which clears it, cannot be
			// overwritten afterwards.
			m_bResetCallbackPending = true;

			DateTime then = DateTime.Now;
			TimeSpan span = new TimeSpan( );

			m_MainDevice.TaskSend( new Pump4000ComPackage( cmd, 0, new Pump4000CommCallback( ResetValveCounterCallback ) ) );

			// Polls every 100 ms until the callback clears the flag or about 10 s pass; with no
			// callback, that is roughly 100 iterations.
			while( m_bResetCallbackPending == true && span.TotalSeconds < 10 )
			{
				span = DateTime.Now - then;
				System.Threading.Thread.Sleep( 100 );
			}

			// A timeout counts as an error, which stops the valve loop in the caller.
			if( m_bResetCallbackPending == true )
			{
				m_DDKServiceDevice.AuditMessage( AuditLevel.Abort, Mivotor.Pump4000Driver.Properties.Resources.ErrorResetProportioningValve );
				m_bResetErrorOccurred = true;
			}
		}

		/// <summary>
		/// Only finished counts as done. Any other result, including success, is written as an
		/// abort and marks the reset as failed; error responses are also parsed.
		/// </summary>
		private void ResetValveCounterCallback( Pump4000ComPackage cmd )
		{
			try
			{
				if( cmd.Result != ECommunicationResults.finished )
				{
					if( cmd.Result == ECommunicationResults.error )
					{
						ParseErrorMessage.ParseAndWriteMessage( this.m_MainDevice, cmd.Response, m_Driver.ErrorCodesManager );
					}

					this.m_DDKServiceDevice.AuditMessage( AuditLevel.Abort, Mivotor.Pump4000Driver.Properties.Resources.ErrorResetProportioningValve );
					this.m_bResetErrorOccurred = true;
				}
			}
			catch
			{

				// for faulty users
			}

			// Cleared after the try, even if writing messages throws, so the waiting loop in
			// ResetValveCounter always ends.
			m_bResetCallbackPending = false;
		}

		#endregion

		#region Max Pressure

		/// <summary>
		/// This parameter should be set to fix pressure after connecting, but it shouldn't be overwritten if value set by the user
		/// so this function will be used to set this parameter only once, so the user has the option to change it. 
		/// </summary>
		internal void ForcePressureUpperLimitMax(Pump4000ComPackage cmd ) {

			// Does nothing for NanoCap units, where the upper pressure limit parameter does not
			// exist.
			if( m_prop_MaxPressure != null ) {
				this.m_prop_MaxPressure.OnSetIntParameterCallback( cmd );
			}
		}

		#endregion  // Max Pressure

		#region Generic Properties

		/// <summary>
		/// Called if user sets a generic double property to a new value.
		/// </summary>
		/// <param name="args">
		/// Call back arguments.
		/// </param>
		private void OnSetGenericDoubleProperty( SetPropertyEventArgs args )
		{
			//
			// double check the callback arguments
			//
			SetDoublePropertyEventArgs doubleArgs = args as SetDoublePropertyEventArgs;
			// Both casts must succeed; any other argument or property kind is ignored without an
			// update.
			IDoubleProperty property = args.Property as IDoubleProperty;

			if( doubleArgs != null && property != null )
			{
				//
				// The property will notify all port users, because other computers
				// attached to this device like to get new values displayed in their instrument panels.
				//
				property.Update( doubleArgs.NewValue );
			}
		}

		/// <summary>
		/// Called if user sets a generic integer property to a new value.
		/// </summary>
		/// <param name="args">
		/// Call back arguments.
		/// </param>
		private void OnSetGenericIntProperty( SetPropertyEventArgs args )
		{
			//
			// double check the callback arguments
			//
			SetIntPropertyEventArgs doubleArgs = args as SetIntPropertyEventArgs;
			// Serves both the GenericBool and the GenericLong properties, since both are
			// IIntProperty.
			IIntProperty property = args.Property as IIntProperty;

			if( doubleArgs != null && property != null )
			{
				//
				// The property will notify all port users, because other computers
				// attached to this device like to get new values displayed in their instrument panels.
				//
				property.Update( doubleArgs.NewValue );
			}
		}

		/// <summary>
		/// Called if user sets a generic string property to a new value.
		/// </summary>
		/// <param name="args">
		/// Call back arguments.
		/// </param>
		private void OnSetGenericStringProperty( SetPropertyEventArgs args )
		{
			//
			// double check the callback arguments
			//
			SetStringPropertyEventArgs doubleArgs = args as SetStringPropertyEventArgs;
			// The new string is stored unchecked; the 162-character limit comes from the string
			// type made in Init.
			IStringProperty property = args.Property as IStringProperty;

			if( doubleArgs != null && property != null )
			{
				//
				// The property will notify all port users, because other computers
				// attached to this device like to get new values displayed in their instrument panels.
				//
				property.Update( doubleArgs.NewValue );
			}
		}

		#endregion
	}
}
