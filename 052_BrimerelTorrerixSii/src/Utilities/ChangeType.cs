namespace Brimerel.Torrerix.Sii.Utilities
{

    /// <summary>
    /// Lists None, Del, Add and Replace as change kinds, numbered zero to three.
    /// </summary>
    enum ChangeType
    {
        None,
        Del,
        Add,
        Replace
    }
}
