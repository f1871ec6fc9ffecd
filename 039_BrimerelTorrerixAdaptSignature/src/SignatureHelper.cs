/*
 * Provides JSON-based helpers for signature data. Deep copies are made by serializing to compact
 * JSON and reading it back; there is also a serializer shortcut, a deserialization context built
 * from a signature frame, and SHACL validation of a signature packet. All JSON work goes through
 * one shared JsonHelper instance. The packet overload of IsShaclValid serializes the packet, may
 * load a device specification, and hands both to the string overload, which runs the validator.
 */
using log4net;
using Newtonsoft.Json;
using System;
using Brimerel.Adapt.Signature.Contracts.Signature;
using Brimerel.Adapt.Signature.Contracts.SerializationHelper;
using Brimerel.Adapt.Util;
using Brimerel.AdaptSemantics.SHACL.Validator;
using Brimerel.Torrerix.Adapt.Signature.Library.Models;
using Brimerel.Torrerix.Adapt.Signature.Models;
using Brimerel.Torrerix.Adapt.Signature.Templates;

namespace Brimerel.Torrerix.Adapt.Signature
{
    internal static class SignatureHelper
    {
        private static readonly ILog s_Log = LogManager.GetLogger("Adapt.Signature");

        private static readonly JsonHelper s_JsonHelper = new JsonHelper();
        /// <summary>
        /// Copies through the generic overload with T fixed to SignatureItemBase, so the JSON is
        /// read back as that declared type.
        /// </summary>
        internal static SignatureItemBase CloneSignatureItem(SignatureItemBase signature)
        {
            return CloneSignatureItem<SignatureItemBase>(signature);
        }

        /// <summary>
        /// Clones the signature item.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="signature">The signature.</param>
        /// <returns></returns>
        internal static T CloneSignatureItem<T>(T signature)
        {
            var data = s_JsonHelper.SearializeJson(signature, Formatting.None);
            return s_JsonHelper.Deserialize<T>(data);
        }

        /// <summary>
        /// Unlike the other overloads, nothing is serialized here: the given JSON text is
        /// deserialized straight into a new T.
        /// </summary>
        internal static T CloneSignatureItem<T>(string signatureItemData)
        {
            return s_JsonHelper.Deserialize<T>(signatureItemData);
        }

        internal static SignaturePacket CloneSignaturePacket(SignaturePacket signaturePacket)
        {
            var data = s_JsonHelper.SearializeJson(signaturePacket, Formatting.None);
            return s_JsonHelper.Deserialize<SignaturePacket>(data);
        }

        internal static string Serialize<T>(T data)
        {
            return s_JsonHelper.SearializeJson(data, Formatting.None);
        }

        /// <summary>
        /// Sets the frame's specification identifier from the driver id or model number. It then
        /// deserializes the frame's context string into a context object and returns that together
        /// with the frame's ontology.
        /// </summary>
        internal static (DeserializationHelperContext Context, Ontology ontology) GenerateContext(string driverIdOrModelNo)
        {
            var frame = new SignatureFrame();
            frame.SetSpecificationIdentifier(driverIdOrModelNo, "specification-data-identifier");
            var str = frame.GetContextString();
            return (s_JsonHelper.Deserialize<DeserializationHelperContext>(str), frame.Ontology);
        }

        #region Shacl Validator

        internal static bool IsShaclValid(SignaturePacket signaturePacket, string driverIdOrModelNo)
        {
            try
            {
                var serializedSignature = s_JsonHelper.SearializeJson(signaturePacket, Formatting.Indented);
                // A blank driverIdOrModelNo leaves validation mode at NO with a null
                // specification; a non-blank one switches to YES and loads that device's
                // specification.
                string clientValidation = "NO";
                string specification = null;
                if (!string.IsNullOrWhiteSpace(driverIdOrModelNo))
                {
                    clientValidation = "YES";
                    specification = DeviceSpecificationLoader.LoadSpecification(driverIdOrModelNo);
                }
                var isValid = IsShaclValid(serializedSignature, specification, clientValidation, out string errorReport);
                // A non-blank error report counts as failure even when the validator reported the
                // data as valid.
                if (!string.IsNullOrWhiteSpace(errorReport) || !isValid)
                {
                    s_Log.Error(string.Format(
                        "SHACL validation is valid?: {0}. ErrorReport: {1}",
                        isValid,
                        errorReport ?? string.Empty));
                    return false;
                }
            }
            catch (Exception e)
            {
                s_Log.Error(e);
                return false;
            }

            return true;
        }

        internal static bool IsShaclValid(string serializedSignature, string specification, string clientValidation, out string errorReport)
        {
            // Starting from an empty string means the caller gets an empty report when the
            // validator throws before writing one. The using declaration disposes the validator on
            // every path.
            errorReport = string.Empty;
            try
            {
                using var validator = new ShaclValidator(clientValidation);
                return validator.IsValid(serializedSignature, specification, ref errorReport);
            }
            catch (Exception e)
            {
                s_Log.Error(e);
                return false;
            }
        }
        #endregion Shacl Validator
    }
}
