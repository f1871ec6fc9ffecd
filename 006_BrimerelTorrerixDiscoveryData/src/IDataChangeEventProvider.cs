/*
 * Exposes a DataChanged event whose arguments carry a sender and a change record.
 */
using System;
using Brimerel.Torrerix.Discovery.Data.Shared;

namespace Brimerel.Torrerix.Discovery.Data
{
    public interface IDataChangeEventProvider
    {
        event EventHandler<DataChangeEventArgs> DataChanged;
    }
}
