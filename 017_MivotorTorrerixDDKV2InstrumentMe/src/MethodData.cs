/*
 * Adapts a host edit method to IMethodData by forwarding plug-in blob calls and reading or writing
 * its method data blocks. Blob calls pass the string key from IBlobDataId.GetId straight to
 * PlugInBlobData. Formatted data lives as formattable plug-in blocks, and lookups and removals use
 * the same filter: the block ID must be the formatted-editor marker and EqualsBlock must match the
 * requested id. CoMethodData is fetched through the edit method on every access, so the only
 * stored state is the edit method itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Mivotor.Torrerix.InstrumentMethod.Interfaces.FormattedData;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	internal class MethodData : IMethodData
	{
		public MethodData(InstrumentMethod.Interfaces.IEditMethod coEditMethod)
		{
			m_CoEditMethod = coEditMethod;
		}

		#region IMethodData Members

		public void AddBlobData( IBlobDataId id, byte[] data )
		{
			m_CoEditMethod.PlugInBlobData.SetBlobData( id.GetId() , data );
		}

		public byte[] GetBlobData( IBlobDataId id )
		{
			return m_CoEditMethod.PlugInBlobData.GetBlobData( id.GetId() );
		}

		public bool RemoveBlobData( IBlobDataId id )
		{
			return m_CoEditMethod.PlugInBlobData.RemoveBlobData( id.GetId() );
		}

		public IBlobDataId CreateBlobDataId( string id )
		{
			return new BlobDataId( id );
		}

		public void AddFormattedMethodData( IFormattedMethodData data )
		{
			if (data == null)
			{
				throw new ArgumentNullException(nameof(data));
			}

			// The argument must be a FormattedMethodData, as returned by CreateFormattedMethodData
			// or GetAllFormattedMethodData, because only that type exposes the host block to
			// store.
			IFormattableMethodDataBlock coBlockToAdd = (data as FormattedMethodData).CoDataBlock;

			CoMethodData.SetData(coBlockToAdd);
		}

		public IFormattedMethodDataId CreateFormattedDataId(string dataId, string symbolName)
		{
			if (string.IsNullOrEmpty(dataId))
			{
				throw new ArgumentException("Must not be null or empty", nameof(dataId));
			}

			return new FormattedMethodDataId(dataId, symbolName);
		}

		public IFormattedMethodData CreateFormattedMethodData(IFormattedMethodDataId id, string shortDisplayName, string longDisplayName, string formattedXmlData)
		{
			if (id == null)
			{
				throw new ArgumentNullException(nameof(id));
			}

			if (string.IsNullOrEmpty(shortDisplayName))
			{
				throw new ArgumentException("Must not be null or empty",nameof(shortDisplayName));
			}

			if (string.IsNullOrEmpty(longDisplayName))
			{
				throw new ArgumentException("Must not be null or empty",nameof(longDisplayName));
			}

			if (string.IsNullOrEmpty(formattedXmlData))
			{
				throw new ArgumentException("Must not be null or empty",nameof(formattedXmlData));
			}

			return new FormattedMethodData( CoMethodData, id, shortDisplayName, longDisplayName, formattedXmlData);
		}

		public IEnumerable<IFormattedMethodData> GetAllFormattedMethodData(IFormattedMethodDataId id)
		{
			// Because this method uses yield return, the null check and the block query run only
			// when the caller starts enumerating, not at the call itself.
			if (id == null)
			{
				throw new ArgumentNullException(nameof(id));
			}

			var blocks = from bl in CoMethodData.OfType<IFormattablePlugInDataBlock>()
						 where IsFormattedMethodDataBlock( bl ) && EqualsBlock( bl , id )
						 select bl;

			foreach (var block in blocks)
			{
				yield return new FormattedMethodData(CoMethodData, block);
			}
		}

		private static bool IsFormattedMethodDataBlock(IFormattableMethodDataBlock bl)
		{
			return bl.ID.Equals("Mivotor.FormattedEditorPlugInData", StringComparison.InvariantCulture);
		}

		/// <summary>
		/// A null SymbolName acts as a wildcard: an id with DataId "X" and no symbol matches every
		/// "X" block, whatever its symbol, while an id naming a symbol also needs an exact
		/// symbol-name match.
		/// </summary>
		private static bool EqualsBlock(IFormattablePlugInDataBlock bl, IFormattedMethodDataId id)
		{
			if (!bl.FormatTypeId.Equals(id.DataId, StringComparison.InvariantCulture))
			{
				return false;
			}

			if (id.SymbolName == null)
			{
				return true;
			}

			return id.SymbolName.Equals(bl.SymbolName);
		}

		public IFormattedMethodData GetFormattedMethodData( IFormattedMethodDataId id )
		{
			var formattedMethodData = GetAllFormattedMethodData(id);
			// Yields the first matching block in CoMethodData order, or null when no block
			// matches.
			return formattedMethodData.FirstOrDefault();
		}

		public void RemoveFormattedMethodData(IFormattedMethodDataId id)
		{
			// The matches are copied into a list first, so RemoveData does not change CoMethodData
			// while the query is still enumerating it.
			var blocks =
				new List<IFormattablePlugInDataBlock>(
					from bl in CoMethodData.OfType<IFormattablePlugInDataBlock>()
					where IsFormattedMethodDataBlock(bl) && EqualsBlock(bl, id)
					select bl);

			foreach (var block in blocks)
			{
				CoMethodData.RemoveData(block);
			}
		}

		#endregion
		private InstrumentMethod.Interfaces.IEditMethod m_CoEditMethod;

		private InstrumentMethod.Interfaces.IMethod CoMethod
		{
			get { return m_CoEditMethod.Method; }
		}

		private InstrumentMethod.Interfaces.IMethodData CoMethodData
		{
			get { return m_CoEditMethod.Method.MethodData; }
		}
	}
}
