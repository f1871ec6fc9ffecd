/*
 * Maps symbols of a source instrument method onto a target device during method transfer, then
 * writes follow-up values into the target method. GetTranslateTarget picks a target device for
 * each source device by trying matching rules in a fixed order. TranslateSymbol clears the target
 * path of symbols that the target model or hardware cannot take. ExecuteMethodTransferAction sends
 * each action to a handler that writes one numeric value into the first pre-run time step, reusing
 * an existing step or adding a new one. All of these read the inherited m_TargetMainDevice.
 */
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using System.Globalization;

namespace Mivotor.DDK.V2.Corona.EditorPlugIn
{
  internal class VanquishMethodTransfer : MethodTransferBase
  {
    internal VanquishMethodTransfer (ISymbol mainDevice)
      : base (mainDevice)
    {
    }

    /// <summary>
    /// Tries each rule in turn and returns at the first that finds a target, setting MatchLevel and
    /// DefaultTargetDevicePath. If no rule matches, queryArgs is left as it came in.
    /// </summary>
    internal void GetTranslateTarget (QueryTargetDeviceEventArgs queryArgs)
    {
      if (queryArgs.SourceDevice.Children.Any (symbol => symbol.Name.Equals ("DriverID", System.StringComparison.InvariantCulture)))
      {
        // New driver id property, all main instrument methods can be transferred all around
        queryArgs.MatchLevel = ModuleMatchLevel.TypeNameID;
        queryArgs.DefaultTargetDevicePath = m_TargetMainDevice.Path;
        return;
      }

      // Only a string property named exactly "InternalName" counts, since the comparison is
      // case-sensitive.
      var sourceInternalNameProperty = queryArgs.SourceDevice.Children.FirstOrDefault (
        symbol => (symbol is IStringProperty) && symbol.Name.Equals ("InternalName", System.StringComparison.InvariantCulture)) as IStringProperty;

      // A missing or empty InternalName skips straight to the name-based rule.
      if (sourceInternalNameProperty != null && !string.IsNullOrEmpty (sourceInternalNameProperty.Value))
      {
        var targetDeviceOfInternalName = FindTargetDeviceByInternalName (sourceInternalNameProperty.Value, queryArgs.SourceDevice.Type);

        if (targetDeviceOfInternalName != null)
        {
          queryArgs.MatchLevel = ModuleMatchLevel.TypeNameID;
          queryArgs.DefaultTargetDevicePath = targetDeviceOfInternalName.Path;
          return;
        }
      }

      // Name rule: the source device name minus the source main device name gives a suffix. For
      // example, main "CAD" and device "CAD_Aux" give "_Aux", and the target is searched for its
      // main name plus "_Aux".
      var sourceMainDevice = GetSourceMainDevice (queryArgs.SourceDevice);

      // The equality test leaves out the main device itself, whose suffix would be empty.
      if (!queryArgs.SourceDevice.Name.Equals (sourceMainDevice.Name, System.StringComparison.InvariantCulture) &&
          queryArgs.SourceDevice.Name.StartsWith (sourceMainDevice.Name, System.StringComparison.InvariantCulture))
      {
        var additionalName = queryArgs.SourceDevice.Name.Substring (sourceMainDevice.Name.Length);
        var targetSub = FindTargetDeviceByName (m_TargetMainDevice.Name + additionalName, m_TargetMainDevice);
        if (targetSub != null)
        {
          queryArgs.MatchLevel = ModuleMatchLevel.TypeNameID;
          queryArgs.DefaultTargetDevicePath = targetSub.Path;
          return;
        }
      }

      // Last rule, only for devices under a parent other than the main device: the parent is
      // matched by InternalName, and the child is then chosen by its position.
      var parentDevice = queryArgs.SourceDevice.Parent as IDevice;

      if (parentDevice != null && !parentDevice.Path.Equals (sourceMainDevice.Path, System.StringComparison.InvariantCulture))
      {
        sourceInternalNameProperty = parentDevice.Children.FirstOrDefault (
          symbol => (symbol is IStringProperty) && symbol.Name.Equals ("InternalName", System.StringComparison.InvariantCulture)) as IStringProperty;

        if (sourceInternalNameProperty != null && !string.IsNullOrEmpty (sourceInternalNameProperty.Value))
        {
          var targetDeviceOfInternalName = FindTargetDeviceByInternalName (
            sourceInternalNameProperty.Value, parentDevice.Type);

          if (targetDeviceOfInternalName != null)
          {
            // Position example: if the source is the second child of its type (index 1), the
            // target parent needs at least two children of that type, and the second one is used.
            // An index of -1, or too few target children, sets no match.
            var sourceIndex = parentDevice.ChildrenOfType (queryArgs.SourceDevice.Type).ToList ().IndexOf (queryArgs.SourceDevice);
            var targetChildren = targetDeviceOfInternalName.ChildrenOfType (queryArgs.SourceDevice.Type).ToArray ();

            if (sourceIndex >= 0 && sourceIndex < targetChildren.Length)
            {
              queryArgs.MatchLevel = ModuleMatchLevel.TypeNameID;
              queryArgs.DefaultTargetDevicePath = targetChildren[sourceIndex].Path;
            }
          }
        }
      }
    }

    /// <summary>
    /// Clears TargetSymbolPath for symbols that the target's model or channels cannot hold. It can
    /// only clear the path and never sets one.
    /// </summary>
    internal void TranslateSymbol (TranslateSymbolEventArgs args)
    {
      var mainDevice = GetSourceMainDevice (args.SourceSymbol);

      // GasRegMode must be a direct child of the main device, and it is cleared only when the
      // target model number is VF-D20-A.
      if (args.SourceSymbol.Parent == mainDevice && args.SourceSymbol.Name == "GasRegMode")
      {
        if (TargetIsVcadF ())
          args.TargetSymbolPath = string.Empty;
      }

      if (!TargetHasDAC ())
      {
        // GainRange and Offset are checked one level down, on children of a device that sits
        // directly under the main device.
        if (args.SourceSymbol.Name.Equals ("GainRange", System.StringComparison.InvariantCulture) && args.SourceSymbol.Parent != null && args.SourceSymbol.Parent.Parent == mainDevice)
        {
          args.TargetSymbolPath = string.Empty;
        }

        if (args.SourceSymbol.Name.Equals ("Offset", System.StringComparison.InvariantCulture) && args.SourceSymbol.Parent != null && args.SourceSymbol.Parent.Parent == mainDevice)
        {
          args.TargetSymbolPath = string.Empty;
        }
      }
    }

    private bool TargetIsVcadF ()
    {
      return GetModelNo (m_TargetMainDevice) == "VF-D20-A";
    }

    private bool TargetIsVcadH ()
    {
      return GetModelNo (m_TargetMainDevice) == "VH-D20-A";
    }

    /// <summary>
    /// A target counts as having a DAC when any of its channels has a GainRange child.
    /// </summary>
    private bool TargetHasDAC ()
    {
      return m_TargetMainDevice.ChildrenOfType (SymbolType.Channel).Any (c => c.Child ("GainRange") != null);
    }

    /// <summary>
    /// Returns an empty string when the device is null or ModelNo is missing or not a string
    /// property, so every model comparison is then false.
    /// </summary>
    private string GetModelNo (ISymbol mainDevice)
    {
      if (mainDevice != null)
      {
        var property = mainDevice.Child ("ModelNo") as IStringProperty;
        if (property != null)
          return property.Value;
      }
      return string.Empty;
    }

    /// <summary>
    /// SettingGasRegPressureNominal, SettingGainRange and any other type fall to default and return
    /// false.
    /// </summary>
    internal bool ExecuteMethodTransferAction (MethodTransferAction action, IEditorComponent component)
    {
      switch (action.ActionType)
      {
        case MethodTransferActionTypes.SettingEvaporatorTemperatureNominal:
          return TransferActionSettingEvaporator_TemperatureNominal (component, action.Parameters);
        case MethodTransferActionTypes.SettingGasRegMode:
          return TransferActionSettingGasRegMode (component, action.Parameters);
        case MethodTransferActionTypes.SettingDataCollectionRate:
          return TransferActionSettingData_Collection_Rate (component, action.Parameters);
        default:
          return false;
      }
    }

    /// <summary>
    /// Parses parameter[0] with the invariant culture, so "45.5" gives 45.5. A missing or
    /// unparsable parameter leaves the value null, and that null is still written and true is
    /// returned.
    /// </summary>
    private bool TransferActionSettingEvaporator_TemperatureNominal (IEditorComponent component, string[] parameter)
    {
      var evaporatorTemperatureNominalProp = m_TargetMainDevice?.Child (PropertyName.EvaporatorTemperatureNominal) as INumericProperty;
      if (evaporatorTemperatureNominalProp == null)
        return false;

      // When the method has no pre-run time step, the handler returns false and writes nothing.
      var stage = component.EditMethod.Stages.GetFirstTimeStepOfStage (SeparationMethodStage.PreRun, false);
      if (stage == null)
        return false;

      double? value = null;
      if (parameter != null && parameter.Length > 0 && double.TryParse (parameter[0], NumberStyles.Number, CultureInfo.InvariantCulture, out var valueLocal))
        value = valueLocal;

      // If several steps target the same path, only the last one is overwritten.
      var prev = stage.SymbolSteps.LastOrDefault (s => s.Symbol.Path.Equals (evaporatorTemperatureNominalProp.Path, System.StringComparison.InvariantCulture)) as IPropertyStep;
      if (prev == null)
      {
        prev = component.CreateStep (evaporatorTemperatureNominalProp) as IPropertyStep;
        (prev.SymbolValue as INumericSymbolValue).Value = value;
        stage.SymbolSteps.Add (prev);
      }
      else
        (prev.SymbolValue as INumericSymbolValue).Value = value;
      return true;
    }

    /// <summary>
    /// Same create-or-overwrite flow as the evaporator handler, but parameter[0] is parsed with the
    /// current culture and must be present and numeric.
    /// </summary>
    private bool TransferActionSettingGasRegMode (IEditorComponent component, string[] parameter)
    {
      var gasRegModeProp = m_TargetMainDevice?.Child ("GasRegMode") as INumericProperty;
      if (gasRegModeProp == null)
        return false;

      var stage = component.EditMethod.Stages.GetFirstTimeStepOfStage (SeparationMethodStage.PreRun, false);
      if (stage == null)
        return false;

      var prev = stage.SymbolSteps.LastOrDefault (s => s.Symbol.Path.Equals (gasRegModeProp.Path, System.StringComparison.InvariantCulture)) as IPropertyStep;
      if (prev == null)
      {
        prev = component.CreateStep (gasRegModeProp) as IPropertyStep;
        (prev.SymbolValue as INumericSymbolValue).Value = double.Parse (parameter[0]);
        stage.SymbolSteps.Add (prev);
      }
      else
        (prev.SymbolValue as INumericSymbolValue).Value = double.Parse (parameter[0]);
      return true;
    }

    /// <summary>
    /// Same flow again, with parameter[0] parsed using the invariant culture: "2.5" gives 2.5
    /// whatever the machine's culture.
    /// </summary>
    private bool TransferActionSettingData_Collection_Rate (IEditorComponent component, string[] parameter)
    {
      var dataCollectionRateProp = m_TargetMainDevice?.Child (PropertyName.Dcr) as INumericProperty;
      if (dataCollectionRateProp == null)
        return false;

      var stage = component.EditMethod.Stages.GetFirstTimeStepOfStage (SeparationMethodStage.PreRun, false);
      if (stage == null)
        return false;

      var prev = stage.SymbolSteps.LastOrDefault (s => s.Symbol.Path.Equals (dataCollectionRateProp.Path, System.StringComparison.InvariantCulture)) as IPropertyStep;
      if (prev == null)
      {
        prev = component.CreateStep (dataCollectionRateProp) as IPropertyStep;
        (prev.SymbolValue as INumericSymbolValue).Value = double.Parse (parameter[0], CultureInfo.InvariantCulture);
        stage.SymbolSteps.Add (prev);
      }
      else
        (prev.SymbolValue as INumericSymbolValue).Value = double.Parse (parameter[0], CultureInfo.InvariantCulture);
      return true;
    }
  }
}
