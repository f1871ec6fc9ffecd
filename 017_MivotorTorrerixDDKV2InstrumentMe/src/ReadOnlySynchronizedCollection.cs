/*
 * Keeps a local list of T objects that mirrors a source collection of SyncType items, building
 * each T with the supplied factory delegate. The constructor fills the list from the source once
 * and then subscribes to its ListChanged event, so later additions, deletions and resets are
 * replayed at the same indexes. Derived classes reach the list and the source through protected
 * members, and they set SuspendSynchronization while they change both sides themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	/// <summary>
	/// ReadOnly implementierung einer IReadOnlySynchronizableCollection.
	/// </summary>
	/// <preliminary/>
	internal abstract class ReadOnlySynchronizedCollection<SyncType, T> : IEnumerable<T>
	{
		public ReadOnlySynchronizedCollection(IReadOnlySynchronizableCollection<SyncType> synchronizableCollection, ObjectFactory<SyncType, T> objectFactory)
		{
			m_SynchronizableCollection = synchronizableCollection;
			m_ObjectFactory = objectFactory;
			// Filling before subscribing means the list already matches the source when the first
			// event arrives, which the index-based updates below rely on.
			FillInitialItems();
			m_SynchronizableCollection.ListChanged += new System.ComponentModel.ListChangedEventHandler(m_SynchronizableCollection_ListChanged);
		}

		private void FillInitialItems()
		{
			foreach (SyncType item in m_SynchronizableCollection)
				m_List.Add(CreateObject(item));
		}

		void m_SynchronizableCollection_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
		{
			// While suspended, events are dropped outright, so whoever set the flag must keep the
			// local list in step with the source.
			if (m_SuspendSynchronization)
				return;

			switch (e.ListChangedType)
			{
				case System.ComponentModel.ListChangedType.ItemAdded:
					{
						// The new source item is read at e.NewIndex and inserted at that same
						// index; for example, an add at index 2 of a five-item source moves local
						// items 2 to 4 up by one.
						T item = CreateObject(m_SynchronizableCollection[e.NewIndex]);
						if (item == null)
							throw new InvalidOperationException("Couldn't create an object from ISynchronizableCollection");
						m_List.Insert(e.NewIndex, item);
					}
					break;

				case System.ComponentModel.ListChangedType.ItemDeleted:
					m_List.RemoveAt(e.NewIndex);
					break;

				case System.ComponentModel.ListChangedType.Reset:
					m_List.Clear();
					foreach (SyncType item in m_SynchronizableCollection)
						m_List.Add(CreateObject(item));
					break;

				default:
					// ItemChanged, ItemMoved and any other change type end up here and throw, so a
					// source may only report additions, deletions and resets.
					throw new InvalidOperationException("Unknown ListChangedTye from ISynchronizableCollection");
			}

		}


		public bool SuspendSynchronization
		{
			get { return m_SuspendSynchronization; }
			set { m_SuspendSynchronization = value; }
		}

		public int Count
		{
			get { return m_List.Count; }
		}

		public T this[int index]
		{
			get { return m_List[index]; }
		}

		public int IndexOf(T item)
		{
			return m_List.IndexOf(item);
		}

		protected T CreateObject(SyncType syncObject)
		{
			return m_ObjectFactory(syncObject);
		}

		protected List<T> InternalList
		{
			get { return m_List; }
		}

		protected IReadOnlySynchronizableCollection<SyncType> SynchronizableCollection
		{
			get { return m_SynchronizableCollection; }
		}

		#region IEnumerable<T> Members

		public IEnumerator<T> GetEnumerator()
		{
			return m_List.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_List.GetEnumerator();
		}

		#endregion

		private IReadOnlySynchronizableCollection<SyncType> m_SynchronizableCollection;
		private bool m_SuspendSynchronization;
		private ObjectFactory<SyncType, T> m_ObjectFactory;
		private List<T> m_List = new List<T>();

		public override string ToString()
		{
			return m_SynchronizableCollection.ToString();
		}
	}
}
