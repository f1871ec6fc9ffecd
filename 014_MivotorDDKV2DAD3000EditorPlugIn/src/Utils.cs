/*
 * Validates and edits a detector's instrument-method steps in the editor. Symbols are resolved by
 * dotted path through the method's symbol table, and the stages' time steps are then scanned for
 * symbol steps that point to that exact symbol object. The wavelength check joins two per-channel
 * scans: which channels have Wavelength steps in the Run stage, and which have an acquisition-on
 * step in any stage. From those it returns an error code, and for a single acquiring channel it
 * also checks the spacing between its Wavelength steps. The removal helpers change the method only
 * while a device view session is open, and the scan helpers test for steps or read the baseline
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{
  internal class Utils
  {
    #region Wavelength Switching

    /// <summary>
    /// Result codes of CheckWavelengthSwitching; MsgGeneralOk is returned whenever neither rule is
    /// broken.
    /// </summary>
    internal enum ErrorIdWavelengthSwitching
    {
      ErrOneChannelWavelengthSwitchTimeDistanceTooLow,
      ErrMoreThanOneChannelOneIncludedWavelengthSwitching,
      MsgGeneralOk
    };

    /// <summary>
    /// Checks wavelength switiching
    /// Conditions: 
    /// 1) If one wavelength is switching in run stage, there has to be at most one acquisition on
    /// 2) temporal distance between two wavelength steps has to be at least 100 ticks
    /// </summary>
    /// <param name="detector"></param>
    /// <param name="editMethod"></param>
    internal static ErrorIdWavelengthSwitching CheckWavelengthSwitching(IDetector detector, IEditMethod editMethod)
    {
      List<IChannelDescription> switchingChannels = GetChannelOfWavelengthSwitchInRunStage(detector, editMethod);
      List<IChannelDescription> acqOnChannels = GetChannelsWithAcqOn(detector, editMethod);
      // No acquiring channels means OK, however many channels switch wavelength.
      if (acqOnChannels.Count >= 1)
      {
        // Example: only channel A acquires and A has Run-stage Wavelength steps, so A's step
        // spacing decides the result; if A has no Run steps, the result is OK.
        if (acqOnChannels.Count == 1)
        {
          foreach (IChannelDescription item in acqOnChannels)
          {
            if (switchingChannels.Contains(item))
            {
              // The path is joined from the symbol names and resolved from the root of the symbol
              // table. The spacing test then covers that symbol's Wavelength steps in every stage,
              // not only Run.
              if (!IsEnoughTimeDistanceSwitchingWavelengths(detector.Symbol.Name + "." + item.Symbol.Name + ".Wavelength", editMethod))
              {
                return ErrorIdWavelengthSwitching.ErrOneChannelWavelengthSwitchTimeDistanceTooLow;
              }
            }
          }
        }
        else if (acqOnChannels.Count > 1 && switchingChannels.Count > 0) // it is not allowed that wavelength switch and additional channels do have their acqusition on
        {
          return ErrorIdWavelengthSwitching.ErrMoreThanOneChannelOneIncludedWavelengthSwitching;
        }
      }
      return ErrorIdWavelengthSwitching.MsgGeneralOk;
    }

    /// <summary>
    /// Walks the symbol's steps in the order GetAllTimeSteps yields them and compares each step
    /// with the one before. Fewer than two steps always pass.
    /// </summary>
    private static bool IsEnoughTimeDistanceSwitchingWavelengths(string symbolName, IEditMethod editMethod)
    {
      List<ISymbolStep> symbolSteps = ScriptGetAllSymbolSteps(editMethod, symbolName);
      ISymbolStep previousSymbolStep = null;
      foreach (ISymbolStep symbolStep in symbolSteps)
      {
        if (previousSymbolStep != null)
        {
          // The Initial time counts as tick 0. Example: steps at Initial, 150 and 200 give gaps of
          // 150 and 50, and the 50 fails. Because each gap is current minus previous, a step that
          // comes earlier in time also fails.
          int prevTicks = previousSymbolStep.TimeStep.Time == MethodTime.Initial ? 0 : (int)previousSymbolStep.TimeStep.Time.Ticks;
          int currentTicks = symbolStep.TimeStep.Time == MethodTime.Initial ? 0 : (int)symbolStep.TimeStep.Time.Ticks;
          int ticksBetween = currentTicks - prevTicks;
          if (ticksBetween < 100) return false; // difference is not acceptible
        }
        previousSymbolStep = symbolStep;
      }
      return true;
    }

    /// <summary>
    /// Concatenates the steps found for each full path, in the order the paths are listed. A path
    /// with no steps adds nothing.
    /// </summary>
    internal static List<ISymbolStep> ScriptGetSymbols(IEditMethod editMethod, List<string> symbolNamePaths)
    {
      List<ISymbolStep> symbols = new List<ISymbolStep>();
      foreach (string symbolNamePath in symbolNamePaths)
      {
        List<ISymbolStep> foundSymbolSteps = ScriptGetAllSymbolSteps(editMethod, symbolNamePath);
        if (foundSymbolSteps != null)
        {
          symbols.AddRange(foundSymbolSteps);
        }
      }
      return symbols;
    }

    /// <summary>
    /// Same as the overload above, but each path is built as parentSymbolPath + "." + name.
    /// </summary>
    internal static List<ISymbolStep> ScriptGetSymbols(IEditMethod editMethod, string parentSymbolPath, List<string> symbolNames)
    {
      List<ISymbolStep> symbols = new List<ISymbolStep>();
      foreach (string symbolName in symbolNames)
      {
        string symbolNamePath = parentSymbolPath + "." + symbolName;
        List<ISymbolStep> foundSymbolSteps = ScriptGetAllSymbolSteps(editMethod, symbolNamePath);
        if (foundSymbolSteps != null)
        {
          symbols.AddRange(foundSymbolSteps);
        }
      }
      return symbols;
    }

    /// <summary>
    /// Removes every step of the symbol across all stages. Steps already marked Removed are skipped
    /// so Remove is not called on them twice.
    /// </summary>
    internal static void ScriptRemoveSymbols(IEditMethod editMethod, string symbolName)
    {
      if (editMethod != null && editMethod.IsDeviceViewSessionOpen)
      {
        List<ISymbolStep> symbols = ScriptGetAllSymbolSteps(editMethod, symbolName);
        foreach (ISymbolStep symbol in symbols)
        {
          if (!symbol.Removed)
            symbol.Remove();
        }
      }
    }

    /// <summary>
    /// Clears only Run-stage Wavelength steps, for every channel of the detector. Steps in other
    /// stages are kept.
    /// </summary>
    internal static void ScriptRemoveStageRunWavelengths(IDetector detector, IEditMethod editMethod)
    {
      if (editMethod != null && editMethod.IsDeviceViewSessionOpen)
      {
        foreach (IChannelDescription channelDescr in detector.Channels)
        {
          string symbolNamePath = channelDescr.Symbol.Child("Wavelength").Path;
          List<ISymbolStep> symbolSteps = ScriptGetAllSymbolSteps(editMethod, symbolNamePath, SeparationMethodStage.Run);
          foreach (ISymbolStep symbolStep in symbolSteps)
          {
            if (!symbolStep.Removed)
              symbolStep.Remove();
          }
        }
      }
    }

    /// <summary>
    /// Returns the number of steps inside the run stage for the wavelength symbol
    /// of the given channel
    /// </summary>
    /// <param name="detector"></param>
    /// <param name="channelDescr"></param>
    /// <param name="editMethod"></param>
    /// <returns></returns>
    internal static int CountStageRunWavelength(IDetector detector, IChannelDescription channelDescr, IEditMethod editMethod)
    {
      // The count is taken from the Run stage only, so a channel whose Wavelength steps lie only
      // in other stages counts 0.
      string symbolNamePath = channelDescr.Symbol.Child("Wavelength").Path;
      return ScriptGetAllSymbolSteps(editMethod, symbolNamePath, SeparationMethodStage.Run).Count;
    }

    /// <summary>
    /// Matches steps to the resolved symbol with ==, which for interface-typed operands is
    /// reference equality. Results follow stage and time-step order.
    /// </summary>
    private static List<ISymbolStep> ScriptGetAllSymbolSteps(IEditMethod editMethod, string symbolNamePath)
    {
      ISymbol foundSymbol = editMethod.SymbolTable.Child(symbolNamePath);
      IEnumerable<ITimeStep> allTimeSteps = editMethod.Stages.GetAllTimeSteps();
      List<ISymbolStep> symbolSteps = new List<ISymbolStep>();
      foreach (ITimeStep timeStep in allTimeSteps)
      {
        foreach (ISymbolStep symbolStep in timeStep.SymbolSteps)
        {
          if (symbolStep.Symbol == foundSymbol)
          {
            symbolSteps.Add(symbolStep);
          }
        }
      }
      return symbolSteps;
    }

    /// <summary>
    /// Like the all-stages lookup, but limited to one stage. An empty list comes back when the
    /// method has no such stage.
    /// </summary>
    internal static List<ISymbolStep> ScriptGetAllSymbolSteps(IEditMethod editMethod, string symbolNamePath, SeparationMethodStage separationStage)
    {
      ISymbol foundSymbol = editMethod.SymbolTable.Child(symbolNamePath);
      IStage stageRun = editMethod.Stages.GetStage(separationStage);
      List<ISymbolStep> symbolSteps = new List<ISymbolStep>();
      if (stageRun != null)
      {
        foreach (ITimeStep timeStep in stageRun.TimeSteps)
        {
          foreach (ISymbolStep symbolStep in timeStep.SymbolSteps)
          {
            if (symbolStep.Symbol == foundSymbol)
            {
              symbolSteps.Add(symbolStep);
            }
          }
        }
      }
      return symbolSteps;
    }

    /// <summary>
    /// Stops at the first step for the symbol in any stage. Matching is by reference, as above.
    /// </summary>
    internal static bool ContainsSymbolStep(IEditMethod editMethod, ISymbol symbolToSearchFor)
    {
      IEnumerable<ITimeStep> allTimeSteps = editMethod.Stages.GetAllTimeSteps();
      foreach (ITimeStep timeStep in allTimeSteps)
      {
        foreach (ISymbolStep symbolStep in timeStep.SymbolSteps)
        {
          if (symbolStep.Symbol == symbolToSearchFor) return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Gives the same number as GetChannelsWithAcqOn(...).Count, without building the list.
    /// </summary>
    internal static int CountChannelsWithAcqOn(IDetector detector, IEditMethod editMethod)
    {
      int count = 0;
      foreach (IChannelDescription item in detector.Channels)
      {
        if (ContainsSymbolStep(editMethod, item.AcquisitionOnCommand))
          count++;
      }
      return count;
    }

    /// <summary>
    /// A channel is included when it has at least one Run-stage Wavelength step. The list keeps the
    /// detector's channel order.
    /// </summary>
    internal static List<IChannelDescription> GetChannelOfWavelengthSwitchInRunStage(IDetector detector, IEditMethod editMethod)
    {
      List<IChannelDescription> switchingChannels = new List<IChannelDescription>();
      foreach (IChannelDescription channelDescription in detector.Channels)
      {
        if (CountStageRunWavelength(detector, channelDescription, editMethod) > 0)
        {
          switchingChannels.Add(channelDescription);
        }
      }
      return switchingChannels;
    }

    /// <summary>
    /// A channel is included when its AcquisitionOnCommand has a step in any stage.
    /// </summary>
    internal static List<IChannelDescription> GetChannelsWithAcqOn(IDetector detector, IEditMethod editMethod)
    {
      List<IChannelDescription> acqOnChannels = new List<IChannelDescription>();
      foreach (IChannelDescription channelDescription in detector.Channels)
      {
        if (ContainsSymbolStep(editMethod, channelDescription.AcquisitionOnCommand))
        {
          acqOnChannels.Add(channelDescription);
        }
      }
      return acqOnChannels;
    }

    /// <summary>
    /// Assumes ChannelsEditors and Channels line up index by index, so editor i belongs to channel
    /// i.
    /// </summary>
    internal static List<IChannelDescription> GetActiveChannels(ChannelGridControl channelGridControl)
    {
      List<IChannelDescription> activeChannels = new List<IChannelDescription>();
      for (int i = 0; i < channelGridControl.ChannelsEditors.Count; ++i)
      {
        if (channelGridControl.ChannelsEditors[i].Activated)
        {
          activeChannels.Add(channelGridControl.Channels[i]);
        }
      }
      return activeChannels;
    }
    #endregion

    #region Scan Parameters

    /// <summary>
    /// Read from a numeric step value by integer cast: 0 is Free, 1 is Append, 2 is Zero.
    /// </summary>
    public enum BaselineBehaviorMode
    {
      Free,
      Append,
      Zero
    }

    /// <summary>
    /// Checks if one of the scan symbols has a symbol step in the method
    /// </summary>
    /// <param name="detector"></param>
    /// <param name="editMethod"></param>
    /// <returns></returns>
    internal static bool ScriptHasScanParameters(IDetector detector, IEditMethod editMethod)
    {
      // True as soon as any of these six detector symbols has a step in any stage.
      List<string> parentSymbolPaths = new List<string>();
      parentSymbolPaths.Add(detector.Symbol.Child("Scan").Path);
      parentSymbolPaths.Add(detector.Symbol.Child("ScanBaseline").Path);
      parentSymbolPaths.Add(detector.Symbol.Child("ScanStepDuration").Path);
      parentSymbolPaths.Add(detector.Symbol.Child("ScanStartWavelength").Path);
      parentSymbolPaths.Add(detector.Symbol.Child("ScanEndWavelength").Path);
      parentSymbolPaths.Add(detector.Symbol.Child("ScanSpeed").Path);
      List<ISymbolStep> symbolList = ScriptGetSymbols(editMethod, parentSymbolPaths);
      return symbolList.Count > 0;
    }

    /// <summary>
    /// True when the BaselineBehavior symbol has a step in any stage.
    /// </summary>
    internal static bool ScriptHasBaselineBehavior(IDetector detector, IEditMethod editMethod)
    {
      List<string> parentSymbolPaths = new List<string>();
      parentSymbolPaths.Add(detector.Symbol.Child("BaselineBehavior").Path);
      List<ISymbolStep> symbolList = ScriptGetSymbols(editMethod, parentSymbolPaths);
      return symbolList.Count > 0;
    }

    internal static BaselineBehaviorMode? GetBaselineBehavior(IDetector detector, IEditMethod editMethod)
    {
      List<string> parentSymbolPaths = new List<string>();
      parentSymbolPaths.Add(detector.Symbol.Child("BaselineBehavior").Path);
      List<ISymbolStep> symbolList = ScriptGetSymbols(editMethod, parentSymbolPaths);
      if (symbolList.Count > 0)
      {
        // Only the first step found is read. It is cast to IPropertyStep with a numeric value.
        // Example: a value of 1.0 gives Append. A value of 2.7 is truncated to 2 and gives Zero. A
        // value outside 0 to 2 becomes an enum value with no name, and no error is raised.
        INumericSymbolValue modeSymbol = (symbolList[0] as IPropertyStep).SymbolValue as INumericSymbolValue;
        double? value = modeSymbol.Value;
        if (value.HasValue)
          return (BaselineBehaviorMode)(int)value.GetValueOrDefault();
      }
      // Null means there is no BaselineBehavior step, or its value is unset.
      return null;
    }

    /// <summary>
    /// Returns true if any time step in the given method has a step that matches the requested property name.
    /// </summary>
    /// <param name="device"></param>
    /// <param name="propertyName"></param>
    /// <param name="editMethod"></param>
    /// <returns></returns>
    internal static bool HasMethodSteps(IDevice device, string propertyName, IEditMethod editMethod)
    {
      // Unlike the other lookups, this one resolves the name under the device and compares step
      // symbols by Path string, not by reference. A name that does not resolve gives false.
      ISymbol foundSymbol = device.Child(propertyName);
      if (foundSymbol != null)
      {
        foreach (IStage stage in editMethod.Stages)
        {
          foreach (ITimeStep timeStep in stage.TimeSteps)
          {
            if (timeStep.SymbolSteps.Any(s => s.Symbol.Path.Equals(foundSymbol.Path, StringComparison.InvariantCulture)))
            {
              return true;
            }
          }
        }
      }
      return false;
    }
    #endregion
  }
}
