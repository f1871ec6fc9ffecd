/*
 * Generic holder for one wrapped object, which is set either at construction or later through
 * Adaptee.
 */
namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    class Adapter<TAdaptee>  : IAdapter<TAdaptee>
    {
        private TAdaptee m_Adaptee;

        public Adapter(TAdaptee adaptee)
        {
            m_Adaptee = adaptee;
        }

        /// <summary>
        /// Leaves the adaptee at its default value, which is null for reference types, until the
        /// setter assigns it.
        /// </summary>
        public Adapter()
        {
        }

        public TAdaptee Adaptee
        {
            get { return m_Adaptee; }
            set { m_Adaptee = value; }
        }
    }
}
