/*
 * Opens the raw trace and spectra behind one channel of an injection and wraps them for import.
 * TryOpenRawDataFile builds an identifier from the workbook folder, channel, sample, injection and
 * data descriptor, then picks a reader type from the channel's provider. It hands that type to
 * TryOpen, which opens, reads and closes the reader. If the first reader fails, any non-Atlas
 * channel is retried with the Atlas reader, and problems are reported through ImportHelper import
 * events.
 */
using Mivotor.Torrerix.Data.Common;
using DS2KRIOLib;
using NEORIOLib;
using Properties = Brimerel.DataImport.AtlasImportPlugin.Properties;
using Brimerel.DataImport.Utilities;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using XCALRIOLib;

namespace Brimerel.DataImport.AtlasImportPlugin.RawData
{
    /// <summary>
    /// A set of helper methods for reading raw data.
    /// </summary>
    internal sealed class RawHelper
    {
        /// <summary>
        /// Arguments are folder, base channel, sample, injection and descriptor; channel and sample
        /// are padded to four digits and injection to two, then repeated unpadded as sample,
        /// injection, channel. For folder W, channel 3, sample 12, injection 1 this starts
        /// W\00030012.r01!12,1,3! and ends with the descriptor.
        /// </summary>
        private const string RawDataIdentifierFormat = "{0}\\{1:0000}{2:0000}.r{3:00}!{2},{3},{1}!{4}";

        /// <summary>
        /// Returns true when a reader yielded trace points or spectra; raw2D and raw3D wrap
        /// whatever the last TryOpen call left in its outputs, whatever the returned flag is.
        /// </summary>
        public static bool TryOpenRawDataFile(string workbookFolder, int sample, int injection, cfs_channel_data channelData, cfs_iif_data iifData, out Raw2DBase raw2D, out Raw3DBase raw3D)
        {
            string identifier = string.Format(RawDataIdentifierFormat, workbookFolder, channelData.base_channel, sample, injection, iifData.DataDescriptor);
            IRawDataTrace rawDataTrace = null;
            IRawDataSpectra rawDataSpectra = null;
            bool open = false;
            
            // Stays true for the three known providers, so a known provider that fails gets an
            // error rather than the unsupported-format warning.
            bool isProviderSupported = true;
            switch (channelData.provider_no)
            {
                case RawDataProvider.RAW_PROV_ATLAS:
                    open = TryOpen<AtlasRawDataClass>(identifier, out rawDataTrace, out rawDataSpectra);
                    break;
                case RawDataProvider.RAW_PROV_XCALIBRE:
                    open = TryOpen<XcalRawDataClass>(identifier, out rawDataTrace, out rawDataSpectra);
                    break;
                case RawDataProvider.RAW_PROV_DSN:
                    open = TryOpen<DS2KRawDataClass>(identifier, out rawDataTrace, out rawDataSpectra);
                    break;
                default:
                    isProviderSupported = false;
                    break;
            }

            // A DSN trace whose xFactor is infinite or NaN counts as unopened, which sends it to
            // the Atlas fallback below.
            if (open && channelData.provider_no == RawDataProvider.RAW_PROV_DSN && rawDataTrace != null)
            {
                if (double.IsPositiveInfinity(rawDataTrace.xFactor) || double.IsNegativeInfinity(rawDataTrace.xFactor) || double.IsNaN(rawDataTrace.xFactor))
                {
                    open = false;
                }
            }

            // Unsupported providers also reach this fallback, and its outputs replace those of the
            // first attempt, including a DSN trace rejected above.
            if (!open && channelData.provider_no != RawDataProvider.RAW_PROV_ATLAS)
            {
                open = TryOpen<AtlasRawDataClass>(identifier, out rawDataTrace, out rawDataSpectra);

                if (open)
                {
                    // The warning names the channel's recorded provider and the Atlas format the
                    // data was actually read as.
                    var actualOriginString = channelData.provider_no.GetDisplayName(',');
                    var expectedOriginString = RawDataProvider.RAW_PROV_ATLAS.GetDisplayName(',');
                    var importEvent = ImportEventArgs.GeneralWarning(string.Format(Properties.Resources.DataInDifferentFormat, 
                                                                                   actualOriginString, 
                                                                                   expectedOriginString));
                    ImportHelper.RaiseImportEvent(null, importEvent);
                }
            }

            // Show messages if data could not be read
            if (!isProviderSupported && !open)
            {
                // Only an unsupported provider whose Atlas fallback also failed gets this warning.
                var name = channelData.provider_no.GetDisplayName(',');
                var importEvent = ImportEventArgs.GeneralWarning(string.Format(Properties.Resources.DataInUnsupportedFormat, name));
                ImportHelper.RaiseImportEvent(null, importEvent);
            }
            else if (!open)
            {
                // Reached when a known provider failed both its own reader and, if not Atlas, the
                // fallback.
                var importEvent = ImportEventArgs.GeneralError(Properties.Resources.UnableToOpenRawData);
                ImportHelper.RaiseImportEvent(null, importEvent);
            }

            raw2D = (rawDataTrace != null) ? new RawTrace(rawDataTrace) : null;
            raw3D = (rawDataSpectra != null) ? new RawSpectra(rawDataSpectra) : null;

            return open;
        }

        /// <summary>
        /// Trace and spectra are read in separate try blocks, so a failure in one still lets the
        /// other count; success needs at least one trace point or one spectrum. A T that does not
        /// implement IRawData casts to null, so Open throws into the outer catch and false is
        /// returned.
        /// </summary>
        internal static bool TryOpen<T>(string identifier, out IRawDataTrace rawDataTrace, out IRawDataSpectra rawDataSpectra) where T : class, new()
        {
            IRawData rawData = null;
            try
            {
                rawData = new T() as IRawData;
                rawData.Open(identifier);

                // Since now both, atlas and xcalibre raw data files can have spectra data,
                // catch potential internal errors when reading the spectra and just don't load it in those cases.
                try
                {
                    // read trace
                    rawData.OpenTrace(identifier, out rawDataTrace);
                }
                catch
                {
                    rawDataTrace = null;
                }
                try
                {
                    // read spectra
                    rawData.GetSpectra(identifier, out rawDataSpectra);
                }
                catch
                {
                    rawDataSpectra = null;
                }
                
                // test if we can read data
                bool hasTrace = (rawDataTrace != null && rawDataTrace.RawDataPoints != null && rawDataTrace.RawDataPoints.Count > 0);
                bool hasSpectra = (rawDataSpectra != null && rawDataSpectra.Count > 0);
                return hasTrace || hasSpectra;
            }
            catch
            {
                // A failure while creating or opening the reader clears both outputs, whereas the
                // inner catches clear only the part that threw.
                rawDataTrace = null;
                rawDataSpectra = null;
                return false;
            }
            finally
            {
                // make sure to release a potential internally-created stream
                if (rawData != null)
                {
                    // Close runs on every path once a reader exists, and its exceptions are
                    // swallowed so they cannot replace the result.
                    try
                    {
                        rawData.Close(identifier);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// A missing channel name becomes Spectra for 3D channels and Signal otherwise; 3D names
        /// are sanitised as categories and others as series, using the plugin's name separator.
        /// </summary>
        public static string GetChannelName(cfs_channel_data cfsChannelData)
        {
            var hasThreeD = cfsChannelData.threed_flag;
            var channelName = cfsChannelData.channel_name ?? (hasThreeD ? "Spectra" : "Signal");
            return DataItemArgumentTester.SanitiseItemName(channelName, hasThreeD ? ItemTypeId.Category : ItemTypeId.Series, Properties.Resources.AtlasImportPlugin_NameSeparator);
        }
    }
}
