/*
 * Declares the editor plug-in for the three listed model numbers. Initialize wraps the plug-in
 * symbol in a device model and a detector component, then sorts its channel symbols. Symbols with
 * a Wavelength child become detector channels, one with a BunchWidth child becomes the 3D channel,
 * and the rest go to the system's data acquisition. It then builds one ChannelsPage from that
 * result and adds it both as a wizard page and as an editor view page.
 */
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.UVDetectorG13XX.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.UVDetectorG13XX.EditorPlugIn
{
    /// <summary>
    /// Class is used to create the EditorPlugIn.
    /// </summary>
    [DriverID(ModelNo.G1314)]
    [DriverID(ModelNo.G1315)]
    [DriverID(ModelNo.G1365)]
    public class PlugIn : IInitEditorPlugIn
    {
        #region Fields

        private BasicDetectorComponent m_DetectorComponent;
        private IChannelDescription m_3DChannel;
        /// <summary>
        /// Candidate grid columns; only those present on the first detector channel reach the page,
        /// in this order.
        /// </summary>
        private static readonly string[] s_PropertiesToShow =
        {
            PropertyName.Wavelength,
            PropertyName.Bandwidth,
            PropertyName.RefWavelength,
            PropertyName.RefBandwidth,
        };

        #endregion // Fields

        #region IInitEditorPlugIn Members

        /// <summary>
        /// Method is used from Torrerix to initialize the EditorPlugin.
        /// </summary>
        /// <param name="plugIn">Pointer to the plug in with which the EditorPlugIn is initialized.</param>
        public void Initialize(IEditorPlugIn plugIn)
        {
            IDeviceModel deviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.UvDetector);
            m_DetectorComponent = new BasicDetectorComponent(deviceModel, true);

            // Must run before the page is built: it fills detector.Channels and sets m_3DChannel,
            // which the next line passes on.
            RegisterSystemComponents(plugIn);

            // m_3DChannel stays null when no 3D channel was found, and ChannelsPage then hides its
            // 3D fields.
            ChannelsPage pageAutoFill = new ChannelsPage(m_DetectorComponent.Detector, m_3DChannel, GetPropertiesToEdit());
            IPage page = deviceModel.CreatePage(pageAutoFill, Resources.PageCaptionChannelsPage, plugIn.Symbol);
            deviceModel.WizardPages.Add(page, WizardPageOrder.Default);

            // The same page object is shown in the wizard and in the editor view.
            deviceModel.EditorDeviceViews.Add(EditorViewOrder.Default).Pages.Add(page);
        }

        #endregion // IInitEditorPlugIn Members

        #region Private Methods

        private void RegisterSystemComponents(IEditorPlugIn plugIn)
        {
            IDetector detector = m_DetectorComponent.Detector;
            ISymbol childChannel = null;

            foreach(var symbol in plugIn.Symbol.ChildrenOfType(SymbolType.Channel))
            {
                // Symbols at or below SilentMissing are skipped entirely and land in no channel
                // list.
                if(symbol.AuditLevel > AuditLevel.SilentMissing)
                {
                    // The detection test comes first, so a channel having both a Wavelength and a
                    // BunchWidth child counts as a detection channel.
                    if(IsDetectionChannel(symbol))
                    {
                        detector.Channels.Add(symbol);
                    }
                    else if(Is3DChannel(symbol))
                    {
                        // If several 3D channels exist, only the last one seen is kept.
                        childChannel = symbol;
                    }
                    else
                    {
                        plugIn.System.DataAcquisition.Channels.Add(symbol);
                    }
                }
            }
            if(childChannel != null)
            {
                // Added after the loop, so the 3D channel follows every detection channel and
                // Channels[0] is a detection channel whenever one exists.
                m_3DChannel = detector.Channels.Add(childChannel);
            }
        }

        private IList<string> GetPropertiesToEdit()
        {
            IList<string> propertiesToEdit = new List<string>();
            // No channels means an empty list, so the grid shows no property columns.
            if(m_DetectorComponent.Detector.Channels.Count == 0)
            {
                return propertiesToEdit;
            }

            // Only the first channel is checked. If it has Wavelength and Bandwidth but no
            // reference children, the result is {Wavelength, Bandwidth}.
            ISymbol channelSymbol = m_DetectorComponent.Detector.Channels[0].Symbol;
            foreach(string symbolPath in s_PropertiesToShow)
            {
                if(channelSymbol.Child(symbolPath) != null)
                {
                    propertiesToEdit.Add(symbolPath);
                }
            }
            return propertiesToEdit;
        }

        private static bool IsDetectionChannel(ISymbol symbol)
        {
            return symbol is IChannel && symbol.Child(PropertyName.Wavelength) != null;
        }

        private static bool Is3DChannel(ISymbol symbol)
        {
            return symbol is IChannel && symbol.Child(PropertyName.ThreeDFieldBunchWidth) != null;
        }

        #endregion // Private Methods
    }
}
