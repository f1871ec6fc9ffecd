/*
 * Wraps a raw data trace as a 2D series and describes it with signal metadata. GetMetadata
 * combines the channel entry and instrument data passed to it to fill axis, naming, detector and
 * audit fields. The nested enumerator yields the trace's points with x converted from seconds to
 * minutes, matching the time axis unit the metadata declares.
 */
using System;
using System.Globalization;
using DS2KRIOLib;
using Mivotor.Torrerix.Common.Symbols.Interfaces;
using Mivotor.Torrerix.RawData;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

namespace Brimerel.DataImport.AtlasImportPlugin.RawData
{
    internal sealed class RawTrace : Raw2DBase
    {
        public RawTrace(IRawDataTrace rawDataTrace) : base(rawDataTrace)
        { }

        public override object GetMetadata(params object[] args)
        {
            // Sanity checks
            ChannelData channelData = null;
            cfs_iif_data iifData = null;
            // Arguments are matched by type in any order, a later match replacing an earlier one;
            // other arguments are ignored, and missing either type throws ArgumentException.
            foreach (object arg in args)
            {
                if (arg is ChannelData) channelData = arg as ChannelData;
                if (arg is cfs_iif_data) iifData = arg as cfs_iif_data;
            }
            if (iifData == null || channelData == null) throw new ArgumentException();

            var channelEntry = channelData.ChannelEntries;
            var detectorDesc = channelEntry.detector_descr ?? string.Empty;
            var channelDesc = channelEntry.channel_descr ?? string.Empty;

            var metadata = new SignalMetadata()
            {
                SignalAxis = new Axis(),
                TimeAxis = new Axis(),
            };
            string unit, quantity;
            // The y-axis label is split into unit and quantity for the signal axis; the time axis
            // is fixed because the enumerator emits minutes.
            GetAxisLabels(iifData.YAxisLabel, out unit, out quantity);
            metadata.SignalAxis.Unit = unit;
            metadata.SignalAxis.Quantity = quantity;
            metadata.TimeAxis.Unit = "min";
            metadata.TimeAxis.Quantity = "Time";

            metadata.ChannelName = RawHelper.GetChannelName(channelEntry);

            metadata.DataPointCount = Count;
            metadata.DetectorDevice = detectorDesc;
            metadata.DriverId = channelData.ChannelEntries.device_id.ToString(CultureInfo.InvariantCulture);
            metadata.IsContinuous = true;
            // Auxiliary channels are marked as not evaluated.
            metadata.IsEvaluated = !channelData.ChannelEntries.IsAuxiliary;
            metadata.IsFinished = true;
            metadata.Label = channelDesc;
            // FSD is scaled by 1000, so an FSD of 2.5 is stored as 2500.
            metadata.LegacyDetectorRangeMax = iifData.FSD * 1000;
            metadata.LegacyFactor = 1.0;
            metadata.Level = AuditLevel.InstrumentData;
            // Records the account running the import, not a value read from the file.
            metadata.User = Environment.UserName;
            return metadata;
        }

        #region Overrides of Raw2DBase

        public override Raw2DEnumeratorBase GetEnumerator()
        {
            return new RawTraceEnumerator(RawDataPoints, Count);
        }

        #endregion // Overrides of Raw2DBase

        #region nested classes

        internal class RawTraceEnumerator : Raw2DEnumeratorBase
        {
            public RawTraceEnumerator(IRawDataPoints rawDataPoints, int count)
                : base(rawDataPoints, count)
            {
                Index = 0;
            }

            protected override Mivotor.Torrerix.RawData.DataPoint GetDataPoint(double x, double y)
            {
                // Raw x values are in seconds; converting here keeps points consistent with the
                // min unit GetMetadata declares.
                x = x.FromSecondsToMinutes();
                return new Mivotor.Torrerix.RawData.DataPoint(x, y);
            }
        }

        #endregion // nested class
    }
}
