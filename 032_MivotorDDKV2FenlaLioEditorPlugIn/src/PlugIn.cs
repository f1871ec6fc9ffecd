/*
 * Builds the instrument method editor pages for one device symbol. Initialize looks at which child
 * symbols the symbol carries, directly or one level down inside a symbol list, and hands it to a
 * single page builder. Each builder registers a device model with an icon and creates its pages.
 * It adds each page both to an editor view and to the wizard, and most builders then register data
 * acquisition channels. Timetable pages are built only when at least one matching property exists,
 * so an empty grid is never shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;
using Mivotor.DDK.V2.FenlaLio.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.FenlaLio.EditorPlugIn
{
	[DriverID("Mivotor.Calvetix.LC10A")]
	[DriverID("Mivotor.Calvetix.LC2010A")]
	public class PlugIn : IInitEditorPlugIn
	{
		/// <summary>
		/// Detector components created by the UV and RI builders; Initialize replaces the list with
		/// an empty one on each call, so entries from an earlier symbol are not carried over.
		/// </summary>
		private List<BasicDetectorComponent> m_DetectorComponents;

		#region IInitEditorPlugIn Members

		/// <summary>
		/// The checks run in a fixed order and the first match wins, so the order is significant.
		/// An RI detector has both Polarity and Response children (the RI builder reads both), so
		/// Polarity must be tested before Response or the RI detector would get UV pages.
		/// </summary>
		public void Initialize(IEditorPlugIn plugIn)
		{
			m_DetectorComponents = new List<BasicDetectorComponent>();
		
			// HasChildSymbol also finds the name inside a direct child symbol list, not only as a
			// direct child.
			if (plugIn.Symbol.HasChildSymbol("Flow"))
			{
				CreatePumpPages(plugIn);
			}
			else if (plugIn.Symbol.HasChildSymbol("Inject"))
			{
				CreateSamplerPages(plugIn);
			}
			else if (plugIn.Symbol.HasChildSymbol("Polarity"))
			{
				CreateRiDetectorPages(plugIn);
			}
			else if (plugIn.Symbol.HasChildSymbol("Response"))
			{
				CreateUvDetectorPages(plugIn);
			}
			else if (plugIn.Symbol.HasChildSymbol("TempCtrl"))
			{
				CreateColumnOvenPages(plugIn);
			}
			else
			{
				// This runs only for a symbol that matched none of the device checks above. It
				// adds a model and view only when a rotary valve C or D exists.
				CreateMsvTimetablePages(plugIn);
			}
		}

		#endregion

		#region Pump creation code

		/// <summary>
		/// Registers the pump model and adds a pump description to the pump subsystem. It then
		/// builds the general and flow pages and an optional solvent selection timetable, and
		/// finally registers the device's channels.
		/// </summary>
		private void CreatePumpPages(IEditorPlugIn plugIn)
		{
			IDeviceModel model = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.Pump);
			IDevice symbol = plugIn.Symbol as IDevice;

			// The description is created and added to the pump subsystem before the gradient page
			// is built, because that page is constructed with it.
			IPumpDescription description = plugIn.System.PumpSubsystem.CreatePumpDescription(symbol);
			plugIn.System.PumpSubsystem.Pumps.Add(description);

			IPage general = model.CreatePage(new PumpPage(), Resources.GeneralPageCaption, plugIn.Symbol);
			IPage flow = model.CreatePage(new PumpGradientPage(description), Resources.PumpFlowPageCaption, plugIn.Symbol);
			(flow as IPageHelpSupport).TopicId = HelpTopicId.V2_12500100;
			// Each page is added to both the wizard and the editor view, in the same
			// general-then-flow order.
			model.WizardPages.Add(general, WizardPageOrder.Pump);
			model.WizardPages.Add(flow, WizardPageOrder.Pump);

			IEditorDeviceView view = model.EditorDeviceViews.Add(EditorViewOrder.Pump);
			view.Pages.Add(general);
			view.Pages.Add(flow);

			#region Solvent Selection

			// Columns appear in the order they are probed: Solvents, Solvent, SolventA, SolventB,
			// SolventC. A pump with only SolventA and SolventB gets a two-column grid in that
			// order.
			List<TimeGridColumnInfo> columns = new List<TimeGridColumnInfo>();

			IProperty solventC = symbol.Child("Solvents") as IProperty;
			if (solventC != null)
			{
				TimeGridColumnInfo column = new TimeGridColumnInfo();
				column.Property = solventC;
				column.DisplayName = Resources.SymbolName_Solvents;
				columns.Add(column);
			}

			solventC = symbol.Child("Solvent") as IProperty;
			if (solventC != null)
			{
				TimeGridColumnInfo column = new TimeGridColumnInfo();
				column.Property = solventC;
				column.DisplayName = Resources.SymbolName_Solvent;
				columns.Add(column);
			}

			solventC = symbol.Child("SolventA") as IProperty;
			if (solventC != null)
			{
				TimeGridColumnInfo column = new TimeGridColumnInfo();
				column.Property = solventC;
				column.DisplayName = Resources.SymbolName_SolventA;
				columns.Add(column);
			}

			solventC = symbol.Child("SolventB") as IProperty;
			if (solventC != null)
			{
				TimeGridColumnInfo column = new TimeGridColumnInfo();
				column.Property = solventC;
				column.DisplayName = Resources.SymbolName_SolventB;
				columns.Add(column);
			}

			solventC = symbol.Child("SolventC") as IProperty;
			if (solventC != null)
			{
				TimeGridColumnInfo column = new TimeGridColumnInfo();
				column.Property = solventC;
				column.DisplayName = Resources.SymbolName_SolventC;
				columns.Add(column);
			}

			// Prevent usage of timetable where we have no symbols.
			if (columns.Count > 0)
			{
				TimeProgramPage solventSel = new TimeProgramPage(columns);
				IPage solventTp = model.CreatePage(solventSel, Resources.PumpSolventSelCaption, plugIn.Symbol);
				(solventTp as IPageHelpSupport).TopicId = HelpTopicId.V2_16200200;
				view.Pages.Add(solventTp);
				model.WizardPages.Add(solventTp, WizardPageOrder.Pump);
			}
			#endregion

			// Channels are registered with the MediumAndHigh audit level, after all pages exist.
			model.Component.SystemComponent.DataAcquisition.Channels.AddChannelsOfDevice(symbol, AuditLevel.MediumAndHigh);
		}

		#endregion

		#region Sampler creation code

		/// <summary>
		/// Chooses between two page layouts by whether the device has an AirGapVolume child, and
		/// then registers the device's channels.
		/// </summary>
		private void CreateSamplerPages(IEditorPlugIn plugIn)
		{
			IDeviceModel model = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.Sampler);
			IDevice symbol = plugIn.Symbol as IDevice;

			IEditorDeviceView view = model.EditorDeviceViews.Add(EditorViewOrder.Sampler);

			// Samplers with an air gap volume get the SIL30 page setup.
			if (symbol.Child("AirGapVolume") == null)
			{
				// Without AirGapVolume a single generic sampler page is used.
				SamplerPage sampler = new SamplerPage();
				IPage samplerPage = model.CreatePage(sampler, Resources.SamplerPageCaption, plugIn.Symbol);
				view.Pages.Add(samplerPage);
				model.WizardPages.Add(samplerPage, WizardPageOrder.Sampler);
			}
			else
			{
				// With AirGapVolume two pages are added, common and purge, in that order in both
				// the view and the wizard.
				SIL30CommonPage common = new SIL30CommonPage();
				IPage commonPage = model.CreatePage(common, Resources.GeneralPageCaption, plugIn.Symbol);
				view.Pages.Add(commonPage);
				model.WizardPages.Add(commonPage, WizardPageOrder.Sampler);

				SIL30PurgePage purge = new SIL30PurgePage();
				IPage purgePage = model.CreatePage(purge, Resources.SamplerPurgeCaption, plugIn.Symbol);
				view.Pages.Add(purgePage);
				model.WizardPages.Add(purgePage, WizardPageOrder.Sampler);
			}

			model.Component.SystemComponent.DataAcquisition.Channels.AddChannelsOfDevice(symbol, AuditLevel.MediumAndHigh);
		}

		#endregion

		#region Column oven and LC system creation code

		/// <summary>
		/// Builds the column oven page, then a valve timetable when LeftValve or RightValve exists,
		/// then registers the device's channels.
		/// </summary>
		private void CreateColumnOvenPages(IEditorPlugIn plugIn)
		{
			IDeviceModel model = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.ColumnCompartment);
			IDevice symbol = plugIn.Symbol as IDevice;

			#region Column Oven View

			IEditorDeviceView view = model.EditorDeviceViews.Add(EditorViewOrder.Column);
			ColumnOvenPage oven = new ColumnOvenPage();
			IPage columnPage = model.CreatePage(oven, Resources.ColumnOvenPageCaption, plugIn.Symbol);
			view.Pages.Add(columnPage);
			model.WizardPages.Add(columnPage, WizardPageOrder.Column);

			#endregion

			#region MSV

			List<TimeGridColumnInfo> msvColumns = new List<TimeGridColumnInfo>();

			// LeftValve is probed before RightValve, which fixes the grid column order.
			IProperty msvValveA = symbol.Child("LeftValve") as IProperty;
			if (msvValveA != null)
			{
				TimeGridColumnInfo column = new TimeGridColumnInfo();
				column.Property = msvValveA;
				column.DisplayName = Resources.SymbolName_LeftValve;
				msvColumns.Add(column);
			}

			msvValveA = symbol.Child("RightValve") as IProperty;
			if (msvValveA != null)
			{
				TimeGridColumnInfo column = new TimeGridColumnInfo();
				column.Property = msvValveA;
				column.DisplayName = Resources.SymbolName_RightValve;
				msvColumns.Add(column);
			}

			// Prevent usage of timetable where we have no symbols.
			if (msvColumns.Count > 0)
			{
				TimeProgramPage msv = new TimeProgramPage(msvColumns);
				IPage msvTp = model.CreatePage(msv, Resources.ColumnOvenMSVProgCaption, plugIn.Symbol);
				(msvTp as IPageHelpSupport).TopicId = HelpTopicId.V2_16200700;
				view.Pages.Add(msvTp);
				model.WizardPages.Add(msvTp, WizardPageOrder.Column);
			}

			#endregion

			model.Component.SystemComponent.DataAcquisition.Channels.AddChannelsOfDevice(symbol, AuditLevel.MediumAndHigh);
		}

		#endregion

		#region MSV (switching valve) in LC System creation code

		/// <summary>
		/// Unlike the other builders, this one never calls AddChannelsOfDevice, so no channels are
		/// registered for this symbol even when pages are created.
		/// </summary>
		private void CreateMsvTimetablePages(IEditorPlugIn plugIn)
		{
			IDevice symbol = plugIn.Symbol as IDevice;

			#region MSVs

			List<TimeGridColumnInfo> msvColumns = new List<TimeGridColumnInfo>();

			// RotaryValveC is probed before RotaryValveD, which sets the column order.
			IProperty msvValveC = symbol.Child("RotaryValveC") as IProperty;
			if (msvValveC != null)
			{
				TimeGridColumnInfo column = new TimeGridColumnInfo();
				column.Property = msvValveC;
				column.DisplayName = Resources.SymbolName_RotaryValveC;
				msvColumns.Add(column);
			}

			msvValveC = symbol.Child("RotaryValveD") as IProperty;
			if (msvValveC != null)
			{
				TimeGridColumnInfo column = new TimeGridColumnInfo();
				column.Property = msvValveC;
				column.DisplayName = Resources.SymbolName_RotaryValveD;
				msvColumns.Add(column);
			}

			// Prevent usage of timetable where we have no symbols.
			if (msvColumns.Count > 0)
			{
				// The model is created inside the count check, so the LcSystem icon and view
				// appear only together with the timetable.
				IDeviceModel model = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.LcSystem);
				IEditorDeviceView view = model.EditorDeviceViews.Add(EditorViewOrder.MSV);

				TimeProgramPage msv = new TimeProgramPage(msvColumns);
				IPage msvTp = model.CreatePage(msv, Resources.ValveTimeProgPageCaption, plugIn.Symbol);
				(msvTp as IPageHelpSupport).TopicId = HelpTopicId.V2_16200700;
				view.Pages.Add(msvTp);
				// The wizard position reuses the column oven ordering, while the editor view uses
				// its own MSV ordering.
				model.WizardPages.Add(msvTp, WizardPageOrder.Column);
			}

			#endregion
		}

		#endregion

		#region UV Detector creation code

		/// <summary>
		/// Builds a detector component, a channels page with a Wavelength column and a timetable
		/// page. It then sorts the symbol's numeric properties into detector channels or plain
		/// system channels.
		/// </summary>
		private void CreateUvDetectorPages(IEditorPlugIn plugIn)
		{
			IDeviceModel model = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.UvDetector);

			// The component is kept in the field list, and its Detector is shared by both pages
			// and by the channel loop below.
			BasicDetectorComponent dac = new BasicDetectorComponent(model, true);

			m_DetectorComponents.Add(dac);

			IEditorDeviceView view = model.EditorDeviceViews.Add(EditorViewOrder.DetectorSpecific);
			List<ChannelGridColumnInfo> wavelengthRow = new List<ChannelGridColumnInfo>();
			wavelengthRow.Add(new ChannelGridColumnInfo(
				"Wavelength", Resources.SymbolName_Wavelength, true));
			ChannelsPage page = new ChannelsPage(dac.Detector, wavelengthRow);
			IPage channelsPage = model.CreatePage(page, Resources.DetectorPageCaption, plugIn.Symbol);
			view.Pages.Add(channelsPage);
			model.WizardPages.Add(channelsPage, WizardPageOrder.DetectorSpecific);

			// The timetable page receives the same wavelength column list and the channels page
			// instance, so both pages work on one column definition.
			DetectorTtablePage timetablePage = new DetectorTtablePage(dac.Detector, wavelengthRow, page);
			IPage timetable = model.CreatePage(timetablePage, Resources.DetectorTimetablePageCaption, plugIn.Symbol);
			view.Pages.Add(timetable);
			model.WizardPages.Add(timetable, WizardPageOrder.DetectorSpecific);

			// Only the first detector channel added starts activated. With children Ch1 and Ch2
			// (both with Wavelength) and Pressure (without), all at MediumAndHigh: Ch1 is
			// activated, Ch2 is added inactive, and Pressure goes to system data acquisition.
			bool isFirst = true;
			foreach (ISymbol wave in plugIn.Symbol.ChildrenOfType(
				SymbolType.NumericProperty))
			{
				// Properties below the MediumAndHigh audit level are skipped entirely, whichever
				// branch would apply.
				if (wave.AuditLevel >= AuditLevel.MediumAndHigh)
				{
					if (wave.HasChildSymbol("Wavelength"))
					{
						dac.Detector.Channels.Add(wave).InitiallyActivated = isFirst;
						isFirst = false;
					}
					else
					{
						plugIn.System.DataAcquisition.Channels.Add(wave);
					}
				}
			}
		}

		#endregion

		#region RI Detector creation code

		/// <summary>
		/// Follows the same steps as the UV builder, with an RI channels page and a timetable
		/// driven by the Response and Polarity properties.
		/// </summary>
		private void CreateRiDetectorPages(IEditorPlugIn plugIn)
		{
			IDeviceModel model = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.RiDetector);
			
			BasicDetectorComponent dac = new BasicDetectorComponent(model, true);

			m_DetectorComponents.Add(dac);

			// The view and both wizard additions use the same offset from DetectorSpecific, so the
			// wizard order matches the view order.
			IEditorDeviceView view = model.EditorDeviceViews.Add(EditorViewOrder.DetectorSpecific + 16);
			// The column list passed to the RI channels page starts empty and nothing is added to
			// it here.
			List<ChannelGridColumnInfo> riRow = new List<ChannelGridColumnInfo>();
			RiChannelsPage page = new RiChannelsPage(dac.Detector, riRow);
			IPage channelsPage = model.CreatePage(page, Resources.DetectorPageCaption, plugIn.Symbol);
			view.Pages.Add(channelsPage);
			model.WizardPages.Add(channelsPage, WizardPageOrder.DetectorSpecific + 16);

			// Response is listed before Polarity, which is the order handed to the RI timetable
			// page.
			List<IProperty> props = new List<IProperty>();
			props.Add(plugIn.Symbol.Child("Response") as IProperty);
			props.Add(plugIn.Symbol.Child("Polarity") as IProperty);

			RiDetectorTtablePage timetablePage = new RiDetectorTtablePage(dac.Detector, props);

			IPage timetable = model.CreatePage(timetablePage, Resources.DetectorTimetablePageCaption, plugIn.Symbol);
			view.Pages.Add(timetable);
			model.WizardPages.Add(timetable, WizardPageOrder.DetectorSpecific + 16);

			// A numeric property counts as a detector channel only when it has a numeric Signal
			// child whose default unit equals the micro-RIU resource string. Any other property at
			// or above MediumAndHigh becomes a system channel. The first detector channel found
			// starts activated.
			bool isFirst = true;
			foreach (ISymbol sig in plugIn.Symbol.ChildrenOfType(SymbolType.NumericProperty))
			{
				if (sig.AuditLevel >= AuditLevel.MediumAndHigh)
				{
					INumericProperty prop = sig.Child("Signal") as INumericProperty;
					if ((prop != null) && (prop.DataType.DefaultUnit == Resources.Unit_MicroRIU))
					{
						dac.Detector.Channels.Add(sig).InitiallyActivated = isFirst;
						isFirst = false;
					}
					else
					{
						plugIn.System.DataAcquisition.Channels.Add(sig);
					}
				}
			}
		}
		#endregion
	}

	#region Extension methods on ISymbol

	/// <summary>
	/// Holds the name lookup that Initialize uses to choose a device type.
	/// </summary>
	internal static class ExtensionMethodsForISymbol
	{
		/// <summary>
		/// Determines whether this plug-in symbol or any of its children symbols has a direct child symbol
		/// with a certain name.
		/// </summary>
		/// <param name="symbol">
		/// This extension method may only be called on a symbol handed to an initialize instance method of
		/// this driver (e.g. the IPlugInBase object provided by an IEditorPlugIn interface).
		/// </param>
		public static bool HasChildSymbol(this ISymbol symbol, string childSymbolName)
		{
			// Calling an extension method on null does not throw by itself, so the null case is
			// rejected explicitly before Child is called.
			if (symbol == null)
			{
				throw new NullReferenceException();
			}

			if (symbol.Child(childSymbolName) != null)
			{
				return true;
			}

			// The search goes only one level deep, into direct children of type SymbolList. A
			// symbol whose list child holds Flow matches, but a Flow nested inside a list within
			// that list does not.
			foreach (ISymbol childSymbol in symbol.ChildrenOfType(SymbolType.SymbolList))
			{
				if (childSymbol.Child(childSymbolName) != null)
				{
					return true;
				}
			}

			return false;
		}
	}

	#endregion

}
