using System.Collections.Generic;
using CoDataBlocks = Mivotor.Torrerix.InstrumentMethod.Interfaces;
using DdkDataBlocks = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.CommonPlugInData;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.CommonPlugInData
{
    /// <summary>
    /// Adapts the <see cref="CoDataBlocks::ICommonPlugInData"/>
    /// to be used as an <see cref="DdkDataBlocks::ICommonPlugInData"/>.
    /// </summary>
    internal class CommonPlugInDataAdapter : AdapterWithSymbolSupport<CoDataBlocks::ICommonPlugInData>, DdkDataBlocks::ICommonPlugInData
    {
        /// <summary>
        /// <see cref="DdkDataBlocks::ICommonPlugInData"/> constructor.
        /// </summary>
        /// <param name="adaptee">The <see cref="CoDataBlocks::ICommonPlugInData"/> instance to adapt.</param> 
        /// <param name="symbolFactory">The shared <see cref="SymbolFactory"/>.</param>
        public CommonPlugInDataAdapter(CoDataBlocks::ICommonPlugInData adaptee, SymbolFactory symbolFactory)
            : base(adaptee, symbolFactory)
        {
            // The factory gets this same key instance, so its key checks match the keys callers
            // read from KnownKeys.
            m_KnownKeys = new KnownCommonPlugInDataKeys();
            m_KnownPlugInDataFactory = new KnownPlugInDataFactory(SymbolFactory, m_KnownKeys);
            m_Dictionary = new Dictionary<DdkDataBlocks.CommonPlugInDataKey, object>();
        }

        #region ICommonPlugInData Members

        /// <summary>
        /// <see cref="DdkDataBlocks::ICommonPlugInData.KnownKeys"/>.
        /// </summary>
        public DdkDataBlocks.IKnownCommonPlugInDataKeys KnownKeys => m_KnownKeys;

        /// <summary>
        /// <see cref="DdkDataBlocks::ICommonPlugInData.ContainsData"/>.
        /// </summary>
        public bool ContainsData(DdkDataBlocks.CommonPlugInDataKey key)
        {
            var adaptedKey = GetAdapteeKey(key);
            return Adaptee.ContainsData(adaptedKey);
        }

        /// <summary>
        /// <see cref="DdkDataBlocks::ICommonPlugInData.SetData"/>.
        /// </summary>
        public void SetData(DdkDataBlocks.CommonPlugInDataKey key, object data)
        {
            // Only inverse gradient and tandem context adapters give an adaptee here. Any other
            // object, including null, is neither passed to the host nor cached.
            var adapteeData = m_KnownPlugInDataFactory.GetAdaptee(key, data);
            if (adapteeData != null)
            {
                var adaptedKey = GetAdapteeKey(key);
                Adaptee.SetData(adaptedKey, adapteeData);
                // The caller's object is cached, not the host one, so a later TryGetData returns
                // the same instance that was set.
                if(!m_Dictionary.ContainsKey(key))
                {
                    m_Dictionary.Add(key, data);
                }
                else
                {
                  m_Dictionary[key] = data;
                }
            }
        }

        /// <summary>
        /// <see cref="DdkDataBlocks::ICommonPlugInData.TryGetData"/>.
        /// </summary>
        public bool TryGetData(DdkDataBlocks.CommonPlugInDataKey key, out object data)
        {
            // The cache is checked first so repeated reads return one adapter, rather than a new
            // one subscribing to host events on every call.
            if (m_Dictionary.TryGetValue(key, out data))
            {
                return true;
            }
            var adaptedKey = GetAdapteeKey(key);
            object adapteeData = null;
            if (Adaptee.TryGetData(adaptedKey, ref adapteeData))
            {
                var adapter = m_KnownPlugInDataFactory.CreateAdapter(key, adapteeData);
                // For unknown keys, or host objects of an unexpected type, the raw host object is
                // returned.
                data = adapter ?? adapteeData;
                // Add cannot hit a duplicate here, because the TryGetValue above missed.
                m_Dictionary.Add(key, data);
                return true;
            }
            data = null;
            return false;
        }

        /// <summary>
        /// <see cref="DdkDataBlocks::ICommonPlugInData.TryGetObject{T}"/>.
        /// </summary>
        public T TryGetObject<T>(DdkDataBlocks.CommonPlugInDataKey key) where T : class
        {
            object obj;
            // Null means either that no data exists for the key or that the stored object is not a
            // T.
            return TryGetData(key, out obj) ?
                obj as T :
                null;
        }

        /// <summary>
        /// Gets adaptee associated with the DDK key.
        /// </summary>
        /// <returns></returns>
        static private CoDataBlocks::CommonPlugInDataKey GetAdapteeKey(DdkDataBlocks.CommonPlugInDataKey key)
        {
            // A new host key is built on every call, so host lookups depend on the key's value
            // equality (DriverId plus Key).
            return new CoDataBlocks::CommonPlugInDataKey(key.DriverId, key.Key);
        }

        #endregion

        #region Other members

        /// <summary>
        /// The known keys in header block.
        /// </summary>
        private KnownCommonPlugInDataKeys m_KnownKeys;

        /// <summary>
        /// Adapter for known ICommonPlugInData types. 
        /// </summary>
        private KnownPlugInDataFactory m_KnownPlugInDataFactory;

        /// <summary>
        /// Adapter last set/get data dictionary. 
        /// Keep adaptee adapter to guarantie correct comparison and lifetime.
        /// </summary>
        private IDictionary<DdkDataBlocks.CommonPlugInDataKey, object> m_Dictionary;

        #endregion
    }
}
