/*
 * Records the index of the last package (null when there is none) and its retention time, which
 * starts at negative infinity so any finite time compares later.
 */
using System;

namespace Brimerel.Torrerix.Sii.Implementation
{
    internal class LastPackageInfo
    {
        internal LastPackageInfo()
        {
            Index = null;
            RetentionTime = double.NegativeInfinity;
        }
        internal int? Index { get; set; }

        internal double RetentionTime { get; set; }
    }
}
