/*
 * Sets up the method-editor device model for the detector. It creates a basic detector component
 * and sorts the device symbol's numeric properties into detector channels or data-acquisition
 * channels. It then builds a channel page and a wavelength time-table page on that detector and
 * adds both as wizard pages and to a single editor device view. Registration runs before the pages
 * are built, so the detector already holds its channels when the pages receive it. The 3D channel
 * is held back during the scan and added after every 2D channel.
 */
using System.Collections.Generic;
using System.Linq;

using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;
using Mivotor.DDK.V2.Waters996.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.Waters996.EditorPlugIn
{
    [DriverIDAttribute("PDA996")]
    [DriverIDAttribute("PDA2996")]
    public class PlugIn : IInitEditorPlugIn
    {
        #region private fields

        /// <summary>
        /// Numeric properties whose audit level, cast to int, is below this are skipped entirely:
        /// they become neither detector nor data-acquisition channels.
        /// </summary>
        private const int MinimumAuditLevel = -32;

        /// <summary>
        /// Created in Initialize; RegisterSystemComponents fills its detector's channels, and both
        /// pages are built on that same detector.
        /// </summary>
        private BasicDetectorComponent m_DetectorComponent;

        #endregion

        #region internal fields

        /// <summary>
        /// The time-table page uses this as the default channel bandwidth and as the margin around
        /// the 3D and total wavelength limits; being static and settable, one value is shared by
        /// all plug-in instances and pages.
        /// </summary>
        internal static double InstrumentResolution = 1.2;

        #endregion

        #region IInitEditorPlugIn Members

        public void Initialize(IEditorPlugIn plugIn)
        {
            // Create device model
            IDeviceModel deviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.UvDetector);

            m_DetectorComponent = new BasicDetectorComponent(deviceModel, true);

            RegisterSystemComponents(plugIn);

            // ********* Spectral Page *****************
            ChannelPage channelPage = new ChannelPage(m_DetectorComponent.Detector);
            IPage page = deviceModel.CreatePage(channelPage, Resources.PageCaptionChannels, plugIn.Symbol);
            (page as IPageHelpSupport).TopicId = MethodEditor.PageDetectors;

            // The time table lists only each channel's Wavelength property.
            var propertiesInTTable = new List<ChannelGridColumnInfo>();
            propertiesInTTable.Add(new ChannelGridColumnInfo("Wavelength", Resources.PropertyNameWavelength, true));

            // ********* 2D Time Table Page *****************
            TimetablePage timetablePage = new TimetablePage(m_DetectorComponent.Detector, propertiesInTTable);
            IPage timetable = deviceModel.CreatePage(timetablePage, Resources.PageCaptionTimeTable, plugIn.Symbol);

            (timetable as IPageHelpSupport).TopicId = MethodEditor.PageTimeTable;

            // ********* Assign pages *****************
            deviceModel.WizardPages.Add(page, WizardPageOrder.PageDetectors);
            // Both pages share the same wizard order value and are added channel page first.
            deviceModel.WizardPages.Add(timetable, WizardPageOrder.PageDetectors);

            IEditorDeviceView editorView = deviceModel.EditorDeviceViews.Add(EditorViewOrder.DeviceDetectors);
            editorView.Pages.Add(page);
            editorView.Pages.Add(timetable);
        }

        /// <summary>
        /// Symbols with a Wavelength child become detector channels, and only the first one found
        /// starts activated. A symbol with a BunchWidth child is kept aside, and if several appear
        /// only the last one seen is kept. Every other symbol goes to the system's data-acquisition
        /// channels.
        /// </summary>
        private void RegisterSystemComponents(IEditorPlugIn plugIn)
        {
            bool firstChannel = true;
            ISymbol symbol3D = null;
            // Important to have all 'normal' PDA channels added before the 3D PDA channel.
            IEnumerable<ISymbol> dataSourceRelevantSymbols =
                from symbol in plugIn.Symbol.ChildrenOfType(SymbolType.NumericProperty)
                where (int)symbol.AuditLevel >= MinimumAuditLevel
                select symbol;

            foreach (ISymbol symbol in dataSourceRelevantSymbols)
            {
                // A symbol with both a Wavelength and a BunchWidth child takes this branch,
                // because the 2D test comes first.
                if (symbol.IsChrom2DChannel())
                {
                    m_DetectorComponent.Detector.Channels.Add(symbol).InitiallyActivated = firstChannel;
                    firstChannel = false;
                }
                else if (symbol.IsPDA3DChannel())
                {
                    // Register the 3D channel for later registration
                    symbol3D = symbol;
                }
                else
                {
                    plugIn.System.DataAcquisition.Channels.Add(symbol);
                }
            }

            // 3D need registration as the last detector channel
            if (symbol3D != null)
            {
                // The 3D channel always starts activated, whether or not any 2D channel was
                // registered before it.
                m_DetectorComponent.Detector.Channels.Add(symbol3D).InitiallyActivated = true;
            }
        }

        #endregion
    }
}
