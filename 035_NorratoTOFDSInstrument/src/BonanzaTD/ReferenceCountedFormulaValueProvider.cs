using System;
using System.Threading;
using Norrato.TOFDS.Variables;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
	/// <summary>
	/// Reference counted FormulaValueProvider class to be able to actually have a dereferenceable object in the stored lookup table cache
	/// </summary>
	public class ReferenceCountedFormulaValueProvider
	{
		/// <summary>
		/// FormulaValueProvider class to be able to actually have a dereferenceable object in the stored lookup table cache
		/// </summary>
		private IFormulaValueProvider m_FormulaValueProvider = null;

		/// <summary>
		/// The reference count as a simple integer.
		/// </summary>
		private int m_ReferenceCount = 0;

		/// <summary>
		/// Readonly accessor property for the formula value data.
		/// </summary>
		public IFormulaValueProvider FormulaValueProvider { get { return m_FormulaValueProvider; } }

		/// <summary>
		/// Readonly accessor property for the reference count.
		/// </summary>
		public Int32 ReferenceCount { get { return m_ReferenceCount; } }

		/// <summary>
		/// Atomically increment the ReferenceCount.
		/// </summary>
		/// <returns>The new ReferenceCount</returns>
		public Int32 Lock()
		{
			// Starts from zero, so the first holder must call Lock too. The result is the
			// post-increment value.
			return Interlocked.Increment(ref m_ReferenceCount);
		}

        /// <summary>
        /// Atomically decrement the reference count for this instance.
        /// </summary>
        /// <returns>the newly decremented reference count.</returns>
		public Int32 Unlock()
		{
			// Nothing is released when the count reaches zero, and an extra Unlock takes it below
			// zero. Callers use the returned value to decide when to drop the entry.
			return Interlocked.Decrement( ref m_ReferenceCount );
		}
		/// <summary>
		/// Primary Constructor
		/// </summary>
		/// <param name="_managed">The managed object to be held by the instance.</param>
		public ReferenceCountedFormulaValueProvider( IFormulaValueProvider _managed )
		{
			// Starts at 0; the wrapped provider may be null.
			m_ReferenceCount = 0;
			m_FormulaValueProvider = _managed;
		}
	}
}
