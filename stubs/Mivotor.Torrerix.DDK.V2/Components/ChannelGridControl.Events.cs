// Stand-in for the DDK V2 channel grid, the event pages hear when a property cell's value was written
// (which property, which channel row).
using System;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    public class ChannelGridPropertyChangedArgs : EventArgs
    {
        public ChannelGridPropertyChangedArgs(string propertyName, int channelIndex)
        {
            PropertyName = propertyName;
            ChannelIndex = channelIndex;
        }

        public string PropertyName { get; private set; }
        public int ChannelIndex { get; private set; }
    }

    public partial class ChannelGridControl
    {
        /// <summary>Raised after a property cell's value was written to the method.</summary>
        public event EventHandler<ChannelGridPropertyChangedArgs> PropertyValueChanged;
    }
}
