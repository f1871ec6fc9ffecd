using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;

namespace Mivotor.DDK.V2.Pump3x00.EditorPlugIn.MethodTransfer
{
    /// <summary>
    /// Interface which must be implemented by all IMT modules of the Pump 3x00 driver plug-in
    /// </summary>
    internal interface IMethodTransferModule
    {
        /// <summary>
        /// Check if a driver ID is mapped to a given IMT module
        /// </summary>
        /// <param name="sourceDriverId"> unique 
        ///  ID of device to be checked</param>
        /// <returns>true/false</returns>
        bool ResponsibleFor(string sourceDriverId);

        /// <summary>
        /// Returns the translation capability of the IMT module for a device of a specified driver ID
        /// </summary>
        /// <param name="sourceDriverId"> unique 
        ///  ID of device of the method "program"</param>
        /// <returns></returns>
        TranslationCapability GetTranslationCapability(string sourceDriverId);

        /// <summary>
        /// Determines the driver ID of that device which can actually execute a specified method
        /// </summary>      
        void GetTranslateTarget(QueryTargetDeviceEventArgs queryArgs);

        /// <summary>
        /// Translates the IMT symbol specified in the event argument
        /// </summary>
        /// <param name="args"></param>
        void TranslateSymbol(TranslateSymbolEventArgs args);

        /// <summary>
        /// Collects target specific warning or error messages
        /// </summary>
        /// <param name="queryArgs"></param>
        void CollectActionsAndMessages(CollectActionsAndMessagesEventArgs queryArgs);
    }
}
