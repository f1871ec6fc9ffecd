/*
 * Builds a declaration signature packet for one device and the items it declares. The constructor
 * loads the template, the specifications and the driver id or model number, and creates a graph
 * resolver. Generate reads the template's declaration facet and the optional match and macros
 * settings, then keeps each declaration item whose trigger fires and whose specification is found.
 * The kept items are grouped by device path, linked into a component tree by UpdateComponents,
 * ordered with ancestors first by DevicePathComparer and written back into the facet. The whole
 * template is then token-resolved and SHACL-validated. Generate edits the loaded template in
 * place, so a second call works on the already rewritten template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using log4net;
using Newtonsoft.Json.Linq;
using Brimerel.Adapt.Signature.Contracts.Signature;
using Brimerel.Adapt.Specification.Contracts.Specifications;
using Brimerel.Torrerix.Adapt.Signature.Models;
using Brimerel.Torrerix.Adapt.Signature.Resolvers;
using Brimerel.Torrerix.Adapt.Signature.Templates;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;

namespace Brimerel.Torrerix.Adapt.Signature.Generators
{
    internal class DeviceDeclarationGenerator
    {
        /// <summary>
        /// Initializes a new instance of the DeviceDeclarationGenerator
        /// </summary>
        /// <param name="device">The device for which to generate declarations</param>
        /// <param name="instrument">The instrument containing <paramref name="device"/>.</param>
        internal DeviceDeclarationGenerator(ICmDevice device, ICmInstrument instrument)
        {
            m_Device = device;
            m_DeclarationTemplate = DeclarationTemplateLoader.LoadDeviceSignature(m_Device);
            m_Specifications = DeviceSpecificationLoader.LoadDeviceSpecification(m_Device);
            // Computed before the graph resolver, which takes this value; it is also the third
            // tuple element on every return path of Generate.
            m_DriverIdOrModelNo = DeviceTokenResolver.GetDriverIdOrRootDeviceModelNo(m_Device);
            m_GeneralGraphResolver = new GeneralGraphTokenResolver(instrument, m_DriverIdOrModelNo);
        }

        /// <summary>
        /// Generates the declaration signature packet from the loaded template.
        /// </summary>
        /// <param name="instrument">The instrument containing <see cref="m_Device"/>.</param>
        internal (SignaturePacketWithId Packet, IList<DeclarationComponentItem> DeclarationItems, string Make) Generate(ICmInstrument instrument)
        {
            s_Log.Info($"Generating Declaration for {m_Device?.Name}");

            // With no template or no specifications, the packet carries the template as loaded,
            // with no token resolution and no validation.
            if (m_DeclarationTemplate == null || m_Specifications == null)
            {
                s_Log.Debug($"Generated no Declaration for module: {m_Device?.Name}. Either m_DeclarationTemplate or m_Specifications is empty.");
                return (
                    new SignaturePacketWithId { Signature = m_DeclarationTemplate, InstrumentName = instrument.Name, RootModuleName = m_Device.GetRootDevice().Name },
                    new List<DeclarationComponentItem>(),
                    m_DriverIdOrModelNo);
            }

            // More than one adapt:Signature node throws. The SingleOrDefault below throws if the
            // signature has more than one DeclarationSignatureItem facet.
            var signature = m_DeclarationTemplate.Graph.SingleOrDefault(g => g.Type == "adapt:Signature") as global::Brimerel.Adapt.Signature.Contracts.Signature.Signature;
            // A missing signature node or facet gives a null item here, which leads to the early
            // return below.
            var declarationSignatureItem = signature?.Facet.OfType<DeclarationSignatureItem>().SingleOrDefault();
            // An empty DeclarationOf list also returns the template unresolved and unvalidated.
            if (declarationSignatureItem?.DeclarationOf == null || !declarationSignatureItem.DeclarationOf.Any())
            {
                return (
                    new SignaturePacketWithId { Signature = m_DeclarationTemplate, InstrumentName = instrument.Name, RootModuleName = m_Device.GetRootDevice().Name },
                    new List<DeclarationComponentItem>(),
                    m_DriverIdOrModelNo);
            }
            
            IDictionary<string, ICmDevice> deviceMacros = new Dictionary<string, ICmDevice>();
            // "match" is a path, resolved from m_Device, to the base device for macros; "macros"
            // maps names to device paths under that base. Without this object deviceMacros stays
            // empty, so every item that has a trigger is dropped.
            if (signature.AdditionalData is JObject adObject)
            {
                var tmPath = adObject.Property("match")?.Value.Value<string>();
                var macros = adObject.Property("macros")?.Value.ToObject<IDictionary<string, string>>();

                var targetDevice = tmPath != null ? Utils.GetTargetDevice(tmPath, m_Device) : m_Device;
                if (targetDevice == null)
                {
                    s_Log.Debug($"Generating Declaration for {m_Device?.Name} failed: Declaration requests root device match: {tmPath}");
                    return (
                        new SignaturePacketWithId { Signature = m_DeclarationTemplate, InstrumentName = instrument.Name, RootModuleName = m_Device.GetRootDevice().Name },
                        new List<DeclarationComponentItem>(),
                        m_DriverIdOrModelNo);
                }

                deviceMacros = GetTargetDeviceMacros(targetDevice, macros ?? new Dictionary<string, string>());
                // Removes match and macros from the signature so they are not carried into the
                // returned packet.
                signature.AdditionalData = new JObject();
            }

            // Keyed by the device path each item resolved to; several items may share a path and
            // are ranked in UpdateComponents.
            var declarations = new Dictionary<string, List<DeclarationComponentItem>>();
            foreach (var decl in declarationSignatureItem.DeclarationOf)
            {
                var (devPath, declItem) = CreateFixedDeclarationItem(decl, deviceMacros);
                // Items whose trigger did not fire, or whose specification was not found, are
                // skipped without logging.
                if (string.IsNullOrWhiteSpace(devPath) || declItem == null)
                {
                    continue;
                }

                // Any exception while grouping discards all items and returns the template
                // unresolved.
                try
                {
                    if (!declarations.ContainsKey(devPath))
                    {
                        declarations.Add(devPath, new List<DeclarationComponentItem>());
                    }

                    // add declaration without component mapping 
                    declarations[devPath].Add(declItem);
                }
                catch (Exception e)
                {
                    s_Log.Error(e);
                    return (
                        new SignaturePacketWithId { Signature = m_DeclarationTemplate, InstrumentName = instrument.Name, RootModuleName = m_Device.GetRootDevice().Name },
                        new List<DeclarationComponentItem>(),
                        m_DriverIdOrModelNo);
                }
            }

            // fix components, orders parents before children
            UpdateComponents(m_Device, declarations);
            // The length sort in UpdateComponents works on a copy, so items at the same path keep
            // their template order here, and ancestors' items come before descendants' items.
            var declarationItems = declarations.OrderBy(item => item.Key, new DevicePathComparer())
                                               .SelectMany(item => item.Value)
                                               .ToList();

            // Replaces the facet's list in place, so the packet carries only the filtered, sorted
            // items.
            declarationSignatureItem.DeclarationOf.Clear();
            foreach (var item in declarationItems)
            {
                declarationSignatureItem.DeclarationOf.Add(item);
            }

            // Second resolution pass over the whole template, this time against m_Device and
            // without macro paths; each item was already resolved against its own target device.
            var deviceResolver = new DeviceTokenResolver(m_Device);
            var signatureTokenResolver = new Resolver(new List<ITokenResolver>() { deviceResolver, m_GeneralGraphResolver });
            signatureTokenResolver.Resolve(m_DeclarationTemplate);

            // A template that fails SHACL validation gives a null packet, not the unvalidated
            // template.
            if (!SignatureHelper.IsShaclValid(m_DeclarationTemplate, m_DriverIdOrModelNo))
            {
                return (null, new List<DeclarationComponentItem>(), m_DriverIdOrModelNo);
            }

            return (
                new SignaturePacketWithId { Signature = m_DeclarationTemplate, InstrumentName = instrument.Name, RootModuleName = m_Device.GetRootDevice().Name },
                declarationItems,
                m_DriverIdOrModelNo);
        }

        /// <summary>
        /// Post-order walk that returns the ids the nearest declared ancestor must list as
        /// components. Example: A has child B; B holds b1, and A holds a1 and a2 with specification
        /// lengths 3 and 5. At B, b1 gets no components and [b1] is returned. At A, a1 sorts first,
        /// gets [b1, a2] as components, and [a1] is returned.
        /// </summary>
        private static List<string> UpdateComponents(ICmDevice device, Dictionary<string, List<DeclarationComponentItem>> declarationItems)
        {
            var components = new List<string>();

            // depth-first, children before parents
            foreach (var child in device.Children)
            {
                var childComponents = UpdateComponents(child, declarationItems);
                components.AddRange(childComponents);
            }

            // A device with no declarations passes its descendants' ids upward unchanged, so they
            // attach to the nearest declared ancestor.
            if (declarationItems.TryGetValue(device.Path, out var declForDeviceAll))
            {
                // Preferable Declarations first
                if (declForDeviceAll.Count > 1)
                {
                    // The shortest Specification string ranks first; OrderBy is stable, so ties
                    // keep insertion order.
                    declForDeviceAll = declForDeviceAll.OrderBy(item => item.Specification.Length).ToList();
                }

                var declForDevice = declForDeviceAll[0];
                // Compared by reference; the other items at the same path become components of the
                // chosen one.
                var notForDevice = declForDeviceAll.Where(decl => decl != declForDevice);

                components.AddRange(notForDevice.Select(decl => decl.Id).ToArray());
                declForDevice.Components.AddRange(components);
                // Only the chosen item's id is passed upward.
                components = new List<string> { declForDevice.Id };
            }

            return components;
        }

        private (string DevicePath, DeclarationComponentItem DeclarationItem) CreateFixedDeclarationItem(DeclarationComponentItem declarationItem, IDictionary<string, ICmDevice> deviceMacros)
        {
            // Items without a trigger always target m_Device.
            var targetDevice = m_Device;

            // Declaration Item is applied 
            var applyDecl = true;
            // A trigger decides both whether the item applies and which device it targets.
            if (declarationItem.AdditionalData is JObject adObject && adObject.TryGetValue("trigger", out var trigger))
            {
                // Match Trigger
                applyDecl = HasTriggered(trigger.Value<string>(), deviceMacros, out var resolvedTrigger, out targetDevice);
            }

            return applyDecl ? CreateFixedDeclarationItem(declarationItem, deviceMacros, targetDevice) : (null, null);
        }

        private (string DevicePath, DeclarationComponentItem DeclarationItem) CreateFixedDeclarationItem(
            DeclarationComponentItem declarationItem,
            IDictionary<string, ICmDevice> deviceMacros,
            ICmDevice targetDevice)
        {
            // Resolve Target Device Tokens
            var devicePaths = deviceMacros.ToDictionary(macro => macro.Key, macro => macro.Value.Path);
            // Lets tokens in the item refer to macro devices by name through their paths.
            var deviceResolver = new DeviceTokenResolver(targetDevice, devicePaths);
            var signatureTokenResolver = new Resolver(new List<ITokenResolver>() { deviceResolver, m_GeneralGraphResolver });
            signatureTokenResolver.Resolve(declarationItem);

            // The resolved Specification must match a loaded specification id, ignoring case under
            // the current culture.
            if (!TryFindSpecification(declarationItem.Specification, out var matchSpec))
            {
                return (null, null);
            }

            // Collapses doubled dots in the resolved id, e.g. "Pump..Flow" becomes "Pump.Flow".
            declarationItem.Id = declarationItem.Id.Replace("..", ".");
            // Drops the trigger data so it is not emitted with the item.
            declarationItem.AdditionalData = null;

            return (targetDevice.Path, declarationItem);
        }

        /// <summary>
        /// Each $word token becomes its macro device's path, or m_Device.Path plus "." plus the
        /// word. TryGetValue resets resolvedDevice to null on a miss, so the target is set by the
        /// last token. Example: with macro pump at "Sys.Pump", "$pump.Ready" becomes
        /// "Sys.Pump.Ready" and targets the pump.
        /// </summary>
        private bool HasTriggered(string trigger, IDictionary<string, ICmDevice> deviceMacros, out string resolvedTrigger, out ICmDevice targetDevice)
        {
            ICmDevice resolvedDevice = null;
            resolvedTrigger = Regex.Replace(trigger, @"\$\w+",
                 match =>
                 {
                     var key = match.Value.Substring(1);
                     if (deviceMacros.TryGetValue(key, out resolvedDevice))
                     {
                         return resolvedDevice.Path;
                     }

                     return $"{m_Device.Path}.{key}";
                 });

            targetDevice = resolvedDevice;

            // match device path only if signal doesn't have a device path as prefix
            if (!trigger.Contains("."))
            {
                return targetDevice != null;
            }

            // Otherwise the resolved string is read as an online symbol of the target device, and
            // the trigger fires only on a non-blank value.
            return targetDevice != null && !string.IsNullOrWhiteSpace(resolvedTrigger) &&
                   targetDevice.TryGetOnlineSymbolValue(resolvedTrigger, out var resolvedTriggerValue) &&
                   !string.IsNullOrWhiteSpace(resolvedTriggerValue);
        }

        /// <summary>
        /// Returns false for an empty specification set or a blank target; SingleOrDefault throws
        /// if two ids match ignoring case.
        /// </summary>
        private bool TryFindSpecification(string targetSpec, out ISpecification matchSpec)
        {
            matchSpec = null;

            // Find match specification
            if (!m_Specifications.Any() || string.IsNullOrWhiteSpace(targetSpec))
            {
                return false;
            }

            matchSpec = m_Specifications.SingleOrDefault(s => string.Equals(s.Id, targetSpec, StringComparison.CurrentCultureIgnoreCase));
            return matchSpec != null;
        }

        /// <summary>
        /// Creates macro instance dictionary for a given <paramref name="targetDevice"/> path
        /// </summary>
        /// <param name="targetDevice">The parent <see cref="ICmDevice"/> to resolve the macros from.</param>
        /// <param name="macros">A dictinary of macros with keys as macro names and value as device path.</param>
        /// <returns>A dictionary containing <see cref="ICmDevice"/> instances keyed by macro name.</returns>
        private static IDictionary<string, ICmDevice> GetTargetDeviceMacros(ICmDevice targetDevice, IDictionary<string, string> macros)
        {
            // Macros whose path does not resolve from the target device are left out, so their
            // tokens fall back to the m_Device path prefix in HasTriggered.
            var targetMacros = new Dictionary<string, ICmDevice>(macros.Count);
            foreach (var macro in macros)
            {
                var macroDevice = Utils.GetTargetDevice(macro.Value, targetDevice);
                if (macroDevice != null)
                {
                    targetMacros.Add(macro.Key, macroDevice);
                }
            }

            return targetMacros;
        }

        private readonly ICmDevice m_Device;
        private readonly GeneralGraphTokenResolver m_GeneralGraphResolver;
        /// <summary>
        /// Edited in place by Generate: additional data, DeclarationOf and tokens.
        /// </summary>
        private readonly SignaturePacket m_DeclarationTemplate;
        /// <summary>
        /// Holds the specification ids that each item's Specification must match.
        /// </summary>
        private readonly IEnumerable<ISpecification> m_Specifications;
        private readonly string m_DriverIdOrModelNo;

        private static readonly ILog s_Log = LogManager.GetLogger("Adapt.Signature");

        /// <summary>
        /// Sorts blank paths last, an ancestor before its descendants as Utils.IsParentPath
        /// decides, and other paths by culture-sensitive string order. Example: "Sys" precedes
        /// "Sys.Pump".
        /// </summary>
        private class DevicePathComparer : IComparer<string>
        {
            int IComparer<string>.Compare(string x, string y)
            {
                // Also covers both values being null.
                if (x == y)
                {
                    return 0;
                }

                if (string.IsNullOrWhiteSpace(x) && !string.IsNullOrWhiteSpace(y))
                {
                    return 1;
                }

                if (!string.IsNullOrWhiteSpace(x) && string.IsNullOrWhiteSpace(y))
                {
                    return -1;
                }
                
                if (Utils.IsParentPath(x, y))
                {
                    return -1;
                }
                
                if (Utils.IsParentPath(y, x))
                {
                    return 1;
                }

                return x.CompareTo(y);
            }
        }
    }
}
