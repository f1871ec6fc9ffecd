using System;
using System.Text;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	/// <summary>
	/// Composite id for blob data. The complete id can be obtained via the GetId() method.
	/// Do not use a separator as it is used in the full id as separator to the custom id 
	/// part.
	/// </summary>
	/// <remarks>
	/// On construction the consistency of the DriverId and the CustomId is checked. All characters 
	/// must be 7-bit ASCII characters. The complete ID must not be empty.
	/// The full Id returned from GetId() always has the form <code>DriverId.CustomId</code>
	/// </remarks>
	public class BlobDataId : IBlobDataId
	{
		private readonly string m_CustomDataId;
		/// <summary>
		/// This is the separator between the drive id and the custom id, so do not use it in the drive id
		/// and custom id. If you do nevertheless, parsing will fail. The separator is not allowed to start 
		/// a custom id.
		/// </summary>
		private const string Separator = ".";

		private readonly Encoding m_AsciiEncoding;

		/// <summary>
		/// Both fallbacks throw instead of substituting '?', so a non-ASCII id is rejected instead
		/// of being silently changed.
		/// </summary>
		private BlobDataId()
		{
			// No restriction, use CP 20127 (us-ascii, ISO 646 US-ASCII 7-bit characters) as default
			m_AsciiEncoding = Encoding.GetEncoding("us-ascii",
												   new EncoderExceptionFallback(),
												   new DecoderExceptionFallback());
		}

		/// <summary>
		/// Build the blob data from the id. The id is checked for a valid format.
		/// </summary>
		/// <param name="id">The BlobData id.</param>
		internal BlobDataId(string id) : this()
		{
			// An empty id is rejected before the ASCII check, which would accept it.
			if (string.IsNullOrEmpty(id))
			{
				throw (new ArgumentException("id must not be null or empty", "id"));
			}

			CheckIdForCustomData(id);
			m_CustomDataId = id;
		}

		/// <summary>
		/// Build the blob data from its driver and custom id.
		/// </summary>
		/// <param name="driverId">Must not be null or empty.</param>
		/// <param name="customId">Must not be null or empty.</param>
		internal BlobDataId(string driverId, string customId) : this()
		{
			if (string.IsNullOrEmpty(driverId))
			{
				throw (new ArgumentException("driverId must not be null or empty"));
			}
			if (string.IsNullOrEmpty(customId))
			{
				throw (new ArgumentException("customId must not be null or empty"));
			}

			try
			{
				// For example, driverId "Pump" and customId "Flow" give "Pump.Flow". The parts are
				// not checked for the separator, so a dot inside either part is accepted here.
				m_CustomDataId = driverId + Separator + customId;
				CheckIdForCustomData(m_CustomDataId);
			}
			catch (Exception)
			{
				m_CustomDataId = string.Empty;
				throw;
			}
		}

		#region IBlobDataId Members

		/// <summary>
		/// Complete id with drive id and custom id separated by the separator
		/// is returned.
		/// </summary>
		/// <returns>The id of the BlobData.</returns>
		public string GetId()
		{
			return m_CustomDataId;
		}
		#endregion

		/// <summary>
		/// Check the custom data id. It must consist of Latin ASCII characters only to be compatible with
		/// SIGs.
		/// </summary>
		/// <param name="id">id</param>
		private void CheckIdForCustomData(string id)
		{
			try
			{
				// The byte count is discarded. The call is made only for its exception fallback,
				// which throws on any character outside 7-bit ASCII, such as 'é'.
				m_AsciiEncoding.GetByteCount(id);
			}
			catch (EncoderFallbackException e)
			{
				// Callers get an ArgumentException, with the encoder exception as the inner
				// exception.
				throw new ArgumentException("ID for custom data blob must contain only A-Z, a-z, 0-9, the characters !\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~ and space.", e);
			}
		}
	}
}
