using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.Query;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.Pump3x00.EditorPlugIn.Properties;
using System;
using System.Linq;

namespace Mivotor.DDK.V2.Pump3x00.EditorPlugIn.MethodTransfer
{
  using Torrerix.DDK.V2.InstrumentMethodEditor;

  internal class VanquishBinaryTransfer : MethodTransferBase, IMethodTransferModule
  {
    // ---------------------------------------------------------------------
    #region // Construction

    internal VanquishBinaryTransfer(ISymbol mainDevice, string targetDeviceId) :
      base(mainDevice, targetDeviceId)
    {
      // Gradient settings are kept until a source with selector assignments is found.
      RemoveGradientSettings = false;
    }

    #endregion

    /// <summary>
    /// Other targets return None. The source driver id is not examined here.
    /// </summary>
    public TranslationCapability GetTranslationCapability(string sourceDriverId)
    {
      var translationCapability = TranslationCapability.None;

      switch (m_TargetDeviceId)
      {
        case DriverId.VPUMP_ISOCRATIC:
          translationCapability = TranslationCapability.Translate;
          break;
        case DriverId.VPUMP_QUATERNARY:
          translationCapability = TranslationCapability.Translate;
          break;
        case DriverId.VPUMP_DUAL:
          // The dual pump can only be partly translated, because its pump layout may not match.
          translationCapability = TranslationCapability.PartlyTranslate;
          break;
      }
      return translationCapability;
    }

    public bool ResponsibleFor(string sourceDriverId)
    {
      var responsible = false;

      // VPUMP_BINARY is the only source this module takes.
      if (sourceDriverId == DriverId.VPUMP_BINARY)
        responsible = true;

      return responsible;
    }

    public void GetTranslateTarget(QueryTargetDeviceEventArgs queryArgs)
    {
      // In the case where the source device is the main device, just transfer
      // to the first instance of the target main device driver that is found.

      var sourceMainDevice = GetSourceMainDevice(queryArgs.SourceDevice);

      if (queryArgs.SourceDevice.Path.Equals(sourceMainDevice.Path, StringComparison.InvariantCulture))
      {
        queryArgs.MatchLevel = GetModuleMatchLevel(queryArgs.SourceDriverID);
        queryArgs.DefaultTargetDevicePath = m_MainDevice.Path;
        return;
      }

      // When the source device has the same pattern of main device plus device name, find the target
      // device that matches. The source device could also be a 'leak' or a 'module' type.

      if (queryArgs.SourceDevice.Name.StartsWith(sourceMainDevice.Name, StringComparison.InvariantCulture))
      {
        // Example: source main "Pump" and source "PumpLeak" give the suffix "Leak", which is
        // looked up as the target main name plus "Leak".
        var sourceDeviceOffset = queryArgs.SourceDevice.Name.Substring(sourceMainDevice.Name.Length);

        // Fetch the first target device that matches the pattern
        var targetDevice = FindTargetDeviceByName(m_MainDevice.Name + sourceDeviceOffset, m_MainDevice);
        if (targetDevice != null)
        {
          queryArgs.MatchLevel = GetModuleMatchLevel(queryArgs.SourceDriverID);
          queryArgs.DefaultTargetDevicePath = targetDevice.Path;
          return;
        }
      }

      // Find the first pump sub-device with a property similar to the flow rate name, which means it is most probable an appropriate pump device
      var sourcePumpSubDeviceIndex = 0;
      // Pump sub-devices are recognised by a "Flow" child that is a struct or a numeric property.
      // TranslateSymbol accepts only the struct form.
      var sourcePumpDevices = sourceMainDevice.Children
              .OfType<IDevice>()
              .Where(device => device.Children
              .Any(symbol => (symbol is IStruct || symbol is INumericProperty) && symbol.Name.Equals("Flow", StringComparison.InvariantCulture)));
      // Materialized because the sequence is walked in the loop and its Length is read again
      // inside it.
      var sourcePumpDevicesArr = sourcePumpDevices as IDevice[] ?? sourcePumpDevices.ToArray();

      foreach (var sourcePumpSubDevice in sourcePumpDevicesArr)
      {
        if (queryArgs.SourceDevice.Path.Equals(sourcePumpSubDevice.Path, StringComparison.InvariantCulture))
        {
          // The index is the position among source pump sub-devices, and it selects the target
          // pump at the same position.
          GetTargetForPump(queryArgs, sourcePumpSubDeviceIndex);

          //for Quaternary - show a specific message when we can't translate between the dual and quaternary version of the pump
          if ((sourcePumpDevicesArr.Length == 1 && PumpDevices.Count > 1) || (sourcePumpDevicesArr.Length > 1 && PumpDevices.Count == 1) || (sourcePumpDevicesArr.Length > 1 && PumpDevices.Count > 1))
            queryArgs.IncompatibilityWarning = Resources.IncompatibilityPumpDevices;

          return;
        }

        // Handles direct children of a source pump sub-device.
        if (queryArgs.SourceDevice.Parent != null && queryArgs.SourceDevice.Parent.Path.Equals(sourcePumpSubDevice.Path, StringComparison.InvariantCulture))
        {
          GetTargetForPumpSubDevice(queryArgs, sourcePumpSubDevice);
          return;
        }
        ++sourcePumpSubDeviceIndex;
      }

      // We've checked the source device and all of its parents, can't do anything else
      //
      // Special case handling for switch devices. To allow translation of switch devices that
      // are not selected in the Instrument Configuration the 'demand state action' is queried from
      // the source device. The aliases are not matched, only the index (order) is used.
      // The incoming relay device associated with input definitions are matched, too.

      var sourceRelayDeviceIndex = GetSourceRelayDeviceIndex(sourceMainDevice, queryArgs.SourceDevice);
      // Relay devices are matched by order only, never by alias.
      if (sourceRelayDeviceIndex >= 0)
      {
        var targetRelayDeviceCollection = FindTargetRelayDevices();
        foreach (var device in targetRelayDeviceCollection)
        {
          queryArgs.MatchingTargetDevicePaths.Add(device.Path);
        }

        // If the queryArgs.MatchingTargetDevicePaths[] table is filled with content, assign the device with
        // the corresponding index to the queryArgs.DefaultTargetDevicePath. The queryArgs.MatchingTargetDevicePaths
        // is filled with names of configured devices in Instrument Configuration, but the queryArgs.DefaultTargetDevicePath
        // can be empty if the corresponding device name is not configured.
        if (queryArgs.MatchingTargetDevicePaths.Count > sourceRelayDeviceIndex)
        {
          queryArgs.DefaultTargetDevicePath = queryArgs.MatchingTargetDevicePaths[sourceRelayDeviceIndex];
          queryArgs.MatchLevel = GetModuleMatchLevel(queryArgs.SourceDriverID);
        }
        else if (queryArgs.MatchingTargetDevicePaths.Count > 0)
        {
          queryArgs.DefaultTargetDevicePath = string.Empty;
          queryArgs.MatchLevel = GetModuleMatchLevel(queryArgs.SourceDriverID);
        }
      }
      else
      {
        var sourceInputDeviceIndex = GetSourceInputDeviceIndex(sourceMainDevice, queryArgs.SourceDevice);
        if (sourceInputDeviceIndex >= 0)
        {
          var targetInputDeviceCollection = FindTargetInputDevices();
          foreach (var device in targetInputDeviceCollection)
          {
            queryArgs.MatchingTargetDevicePaths.Add(device.Path);
          }

          if (queryArgs.MatchingTargetDevicePaths.Count > sourceInputDeviceIndex)
          {
            queryArgs.DefaultTargetDevicePath = queryArgs.MatchingTargetDevicePaths[sourceInputDeviceIndex];
            queryArgs.MatchLevel = GetModuleMatchLevel(queryArgs.SourceDriverID);
          }
          else if (queryArgs.MatchingTargetDevicePaths.Count > 0)
          {
            queryArgs.DefaultTargetDevicePath = string.Empty;
            queryArgs.MatchLevel = GetModuleMatchLevel(queryArgs.SourceDriverID);
          }
        }
      }
    }

    private void GetTargetForPumpSubDevice(QueryTargetDeviceEventArgs queryArgs, IDevice sourcePumpDevice)
    {
      //for Quaternary - find pump device by parent path and then find dedicated sub sevice
      var parentDevice = PumpDevices.FirstOrDefault(d => d.Path == queryArgs.TargetParentDevicePath); //it is possible that we cannot map the dual pump to the quaternary pump, in this case being null
      if (parentDevice != null)
      {
        ISymbol targetPumpSubDevice = null;

        //HPG - translate MoveRail
        if (queryArgs.SourceDevice is IChannel channel && queryArgs.SourceDevice.AuditLevel == AuditLevel.Minor)
        {
          targetPumpSubDevice = parentDevice.Children.OfType<IChannel>().FirstOrDefault(d => d.AuditLevel == AuditLevel.Minor);
        }
        else
        {
          if (queryArgs.SourceDevice.Name.StartsWith(sourcePumpDevice.Name, StringComparison.InvariantCulture))
          {
            var targetPumpSubDeviceSuffix = queryArgs.SourceDevice.Name.Substring(sourcePumpDevice.Name.Length);
            targetPumpSubDevice = FindTargetDeviceByName(parentDevice.Name + targetPumpSubDeviceSuffix, parentDevice);

            // For all DGponen PumpBlockX and Blockx_Wellness symbols,
            // the ones with the lower case 'block' have no direct mapping in the vanquish driver.
            // They have to be translated to either %PumpBlockService for normal Blockx devices or %PumpBlockWllness for Blockx_Wellness devices
            if (targetPumpSubDevice == null && !IsHPG(queryArgs.SourceDriverID))
            {
              if (queryArgs.SourceDevice.Name.EndsWith("Block", StringComparison.InvariantCulture))
              {
                targetPumpSubDevice = targetPumpSubDeviceSuffix.StartsWith("_Wellness", StringComparison.InvariantCulture)
                                      ? FindFirstPumpBlockWellnessDevice(parentDevice)
                                      : FindFirstPumpBlockServiceDevice(parentDevice);
              }
            }

            //dal workstation special handling
            if (targetPumpSubDevice == null)
            {
              // Last try: the unchanged source name under the target pump.
              targetPumpSubDevice = FindTargetDeviceByName(queryArgs.SourceDevice.Name, parentDevice);
            }
          }
        }

        if (targetPumpSubDevice != null)
        {
          queryArgs.MatchLevel = GetModuleMatchLevel(queryArgs.SourceDriverID);
          queryArgs.DefaultTargetDevicePath = targetPumpSubDevice.Path;
        }
      }

      // We only have those devices to translate, but if we are here, source device exists in receiver
      if (queryArgs.MatchLevel == ModuleMatchLevel.None && queryArgs.MatchingTargetDevicePaths.Count > 0)
      {
        queryArgs.MatchLevel = GetModuleMatchLevel(queryArgs.SourceDriverID);
        queryArgs.DefaultTargetDevicePath = string.Empty;
      }
    }

    // ---------------------------------------------------------------------
    #region // Symbol translation

    internal bool RemoveGradientSettings { get; set; }

    // In general, the missing properties are the target configuration
    // strings (%A1_Equate, %A2_Equate... etc), %SmartStroke,
    // %SmartStrokeOutsideQueueRun, and the gradient properties.

    #endregion

    public void TranslateSymbol(TranslateSymbolEventArgs args)
    {
      // Only pump devices with a "Flow" struct count here. A numeric "Flow" property is not
      // enough.
      var sourcePumpDevices = GetSourceMainDevice(args.SourceSymbol)
              .Children
              .OfType<IDevice>()
              .Where(device => device.Children
              .Any(symbol => symbol is IStruct && symbol.Name.Equals("Flow", StringComparison.InvariantCulture)));

      foreach (IDevice device in sourcePumpDevices)
      {
        if (args.SourceSymbol.Parent == device)
        {
          switch (args.SourceSymbol.Name)
          {
            case "%A1_Equate":
            case "%A2_Equate":
            case "%A3_Equate":
            case "%B1_Equate":
            case "%B2_Equate":
            case "%B3_Equate":
            case "SmartStroke":
            case "SmartStrokeOutsideQueueRun":
              // An empty target path drops the symbol from the transferred method.
              args.TargetSymbolPath = string.Empty;
              break;
          }
        }

        if (RemoveGradientSettings)
        {
          // Value and Equate inside the %A and %B structs of the pump device are dropped together
          // with the structs themselves.
          if (args.SourceSymbol.Parent is IStruct struc)
          {
            if (struc.Parent == device &&
                (struc.Name.Equals("%A") || struc.Name.Equals("%B")))
            {
              switch (args.SourceSymbol.Name)
              {
                case "Value":
                case "Equate":
                  args.TargetSymbolPath = string.Empty;
                  break;
              }
            }
          }
          else if (args.SourceSymbol.Parent == device)
          {
            switch (args.SourceSymbol.Name)
            {
              case "%A":
              case "%B":
              case "%A_Selector":
              case "%B_Selector":
                args.TargetSymbolPath = string.Empty;
                break;
            }
          }
        }
      }
    }

    // ---------------------------------------------------------------------
    #region // General

    public void CollectActionsAndMessages(CollectActionsAndMessagesEventArgs queryArgs)
    {
      foreach (var targetPumpDevice in PumpDevices) //also check for multiple solvent selectors in multiple pump devices
      {
        // Pairs each target pump with the source child whose default target is that pump. Target
        // pumps with no such source are skipped.
        var sourcePumpDevice = queryArgs.SourceDevice.Children.OfType<IDevice>().FirstOrDefault(c => queryArgs.DeviceNameMapping.DefaultTargetDevice(c.Path) == targetPumpDevice);

        if (sourcePumpDevice != null)
        {
          var mapping = new SolventSelectorMapping(sourcePumpDevice, queryArgs.EditMethod);

          // Remove solvent settings in stages if the target does not have enough selectors
          var validSolventCount = SolventCount(targetPumpDevice);
          if (mapping.SolventsUsed > validSolventCount)
          {
            var msg = string.Format(Resources.TransferTooManySolvents, mapping.SolventsUsed, validSolventCount);
            queryArgs.Messages.AddMessage(Mivotor.Torrerix.DDK.V2.Symbols.AuditLevel.Warning, msg);
          }
          else
          {
            // If the source method has selector assignments, all gradient settings
            // must be removed for the properties A, B, and the selector properties.
            RemoveGradientSettings = mapping.SelectorAssignments;


            // First, a full translation of the equate properties
            SelectorTranslation_EquateNames(queryArgs.EditMethod, sourcePumpDevice, targetPumpDevice, mapping, queryArgs.StoredActions);

            // Second, and only when the assignments are dynamic, translate the gradient steps
            if (mapping.SelectorAssignments)
            {
              SelectorTranslation_GradientSteps(queryArgs.EditMethod, sourcePumpDevice, targetPumpDevice, mapping, queryArgs.StoredActions);
            }

            // Third, if any unused selectors exist in the target, set the target gradient to zero for this solvent
            if (validSolventCount > 3 && mapping.SolventsUsed <= 3)
            {
              AddGradient_ZeroValue(targetPumpDevice, queryArgs.EditMethod, "%D", queryArgs.StoredActions, false);
            }
            if (validSolventCount > 2 && mapping.SolventsUsed <= 2)
            {
              AddGradient_ZeroValue(targetPumpDevice, queryArgs.EditMethod, "%C", queryArgs.StoredActions, false);
            }
            if (validSolventCount > 1 && mapping.SolventsUsed == 1)
            {
              AddGradient_ZeroValue(targetPumpDevice, queryArgs.EditMethod, "%B", queryArgs.StoredActions, false);
            }
          }

          // The flow and pressure checks run even when too many solvents were reported.
          if (IsFlowOutOfRange(queryArgs.EditMethod, sourcePumpDevice, targetPumpDevice))
          {
            queryArgs.Messages.AddMessage(Mivotor.Torrerix.DDK.V2.Symbols.AuditLevel.Warning, Resources.TransferFlowLimitExceeded);
          }
          CheckPressureLimits(queryArgs.EditMethod, sourcePumpDevice, targetPumpDevice, queryArgs.StoredActions);
        }
      }
    }

    private void SelectorTranslation_EquateNames(IEditMethod editMethod, ISymbol sourcePumpDevice, ISymbol targetPumpDevice,
      SolventSelectorMapping mapping, IMethodTransferActionCollection actions)
    {
      // Updates solvent equate names
      foreach (var stage in editMethod.Stages)
      {
        foreach (var timeStep in stage.TimeSteps)
        {
          foreach (var sym in timeStep.SymbolSteps)
          {
            if (sym is IPropertyStep propertyStep &&
                sym.Symbol.Parent == sourcePumpDevice &&
                sym.Symbol.Name.EndsWith("_Equate"))
            {
              var symValue = (sym as IPropertyStep).SymbolValue as IStringSymbolValue;
              if (symValue != null)
              {
                var target = mapping.TargetEquateProperty(targetPumpDevice, sym.Symbol.Name);
                if (target != null)
                {
                  var description = string.Format(Resources.TransferEquateSetting, symValue.Value, target.Parent.Name);
                  actions.AddPropertyStepAction(stage.Name, timeStep.Time, target, symValue.Value, description);
                }
              }
            }
          }
        }
      }
    }

    private void SelectorTranslation_GradientSteps(IEditMethod editMethod, ISymbol sourcePumpDevice, ISymbol targetPumpDevice,
      SolventSelectorMapping mapping, IMethodTransferActionCollection actions)
    {
      // Translate the selector assignments and gradient settings

      var sourceSelectorAProperty = sourcePumpDevice.Child("%A_Selector");
      var sourceSelectorBProperty = sourcePumpDevice.Child("%B_Selector");
      var sourceGradientStructBProperty = sourcePumpDevice.Child("%B") as IStruct;
      var sourceGradientValueBProperty = sourceGradientStructBProperty == null ? null : sourceGradientStructBProperty.Child("Value") as INumericProperty;

      // These are the values that will be updated throughout the scan
      var selectorValueA = mapping.InitialSettingA;
      var selectorValueB = mapping.InitialSettingB;
      // No gradient step is emitted until a %B Value step has been seen. Selector changes before
      // that only update the current selectors.
      double? gradientValueB = null;

      foreach (var stage in editMethod.Stages)
      {
        foreach (var timeStep in stage.TimeSteps)
        {
          var bSelectorChanged = false;
          var valueBChanged = false;

          foreach (var step in timeStep.SymbolSteps)
          {
            if (step is IPropertyStep && step.Symbol is INumericProperty)
            {
              if (step.Symbol == sourceSelectorAProperty)
              {
                var numValue = (step as IPropertyStep).SymbolValue as INumericSymbolValue;
                if (numValue != null && numValue.Value.HasValue)
                {
                  if (numValue.Value.Value != selectorValueA)
                  {
                    // A selector change while a B value is known and nothing is pending emits a
                    // step at this time with the selectors as they were before the change.
                    if (!valueBChanged && gradientValueB.HasValue)
                    {
                      SelectorTranslation_AddGradientStep(targetPumpDevice, stage, timeStep,
                        selectorValueA, selectorValueB, gradientValueB.Value, mapping, actions);
                      bSelectorChanged = false;
                    }
                    selectorValueA = numValue.Value.Value;
                    // Marks a step with the new selectors as pending for the end of this time
                    // step, but only once a B value exists.
                    valueBChanged = gradientValueB.HasValue;
                  }
                }
              }

              if (step.Symbol == sourceSelectorBProperty)
              {
                var numValue = (step as IPropertyStep).SymbolValue as INumericSymbolValue;
                if (numValue != null && numValue.Value.HasValue)
                {
                  if (numValue.Value.Value != selectorValueB)
                  {
                    if (!valueBChanged && gradientValueB.HasValue)
                    {
                      SelectorTranslation_AddGradientStep(targetPumpDevice, stage, timeStep,
                        selectorValueA, selectorValueB, gradientValueB.Value, mapping, actions);
                      bSelectorChanged = false;
                    }
                    selectorValueB = numValue.Value.Value;
                    valueBChanged = gradientValueB.HasValue;
                  }
                }
              }

              if (step.Symbol == sourceGradientValueBProperty)
              {
                var numValue = (step as IPropertyStep).SymbolValue as INumericSymbolValue;
                if (numValue != null && numValue.Value.HasValue)
                {
                  // A second B value in the same time step flushes the pending one first.
                  // bSelectorChanged is only true after gradientValueB was assigned, so .Value
                  // cannot fail here.
                  if (bSelectorChanged)
                  {
                    SelectorTranslation_AddGradientStep(targetPumpDevice, stage, timeStep,
                      selectorValueA, selectorValueB, gradientValueB.Value, mapping, actions);
                    valueBChanged = false;
                  }
                  gradientValueB = numValue.Value.Value;
                  bSelectorChanged = true;
                }
              }
            }
          }
          // Both flags are reset for each time step, so a pending step never carries over into the
          // next one.
          if (bSelectorChanged | valueBChanged)
          {
            SelectorTranslation_AddGradientStep(targetPumpDevice, stage, timeStep,
              selectorValueA, selectorValueB, gradientValueB.Value, mapping, actions);
          }
        }
      }
    }

    private void SelectorTranslation_AddGradientStep(ISymbol pump, IStage stage, ITimeStep timeStep, double selectorA, double selectorB,
      double valueB, SolventSelectorMapping mapping, IMethodTransferActionCollection actions)
    {
      // The stage name must spell a SeparationMethodStage member exactly, or Enum.Parse throws
      // ArgumentException and the whole gradient step translation stops.
      var sepMethodStage = (SeparationMethodStage)Enum.Parse(typeof(SeparationMethodStage), stage.Name);
      var newValues = new double[4];

      // Selector values are one-based and rounded by Convert.ToInt32, so selector 1 reads the
      // first TargetIndexA entry. Example: A on target index 0, B on index 2, valueB 30 gives {70,
      // 0, 30, 0}.
      var index = mapping.TargetIndexA[Convert.ToInt32(selectorA) - 1];
      // A mapped index outside 0..3 is skipped, leaving that solvent at 0 in the step.
      if (index >= 0 && index < newValues.Length)
        newValues[index] = 100.0 - valueB;

      index = mapping.TargetIndexB[Convert.ToInt32(selectorB) - 1];
      if (index >= 0 && index < newValues.Length)
        newValues[index] = valueB;

      // Only slots 1 to 3 are handed to the action; slot 0 never is. In the example above the
      // action gets 0, 30, 0.
      actions.AddAction(new TranslateGradientStepAction(sepMethodStage, timeStep.Time, pump.Name, newValues[1], newValues[2], newValues[3]));
    }


    #endregion
  }
}
