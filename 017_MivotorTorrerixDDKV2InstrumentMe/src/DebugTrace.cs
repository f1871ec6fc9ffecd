/*
 * Holds one shared trace switch for the editor, created once in the static constructor and fixed
 * at Error level.
 */
using System.Diagnostics;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    static class DebugTrace
    {
        static DebugTrace()
        {
            m_generalSwitch = new TraceSwitch("DDK.InstrumentMethodEditor", "General");
            // At Error, TraceError is true while warning, info and verbose checks are false, so
            // the page caption warning in CreatePage still gets written.
            m_generalSwitch.Level = TraceLevel.Error;
        }


        public static TraceSwitch General { get { return m_generalSwitch; } }
        static TraceSwitch m_generalSwitch;
    }
}
