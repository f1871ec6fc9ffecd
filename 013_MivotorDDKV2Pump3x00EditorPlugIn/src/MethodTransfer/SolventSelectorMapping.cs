/*
 * Works out how the solvent selector settings used in a source pump method map onto the target
 * pump's solvent channels. The constructor scans every step of the edited method for numeric
 * %A_Selector and %B_Selector values and marks each selector position 1 to 3 that is used. It then
 * numbers the marked positions consecutively into target channel indexes. TargetEquateProperty
 * later turns a source equate name into the matching target channel's Equate property through
 * those indexes.
 */
using System;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.Pump3x00.EditorPlugIn.MethodTransfer
{
	internal class SolventSelectorMapping
	{
		internal int SolventsUsed { get; private set; }
		/// <summary>
		/// Entry i stands for selector position i+1: -1 while unused, 1 once seen during the scan,
		/// then its target channel index after BuildUpTargetIndex.
		/// </summary>
		internal int[] TargetIndexA { get; private set; }
		internal int[] TargetIndexB { get; private set; }
		/// <summary>
		/// Holds the last in-range selector value met in stage and time step order; stays 1.0 if
		/// none is found.
		/// </summary>
		internal double InitialSettingA { get; private set; }
		internal double InitialSettingB { get; private set; }
		internal bool SelectorAssignments { get; private set; }

		internal SolventSelectorMapping(ISymbol sourcePumpDevice, IEditMethod editMethod)
		{
			SolventsUsed = 0;
			TargetIndexA = new int[] { -1, -1, -1 };
			TargetIndexB = new int[] { -1, -1, -1 };
			InitialSettingA = 1.0;
			InitialSettingB = 1.0;
			SelectorAssignments = false;

            ISymbol symbolA = sourcePumpDevice.Child("%A_Selector");
            // A null result means the source pump has no B selector, which stops B from getting a
            // default position below.
            ISymbol symbolB = sourcePumpDevice.Child("%B_Selector");

            foreach (IStage stage in editMethod.Stages)
			{
				foreach (ITimeStep timeStep in stage.TimeSteps)
				{
					foreach (ISymbolStep symbolStep in timeStep.SymbolSteps)
					{
						if (symbolStep is IPropertyStep)
						{
							if (symbolStep.Symbol == symbolA)
							{
								INumericSymbolValue nsvA = (symbolStep as IPropertyStep).SymbolValue as INumericSymbolValue;
								if (nsvA != null)
								{
									if (nsvA.Value.HasValue)
									{
										BuildUpFoundA(nsvA.Value.Value);
									}
								}
							}
							if (symbolStep.Symbol == symbolB)
							{
								INumericSymbolValue nsvB = (symbolStep as IPropertyStep).SymbolValue as INumericSymbolValue;
								if (nsvB != null)
								{
									if (nsvB.Value.HasValue)
									{
										BuildUpFoundB(nsvB.Value.Value);
									}
								}
							}
						}
					}
				}
			}

			// Must run after the scan, because it turns the 1 markers into channel indexes.
			BuildUpTargetIndex(symbolB != null);
		}

		private void BuildUpFoundA(double value)
		{
			// Convert.ToInt32 rounds to the nearest integer, so 2.4 gives position 2 (index 1).
			// Values outside 1 to 3 are ignored.
			int zeroBased = Convert.ToInt32(value) - 1;
			if (zeroBased >= 0 && zeroBased < TargetIndexA.Length)
			{
				InitialSettingA = value;
				TargetIndexA[zeroBased] = 1;
				SelectorAssignments = true;
			}
		}

		private void BuildUpFoundB(double value)
		{
			int zeroBased = Convert.ToInt32(value) - 1;
			if (zeroBased >= 0 && zeroBased < TargetIndexB.Length)
			{
				InitialSettingB = value;
				TargetIndexB[zeroBased] = 1;
				SelectorAssignments = true;
			}
		}

		private void BuildUpTargetIndex(bool hasSelectorB)
		{
			if (!TargetIndexA.Any((m) => m >= 0))
			{
				TargetIndexA[0] = 0;
			}
			if (!TargetIndexB.Any((m) => m >= 0) && hasSelectorB)
			{
				// Any non-negative value only marks B1 as used; the loop below renumbers it.
				TargetIndexB[0] = TargetIndexA.Length;
			}

			// Numbers A1, B1, A2, B2, A3, B3 in that order. For example, A values 1 and 3 with B
			// value 2 give A=[0,-1,2] and B=[-1,1,-1], so SolventsUsed is 3.
			int maxIdx = 0;
			for (int i = 0; i < TargetIndexA.Length; ++i)
			{
				if (TargetIndexA[i] >= 0)
				{
					TargetIndexA[i] = maxIdx;
					maxIdx++;
				}
				if (TargetIndexB[i] >= 0)
				{
					TargetIndexB[i] = maxIdx;
					maxIdx++;
				}
			}
			SolventsUsed = maxIdx;
		}

		internal IStringProperty TargetEquateProperty(ISymbol targetPumpDevice, string sourceName)
		{
			int targetIdx = -1;
			switch (sourceName)
			{
				case "%A1_Equate":
					targetIdx = TargetIndexA[0];
					break;
				case "%A2_Equate":
					targetIdx = TargetIndexA[1];
					break;
				case "%A3_Equate":
					targetIdx = TargetIndexA[2];
					break;
				case "%B1_Equate":
					targetIdx = TargetIndexB[0];
					break;
				case "%B2_Equate":
					targetIdx = TargetIndexB[1];
					break;
				case "%B3_Equate":
					targetIdx = TargetIndexB[2];
					break;
			}

			ISymbol targetSolvent = null;
			// Only indexes 0 to 3 have a target channel; -1, unknown names and higher indexes
			// return null.
			switch (targetIdx)
			{
				case 0:
					targetSolvent = targetPumpDevice.Child("%A");
					break;
				case 1:
					targetSolvent = targetPumpDevice.Child("%B");
					break;
				case 2:
					targetSolvent = targetPumpDevice.Child("%C");
					break;
				case 3:
					targetSolvent = targetPumpDevice.Child("%D");
					break;
			}
			if ( targetSolvent != null)
			{
				return targetSolvent.Child("Equate") as IStringProperty;
			}
			return null;
		}
	}	
}
