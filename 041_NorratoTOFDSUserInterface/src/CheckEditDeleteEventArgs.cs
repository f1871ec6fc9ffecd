using System;
namespace Norrato.TOFDS.UserInterface
{
    /// <summary>
    /// Class CheckEditDeleteEventArgs.
    /// </summary>
    public class CheckEditDeleteEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        /// <value>The index.</value>
        public int Index { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="CheckEditDeleteEventArgs" /> class.
        /// </summary>
        public CheckEditDeleteEventArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckEditDeleteEventArgs" /> class.
        /// </summary>
        /// <param name="_index">The _index.</param>
        public CheckEditDeleteEventArgs( int _index )
        {
            // Index is the list box position of the item whose menu was used. It is not adjusted
            // if items move.
            Index = _index;
        }
    }
}
