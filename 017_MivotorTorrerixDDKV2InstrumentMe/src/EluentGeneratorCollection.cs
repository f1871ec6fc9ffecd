/*
 * Keeps DDK eluent generator wrappers in step with a CO eluent generator collection. Wrappers are
 * built with the supplied object factory, and Add accepts only EluentGenerator instances.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    class EluentGeneratorCollection : SynchronizedCollection
        <Mivotor.Torrerix.InstrumentMethod.Interfaces.IEluentGenerator,
        IEluentGeneratorDescription>,
        IEluentGeneratorDescriptionCollection
    {
        internal EluentGeneratorCollection(EditMethod method,
            Mivotor.Torrerix.InstrumentMethod.Interfaces.
                IEluentGeneratorCollection coCollection,
            ObjectFactory<Mivotor.Torrerix.InstrumentMethod.Interfaces.
                IEluentGenerator, IEluentGeneratorDescription> objectFactory)
            : base(coCollection, objectFactory)
        {
            m_EditMethod = method;
        }

        public void Add(IEluentGeneratorDescription item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            // The item must be an EluentGenerator, since its CoEluentGenerator is read after the
            // as-cast. The wrapper and its CO object are then added as a pair.
            Add(item, (item as EluentGenerator).CoEluentGenerator);
        }

        #region Private Data Members

        private EditMethod m_EditMethod;

        #endregion
    }
}
