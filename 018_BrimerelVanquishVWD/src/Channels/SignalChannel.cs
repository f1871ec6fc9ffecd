using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using CmHelpers;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.VWD.Config;
using Brimerel.Vanquish.VWD.Properties;

namespace Brimerel.Vanquish.VWD.Channels
{
  //
  // This is a signal channel.
  // Create an object dependent from IChannel
  //
  #pragma warning disable 219
  internal class SignalChannel : IVanquish_Module
  {
    private IVWDDriverInfo m_DriverInfo = null;
    private IChannel m_chl = null;
    private IVanquish_CommunicationLink m_CommLink = null;
    private readonly string m_InternalChannelName = null;
    private string m_channelIDStr = null;
    private double m_signalFactor;
    private string m_ChannelName = null;
    private VWD_ChannelTypes m_ChannelType;
    private ITypeDouble m_signalType = null;
    private DateTime m_latestBaseTimeReset;

    private readonly Driver m_driver = null;
    private readonly uint m_channel_id;

    private VwdPropertyDouble m_prop_Wavelength = null;
    private VwdPropertyDouble m_prop_WavelengthTrue = null;

    private IIntProperty m_prop_AdcIntegrationTime = null;
    private VwdPropertyDouble m_prop_ChannelIntensity = null;
    private VwdPropertyDouble m_prop_ChannelIntensityRef = null;

    private int? m_TInt = null;
    private double m_minAUBL;
    private double m_maxAUBL;
    readonly DataPointInt64[] m_data = new DataPointInt64[1];
    protected const bool ReadOnly = true;
    protected const bool DoNotParseErrorReplies = true;
    readonly Queue<IVanquish_Property> m_parameterQueue = null;

    private int m_debugCountWrittenData;

    private ModelSelectorModelType m_ModelSelectorModelType;
    private double m_MaxWavelength;

    /// <summary>
    /// The channel is not usable until Init has run; most members dereference m_chl or
    /// m_prop_Wavelength, which Init creates.
    /// </summary>
    public SignalChannel(Driver driver, string internalChannelName, uint channel_id)
    {
      m_driver = driver;
      m_channel_id = channel_id;
      m_InternalChannelName = internalChannelName;
      m_parameterQueue = new Queue<IVanquish_Property>();
    }

    #region IVanquish_Module Members
    public void Init(IDriverInfo driver, IVanquish_CommunicationLink commLink, IDevice owner)
    {
      // driver must implement IVWDDriverInfo. Otherwise m_DriverInfo is null and the next line
      // throws.
      m_DriverInfo = (driver as IVWDDriverInfo);
      m_CommLink = commLink;
      m_ChannelName = m_DriverInfo.Cfg.ChannelName(m_InternalChannelName);
      m_channelIDStr = m_DriverInfo.Cfg.ChannelAttachedChannelID(m_InternalChannelName);
      m_ChannelType = m_DriverInfo.Cfg.ChannelType(m_InternalChannelName);
      m_ModelSelectorModelType = (ModelSelectorModelType)m_DriverInfo.Cfg.ModelSelector;

      CmHelpers.UnitConversion uc = new CmHelpers.UnitConversion();
      // The UV model is limited to 750 nm and every other model to 900 nm. This bounds both
      // wavelength types below.
      m_MaxWavelength = m_ModelSelectorModelType == ModelSelectorModelType.DualChannelDetector ? 750.0 : 900.0;

      m_minAUBL = -5;
      m_maxAUBL = 5;

      // ±5 AU expressed in mAU with 5 decimals. StorePoint clamps to the same limits.
      m_signalType = m_DriverInfo.DDK.CreateDouble(m_minAUBL * 1000, m_maxAUBL * 1000, 5);
      m_signalType.Unit = m_DriverInfo.Cfg.ChannelUnit(m_InternalChannelName, "mAU");
      m_signalFactor = m_DriverInfo.Cfg.ChannelFactor(m_InternalChannelName);

      m_chl = m_DriverInfo.DDK.CreateChannelOnInstrument(m_ChannelName, Resources.hidUVchannel,
          m_signalType, owner.InstrumentMap);

      m_chl.PhysicalQuantity = Resources.hidSignalChannelPhysicalQuantity;
      m_chl.SetOwner(owner);
      m_chl.CreateNoiseDriftCalculator(0.1, 3.0, 0.004, 2.0, 3, 0.1, 20.0, 1);
      m_chl.NeedsIntegration = true;
      // Hidden channels are hidden even from administrators. Otherwise the channel is only kept
      // out of the control panel.
      if (m_DriverInfo.Cfg.ChannelIsHidden(m_InternalChannelName))
      {
        m_chl.AuditLevel = AuditLevel.InvisibleEvenForAdministrators;
      }
      else
      {
        m_chl.AuditLevel = AuditLevel.InvisibleInControlPanel;
      }


      if (m_ChannelType == VWD_ChannelTypes.UV)
      {
        // Ideally, we would define this metadata in the XML instead of at runtime.
        // Only that would have required changes at lots of places, so decided for
        // deriving this at runtime.
        // -> make sure to deal with all cases where the Channel function is created
        m_chl.StoreAdditionalInformation($"MappedToFirmwareChannel={m_channel_id - 1};".ToString(
            CultureInfo.InvariantCulture));
      }

      m_chl.StepProperty.AuditLevel = AuditLevel.ModificationInControlPanel |
          AuditLevel.TooltipsForControlPanel; // Make it readable in the control panel - although
                                              // it is Hidden for All

      // Make sure only the Method can change this property
      // hide the MaxAutoStep property for the Human
      m_chl.MaxAutoStepProperty.AuditLevel = AuditLevel.ModificationInControlPanel |
          AuditLevel.TooltipsForControlPanel;

      var prop = m_DriverInfo.DDK.CreateString(3);
      var Prop_InternalName = m_chl.CreateProperty("InternalName", "", prop);
      Prop_InternalName.AuditLevel = AuditLevel.InvisibleEvenForAdministrators;
      Prop_InternalName.Update("#" + m_channel_id);

      // Set Wavelength type after we know upper bound for wavelengths
      var typeWL = m_DriverInfo.DDK.CreateDouble(190, m_MaxWavelength, 0);
      typeWL.Unit = uc.PhysUnitName(UnitConversion.PhysUnitEnum.puNm);

      var prop_Wavelength =
          m_chl.CreateStandardProperty(StandardPropertyID.PeakWavelength, typeWL);
      // Start values are spread by channel id: id 1 gives 225 nm and id 2 gives 250 nm. Both lie
      // within the 190-nm lower bound of typeWL.
      prop_Wavelength.Update(200 + 25 * m_channel_id);
      prop_Wavelength.HelpText = Resources.hidWavelength;

      m_chl.AddPropertyToChannelInfo(prop_Wavelength);

      // This is a VWD-specific property, not part of the standard channel properties
      var typeWL2 = m_DriverInfo.DDK.CreateDouble(190, m_MaxWavelength, 1);
      typeWL2.Unit = uc.PhysUnitName(UnitConversion.PhysUnitEnum.puNm);
      var prop_WavelengthTrue =
          m_chl.CreateProperty("WavelengthTrue", Resources.hidWavelengthTrue, typeWL2);
      prop_WavelengthTrue.Update(200 + 25 * m_channel_id);
      prop_WavelengthTrue.AuditLevel = AuditLevel.InvisibleEvenForAdministrators;

      //  The intensity signals are data channels for DataLogger only
      {
        m_prop_ChannelIntensity = new VwdPropertyDouble(
            m_DriverInfo.DDK, m_chl, "ChannelIntensity", Resources.hidChannelIntensityMeasurement,
            AuditLevel.InvisibleEvenForAdministrators, 0.0, 1000.0, 3,
            UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.puPM));
        m_prop_ChannelIntensity.ValueUpdated += VanquishVWDUtils.ChannelIntensityOnValueUpdated;

        // because the first call to GetIntensityAll must include the cmd_InitializeMeasurement command, we need
        // to submit the command to the Parameter queue of the main device prior to any other channel (hence this cryptic if-statement):
        if (m_channel_id == 1)
        {
          m_driver.MainDevice.AttachSymbolToPropertyQueue(
              m_prop_ChannelIntensity, "Channels.Intensity", (int)m_channel_id - 1, true, false, 10000, false);
        }
        else
        {
          m_driver.MainDevice.AttachSymbolToPropertyQueue(
              m_prop_ChannelIntensity, "Channels.Intensity", (int)m_channel_id - 1, true, false, 10000, true);
        }

        m_prop_ChannelIntensityRef = new VwdPropertyDouble(
            m_DriverInfo.DDK, m_chl, "ChannelIntensityRef",
            Resources.hidChannelIntensityReference,
            AuditLevel.InvisibleEvenForAdministrators, 0.0, 1000.0, 3,
            UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.puPM));
        m_prop_ChannelIntensityRef.ValueUpdated += VanquishVWDUtils.ChannelIntensityOnValueUpdated;
        // because the first call to GetIntensityAll must include the cmd_InitializeMeasurement command, we need
        // to submit the command to the Parameter queue of the main device prior to any other channel (hence this cryptic if-statement):
        if (m_channel_id == 1)
        {
          m_driver.MainDevice.AttachSymbolToPropertyQueue(
              m_prop_ChannelIntensityRef, "Channels.Intensity.Reference", (int)m_channel_id - 1, true, false, 10000, false);
        }
        else
        {
          m_driver.MainDevice.AttachSymbolToPropertyQueue(
              m_prop_ChannelIntensityRef, "Channels.Intensity.Reference", (int)m_channel_id - 1, true, false, 10000, true);
        }
      }

      // attach this property to the queue
      m_prop_Wavelength =
          new VwdPropertyDouble(prop_Wavelength);
      int channelIndex =
          ((int)m_channel_id) - 1; // because the Vanquish HW starts channel numbering at 0
      m_driver.MainDevice.AttachSymbolToPropertyQueue(
          m_prop_Wavelength, "Wavelengths", channelIndex, false, false, 10, false);
      m_prop_Wavelength.Property.ImmediateNotReady = true;
      // Make it writeable so that it has a change handler:
      m_prop_Wavelength.Property.Writeable = true;
      m_prop_Wavelength.ValueResponseHandler += OnValueResponseWavelength;
      m_prop_Wavelength.Property.OnSetProperty += OnSetPropertyWavelengths;
      m_prop_Wavelength.PreflightValueToUpdate += PropWavelengthOnPreflightValueToUpdate;

      //store the device state in the symbol name space
      m_prop_WavelengthTrue =
          new VwdPropertyDouble(prop_WavelengthTrue);
      m_driver.MainDevice.AttachSymbolToPropertyQueue(
          m_prop_WavelengthTrue, "Wavelengths.Value", channelIndex, true, false, 10, false);

      //  The integration time of the A/D converter
      var typeIntegrationTime = m_DriverInfo.DDK.CreateInt(1, 250);
      typeIntegrationTime.Unit = uc.PhysUnitName(UnitConversion.PhysUnitEnum.puMS);
      m_prop_AdcIntegrationTime = m_chl.CreateProperty("AdcIntegrationTime",
          Resources.hidAdcIntegrationTime, typeIntegrationTime);
      m_prop_AdcIntegrationTime.AuditLevel = AuditLevel.InvisibleEvenForAdministrators;

      m_chl.OnTransferPreflightToRun += On_PreflightToRun;
      //   Channel Commands
      //  ==================
      //  These are the commands that are part of each and every channel function.
      //  We add these commands per channel manually - they can have channel-specific handlers

      // Turn data acquisition on
      m_chl.AcquisitionOnCommand.OnCommand += On_AcquisitionOn;

      // Do NOT use "OnPerformCommand. CM4 has a bug. The "PerformCommand" properly allows
      //            batches to use this command. The handler is called, too. If an error occurs on hardware level, an AUDIT message is logged and a
      //            Mivotor.Torrerix.ChromatographyAPI.LocalDriverException is thrown. CM4 - at least the API called 
      //            // GetStatusAll, catches the exception and tries forever to send a new command to the HW. Due to this, we need to use another handler.
      m_chl.AcquisitionOnCommand.OnPreflightCommand += OnPreflight_AcquisitionOn;
      // Turn data acquisition off
      m_chl.AcquisitionOffCommand.OnCommand += On_AcquisitionOff;
      m_chl.AcquisitionOffCommand.OnPreflightCommand += OnPreflight_AcquisitionOff;

      // Called when data is finished (after Acquisition === Off)
      m_chl.OnDataFinished += On_DataFinished;

      // audit level of internally used properties
      m_chl.SignalFactorProperty.AuditLevel = AuditLevel.InvisibleEvenForAdministrators;
      m_chl.TimeStepFactorProperty.AuditLevel = AuditLevel.InvisibleEvenForAdministrators;
      m_chl.TimeStepDivisorProperty.AuditLevel = AuditLevel.InvisibleEvenForAdministrators;
      m_chl.AcquisitionStateProperty.AuditLevel = AuditLevel.InvisibleEvenForAdministrators;

      // no DC filters
      m_chl.StepProperty.Update(0.4); // Force market standard rate of 2.5 Hz
      m_chl.AverageProperty.Update(0);
    }

    private void PropWavelengthOnPreflightValueToUpdate(object sender,
        ValueUpdatedEventArgs args)
    {
      VanquishVWD_BusyState singletonInstance = VanquishVWD_BusyState.GetSingletonInstance();
      bool alreadyInProgress = singletonInstance.IsBusy(BusyFlag.WavelengthSwitchInProgress);

      // Only channel 1 rejects a second switch. Other channels go on to the manual checks even
      // while a switch is in progress.
      if ((m_channel_id == 1) && alreadyInProgress)
      {
        m_driver.DDKMainDevice.AuditMessage(
            AuditLevel.Error, Resources.Err_WavelengthSwitchAlreadyInProgress);
        // only Channel1 needs to put up a message
        // and the only thing to protect against is 2 wavelength switches at the same time.
        return;
      }

      if (args.RunContext.IsManual)
      {
        // In manual mode a wavelength change during a running acquisition is only allowed for
        // single-channel acquisition. When no acquisition is running, no check is made here.
        if (m_driver.MainDevice.IsAcqRunning() &&
            (m_driver.MainDevice.AcquisitionController.IsSingleChannelAcquisition == false))
        {
          // changing a VWD wavelength in manual while Multichannel collection is underway is not allowed
          m_driver.DDKMainDevice.AuditMessage(
              AuditLevel.Error, Resources.Err_WavelengthSwitching_For_SingleChannelOnly);
          return;
        }

        if (m_driver.MainDevice.IsAcqRunning())
        {
          CheckManualWavelengthToSet(args);
        }
      }
    }

    private void CheckManualWavelengthToSet(ValueUpdatedEventArgs args)
    {
      ValueUpdatedEventArgsDouble args2 = args as ValueUpdatedEventArgsDouble;
      // Only double-valued updates are checked; any other argument type passes without a lamp or
      // ramp check.
      if (args2 == null)
      {
        return;
      }

      bool isRunning = m_driver.MainDevice.IsAcqRunning();

      // check if the wavelength requires any ramps

      if (args.RunContext.IsManual && isRunning)
      {
        // if acquisition is already running, and if wavelength change in manual is requested ... 
        MethodPropertyController pc =
            new MethodPropertyController(m_driver.MainDevice, args.RunContext, false);
        // ... fake a method
        pc.InitializeForManualWavelengthChange(m_driver.MainDevice);
        // ... and set the wavelength
        pc.SetWavelength((int)m_channel_id - 1, args2.NewValue);
        pc.CheckLamps();
      }
    }

    /// <summary>
    /// The Collector has no knowledge that the VWD device actually has a wavelength-switch that can only be performed serially, not in parallel. As a result,
    /// commands affecting one channel only don't stop VWD from being used further. The Wavelength property change can get called using different interfaces
    /// and using different property attribute values. Hence, we have to protect all interfaces in the same fashion.
    /// OnSetProperty is in the design path and used by the Control Panel and Panel Controls.
    /// </summary>
    /// <param name="args"></param>
    private void OnSetPropertyWavelengths(SetPropertyEventArgs args)
    {
      VanquishVWD_BusyState singletonInstance = VanquishVWD_BusyState.GetSingletonInstance();
      // Only channel 1 takes the wavelength-switch lock; the other channels only wait on it.
      // Taking the lock here means channel 1 also waits below until OnValueResponseWavelength
      // releases it or the wait runs out.
      if (m_channel_id == 1)
      {
        if (singletonInstance.IsBusy(BusyFlag.WavelengthSwitchInProgress))
        {
          // have no wavelength switch in parallel:
          m_driver.DDKMainDevice.AuditMessage(
              AuditLevel.Error, Resources.Err_WavelengthSwitchAlreadyInProgress);
          return;
        }
        singletonInstance.SetBusy(BusyFlag.WavelengthSwitchInProgress, true);
      }

      // 2 seconds is not good, but we need to hurry up
      for (int delayLoop = 0;
          singletonInstance.IsBusy(BusyFlag.WavelengthSwitchInProgress) && (delayLoop < 200);
          delayLoop++)
      {
        System.Threading.Thread.Sleep(10);
      }
    }

    private void OnValueResponseWavelength(VanquishCommPackage cmd)
    {
      VanquishVWD_BusyState singletonInstance = VanquishVWD_BusyState.GetSingletonInstance();
      var result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
      if (result == ECommunicationResults.Success)
      {
        // The firmware answers in tenths of a nm, and int? division truncates: 2540 becomes 254,
        // and 2545 also becomes 254. A null parameter updates the property with null.
        int? wavelength =
            VanquishUtilities.GetIntParameterFromResponse(cmd.Response, (int)m_channel_id - 1);
        m_prop_Wavelength.Property.Update(wavelength / 10);
        if (m_channel_id == 1)
        {
          singletonInstance.SetBusy(
              BusyFlag.WavelengthSwitchInProgress, false); // give up the lock
        }
      }
      else if (result == ECommunicationResults.Busy)
      {
        // Busy keeps the lock held, so waiters in OnSetPropertyWavelengths keep waiting until
        // another response or their 2 s limit.
        if (m_channel_id == 1)
        {
          // Take back the lock! Hopefully not forever ... :-)
          singletonInstance.SetBusy(BusyFlag.WavelengthSwitchInProgress, true);
        }
      }
      else if (result == ECommunicationResults.FirmwareError)
      {
        // Release the lock before parsing the error so that a failing parse cannot leave the lock
        // held.
        if (m_channel_id == 1)
        {
          // no wait a moment longer. Give up the lock!
          singletonInstance.SetBusy(BusyFlag.WavelengthSwitchInProgress, false);
        }
        ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
      }
      else
      {
        // Every result other than Busy ends with the lock released for channel 1.
        if (m_channel_id == 1)
        {
          // give up the lock
          singletonInstance.SetBusy(BusyFlag.WavelengthSwitchInProgress, false);
        }
      }
    }


    public bool Connect()
    {
      // signal factor is calculated according to the settings in the configuration:
      m_chl.SignalFactorProperty.Update(m_signalFactor / 100000000.0);
      System.Diagnostics.Trace.WriteLine(
          @"************************************************************************************");
      System.Diagnostics.Trace.WriteLine(
          @"SignalChannel::Connect() m_chl.SignalFactorProperty = " +
          m_chl.SignalFactorProperty.Value.ToString() + " m_signalFactor=" +
          m_signalFactor.ToString() + "  m_signalFactor/1e8 = " +
          ((m_signalFactor / 100000000.0).ToString()));

      // Each connect starts the channel in the Off state, which isAcqRunning reads as not running.
      m_chl.AcquisitionStateProperty.Update((int)AcquisitionStates.Off);

      return true;
    }

    public bool Disconnect()
    {
      return true;
    }

    public bool ReadyForInject()
    {
      return true;
    }

    public string ChannelName()
    {
      return m_ChannelName;
    }

    public string ModuleName()
    {
      // Example: name "UV_1" with type Signal gives "Channel__UV_1__Signal".
      return "Channel__" + m_ChannelName + "__" + m_ChannelType;
    }

    public IDevice DDKDevice
    {
      get { return m_chl; }
    }

    public void OnStatusChange(VanquishCommPackage package)
    {
      foreach (IVanquish_Property prop in m_parameterQueue)
      {
        // Null entries in the queue are skipped.
        if (prop != null)
        {
          prop.UpdateParameter(package);
        }
      }
    }

    public void OnRevoked(IPort_User port)
    {
      // This is called when control over the driver port is taken away. So far, CM4-specific.
    }

    /// <summary>
    /// A signal channel has no child modules; callers get null, not an empty sequence.
    /// </summary>
    public IEnumerable<IVanquish_Module> ChildModules
    {
      get { return null; }
    }

    #endregion

    #region ChannelCommands

    void On_AcquisitionOn(CommandEventArgs e)
    {
      m_driver.MainDevice.CheckShutterOpenAtStartOfAcquisition(e.RunContext, m_chl);

      TracerSingleton.Instance.DumpWithTime("-- " + Channel.Name + "On_AcquisitionOn");

      // Restart the trace of the first 20 stored points.
      m_debugCountWrittenData = 0;
      // Factor and divisor 1 leave the time step unscaled for this acquisition.
      m_chl.TimeStepFactorProperty.Update(1);
      m_chl.TimeStepDivisorProperty.Update(1);
      // call the generic "On acquistion on handler": gets the original time stamp, etc

      m_driver.MainDevice.StartChannel(e.RetentionTime, this);
    }

    private void On_AcquisitionOff(CommandEventArgs e)
    {
      TracerSingleton.Instance.DumpWithTime("-- " + Channel.Name + "On_AcquisitionOff");

      // -1 lets StorePoint trace the first point that arrives after acquisition off.
      m_debugCountWrittenData = -1;
    }

    void On_DataFinished(DataFinishedEventArgs e)
    {
      TracerSingleton.Instance.DumpWithTime("-- " + Channel.Name + "On_DataFinished");

      // -2 lets StorePoint trace one late point after the data has finished.
      m_driver.MainDevice.StopChannel(this);
      m_debugCountWrittenData = -2;
    }

    void On_PreflightToRun(PreflightEventArgs e)
    {
      /* Inject in CM4 is used to try to keep events, etc without offsets vs. each other, and adjust for precision in the retention time
       * and base time reported by the instrument vs the times recorded in torrerix. Because Vanquish devices do not change time like 
       * ancient models, and do not recognize run name, they do not manage base time.
       * therefore the base time for Vanquish HW is based on when the last run occurred. 
       *
       * The current Plugin Writing guid says that injection should not be used for deciding on whether Chromatographic metadata
       * needs to be created or not. Better use AcquisitionStarted.
       */

      m_latestBaseTimeReset = System.DateTime.Now;
      // inject time is SystemTimeAndDate.Now (injection time)

      bool containsAcquisitionCommand = false;
      bool containsStepTime = false;
      foreach (var programStep in e.RunContext.ProgramSteps)
      {
        ICommandStep cStep = programStep as ICommandStep;
        if ((cStep != null) && cStep.Command == m_chl.AcquisitionOnCommand)
        {
          containsAcquisitionCommand = true;
        }
        IPropertyAssignmentStep pStep = programStep as IPropertyAssignmentStep;
        if ((pStep != null) && pStep.Value.Property == m_chl.StepProperty)
        {
          containsStepTime = true;
        }
      }
      // No "Detection::Step" command in the run - add it: it does no harm  
      if (containsAcquisitionCommand)
      {
        // Zero is replaced by 1 and logged, so the run records the value it actually used.
        if (m_chl.AverageProperty.Value == 0)
        {
          //  The VWD can not filter the noise. 
          m_chl.AverageProperty.Update(1);
          ((IProperty)m_chl.AverageProperty).LogValue();
        }
        if (!containsStepTime)
        {
          // calculate the rate of the firmware for idle times in temperature & lamp ignition phase and adjust the rate printed into the chromatogram:
          double? DCR = m_driver.MainDevice.Preflight_DCR(e.RunContext);

          //This calculation says this is for getting the real hardware iterations per second: Hardware iterations per Second
          double? requestedCollectionRate = (DCR is null) ? null : 1.0 / (double)DCR;
          if (requestedCollectionRate is not null)
          {
            // Compared in whole hundredths after truncation, so a difference below 0.01 does not
            // rewrite or log the step. Example: 0.4 against 0.4 gives 40 == 40, so nothing is
            // updated.
            if (((int)(requestedCollectionRate.Value * (double)100)) !=
                (int)(m_chl.StepProperty.Value.Value * 100))
            {
              m_chl.StepProperty.Update(requestedCollectionRate.Value);
              ((IProperty)m_chl.StepProperty).LogValue();
            }
          }
        }
      }
    }

    void OnPreflight_AcquisitionOn(CommandEventArgs e)
    {
      PreflightTracker pt = new PreflightTracker(e.RunContext);

      // Only allow the command to succeed if there is no acquisition in progress
      int? state = pt.CurrentValue(m_driver.MainDevice.PropertyAcqState.Property);
      // A null state also counts as not Off and leads to the warning. This is only a warning: the
      // command is not stopped, and the busy preflight below still runs.
      if (state != (int)AcquisitionStates.Off && e.RunContext.IsManual)
      {
        m_chl.AuditMessage(AuditLevel.Warning,
            Resources
                .Err_Cannot_change_nof_channels_while_acq);
      }

      m_driver.MainDevice.PreexecPreflightBusyBeforeRun(e);
    }

    void OnPreflight_AcquisitionOff(CommandEventArgs e)
    {
      // In demo mode the channel is told here, in preflight, that no more data will come.
      if (m_driver.Cfg.IsDemoMode)
      {
        m_chl.NoMoreData();
      }
    }
    #endregion

    #region StorePoint
    internal void StorePoint(int timeStampMs, int absorbtionDataSum, uint nofSamples,
        bool isAutozero)
    {
      double volts = 0.0;

      if (nofSamples != 0)
      {
        // The sum is divided by 1e8 whatever nofSamples is; with nofSamples 0 the point is still
        // stored, as 0. For example, a sum of 150,000,000 gives 1.5.
        volts = absorbtionDataSum / 100000000.0;
        // this value is later multiplied by dbSignalFactor ... 
      }

      // Clamp to ±5 so that after the ×1000 below the value stays inside the ±5000 range of
      // m_signalType created in Init.
      if (volts < m_minAUBL)
      {
        volts = m_minAUBL;
      }

      if (volts > m_maxAUBL)
      {
        volts = m_maxAUBL;
      }

      // store this
      DoubleDataPoint point = new DoubleDataPoint(timeStampMs, volts);
      // Retention is cast to long before the ×1000×1000, so the product is computed in 64 bits and
      // cannot overflow int. The ×m_signalFactor / SignalFactorProperty pair cancels the
      // factor/1e8 set in Connect. Example: 1.5 → 1500 → 1500·1e8 stored, and 1500·factor after
      // the channel applies its signal factor.
      m_data[0] = new DataPointInt64(((long)(point.Retention) * 1000 * 1000),
          (long)((point.Data * 1000) * m_signalFactor / m_chl.SignalFactorProperty.Value.Value));
      // and then dbSignalFactor is applied: hence we need to apply the inverse operation of this already here

      if (!Double.IsInfinity(m_data[0].Data) && !Double.IsNaN(m_data[0].Data))
      {
        // m_data is a one-element buffer; every StorePoint overwrites it with the newest point.
        m_chl.UpdateDataEx(m_data);

        // Trace counter states: 0 to 19 traces the first 20 points after acquisition on; -1 (set
        // by off) and -2 (set by data finished) trace exactly one more point and then switch to
        // -99, which is silent.
        if ((m_debugCountWrittenData >= 0) && (m_debugCountWrittenData < 20))
        {
          TracerSingleton.Instance.DumpWithTime(Channel.Name + " - StorePoint No.: " +
              m_debugCountWrittenData + " timeStampMs: " + timeStampMs.ToString());
          m_debugCountWrittenData++;
        }

        if (m_debugCountWrittenData == -1)
        {
          TracerSingleton.Instance.DumpWithTime(Channel.Name + " - StorePoint No.: " +
              m_debugCountWrittenData + " timeStampMs: " + timeStampMs.ToString());
          m_debugCountWrittenData = -99;
        }

        if (m_debugCountWrittenData == -2)
        {
          TracerSingleton.Instance.DumpWithTime(Channel.Name + " - StorePoint No.: " +
              m_debugCountWrittenData + " timeStampMs: " + timeStampMs.ToString());
          m_debugCountWrittenData = -99;
        }
      }
      else
      {
        TracerSingleton.Instance.DumpWithTime(Channel.Name + @" NaN=" + Double.IsNaN(m_data[0].Data)
            + @" IsInfinity=" + Double.IsInfinity(m_data[0].Data));
      }
    }
    #endregion

    internal bool isAcqRunning()
    {
      // Any state other than Off counts as running.
      return (m_chl.AcquisitionStateProperty.Value.Value != (int)AcquisitionStates.Off);
    }

    #region HandleAcqCommandErrors

    /// <summary>
    /// Deal with problems when reacting to off and on commands.
    /// </summary>
    /// <param name="cmd"></param>
    /// <param name="what"></param>
    private void HandleAcqCommandErrors(VanquishCommPackage cmd, string what)
    {
      string errorText;
      string cause;
      AuditLevel auditLevel;

      switch (VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd))
      {
        case ECommunicationResults.FirmwareError:
          ParseErrorMessage.ParseMessage(
              cmd.Response, m_CommLink.FirmwareErrorList, out errorText, out cause, out auditLevel);
          DDKDevice.AuditMessage(AuditLevel.Error,
              string.Format(Resources.ErrAcquisitionCommandSegment_F, what, errorText));
          DDKDevice.AuditMessage(
              AuditLevel.InvisibleEvenForAdministrators,
              string.Format("Command was {0}", cmd.SendString));
          break;

        case ECommunicationResults.Busy:
          // Should not happen! Schedule another retry
          break;

        case ECommunicationResults.Success:
          // this isn't an error.
          break;

        default:
          DDKDevice.AuditMessage(AuditLevel.Error,
              string.Format(Resources.ErrAcquisitionCommandSegment_F, what,
                  Resources.UnknownError));
          DDKDevice.AuditMessage(
              AuditLevel.InvisibleEvenForAdministrators,
              string.Format("Command was {0}", cmd.SendString));
          break;
      }
    }
    #endregion

    #region Properties
    internal IChannel Channel
    {
      get { return m_chl; }
    }

    internal string ChannelID
    {
      // shows up in the generic trace of the driver in "SendCommand"
      get
      {
        // Null when no attached channel id is configured. Otherwise the id gets a leading "@".
        if (String.IsNullOrEmpty(m_channelIDStr))
        {
          return null;
        }

        return "@" + m_channelIDStr;
      }
    }

    internal double? Wavelength
    {
      get { return m_prop_Wavelength.Property.Value; }
      set { m_prop_Wavelength.Property.Update(value); }
    }

    internal IDoubleProperty PropWavelength
    {
      get { return m_prop_Wavelength.Property; }
    }

    internal int? IntegrationTime
    {
      set
      {
        // Set-only: the value is kept in m_TInt and pushed to the hidden AdcIntegrationTime
        // property. A null value is passed through as it is.
        m_TInt = value;
        m_prop_AdcIntegrationTime.Update(m_TInt);
      }
    }
    #endregion
  }
  #pragma warning restore 219
}
