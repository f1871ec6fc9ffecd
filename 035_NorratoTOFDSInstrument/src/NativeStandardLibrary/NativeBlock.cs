/*
 * Native value type whose CopyFrom forwards a block copy, target then source, to
 * Module1.AssignBlock.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;

namespace NativeStandardLibrary
{
	[DebugInfoInPDB]
	[MiscellaneousBits(64)]
	[NativeCppClass]
	internal struct NativeBlock
	{
		[SpecialName]
		public unsafe static void CopyFrom(NativeBlock* target, NativeBlock* source)
		{
			Module1.AssignBlock(target, source);
		}
	}
}
