/*
 * Maps pump methods from a set of pump drivers onto this instrument's pump during method transfer.
 * GetTranslateTarget picks a target device for each source device: the main device itself, a
 * device found by name suffix, a pump device by ordinal or a sub-device within it, or a relay or
 * input device by ordinal. When the main device itself is queried it also records which solvent
 * channels the method drives above zero. TranslateSymbol then skips or renames individual symbols
 * using that record. CollectActionsAndMessages reports missing solvents, flow and pressure limits
 * per target pump, and queues zero-value gradient actions for solvents only the target has.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.DDK.V2.Pump3x00.EditorPlugIn.Properties;


namespace Mivotor.DDK.V2.Pump3x00.EditorPlugIn.MethodTransfer
{
    /// <summary>
    /// Transfer module that combines the shared device lookups of MethodTransferBase with the
    /// IMethodTransferModule callbacks; m_usedSolvents is the state carried from target lookup into
    /// symbol translation and message collection.
    /// </summary>
    internal class UltimateMethodTransfer : MethodTransferBase, IMethodTransferModule
    {
        #region Constructors

        /// <summary>
        /// Only forwards the main device and target driver id to the base class; every lookup below
        /// relies on the m_MainDevice and m_TargetDeviceId the base keeps.
        /// </summary>
        internal UltimateMethodTransfer( ISymbol mainDevice, string targetDeviceId )
          : base( mainDevice, targetDeviceId )
        {
        }

        #endregion

        #region Method Transfer

        // This module is responsible e.g. for the mappings ISO -> ISO and ISO -> LPG
        public bool ResponsibleFor( string sourceDriverId )
        {
            // Stays false for any id outside the fifteen listed below, including null, which a
            // string switch sends to the default branch.
            bool res = false;

            // The string switch matches ordinally and case-sensitively, so an id must equal one of
            // the cases exactly.
            switch ( sourceDriverId )
            {
                case "Mivotor.PumpISO3100SD" :
                case "Mivotor.PumpISO3100BM":
                case "Mivotor.PumpLPG3X00SD" :
                case "Mivotor.PumpLPG3X00BM" :
                case "Mivotor.PumpLPG3X00RS" :
                case "Brimerel.PumpLPG3400XRS":
                case "Mivotor.PumpHPG3200BX":
                case "Mivotor.PumpHPG3X00RS" :
                case "Mivotor.PumpHPG3X00SD" :
                case "Mivotor.PumpDGP3X00BM" :
                case "Mivotor.PumpDGP3X00RS" :
                case "Mivotor.PumpDGP3X00SD" :
                case "Brimerel.Vanquish.DualPump" :
                case "Brimerel.Vanquish.IsocraticPump" :
                case "Brimerel.Vanquish.QuaternaryPump" :
                    res = true;
                    break;
                default:
                    break;
            }

            return res;
        }

        public TranslationCapability GetTranslationCapability( string sourceDriverId )
        {
            // Any target driver id not named below leaves the capability Unavailable, whatever the
            // source driver is.
            TranslationCapability capability = TranslationCapability.Unavailable;

            // The result depends first on the target driver and only then on whether the source is
            // a DGP pump.
            switch ( m_TargetDeviceId )
            {
                // A dual-pump target reports Full for every source driver, whether or not IsDGP
                // holds.
                case "Brimerel.Vanquish.DualPump":
                    capability = TranslationCapability.Full;
                    break;

                case "Brimerel.Vanquish.QuaternaryPump":
                    // A quaternary target is Full only for a DGP source and Partial for every
                    // other source.
                    capability = IsDGP( sourceDriverId ) ? TranslationCapability.Full : TranslationCapability.Partial;
                    break;

                case "Brimerel.Vanquish.IsocraticPump":
                    // The negated test yields the same outcome as the quaternary case: Full for a
                    // DGP source, Partial otherwise.
                    capability = ( ! IsDGP( sourceDriverId ) ) ? TranslationCapability.Partial : TranslationCapability.Full;
                    break;

                default:
                    break;
            }

            return capability;
        }

        public void GetTranslateTarget( QueryTargetDeviceEventArgs queryArgs )
        {
            // Decide which device will become a pump in the target...
            IDevice newMainDevice = GetSourceMainDevice( queryArgs.SourceDevice );

            // Decide what kind of match it is
            if ( ( queryArgs.SourceDevice.Path.Equals( newMainDevice.Path, StringComparison.InvariantCulture ) ) )
            {
                // Determine which solvents will effectively be used
                DetermineUsedSolvents( queryArgs.EditMethod );

                // Source and target are main devices: let's suggest the current 
                // device as target
                queryArgs.MatchLevel = GetModuleMatchLevel( queryArgs.SourceDriverID );
                // The first branch is the only caller of DetermineUsedSolvents, so m_usedSolvents
                // reflects the method from the last query of the main device itself.
                // TranslateSymbol and CollectActionsAndMessages read that record later.
                queryArgs.DefaultTargetDevicePath = m_MainDevice.Path;
                return;
            }
            else if ( queryArgs.SourceDevice.Name.StartsWith( newMainDevice.Name, StringComparison.InvariantCulture ) )
            {
                // Keeps the part of the source name after the main device's name. For example,
                // source "Pump_Relays" under main "Pump" gives "_Relays", and the lookup is then
                // m_MainDevice.Name + "_Relays" below m_MainDevice.
                string missing = queryArgs.SourceDevice.Name.Substring( newMainDevice.Name.Length );
                ISymbol suggestedMap = FindTargetDeviceByName( m_MainDevice.Name + missing, m_MainDevice );

                // If no target device has that name, control falls through to the pump, relay and
                // input checks instead of returning.
                if ( suggestedMap != null )
                {
                    queryArgs.MatchLevel = GetModuleMatchLevel( queryArgs.SourceDriverID );
                    queryArgs.DefaultTargetDevicePath = suggestedMap.Path;
                    return;
                }
            }

            // No encasing device. Is source a child of a device that simulates a pump in the target?
            int pumpDeviceIndex = 0;
            // A pump device is a direct child device of the source main device that owns a struct
            // or numeric property named exactly "Flow".
            IEnumerable<IDevice> sourcePumpDevices = ( from device in newMainDevice.Children.OfType<IDevice>()
                                                      where
                                                      ( device.Children.Any( symbol =>
                                                                              ( symbol is IStruct || symbol is INumericProperty ) &&
                                                                              symbol.Name.Equals( "Flow", StringComparison.InvariantCulture ) ) )
                                                      select device );
            // Materialises the query once, so the Length tests and the loop share one enumeration.
            IDevice[] pumpDevicesAsArray = sourcePumpDevices as IDevice[] ?? sourcePumpDevices.ToArray();
            foreach ( IDevice sourcePumpDevice in pumpDevicesAsArray )
            {
                // pumpDeviceIndex counts the pump devices before the current one, so the first
                // source pump maps to ordinal 0, the second to 1, and so on.
                if ( ( queryArgs.SourceDevice.Path.Equals( sourcePumpDevice.Path, StringComparison.InvariantCulture ) ) )
                {
                    // Source is a pump device directly, i.e. not a pump-symbol, e.g. Purge, Standby, Mute Alarm
                    // Let's suggest the target device by ordinal
                    GetTargetForPump( queryArgs, pumpDeviceIndex );

                    // Add warning message, if necessary
                    if ( ( ( pumpDevicesAsArray.Length == 1 )
                        && ( PumpDevices.Count > 1 ) )
                        || ( ( pumpDevicesAsArray.Length > 1 )
                        && ( PumpDevices.Count == 1 ) )
                        || ( ( pumpDevicesAsArray.Length > 1 )
                        && ( PumpDevices.Count > 1 ) ) )
                    {
                        // The condition holds whenever either side has more than one pump,
                        // provided the target has at least one. One source pump with one target
                        // pump, or several source pumps with no target pump, gives no warning.
                        queryArgs.IncompatibilityWarning = Resources.IncompatibilityPumpDevices;
                    }
                    return;
                }
                else if ( queryArgs.SourceDevice.Parent != null
                                && queryArgs.SourceDevice.Parent.Path.Equals( sourcePumpDevice.Path, StringComparison.InvariantCulture ) )
                {
                    // Let's figure out where to map the source pump device in the target to...
                    GetTargetForPumpSubDevice( queryArgs, sourcePumpDevice );
                    // Symbols deeper than a direct child of a pump device match neither test and
                    // are counted like non-matching pumps.
                    return;
                }
                else
                {
                    // Only pump devices that neither are the source nor parent it advance the
                    // ordinal.
                    pumpDeviceIndex++;
                    continue;
                }
            }

            // Is source a child of a relay device?
            int inputDeviceIndex = GetSourceRelayDeviceIndex( newMainDevice, queryArgs.SourceDevice );
            // A negative index means the source is not under a relay device. A non-negative value
            // is its ordinal, used to pick the target relay at the same position.
            if ( inputDeviceIndex >= 0 )
            {
                // Find all matching target relay devices
                foreach ( IDevice targetInputDevice in FindTargetRelayDevices() )
                {
                    // Every target relay is offered as a candidate, not only the one at the
                    // ordinal.
                    queryArgs.MatchingTargetDevicePaths.Add( targetInputDevice.Path );
                }

                // For example, ordinal 1 with two target relays defaults to the second path. With
                // one target relay the default is empty, but a match level is still set so the
                // user can choose.
                if ( queryArgs.MatchingTargetDevicePaths.Count > inputDeviceIndex )
                {
                    queryArgs.DefaultTargetDevicePath = queryArgs.MatchingTargetDevicePaths[inputDeviceIndex];
                    queryArgs.MatchLevel = GetModuleMatchLevel( queryArgs.SourceDriverID );
                }
                else if ( queryArgs.MatchingTargetDevicePaths.Count > 0 )
                {
                    // An empty default path with a match level leaves the pick to the user from
                    // the listed candidates. With no candidates at all, neither field is set.
                    queryArgs.DefaultTargetDevicePath = string.Empty;
                    queryArgs.MatchLevel = GetModuleMatchLevel( queryArgs.SourceDriverID );
                }
                // The relay case returns here. The input case below does not, so the Vanquish
                // check can still change its result.
                return;
            }

            // Is source a child of an input device? 
            int relayDeviceIndex = GetSourceInputDeviceIndex( newMainDevice, queryArgs.SourceDevice );
            // Same ordinal scheme as the relay case, but against target input devices.
            if ( relayDeviceIndex >= 0 )
            {
                // Find all matching target input devices
                foreach ( IDevice targetRelayDevice in FindTargetInputDevices() )
                {
                    queryArgs.MatchingTargetDevicePaths.Add( targetRelayDevice.Path );
                }

                if ( queryArgs.MatchingTargetDevicePaths.Count > relayDeviceIndex )
                {
                    queryArgs.DefaultTargetDevicePath = queryArgs.MatchingTargetDevicePaths[relayDeviceIndex];
                    queryArgs.MatchLevel = GetModuleMatchLevel( queryArgs.SourceDriverID );
                }
                else if ( queryArgs.MatchingTargetDevicePaths.Count > 0 )
                {
                    queryArgs.DefaultTargetDevicePath = string.Empty;
                    queryArgs.MatchLevel = GetModuleMatchLevel( queryArgs.SourceDriverID );
                }
            }

            // Applied last, so for a Vanquish source driver it can override a result from the
            // input-device case.
            if ( queryArgs.SourceDriverID.Equals( "Brimerel.Vanquish.QuaternaryPump" ) ||
                queryArgs.SourceDriverID.Equals( "Brimerel.Vanquish.IsocraticPump" ) ||
                queryArgs.SourceDriverID.Equals( "Brimerel.Vanquish.DualPump" ) )
            {
                // Only Secured or Critical source devices are matched by their plain name, and a
                // hit is reported as a Perfect match.
                if ( ( queryArgs.SourceDevice.AuditLevel == AuditLevel.Secured )
                    ||
                    ( queryArgs.SourceDevice.AuditLevel == AuditLevel.Critical ) )
                {
                    ISymbol mappedDevice = FindTargetDeviceByName( queryArgs.SourceDevice.Name );
                    if ( mappedDevice != null )
                    {
                        queryArgs.MatchLevel = ModuleMatchLevel.Perfect;
                        queryArgs.DefaultTargetDevicePath = mappedDevice.Path;
                    }
                }
            }
            // If no branch matched, MatchLevel and DefaultTargetDevicePath keep whatever queryArgs
            // held on entry.
            return;
        }

        // Searches in lists of source assignments and attempts to find a corresponding destination device
        private void GetTargetForPumpSubDevice( QueryTargetDeviceEventArgs queryArgs
          , IDevice sourcePumpDevice )
        {
            // Get the target pump via the mapped target parent's path
            IDevice targetPumpDevice = PumpDevices.FirstOrDefault( d => d.Path == queryArgs.TargetParentDevicePath );

            // The target pump comes from the path already chosen for the source pump's parent
            // mapping. If that path is not one of PumpDevices, nothing is mapped apart from the
            // fallback at the end.
            if ( targetPumpDevice != null )
            {
                // Assume simple blocks to match
                ISymbol mappedDevice = null;

                // Display-level channels are not matched by name. Any such source channel maps to
                // the target pump's first Display-level channel.
                if ( ( queryArgs.SourceDevice is IChannel )
                    && ( queryArgs.SourceDevice.AuditLevel == AuditLevel.Display ) )
                {
                    // Is it an available channel in the target device?
                    mappedDevice = targetPumpDevice.Children.OfType<IChannel>().FirstOrDefault( d => d.AuditLevel == AuditLevel.Display );
                }
                else if ( queryArgs.SourceDevice.Name.StartsWith( sourcePumpDevice.Name, StringComparison.InvariantCulture ) )
                {
                    // Map source pump's sub devices in target pump by name
                    string missing = queryArgs.SourceDevice.Name.Substring( sourcePumpDevice.Name.Length );
                    // Same prefix-swap idea as for the main device. For example, "Pump_Wellness"
                    // under source pump "Pump" becomes targetPumpDevice.Name + "_Wellness".
                    mappedDevice = FindTargetDeviceByName( targetPumpDevice.Name + missing, targetPumpDevice );

                    // No mapping by name
                    if ( mappedDevice == null )
                    {
                        // Special cases ISO <-> LPG
                        if ( ( ( !IsHPG( queryArgs.SourceDriverID ) ) || ( !IsLPG( m_TargetDeviceId ) ) )
                            && queryArgs.SourceDevice.Name.EndsWith( "Block" ) )
                        {
                            // _Wellness or _Service_Pumps
                            mappedDevice = ( missing.StartsWith( "_Wellness" ) )
                                ? FindFirstPumpBlockWellnessDevice( targetPumpDevice )
                                : FindFirstPumpBlockServiceDevice( targetPumpDevice );
                        }
                    }

                    // Last chance: just call it Diagnostics
                    if ( mappedDevice == null )
                    {
                        // Diagnostics devices that failed the earlier lookups get a match level
                        // with an empty default rather than a search by full name.
                        if ( queryArgs.SourceDevice.Name.EndsWith( "Diagnostics" ) )
                        {
                            queryArgs.MatchLevel = GetModuleMatchLevel( queryArgs.SourceDriverID );
                            queryArgs.DefaultTargetDevicePath = string.Empty;
                        }
                        else
                        {
                            // As a last attempt, the unchanged source name is searched for below
                            // the target pump.
                            mappedDevice = FindTargetDeviceByName( queryArgs.SourceDevice.Name, targetPumpDevice );
                        }
                    }
                }
                // This is reached only for the channel or name-prefix cases. Any other source
                // device leaves mappedDevice null.
                if ( mappedDevice != null )
                {
                    queryArgs.MatchLevel = GetModuleMatchLevel( queryArgs.SourceDriverID );
                    queryArgs.DefaultTargetDevicePath = mappedDevice.Path;
                }
            }
            // Anything still unmatched that has candidate paths gets a match level with no
            // default, so it can be picked by hand.
            if ( ( queryArgs.MatchLevel == ModuleMatchLevel.Unavailable ) && ( queryArgs.MatchingTargetDevicePaths.Count > 0 ) )
            {
                queryArgs.MatchLevel = GetModuleMatchLevel( queryArgs.SourceDriverID );
                queryArgs.DefaultTargetDevicePath = string.Empty;
            }
        }


        public void TranslateSymbol( TranslateSymbolEventArgs args )
        {
            // Each early return below that leaves TargetSymbolPath untouched keeps the translation
            // the caller already proposed; setting it to an empty string drops the symbol.
            string sourceSymbolName = args.SourceSymbol.Name;

            // Solvent mapping
            if ( m_solventNames.Contains( args.SourceSymbol.Parent.Name ) )
            {
                if ( ( sourceSymbolName == "Equate" )
                    ||
                    ( ( sourceSymbolName == "Value" ) && !m_usedSolvents.Contains( args.SourceSymbol.Parent.Path ) ) )
                {
                    // The path is looked up from the main device's parent, so it is built as
                    // target pump path, solvent name and symbol name. An example is
                    // "<pump>.%C.Equate".
                    string fullPath = args.MappedTargetDevicePath + "." + args.SourceSymbol.Parent.Name + "." + args.SourceSymbol.Name;
                    // An Equate symbol, or a Value of a solvent the method never raised above
                    // zero, is dropped when the target has no such solvent. The Value of a used
                    // solvent is kept even then, and CollectActionsAndMessages reports it.
                    if ( m_MainDevice.Parent.Child( fullPath ) == null )
                    {
                        args.TargetSymbolPath = string.Empty; // No translation, skip Symbol!
                        return;
                    }
                }
            }

            // Pump vendor mapping
            if ( args.SourceDriverID.Equals( m_TargetDeviceId ) )
            {
                // For a transfer between the same driver, only the solvent check above applies;
                // audit-level and name-based skips are not used.
                return;
            }

            // Skip all read-only / non-method relevant Symbols as well as all warning Symbols
            if ( ( args.SourceSymbol.AuditLevel == AuditLevel.Critical )
            || ( args.SourceSymbol.AuditLevel == AuditLevel.Secured ) )
            {
                // Critical and Secured symbols are dropped for every other source driver, before
                // any name-based handling.
                args.TargetSymbolPath = string.Empty;
                return;
            }

            // Translate symbols of the main device
            IDevice newMainDevice = GetSourceMainDevice( args.SourceSymbol );
            // This is a reference comparison, so only symbols that are direct children of the
            // source main device take this branch.
            if ( args.SourceSymbol.Parent == newMainDevice )
            {
                // Standby, Brightness and Contrast are dropped. AlarmOff and ClearDisplayError are
                // renamed to MuteAlarm on the mapped device. Every other main-device symbol is
                // left as proposed.
                if ( sourceSymbolName != "Standby"
                  && sourceSymbolName != "Brightness"
                  && sourceSymbolName != "Contrast" )
                {
                    if ( sourceSymbolName != "AlarmOff"
                        && sourceSymbolName != "ClearDisplayError" )
                    {
                        return;
                    }
                }
                else
                {
                    args.TargetSymbolPath = string.Empty; // No translation, skip Symbol!
                    return;
                }

                args.TargetSymbolPath = args.MappedTargetDevicePath + ".MuteAlarm";
                return;
            }
            else if ( (args.SourceSymbol.Parent is IDevice)
                   && ( args.SourceSymbol.Parent.Parent == newMainDevice ) )
            {
                // This is the same "Flow" test GetTranslateTarget uses to recognise a pump device
                // among the main device's children.
                bool isPumpDevice = args.SourceSymbol.Parent.Children.Any( symbol =>
                                                  ( symbol is IStruct || symbol is INumericProperty )
                                                  && symbol.Name.Equals( "Flow", StringComparison.InvariantCulture ) );
                // PurgeViaSampler is dropped only on pump devices; a symbol of that name on other
                // child devices is left as proposed.
                if ( isPumpDevice && sourceSymbolName == "PurgeViaSampler" )
                {
                    args.TargetSymbolPath = string.Empty; // No translation, skip Symbol!
                }
            }
        }

        public void CollectActionsAndMessages( CollectActionsAndMessagesEventArgs queryArgs )
        {
            // Each target pump is handled on its own, so messages and actions may be added once
            // per target pump.
            foreach ( IDevice targetPumpDevice in this.PumpDevices )
            {
                // The source pump is either the queried source device itself, when it maps to this
                // target pump, or its first child device that maps there. When neither maps there,
                // the target pump is skipped.
                IDevice sourcePumpDevice = ( queryArgs.DeviceNameMapping.DefaultTargetDevice( queryArgs.SourceDevice.Path ) == targetPumpDevice )
                    ? queryArgs.SourceDevice
                    : queryArgs.SourceDevice.Children.OfType<IDevice>().FirstOrDefault( c =>
                                                                    queryArgs.DeviceNameMapping.DefaultTargetDevice( c.Path ) == targetPumpDevice );

                if ( sourcePumpDevice != null )
                {
                    foreach ( string solventName in this.m_solventNames )
                    {
                        // Solvents are compared by child name, so "%B" on the source pairs with
                        // "%B" on the target.
                        ISymbol solvent = sourcePumpDevice.Child( solventName );
                        ISymbol targetSolvent = targetPumpDevice.Child( solventName );

                        // Issue a message, if methods requires a solvent, but solvent is not available; 
                        if ( solvent != null
                          && targetSolvent == null
                          && m_usedSolvents.Contains( solvent.Path ) )
                        {
                            // An error is raised only when the method drove the solvent above
                            // zero, as recorded in m_usedSolvents by path. Unused source solvents
                            // missing from the target pass without a message.
                            string msg = string.Format( Resources.TransferSolventMissing, targetPumpDevice.Path + "." + solventName );
                            queryArgs.Messages.AddMessage( AuditLevel.Error, msg );
                        }

                        // Generate Actions
                        if ( targetSolvent != null
                            && solvent == null )
                        {
                            // A solvent that exists only on the target gets a zero-value gradient
                            // action, so the extra channel has a defined value in the transferred
                            // method.
                            AddGradient_ZeroValue( targetPumpDevice, queryArgs.EditMethod, solventName, queryArgs.StoredActions, true );
                        }
                    }

                    // Check pump's flow limit
                    if ( IsFlowOutOfRange( queryArgs.EditMethod, sourcePumpDevice, targetPumpDevice ) )
                    {
                        queryArgs.Messages.AddMessage( AuditLevel.Error, Resources.TransferFlowLimitExceeded );
                    }

                    // Check pump's (A) pressure limits and (B) max flow  
                    CheckPressureLimits( queryArgs.EditMethod, sourcePumpDevice, targetPumpDevice, queryArgs.StoredActions );
                    // These run after the solvent checks and append to the same message list and
                    // StoredActions.
                    CheckMaximumFlowRamps( queryArgs.EditMethod, sourcePumpDevice, targetPumpDevice, queryArgs.StoredActions );
                }
            }
        }

        private void DetermineUsedSolvents( IEditMethod method )
        {
            // The list is replaced, not cleared, so a null method still resets the record to
            // empty.
            m_usedSolvents = new List<string>();

            if ( method == null )
            {
                return;
            }

            // The method is walked in full: every stage, time step and symbol step.
            foreach ( IStage stage in method.Stages )
            {
                foreach ( ITimeStep timeStep in stage.TimeSteps )
                {
                    foreach ( ISymbolStep step in timeStep.SymbolSteps )
                    {
                        // Only property steps carry a value, so any other step kind is ignored.
                        if ( step as IPropertyStep == null )
                        {
                            continue;
                        }

                        // The step must target the Value of a child named like a solvent. For
                        // example, "<pump>.%C.Value" qualifies, but "<pump>.%C.Equate" does not.
                        if ( !m_solventNames.Contains( step.Symbol.Parent.Name ) )
                        {
                            continue;
                        }

                        if ( step.Symbol.Name != "Value" )
                        {
                            continue;
                        }

                        INumericSymbolValue numericSymbolValue = ( ( step as IPropertyStep ).SymbolValue as INumericSymbolValue );

                        // Non-numeric values and empty numeric values do not count as use.
                        if ( ( numericSymbolValue == null ) || !numericSymbolValue.Value.HasValue )
                        {
                            continue;
                        }

                        // A value of 20 on "%C" records the path "<pump>.%C", while a value of 0
                        // records nothing. Each path is stored once, however many steps set it.
                        if ( ( numericSymbolValue.Value.Value > 0.0 )
                            && !m_usedSolvents.Contains( step.Symbol.Parent.Path ) )
                        {
                            // The parent path, not the bare name, is stored, so the same solvent
                            // on two pumps is tracked separately.
                            m_usedSolvents.Add( step.Symbol.Parent.Path );
                        }
                    }
                }
            }
        }

        #endregion

        #region Member Variables

        // this array is used to identify the source and target solvents in the method transfer for
        // direction "Source to Destination"
        internal string[] m_solventNames = { "%B", "%C", "%D" };

        // this array is used to identify the used solvents
        internal List<string> m_usedSolvents = new List<string>();

        #endregion
    }
}
