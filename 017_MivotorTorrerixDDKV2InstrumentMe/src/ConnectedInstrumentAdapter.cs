/*
 * Forwards driver-data requests from a DDK plug-in to the host's instrument connection,
 * translating parameters and responses between the two type families. Each request is tagged with
 * the device symbol name given at construction. Any failure is rethrown as
 * ConnectedInstrumentException, whose message names the module and the plug-in driver id.
 */
using CoDDKInstrumentConnection = Mivotor.Torrerix.InstrumentMethod.Interfaces.Editor.IDDKInstrumentConnection;
using CoRequestDriverDataParameters = Mivotor.Torrerix.InstrumentMethod.Interfaces.Editor.RequestDriverDataParameters;
using CoRequestDriverDataResponse = Mivotor.Torrerix.InstrumentMethod.Interfaces.Editor.RequestDriverDataResponse;
using System;
using System.Threading.Tasks;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    internal class ConnectedInstrumentAdapter : Adapter<CoDDKInstrumentConnection>, IConnectedInstrument
    {
        private readonly string m_DeviceSymbolName;
        private readonly string m_DriverId;

        public ConnectedInstrumentAdapter(CoDDKInstrumentConnection adaptee, string deviceSymbolName, string driverId) : base(adaptee)
        {
            m_DeviceSymbolName = deviceSymbolName;
            m_DriverId = driverId;
        }

        /// <summary>
        /// The host call is awaited inside the try, so exceptions from the host call and from both
        /// conversions are wrapped, with the original kept as the inner exception.
        /// </summary>
        public async Task<RequestDriverDataResponse> RequestDriverDataAsync(RequestDriverDataParameters parameters)
        {
            try
            {
                var hostResponse = await this.Adaptee.RequestDriverDataAsync(this.ParametersToHost(parameters));
                return this.ResponseToDDK(hostResponse);
            }
            catch (Exception e)
            {
                throw new ConnectedInstrumentException("RequestDriverData for module " + this.m_DeviceSymbolName + " requested by plug-in " + this.m_DriverId + " failed.", e);
            }
        }

        private RequestDriverDataResponse ResponseToDDK(CoRequestDriverDataResponse hostResponse)
        {
            return new RequestDriverDataResponse(hostResponse.Response);
        }

        /// <summary>
        /// The DDK parameters carry only Content; the module's symbol name is added here so the
        /// host receives it together with the content.
        /// </summary>
        private CoRequestDriverDataParameters ParametersToHost(RequestDriverDataParameters ddkParameters)
        {
            return new CoRequestDriverDataParameters(this.m_DeviceSymbolName, ddkParameters.Content);
        }
    }
}
