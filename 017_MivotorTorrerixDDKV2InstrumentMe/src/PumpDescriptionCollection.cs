/*
 * Keeps DDK pump description wrappers in step with a CO pump description collection. Wrappers are
 * created through the supplied factory, and Add accepts PumpDescription instances only.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    class PumpDescriptionCollection : SynchronizedCollection
        <Mivotor.Torrerix.InstrumentMethod.Interfaces.IPumpDescription,
        IPumpDescription>,
        IPumpDescriptionCollection
    {
        internal PumpDescriptionCollection(EditMethod method,
            Mivotor.Torrerix.InstrumentMethod.Interfaces.
                IPumpDescriptionCollection coCollection,
            ObjectFactory<Mivotor.Torrerix.InstrumentMethod.Interfaces.
                IPumpDescription, IPumpDescription> objectFactory)
            : base(coCollection, objectFactory)
        {
            m_EditMethod = method;
        }

        public void Add(IPumpDescription item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            // A non-null item must be a PumpDescription so its CoPumpDescription can be read; the
            // wrapper and its CO object are added together.
            Add(item, (item as PumpDescription).CoPumpDescription);
        }

        #region Private Data Members

        private EditMethod m_EditMethod;

        #endregion
    }
}
