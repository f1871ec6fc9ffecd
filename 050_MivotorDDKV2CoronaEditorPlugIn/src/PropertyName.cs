/*
 * Holds the exact child-symbol names that are looked up on the main device. Lookups match these
 * names exactly, so each value must equal a symbol name character for character.
 */
namespace Mivotor.DDK.V2.Corona.EditorPlugIn
{
  internal static class PropertyName
  {
    public const string FilterConstant = "FilterConstant";
    public const string NebulizerTempCtrl = "Nebulizer_TempCtrl";
    public const string NebulizerTemperatureNominal = "Nebulizer_TemperatureNominal";
    public const string EngineTempCtrl = "Engine_TempCtrl";
    public const string EngineTemperatureNominal = "Engine_TemperatureNominal";
    public const string EvaporatorTempCtrl = "Evaporator_TempCtrl";
    public const string EvaporatorTemperatureNominal = "Evaporator_TemperatureNominal";
    public const string ModelNo = "ModelNo";
    public const string Autozero = "Autozero";
    /// <summary>
    /// The data-collection-rate transfer action uses this name to find its numeric property on the
    /// target main device.
    /// </summary>
    public const string Dcr = "Data_Collection_Rate";
    public const string DetectorFlow = "DetectorFlowState";
    public const string PowerFunction = "PowerFunction";
  }
}
