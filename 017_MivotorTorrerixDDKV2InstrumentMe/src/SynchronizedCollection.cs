/*
 * Adds writing to the mirrored collection: each Add puts the display item in the local list and
 * the sync item in the source, with synchronization suspended so the source's ListChanged event
 * does not insert a second copy.
 */
using Mivotor.Torrerix.InstrumentMethod.Interfaces;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	/// <summary>
	/// Implementierung einer ISynchronizableCollection.
	/// </summary>
	/// <preliminary/>
	internal abstract class SynchronizedCollection<SyncType, T> : ReadOnlySynchronizedCollection<SyncType, T>
	{
		public SynchronizedCollection(IReadOnlySynchronizableCollection<SyncType> synchronizableCollection, ObjectFactory<SyncType, T> objectFactory) : base(synchronizableCollection, objectFactory)
		{
		}

		protected T Add(SyncType syncItem)
		{
			T dispItem = CreateObject(syncItem);
			try
			{
				SuspendSynchronization = true;
				// The local item is appended at the end, so this matches the source only while the
				// source's Add also appends.
				InternalList.Add(dispItem);
				(SynchronizableCollection as ISynchronizableCollection<SyncType>).Add(syncItem);
				return dispItem;
			}
			finally
			{
				// The finally block turns synchronization back on even when the source Add throws.
				SuspendSynchronization = false;
			}
		}

		public void Add(T item, SyncType syncItem)
		{
			try
			{
				SuspendSynchronization = true;
				InternalList.Add(item);
				(SynchronizableCollection as ISynchronizableCollection<SyncType>).Add(syncItem);
			}
			finally
			{
				SuspendSynchronization = false;
			}
		}
	}
}
