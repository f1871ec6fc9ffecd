// Stand-in for the DDK V2 shared-device component (namespace ...InstrumentMethodEditor.InternalComponents):
// for a device installed on more than one instrument (InstalledOn lists several), the method takes the
// device's exclusive access before the injection and releases it in the release stage.
using System.Linq;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents
{
    public class SharedDeviceComponent
    {
        private readonly IEditorComponent m_Component;
        private readonly ISymbol m_Device;

        public SharedDeviceComponent(IEditorComponent component, ISymbol device)
        {
            m_Component = component;
            m_Device = device;
            m_Component.PageLeaveEvent += (s, e) => Apply();
        }

        /// <summary>The stage of the ReleaseExclusiveAccess step.</summary>
        public SeparationMethodStage ReleaseEaStage { get; set; } = SeparationMethodStage.EaRelease;

        /// <summary>Whether the device is installed on several instruments.</summary>
        public bool IsShared
        {
            get
            {
                IStringProperty installedOn = m_Device.Child("InstalledOn") as IStringProperty;
                return installedOn != null && installedOn.Value != null && installedOn.Value.IndexOf(',') >= 0;
            }
        }

        /// <summary>Adds the acquire and release steps (once each) when the device is shared.</summary>
        public void Apply()
        {
            if (!IsShared)
                return;
            Add("AcquireExclusiveAccess", SeparationMethodStage.EaInject);
            Add("ReleaseExclusiveAccess", ReleaseEaStage);
        }

        private void Add(string commandName, SeparationMethodStage stage)
        {
            ISymbol command = m_Device.Child(commandName);
            if (command == null)
                return;
            IEditMethod method = m_Component.EditMethod;
            if (method.Stages.GetAllTimeSteps().SelectMany(t => t.SymbolSteps).Any(step => step.Symbol == command && !step.Removed))
                return;
            method.Stages.GetStage(stage, true).TimeSteps.GetOrCreateTimeStep(MethodTime.Initial).SymbolSteps.Add(m_Component.CreateStep(command));
        }
    }
}
