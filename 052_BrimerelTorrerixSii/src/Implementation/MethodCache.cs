/*
 * Caches parsed instrument methods under case-insensitive names so each method XML is parsed
 * through the SDK only once. Add and Replace read the first element's outer XML from a reader and
 * hash it with SHA-1. They then turn the XML into an SDK method and compressed bytes through a
 * delegate. From that method they pull properties and incompatible steps against the instrument's
 * root symbol. The SDK method is then deleted and disposed, so a MethodCacheItem keeps only the
 * name, hash, bytes and parsed results. Replace re-parses only when the content hash has changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Xml;
using log4net;
using Mivotor.Common.Serialization;
using Brimerel.Torrerix.Sdk.Instruments;
using Brimerel.Torrerix.Sdk.Interfaces.Data;
using Brimerel.Torrerix.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments;
using Brimerel.Torrerix.Sdk.Interfaces.Types;
using Brimerel.Torrerix.Sdk.Utilities;
using Brimerel.Torrerix.Sii.Interfaces;
using Brimerel.Torrerix.Sii.Properties;
using Brimerel.Torrerix.Sii.Utilities;
using SiiControlException = Brimerel.Torrerix.Sii.Interfaces.SiiControlException;

namespace Brimerel.Torrerix.Sii.Implementation
{
    /// <summary>
    /// Items stay in the dictionary and are returned by reference, so Replace updates the same
    /// MethodCacheItem object that Add returned earlier.
    /// </summary>
    internal class MethodCache
    {
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(MethodCache));
        private readonly ICmSdkProxy m_CmSdk;
        /// <summary>
        /// The key is the lower-invariant name, so "Gradient" and "GRADIENT" share one entry; the
        /// item keeps the name in the case first given.
        /// </summary>
        private readonly IDictionary<string, MethodCacheItem> m_MethodNameDict = new Dictionary<string, MethodCacheItem>();
        /// <summary>
        /// Turns method XML into a live SDK method and its serialized bytes; the second constructor
        /// lets a caller supply its own.
        /// </summary>
        private readonly InstrumentMethodBytesFromStringDelegate m_InstrumentMethodBytesFromString;
        /// <summary>
        /// One SHA-1 instance is reused by every GetHash call.
        /// </summary>
        private readonly SHA1CryptoServiceProvider m_Sha1 = new SHA1CryptoServiceProvider();
        private readonly IInstrument m_SdkInstrument;

        internal MethodCache(ICmSdkProxy sdkProxy, IInstrument sdkInstrument)
        {
            m_CmSdk = sdkProxy;
            m_SdkInstrument = sdkInstrument;
            // By default, the private InstrumentMethodBytesFromString below does the conversion.
            m_InstrumentMethodBytesFromString = InstrumentMethodBytesFromString;
        }

        internal MethodCache(ICmSdkProxy sdkProxy, IInstrument sdkInstrument, InstrumentMethodBytesFromStringDelegate instrumentMethodBytesFromString)
        {
            m_CmSdk = sdkProxy;
            m_SdkInstrument = sdkInstrument;
            m_InstrumentMethodBytesFromString = instrumentMethodBytesFromString;
        }

        internal delegate IInstrumentMethod InstrumentMethodBytesFromStringDelegate(String methodName, String methodContent, out byte[] methodBytes);

        /// <summary>
        /// Adds a method to the cache dictionary, by parsing the whole reader content
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="methodName"></param>
        /// <remarks>The method content is added to the dictionary only if method name does not already exist</remarks>
        public MethodCacheItem Add(XmlReader reader, string methodName)
        {
            // The reader is disposed when Add returns on every path, including the one where the
            // name is already cached and nothing was read.
            using (reader)
            { 
                string strMethod = string.Empty;
                string strHash = string.Empty;
                
                // With no name given, the 40-character hex hash of the XML becomes the name, so
                // identical content lands on the same entry.
                if(string.IsNullOrEmpty(methodName))
                {
                    GetMethodStringAndHash(reader, out strMethod, out strHash);
                    methodName = strHash;
                }
    
                MethodCacheItem item;
                if (!m_MethodNameDict.ContainsKey(methodName.ToLowerInvariant()))
                {
                    // An empty hash means the reader has not been read yet; it must be read only
                    // once, because ReadOuterXml moves past the element.
                    if(String.IsNullOrEmpty(strHash))
                    {
                        GetMethodStringAndHash(reader, out strMethod, out strHash);
                    }
                    byte[] dydDatabytes;
                    // The SDK name may differ from methodName when the proposed name is rejected
                    // and a GUID is used instead; the item stores both names.
                    var instMethod = m_InstrumentMethodBytesFromString(methodName, strMethod, out dydDatabytes);
                    var properties = GetMethodProperties(instMethod);
                    var incompatibleMethodSteps = GetIncompatibleMethodSteps(instMethod);
                    var methodBytes = dydDatabytes; 
                    item = new MethodCacheItem(methodName, instMethod.Name, strHash, methodBytes,properties,incompatibleMethodSteps );
                    // If the delegate or a parser throws, nothing is added to the dictionary. On
                    // success the SDK method is released here, so only the extracted data outlives
                    // this call.
                    instMethod.Delete();
                    instMethod.Dispose();
                    m_MethodNameDict[methodName.ToLowerInvariant()] = item;

                }
                else  //method already exists
                {
                    item = m_MethodNameDict[methodName.ToLowerInvariant()];
                }
                return item;
            }
        }

        /// <summary>
        /// A null methodName throws a NullReferenceException. A name that is not cached falls back
        /// to Add with the same reader.
        /// </summary>
        public MethodCacheItem Replace(XmlReader methodReader, string methodName)
        {
            MethodCacheItem methodCacheItem;
            if(m_MethodNameDict.ContainsKey(methodName.ToLowerInvariant()))
            {
                methodCacheItem = m_MethodNameDict[methodName.ToLowerInvariant()];
                string strMethod;
                string strHash;
                GetMethodStringAndHash(methodReader, out strMethod, out strHash);
                // When the hash matches, for example when the same XML is sent twice, the item is
                // returned unchanged with no SDK work.
                if (!methodCacheItem.MethodHash.Equals(strHash, StringComparison.InvariantCulture))
                {
                    byte[] dydDatabytes;
                    var instMethod = m_InstrumentMethodBytesFromString(methodName, strMethod, out dydDatabytes); 
                    // The new SDK method is given the name already stored in the item, so a GUID
                    // chosen by the first Add carries over.
                    instMethod.Name = methodCacheItem.SdkMethodName;
                    var properties = GetMethodProperties(instMethod);
                    var incompatibleMethodSteps = GetIncompatibleMethodSteps(instMethod);

                    methodCacheItem.UpdateMethod(strHash, dydDatabytes, properties, incompatibleMethodSteps); 
                    instMethod.Delete();
                    instMethod.Dispose();

                }
            }
            else
            {
                methodCacheItem = Add(methodReader, methodName);
            }
            return methodCacheItem;
        }

        public MethodCacheItem GetMethodCacheItem(string methodName)
        {
            // A null name throws ArgumentNullException. An unknown name throws
            // SiiControlException, quoting the name as the caller gave it.
            if (methodName == null)
                throw new ArgumentNullException("methodName");
            var lowercaseMethodName = methodName.ToLowerInvariant();
            if (!m_MethodNameDict.ContainsKey(lowercaseMethodName))
                throw new SiiControlException(String.Format(Resource.ERR_MethodNotFound,
                                                            methodName));
            return m_MethodNameDict[lowercaseMethodName];
        }

        /// <summary>
        /// Unlike GetMethodCacheItem, a null name throws a NullReferenceException here.
        /// </summary>
        public bool MethodExistsByName(string methodName)
        {
            return m_MethodNameDict.ContainsKey(methodName.ToLowerInvariant());
        }

        /// <summary>
        /// Only dictionary entries are dropped; the SDK methods were already released in Add or
        /// Replace.
        /// </summary>
        public void Clear()
        {
            m_MethodNameDict.Clear();
        }

        /// <summary>
        /// The UTF-8 bytes give 20 SHA-1 bytes, and "x2" writes each as two lowercase hex digits
        /// (0x0A becomes "0a"), giving 40 characters.
        /// </summary>
        private string GetHash(string strMethod)
        {
            var memStream = new MemoryStream(Encoding.UTF8.GetBytes(strMethod));

            byte[] arrHashBytes = m_Sha1.ComputeHash(memStream);

            var hash = new StringBuilder();
            foreach (byte b in arrHashBytes)
            {
                hash.Append(b.ToString("x2"));
            }
            return hash.ToString();
        }

        private void GetMethodStringAndHash(XmlReader reader, out string strMethod, out string hash)
        {
            // MoveToContent skips the declaration and whitespace to reach the first element, whose
            // full markup ReadOuterXml returns.
            reader.MoveToContent();
            strMethod = reader.ReadOuterXml();
            hash = GetHash(strMethod);
        }

        /// <summary>
        /// Only an ArgumentException falls back to a new GUID name with a warning; any other
        /// exception from the setter propagates.
        /// </summary>
        private void SetCmInstrumentMethodName(IInstrumentMethod method, string proposedName)
        {
            try
            {
                method.Name = proposedName;
            }
            catch (ArgumentException)
            {
                method.Name = Guid.NewGuid().ToString();
                s_Logger.WarnFormat("The method name '{0}' does not comply with Torrerix naming conventions. " +
                    "Using '{1}' instead.", proposedName, method.Name);
            }
        }

        /// <summary>
        /// Returns null when the method or its Script is null, after logging which one; that null
        /// is then stored in the cache item.
        /// </summary>
        private SiiMethodProperties GetMethodProperties(IInstrumentMethod instMethod)
        {
            SiiMethodProperties methodProperties = null;
            
            if (instMethod != null && instMethod.Script != null)
            {
                s_Logger.InfoFormat("Injection:GetMethodProperties for {0}", instMethod.Url);
                methodProperties = Parser.GetMethodProperties(
                instMethod.Script.Stages,
                m_SdkInstrument.RootSymbol);
            }
            else
            {
                s_Logger.Error("Get GetMethodProperties failed: method is empty");
                 if(instMethod == null)
                {
                    s_Logger.Error("Get GetMethodProperties failed: instMethod == null");
                }
                else if(instMethod.Script == null)
                {
                    s_Logger.Error("Get GetMethodProperties failed: instMethod.Script == null");
                }

            }

            return methodProperties;
        }
        /// <summary>
        /// Uses the same null handling as GetMethodProperties and returns null when the method or
        /// its script is missing.
        /// </summary>
        private List<IStep> GetIncompatibleMethodSteps(IInstrumentMethod instMethod)
        {
            List<IStep> result = null;
            if (instMethod != null && instMethod.Script != null)
            {
                s_Logger.InfoFormat("Injection:GetIncompatibleMethodSteps for {0}", instMethod.Url);
                result = Parser.GetIncompatibleMethodSteps(
                instMethod.Script.Stages,
                m_SdkInstrument.RootSymbol);
            }
            else
            {
                s_Logger.Error("Get GetIncompatibleMethodLines failed: method is empty");
                if (instMethod == null)
                {
                    s_Logger.Error("Get GetIncompatibleMethodLines failed: instMethod == null");
                }
                else if (instMethod.Script == null)
                {
                    s_Logger.Error("Get GetIncompatibleMethodLines failed: instMethod.Script == null");
                }

            }
            return result;
        }

        /// <summary>
        /// Parses the XML string through the SDK item factory, applies the name, and serializes the
        /// underlying adaptee to compressed bytes. The returned SDK method is still live; the
        /// callers delete and dispose it.
        /// </summary>
        private IInstrumentMethod InstrumentMethodBytesFromString(String methodName, String strMethod, out byte[] methodBytes)
        {
            var methodContentReader = new StringReader(strMethod);
            var methodDataReader = new XmlTextReader(methodContentReader);
            var sdkInstrumentMethod = m_CmSdk.GetItemFactory().ReadInstrumentMethodFrom(methodDataReader);

            SetCmInstrumentMethodName(sdkInstrumentMethod, methodName);

            methodBytes = CmDataWriter.SerializeObjectToCompressedData(DataItemImplExtensions.GetAdaptee(sdkInstrumentMethod));
            
            return sdkInstrumentMethod;
        }
    }
}
