#region Namespaces

using System;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.Help;
using Mivotor.DDK.V2.Helpers;
using System.Globalization;

#endregion Namespaces

namespace Mivotor.DDK.V2.ED3000.EditorPlugIn
{
    public partial class EDModePage : UserControl, IInitPage
    {
        #region Private Members

        private IPage m_Page;
        private IEditMethod m_EditMethod;
        private readonly IDetector m_Detector;
        
        #endregion

        #region Constructors

        public EDModePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The detector is required here because Initialize subscribes to its SelectedChanged
        /// event.
        /// </summary>
        public EDModePage(IDetector detector)
        {
            if (detector == null)
            {
                throw new ArgumentNullException("detector");
            }

            m_Detector = detector;
            InitializeComponent();
        }
        #endregion

        #region Initialization

        /// <summary>
        /// Gets called after all pages and components have been created, but before the instrument method is loaded.
        /// <para>Use this method to initialize the user controls of a page/component.</para>
        /// <para>Use the IEditMethod to retrieve the current editing mode of the method editor.</para>
        /// </summary>
        /// <param name="page">the page that the control is added to</param>
        /// <param name="editMethod">the current editing mode</param>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            IPageHelpSupport pageHelp = page as IPageHelpSupport;
            pageHelp.TopicId = (HelpTopicId)20800200;
            m_Page = page;
            m_EditMethod = editMethod;

            //subscribe to the page leave and page enter events of the instrument page
            page.Component.PageLeaveEvent += OnPageLeave;
            // Entering the page loads the stored mode into the radio buttons; leaving it writes
            // the chosen mode back into the instrument setup stage.
            page.Component.PageEnterEvent += OnPageEnter;

            m_Detector.SelectedChanged += OnDetectorSelectedChanged;
        }  
        #endregion

        #region Event Handling
        /// <summary>
        /// On entering the page, the mode is updated according to the mode value from the reading symbol of the node. 
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">PageEventArgs</param>
        private void OnPageEnter(object sender, PageEventArgs e)
        {
            // The buttons are synced only while editing a method.
            if (m_EditMethod.Mode == EditMode.Method)
            {
                var modeReadingSymbol = m_Page.Component.Symbol.Children[CommandsHelper.Mode] as INumericProperty;
                ITypeNumeric modeValueType = modeReadingSymbol.ValueType as ITypeNumeric;
                // OnlineValue can be null; a null never equals the integrated value, so the DC
                // button gets checked.
                double? amperometryMode = modeReadingSymbol.OnlineValue;
                // The value is looked up by the enum member's name, so the AmerometryModeType
                // names must match the symbol's discrete value names.
                var intAmperometryMode = modeValueType.DiscreteValues.FindByName(AmerometryModeType.Integrated.ToString()).Value;
                if (amperometryMode == intAmperometryMode)
                {
                    m_IntRadioButton.Checked = true;
                }
                else
                {
                    m_DCRadioButton.Checked = true;
                }
            }
        }

        private void OnDetectorSelectedChanged(object sender, EventArgs e)
        {
            if (m_Page.Component.EditMethod.Mode == EditMode.Method)
            {
                // Visibility follows the detector selection only in method mode.
                m_Page.Visible = m_Detector.Selected;
            }
        }

        private string GetSymbolPath(string symbolName)
        {
            // For a component path "A" and a name "B" this gives "A.B".
            return m_Page.Component.Symbol.Path + "." + symbolName;
        }

        /// <summary>
        /// When the page is left, set the amperometric mode value based on the mode radio button selected.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">PageEventArgs.</param>
        private void OnPageLeave(object sender, PageEventArgs e)
        {
            if (m_EditMethod.Mode == EditMode.Method)
            {
		    	var modeSymbol = m_Page.Component.Symbol.Children[CommandsHelper.Mode] as INumericProperty;
				ITypeNumeric modeValueType = modeSymbol.ValueType as ITypeNumeric;
                // DC is written whenever the integrated button is not checked, which also covers
                // the designer default.
                double amperometryMode = m_IntRadioButton.Checked ? 
                    modeValueType.DiscreteValues.FindByName(AmerometryModeType.Integrated.ToString()).Value:
                    modeValueType.DiscreteValues.FindByName(AmerometryModeType.DC.ToString()).Value;
                ITimeStep instrumentSetupTimeStep = DDKHelper.InstrumentSetupStage(m_EditMethod);
				// An existing mode step is reused, so repeated page leaves update one step instead
				// of adding more.
				IPropertyStep modeValueChangeStep = DDKHelper.FindStepInStage(GetSymbolPath(CommandsHelper.Mode), instrumentSetupTimeStep) as IPropertyStep;           
				if (modeValueChangeStep == null)
				{
					// A new step goes to index 0, ahead of the steps already in the setup stage.
					modeValueChangeStep = m_Page.Component.CreateStep(modeSymbol) as IPropertyStep;
                    // The value is stored as text formatted with the current culture.
                    modeValueChangeStep.SymbolValue.BindingValue = amperometryMode.ToString(CultureInfo.CurrentCulture);
					// Insert at the beginning
					instrumentSetupTimeStep.SymbolSteps.Insert(0, modeValueChangeStep);
				}
				else
				{
					modeValueChangeStep.SymbolValue.BindingValue = amperometryMode.ToString(CultureInfo.CurrentCulture);
				}
				
            }  
        }
        #endregion
    }
}
