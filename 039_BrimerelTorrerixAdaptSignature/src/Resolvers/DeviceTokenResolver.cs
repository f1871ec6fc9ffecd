/*
 * Resolves device tokens such as <DeviceId> or <DeviceSerialNo> from the device's child symbols
 * and attributes. Any other token is read as an online symbol name, built from the token with
 * macro replacements. A token that cannot be resolved comes back unchanged, which Resolver takes
 * as the cue to try its next resolver.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;

namespace Brimerel.Torrerix.Adapt.Signature.Resolvers
{
	/// <summary>
	/// Class that resolves all the tokens belonging to a device
	/// </summary>
	internal class DeviceTokenResolver : ITokenResolver
	{
		private readonly ICmDevice m_Device;
		/// <summary>
		/// Starts as an empty dictionary so the one-argument constructor still has a macro map for
		/// TryGetPropertyValue.
		/// </summary>
		private readonly IDictionary<string, string> m_DeviceMacros = new Dictionary<string, string>();

		internal DeviceTokenResolver(ICmDevice device)
		{
			m_Device = device ?? throw new ArgumentNullException(nameof(device));
		}

		internal DeviceTokenResolver(
			ICmDevice device,
			IDictionary<string, string> deviceMacros)
		{
			m_Device = device ?? throw new ArgumentNullException(nameof(device));
			m_DeviceMacros = deviceMacros;
		}

		/// <inheritdoc />
		string ITokenResolver.ResolveToken(string token)
		{
			switch (token)
			{
				case "<DeviceId>":
					return this.GetDeviceId();

				case "<ParentDeviceId>":
					return this.GetParentDeviceId();

				case "<DeviceName>":
					return m_Device.Name;

				case "<DeviceSerialNo>":
					return this.GetDeviceSerialNumber();

				case "<DeviceModel>":
					return this.GetDeviceModelNo();

				case "<DeviceMaterialId>":
					return GetDeviceMaterialId();

				case "<DeviceDescription>":
					return GetDeviceDescription();

				case "<DeviceType>":
					return GetDeviceType();

				case "<DriverIdOrModelNo>":
					return GetDriverIdOrRootDeviceModelNo(m_Device);

				default:
					if (TryGetPropertyValue(token, out var newValue))
					{
						return newValue;
					}

					// Returning the token itself, rather than null, is what tells Resolver this
					// resolver did not handle it.
					return token;
			}
		}

		private bool TryGetPropertyValue(string token, out string propertyValue)
		{
			var propertyName = token.Trim(new char[] { '<', '>' });
			// Tokens whose name starts with System are declined here and left to the other
			// resolvers in the chain.
			if (propertyName.StartsWith("System"))
			{
				propertyValue = null;
				return false;
			}

			// Each $word part becomes a macro value or the device path plus the word: "<$Temp>"
			// with no "Temp" macro on a device with path "Pump" looks up the symbol "Pump.Temp".
			var fullPropertyName = Regex.Replace(propertyName, @"\$\w+", match =>
			{
				var id = match.Value.Substring(1);
				if (m_DeviceMacros.TryGetValue(id, out var value))
				{
					return value;
				}
				return m_Device.Path + "." + id;
			});

			if (!string.IsNullOrWhiteSpace(fullPropertyName) && m_Device.TryGetOnlineSymbolValue(fullPropertyName, out var tempValue))
			{
				propertyValue = tempValue;
				return true;
			}

			propertyValue = null;
			return false;
		}

		private string GetDeviceId()
		{
			return GetDeviceId(m_Device);
		}

		private string GetParentDeviceId()
		{
			return GetParentDeviceId(m_Device);
		}

		internal static string GetDeviceId(ICmDevice device)
		{
			// Builds model.serial, falls back to name.serial when no model number exists, and to
			// the bare name when there is no serial number: model "M1" and serial "123" give
			// "M1.123".
			var serialNumber = GetDeviceSerialNumber(device);
			if (!string.IsNullOrEmpty(serialNumber))
			{
				var modelNo = GetDeviceModelNo(device);
				if (string.IsNullOrWhiteSpace(modelNo))
				{
					return ($"{device.Name}.{serialNumber}");
				}

				return ($"{modelNo}.{serialNumber}");
			}
			return device.Name;
		}

		private static string GetParentDeviceId(ICmDevice device)
		{
			// Walks up the ancestors and returns the first non-blank id; because GetDeviceId falls
			// back to the name, this usually stops at the direct parent. A root device yields an
			// empty string.
			while(device.Parent != null)
			{
				var parentDeviceId = GetDeviceId(device.Parent);
				if (!string.IsNullOrWhiteSpace(parentDeviceId))
				{
					return parentDeviceId;
				}
				device = device.Parent;
			}

			return string.Empty;
		}

		private string GetDeviceMaterialId()
		{
			return GetDeviceId(m_Device);
		}

		private string GetDeviceType()
		{
			// A DeviceType child symbol with a value takes precedence over the device's Type
			// attribute.
			var typeSymbol = m_Device.Child("DeviceType");
			if (typeSymbol != null && typeSymbol.Value != null)
			{
				return typeSymbol.Value.Trim();
			}

			return m_Device.GetAttribute("Type").Trim();
		}

		private string GetDeviceDescription()
		{
			return m_Device.GetAttribute("Description").Trim();
		}

		private string GetDeviceSerialNumber()
		{
			return GetDeviceSerialNumber(m_Device);
		}

		private string GetDeviceModelNo()
		{
			return GetDeviceModelNo(m_Device);
		}

		internal static string GetDeviceSerialNumber(ICmDevice device)
		{
			// Tries the SerialNumber child before SerialNo, reads its online value, and returns an
			// empty string when neither symbol exists, which GetDeviceId treats as no serial
			// number.
			var serialNumber = device.Child("SerialNumber");
			if (serialNumber == null)
			{
				serialNumber = device.Child("SerialNo");
			}
			return serialNumber?.OnlineValue?.Trim() ?? string.Empty;
		}

		internal static string GetDeviceModelNo(ICmDevice device)
		{
			// A non-blank DriverID wins over ModelNo; blank values of either are skipped, giving
			// an empty string when both are blank.
			var driverIdSymbol = device.Child("DriverID");
			if (driverIdSymbol?.Value != null && !string.IsNullOrWhiteSpace(driverIdSymbol.Value))
			{
				return driverIdSymbol.Value.Trim();
			}

			var modelNoSymbol = device.Child("ModelNo"); //CM-823 ModelNo can exist if configured but contains no data
			if (modelNoSymbol?.Value != null && !string.IsNullOrWhiteSpace(modelNoSymbol.Value))
			{
				return modelNoSymbol.Value.Trim();
			}

			return string.Empty;
		}

		internal static string GetDriverIdOrRootDeviceModelNo(ICmDevice device)
		{
			// Same DriverID-then-ModelNo order as GetDeviceModelNo, but always taken from the root
			// device, so every module in a tree yields the same value.
			var rootDevice = device.GetRootDevice();

			var driverIdSymbol = rootDevice.Child("DriverID");
			if (driverIdSymbol?.Value != null && !string.IsNullOrWhiteSpace(driverIdSymbol.Value))
			{
				return driverIdSymbol.Value.Trim();
			}

			var modelNoSymbol = rootDevice.Child("ModelNo"); //CM-823 ModelNo can exist if configured but contains no data
			if (modelNoSymbol?.Value != null && !string.IsNullOrWhiteSpace(modelNoSymbol.Value))
			{
				return modelNoSymbol.Value.Trim();
			}

			return string.Empty;
		}
	}
}
