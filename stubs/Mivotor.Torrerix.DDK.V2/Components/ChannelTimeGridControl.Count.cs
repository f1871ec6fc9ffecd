// Stand-in for the DDK V2 channel time grid, the number of its rows (timed steps shown).
namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    public partial class ChannelTimeGridControl
    {
        public int RowCount { get { return Grid.Rows.Count; } }
    }
}
