using System;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.Pump3x00.EditorPlugIn.MethodTransfer
{
    /// <summary>
    /// Adds the %B, %C and %D gradient values of a pump at a given time of a method stage. Each instance
    /// gets the target device object and the transferrable methods where it is supposed to implement
    /// the method values.
    /// </summary>
    internal class TranslateGradientStepAction : TransferActionBase, IMethodTransferAction
    {
        private readonly SeparationMethodStage m_StageId;

        private MethodTime m_Time;

        private readonly string m_PumpName;

        private readonly double m_ValueB;

        private readonly double m_ValueC;

        private readonly double m_ValueD;

        /// <summary>
        /// The source driver ID is fixed. The values are written in stage m_StageId of the pump
        /// named pumpName.
        /// </summary>
        internal TranslateGradientStepAction(SeparationMethodStage stageId,
            MethodTime time,
            string pumpName,
            double valueB, double valueC, double valueD) : base("Brimerel.Vanquish.BinaryPump")
        {
            m_StageId = stageId;
            m_Time = time;

            m_PumpName = pumpName;

            m_ValueB = valueB;
            m_ValueC = valueC;
            m_ValueD = valueD;
        }

        /// <summary>
        /// One sentence per solvent written: the stage form for the initial time, the time form otherwise.
        /// </summary>
        public string Description
        {
            get
            {
                var values = new[] { "%B", "%C", "%D" }.Zip(new[] { m_ValueB, m_ValueC, m_ValueD },
                    (name, value) => m_Time.IsInitial
                        ? string.Format(Properties.Resources.TransferGradientStepActionStage, m_PumpName + "." + name, value)
                        : string.Format(Properties.Resources.TransferGradientStepActionTime, m_PumpName + "." + name, value, m_Time.Minutes));
                return m_StageId + ": " + string.Join("; ", values);
            }
        }

        /// <summary>
        /// Executes the method.
        /// </summary>
        internal override bool Execute(IEditorComponent component, MethodTransferBase transferModule)
        {
			// find pump object by name within Torrerix hardware configuration
			IDevice pump = transferModule.PumpDevices.FirstOrDefault(p => ((ISymbol)p).Name.Equals(m_PumpName));

			// check whether the pump has a %B value
			IStruct b = (pump == null) ? null : ((ISymbol)pump).Child("%B") as IStruct;
			// A missing pump or missing channel leaves the property null, so only the channels
			// that the target pump has are written.
			INumericProperty valueBProp = (b == null) ? null : ((ISymbol)b).Child("Value") as INumericProperty;

			// check whether the pump has a %C value
			IStruct c = (pump == null) ? null : ((ISymbol)pump).Child("%C") as IStruct;
			INumericProperty valueCProp = (c == null) ? null : ((ISymbol)c).Child("Value") as INumericProperty;

			// check whether the pump has a %D value
			IStruct d = (pump == null) ? null : ((ISymbol)pump).Child("%D") as IStruct;
			INumericProperty valueDProp = (d == null) ? null : ((ISymbol)d).Child("Value") as INumericProperty;

			// if requested pump does not exist or does not have %B, %C or %D values, nothing to do
			if (valueBProp == null && valueCProp == null && valueDProp == null)
				return false;

			IStage stage = component.EditMethod.Stages.GetStage(m_StageId, true);

			ITimeStep ts = component.EditMethod.Stages.GetFirstTimeStepOfStage(m_StageId, true);

			// For a stage with fixed zero duration, the values go to its first time step and
			// m_Time is not used.
			if (!stage.HasFixedZeroDuration)
				ts = stage.TimeSteps.GetOrCreateTimeStep(m_Time);

			if (ts == null)
				return false;
			else
			{
				// If the time step already holds several steps for the same property, only the
				// last one is overwritten. Otherwise a new step is appended with the value.
				if (valueBProp != null)
				{
					// Update or add the pump %B value
					IPropertyStep pressureBStep = ts.SymbolSteps.LastOrDefault((s) => s.Symbol.Path.Equals(valueBProp.Path, StringComparison.InvariantCulture)) as IPropertyStep;
					if (pressureBStep == null)
					{
						pressureBStep = component.CreateStep(valueBProp) as IPropertyStep;
						((pressureBStep.SymbolValue as INumericSymbolValue)).Value = m_ValueB;
						ts.SymbolSteps.Add(pressureBStep);
					}
					else
					{
						((pressureBStep.SymbolValue as INumericSymbolValue)).Value = m_ValueB;
					}
				}
				if (valueCProp != null)
				{
					// Update or add the pump %C value
					IPropertyStep pressureCStep = ts.SymbolSteps.LastOrDefault((s) => s.Symbol.Path.Equals(valueCProp.Path, StringComparison.InvariantCulture)) as IPropertyStep;
					if (pressureCStep == null)
					{
						pressureCStep = component.CreateStep(valueCProp) as IPropertyStep;
						((pressureCStep.SymbolValue as INumericSymbolValue)).Value = m_ValueC;
						ts.SymbolSteps.Add(pressureCStep);
					}
					else
					{
						((pressureCStep.SymbolValue as INumericSymbolValue)).Value = m_ValueC;
					}
				}
				if (valueDProp != null)
				{
					// Update or add the pump %D value
					IPropertyStep pressureDStep = ts.SymbolSteps.LastOrDefault((s) => s.Symbol.Path.Equals(valueDProp.Path, StringComparison.InvariantCulture)) as IPropertyStep;
					if (pressureDStep == null)
					{
						pressureDStep = component.CreateStep(valueDProp) as IPropertyStep;
						((pressureDStep.SymbolValue as INumericSymbolValue)).Value = m_ValueD;
						ts.SymbolSteps.Add(pressureDStep);
					}
					else
					{
						((pressureDStep.SymbolValue as INumericSymbolValue)).Value = m_ValueD;
					}
				}
			}
			// Returns true once a time step exists, even if every write only overwrote an equal
			// value.
			return true;
        }
    }
}
