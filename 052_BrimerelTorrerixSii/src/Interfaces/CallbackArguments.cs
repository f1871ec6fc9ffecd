using System;


namespace Brimerel.Torrerix.Sii.Interfaces
{
    /// <summary>
    /// An object contains all relevant information about an injection.
    /// </summary>
    internal class CallbackArguments
    {
        /// <summary>
        /// Holds all relevant information about an injection.
        /// </summary>
        /// <param name="injectionUri">The <see cref="Uri"/> of the injection. This Uri is unique and always refers to this injection.</param>
        /// <param name="replicateId">The replicate ID of the injection.</param>
        public CallbackArguments(Uri injectionUri, string replicateId)
        {
            // Neither argument is checked, so either may be null. ToString then prints an empty
            // field.
            InjectionUri = injectionUri;
            ReplicateId = replicateId;
        }

        /// <summary>
        /// Debugging purpose
        /// </summary>
        public override string ToString()
        {
            // Doubled braces are format escapes, so the output is wrapped in literal braces:
            // "{Injection Uri = ..., Id = 3}".
            return string.Format("{{Injection Uri = {0}, Id = {1}}}", InjectionUri, ReplicateId);
        }

        /// <summary>
        /// The <see cref="Uri"/> of the injection.
        /// This Uri is unique and always refers to this injection
        /// </summary>
        public Uri InjectionUri { get; private set; }

        /// <summary>
        /// The ID of the injection as a string
        /// </summary>
        public string ReplicateId { get; private set; }
    }
}
