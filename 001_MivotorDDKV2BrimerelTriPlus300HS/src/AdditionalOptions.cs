using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;

namespace Mivotor.DDK.V2.Brimerel.TriPlus300HS.Editor
{
    public partial class AdditionalOptions : UserControl, IInitPage
    {
        #region Constructors

        /// <summary>
        /// Initialize uses the plug-in and both checkboxes, so the page must be built with this
        /// constructor before Initialize runs.
        /// </summary>
        public AdditionalOptions(IEditorPlugIn plugIn,PropertyStepCheckBox manifoldControlCheckBox, PropertyStepCheckBox transferLineControlCheckBox)
            : this()
        {
            m_EditorPlugIn = plugIn;
            m_ManifoldControlCheckbox = manifoldControlCheckBox;
            m_TransferLineControlCheckbox = transferLineControlCheckBox;
            
        }

        public AdditionalOptions()
        {
            InitializeComponent();
        }

        #endregion

        #region IInitPage Members

        /// <summary>
        /// The barcode methods rely on the edit method and page stored here.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_EditMethod = editMethod;
            m_Page = page;

            // Determines whether the barcode hardware is present on the GC.
            mBarcodeReadingCheckbox.Visible = m_EditorPlugIn.Symbol.Child("BarcodeReading") != null;

            EnableController wait4temp = new EnableController(
                  page.Component,
                  (PropertyStepController) this.m_ManifoldControlCheckbox.Controller);
            wait4temp.ControlledItems.Add(mWaitForManifoldTemperatureReady);
            // Enabled only when the manifold control value is exactly 1; any other value disables
            // the option.
            wait4temp.EnableCondition =  x => ((int) x == 1 );

            EnableController trans = new EnableController(
                  page.Component,
                  (PropertyStepController)this.m_TransferLineControlCheckbox.Controller);
            trans.ControlledItems.Add(mWaitForTransferLineTemperatureReady);
            // Same rule for the transfer line: enabled only at 1.
            trans.EnableCondition = x => ((int)x == 1);  

            (page as IPageHelpSupport).TopicId = Mivotor.Torrerix.Help.HelpTopicId.TriPlus300HSAdditionalOptions;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Action to be taken when a barcode is not read correctly 
        /// during a vial transfer operation.
        /// Add the AddBarcodeReadErrorAction step when the Barcode check box 
        /// is checked during the intial stage of the method. 
        /// </summary>
        private void AddBarcodeReadErrorActionAtStage()
        {
            // Unlike the find and remove methods, this one passes true and does not check the
            // stage for null.
            IStage stage = m_EditMethod.Stages.GetStage(SeparationMethodStage.Initial, true);
            string DEFAULT_VALUE = "0";

            // Add the step "BarcodeReadErrorAction" to the stage.
            ITimeStep timeStep = stage.TimeSteps.GetOrCreateTimeStep(stage.Time);
            IPropertyStep propertyStep = (IPropertyStep)m_EditMethod.CreateStep(m_EditorPlugIn.Symbol.Child("BarcodeReadErrorAction"), m_Page.Component);
            propertyStep.SymbolValue.BindingValue = DEFAULT_VALUE;
            timeStep.SymbolSteps.Add(propertyStep);
        }

        /// <summary>
        /// Remove the BarcodeReadErrorAction step taken when a barcode is
        /// not read correctly during a vial transfer operation.
        /// Remove the AddBarcodeReadErrorAction step when the Barcode check box
        /// is unchecked during the intial stage of the method. 
        /// </summary>
        private void RemoveBarcodeReadErrorActionAtInitialStage()
        {
            IStage stage = m_EditMethod.Stages.GetStage(SeparationMethodStage.Initial);

            // Without an initial stage there is nothing to remove.
            if (stage != null)
            {
                ITimeStep timeStep = stage.TimeSteps.GetOrCreateTimeStep(stage.Time);
                ISymbolStep thisStep = null;

                // Remove the step "BarcodeReadErrorAction" from the stage, if it exists.
                foreach (ISymbolStep symbolStep in timeStep.SymbolSteps)
                {
                    if (symbolStep.Symbol.Name == "BarcodeReadErrorAction")
                    {
                        // Only the last match is kept and removed. Removal waits until after the
                        // loop so the collection is not changed while it is enumerated.
                        thisStep = symbolStep;
                    }
                }

                if (thisStep != null)
                {
                    thisStep.Remove();
                }
            }
        }

        /// <summary>
        /// Finds whether there's a BarcodeReadErrorAction step taken when a barcode is
        /// not read correctly during a vial transfer operation.
        /// </summary>        
        private IStep FindBarcodeReadErrorActionAtStage()
        {
            IStage stage = m_EditMethod.Stages.GetStage(SeparationMethodStage.Initial);

            if (stage != null)
            {
                ITimeStep timeStep = stage.TimeSteps.GetOrCreateTimeStep(stage.Time);

                // Check whether there's the step "BarcodeReadErrorAction" in the stage.
                foreach (ISymbolStep symbolStep in timeStep.SymbolSteps)
                {
                    if (symbolStep.Symbol.Name == "BarcodeReadErrorAction")
                    {
                        // Returns the first match; null means no such step exists yet.
                        return symbolStep;
                    }
                }
            }
            return null;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Handles the barcode check box click event to add the BarcodeReadErrorAction steop
        /// and to remove the BarcodeReadErrorAction step from the method.
        /// Note: Add the BarcodeReadErrorAction Step at the initial stage only if the barcode hardware is present on the GC.
        /// </summary>
        private void m_BarcodeReadingCheckbox_Click(object sender, EventArgs e)
        {
            // The hardware check is repeated here, so without barcode hardware the step is removed
            // even if the hidden checkbox is checked.
            if (mBarcodeReadingCheckbox.Checked && (m_EditorPlugIn.Symbol.Child("BarcodeReading") != null))
            {
                // Prevents a second read-error step when the box is clicked again or the page
                // reloads.
                if (FindBarcodeReadErrorActionAtStage() == null)
                {
                    AddBarcodeReadErrorActionAtStage();
                }
            }
            else
            {
                RemoveBarcodeReadErrorActionAtInitialStage();
            }
        }

        private void AdditionalOptions_Load(object sender, EventArgs e)
        {
            // Runs the click logic once on load so the method matches the checkbox: adds the
            // read-error step if it is checked and the hardware is present, otherwise removes it.
            m_BarcodeReadingCheckbox_Click(null, null);
        }
        #endregion

        #region Member Variables

        private readonly IEditorPlugIn m_EditorPlugIn;
        private readonly Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox m_ManifoldControlCheckbox;
        private readonly Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox m_TransferLineControlCheckbox;
        private IEditMethod m_EditMethod;
        private IPage m_Page;
        #endregion
    }
}
