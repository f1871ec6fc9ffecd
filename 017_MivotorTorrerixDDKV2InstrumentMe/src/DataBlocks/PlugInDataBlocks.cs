/*
 * A DDK collection of plug-in data blocks that delegates all storage to a host collection. DDK
 * block ids are converted to host ids through DataBlockHelpers, and the host performs each
 * operation. Host blocks are wrapped in PlugInDataBlock adapters on demand and cached per host
 * block. The same host block therefore yields the same adapter until RemoveData drops its entry.
 */
using System.Collections;
using System.Collections.Generic;
using CmDataBlocks = Mivotor.Torrerix.InstrumentMethod.Interfaces.DataBlocks;
using DdkDataBlocks = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.DataBlocks;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.DataBlocks
{
    /// <summary>
    /// Represent a collection of plug-in data blocks.
    /// </summary>
    internal class PlugInDataBlocks : DdkDataBlocks.IPlugInDataBlocks
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PlugInDataBlocks"/> class.
        /// </summary>
        /// <param name="cmDataBlocks">The CM data blocks.</param>
        public PlugInDataBlocks(CmDataBlocks.IPlugInDataBlocks cmDataBlocks)
        {
            m_Adaptee = cmDataBlocks;
            // Keys are compared by the host block's Equals and GetHashCode, and entries are
            // removed only in RemoveData.
            m_DataBlockMap =
                new Dictionary<CmDataBlocks.IPlugInDataBlock, DdkDataBlocks.IPlugInDataBlock>();
        }

        #endregion Constructor

        #region IPlugInDataBlocks Implementation

        /// <inheritdoc />
        public bool ModifyBlockId(DdkDataBlocks.PlugInDataBlockId blockId, DdkDataBlocks.PlugInDataBlockId newBlockId)
        {
            var cmBlockId = DataBlockHelpers.CmIdFromDDKId(blockId);
            var cmNewBlockId = DataBlockHelpers.CmIdFromDDKId(newBlockId);

            // The map is left alone here. It is keyed by block, not by id, so a cached adapter
            // still applies as long as the host keeps the same block object under the new id.
            return m_Adaptee.ModifyBlockId(cmBlockId, cmNewBlockId);

        }

        /// <inheritdoc />
        public bool RemoveData(DdkDataBlocks.PlugInDataBlockId blockId)
        {
            var cmBlockId = DataBlockHelpers.CmIdFromDDKId(blockId);
            // The host block is looked up before removal, because once the host has removed it the
            // id can no longer find it and its cache entry would stay behind.
            var cmDatablock = m_Adaptee.FindData(cmBlockId);
            if (cmDatablock != null)
                m_DataBlockMap.Remove(cmDatablock);
            // When no block has the id, the map is untouched and the host alone decides the
            // result.
            return m_Adaptee.RemoveData(cmBlockId);
        }

        /// <inheritdoc />
        public DdkDataBlocks.IPlugInDataBlock SetData(DdkDataBlocks.PlugInDataBlockId blockId, byte[] binaryData, string formattedData, string typeShortDisplayName, string typeLongDisplayName)
        {
            var cmBlockId = DataBlockHelpers.CmIdFromDDKId(blockId);
            // If the host hands back a block that is already mapped, the existing adapter is
            // returned rather than a second one.
            var block = m_Adaptee.SetData(cmBlockId, binaryData, formattedData, typeShortDisplayName, typeLongDisplayName);
            return GetOrCreateAdapter(block);
        }

        /// <inheritdoc />
        public DdkDataBlocks.IPlugInDataBlock FindData(DdkDataBlocks.PlugInDataBlockId blockId)
        {
            var cmBlockId = DataBlockHelpers.CmIdFromDDKId(blockId);
            // A missing block arrives as null and comes back out as null through
            // GetOrCreateAdapter.
            return GetOrCreateAdapter(m_Adaptee.FindData(cmBlockId));
        }

        #endregion

        #region IEnumerable Implementation

        /// <inheritdoc/>
        public IEnumerator<DdkDataBlocks.IPlugInDataBlock> GetEnumerator()
        {
            // Create adapters on demand
            foreach (var datablock in m_Adaptee)
            {
                // Adapters created while enumerating stay in the map, so a later FindData returns
                // the same instances.
                yield return GetOrCreateAdapter(datablock);
            }
        }

        /// <inheritdoc/>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion IEnumerable Implementation

        #region Private Methods

        private DdkDataBlocks.IPlugInDataBlock GetOrCreateAdapter(CmDataBlocks.IPlugInDataBlock adaptee)
        {
            // Dictionary throws on a null key, so null is returned here before any lookup.
            if (null == adaptee)
                return null;

            DdkDataBlocks.IPlugInDataBlock adapter;
            if (m_DataBlockMap.TryGetValue(adaptee, out adapter))
                return adapter;

            // Made only the first time a host block is seen; every later request for it returns
            // this instance.
            adapter = new PlugInDataBlock(adaptee);
            m_DataBlockMap.Add(adaptee, adapter);
            return adapter;
        }

        #endregion Private Methods

        #region Private Members

        /// <summary>
        /// The CM PlugInDatablocks to adapt.
        /// </summary>
        private CmDataBlocks.IPlugInDataBlocks m_Adaptee;

        /// <summary>
        /// Dictionary linking host data blocks to DDK data blocks.
        /// </summary>
        private Dictionary<CmDataBlocks.IPlugInDataBlock, DdkDataBlocks.IPlugInDataBlock> m_DataBlockMap;

        #endregion
    }
}
