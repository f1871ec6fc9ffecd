namespace Mivotor.DDK.V2.VFLD.EditorPlugIn
{
    /// <summary>
    /// Undefined is 0, so an unset or default DisplayMode reads as Undefined, not Easy.
    /// </summary>
    public enum DisplayMode : int
    {
        /// <summary>Undefined display mode.</summary>
        Undefined = 0,
        /// <summary>FLD without 3D field.</summary>
        // ReSharper disable once InconsistentNaming
        Easy = 1,
        /// <summary>Advanced 2D FLD acquisition: 2D wavelength editor shown.</summary>
        // ReSharper disable once InconsistentNaming
        Advanced2D = 2,
        /// <summary>Advanced 3D FLD acquisition: 3D field editor shown.</summary>
        // ReSharper disable once InconsistentNaming
        Advanced3D = 3,
    }
}
