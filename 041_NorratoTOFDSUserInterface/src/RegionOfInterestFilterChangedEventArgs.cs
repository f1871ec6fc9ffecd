using System;
using System.Collections.Generic;

namespace Norrato.TOFDS.UserInterface
{
    /// <summary>
    /// Class to define the EventArgs class used when the region of interest filter changes
    /// </summary>
    public class RegionOfInterestFilterChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Data member
        /// </summary>
        public Dictionary<string, bool> RegionFilter;

        /// <summary>
        /// Constructor to initialise all class data member
        /// </summary>
        /// <param name="_regionFilter">The filter object</param>
        public RegionOfInterestFilterChangedEventArgs(Dictionary<string, bool> _regionFilter)
        {
            // The dictionary is stored by reference, not copied, so later changes by the raiser or
            // any handler are seen by all; null passes unchecked.
            this.RegionFilter = _regionFilter;
        }
    }
}
