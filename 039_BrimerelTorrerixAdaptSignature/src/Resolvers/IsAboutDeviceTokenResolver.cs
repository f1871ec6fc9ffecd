/*
 * Replaces the `<IsAboutDeviceId>` placeholder in a signature item with an identifier for the
 * sub-device found at a given path below a parent device. The static `Resolve` builds a resolver
 * for that sub-device, wraps it in a `Resolver` as its only token resolver, and applies it to the
 * item.
 */
using System;
using Brimerel.Adapt.Signature.Contracts.Signature;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;

namespace Brimerel.Torrerix.Adapt.Signature.Resolvers
{
    internal class IsAboutDeviceTokenResolver : ITokenResolver
    {
        private readonly ICmDevice m_Device;

        /// <summary>
        /// The sub-device is looked up once, here, and reused for every token. A blank or
        /// whitespace-only path throws `ArgumentNullException`, not `ArgumentException`.
        /// </summary>
        internal IsAboutDeviceTokenResolver(string isAboutDevicePath, ICmDevice parentDevice)
        {
            if (string.IsNullOrWhiteSpace(isAboutDevicePath))
            {
                throw new ArgumentNullException(nameof(isAboutDevicePath));
            }

            if (parentDevice == null)
            {
                throw new ArgumentNullException(nameof(parentDevice));
            }

            m_Device = parentDevice.GetSubDevice(isAboutDevicePath);
        }

        string ITokenResolver.ResolveToken(string token)
        {
            // Only this exact, case-sensitive token is replaced. Any other token is returned
            // unchanged so that other resolvers can still handle it.
            if (token == "<IsAboutDeviceId>")
            {
                return GetIsAboutDeviceId(m_Device);
            }
            return token;
        }

        internal static void Resolve(SignatureItemBase signatureItem, string isAboutDevicePath, ICmDevice parentDevice)
        {
            if (signatureItem == null)
            {
                throw new ArgumentNullException(nameof(signatureItem));
            }

            var isAboutDeviceResolver = new IsAboutDeviceTokenResolver(isAboutDevicePath, parentDevice);
            var resolver = new Resolver(new ITokenResolver[] { isAboutDeviceResolver });
            resolver.Resolve(signatureItem);
        }

        private static string GetIsAboutDeviceId(ICmDevice device)
        {
            ICmDevice currentICmDevice = device;

            // Walks up from the sub-device and stops at the first device that has a serial number.
            // The root device, whose `Parent` is null, is never tested here. For example, model
            // "X1" with serial "42" gives "X1.42". If the model is blank, the device name is used
            // in place of the model, as in "Pump.42".
            while (currentICmDevice.Parent != null)
            {
                var deviceSerialNumber = DeviceTokenResolver.GetDeviceSerialNumber(currentICmDevice);
                if (!string.IsNullOrEmpty(deviceSerialNumber))
                {
                    var deviceModelNo = DeviceTokenResolver.GetDeviceModelNo(currentICmDevice);
                    if (string.IsNullOrWhiteSpace(deviceModelNo))
                    {
                        return currentICmDevice.Name + "." + deviceSerialNumber;
                    }
                    return deviceModelNo + "." + deviceSerialNumber;
                }

                currentICmDevice = currentICmDevice.Parent;
            }

            // When no device below the root has a serial number, the loop ends on the root and the
            // result is the root's device id.
            return DeviceTokenResolver.GetDeviceId(currentICmDevice);
        }
    }
}
