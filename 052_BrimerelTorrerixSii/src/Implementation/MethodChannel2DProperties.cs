/*
 * Method-level 2D channel settings: the channel properties plus a run window (StartTime to
 * StopTime) and the acquisition on and off command paths. The channel constructor reuses the
 * Channel2DProperties mapping and sets a window covering the whole run. The second constructor
 * builds the entry from a name, a symbol reference, a unit, a channel type and an explicit window.
 */
using System;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Torrerix.Sii.Interfaces;

namespace Brimerel.Torrerix.Sii.Implementation
{
    internal class MethodChannel2DProperties : ISiiMethodChannel2DProperties
    {
        internal string AcqOnCommand { get; private set; }
        internal string AcqOffCommand { get; private set; }

        #region Constructor
        public MethodChannel2DProperties(IChannel channel)
        {
            // Delegating to Channel2DProperties keeps the mapping of name, type, unit, digits and
            // range the same as for plain channels.
            var channelProperties = new Channel2DProperties(channel);

            Name = channelProperties.Name;
            ChannelType = channelProperties.ChannelType;
            Unit = channelProperties.Unit;
            Digits = channelProperties.Digits;
            MinimumSignalValue = channelProperties.MinimumSignalValue;
            MaximumSignalValue = channelProperties.MaximumSignalValue;

            // Unlike the Channel2DProperties constructor, this constructor needs a non-null
            // channel with both commands, because their paths are read directly.
            AcqOnCommand = channel.AcquisitionOnCommand.Path;
            AcqOffCommand = channel.AcquisitionOffCommand.Path;

            // TimeSpan.MinValue..TimeSpan.MaxValue stands for the whole run.
            StartTime = TimeSpan.MinValue;
            StopTime = TimeSpan.MaxValue;
        }

        public MethodChannel2DProperties(string name, ISymbol reference, string unit,
                                         SiiChannelType channelType, TimeSpan start, TimeSpan stop)
        {
            Name = name;
            // A struct reference replaces any direct numeric cast with its default getter. If
            // neither gives a numeric property, Digits stays null and the range stays 0..0.
            var numericRef = reference as INumericProperty;
            var complexProperty = reference as IStruct;
            if (complexProperty != null)
            {
                // if the property is a complex one, take the default getter if it is numeric
                numericRef = complexProperty.DefaultGetProperty as INumericProperty;
            }

            if (null != numericRef)
            {
                var numeric = numericRef.CmType;

                Digits = numeric.Digits;
                MinimumSignalValue = numeric.Range.Minimum;
                MaximumSignalValue = numeric.Range.Maximum;
            }
            // Unit and channel type always come from the arguments, never from the reference.
            Unit = unit;
            ChannelType = channelType;

            StartTime = start;
            StopTime = stop;
        }

        #endregion

        #region ISiiMethodChannel2DProperties Members

        public string Name { get; protected set; }
        public SiiChannelType ChannelType { get; protected set; }
        public string Unit { get; protected set; }
        public int? Digits { get; protected set; }
        public double MinimumSignalValue { get; protected set; }
        public double MaximumSignalValue { get; protected set; }

        public TimeSpan StartTime { get; internal set; }
        public TimeSpan StopTime { get; internal set; }

        #endregion

        // Used for debugging
        public override string ToString()
        {
            // The mm\:ss format prints only minutes and seconds, so a window start of 1:05:30 is
            // shown as 05:30.
            return string.Format("2D Channel {0}, RunTime = {1:mm\\:ss} .. {2:mm\\:ss}, ChannelType = {3}, Range = {4}..{5}, Digits={6}, Unit='{7}'",
                                 Name, StartTime, StopTime, ChannelType, MinimumSignalValue, MaximumSignalValue, Digits, Unit);
        }
    }
}
