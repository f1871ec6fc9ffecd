namespace Brimerel.Torrerix.Adapt.Signature.Library
{
    /// <summary>
    /// Provides access to the Torrerix Adapt Signature library.
    /// </summary>
    public static class AdaptSignatureLibrary
    {
        /// <summary>
        /// Load the ADAPT signature interface.
        /// Disposes the Interface automatically on application end.
        /// </summary>
        /// <returns>Interface to start en stop the ADAPT signature service.</returns>
        public static Interfaces.IAdaptSignature LoadIAdaptSignature()
        {
            // the assembly resolver helps loading required dependencies (existing in the Torrerix directory).
            using (new AssemblyResolver())
            {
                // The resolver is active only while the constructor runs. It is disposed when the
                // using block exits, right after construction returns.
                return new AdaptSignature();
            }
        }
    }
}
