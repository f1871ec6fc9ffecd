using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    /// <summary>
    /// Settings page: the collection mode and the pump whose flow the collector follows. Both are
    /// handed to the shared context for the other pages.
    /// </summary>
    public class GeneralPage : FractionCollectionPage
    {
        public const string Caption = "Settings";

        private readonly PropertyStepComboBox m_ComboBoxMode;
        private readonly ComboBox m_ComboBoxPump;
        private PumpSelectorController m_PumpSelectorController;

        public GeneralPage(ISymbol symbol, FractionCollectionContext context)
            : base(symbol, context)
        {
            m_ComboBoxMode = AddRow("Fraction collection mode:", "m_ComboBoxMode", new PropertyStepComboBox { SymbolPath = "Mode" });
            m_ComboBoxPump = AddRow("Pump delivering to the collector:", "m_ComboBoxPump", new ComboBox());
            AddTextBox("Delay volume to the collector:", "DelayVolume");
            m_ComboBoxMode.Controller.ValueChanged += (s, e) => ReadMode();
        }

        protected override HelpTopicId TopicId { get { return Help.DDK_FC_M_Settings_Page; } }

        public override void Initialize(IPage page, IEditMethod editMethod)
        {
            IStringProperty pumpDevice = page.Component.Symbol.Child("PumpDevice") as IStringProperty;
            if (pumpDevice != null)
            {
                m_PumpSelectorController = new PumpSelectorController(page.Component, pumpDevice, m_ComboBoxPump, null, null);
                m_PumpSelectorController.SelectedPumpChanged += (s, e) => Context.PumpDescription = m_PumpSelectorController.GetSelectedPump();
                Context.PumpDescription = m_PumpSelectorController.GetSelectedPump();
            }
            else
            {
                m_ComboBoxPump.Enabled = false;
            }
            ReadMode();
            base.Initialize(page, editMethod);
        }

        protected override bool IsUsedIn(FractionCollectionMode mode)
        {
            return true;
        }

        /// <summary>The mode the method sets, else the device's current mode.</summary>
        private void ReadMode()
        {
            if (!m_ComboBoxMode.Controller.IsBound)
                return;
            double? value = m_ComboBoxMode.Controller.Value ?? m_ComboBoxMode.Controller.Property.Value;
            Context.FractionCollectionMode = value.HasValue ? (FractionCollectionMode)(int)value.Value : FractionCollectionMode.NotInUse;
        }
    }
}
