// Stand-in for the import framework's results object model: merging the results of one imported
// injection into another that stands for the same injection.
using System;
using System.Linq;
using Mivotor.Torrerix.Data;

namespace Brimerel.ImportFramework.ResultsObjectModel
{
    public static class ImportedResultsHelper
    {
        /// <summary>
        /// Adds the source's peaks to the target, and the components of the source's method that the
        /// target's method lacks (by name). A channel that already has peaks in the target cannot take
        /// a second set: that throws InvalidOperationException and leaves the target unchanged.
        /// </summary>
        public static void MergeInjectionResults(ref IInjection target, Injection source)
        {
            foreach (string channel in source.Peaks.Select(p => p.Channel).Distinct())
            {
                if (target.Peaks.Any(p => p.Channel == channel))
                {
                    throw new InvalidOperationException("The injection '" + target.Name + "' already has results for channel '" + channel + "'.");
                }
            }
            foreach (ImportedPeak peak in source.Peaks)
            {
                target.Peaks.Add(peak);
            }
            if (source.ProcessingMethod != null && target.ProcessingMethod != null)
            {
                foreach (IComponent component in source.ProcessingMethod.Components)
                {
                    string name = ((IPeakIdentification)component).Name.Value;
                    if (!target.ProcessingMethod.Components.Any(c => ((IPeakIdentification)c).Name.Value == name))
                    {
                        target.ProcessingMethod.Components.Add(component);
                    }
                }
            }
        }
    }
}
