/*
 * Carries a channel's name and signal range for 3D data, read the same way as the 2D variant but
 * without type, unit or digits. A non-numeric signal property falls back to the full double range.
 */
using Brimerel.Torrerix.Sii.Interfaces;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments.Symbols;

namespace Brimerel.Torrerix.Sii.Implementation
{
    internal class Channel3DProperties : ISiiChannel3DProperties
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Channel3DProperties"/> class.
        /// </summary>
        public Channel3DProperties()
        {
            Name = string.Empty;
            MinimumSignalValue = double.MinValue;
            MaximumSignalValue = double.MaxValue;
        }

        /// <summary>
        /// A null channel assigns nothing, leaving Name null and the range at 0..0.
        /// </summary>
        public Channel3DProperties(IChannel channel)
        {
            if (null != channel)
            {
                Name = channel.Name;

                // Only a numeric signal property supplies a range; for any other property the
                // range stays unbounded, from double.MinValue to double.MaxValue.
                var attribute = channel.SignalProperty as INumericProperty;
                if (null != attribute)
                {
                    var numeric = attribute.CmType;

                    MinimumSignalValue = numeric.Range.Minimum;
                    MaximumSignalValue = numeric.Range.Maximum;
                }
                else
                {
                    MinimumSignalValue = double.MinValue;
                    MaximumSignalValue = double.MaxValue;
                }
            }
        }

        #endregion


        #region ISiiChannelProperties Members
        public string Name { get; protected set; }

        public double MinimumSignalValue { get; protected set; }

        public double MaximumSignalValue { get; protected set; }
        #endregion

        // Used for debugging
        public override string ToString()
        {
            return string.Format("Channel {0}, Range = {1}..{2}", Name, MinimumSignalValue, MaximumSignalValue);
        }
    }
}
