/*
 * Holds one cached method, with its names, hash, bytes, properties and incompatible steps, plus a
 * state that tracks synchronisation. A new item starts as New. UpdateMethod marks it Replaced only
 * when the hash differs, and SetSynchronized marks it SyncedWithCm.
 */
using System;
using System.Collections.Generic;
using Brimerel.Torrerix.Sdk.Interfaces.Data.InstrumentMethodScript;

namespace Brimerel.Torrerix.Sii.Implementation
{
	internal class MethodCacheItem
	{
		#region Ctors

		public MethodCacheItem(String methodName, String sdkMethodName, String methodHash, Byte[] methodBytes, SiiMethodProperties siiMethodProperties, List<IStep> incompatibleMethodSteps)
		{
			this.State = CacheItemState.New;
			this.MethodName = methodName;
			this.SdkMethodName = sdkMethodName;
			this.MethodHash = methodHash;
			this.MethodBytes = methodBytes;
			this.SiiMethodProperties = siiMethodProperties;
			this.IncompatibleMethodSteps = incompatibleMethodSteps;
		}

		#endregion Ctors

		#region Properties

		public String MethodHash { get; private set; }
		public Byte[] MethodBytes { get; private set; }
		public CacheItemState State { get; private set; }
		public String MethodName { get; private set; }
		public String SdkMethodName { get; private set; }
		public SiiMethodProperties SiiMethodProperties { get; private set; }
		public List<IStep> IncompatibleMethodSteps { get; private set; }

		#endregion Properties

		#region Methods

		/// <summary>
		/// Sets the state from any prior state without checking it.
		/// </summary>
		internal void SetSynchronized()
		{
			this.State = CacheItemState.SyncedWithCm;
		}

		/// <summary>
		/// A null newHash throws a NullReferenceException. With an equal hash nothing changes, not
		/// even State. Example: a synced item with hash "a1" updated with "a1" stays SyncedWithCm,
		/// while "b2" makes it Replaced and swaps the bytes, properties and steps.
		/// </summary>
		public void UpdateMethod(String newHash, Byte[] methodBytes, SiiMethodProperties siiMethodProperties, List<IStep> incompatibleMethodSteps)
		{
			if (!newHash.Equals(this.MethodHash, StringComparison.InvariantCulture))
			{
				this.State = CacheItemState.Replaced;
				this.MethodHash = newHash;
				this.MethodBytes = methodBytes;
				this.SiiMethodProperties = siiMethodProperties;
				this.IncompatibleMethodSteps = incompatibleMethodSteps;
			}
		}

		public override String ToString()
		{
			return String.Format("MethodCacheItem: MethodName = {0}, SdkMethodName= {1}, MethodHash = {2}, State = {3}", MethodName, SdkMethodName, MethodHash, State);
		}
		#endregion Methods
	}
}
