/*
 * Turns a channel description into a flat record of name, evaluation type, unit, display digits
 * and signal range. The parameterless constructor gives neutral defaults: empty strings, no digits
 * and the widest double range. The channel constructor maps the evaluation type and reads unit,
 * digits and range only when the channel's signal property is numeric.
 */
using Brimerel.Torrerix.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Torrerix.Sii.Interfaces;

namespace Brimerel.Torrerix.Sii.Implementation
{
    internal class Channel2DProperties : ISiiChannel2DProperties
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Channel2DProperties"/> class.
        /// </summary>
        public Channel2DProperties()
        {
            Name = string.Empty;
            ChannelType = SiiChannelType.Unknown;
            Unit = string.Empty;
            Digits = null;
            MinimumSignalValue = double.MinValue;
            MaximumSignalValue = double.MaxValue;
        }

        /// <summary>
        /// With a null channel no property is assigned, so Name and Unit stay null and the range
        /// stays 0..0, unlike the parameterless constructor.
        /// </summary>
        public Channel2DProperties(IChannel channel)
        {
            if (null != channel)
            {
                Name = channel.Name;
                // Only Evaluation and Diagnostic have counterparts; every other evaluation type
                // becomes Unknown.
                switch (channel.EvaluationType)
                {
                    case ChannelEvaluationType.Evaluation:
                        ChannelType = SiiChannelType.Evaluation;
                        break;
                    case ChannelEvaluationType.Diagnostic:
                        ChannelType = SiiChannelType.Diagnostic;
                        break;
                    default:
                        ChannelType = SiiChannelType.Unknown;
                        break;
                }
                // The as cast yields null for a non-numeric property, and the else branch then
                // applies the same defaults as the parameterless constructor.
                var attribute = channel.SignalProperty as INumericProperty;
                if (null != attribute)
                {
                    var numeric = attribute.CmType;

                    Unit = numeric.Unit;
                    Digits = numeric.Digits;
                    MinimumSignalValue = numeric.Range.Minimum;
                    MaximumSignalValue = numeric.Range.Maximum;
                }
                else
                {
                    Digits = null;
                    Unit = string.Empty;
                    MinimumSignalValue = double.MinValue;
                    MaximumSignalValue = double.MaxValue;
                }
            }
        }
        #endregion

        #region ISiiChannelProperties Members

        public string Name { get; protected set; }

        public SiiChannelType ChannelType { get; protected set; }

        public string Unit { get; protected set; }

        public int? Digits { get; protected set; }

        public double MinimumSignalValue { get; protected set; }

        public double MaximumSignalValue { get; protected set; }

        #endregion

        // Used for debugging
        public override string ToString()
        {
            // A null Digits is formatted as an empty string, so "Digits=" is followed directly by
            // ", Unit".
            return string.Format("2D Channel {0}, ChannelType = {1}, Range = {2}..{3}, Digits={4}, Unit={5}",
                                 Name, ChannelType,
                                 MinimumSignalValue, MaximumSignalValue,
                                 Digits, Unit);
        }
    }
}
