/*
 * Resolves the event tokens for one instrument log item from its time, trimmed message and item
 * type.
 */
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;

namespace Brimerel.Torrerix.Adapt.Signature.Resolvers
{
	/// <summary>
	/// Class that resolves all the tokens belonging to instrument log item
	/// </summary>
	internal class InstrumentLogItemResolver : ITokenResolver
	{
		private readonly ICmInstrumentLogItem m_InstrumentLogItem;

		internal InstrumentLogItemResolver(ICmInstrumentLogItem logItem)
		{
			m_InstrumentLogItem = logItem;
		}

		/// <inheritdoc />
		string ITokenResolver.ResolveToken(string token)
		{
			switch (token)
			{
				case "<EventTime>":
					return m_InstrumentLogItem.Time.ToString();

				case "<EventMessage>":
					return m_InstrumentLogItem.Message.Trim();

				case "<EventCategory>":
					return m_InstrumentLogItem.ItemType;

				// Other tokens are returned unchanged, so Resolver passes them on to the next
				// resolver.
				default:
					return token;
			}
		}
	}
}
