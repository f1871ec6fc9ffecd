/*
 * Wraps a host custom-gradient data object. XML import and export and the step check are passed
 * straight to the wrapped object, while the duration and the copy operations read the gradient
 * stage of the EditMethod that the constructor builds once. CreateSteps copies all property steps
 * of every gradient time step into a target stage. DuplicateGradientFinalCondition and
 * GetGradientFinalFlow scan the gradient backwards to find the last valid value for each symbol.
 */
using System;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Co = Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using System.Linq;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX
{
	internal class CustomGradientData : ICustomGradientData
    {
        private Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX.ICustomGradientData m_CoData;

        public CustomGradientData(SymbolFactory symbolFactory, Co.ICustomGradientData coData)
		{
            m_CoData = coData;
            EditMethod = new EditMethod(m_CoData.EditMethod, symbolFactory);
		}

        #region ICustomGradientData Members

        public EditMethod EditMethod
        {
            get;
            private set;
        }

        public void ApplyXmlData(string xmlData)
        {
            m_CoData.ApplyXmlData(xmlData);            
        }

        public string GetXmlData()
        {
            return m_CoData.GetXmlData();            
        }

		public bool HasValidGradientSteps()
		{
			return m_CoData.HasValidGradientSteps();
		}

		public MethodTime GradientDuration
		{
			get 
			{
				// With no gradient stage the duration is MethodTime.Zero rather than null.
				var stage = EditMethod.Stages.GetStage(SeparationMethodStage.Gradient);
				if (stage == null)
				{
					return MethodTime.Zero;
				}
				else
				{
					return stage.Duration;
				}
			}
		}

		public void CreateSteps(IEditSmartXMethod method, IStage stage)
		{
			var gradientStage = EditMethod.Stages.GetStage(SeparationMethodStage.Gradient);
			if (gradientStage == null)
			{
				return;
			}
			foreach (var srcTimeStep in gradientStage.TimeSteps)
			{
				// The target time step is looked up or created for the source time; OfType then
				// passes only property steps on to be cloned, and steps of any other kind are
				// skipped.
				var destTimeStep = stage.TimeSteps.GetOrCreateTimeStep(srcTimeStep.Time);
				foreach (var step in srcTimeStep.SymbolSteps.OfType<IPropertyStep>())
				{
					destTimeStep.SymbolSteps.Add(CloneStep(method, step));
				}
			}
		}

		public void DuplicateGradientFinalCondition(IEditSmartXMethod method, ITimeStep toTimeStep)
		{
			if (method == null)
			{
				throw new ArgumentNullException("method");
			}
			if (toTimeStep == null)
			{
				throw new ArgumentNullException("toTimeStep");
			}
			var handledSymbols = new System.Collections.Generic.List<Symbols.Client.ISymbol>();
			var gradientStage = EditMethod.Stages.GetStage(SeparationMethodStage.Gradient);
            if (gradientStage == null)
            {
                return;
            }
			// Time steps and their steps are walked from last to first, so the first valid step
			// met for a symbol is its final one, and handledSymbols skips that symbol's earlier
			// steps. For example, a valid flow at 0 and at 5 min copies only the 5 min value, and
			// an invalid step is passed over so that an earlier valid one can be taken.
			foreach (var timeStep in gradientStage.TimeSteps.Reverse())
			{
				foreach (var step in timeStep.SymbolSteps.OfType<IPropertyStep>().Reverse())
				{
					if (step.ValueExpression.IsValid && !handledSymbols.Contains(step.Symbol))
					{
                        handledSymbols.Add(step.Symbol);
						toTimeStep.SymbolSteps.Add(CloneStep(method, step));
					}
				}
			}
		}

		public double? GetGradientFinalFlow(Symbols.Client.ISymbol flowSymbol)
		{
			if (flowSymbol == null)
			{
				throw new ArgumentNullException("flowSymbol");
			}
			var gradientStage = EditMethod.Stages.GetStage(SeparationMethodStage.Gradient);
            if (gradientStage == null)
            {
                return default(double?);
            }
			foreach (var timeStep in gradientStage.TimeSteps.Reverse())
			{
				// The object casts force a reference comparison of the symbols, and an invalid
				// last flow step falls back to the previous valid one.
				var flowStep = timeStep.SymbolSteps.OfType<IPropertyStep>()
					.Reverse()
					.FirstOrDefault(step => (object)(step.Symbol) == (object)flowSymbol && step.ValueExpression.IsValid);
				if (flowStep != null)
				{
					return flowStep.ValueExpression.ValueAsConstantDouble;
				}
			}
			return default(double?);
		}

		private IPropertyStep CloneStep(IEditSmartXMethod method, IPropertyStep from)
		{
			// The target method creates a new step for the same symbol, and the value is copied by
			// formatting the source expression as standard text and parsing that text into the new
			// step, so only the expression text is carried over.
			var newStep = method.CreateStep(from.Symbol) as IPropertyStep;
			newStep.ValueExpression.Parse(from.ValueExpression.Format(ExpressionFormatOptions.Standard), ExpressionParseOptions.Standard);
			return newStep;
		}        
        #endregion
    }
}
