using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using Mivotor.Torrerix.Instruments.Editor.Implementation;
using Mivotor.Torrerix.Instruments.Server;
using Mivotor.Common.Exceptions;
using Mivotor.Common.Serialization;
using log4net;
using Brimerel.Torrerix.Sdk.Implementation;
using Brimerel.Torrerix.Sdk.Interfaces;
using Brimerel.Torrerix.Sdk.Interfaces.Data;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments;
using Brimerel.Torrerix.Sdk.Utilities;
using Brimerel.Torrerix.Sii.Interfaces;
using Brimerel.Torrerix.Sii.Properties;
using Brimerel.Torrerix.Sii.Utilities;

using Mivotor.Torrerix.Instruments.Common.Interface;
using Brimerel.Torrerix.Sdk.Interfaces.Common;
using Mivotor.InstrumentServerInterfaces;

namespace Brimerel.Torrerix.Sii.Implementation
{
	#region Interface IList<Injection>

	/// <summary>
	/// Mirrors a local list of injections to the controller's transient sequence. Every mutator
	/// validates first, then changes the controller, and only then changes m_List. If validation or
	/// the remote call throws, the local list stays unchanged.
	/// </summary>
	internal class InjectionCollection : ISiiInjectionCollection
	{
		private static readonly ILog s_Logger = LogManager.GetLogger( typeof( InjectionCollection ) );

		private readonly ICmSdkProxy m_CmSdk;
		private readonly List<ISiiInjection>      m_List = new List<ISiiInjection>();
		private readonly SiiConfiguration m_Config;
		private readonly MethodCache m_MethodCache;

		/// <summary>
		/// Creates the injection collection that holds the injections to execute
		/// (with <see cref="ISiiSequenceProcessorEx.SetTransientInjections(ISiiInjection[])"/>.
		/// </summary>
		/// <param name="cmSdk">Torrerix SDK proxy.</param>
		/// <param name="config">SiiControl configuration.</param>
		/// <param name="methodCache">Cache that holds the sii and sdk method names to save repeatedly querying Sdk for it.</param>
		internal InjectionCollection( ICmSdkProxy   cmSdk, 
		                              SiiConfiguration config,
		                              MethodCache methodCache )
		{
			m_CmSdk = cmSdk;
			// The collection starts read-only, so every mutator throws until the internal setter
			// clears the flag.
			IsReadOnly = true;
			m_Config = config;
			m_MethodCache = methodCache;
		}

		internal IInstrument SdkInstrument{ get; set; }

		#region IList<IInjectionInfo> Members

///		/// <summary> Determines the index of a specific item in the IList&lt;T&gt;. </summary>
///		/// <param name="injection"> The object to locate in the IList&lt;T&gt;. </param>
///		/// <returns>  the index of item if found in the list; otherwise, -1. </returns>
		public int IndexOf( ISiiInjection injection )
		{
			return GuardedFunc( () =>
			                    m_List.IndexOf( injection ) );
		}

///		/// <summary> Inserts an item to the IList&lt;T&gt; at the specified index. </summary>
///		/// <param name="index"> The zero-based index at which item should be inserted. </param>
///		/// <param name="injection"> The object to insert into the IList&lt;T&gt;. </param>
		public void Insert( int index, ISiiInjection injection )
		{
			GuardedFunc( () =>
			             {
				             s_Logger.DebugFormat( "Insert: index = {0}; newInjection = {1}", index, injection );
				             CheckInsertOperation( index );
				             CheckNewInjection( injection );

				             // index == Count is an append. The add path uses m_List.Count as the
				             // controller index, so it must run before m_List changes.
				             if( index != m_List.Count )
					             InsertInstControllerInjection( index, injection );
				             else
					             AddInstControllerInjection( injection );

				             m_List.Insert( index, injection);
				             m_CmSdk.GetItemFactory().Flush(); // For performance reasons
				             return 0;
			             } );
		}

		/// <summary>
		/// Inserts the elements of a collection into the IList&lt;T&gt; at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which the new items should be inserted. </param>
		/// <param name="collection">The collection whose elements should be inserted
		/// into the IList&lt;T&gt;. The collection itself cannot be null, but
		/// it can contain elements that are null, if type T is a reference type.
		/// </param>
		public void InsertRange( int index, IEnumerable<ISiiInjection> collection )
		{
			GuardedFunc( () =>
			             {
				             s_Logger.DebugFormat( "InsertRange: Start index = {0}", index );
				             CheckInsertOperation( index );
				             // The sequence is materialised once, so the injections that are
				             // validated are the same ones that are sent and stored.
				             ISiiInjection[] injections = collection.ToArray();
				             foreach( ISiiInjection injection in injections )
				             {
					             CheckNewInjection( injection );
				             }

				             if( index != m_List.Count )
					             InsertInstControllerInjections( index, injections );
				             else
					             AddInstControllerInjections( injections );

				             m_List.InsertRange( index, injections );
				             m_CmSdk.GetItemFactory().Flush(); // For performance reasons
				             return 0;
			             } );
		}

///		/// <summary> Removes the IList&lt;T&gt; item at the specified index. </summary>
///		/// <param name="index"> The zero-based index of the item to remove. </param>
		public void RemoveAt( int index )
		{
			GuardedFunc( () =>
			             {
				             s_Logger.DebugFormat( "RemoveAt: index = {0}", index );

				             if( IsReadOnly )
					             throw new ReadOnlyException( Resource.ERR_ReadOnlyException );

				             CheckIndexRange( index );
				             // The state is checked before the controller removal, so a running
				             // injection is never deleted.
				             CheckRemoveStateCondition( m_List[ index ].Status );
				             RemoveInstControllerInjections( index, 1 );
				             m_List.RemoveAt( index );
				             return 0;
			             } );
		}

		/// <summary>
		/// Removes all injections between two indices of the list
		/// </summary>
		/// <param name="index">First index to remove</param>
		/// <param name="count">Number of items to remove</param>
		public void RemoveRange( int index, int count )
		{
			GuardedFunc( () =>
			             {
				             s_Logger.DebugFormat( "RemoveRange: index = {0}; count = {1}", index, count );

				             if( IsReadOnly )
					             throw new ReadOnlyException( Resource.ERR_ReadOnlyException );

				             CheckIndexRange( index );
				             // index is range-checked even when count is 0, so RemoveRange(Count,
				             // 0) throws.
				             if( count < 0 || index + count > m_List.Count )
					             throw new ArgumentOutOfRangeException( "count" );

				             if( count > 0 )
				             {
					             // Every entry in the range is checked before anything is removed,
					             // so one entry in a wrong state blocks the whole range.
					             for( int i = index; i < index + count; i++ )
					             {
						             CheckRemoveStateCondition( m_List[ i ].Status );
					             }

					             RemoveInstControllerInjections( index, count );
					             m_List.RemoveRange( index, count );
				             }
				             return 0;
			             } );
		}

///		/// <summary> Gets or sets the element at the specified index. </summary>
///		/// <returns> The element at the specified index. </returns>
///		/// <param name="index"> The zero-based index of the element to get or set. </param>
		public ISiiInjection this[ int index ]
		{
			get
			{
				return GuardedFunc( () =>
				                    {
					                    CheckIndexRange( index );
					                    return m_List[ index ];
				                    } );
			}

			set
			{
				GuardedFunc( () => {
				             s_Logger.DebugFormat( "Setter this[{0}]", index );

				             if( IsReadOnly )
					             throw new ReadOnlyException( Resource.ERR_ReadOnlyException );

				             CheckIndexRange( index );
				             if( value == null )
					             throw new NullReferenceException();

				             CheckNewInjection( value );

				             ISiiInjection existing = m_List[ index ];
				             // Only an Idle entry can be replaced, because a started run cannot be
				             // swapped on the controller.
				             if( existing.Status != SiiInjectionStatus.Idle )
					             throw new SiiControlException( Resource.ERR_NotIdle );

				             // Replace the injection in the instrument
				             if( !ReferenceEquals( existing, value ) )
				             {
					             RemoveInstControllerInjections( index, 1 );
					             InsertInstControllerInjection( index, value );
					             m_List[ index ] = value;
				             }

				             m_CmSdk.GetItemFactory().Flush(); // For performance reasons
				             return 0;
				             } );
			}
		}

///		/// <summary> Adds an item to the ICollection&lt;T&gt;. </summary>
///		/// <param name="injection"> The object to add to the ICollection&lt;T&gt;. </param>
		public void Add( ISiiInjection  injection )
		{
			GuardedFunc( () =>
			             {
				             s_Logger.DebugFormat( "Add: injection = {0}", injection );

				             if( IsReadOnly )
					             throw new ReadOnlyException( Resource.ERR_ReadOnlyException );

				             CheckNewInjection( injection );

				             AddInstControllerInjection( injection );

				             m_List.Add( injection );
				             s_Logger.DebugFormat("Added {0} to internal list", injection);
				             m_CmSdk.GetItemFactory().Flush(); // For performance reasons
				             return 0;
			             } );
		}

		/// <summary>
		/// Adds the elements of a collection to the end of the InjectionCollection.
		/// </summary>
		/// <param name="collection"></param>
		public void AddRange(IEnumerable<ISiiInjection> collection)
		{
			GuardedFunc( () =>
			             {
				             Util.PushLog4NetContext(m_Config);
				             s_Logger.DebugFormat("AddRange:");

				             if( IsReadOnly )
					             throw new ReadOnlyException( Resource.ERR_ReadOnlyException );

				             ISiiInjection[] newInjections = collection.ToArray();

				             foreach( ISiiInjection injection in newInjections )
				             {
					             CheckNewInjection( injection );
				             }

				             AddInstControllerInjections( newInjections );

				             m_List.AddRange( newInjections );
				             m_CmSdk.GetItemFactory().Flush(); // For performance reasons
				             return 0;
			             } );
		}

		/// <summary>
		/// Transforms the InjectionCollection by diffing the List with the collection parameter.
		/// The collection parameter is considered to be the new transformed InjectionCollection.
		/// </summary>
		/// <param name="collection">The new transformed InjectionCollection.</param>
		public void Synchronize(IEnumerable<ISiiInjection> collection)
		{
			GuardedFunc( () =>
			             {
				             s_Logger.DebugFormat("Synchronize: collection.count = {0}", collection);

				             if( IsReadOnly )
					             throw new ReadOnlyException( Resource.ERR_ReadOnlyException );

				             ISiiInjection[] newInjections = collection.ToArray();
				             ISiiInjection existingInjection;
				             int index = -1;

				             // Only a leading run of Finished injections is kept out of the diff.
				             // index ends on the last Finished entry of that run, and the loop
				             // stops at the first entry in any other state. For example, statuses
				             // Finished, Finished, Running, Idle give index = 1, so the compare
				             // starts at position 2. An Interrupted entry inside the leading run
				             // aborts the whole synchronisation.
				             for( int i = 0; i<m_List.Count; i++ )
				             {
					             existingInjection = m_List[i];
					             if( existingInjection.Status == SiiInjectionStatus.Finished )
						             index = i;
					             else if( existingInjection.Status == SiiInjectionStatus.Interrupted )
						             throw new SiiControlNotAllowedException( Resource.ERR_InterruptedInjectionCollection );
					             else
						             break;
				             }

				             // Each action's IndexAdjusted is applied directly to m_List as
				             // already changed by the earlier actions. The actions must therefore
				             // be applied one by one in the returned order, and the list must not
				             // be changed in between.
				             List<ChangeAction> result =
							     Hirschberg<ISiiInjection>.Compare(m_List.ToArray(), index + 1, newInjections, HirschbergEquals);

				             if( result.Count > 0)
				             {
					             foreach( ChangeAction action in result )
					             {
						             switch( action.ChangeType )
						             {
							             case ChangeType.Del:
							             {
								             existingInjection = m_List[action.IndexAdjusted];
								             CheckRemoveStateCondition(existingInjection.Status);
								             // Only Idle entries exist on the controller as
								             // pending work. Finished or Interrupted entries are
								             // dropped from the local list only.
								             if( existingInjection.Status == SiiInjectionStatus.Idle )
									             RemoveInstControllerInjections( action.IndexAdjusted, 1 );
								             m_List.RemoveAt( action.IndexAdjusted );
							             }
								             break;

							             case ChangeType.Add:
							             {
								             ISiiInjection siiInjection = newInjections[action.IndexOfSecondArray];

								             CheckInsertOperation(action.IndexAdjusted);
								             CheckNewInjection(siiInjection);

								             if( action.IndexAdjusted != m_List.Count )
									             InsertInstControllerInjection( action.IndexAdjusted, siiInjection );
								             else
									             AddInstControllerInjection( siiInjection );

								             m_List.Insert( action.IndexAdjusted, siiInjection);
							             }
								             break;
						             }
					             }
				             }

				             m_CmSdk.GetItemFactory().Flush(); // For performance reasons
				             return 0;
			             } );
		}

///		/// <summary> Removes all items from the ICollection&lt;T&gt;. </summary>
		public void Clear()
		{
			GuardedFunc( () =>
			             {
				             s_Logger.Info( "Clear" );
				             Clear( true );
				             return 0;
			             } );
		}

///		/// <summary>
///		/// Determines whether the ICollection&lt;T&gt; contains a specific value.
///		/// </summary>
///		/// <returns>
///		/// true if item is found in the ICollection&lt;T&gt;; otherwise, false.
///		/// </returns>
///		/// <param name="item">The object to locate in the ICollection&lt;T&gt;.</param>
		public bool Contains( ISiiInjection  item )
		{
			// The read members Contains, CopyTo, Count and GetEnumerator bypass GuardedFunc and
			// the read-only flag.
			return m_List.Contains( item );
		}

///		/// <summary>
///		/// Copies to.
///		/// </summary>
///		/// <param name="array">The array.</param>
///		/// <param name="arrayIndex">Index of the array.</param>
		public void CopyTo( ISiiInjection [] array, int arrayIndex )
		{
			m_List.CopyTo( array, arrayIndex );
		}

///		/// <summary>
///		/// Gets the number of elements contained in the ICollection&lt;T&gt;.
///		/// </summary>
///		/// <returns>
///		/// The number of elements contained in the ICollection&lt;T&gt;.
///		/// </returns>
		public int Count
		{
			get { return m_List.Count; }
		}

///		/// <summary>
///		/// Gets a value indicating whether the ICollection&lt;T&gt; is read-only.
///		/// </summary>
///		/// <returns>
///		/// true if the ICollection&lt;T&gt; is read-only; otherwise, false.
///		/// </returns>
		public bool IsReadOnly{ get; internal set; }

///		/// <summary>
///		/// Removes the first occurrence of a specific object from the ICollection&lt;T&gt;.
///		/// </summary>
///		/// <returns>
///		/// true if item was successfully removed from the ICollection&lt;T&gt;;
/// 		/// otherwise, false. This method also returns false if item is not found
/// 		/// in the original ICollection&lt;T&gt;.
///		/// </returns>
///		/// <param name="item">The object to remove from the ICollection&lt;T&gt;.</param>
		public bool Remove( ISiiInjection  item )
		{
			return GuardedFunc( () =>
			                    {
				                    s_Logger.DebugFormat( "Remove: injection = {0}", item );

				                    if( IsReadOnly )
					                    throw new ReadOnlyException( Resource.ERR_ReadOnlyException );

				                    // The controller is touched only for a listed item with a
				                    // non-empty Id, and its state is checked first. Null or
				                    // unlisted items fall through to m_List.Remove, which returns
				                    // false for them.
				                    if( item != null && !string.IsNullOrEmpty( item.Id ) && m_List.Contains( item ) )
				                    {
					                    CheckRemoveStateCondition( item.Status );
					                    RemoveInstControllerInjections( m_List.IndexOf(item), 1 );
				                    }

				                    return m_List.Remove( item );
			                    } );
		}

///		/// <summary>
///		/// Returns an enumerator that iterates through the collection.
///		/// </summary>
///		/// <returns>
///		/// A System.Collections.Generic.IEnumerator&lt;T&gt; that can be used
/// 		/// to iterate through the collection.
///		/// </returns>
///		/// <filterpriority>1</filterpriority>
		public IEnumerator<ISiiInjection>  GetEnumerator()
		{
			return m_List.GetEnumerator();
		}

///		/// <summary>
///		/// Returns an enumerator that iterates through the collection.
///		/// </summary>
///		/// <returns>
///		/// A System.Collections.IEnumerator object that can be used to iterate
/// 		/// through the collection.
///		/// </returns>
///		/// <filterpriority>2</filterpriority>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Clears the injections of the transient sequence on the instrument
		/// controller and the internal list.
		/// </summary>
		internal void Clear( bool checkReadonly )
		{
			// Passing false skips the read-only check for internal callers.
			if( checkReadonly && IsReadOnly )
				throw new ReadOnlyException( Resource.ERR_ReadOnlyException );

			// Clear the internal InjectionCollection in the IsmSeqItem
			if( SdkInstrument != null )
			{
				IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument( SdkInstrument );

				Util.InstrumentActionWithTakeControlRetries( () => wcfInstrument.SetTransientSequence(new SerializedSequence( (byte[])null )),
				                                             wcfInstrument,
				                                             m_Config.MaxRetryTakeControl
				                                           );
			}

			m_List.Clear();
		}

		private static void CheckNewInjection( ISiiInjection  injection )
		{
			if( injection == null )
			{
				throw new ArgumentNullException(Resource.ERR_InjectionIsNull);
			}

			// A new injection must be Idle and have an empty Id. CreateSdkInjection writes an Id
			// into Injection instances, so an injection that has already been sent is rejected if
			// it is added again.
			if( injection.Status != SiiInjectionStatus.Idle || !string.IsNullOrEmpty( injection.Id ) )
			{
				throw new SiiControlException( string.Format( Resource.ERR_InjectionAlreadyPresent, injection.Id ) );
			}


		}

		private void CheckIndexRange( int index )
		{
			if( index < 0 || index >= m_List.Count )
			{
				throw new ArgumentOutOfRangeException("index");
			}
		}

		private static void CheckRemoveStateCondition(SiiInjectionStatus status)
		{
			if( status != SiiInjectionStatus.Interrupted &&
				status != SiiInjectionStatus.Finished &&
				status != SiiInjectionStatus.Idle )
			{
				throw new SiiControlNotAllowedException(Resource.ERR_RemoveInjectionsWrongState);
			}
		}

		private void CheckInsertOperation( int index )
		{
			if( IsReadOnly )
				throw new ReadOnlyException( Resource.ERR_ReadOnlyException );

			if( index < 0 || index > m_List.Count )
				throw new ArgumentOutOfRangeException("index");

			// An insert may not land in front of a non-Idle entry. index == Count is allowed and
			// means append.
			if( index < m_List.Count && m_List[index].Status != SiiInjectionStatus.Idle )
				throw new IndexOutOfRangeException(Resource.ERR_IndexOutOfRange);
		}

		private void InsertInstControllerInjection( int instControllerIndex, ISiiInjection injection )
		{
			IInjection sdkInjection = CreateSdkInjection( injection );
			IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument( SdkInstrument );
			// The injection is serialized while the SDK item still exists. The item is deleted and
			// disposed only after the send.
			byte[][] injections = { CmDataWriter.SerializeObjectToCompressedData( sdkInjection.GetAdaptee() ) };
			Util.InstrumentActionWithTakeControlRetries( () => wcfInstrument.SetTransientInjections(new SerializedInjections( instControllerIndex,
			                                                                                                            injections )),
			                                             wcfInstrument,
			                                             m_Config.MaxRetryTakeControl );

			// Delete injection from the instrument editor after serialization
			sdkInjection.Delete();
			sdkInjection.Dispose();
			s_Logger.InfoFormat("Inserted {0} at index {1}.", injection, instControllerIndex );
		}

		private void InsertInstControllerInjections(int sdkIndex, IEnumerable<ISiiInjection> siiInjections)
		{
			// All injections are serialized first and then sent in one remote call. If
			// serialization throws partway, nothing reaches the controller.
			List<byte[]> instrumentInjections = new List<byte[]>();
			int logIndex = sdkIndex;
			foreach( ISiiInjection injection in siiInjections )
			{
				IInjection sdkInjection = CreateSdkInjection( injection );
				instrumentInjections.Add(CmDataWriter.SerializeObjectToCompressedData(sdkInjection.GetAdaptee()));
				sdkInjection.Delete();
				sdkInjection.Dispose();
				s_Logger.InfoFormat("Inserted {0} at index {1}.", injection, logIndex++ );
			}

			IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument( SdkInstrument );
			Util.InstrumentActionWithTakeControlRetries( () => wcfInstrument.SetTransientInjections(new SerializedInjections( sdkIndex,
			                                                                                                            instrumentInjections)),
			                                             wcfInstrument,
			                                             m_Config.MaxRetryTakeControl );
		}

		private void AddInstControllerInjection( ISiiInjection injection )
		{
			IInjection sdkInjection = CreateSdkInjection( injection );
			IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument( SdkInstrument );
			//Data serialization
			byte[][] injections = { CmDataWriter.SerializeObjectToCompressedData( sdkInjection.GetAdaptee() ) };

			// m_List.Count() is the controller index one past the last entry. Callers must update
			// m_List only after this call.
			Util.InstrumentActionWithTakeControlRetries( () => wcfInstrument.SetTransientInjections(new SerializedInjections( m_List.Count(),
			                                                                                                            injections )),
			                                             wcfInstrument,
			                                             m_Config.MaxRetryTakeControl );

			// Delete injection from the instrument editor after serialization
			sdkInjection.Delete();
			sdkInjection.Dispose();
			s_Logger.InfoFormat("Added Injection {0}", injection);
		}

		private void AddInstControllerInjections(IEnumerable<ISiiInjection> siiInjections)
		{
			var instControllerInjections = new List<byte[]>();
			// The start index is taken before any local change. The batch occupies the controller
			// positions startIndex to startIndex + n - 1.
			int startIndex = m_List.Count;
			int count = 0;
			foreach( ISiiInjection injection in siiInjections )
			{
				IInjection sdkInjection = CreateSdkInjection(injection);
				instControllerInjections.Add(CmDataWriter.SerializeObjectToCompressedData(sdkInjection.GetAdaptee()));
				sdkInjection.Delete();
				sdkInjection.Dispose();
				s_Logger.InfoFormat("Inserted {0} at index {1}.", injection, startIndex + count++ );
			}

			IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument( SdkInstrument );
			Util.InstrumentActionWithTakeControlRetries( () => wcfInstrument.SetTransientInjections(new SerializedInjections( startIndex,
			                                                                                                            instControllerInjections)),
			                                             wcfInstrument,
			                                             m_Config.MaxRetryTakeControl );
		}

		private IInjection  CreateSdkInjection(ISiiInjection injection)
		{
			IInjection  sdkInjection = m_CmSdk.GetItemFactory().CreateInjection( string.Empty );
			// The replicate id also becomes the SDK name and, for Injection instances, the Sii Id.
			sdkInjection.ReplicateId.Value = Guid.NewGuid().ToString( "N" ); // SDK throws exceptions if there are dashes in there
			sdkInjection.Name = sdkInjection.ReplicateId.Value;
			// Other ISiiInjection implementations keep an empty Id. For those, Remove later skips
			// the controller and removes the entry only locally.
			if( injection is Injection ) // Fudged to make it work for some special case operations
				( injection as Injection ).Id = sdkInjection.ReplicateId.Value;

			// The name of the method is replaced with the name of the method file (incl. path)
			MethodCacheItem methodCacheItem = m_MethodCache.GetMethodCacheItem( injection.MethodName );
			sdkInjection.InstrumentMethodName.Value = methodCacheItem.SdkMethodName;

			sdkInjection.InjectionVolume.Value = ConvertVolume( injection, methodCacheItem, sdkInjection.InjectionVolume.CmType.Unit,
			                                                    m_Config.ConvertInjectVolume);
			sdkInjection.Position.Value = injection.Position;

			// Every type other than Blank is sent as StandardKind.
			sdkInjection.InjectionType = injection.Type == SiiInjectionType.Blank ? InjectionType.BlankKind : InjectionType.StandardKind;
			return sdkInjection;
		}

		/// <summary>
		/// With conversion, the target unit is the method's InjectVolumeUnit. If that is empty, the
		/// target is the unit shared by all inject devices. For example, two devices in uL with 3
		/// digits and no method unit turn 0.0123456 mL into 12.346 uL. If the devices disagree and
		/// the method sets no unit, the value is sent unconverted and an error is logged. Without
		/// conversion, the value goes to the SDK volume unit and is not rounded.
		/// </summary>
		internal double ConvertVolume(ISiiInjection injection, MethodCacheItem methodCacheItem,
		                              string sdkInjectionVolumeUnit, bool doConversion )
		{
			// Transform volume from SII unit to SDK unit
			double convertedVolume;

			if( doConversion )
			{
				//The units are based in Ul from injection device and from method SiiParams
				//In case that pump has uL/min and the injection is in uL or in case that injection is in uL and injection device is in nL
				IEnumerable<string> injectDeviceNames = SdkInstrument.GetInjectDeviceNames();
				string sameUnit = string.Empty;
				int precision = 0;
				foreach( string deviceName in injectDeviceNames )
				{
					string unit = SdkInstrument.GetInjectVolumeType( deviceName ).Unit;
					// Precision is the largest Digits among the devices examined before any unit
					// mismatch stops the loop. With no devices, precision stays 0 and sameUnit
					// stays empty.
					precision = Math.Max( precision, SdkInstrument.GetInjectVolumeType( deviceName ).Digits );
					if( string.IsNullOrEmpty( sameUnit ) )
						sameUnit = unit;

					if( sameUnit != unit )
					{
						//Instrument contain different injection devices with unit
						sameUnit = string.Empty;
						break;
					}
				}

				string sendUnit = methodCacheItem.SiiMethodProperties.InjectVolumeUnit;
				sendUnit = string.IsNullOrEmpty( sendUnit ) ? sameUnit : sendUnit;
				if( string.IsNullOrEmpty( sendUnit ) )
				{
					//Instrument contain different injection devices with unit an method SiiParams doesn't set Unit
					// To get details of this problem wee need more feedback from the device editor.
					convertedVolume = injection.Volume.Value;
					s_Logger.Error("Volume unit could not be identified. ");
				}
				else
				{
					if( !m_CmSdk.GetUnitConverter().TryConvert( injection.Volume.Unit, sendUnit, injection.Volume.Value, out convertedVolume ) )
						throw new SiiControlException( string.Format( "Volume unit '{0}' could not be converted to '{1}'.", injection.Volume.Unit, sendUnit ) );
					//Incomlete unit implementation need to round see GC-13959
					convertedVolume = Math.Round( convertedVolume, precision );
				}
			}
			else
			{
				//not supported feature
				//Torrerix does change injection volume unit in case that user change e.g. flow from mL/min back to uL/min
				// Will be supported when the flow is available over the SDK API
				if( !m_CmSdk.GetUnitConverter().TryConvert( injection.Volume.Unit, sdkInjectionVolumeUnit, injection.Volume.Value, out convertedVolume ) )
					throw new SiiControlException( string.Format( "Volume unit '{0}' could not be converted to '{1}'.", injection.Volume.Unit, sdkInjectionVolumeUnit ) );
			}
			return convertedVolume;
		}

		private void RemoveInstControllerInjections( int instControllerIndex, int count )
		{
			IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument( SdkInstrument );
			// Passing an index and a count with no payload removes entries on the controller
			// instead of inserting them.
			Util.InstrumentActionWithTakeControlRetries( () => wcfInstrument.SetTransientInjections(new SerializedInjections( instControllerIndex, count)),
			                                             wcfInstrument,
			                                             m_Config.MaxRetryTakeControl );
			s_Logger.InfoFormat("Deleted {0} injection(s) at index {1} from the instrument controller", count, instControllerIndex );
		}

		/// <summary>
		/// The log4net context is pushed for the duration of the call and always popped in finally.
		/// WCF failures are logged and rethrown as SiiControlRuntimeException. All other exceptions
		/// are logged and rethrown unchanged. The catch order matters because
		/// FaultException&lt;T&gt; derives from FaultException, which derives from
		/// CommunicationException.
		/// </summary>
		private T GuardedFunc< T >( Func< T > func )
		{
			try
			{
				Util.PushLog4NetContext(m_Config);
				return func();
			}
			catch( FaultException< InstrumentServerFault > fse )
			{
				s_Logger.Fatal( "Call from instrument controller returned with an exception." );
				s_Logger.Fatal( fse );
				s_Logger.Fatal( fse.StackTrace );
				var e = new SiiControlRuntimeException( fse.Message );
				s_Logger.Fatal( e );
				throw e;
			}
			catch( FaultException<ControlMissingFault> fse )
			{
				s_Logger.Fatal( "Control over the instrument controller has been stolen." );
				s_Logger.Fatal( fse );
				s_Logger.Fatal( fse.StackTrace );
				var e = new SiiControlRuntimeException(fse.Message);
				s_Logger.Fatal( e );
				throw e;
			}
			catch( FaultException fe )
			{
				s_Logger.Fatal( "Unhandled exception from instrument controller?" );
				s_Logger.Fatal( fe );
				s_Logger.Fatal( fe.StackTrace );
				var e = new SiiControlRuntimeException(fe.Message);
				s_Logger.Fatal( e );
				throw e;
			}
			catch( CommunicationException ce )
			{
				s_Logger.Fatal( ce );
				s_Logger.Fatal( ce.StackTrace );
				var e = new SiiControlRuntimeException("The connection to the instrument controller has been lost", ce);
				s_Logger.Fatal( e );
				throw e;
			}
			catch( Exception e )
			{
				s_Logger.Fatal( e );
				throw;
			}
			finally
			{
				Util.PopLog4NetContext();
			}
		}

		private bool HirschbergEquals(ISiiInjection obj1, ISiiInjection other)
		{
			// In order to reduce AddRange calls SII injection elements could only diff in the Volume property
			// or at low level DIN injection elements could only diff in SII2SeqItem.Injection.Volume property
			if( other == null )
				return false;

			// Two null volumes count as equal. If only one volume is null, sameVolume stays false.
			bool sameVolume = other.Volume == null && obj1.Volume == null;
			if( obj1.Volume != null && other.Volume != null )
			{
				if( obj1.Volume.Unit == other.Volume.Unit )
				{
					// The tolerance is relative. For 10 and 10.000000000000002 the tolerance is
					// about 1e-14 and the difference is about 2e-15, so the volumes are equal. For
					// two zeros the tolerance is 0, so they must match exactly.
					double tolerance = Math.Max( Math.Abs( obj1.Volume.Value ), Math.Abs( other.Volume.Value ) ) * 1E-15;
					sameVolume = Math.Abs( obj1.Volume.Value - other.Volume.Value ) <= tolerance;
				}
				else
				{
					double result;
					// Other's volume is converted into obj1's unit before comparing. If there is
					// no SDK proxy or the conversion fails, the volumes count as different.
					if( m_CmSdk != null && m_CmSdk.GetUnitConverter().TryConvert( other.Volume.Unit, obj1.Volume.Unit, other.Volume.Value, out result ) )
					{
						double tolerance = Math.Max( Math.Abs( obj1.Volume.Value ), Math.Abs( result ) ) * 1E-15;
						sameVolume = Math.Abs( obj1.Volume.Value - result ) <= tolerance;
					}
				}
			}

			// Id and Status are ignored. An injection already sent, which has an Id, can therefore
			// match a new one whose Id is empty, and the diff leaves it in place.
			return other.Position == obj1.Position
			       && sameVolume
			       && other.Type == obj1.Type
			       && other.MethodName == obj1.MethodName;
		}

		#endregion
	}
	#endregion
}
