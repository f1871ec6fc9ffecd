namespace Brimerel.Torrerix.Sii.Utilities
{
    /// <summary>
    /// Describes a single added or deleted line found by a comparison.
    /// </summary>
    internal class ChangeAction
    {
        /// <summary>
        /// IndexOfSecondArray is -1 for deletions. IndexAdjusted counts additions and kept rows but
        /// not deletions.
        /// </summary>
        internal ChangeType ChangeType;
        internal int IndexOfFirstArray;
        internal int IndexAdjusted;
        internal int IndexOfSecondArray;

        internal ChangeAction(ChangeType changeType, int indexAdjusted, int indexOfFirstArray, int indexOfSecondArray)
        {
            this.ChangeType = changeType;
            IndexAdjusted = indexAdjusted;
            IndexOfFirstArray = indexOfFirstArray;
            IndexOfSecondArray = indexOfSecondArray;
        }
    }
}
