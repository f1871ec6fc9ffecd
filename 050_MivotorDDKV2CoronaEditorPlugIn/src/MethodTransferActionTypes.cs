/*
 * Lists the kinds of method transfer action. VanquishMethodTransfer.ExecuteMethodTransferAction
 * handles three of them and returns false for the others.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.Corona.EditorPlugIn
{
  internal enum MethodTransferActionTypes
  {
    SettingEvaporatorTemperatureNominal,
    SettingGasRegMode,
    SettingGasRegPressureNominal,
    SettingDataCollectionRate,
    SettingGainRange
  }
}
