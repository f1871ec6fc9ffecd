using CmDataBlocks = Mivotor.Torrerix.InstrumentMethod.Interfaces.DataBlocks;
using DdkDataBlocks = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.DataBlocks;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.DataBlocks
{
    /// <summary>
    /// A plug-in data block.
    /// </summary>
    internal class PlugInDataBlock : DdkDataBlocks.IPlugInDataBlock
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PlugInDataBlock"/> class.
        /// </summary>
        /// <param name="cmDataBlock">The CM data block.</param>
        public PlugInDataBlock(CmDataBlocks.IPlugInDataBlock cmDataBlock)
        {
            // The setter, UpdateFormattedData and ToString check for a null block, but the getters
            // read it directly and throw NullReferenceException when it is null.
            m_CmDataBlock = cmDataBlock;
        }

        #endregion Constructor

        #region IPlugInDataBlock Implementation

        /// <inheritdoc />
        public byte[] BinaryData
        {
            get { return m_CmDataBlock.BinaryData; }
            // When no block is wrapped, the assignment is silently ignored.
            set { if (null != m_CmDataBlock) m_CmDataBlock.BinaryData = value; }
        }

        /// <inheritdoc />
        public string FormattedXmlData => m_CmDataBlock.FormattedXmlData;

        /// <inheritdoc />
        public string TypeShortDisplayName => m_CmDataBlock.TypeShortDisplayName;

        /// <inheritdoc />
        public string TypeLongDisplayName => m_CmDataBlock.TypeLongDisplayName;

        /// <inheritdoc />
        public DdkDataBlocks.PlugInDataBlockId PlugInDataBlockId => DataBlockHelpers.DDKIdFromCmId(m_CmDataBlock.DataBlockId);

        /// <summary>
        /// Updates the formatted data.
        /// </summary>
        /// <param name="formattedData">The formatted data.</param>
        /// <param name="typeShortDisplayName">The short display name.</param>
        /// <param name="typeLongDisplayName">The long display name.</param>
        public void UpdateFormattedData(string formattedData, string typeShortDisplayName, string typeLongDisplayName)
        {
            // When no block is wrapped, the call does nothing and nothing is reported.
            if (null != m_CmDataBlock)
                m_CmDataBlock.UpdateFormattedData(formattedData, typeShortDisplayName, typeLongDisplayName);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // When no block is wrapped, this falls back to the type name from object.ToString.
            return null != m_CmDataBlock ? m_CmDataBlock.ToString() : base.ToString();
        }

        #endregion IPlugInDataBlock Implementation

        #region Private Members

        /// <summary>
        /// The data block from the CM.
        /// </summary>
        private readonly CmDataBlocks.IPlugInDataBlock m_CmDataBlock;

        #endregion
    }
}
