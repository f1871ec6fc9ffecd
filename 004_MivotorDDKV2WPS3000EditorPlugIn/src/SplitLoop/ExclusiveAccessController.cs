/*
 * Adds exclusive-access acquire and release command steps to an instrument method when the device
 * is shared. The constructor checks the editor component and its symbol, caches whether the device
 * is shared, and hooks page entry. On each page entry in edit mode for a shared device, SetCommand
 * finds the named child command of the device and inserts it at the front of the first time step
 * of a stage. Acquire goes in the Before stage and release in the After stage. SetEaCommands
 * repeats the acquire insertion and adjusts a release-time positioner when one is held.
 */
using System;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.DDK.V2.WPS3000.EditorPlugIn;

namespace Mivotor.DDK.V2.WPS3000.EditorPlugIn.SplitLoop
{
    internal class ExclusiveAccessController
    {
        private IEditorComponent m_Component;
        /// <summary>
        /// Computed once in the constructor, so page entries use this cached answer rather than
        /// asking again.
        /// </summary>
        private bool m_IsShared;
        private CommandStepPositioner m_ReleaseExclusiveAccessTimePositioner;

        public ExclusiveAccessController(IEditorComponent parentComponent)
        {
            if (parentComponent == null)
            {
                //note: we need the EditorComponent, not the plugin!
                throw new ArgumentNullException("parentComponent");
            }
            if (parentComponent.Symbol == null)
            {
                throw new ArgumentException("Must have a valid symbol", "parentComponent");
            }

            m_Component = parentComponent;
            m_Component.PageEnterEvent += new EventHandler<PageEnterArgs>(Component_PageEnter);

            m_IsShared = global::Mivotor.DDK.V2.WPS3000.EditorPlugIn.PlugIn.IsDeviceShared(parentComponent.Symbol);

            m_ReleaseExclusiveAccessTimePositioner = null;
        }

        void Component_PageEnter(object sender, PageEnterArgs e)
        {
            // In any other mode, or for an unshared device, page entry leaves the method
            // unchanged.
            if ((Editor.Mode == EditMode.Edit) && (m_IsShared))
            {
                SetCommand("AcquireExclusiveAccess", SeparationMethodStage.Before);
                SetCommand("ReleaseExclusiveAccess", SeparationMethodStage.After);
            }
        }

        private IEditMethod Editor
        {
            get { return m_Component.EditMethod; }
        }

        private Mivotor.Torrerix.DDK.V2.Symbols.Client.ISymbol Device
        {
            get { return m_Component.Symbol; }
        }

        private void SetCommand(string symbolName, SeparationMethodStage stageDef)
        {
            //  ensure all Run-specific statges exist
            IStage stage = Editor.Stages.GetStage(stageDef, true);

            Mivotor.Torrerix.DDK.V2.Symbols.Client.ISymbol symEA = Device.Child(symbolName);
            // A device without a child of this name gets no step, though the stage lookup above
            // has already run.
            if (symEA == null) return;

            // Do nothing if the command step is already present
            ISymbolStep aSymbolStep = stage.TimeSteps[0].SymbolSteps.FirstOrDefault(step => step.Symbol == symEA);
            // This check makes repeated page entries idempotent, so no second copy of the command
            // is added.
            if (aSymbolStep != null) return;

            // Now add the new command step
            ISymbolStep newStep = Editor.CreateStep(symEA, m_Component);

            // Index 0 places the command ahead of every existing step in the first time step of
            // the stage.
            stage.TimeSteps[0].SymbolSteps.Insert(0, newStep);

        }

        /// <summary>
        /// Set EA commands
        /// </summary>
        /// <param name="releaseEaTime"></param>
        public void SetEaCommands(double? releaseEaTime)
        {
            // While no positioner is held, the whole method does nothing, including the acquire
            // insertion.
            if (m_ReleaseExclusiveAccessTimePositioner != null)
            {
                SetCommand("AcquireExclusiveAccess", SeparationMethodStage.Before);

                if (releaseEaTime.HasValue)
                {
                    m_ReleaseExclusiveAccessTimePositioner.IsDefault = false;
                    m_ReleaseExclusiveAccessTimePositioner.TimeInMinutes = releaseEaTime.Value;
                }
                else
                {
                    // With no time given, the positioner stops being default but keeps whatever
                    // TimeInMinutes it had.
                    m_ReleaseExclusiveAccessTimePositioner.IsDefault = false;
                }
            }
        }
    }
}
