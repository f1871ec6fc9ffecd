using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.Pump3x00.EditorPlugIn.MethodTransfer
{
    /// <summary>
    /// The translation capability and the target lookup depend only on the target device ID, not on
    /// the source driver ID.
    /// </summary>
    internal class Ultimate1GPumpsTransfer : MethodTransferBase, IMethodTransferModule
    {
        internal Ultimate1GPumpsTransfer(ISymbol mainDevice, string targetDeviceId)
            : base(mainDevice, targetDeviceId)
        {
        }

        public bool ResponsibleFor(string sourceDriverId)
        {
            return false;
        }

        public TranslationCapability GetTranslationCapability(string sourceDriverId)
        {
            TranslationCapability capability = TranslationCapability.Blocked;

            // Target devices not listed here stay Blocked, and the dual pump can only be
            // translated partly.
            switch (m_TargetDeviceId)
            {
                case "Brimerel.Vanquish.IsocraticPump":
                    capability = TranslationCapability.Full;
                    break;
                case "Brimerel.Vanquish.QuaternaryPump":
                    capability = TranslationCapability.Full;
                    break;
                case "Brimerel.Vanquish.DualPump":
                    capability = TranslationCapability.Partial;
                    break;
            }
            return capability;
        }

        public void GetTranslateTarget(QueryTargetDeviceEventArgs queryArgs)
        {
			// Pump specific finding of a suitable target
			IDevice sourcePump = GetSourceMainDevice(queryArgs.SourceDevice);

			// This method is called for every device (and channels) in sequence, for method translation, hence
			// paths may be exact the same path as the pump path. We have to subtract the pump path from the others
			// to find out, what exactly the device path is and how to translate or reject it.
			if (queryArgs.SourceDevice.Path.Equals(sourcePump.Path, System.StringComparison.InvariantCulture))
			{
				GetTargetForPump(queryArgs, 0);
			}
			else if (queryArgs.SourceDevice.Parent != null && queryArgs.SourceDevice.Parent.Path.Equals(sourcePump.Path, System.StringComparison.InvariantCulture))
			{
				// Pressure channels are checked before relays and inputs, so a measured-output
				// channel is never mapped as a relay or an input.
				if (queryArgs.SourceDevice is IChannel && queryArgs.SourceDevice.AuditLevel == AuditLevel.SalMeasuredOutput)
				{
					GetTargetForPumpPressureChannel(queryArgs);
					return;
				}

				int sourceRelayIndex = GetSourceRelayDeviceIndex(sourcePump, queryArgs.SourceDevice);
				if (sourceRelayIndex >= 0)
				{
					// determine the valid relays within the target
					foreach (IDevice relay in FindTargetRelayDevices())
					{
						queryArgs.MatchingTargetDevicePaths.Add(relay.Path);
					}
					// A relay keeps its position when the target has enough relays. Example:
					// source relay index 2 with only two target relays offers both as choices but
					// sets no default. With no target relays, the match level stays unchanged.
					if (queryArgs.MatchingTargetDevicePaths.Count > sourceRelayIndex)
					{
						queryArgs.DefaultTargetDevicePath = queryArgs.MatchingTargetDevicePaths[sourceRelayIndex];
						queryArgs.MatchLevel = GetModuleMatchLevel(queryArgs.SourceDriverID);
					}
					else if (queryArgs.MatchingTargetDevicePaths.Count > 0)
					{
						queryArgs.DefaultTargetDevicePath = string.Empty;
						queryArgs.MatchLevel = GetModuleMatchLevel(queryArgs.SourceDriverID);
					}
					return;
				}
				else
				{
					// Inputs are looked up only for direct pump children that are not relays.
					// Deeper descendants of the pump get no target here.
					int sourceInputIndex = GetSourceInputDeviceIndex(sourcePump, queryArgs.SourceDevice);
					if (sourceInputIndex >= 0)
					{
						// determine the valid inputs within the target
						foreach (IDevice input in FindTargetInputDevices())
						{
							queryArgs.MatchingTargetDevicePaths.Add(input.Path);
						}
						if (queryArgs.MatchingTargetDevicePaths.Count > sourceInputIndex)
						{
							queryArgs.DefaultTargetDevicePath = queryArgs.MatchingTargetDevicePaths[sourceInputIndex];
							queryArgs.MatchLevel = GetModuleMatchLevel(queryArgs.SourceDriverID);
						}
						else if (queryArgs.MatchingTargetDevicePaths.Count > 0)
						{
							queryArgs.DefaultTargetDevicePath = string.Empty;
							queryArgs.MatchLevel = GetModuleMatchLevel(queryArgs.SourceDriverID);
						}
					}
				}
			}
		}

        private void GetTargetForPumpPressureChannel(QueryTargetDeviceEventArgs queryArgs)
        {
			// different than other drivers, it does not matter whether the pump specified is A or B,
			// there is always just a single pressure channel anyway. It can be transferred onto the
	        // first channel of the first pump and that's it.
	        for (int i = 0; i < PumpDevices.Count; i++)
	        {
		        // Only the first pump's pressure channel becomes the default. Channels of the
		        // other pumps are offered as alternatives.
		        ISymbol target = PumpDevices[i].Children.OfType<IChannel>().FirstOrDefault(d => d.AuditLevel == AuditLevel.SalMeasuredOutput);
				if (target != null)
				{
					if (PumpDevices.Count == 1 || i == 0)
					{
						queryArgs.MatchLevel = GetModuleMatchLevel(queryArgs.SourceDriverID);
						queryArgs.DefaultTargetDevicePath = target.Path;

					}
					else
					{
						queryArgs.MatchingTargetDevicePaths.Add(target.Path);
					}
				}
	        }
	        // This is reached with NoMatch when the first pump has no pressure channel but a later
	        // pump has one, so the user has to choose.
	        if (queryArgs.MatchLevel == ModuleMatchLevel.NoMatch && queryArgs.MatchingTargetDevicePaths.Count > 0)
	        {
				// if we have no default, but possible matches, raise match level
		        queryArgs.MatchLevel = GetModuleMatchLevel(queryArgs.SourceDriverID);
				// then select no default
				queryArgs.DefaultTargetDevicePath = string.Empty;
	        }
        }

        public void TranslateSymbol(TranslateSymbolEventArgs args)
        {
	        // Method and event outputs are dropped; an empty target path means the symbol is not
	        // transferred.
	        if (args.SourceSymbol.AuditLevel == AuditLevel.SalCommonMethodOut || args.SourceSymbol.AuditLevel == AuditLevel.SalCommonEventOut)
	        {
		        args.TargetSymbolPath = string.Empty;
		        return;
	        }

	        IDevice sourceMainDevice = GetSourceMainDevice(args.SourceSymbol);
	        // Only direct children of the source pump are handled here. Other symbols and unlisted
	        // names keep whatever target path args already holds.
	        if (args.SourceSymbol.Parent == sourceMainDevice)
	        {
		        string name = args.SourceSymbol.Name;
		        switch (name)
		        {
			        case "Standby":
			        case "Brightness":
			        case "Contrast":
						// Ignoreable KeyPad settings
						args.TargetSymbolPath = string.Empty;
				        break;
					// Both settings are redirected to MuteAlarm on the target main device.
					case "AlarmOff":
			        case "ClearDisplayError":
						// KeyPad settings that correspond to Mute
				        // redirect to the mute symbol!
				        args.TargetSymbolPath = m_MainDevice.Path + ".MuteAlarm";
				        break;
			        case "LeakSensorMode":
			        case "Degasser":
				        // Other equal names
				        args.TargetSymbolPath = m_MainDevice.Path + "." + args.SourceSymbol.Name;
				        break;
		        }
	        }
			
        }

        public void CollectActionsAndMessages(CollectActionsAndMessagesEventArgs queryArgs)
        {
        }
    }
}
