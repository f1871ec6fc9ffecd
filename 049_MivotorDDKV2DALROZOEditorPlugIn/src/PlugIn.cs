using System.Globalization;

#region Using Directives

using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;

#endregion

namespace Mivotor.DDK.V2.DALROZO.EditorPlugIn
{
	#region PlugIn

	/// <summary>
	/// This class is an implementation of the interface <b>IInitEditorPlugIn</b>.
	/// </summary>
	/// <remarks>
	/// The purpose of this class is to create
	/// any pages that are to be included in the Method Wizard.  These pages will
	/// allow the user to input data that can then be used to create the commands
	/// to be executed while the system is running.
	/// </remarks>
	[DriverID("Mivotor.DALROZO")]
	public class PlugIn : IInitEditorPlugIn
	{
		#region Class Data Members

		private IDeviceModel m_DeviceModel;
		private IPage		 m_SetupPage;

		#endregion

		#region IInitEditorPlugIn Members

		public void Initialize(IEditorPlugIn plugIn)
		{
			// Registers a device model under this plug-in's symbol; the setup page and views below
			// hang off it.
			m_DeviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, Properties.Resources.DALROZOIcon);
			// Built before the next line so it still holds the device name the model started with;
			// after that, DeviceName becomes the resource header.
			string deviceType = string.Format(CultureInfo.CurrentCulture, "{0}: {1}", Properties.Resources.DeviceDisplayType, m_DeviceModel.DeviceName);
			m_DeviceModel.DeviceName = Properties.Resources.DeviceHeader;
			m_DeviceModel.DeviceType = deviceType;

			// add external valve selection page
			m_SetupPage = m_DeviceModel.CreatePage(new SystemSetup(), Properties.Resources.ValveSelectionPage, plugIn.Symbol);

			// set model wizard order
			m_DeviceModel.WizardPages.Add(m_SetupPage, WizardPageOrder.BeforeUserDefined - 20);

			// set model device type view order
			m_DeviceModel.EditorDeviceViews.Add(EditorViewOrder.AfterUserDefined - 20).Pages.Add(m_SetupPage);
		}

		#endregion
	}

	#endregion
}
