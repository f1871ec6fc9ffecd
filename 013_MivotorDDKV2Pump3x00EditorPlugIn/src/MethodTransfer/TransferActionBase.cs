/*
 * Base for transfer actions: each one stores the driver ID it was built for and applies itself to
 * an editor component through Execute.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;

namespace Mivotor.DDK.V2.Pump3x00.EditorPlugIn.MethodTransfer
{
    internal abstract class TransferActionBase
    {
        public string SourceDriverID { get; private set; }

        internal TransferActionBase(string sourceDriverID)
        {
            SourceDriverID = sourceDriverID;
        }

        /// <summary>
        /// Returns whether the action changed the method; the gradient step action returns false
        /// when it finds no pump values or time step.
        /// </summary>
        internal abstract bool Execute(IEditorComponent component, MethodTransferBase transferModule);


    }
}
