// Stand-in for the DDK V2 channel grid, row visibility: a page may hide a channel's row (e.g. a
// single-channel mode shows only the first channel); the channel itself stays as it is.
using System.Linq;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    public partial class ChannelGridControl
    {
        /// <summary>Shows or hides the row of the channel (given by its description or symbol).</summary>
        public void SetChannelRowVisible(IChannelDescription channel, bool visible)
        {
            int row = m_Editors.FindIndex(editor => editor.ChannelDescription == channel || editor.ChannelDescription.Symbol == channel.Symbol);
            if (row < 0)
                return;
            if (!visible && m_Grid.CurrentCell != null && m_Grid.CurrentCell.RowIndex == row)
                m_Grid.CurrentCell = null;
            m_Grid.Rows[row].Visible = visible;
        }
    }
}
