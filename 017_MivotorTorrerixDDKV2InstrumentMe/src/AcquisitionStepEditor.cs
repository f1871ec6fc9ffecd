/*
 * Presents a host acquisition step editor through DDK types. The constructor resolves the host
 * command to a DDK command through EditMethod.GetSymbol and pairs the host acquisition-time value
 * with the "System.Retention" numeric property from the method's symbol table. Default and
 * SetDefault pass straight to the host editor. The host's DefaultChanged event is re-raised so
 * that subscribers receive this wrapper as the sender.
 */
using System;

using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using IHost_AcquisitionStepEditor = Mivotor.Torrerix.InstrumentMethod.Interfaces.IAcquisitionStepEditor;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    class AcquisitionStepEditor : IAcquisitionStepEditor
    {
        private IHost_AcquisitionStepEditor m_CoStepEditor;
        private INumericSymbolValue m_AcquisitionTimeValue;
        private ICommand m_Command;

        public AcquisitionStepEditor(ComponentFactory componentFactory, IHost_AcquisitionStepEditor coStepEditor)
        {
            m_CoStepEditor = coStepEditor;

            // The `as ICommand` cast leaves Command null when the resolved symbol is not a DDK
            // command.
            m_Command = componentFactory.EditMethod.GetSymbol(m_CoStepEditor.Command) as ICommand;
            var acqTimeSymbol = componentFactory.EditMethod.SymbolTable.Child("System.Retention") as INumericProperty;
            m_AcquisitionTimeValue = new NumericSymbolValue(m_CoStepEditor.AcquisitionTimeValue, acqTimeSymbol);


            // This subscription is what makes the DefaultChanged event below fire at all.
            m_CoStepEditor.DefaultChanged += new EventHandler<EventArgs>(m_CoStepEditor_DefaultChanged);
        }

        void m_CoStepEditor_DefaultChanged(object sender, EventArgs e)
        {
            // With no subscribers the host notification is dropped.
            if (DefaultChanged != null)
                DefaultChanged(this, EventArgs.Empty);
        }

        #region IAcquisitionStepEditor Members

        public INumericSymbolValue AcquisitionTimeValue
        {
            get { return m_AcquisitionTimeValue; }
        }

        public ICommand Command
        {
            get { return m_Command; }
        }

        public bool Default
        {
            get { return m_CoStepEditor.Default; }
        }

        public void SetDefault()
        {
            m_CoStepEditor.SetDefault();
        }

        public event EventHandler<EventArgs> DefaultChanged;
        #endregion
    }
}
