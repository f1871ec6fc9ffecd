namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    /// <summary>
    /// "Wrapper" for objects received from the CO environment. 
    /// </summary>
    internal interface IAdapter<TAdaptee>
    {
        /// <summary>
        /// The interface of the underlying host object.
        /// </summary>
        TAdaptee Adaptee { get; }
    }    
}
