namespace Mivotor.ECD3000RS.Config
{
    // Represents the current state of the browse process
    public enum BrowseState
    {
        /// <summary>
        /// Zero, so an unset field of this type starts at Begin; Poll is 1.
        /// </summary>
        Begin = 0,
        Poll,
    }
}
