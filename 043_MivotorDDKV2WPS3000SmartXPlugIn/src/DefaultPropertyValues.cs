/*
 * Chooses the dispense, wash and waste speed defaults for a WPS-3000 sampler.
 * GetDefaultPropertyValues reads the loop, seat capillary and syringe volumes from the device
 * symbol through GetValue, then branches on the model variant code. Plain pulled-loop and
 * split-loop XRS always get micro defaults, while the other known variants get standard defaults
 * only when the installed volumes reach their thresholds. Exactly one Add helper fills a fresh
 * dictionary, which the caller hands on to the startup components.
 */
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.WPS3000.SmartXPlugIn
{
    public static class DefaultPropertyValues
    {
        /// <summary>
        /// Gets the default property values for a WPS 3000 sampler based on the loop property and whether the loop
        /// is considered "microloop" or not.
        /// </summary>
        /// <param name="samplerDevice"/><param name="modelVariant"/>
        public static IDictionary<string, double> GetDefaultPropertyValues(ISymbol samplerDevice, double modelVariant)
        {
            // Each volume is null when the device has no child of that name or the child is not
            // numeric, and a null volume forces the micro branch below.
            double? loopVolume = GetValue(samplerDevice, SymbolName.LoopVolume);
            double? seatCapillaryVolume = GetValue(samplerDevice, SymbolName.SeatCapillaryVolume);
            double? syringeVolume = GetValue(samplerDevice, SymbolName.SyringeVolume);
            // A variant code that matches no branch leaves this dictionary empty, and each branch
            // calls exactly one Add helper, so Add never meets a duplicate key.
            Dictionary<string, double> defaultValues = new Dictionary<string, double>();
            if (modelVariant == ModelVariant.PulledLoop)
            {
                AddPulledLoopMicroDefaults(defaultValues);
            }
            else if (modelVariant == ModelVariant.SplitLoopXRS)
            {
                // PPM A-358: The values for XRS are the same as for SplitLoop
                AddSplitLoopMicroDefaults(defaultValues);
            }
            else if (modelVariant == ModelVariant.SplitLoop ||
                     modelVariant == ModelVariant.SplitLoopRS)
            {
                // Standard defaults need all three volumes present. For example, loop 150, seat
                // capillary exactly 3.1 and syringe 250 give speeds 20/20/32, while loop 100 with
                // the same other values falls to micro speeds 5/5/8.
                if (loopVolume.HasValue && seatCapillaryVolume.HasValue && syringeVolume.HasValue &&
                    loopVolume.Value >= 130 && seatCapillaryVolume.Value == 3.1 &&
                    syringeVolume >= 100)
                {
                    AddSplitLoopDefaults(defaultValues);
                }
                else
                {
                    AddSplitLoopMicroDefaults(defaultValues);
                }
            }
            else if (modelVariant == ModelVariant.PulledLoopBio ||
                     modelVariant == ModelVariant.PulledLoopFC ||
                     modelVariant == ModelVariant.PulledLoopRS)
            {
                // Pulled-loop variants skip the seat capillary check, and loop 50 with syringe 100
                // are the lowest values that still give standard speeds 20/20/32; anything below
                // gives 2/4/4.
                if (loopVolume.HasValue && syringeVolume.HasValue && loopVolume.Value >= 50 && syringeVolume >= 100)
                {
                    AddPulledLoopDefaults(defaultValues);
                }
                else
                {
                    AddPulledLoopMicroDefaults(defaultValues);
                }
            }
            return defaultValues;
        }

        private static double? GetValue(ISymbol device, string propertyName)
        {
            // The 'as' cast yields null for a child that is not an INumericProperty, so such a
            // child is treated as an unknown volume rather than raising an error.
            INumericProperty numericProperty = device.Child(propertyName) as INumericProperty;
            if (numericProperty != null)
            {
                return numericProperty.OnlineValue;
            }
            return null;
        }

        #region Pulled Loop

        private static void AddPulledLoopDefaults(Dictionary<string, double> dictionary)
        {
            dictionary.Add(SymbolName.DispSpeed, 20);
            dictionary.Add(SymbolName.WashSpeed, 20);
            dictionary.Add(SymbolName.WasteSpeed, 32);
        }

        private static void AddPulledLoopMicroDefaults(Dictionary<string, double> dictionary)
        {
            dictionary.Add(SymbolName.DispSpeed, 2);
            dictionary.Add(SymbolName.WashSpeed, 4);
            dictionary.Add(SymbolName.WasteSpeed, 4);
        }
        #endregion

        #region Split Loop

        private static void AddSplitLoopDefaults(Dictionary<string, double> dictionary)
        {
            dictionary.Add(SymbolName.DispSpeed, 20);
            dictionary.Add(SymbolName.WashSpeed, 20);
            dictionary.Add(SymbolName.WasteSpeed, 32);
        }

        private static void AddSplitLoopMicroDefaults(Dictionary<string, double> dictionary)
        {
            dictionary.Add(SymbolName.DispSpeed, 5);
            dictionary.Add(SymbolName.WashSpeed, 5);
            dictionary.Add(SymbolName.WasteSpeed, 8);
        }
        #endregion
    }
}
