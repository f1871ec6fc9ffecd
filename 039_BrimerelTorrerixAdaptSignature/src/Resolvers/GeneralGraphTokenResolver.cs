using System;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;

namespace Brimerel.Torrerix.Adapt.Signature.Resolvers
{
	/// <summary>
	/// Class that resolves all the general tokens
	/// </summary>
	internal class GeneralGraphTokenResolver : ITokenResolver
	{
		private readonly ICmInstrument m_Instrument;
		private readonly string m_DriverIdOrRootDeviceModelNo;

		/// <summary>
		/// Initializes a new instance of the <see cref="GeneralGraphTokenResolver"/> class.
		/// </summary>
		/// <param name="instrument">The <see cref="ICmInstrument">instrument</see> whose properties shall be used for resolving the tokens</param>
		/// <param name="driverIdOrRootDeviceModelNo">The value used for the driver id or model number token</param>
		internal GeneralGraphTokenResolver(ICmInstrument instrument, string driverIdOrRootDeviceModelNo = "")
		{
			// With the default value, <DriverIdOrModelNo> resolves to an empty string. Because
			// that differs from the token, Resolver counts it as resolved and asks no further
			// resolvers.
			m_DriverIdOrRootDeviceModelNo = driverIdOrRootDeviceModelNo;
			m_Instrument = instrument ?? throw new ArgumentNullException(nameof(instrument));
		}

		/// <inheritdoc />
		string ITokenResolver.ResolveToken(string token)
		{
			switch (token)
			{
				case "<Ipc>":
					// <Ipc> resolves to the host part of the instrument's application URI.
					return m_Instrument.ApplicationUri.Host;

				case "<Instrument>":
					return m_Instrument.Name;

				case "<DriverIdOrModelNo>":
					return m_DriverIdOrRootDeviceModelNo;

				default:
					return token;
			}
		}
	}
}
