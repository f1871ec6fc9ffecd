namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    /// <summary>
    /// Script cell protection type.
    /// </summary>
    public enum ScriptEditorProtection
    {
        /// <summary>
        /// No protection.
        /// </summary>
        None = 0,

        /// <summary>
        /// Value and Position are protected.
        /// </summary>
        ValueAndPosition = 0x1,

        /// <summary>
        /// Value is protected, but not Position.
        /// </summary>
        Value = 0x2
    };
}
