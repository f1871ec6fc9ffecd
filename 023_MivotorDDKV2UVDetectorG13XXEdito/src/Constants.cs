/*
 * Holds the string keys shared by the plug-in: model numbers for the driver IDs, and child symbol
 * names that the page and plug-in look up on detector and channel symbols.
 */
namespace Mivotor.DDK.V2.UVDetectorG13XX.EditorPlugIn
{
  static class ModelNo
  {
    public const string G1314 = "G1314";
    public const string G1315 = "G1315";
    public const string G1365 = "G1365";
  }

  static class PropertyName
  {
    public const string Wavelength = "Wavelength";
    public const string Bandwidth = "Bandwidth";
    public const string RefWavelength = "RefWavelength";
    public const string RefBandwidth = "RefBandwidth";
    /// <summary>
    /// The three 3D-field names are the channel's plain child names, which is why they carry no 3D
    /// prefix.
    /// </summary>
    public const string ThreeDFieldMinWavelength = "MinWavelength";
    public const string ThreeDFieldMaxWavelength = "MaxWavelength";
    public const string ThreeDFieldBunchWidth = "BunchWidth";
    public const string ResponseTime = "ResponseTime";
    public const string DataCollectionRate = "Data_Collection_Rate";
    public const string SlitWidth = "SlitWidth";
    public const string PeakWidth = "PeakWidth";
    public const string Autozero = "Autozero";
    public const string VisibleLampRequired = "Visible_LampRequired";
  }
}
