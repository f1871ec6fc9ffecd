namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{
    using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
    using Mivotor.Torrerix.DDK.V2.Symbols;
    using Mivotor.Torrerix.DDK.V2.Symbols.Client;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Helper Class.
    /// </summary>
    internal class MethodTranslationHelper
    {
        #region Public Static Fields.

        /// <summary>
        /// The list of UVWD Vis Lamp Symbols
        /// </summary>
        internal static readonly List<string> ListUvwdVisLampSymbols = new List<string>(new[]
                                                                                             {
                                                                                                 //Visible Lamp
                                                                                                 "VISLampOperationTime.Limit",
                                                                                                 "VISLampOperationTime.Warning",
                                                                                                 "VISRelIntensity.Limit",
                                                                                                 "VISRelIntensity.Warning",
                                                                                                 "AutoactivateVisible_Lamp",
                                                                                                 "Visible_Lamp"
                                                                                             });

        /// <summary>
        /// The list of Uvwd UV Lamp Symbols
        /// </summary>
        internal static readonly List<string> ListUvwdUvLampSymbols = new List<string>(new[]
                                                                                           {
                                                                                               //Uv Lamp
                                                                                               "UVLampOperationTime.Limit",
                                                                                               "UVLampOperationTime.Warning",
                                                                                               "UVRelIntensity.Limit",
                                                                                               "UVRelIntensity.Warning",
                                                                                               "AutoactivateUV_Lamp",
                                                                                               "UV_Lamp"
                                                                                           });

        /// <summary>
        /// The list of symbols that are not supported by Vis Lamp.
        /// </summary>
        internal static readonly List<string> ListVvwdVisLampSymbols = ListUvwdVisLampSymbols;

        /// <summary>
        /// The list of symbols that are not supported by Uv Lamp
        /// </summary>
        internal static readonly List<string> ListVvwdUvLampSymbols = ListUvwdUvLampSymbols;

        /// <summary>
        /// The list of symbols that are not supported by Vis Lamp
        /// </summary>
        internal static readonly List<string> ListUdadVisLampSymbols = ListUvwdVisLampSymbols;

        /// <summary>
        /// The list of symbols that are not supported by Uv Lamp
        /// </summary>
        internal static readonly List<string> ListUdadUvLampSymbols = ListUvwdUvLampSymbols;

        /// <summary>
        /// The list of symbols that are not supported by Vis Lamp
        /// </summary>
        internal static readonly List<string> ListVdadVisLampSymbols = ListUvwdVisLampSymbols;

        /// <summary>
        /// The list of symbols that are not supported by Uv Lamp
        /// </summary>
        internal static readonly List<string> ListVdadUvLampSymbols = ListUvwdUvLampSymbols;

        /// <summary>
        /// The list of symbols that are not supported by Dac
        /// </summary>
        internal static readonly List<string> ListVvwdDac = new List<string>(new[]
                                                                                  {
                                                                                      //Dac
                                                                                      "Analog1_Offset",
                                                                                      "Analog1_Resolution",
                                                                                      "Analog1_Range",
                                                                                      "Analog2_Offset",
                                                                                      "Analog2_Resolution",
                                                                                      "Analog2_Range",
                                                                                      "AnalogOut_AutoRange",
                                                                                      "AnalogOut_Calibrate",
                                                                                      "AnalogOut_Reset"
                                                                                  });

        /// <summary>
        /// The list of symbols that are not supported by Dac
        /// </summary>
        internal static readonly List<string> ListUvwdDac = new List<string>(new[]
                                                                                 {
                                                                                     //Dac
                                                                                     "Analog1_Mode",
                                                                                     "Analog1_Offset",
                                                                                     "Analog1_Range",
                                                                                     "Analog2_Mode",
                                                                                     "Analog2_Offset",
                                                                                     "Analog2_Range"
                                                                                 });

        /// <summary>
        /// The list of symbols that are not supported by Dac
        /// </summary>
        internal static readonly List<string> ListVdadDac = new List<string>(new[]
                                                                                 {
                                                                                     //Dac
                                                                                     "Analog1_Direct",
                                                                                     "Analog1_Offset",
                                                                                     "Analog1_Range",
                                                                                     "Analog1_Resolution",
                                                                                     "Analog2_Direct",
                                                                                     "Analog2_Offset",
                                                                                     "Analog2_Range",
                                                                                     "Analog2_Resolution",
                                                                                     "AnalogOut_AutoRange",
                                                                                     "AnalogOut_Calibrate",
                                                                                     "AnalogOut_Reset"
                                                                                 });

        /// <summary>
        /// The list of symbols that are not supported by Dac
        /// </summary>
        internal static readonly List<string> ListUdadDac = new List<string>(new[]
                                                                                 {
                                                                                     //Dac
                                                                                     "Analog1_Offset",
                                                                                     "Analog1_Range",
                                                                                     "Analog1_Resolution",
                                                                                     "Analog2_Offset",
                                                                                     "Analog2_Range",
                                                                                     "Analog2_Resolution",
                                                                                 });

        #endregion Public Static Fields.

        #region Public Static Methods.

        /// <summary>
        /// Gets the main device.
        /// </summary>
        /// <param name="child">The child.</param>
        /// <returns>Parent Symbol.</returns>
        internal static ISymbol GetMainDevice(ISymbol child)
        {
            // This climbs until the next parent is the root symbol, so the result is the top-level
            // device just below the root. A symbol with no parent comes back as itself, and a null
            // child gives null.
            ISymbol result = child;
            while (result != null && result.Parent != null && result.Parent.Type != SymbolType.Root)
            {
                result = result.Parent;
            }

            return result;
        }

        /// <summary>
        /// Gets the sub device.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="path">The path.</param>
        /// <returns>Child Symbol.</returns>
        internal static ISymbol GetSubDevice(ISymbol root, string path)
        {
            if (root != null)
            {
                // The path is resolved from the parent of root, not from root itself, so it names
                // a sibling of root or something beneath one.
                return root.Parent.Child(path);
            }

            return null;
        }

        /// <summary>
        /// Gets the source UV VIS channels.
        /// </summary>
        /// <param name="sourceMainDevice">The source main device.</param>
        /// <returns>Return the list of Uv Vis Channel.</returns>
        internal static List<Channel> GetSourceUvVisChannels(ISymbol sourceMainDevice)
        {
            // Only direct children are scanned, in the order of Children. A child counts as a
            // UV/VIS channel only when it is an IChannel that also has a "Wavelength" child.
            var listSymbol = new List<ISymbol>(
                from d
                in sourceMainDevice.Children
                where d is IChannel && d.Child("Wavelength") != null
                select d);
            // An empty list means the device has no such channels.
            var list = new List<Channel>();

            foreach (var symbol in listSymbol)
            {
                list.Add(new Channel(symbol, false));
            }

            return list;
        }
        #endregion Public Static Methods.

        #region Internal Static Methods.

        /// <summary>
        /// Determines whether [is wavelength below equal 345] [the specified edit method].
        /// </summary>
        /// <param name="editMethod">The edit method.</param>
        /// <returns><c>true</c> if the method is below or equal 345 wavelength; otherwise, <c>false</c>.</returns>
        internal static bool IsWavelengthBelowEqual345(IEditMethod editMethod)
        {
            //Return false, if there is no Edit Method.
            if (editMethod == null)
            {
                return false;
            }

            //Check symbol ScanStartWavelength, ScanEndWavelength and Wavelength.
            foreach (var stage in editMethod.Stages)
            {
                foreach (var timeStep in stage.TimeSteps)
                {
                    foreach (var step in timeStep.SymbolSteps)
                    {
                        if (step != null && step.Symbol != null)
                        {
                            // The check spans every stage and time step and returns on the first
                            // match. A single scan start of 300 in a scan from 300 to 600 already
                            // makes the method count as short-wavelength.
                            switch (step.Symbol.Name)
                            {
                                case "ScanStartWavelength":
                                case "ScanEndWavelength":
                                case "Wavelength":
                                    // A step with no numeric value yields null and is passed over,
                                    // never treated as a match. 345.0f is exactly 345 as a double,
                                    // so 345 matches and 345.5 does not.
                                    double? value = ExtractDoubleValue(step);
                                    //Wavelength is below or equal 345
                                    if (value != null && value <= 345.0f)
                                    {
                                        return true;
                                    }
                                    break;
                                default:
                                    // Moves on to the next symbol step, with the same effect break
                                    // would have for names not listed above.
                                    continue;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the model no.
        /// </summary>
        /// <param name="mainDevice">The main device.</param>
        /// <returns>Model Number or String.Empty if not found.</returns>
        internal static string GetModelNo(ISymbol mainDevice)
        {
            if (mainDevice != null)
            {
                // A missing ModelNo child, or one that is not a string property, gives an empty
                // string, the same as a null device.
                var modelNoSymbol = mainDevice.Child("ModelNo") as IStringProperty;
                if (modelNoSymbol != null)
                {
                    return modelNoSymbol.Value;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Retrieve the symbol steps according to the symbol name.
        /// </summary>
        /// <param name="editMethod">The edit method.</param>
        /// <param name="symbolName">Name of the symbol.</param>
        /// <returns>List of Symbol Step which Symbol Name is matched with input symbolName</returns>
        internal static List<ISymbolStep> GetSymbolSteps(IEditMethod editMethod, string symbolName)
        {
            var result = new List<ISymbolStep>();
            foreach (var stage in editMethod.Stages)
            {
                foreach (var timeStep in stage.TimeSteps)
                {
                    foreach (var step in timeStep.SymbolSteps)
                    {
                        // Name matching is exact and case-sensitive. Matches come back in stage,
                        // time step and step order, and an empty list means no step uses the name.
                        if (step != null && step.Symbol != null && step.Symbol.Name.Equals(symbolName))
                        {
                            result.Add(step);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Extracts the double value.
        /// </summary>
        /// <param name="step">The step.</param>
        /// <returns>Double value</returns>
        internal static double? ExtractDoubleValue(IStep step)
        {
            var propertyStep = step as IPropertyStep;
            if (propertyStep != null)
            {
                // Null is returned for steps that are not property steps, for values that are not
                // numeric, and for numeric values that are themselves unset.
                var value = propertyStep.SymbolValue as INumericSymbolValue;
                if (value != null)
                {
                    return value.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Extracts the Int32 value.
        /// </summary>
        /// <param name="step">The step.</param>
        /// <returns>Int32 value</returns>
        internal static int? ExtractInt32Value(IStep step)
        {
            var propertyStep = step as IPropertyStep;
            if (propertyStep != null)
            {
                var value = propertyStep.SymbolValue as INumericSymbolValue;
                if (value != null)
                {
                    try
                    {
                        // The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2. An
                        // unset numeric value gives null.
                        return (int?)value.Value;
                    }
                    catch (Exception)
                    {
                        // Any exception while reading or converting the value is reported as null,
                        // the same as a missing value, so callers cannot tell the two apart.
                        return null;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Sets the double value.
        /// </summary>
        /// <param name="step">The step.</param>
        /// <param name="numericValue">The numeric value.</param>
        /// <returns>Status of the success of setting this value</returns>
        internal static bool SetDoubleValue(IStep step, double? numericValue)
        {
            var propertyStep = step as IPropertyStep;
            if (propertyStep != null)
            {
                var value = propertyStep.SymbolValue as INumericSymbolValue;
                if (value != null)
                {
                    // This writes into the step's existing value object instead of replacing it,
                    // and passing null clears the value. A false result means the step is not a
                    // numeric property step and nothing changed.
                    value.Value = numericValue;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Validates the DCR and ResponseTime values.
        /// </summary>
        /// <param name="dcr">The DCR.</param>
        /// <param name="rt">The ResponseTime.</param>
        /// <param name="peakWidth">Width of the peak.</param>
        /// <returns>Return list of validation errors that are found.</returns>
        internal static List<ValidationError> ValidateDCR_ResponseTime(double? dcr, double? rt, double? peakWidth)
        {
            // Warnings from the product check and from the peak-width checks add up independently.
            // An empty list means no warning, which is also the result when every input is null.
            List<ValidationError> errorList = new List<ValidationError>();

            // The product check needs both values and is skipped for a null or zero rt. Products
            // from 2 to 20 pass. For example, rt 0.5 with dcr 10 gives 5 and passes, while rt 0.1
            // with dcr 10 gives 1 and warns small.
            if (rt.HasValue && rt.Value != 0)
            {
                if (dcr.HasValue && (rt * dcr) < 2.0)
                {
                    errorList.Add(ValidationError.WarningErrRtDcrMismatchSmall);
                }
                else if (dcr.HasValue && ((rt.Value * dcr.Value) > 20.0))
                {
                    errorList.Add(ValidationError.WarningErrRtDcrMismatchExceed);
                }
            }

            //Defined intentionally: rtS = 60 * peakwidth/rt >= 2.4; rtL = 60 * peakwidth/rt <= 15.0
            double Verify_rtLimitLow = 2.4;
            double Verify_rtLimitHigh = 15.0;
            // The data-rate bounds apply to dcr times the peak width in seconds, which must lie
            // from 12 to 60 inclusive.
            double Verify_dcrLimitLow = 12.0;
            double Verify_dcrLimitHigh = 60.0;

            if (peakWidth.HasValue)
            {
                // The peak width is taken in minutes, so 0.1 becomes 6 seconds. A null or zero
                // width skips every peak-width check below.
                double peakWidthSeconds = peakWidth.Value * 60.0;
                if (peakWidthSeconds != 0)
                {
                    if (rt.HasValue)
                    {
                        var rtValue = rt.Value;
                        // With a 6 s peak width, rt 1 gives 6, inside 2.4 to 15. rt 0.2 gives 30
                        // and warns RTShort. rt 5 gives 1.2 and warns RTLong. Since the limits are
                        // ordered, both can never fire together.
                        if (peakWidthSeconds / rtValue > Verify_rtLimitHigh)
                        {
                            errorList.Add(ValidationError.WarningErrRTShort);
                        }

                        if (peakWidthSeconds / rtValue < Verify_rtLimitLow)
                        {
                            errorList.Add(ValidationError.WarningErrRTLong);
                        }
                    }

                    if (dcr.HasValue)
                    {
                        var dcrValue = dcr.Value;
                        // With a 6 s peak width, dcr 5 gives 30 and passes. dcr 1 gives 6 and
                        // warns low. dcr 20 gives 120 and warns high.
                        if (dcrValue * peakWidthSeconds < Verify_dcrLimitLow)
                        {
                            errorList.Add(ValidationError.WarningErrDcrLow);
                        }

                        if (dcrValue * peakWidthSeconds > Verify_dcrLimitHigh)
                        {
                            errorList.Add(ValidationError.WarningErrDcrHigh);
                        }
                    }
                }
            }

            return errorList;
        }
        #endregion Internal Static Methods.
    }
}
