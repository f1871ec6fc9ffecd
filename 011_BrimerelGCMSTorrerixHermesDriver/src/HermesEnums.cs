namespace Brimerel.GCMS.Torrerix.Hermes.Driver
{
    #region Public enums

    #endregion Public enums

    #region Internal enums

    #endregion Internal enums
}
