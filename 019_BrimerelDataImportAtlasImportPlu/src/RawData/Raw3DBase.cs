using System;

namespace Brimerel.DataImport.AtlasImportPlugin.RawData {
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Base class for 3D raw data.
    /// </summary>
    internal abstract class Raw3DBase: IEnumerable<Raw2DBase>, IDisposable {
        #region IEnumerable<Raw2DBase>

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the collection.</returns>
        System.Collections.Generic.IEnumerator<Raw2DBase> System.Collections.Generic.IEnumerable<Raw2DBase>.GetEnumerator() {
            // Forwards to the abstract typed GetEnumerator, so foreach over a Raw3DBase yields
            // Raw2DBase items without a cast. Each item is a Raw2DBase, which is IDisposable on
            // its own and is not disposed by the enumerator shown here.
            return this.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="IEnumerator" /> object that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator() {
            // Non-generic enumeration goes through the same derived enumerator as the typed path.
            // Both see the same sequence and the same end condition.
            return this.GetEnumerator();
        }
        #endregion IEnumerable<Raw2DBase>

        /// <summary>
        /// Releases all resources used by this <see cref="T:System.IDisposable"/> object.
        /// </summary>
        public abstract void Dispose();

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the collection.</returns>
        public abstract Raw3DEnumeratorBase GetEnumerator();

        /// <summary>
        /// Spectral meta data.
        /// </summary>
        /// <param name="channelData">Channel data.</param>
        /// <returns>Spectral meta data.</returns>
        public abstract Mivotor.Torrerix.RawData.SpectralFieldMetadata GetMetadata(Brimerel.Informatics.CDS.Processing.AtlasWorkbookData.ChannelData channelData);

        /// <summary>
        /// Initializes a new instance of the <see cref="Raw3DBase"/> class.
        /// </summary>
        protected Raw3DBase() {
        }

        /// <summary>
        /// Base class for 3d raw enumerator data.
        /// </summary>
        internal abstract class Raw3DEnumeratorBase: IEnumerator<Raw2DBase> {
            /// <summary>
            /// Gets the current element in the collection.
            /// </summary>
            /// <returns>The current element in the collection.</returns>
            public abstract Raw2DBase Current { get;  }

            /// <summary>
            /// Releases all resources used by this <see cref="T:System.IDisposable"/> object.
            /// </summary>
            public abstract void Dispose();

            /// <summary>
            /// Gets the current element in the collection.
            /// </summary>
            /// <returns>The current element in the collection.</returns>
            object IEnumerator.Current {
                // Returns the same object as the typed Current, so code holding only IEnumerator
                // sees the identical Raw2DBase instance, including null before the first MoveNext.
                get { return this.Current; }
            }

            /// <summary>
            /// Advances the enumerator to the next element of the collection.
            /// </summary>
            /// <returns>
            /// true if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.
            /// </returns>
            /// <exception cref="T:System.InvalidOperationException">
            /// The collection was modified after the enumerator was created.
            /// </exception>
            public abstract bool MoveNext();

            /// <summary>
            /// Sets the enumerator to its initial position, which is before the first element in the collection.
            /// </summary>
            /// <exception cref="T:System.InvalidOperationException">
            /// The collection was modified after the enumerator was created.
            /// </exception>
            /// <exception cref="T:System.NotSupportedException">
            /// The collection does not support resetting this enumerator.
            /// </exception>
            public abstract void Reset();

            /// <summary>
            /// Initializes a new instance of the <see cref="Raw3DEnumeratorBase"/> class.
            /// </summary>
            protected Raw3DEnumeratorBase() {
            }

        }
    }
}
