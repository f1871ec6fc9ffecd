/*
 * The 3D counterpart of the method channel settings. It takes name and range from
 * Channel3DProperties, copies the acquisition command paths and sets a run window that covers the
 * whole run.
 */
using System;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Torrerix.Sii.Interfaces;

namespace Brimerel.Torrerix.Sii.Implementation
{
    internal class MethodChannel3DProperties : ISiiMethodChannel3DProperties
    {
        internal string AcqOnCommand { get; private set; }
        internal string AcqOffCommand { get; private set; }

        #region Constructor
        /// <summary>
        /// The channel must not be null: Channel3DProperties tolerates null, but the command paths
        /// below are read from the channel directly.
        /// </summary>
        public MethodChannel3DProperties(IChannel channel)
        {
            var channelProperties = new Channel3DProperties(channel);

            Name = channelProperties.Name;
            MinimumSignalValue = channelProperties.MinimumSignalValue;
            MaximumSignalValue = channelProperties.MaximumSignalValue;

            AcqOnCommand = channel.AcquisitionOnCommand.Path;
            AcqOffCommand = channel.AcquisitionOffCommand.Path;

            // MinValue..MaxValue means the channel applies for the entire run.
            StartTime = TimeSpan.MinValue;
            StopTime = TimeSpan.MaxValue;
        }

        #endregion

        #region ISiiMethodChannel3DProperties Members

        public string Name { get; protected set; }

        public double MinimumSignalValue { get; protected set; }

        public double MaximumSignalValue { get; protected set; }

        public TimeSpan StartTime { get; internal set; }

        public TimeSpan StopTime { get; internal set; }
        #endregion

        // Used for debugging
        public override string ToString()
        {
            // Run times use mm\:ss, so hours are dropped; 1:02:03 is shown as 02:03.
            return string.Format("3D Channel {0}, RunTime = {1:mm\\:ss} .. {2:mm\\:ss}, Range = {3}..{4}", Name, StartTime, StopTime, MinimumSignalValue, MaximumSignalValue);
        }
    }
}
