/*
 * Maps a symbol step node to its wrapper by node type: PropertyStep and CommandStep get their own
 * subclasses, and any other type yields null, which callers check before use.
 */
using Mivotor.Torrerix.InstrumentMethod.Interfaces;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	static class SymbolStepFactory
	{
		internal static SymbolStep CreateStep(EditMethod editMethod, ISymbolStepNode node)
		{
			switch (node.NodeType)
			{
				case NodeType.PropertyStep:
					return new PropertyStep(editMethod, node);
				case NodeType.CommandStep:
					return new CommandStep(editMethod, node);
				default:
					return null;
			}
		}
	}
}
