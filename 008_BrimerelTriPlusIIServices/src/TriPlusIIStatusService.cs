/*
 * Serves a status snapshot of one instrument over WCF. The service is built around a given
 * instrument manager, and each GetStatus call copies the device name, firmware and hardware
 * versions, status message, last run error and liveness into a new data object.
 */
using System;

using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.Net.NetworkInformation;

using Brimerel.TriPlusII.Instrument;
using Brimerel.TriPlusII.Services;

namespace Brimerel.TriPlusII.Services
{
	/// <summary>
	/// In single instance mode one service object answers every call from every client.
	/// </summary>
	[ServiceBehavior(Namespace="Brimerel.TriPlusII.Services",
		InstanceContextMode = InstanceContextMode.Single)]
	public class TriPlusIIStatusService : ITriPlusIIStatusService
	{
		private TriPlusIIInstrumentManager m_instrument;

		public TriPlusIIStatusService(TriPlusIIInstrumentManager instrument)
		{
			m_instrument = instrument;
		}


		TriPlusIIStatusData ITriPlusIIStatusService.GetStatus()
		{
			TriPlusIIStatusData status = new TriPlusIIStatusData();

			// If this is not the first instance, append the instance number to the end of the device name.
			if (m_instrument.AppEnvironment.InstanceID >= 2)
			{
				// For example, an InstanceID of 3 gives the device name followed by " (3)".
				status.DeviceName = Brimerel.TriPlusII.Utilities.GenericUtilities.GetDeviceName(m_instrument.TriPlusType) + " (" + m_instrument.AppEnvironment.InstanceID.ToString() + ")";
			}
			else
			{
				// IDs below 2 get the bare device name.
				status.DeviceName = Brimerel.TriPlusII.Utilities.GenericUtilities.GetDeviceName(m_instrument.TriPlusType);
			}
			status.FirmwareVersion = m_instrument.TriPlusIIVirInstData.Version.FWVersion;
			status.HardwareVersion = m_instrument.TriPlusIIVirInstData.Version.HWVersion;
			status.StatusMessage = m_instrument.TriPlusIIVirInstData.StatusMessage;
			status.LastError = m_instrument.TriPlusIIVirInstData.SampleInfo.LastRunError;
			status.IsAlive = m_instrument.IsAlive;
			return (status);
		}

	}
}
