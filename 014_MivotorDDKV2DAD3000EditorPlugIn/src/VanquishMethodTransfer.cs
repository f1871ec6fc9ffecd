using System;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{
    /// <summary>
    /// Provides method transfer functionality.
    /// </summary>
    class VanquishMethodTransfer : MethodTransferBase
    {
        // ** public interface

        internal VanquishMethodTransfer(ISymbol mainDevice) : base(mainDevice)
        {
        }

        /// <summary>
        /// Determines the translate target of the specified module.
        /// </summary>
        /// <param name="queryArgs">The QueryTargetDeviceEventArgs instance, containing the event data.</param>
        internal void GetTranslateTarget(QueryTargetDeviceEventArgs queryArgs)
        {
            // A source with a DriverID child is mapped straight onto the target main device and
            // the method returns. The lookups below run only for sources without one.
            if (queryArgs.SourceDevice.Children.Any(symbol => symbol.Name.Equals("DriverID", StringComparison.InvariantCulture)))
            {
                // From Vanquish to Vanquish
                if (GetModelNo(queryArgs.SourceDevice) == DriverIDs.VVWD)
                {
                    // Only a source whose ModelNo equals DriverIDs.VVWD gets the weaker
                    // SameTypeSuggested level. Any other value, including the empty string from
                    // GetModelNo, counts as Perfect.
                    queryArgs.MatchLevel = ModuleMatchLevel.SameTypeSuggested;
                }
                else
                {
                    queryArgs.MatchLevel = ModuleMatchLevel.Perfect;
                }
                queryArgs.DefaultTargetDevicePath = TargetMainDevice.Path;
                return;
            }

            // Only a string property named InternalName is taken. A child of another type with
            // that name is ignored.
            IStringProperty iip = queryArgs.SourceDevice.Children.FirstOrDefault(
                symbol => symbol is IStringProperty && symbol.Name.Equals("InternalName", StringComparison.InvariantCulture))
                as IStringProperty;
            // A null or empty value skips straight to the name-based matching below.
            if (iip != null && !string.IsNullOrEmpty(iip.Value)) // try to retarget by internal name
            {
                ISymbol sym = FindTargetDeviceByInternalName(iip.Value, queryArgs.SourceDevice.Type);
                if (sym != null)
                {
                    queryArgs.MatchLevel = ModuleMatchLevel.Perfect;
                    queryArgs.DefaultTargetDevicePath = sym.Path;
                    return;
                }
            }

            // not able to find the device by its internal name (most probable due to different product
            // or instrument type). Use other means to find a device of the target device matching the
            // source device

            IDevice sourceMainDevice = GetSourceMainDevice(queryArgs.SourceDevice);
            // Example: source main device "DAD" and module "DAD2" give suffix "2", so the target
            // main device "VDAD" is searched for "VDAD2". The equality test excludes the main
            // device itself, whose suffix would be empty. Both comparisons are case-sensitive.
            if (!queryArgs.SourceDevice.Name.Equals(sourceMainDevice.Name, StringComparison.InvariantCulture) &&
                queryArgs.SourceDevice.Name.StartsWith(sourceMainDevice.Name, StringComparison.InvariantCulture))
            {
                // module name is name of underlying device suffixed with an index (1st, 2nd, ...), guess that's the case
                string suffix = queryArgs.SourceDevice.Name.Substring(sourceMainDevice.Name.Length);

                // try (main device of target device) + suffix
                ISymbol sym = FindTargetDeviceByName(TargetMainDevice.Name + suffix, TargetMainDevice);
                if (sym != null)
                {
                    queryArgs.MatchLevel = ModuleMatchLevel.Perfect;
                    queryArgs.DefaultTargetDevicePath = sym.Path;
                    return;
                }
            }

            // Parent-based matching runs only when the parent is a device other than the source
            // main device. If it also finds nothing, queryArgs is left as passed in.
            IDevice sourceParentDevice = queryArgs.SourceDevice.Parent as IDevice;
            if (sourceParentDevice != null && !sourceParentDevice.Path.Equals(sourceMainDevice.Path, StringComparison.InvariantCulture))
            {
                iip = sourceParentDevice.Children.FirstOrDefault(
                          symbol => symbol is IStringProperty && symbol.Name.Equals("InternalName", StringComparison.InvariantCulture))
                      as IStringProperty;
                if (iip != null && !string.IsNullOrEmpty(iip.Value)) // try to retarget by internal name
                {
                    // there's probably only a single module of this type in this device, find it
                    ISymbol targetParentDevice = FindTargetDeviceByInternalName(iip.Value, sourceParentDevice.Type);
                    // Matching is by position. If the source is the second child of its type under
                    // its parent (index 1), the second such child under the target parent is
                    // chosen. If the target has fewer such children, or IndexOf returns -1,
                    // nothing is set.
                    if (targetParentDevice != null)
                    {
                        // compute the index of the source device among source device's parent's children of that type
                        int downstreamIndex = sourceParentDevice.ChildrenOfType(queryArgs.SourceDevice.Type).ToList().IndexOf(queryArgs.SourceDevice);

                        // get all downstream modules of the same type in target
                        ISymbol[] downstreamModules = targetParentDevice.ChildrenOfType(queryArgs.SourceDevice.Type).ToArray();

                        // if there is such a module in the target, use it
                        if (downstreamIndex >= 0 && downstreamIndex < downstreamModules.Length)
                        {
                            queryArgs.MatchLevel = ModuleMatchLevel.Perfect;
                            queryArgs.DefaultTargetDevicePath = downstreamModules[downstreamIndex].Path;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the device is null or has no string ModelNo child, so such
        /// a source never equals a driver ID.
        /// </summary>
        private string GetModelNo(ISymbol mainDevice)
        {
            if (mainDevice != null)
            {
                IStringProperty modelNo = mainDevice.Child("ModelNo") as IStringProperty;
                if (modelNo != null)
                {
                    return modelNo.Value;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Checks whether the current target main device has an UV Lamp.
        /// </summary>
        /// <returns>True if the current target main device has an UV lamp, false otherwise</returns>
        internal bool TargetHasUvLamp()
        {
            // A lamp counts only if its child is numeric. A null target, or a same-named child of
            // another type, means no lamp, and that lamp's settings are dropped.
            return TargetMainDevice != null
                   && (TargetMainDevice.Child("UV_Lamp") as INumericProperty) != null;
        }

        /// <summary>
        /// Checks whether the current target main device has a VIS Lamp.
        /// </summary>
        /// <returns>
        ///     True if the current target main device has a VIS lamp, false otherwise
        /// </returns>
        internal bool TargetHasVisLamp()
        {
            return TargetMainDevice != null
                   && (TargetMainDevice.Child("Visible_Lamp") as INumericProperty) != null;
        }

        /// <summary>
        /// Same rule as the lamp checks: BaselineBehavior must exist as a numeric child of the
        /// target main device.
        /// </summary>
        internal bool TargetHasBaselineBehavior()
        {
            return TargetMainDevice != null
                   && (TargetMainDevice.Child("BaselineBehavior") as INumericProperty) != null;
        }

        /// <summary>
        /// Checks whether the current target main device has a writable / settable SlitWidth property
        /// </summary>
        /// <returns>True if the current target main device a writable / settable SlitWidth property, false otherwise</returns>
        internal bool TargetHasWriteableSlitWidth()
        {
            // A SlitWidth that exists but is read-only counts as absent, so the source slit width
            // is dropped rather than written to a fixed value.
            if (TargetMainDevice != null)
            {
                INumericProperty slitWidth = TargetMainDevice.Child("SlitWidth") as INumericProperty;
                return slitWidth != null && slitWidth.Writeable;
            }
            return false;
        }
        /// <summary>
        /// Called for all pairs of symbols during translation.
        /// Clears the target symbol path of settings the target device does not support.
        /// </summary>
        /// <param name="args">The TranslateSymbolEventArgs instance, containing the event data.</param>
        internal void TranslateSymbol(TranslateSymbolEventArgs args)
        {
            // An empty TargetSymbolPath drops that setting from the transfer. Leaving it untouched
            // keeps the default translation.
            IDevice sourceMainDevice = GetSourceMainDevice(args.SourceSymbol);

            // handle DAD specific settings separately
            if (args.SourceSymbol.Parent == sourceMainDevice)
            {
                // Only direct children of the source main device reach this switch. Names are
                // matched case-sensitively, and unlisted names keep the default translation.
                switch (args.SourceSymbol.Name)
                {
                    // The autoactivate flag goes with its lamp, so the target never gets an
                    // activation setting for a lamp it lacks.
                    case "Visible_Lamp":
                    case "AutoactivateVisible_Lamp":
                        if (!TargetHasVisLamp())
                        {
                            args.TargetSymbolPath = String.Empty;
                        }
                        break;
                    case "UV_Lamp":
                    case "AutoactivateUV_Lamp":
                        if (!TargetHasUvLamp())
                        {
                            args.TargetSymbolPath = String.Empty;
                        }
                        break;
                    case "BaselineBehavior":
                        if (!TargetHasBaselineBehavior())
                        {
                            args.TargetSymbolPath = String.Empty;
                        }
                        break;
                    // Scan settings are dropped for every target, whatever it supports.
                    case "ScanStartWavelength":
                    case "ScanEndWavelength":
                    case "ScanSpeed":
                    case "ScanBaseline":
                    case "Scan":
                        args.TargetSymbolPath = String.Empty;
                        break;
                    case "SlitWidth":
                        if (!TargetHasWriteableSlitWidth())
                        {
                            args.TargetSymbolPath = String.Empty;
                        }
                        break;

                    default:
                        // proceed with default translation
                        break;
                }
            }
            // handle lamp's operation time
            else if (args.SourceSymbol.Parent.Type == SymbolType.Group)
            {
                // Only Warning and Limit under the two lamp operation-time groups are dropped.
                // Other groups and other children keep the default translation.
                if (args.SourceSymbol.Parent.Name.Equals("VISLampOperationTime", StringComparison.InvariantCulture))
                {
                    switch (args.SourceSymbol.Name)
                    {
                        case "Warning":
                        case "Limit":
                            if (!TargetHasVisLamp())
                            {
                                args.TargetSymbolPath = String.Empty;
                            }
                            break;

                        default:
                            // proceed with default translation
                            break;
                    }
                }

                // This is a second if rather than an else. The group names differ, so at most one
                // of the two blocks applies.
                if (args.SourceSymbol.Parent.Name.Equals("UVLampOperationTime", StringComparison.InvariantCulture))
                {
                    switch (args.SourceSymbol.Name)
                    {
                        case "Warning":
                        case "Limit":
                            if (!TargetHasUvLamp())
                            {
                                args.TargetSymbolPath = String.Empty;
                            }
                            break;

                        default:
                            // proceed with default translation
                            break;
                    }
                }
            }
        }
    }

}
