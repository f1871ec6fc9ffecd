/*
 * Event payload for DataChanged, naming the sender and carrying the change record.
 */
using System;

namespace Brimerel.Torrerix.Discovery.Data.Shared
{
    public class DataChangeEventArgs : EventArgs
    {
        public DataChangeRecord DataChangeRecord { get; set; }
        public string Sender { get; set; }
    }
}
