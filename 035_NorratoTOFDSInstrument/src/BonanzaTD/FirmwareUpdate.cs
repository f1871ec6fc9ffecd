/*
 * Shows one row per controlled instrument, comparing the firmware revision and build time the
 * device reports against those read from a chosen .h86 file, and flashes a chosen file to one
 * device at a time. The constructor parses each device's reported firmware string and calls
 * AddInstrument, which creates the row's controls with the row index as a name suffix and stores
 * an InstrFWData at the same index of arrInstrs. Picking a file runs ExtractRevision and
 * CompareRevisions to set the row's status mark and enable its Update button. Update stores the
 * row index in progressPanel.Tag and hands OnFlashFirmware to the panel. Progress arrives through
 * OnEquipmentUpdateEvent, and failure through OnFirmwareEvent or an exception.
 * OnFlashFirmwareComplete then runs UpdateComplete or UpdateFailed on the form's thread, and after
 * either result closing the form exits the application.
 */
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.UserInterface.UserControls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
   /// <summary>
   /// Every per-row lookup in this class goes through a control name plus row index, such as
   /// "lblStatus2" or "btnUpdate2", so the suffix, the arrInstrs position and the progressPanel.Tag
   /// value must all refer to the same row.
   /// </summary>
   public class FirmwareUpdate : Form
   {
      /* Dialog for updating the firmware of the controlled instruments.
       */

      /// <summary>
      /// A class to manage the data belonging to one to-be-updated instrument
      /// </summary>
      public class InstrFWData
      {
         public string sName;             /* Physical - name in the connection group */
         public string sTranslatedName;   /* Localized text for user */
         public string Revision;          /* Firmware revision number from the device */
         public string sInstrumentName;   /* Instrument name reported by the device */
         public DateTime dDate;           /* Firmware creation date from the device */
         public string sFile;             /* File path of a firmware file loaded for update */
         public string sFileRev;          /* Firmware revision of the update file */
         public DateTime dFileDate;       /* Firmware creation date of the update file */
      }

      /// <summary>
      /// The message translation indices
      /// </summary>
      enum MsgIds
      {
         /// <summary>
         /// Values count up from 0 in declaration order, so inserting a member renumbers every
         /// later one.
         /// </summary>
         QueryEarlierVersion = 0,
         QuerySameVersion,
         QueryLaterVersion,
         FailureConsequenceCaption,
         FailureConsequenceWarning,
         FlashCompleteCaption,
         FlashCompleteMessage,
         Update,
         FileDialogTitle,
         FirmwareFilter,
         FirmwareFailedCaption,
         FirmwareFailedMessage
      }

      /// <summary>
      /// The month abbreviations, hex encoded as found in the firmware files
      /// </summary>
      private static string s_Months = "4A616E20466562204D617220417072204D6179204A756E204A756C2041756720536570204F6374204E6F762044656320";

      /// <summary>
      /// The firmware update status font
      /// </summary>
      private static Font s_StatusFont = new Font("Wingdings", 15.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(2)));

      /// <summary>
      /// Number of firmware updates performed
      /// </summary>
      private int nUpdates;

      /// <summary>
      /// Thread access event
      /// </summary>
      private AutoResetEvent m_mreAllowThread;

      /// <summary>
      /// An instance of the current BonanzaConfiguration 
      /// </summary>
      private BonanzaConfiguration m_currentConfig;

      /// <summary>
      /// The method engine component
      /// </summary>
      private IMethodEngineWrapper m_methodEngine;

      /// <summary>
      /// Flag for when an update has been completed OK
      /// </summary>
      private bool m_bUpdateCompleted;

      /// <summary>
      /// Flag for when a firmware update has failed
      /// </summary>
      private bool m_UpdateFailed;

      /// <summary>
      /// An instance of the program options
      /// </summary>
      private Options m_options;

      /// <summary>
      /// These are the fixed controls built by InitializeComponent; the per-row labels and buttons
      /// are created at run time in AddInstrument and reached only through Controls by name.
      /// </summary>
      private Button buttonCancel;
      private ToolTip toolTips;
      private IContainer components;
      private Label labelInstrumentHeader;
      private Label labelFWRevHeader;
      private Label labelFWDateHeader;
      private Label labelFWFileHeader;
      private Label labelFileRevHeader;
      private Label labelFileDateHeader;
      private Label lblUpdateComplete;
      /// <summary>
      /// Docked to fill the form and hidden until a flash starts; its Tag carries the index of the
      /// row being flashed from OnUpdateClick to the handlers that follow.
      /// </summary>
      private ProgressPanel progressPanel;

      /// <summary>
      /// Flag for when an update has been completed OK
      /// </summary>
      public bool UpdateCompleted
      {
         get
         {
            return m_bUpdateCompleted;
         }
      }

      /// <summary>
      /// A list of data for available instruments to update the firmware of
      /// </summary>
      public List<InstrFWData> arrInstrs;

      /// <summary>
      /// A list of data for available instruments to update the firmware of
      /// </summary>
      public List<InstrFWData> Instruments
      { 
         get
         {
            // Returns the live list held by the form, in the same order as the row indices used in
            // control names.
            return arrInstrs;
         }
      }
 
      /// <summary>
      /// Constructor
      /// </summary>
      public FirmwareUpdate(string _base, IMethodEngineWrapper _meng, String _config)
      {
         Dictionary<string, object> oldvalues;
         oldvalues = null;
         string[] deviceList;
         // These locals are reused for every device in the loop below, which is why the date and
         // time parts are reset at the top of each pass.
         string sFw=null, sDate=null, sTime=null, dataString;
         DateTime dFwTime = new DateTime();
         int nLen;
         string instrumentName=null;
         // Set only after every row has been added; the finally block uses it to tell success from
         // an exception part way through.
         bool instrCreated = false;
         
         try
         {
            m_bUpdateCompleted = false;
            m_options = Options.GetOptions(_base);
            nUpdates = 0;
            arrInstrs = new List<InstrFWData>();
            m_mreAllowThread = new AutoResetEvent(true);

            InitializeComponent();
            // Runs after InitializeComponent so the designer controls exist when they are
            // localized.
            Localization.Localize(this, toolTips);

            // m_currentConfig supplies the per-device default firmware file names and the device
            // name translations used for every row.
            m_currentConfig = new BonanzaConfiguration(_base, null, m_options.CreateLocalConfig(_config, ref oldvalues));
            m_methodEngine  = _meng;

            /* Hook onto the equipment update and firmware events
             */
            if ((null != m_methodEngine) && (true == m_methodEngine.ConnectionComplete))
            {
               // The handlers are attached only when an engine exists and reports its connection
               // complete; otherwise flash progress and flash results never reach this form.
               m_methodEngine.EquipmentUpdate += new MethodEngineEventHandler(OnEquipmentUpdateEvent);
               m_methodEngine.TransmitEquipmentStatus();
               m_methodEngine.FirmwareUpdateEvent += new FirmwareEventHandler(OnFirmwareEvent);
            }

            /* Pick up closures so we can close the software
             */
            Closing += new CancelEventHandler(OnFormClosing);

            /* Find the controlled instruments
             */
            deviceList = m_options.ControlledDevices.ToArray();

            /* Write the parameters to the dialog
             */
            foreach (string instr in deviceList)
            {
               // Clearing both parts per device means a string without a build date leaves sDate
               // empty instead of carrying over the previous device's date.
               sTime = string.Empty;
               sDate = sTime;
               sFw = m_options.GetFirmwareRev(instr);
               instrumentName = m_options.GetInstrumentNameRev(instr);
               
               Tracer.InfoFormat("Dev: {0} Name: {2} Firm: {1}", instr, sFw, instrumentName);

               // The 12 added skips the marker ",build date ". For "1.2.3,build date Nov 15
               // 2019,time 10:20:30" this leaves sFw "1.2.3" and sDate "Nov 15 2019,time
               // 10:20:30".
               nLen = sFw.IndexOf(",build date ", StringComparison.InvariantCultureIgnoreCase);
               if (0 <= nLen)
               {
                  sDate = sFw.Substring(nLen + 12);
                  sFw = sFw.Substring(0, nLen);
               }
               else
               {
                  nLen = sFw.IndexOf(", build date ", StringComparison.InvariantCultureIgnoreCase);
                  if (0 <= nLen)
                  {
                     sDate = sFw.Substring(nLen + 12);
                     sFw = sFw.Substring(0, nLen);
                  }
               }

               // The 6 added skips ",time ", so the example above ends with sDate "Nov 15 2019"
               // and sTime "10:20:30".
               nLen = sDate.IndexOf(",time ", StringComparison.InvariantCultureIgnoreCase);
               if (0 <= nLen)
               {
                  sTime = sDate.Substring(nLen + 6);
                  sDate = sDate.Substring(0, nLen);
               }
               else
               {
                  nLen = sDate.IndexOf(", time ", StringComparison.InvariantCultureIgnoreCase);
                  if (0 <= nLen)
                  {
                     sTime = sDate.Substring(nLen + 6);
                     sDate = sDate.Substring(0, nLen);
                  }
               }
               
               // Any further comma-separated field in the revision part is dropped, so
               // "1.2.3,extra" becomes "1.2.3".
               nLen = sFw.IndexOf(',');
               if (0 <= nLen)
               {
                  sFw = sFw.Substring(0, nLen);
               }
               // When the text does not parse, TryParse sets dFwTime to DateTime.MinValue, which
               // is then shown as the row's firmware date and compares earlier than any file date
               // in CompareRevisions.
               DateTime.TryParse(sDate + " " + sTime, out dFwTime);

               // Default firmware file for the device
               if (m_currentConfig.Firmware.ContainsKey(instr))
               {
                  // The configured file name is taken relative to the application assembly folder;
                  // AddInstrument loads it only if that file exists.
                  dataString = Path.Combine(m_options.AppAssemblyPath, m_currentConfig.Firmware[instr]);
               }
               else
               {
                  dataString = string.Empty;
               }
               AddInstrument(instr, instrumentName, sFw, dFwTime, dataString);
            }   
            instrCreated = true;
         }
         finally
         {
            // On any exception the partly built form is disposed before the exception continues to
            // the caller.
            if(!instrCreated) base.Dispose(true);
         }
      }

      /// <summary>
      /// Determine if any of the instruments is not on the matching firmware
      /// </summary>
      public bool FirmwareNotMatching()
      {
         string sStatus = null;
         bool bMismatches = false;
         // Reads the status labels, not arrInstrs, so a row counts only when Status last gave it
         // code 1; rows showing "?" because no file or no file date is known are not mismatches.
         for (int index = 0; index < arrInstrs.Count; index++)
         {
            sStatus = Controls["lblStatus" + index].Text;
            if (sStatus == "û")
            {
               bMismatches = true;
               break;
            }
         }
         return bMismatches;
      }

      public bool SimulatedInstrument(string sInstrument)
      {
         bool bSimulatedInstrument = false;
         // Matches the physical name exactly and looks for "SimFW" case-sensitively in the
         // reported revision; after a successful flash Revision holds the file revision, so the
         // answer can change then.
         for (int index = 0; index < arrInstrs.Count; index++)
         {
            if ((arrInstrs[index].sName == sInstrument) && (arrInstrs[index].Revision.Contains("SimFW")))
            {
               bSimulatedInstrument = true;
               break;
            }
         }
         return bSimulatedInstrument;
      }

      /// <summary>
      /// Close down in an orderly way
      /// </summary>
      private void OnFormClosing(object _sender, CancelEventArgs _e)
      {
         Exception Closex = null;
         Tracer.FunctionPrologue();
         try
         {
            if (null != m_methodEngine)
            {
               // Removing a new delegate for the same method and target detaches the handler added
               // in the constructor; if it was never attached, removal does nothing.
               m_methodEngine.EquipmentUpdate   -= new MethodEngineEventHandler(OnEquipmentUpdateEvent);
               m_methodEngine.FirmwareUpdateEvent -= new FirmwareEventHandler(OnFirmwareEvent);
            }
            Visible = false;
            // Both UpdateComplete and UpdateFailed set this flag, so closing the dialog after any
            // finished flash attempt exits the whole application.
            if (m_bUpdateCompleted)
            {
               Application.Exit();
            }
         }
         catch(Exception Exx)
         {
            Closex = Exx;
            Tracer.Exception(Closex);
         }
         Tracer.FunctionEpilogue();
      }


      /// <summary>
      /// Event handler for updates from the method engine
      /// </summary>
      private void OnEquipmentUpdateEvent(object _sender, String _cmd, string _data)
      {
         int nIndex, nProgress;
         string sStep, sData=null;
         Exception Equpx =null;
         Tracer.FunctionPrologue();
         try
         {
            /* Extract the flashing progress percentage of the device being updated
             */
            if ((0 == String.Compare(_cmd, "set", true)) &&
                 (null != progressPanel.Tag) &&
                 (typeof(int).IsInstanceOfType(progressPanel.Tag)))
            {
               // Tag holds a row index only once OnUpdateClick has started a flash; before that
               // the is-int check rejects every update.
               nIndex = (int)progressPanel.Tag;
               sStep = arrInstrs[nIndex].sName + "..DeviceState=Flashing ";
               // For a row named "Dev1" the data must contain "Dev1..DeviceState=Flashing 42%";
               // the text between the marker and "%" (here "42") is parsed. Without a "%" the
               // whole remainder must parse, otherwise the progress is left unchanged.
               nIndex = _data.IndexOf(sStep, StringComparison.InvariantCultureIgnoreCase);
               if (0 <= nIndex)
               {
                  sData = _data.Substring(nIndex + sStep.Length);
                  nIndex = sData.IndexOf("%");
                  if (0 <= nIndex)
                  {
                     sData = sData.Substring(0, nIndex);
                  }
                  if (Int32.TryParse(sData, out nProgress))
                  {
                     UpdateProgress(nProgress);
                  } 
               }
               
            }
         }
         catch (Exception Equx)
         {
            Equpx = Equx;
            Tracer.Exception(Equpx);
         }
         Tracer.FunctionEpilogue();
      }


      /// <summary>
      /// Helper to update progress
      /// </summary>
      private delegate void UpdateProgressInvoker(int _progress);
      private void UpdateProgress(int _progress)
      {
         // When called from another thread the method re-enters itself through Invoke, which waits
         // until the UI thread has set ProgressValue.
         if (true == progressPanel.InvokeRequired)
         {
            progressPanel.Invoke(new UpdateProgressInvoker(UpdateProgress), new object[] { _progress });
         }
         else
         {
            progressPanel.ProgressValue = _progress;
         }
      }

      /// <summary>
      /// The Update button has been pressed for a device... start the update process
      /// </summary>
      private void OnUpdateClick(object _sender, EventArgs _e)
      {
         Exception Upx = null;
         Tracer.FunctionPrologue();
         try
         {

            string btnName = ((Button)_sender).Name;
            int nIndex;

            // "btnUpdate" is 9 characters, so Substring(9) of "btnUpdate2" gives row 2; a button
            // name without a numeric suffix is ignored.
            if (Int32.TryParse(btnName.Substring(9), out nIndex))
            {
               // The translated device name is passed into the warning text; the flash starts only
               // if the user answers Yes.
               string sPhysical = m_currentConfig.localize.translate("device", arrInstrs[nIndex].sName, arrInstrs[nIndex].sName); 
               if (DialogResult.Yes == Localization.LocalizeMsgBox(this, MsgIds.FailureConsequenceCaption, MsgIds.FailureConsequenceWarning,
                                                                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, sPhysical))
               {
                  /* Remove the click handlers from the update button and the file name field and start the
                  * firmware update. Only permit persistant updates if the destructive behaviour has been acknowledged.
                  */
                  Controls["btnUpdate" + nIndex].Enabled = false;
                  // The row's button and file label stay locked while the flash runs so its file
                  // cannot change underneath it; UpdateFailed restores both on failure.
                  Controls["lblFWFile" + nIndex].DoubleClick -= OnFileNameClick;
                  Preferences.DisableOfflineCheck = true;

                  progressPanel.Normal = false;
                  // Tag must be set before ShowProgress, because OnFlashFirmware,
                  // OnEquipmentUpdateEvent, UpdateComplete and UpdateFailed all read the row back
                  // from it.
                  progressPanel.Tag = nIndex;

                  progressPanel.Text = "Updating firmware...";
                  // The panel receives OnFlashFirmware as its work and OnFlashFirmwareComplete as
                  // its completion callback; the 0 to 100 range matches the percentage parsed from
                  // equipment updates.
                  progressPanel.InvokeMethod = new MethodInvoker(this.OnFlashFirmware);
                  progressPanel.ProgressValue = 0;
                  progressPanel.ProgressMax = 100;
                  progressPanel.DoComplete = OnFlashFirmwareComplete;
                  progressPanel.ShowProgress();
               }
            }

         }
         catch (Exception Upxx)
         {
            Upx = Upxx;
            Tracer.Exception(Upx);
         }
         Tracer.FunctionEpilogue();
      }

      private void OnFlashFirmware()
      {
         Exception FlashFWx = null;
         Tracer.FunctionPrologue();
         try
         {
         
            // The row is taken from progressPanel.Tag, set in OnUpdateClick. An exception is logged
            // and marks the flash as failed for the completion handler.
            int nIndex = (int)progressPanel.Tag;

            // The Update button is enabled only for rows with a loaded file, so sFile holds a path
            // here.
            m_methodEngine.FlashFirmware(arrInstrs[nIndex].sName, arrInstrs[nIndex].sFile);
         }
         catch(Exception FlashFWxx)
         {
            FlashFWx = FlashFWxx;
            Tracer.Exception(FlashFWx);
            m_UpdateFailed = true;
         }
         Tracer.FunctionEpilogue();
      }

      private void FirmwareUpgrade()
      {
      }



      /// <summary>
      /// Event handler for the end notification of the firmware update
      /// </summary>
      private void OnFirmwareEvent(object _sender, FirmwareEventArgs _e)
      {
         Tracer.InfoFormat("Command {0}, Data {1}", _e.Command, _e.Data);
         // A Data value of "0" (case-insensitive) marks failure, and any other value clears the
         // flag, overwriting a failure already set by an exception in OnFlashFirmware.
         m_UpdateFailed = (0 == String.Compare(_e.Data, "0", true) ? true : false);
      }

      /// <summary>
      /// Event handler post firmware update processing
      /// </summary>
      private void OnFlashFirmwareComplete()
      {
         Exception FlashFWx = null;
         Tracer.FunctionPrologue();
         try
         {

            // Counts every completed attempt, whether it succeeded or failed.
            nUpdates++;

            // Invoke runs the chosen result handler on the form's thread and waits for it, since
            // both handlers change controls.
            if (m_UpdateFailed)
            {
               Invoke(new MethodInvoker(UpdateFailed));
            }
            else
            {
               Invoke(new MethodInvoker(UpdateComplete));
            }
         }
         catch(Exception FlashFWxx)
         {
            FlashFWx = FlashFWxx;
            Tracer.Exception(FlashFWx);
         }
         Tracer.FunctionEpilogue();
      }

      private void UpdateComplete()
      {
         int nIndex;
         Exception UpdatexCo = null;
         Tracer.FunctionPrologue();
         try
         {
            nIndex = (int)progressPanel.Tag;
            // Besides showing the completion label, this flag makes OnFormClosing exit the
            // application and is what UpdateCompleted reports.
            m_bUpdateCompleted = true;
            lblUpdateComplete.Visible = true;

            // The row now shows the flashed file's revision and date as the device's own, and
            // SimulatedInstrument sees the new revision.
            arrInstrs[nIndex].Revision = arrInstrs[nIndex].sFileRev;
            arrInstrs[nIndex].dDate = arrInstrs[nIndex].dFileDate;

            Controls["lblFWRev" + nIndex].Text = arrInstrs[nIndex].Revision;
            Controls["lblFWDate" + nIndex].Text = arrInstrs[nIndex].dDate.ToShortDateString() + " " + 
               arrInstrs[nIndex].dDate.ToShortTimeString();

            Status(nIndex, 2);
            // Every row's Update button is disabled, found by the "btnUpdate" name prefix;
            // choosing a new file in another row re-enables that row through OnFileNameClick.
            foreach(Control ctrlBtn in Controls)
            {
               if (ctrlBtn.Name.StartsWith("btnUpdate", StringComparison.InvariantCultureIgnoreCase))
               {
                  ctrlBtn.Enabled = false;
               }     
            }
            Localization.LocalizeMsgBox(this, MsgIds.FlashCompleteCaption, MsgIds.FlashCompleteMessage);
         }
         catch(Exception UpdateC)
         {
            UpdatexCo = UpdateC;
            Tracer.Exception(UpdatexCo);
         }
         Tracer.FunctionEpilogue();
      }

      private void UpdateFailed()
      {
         int nIndex;
         Exception UpdateFailedx = null;
         Tracer.FunctionPrologue();
         try
         {

            nIndex = (int)progressPanel.Tag;
            // Set here too, so UpdateCompleted reports true and closing the form exits the
            // application after a failure just as after a success.
            m_bUpdateCompleted = true;
            lblUpdateComplete.Visible = false;

            // Undoes the lock from OnUpdateClick so the row can be retried or given another file,
            // then marks it mismatched.
            Controls["btnUpdate" + nIndex].Enabled = true;
            Controls["lblFWFile" + nIndex].DoubleClick += OnFileNameClick;

            Status(nIndex, 1);
            Localization.LocalizeMsgBox(this, MsgIds.FirmwareFailedCaption, MsgIds.FirmwareFailedMessage);
         }
         catch(Exception UpdateFailedxx)
         {
            UpdateFailedx = UpdateFailedxx;
            Tracer.Exception(UpdateFailedx);
         }
         Tracer.FunctionEpilogue();
      }


      /// <summary>
      /// Let the user select a firmware file for an instrument and show its revision details
      /// </summary>
      private void OnFileNameClick(object _sender, EventArgs _e)
      {
         int nIndex, nStat;
         OpenFileDialog dlgFile=null;
         string sDate = null, sTime=null;
         Exception Filex = null;
         Tracer.FunctionPrologue();
         try
         {

            string btnName = ((Label)_sender).Name;

            // "lblFWFile" is also 9 characters, so the same suffix parse yields the row index of
            // the double-clicked label.
            if (Int32.TryParse(btnName.Substring(9), out nIndex))
            {
               dlgFile = new OpenFileDialog();
               dlgFile.DefaultExt = "H86";
               dlgFile.Filter = Localization.LocalizeString(MsgIds.FirmwareFilter, "*.h86") + "|*.h86";
               dlgFile.Title = Localization.LocalizeString(MsgIds.FileDialogTitle, arrInstrs[nIndex].sName);

               // Cancel, an empty name or a file that no longer exists leave the row unchanged.
               if ((DialogResult.OK == dlgFile.ShowDialog(this)) &&
                     (!String.IsNullOrEmpty(dlgFile.FileName)) && (File.Exists(dlgFile.FileName)))
               {
                  arrInstrs[nIndex].sFile = dlgFile.FileName;
                  arrInstrs[nIndex].sFileRev = ExtractRevision(dlgFile.FileName, out sDate, out sTime);
                  // Both a date and a time must be found in the file; otherwise dFileDate is
                  // MinValue, the date shows "Unknown", the status becomes "?" and Update is
                  // disabled, so an undated file cannot be flashed from this path.
                  if ((String.IsNullOrEmpty(sDate)) || (String.IsNullOrEmpty(sTime)))
                  {
                     arrInstrs[nIndex].dFileDate = DateTime.MinValue;
                  }
                  else if (!DateTime.TryParse(sDate + " " + sTime, out arrInstrs[nIndex].dFileDate))
                  {
                     arrInstrs[nIndex].dFileDate = DateTime.MinValue;
                  }
                  Controls["lblFWFile" + nIndex].Text = SetEllipsis(Controls["lblFWFile" + nIndex], arrInstrs[nIndex].sFile);
                  toolTips.SetToolTip(Controls["lblFWFile" + nIndex], arrInstrs[nIndex].sFile);
                  Controls["lblFWFileRev" + nIndex].Text = arrInstrs[nIndex].sFileRev;
                  if ((String.IsNullOrEmpty(sDate)) || (String.IsNullOrEmpty(sTime)))
                  {
                     Controls["lblFWFileDate" + nIndex].Text = ("Unknown");
                     Status(nIndex, 0);
                     Controls["btnUpdate" + nIndex].Enabled = false;
                  }
                  else
                  {
                     Controls["lblFWFileDate" + nIndex].Text = arrInstrs[nIndex].dFileDate.ToShortDateString() + " " +
                        arrInstrs[nIndex].dFileDate.ToShortTimeString();

                     // A negative result means the device is older than the file and shows a
                     // mismatch; equal or newer shows a match, and in both cases Update is
                     // enabled.
                     nStat = CompareRevisions(arrInstrs[nIndex].Revision, arrInstrs[nIndex].dDate,
                        arrInstrs[nIndex].sFileRev, arrInstrs[nIndex].dFileDate);
                     Status(nIndex, ((nStat < 0) ? 1 : 2));
                     Controls["btnUpdate" + nIndex].Enabled = true;
                  }
               }
            }

         }
         catch (Exception Filexx)
         {
            Filex = Filexx;
            Tracer.Exception(Filex);
         }
         Tracer.FunctionEpilogue();
      }


      /// <summary>
      /// Set the ellipsis into a long field
      /// </summary>
      private string SetEllipsis(Control _ctrl, String _str)
      {
         Graphics grfx = null;
         int iWidth, iSpace, iDiv;
         String sOut, sDrv, sPath;

         sOut = _str;
         // A 4-pixel margin is kept inside the label; text that already fits is returned
         // unchanged.
         iSpace = 4;
         grfx = null;

         try
         {
            iWidth = _ctrl.Width;

            // The Graphics object is created only for measuring and is disposed in the finally
            // block even if a measurement throws.
            grfx = _ctrl.CreateGraphics();
            SizeF sfLen = grfx.MeasureString(_str, _ctrl.Font);

            if (sfLen.Width + iSpace > iWidth)
            {
               sDrv = String.Empty;
               sPath = _str;
               // The path splits at its last backslash into the folder (sDrv) and the file name
               // with its leading backslash (sPath). The folder is cut from its end one character
               // at a time until folder + "..." + name fits, so "C:\Firmware\Release\dev.h86" can
               // become "C:\Firm...\dev.h86".
               iDiv = _str.LastIndexOf('\\');
               if (0 <= iDiv)
               {
                  sDrv = _str.Substring(0, iDiv);
                  sPath = _str.Substring(iDiv);
                  while (!String.IsNullOrEmpty(sDrv))
                  {
                     SizeF sfMxt = grfx.MeasureString(sDrv + "..." + sPath, _ctrl.Font);
                     if (sfMxt.Width + iSpace <= iWidth)
                     {
                        break;
                     }
                     sDrv = sDrv.Substring(0, sDrv.Length - 1);
                  }
                  SizeF sfMan = grfx.MeasureString(sDrv + "..." + sPath, _ctrl.Font);
                  // If even an empty folder did not fit, sDrv is now empty and the dots go in
                  // front of the file name instead.
                  if (sfMan.Width + iSpace <= iWidth)
                  {
                     sDrv = sDrv + "...";
                  }
                  else
                  {
                     sPath = "..." + sPath;
                  }
               }
               // With no backslash, or once the folder has been dropped, the remaining text is cut
               // from its end until it plus "..." fits; if nothing fits, the result is just "..."
               // or, failing that, empty.
               if (String.IsNullOrEmpty(sDrv))
               {
                  while (!String.IsNullOrEmpty(sPath))
                  {
                     SizeF sfNxt = grfx.MeasureString(sPath + "...", _ctrl.Font);
                     if (sfNxt.Width + iSpace <= iWidth)
                     {
                        break;
                     }
                     sPath = sPath.Substring(0, sPath.Length - 1);
                  }
                  SizeF sfMao = grfx.MeasureString(sPath + "...", _ctrl.Font);
                  if (sfMao.Width + iSpace <= iWidth)
                  {
                     sPath = sPath + "...";
                  }
               }
               sOut = sDrv + sPath;
            }
         }
         finally
         {
            if (null != grfx)
            {
               grfx.Dispose();
            }
         }
         return sOut;
      }


      /// <summary>
      /// Add an instrument
      /// </summary>
      private void AddInstrument(string _instr, string _instrumentName, string _rev, DateTime _date, string _file)
      {

         int nIndex, nTop;
         Label lblStatus = null;
         Label lblInstrument;
         Label lblFWRev;
         Label lblFWDate;
         Label lblFWFile;
         Label lblFWFileRev;
         Label lblFWFileDate;
         Button btnUpdate;
         InstrFWData instr = null;
         string sDate = null, sTime = null;

         lblInstrument = null;
         lblFWDate = null;
         lblFWRev = null;
         lblFWFile = null;
         lblFWFileRev = null;
         lblFWFileDate = null;
         btnUpdate = null;
         Control[] controlArray;


         /* Record the instrument data
          */
         nIndex = arrInstrs.Count;
         // nIndex is the list position before Add, so the new InstrFWData and this row's control
         // name suffixes share the same index.
         instr = new InstrFWData();
         instr.sInstrumentName = _instrumentName;
         instr.sName = _instr;
         instr.sTranslatedName = m_currentConfig.localize.translate("device", _instr, _instr);
         instr.Revision = _rev;
         instr.dDate = _date;
         instr.sFile = string.Empty;
         instr.sFileRev = string.Empty;
         instr.dFileDate = DateTime.MinValue;
         arrInstrs.Add(instr);

         // Rows are 30 pixels apart below a 45-pixel header area: row 0 sits at 45, row 2 at 105.
         nTop = ((nIndex * 30) + 45);
         lblStatus = new Label();
         lblInstrument = new Label();
         lblFWRev = new Label();
         lblFWDate = new Label();
         lblFWFile = new Label();
         lblFWFileRev = new Label();
         lblFWFileDate = new Label();
         btnUpdate = new Button();

         controlArray = new Control[]
         {
            lblStatus, lblInstrument, lblFWRev, lblFWDate,
            lblFWFile, lblFWFileRev, lblFWFileDate, btnUpdate
         };

         Controls.AddRange(controlArray);

         // 
         // lblStatusX
         // 
         lblStatus.AutoSize = false;
         lblStatus.Font = s_StatusFont;
         // The column x positions 6, 24, 104, 200, 320, 488, 584 and 700 line up with the header
         // labels placed by InitializeComponent.
         lblStatus.Location = new Point(6, nTop);
         lblStatus.Name = "lblStatus" + nIndex;
         lblStatus.Size = new Size(17, 20);
         lblStatus.TextAlign = ContentAlignment.MiddleCenter;

         // 
         // lblInstrumentX
         // 
         lblInstrument.AutoSize = false;
         lblInstrument.BackColor = Color.White;
         lblInstrument.BorderStyle = BorderStyle.Fixed3D;
         lblInstrument.Location = new Point(24, nTop);
         lblInstrument.Name = "lblInstrument" + nIndex;
         lblInstrument.Size = new Size(80, 20);
         lblInstrument.Text = this.m_currentConfig.localize.translate("device", _instr, _instr);
         // The label shows the translated name but keeps the physical name in Tag.
         lblInstrument.Tag = _instr;
         lblInstrument.TextAlign = ContentAlignment.MiddleLeft;

         // 
         // lblFWRevX
         // 
         lblFWRev.AutoSize = false;
         lblFWRev.BackColor = Color.White;
         lblFWRev.BorderStyle = BorderStyle.Fixed3D;
         lblFWRev.Location = new Point(104, nTop);
         lblFWRev.Name = "lblFWRev" + nIndex;
         lblFWRev.Size = new Size(96, 20);
         lblFWRev.Text = _rev;
         lblFWRev.TextAlign = ContentAlignment.MiddleLeft;

         // 
         // lblFWDateX
         // 
         lblFWDate.AutoSize = false;
         lblFWDate.BackColor = Color.White;
         lblFWDate.BorderStyle = BorderStyle.Fixed3D;
         lblFWDate.Location = new Point(200, nTop);
         lblFWDate.Name = "lblFWDate" + nIndex;
         lblFWDate.Size = new Size(110, 20);
         lblFWDate.Text = _date.ToShortDateString() + " " + _date.ToShortTimeString();
         lblFWDate.TextAlign = ContentAlignment.MiddleLeft;

         // 
         // lblFWFileX
         // 
         lblFWFile.AutoSize = false;
         lblFWFile.BackColor = Color.White;
         lblFWFile.BorderStyle = BorderStyle.Fixed3D;
         lblFWFile.Location = new Point(320, nTop);
         lblFWFile.Name = "lblFWFile" + nIndex;
         lblFWFile.Size = new Size(168, 20);
         lblFWFile.TextAlign = ContentAlignment.MiddleLeft;

         // 
         // lblFWFileRevX
         // 
         lblFWFileRev.AutoSize = false;
         lblFWFileRev.BackColor = Color.White;
         lblFWFileRev.BorderStyle = BorderStyle.Fixed3D;
         lblFWFileRev.Location = new Point(488, nTop);
         lblFWFileRev.Name = "lblFWFileRev" + nIndex;
         lblFWFileRev.Size = new Size(96, 20);
         lblFWFileRev.TextAlign = ContentAlignment.MiddleLeft;

         // 
         // lblFWFileDateX
         // 
         lblFWFileDate.AutoSize = false;
         lblFWFileDate.BackColor = Color.White;
         lblFWFileDate.BorderStyle = BorderStyle.Fixed3D;
         lblFWFileDate.Location = new Point(584, nTop);
         lblFWFileDate.Name = "lblFWFileDate" + nIndex;
         lblFWFileDate.Size = new Size(113, 20);
         lblFWFileDate.TextAlign = ContentAlignment.MiddleLeft;

         // 
         // btnUpdateX
         // 
         btnUpdate.Location = new Point(700, nTop - 1);
         btnUpdate.Name = "btnUpdate" + nIndex;
         btnUpdate.Size = new Size(75, 23);
         btnUpdate.Text = Localization.LocalizeString(MsgIds.Update);
         // All rows share OnUpdateClick, which tells them apart by the button's name suffix.
         btnUpdate.Click += OnUpdateClick;

         /* If we have a firmware location, configure the file. Primarily for restart support
          */
         if ((false == String.IsNullOrEmpty(_file)) && (true == File.Exists(_file)))
         {
            // A configured default file is loaded like a user choice, except that a date that does
            // not parse leaves dFileDate at MinValue and shows that date, and Update is enabled
            // either way.
            arrInstrs[nIndex].sFile = _file;
            arrInstrs[nIndex].sFileRev = ExtractRevision(_file, out sDate, out sTime);
            DateTime.TryParse(sDate + " " + sTime, out arrInstrs[nIndex].dFileDate);

            lblFWFile.Text = SetEllipsis(lblFWFile, arrInstrs[nIndex].sFile);
            toolTips.SetToolTip(lblFWFile, arrInstrs[nIndex].sFile);
            lblFWFileRev.Text = arrInstrs[nIndex].sFileRev;
            lblFWFileDate.Text = arrInstrs[nIndex].dFileDate.ToShortDateString() + " " +
               arrInstrs[nIndex].dFileDate.ToShortTimeString();
            lblFWFile.DoubleClick += OnFileNameClick;

            int nStat = CompareRevisions(arrInstrs[nIndex].Revision, arrInstrs[nIndex].dDate,
                                          arrInstrs[nIndex].sFileRev, arrInstrs[nIndex].dFileDate);
            // The code is 1 (mismatch) when the device is older than the file, also 1 when the
            // device reported no instrument name, and 2 (match) otherwise.
            Status(nIndex, ((nStat < 0) ? 1 : ((string.IsNullOrEmpty(arrInstrs[nIndex].sInstrumentName)) ? 1 : 2)));

            btnUpdate.Enabled = true;
         }
         else
         {

            lblFWFile.Text = string.Empty;
            lblFWFileRev.Text = string.Empty;
            lblFWFileDate.Text = string.Empty;
            // The double-click handler is attached in both branches, so a file can be picked for
            // any row, including one without a default file.
            lblFWFile.DoubleClick += OnFileNameClick;

            Status(nIndex, 0);
            btnUpdate.Enabled = false;

         }

         // The form grows to fit the newest row plus the Cancel button and a 60-pixel margin; for
         // row 2 the button bottom is 104 + 23 = 127, giving 127 + 23 + 60 = 210.
         Height = (btnUpdate.Bottom + buttonCancel.Height + 60);
      }





      /// <summary>
      /// Maintain the status icon
      /// </summary>
      /// <param name="iIndex">The instrument index</param>
      /// <param name="iCode">0 unknown, 1 mismatch, 2 match</param>
      private void Status(int iIndex, int iCode)
      {
         Control ctrlStatus = null;

         ctrlStatus = Controls["lblStatus" + iIndex] as Label;
         // Codes 1 and 2 show a glyph in the symbol font, red for 1 and green for 2; any other
         // code goes back to the form font with a black "?". FirmwareNotMatching compares against
         // the code-1 glyph text, so the two must stay in step.
         if ((1 == iCode) || (2 == iCode))
         {
            ctrlStatus.Font = s_StatusFont;
            ctrlStatus.Text = (1 == iCode) ? "û" : "ü";
            ctrlStatus.ForeColor = (1 == iCode) ? Color.Red : Color.Green;
         }
         else
         {
            ctrlStatus.Font = Font;
            ctrlStatus.Text = "?";
            ctrlStatus.ForeColor = Color.Black;
         }
      }




      /// <summary>
      /// Convert a hex string pair into an ASCII character
      /// </summary>
      private string HexToChar(string _hex)
      {
         int i, val = 0;
         String outx;

         // Each uppercase hex digit shifts four bits into val, and any other character, including
         // lowercase a to f, is skipped; "7A" gives 7 * 16 + 10 = 122. Callers pass two-character
         // pairs.
         for (i = 0; i < _hex.Length; i++)
         {
            if ((_hex[i] >= 'A') && (_hex[i] <= 'F'))
            {
               val = (val << 4) + 10 + (_hex[i] - 'A');
            }
            else if ((_hex[i] >= '0') && (_hex[i] <= '9'))
            {
               val = (val << 4) + (_hex[i] - '0');
            }
         }
         outx = string.Empty + (char)((sbyte)val);
         return outx;
      }


      /// <summary>
      /// Extract the revision number from a .H86 file
      /// </summary>
      /// <param name="_file">Filename (with path)</param>
      /// <param name="_filedate">Build date string</param>
      /// <param name="_filetime">Build time string</param>
      /// <returns>The revision, or "Unknown"</returns>
      private string ExtractRevision(String _file, out string _filedate, out string _filetime)
      {
         int iCnt, iStart, iFind, iMonth;
         String sText, sData, sHex, sChar;

         string sRev;
         bool bLead;
         string sMonth = null;

         sChar = null;
         sHex = null;
         _filedate = string.Empty;
         _filetime = string.Empty;
         sRev = string.Empty;

         // The whole file is read as text, and the searches below work on the hex digit text of
         // its records, not on decoded bytes, so every search target is itself written as hex
         // pairs.
         sData = File.ReadAllText(_file);
         sText = String.Empty;
         /* Process the file lines into one long data string
          * 
          */
         iFind = 0;
         iStart = 0;
         while (true)
         {
            // For every record after the first, text resumes 11 characters past the CR, skipping
            // the CR, LF and the nine-character Intel HEX record prefix, and the two characters
            // before each CR, the checksum, are dropped. The loop stops at the end of the text or
            // at a CR no more than two characters past the start, such as an end record with no
            // data.
            iFind = sData.IndexOf('\r', iFind);
            if (0 > iFind)
            {
               break;
            }
            if (iFind <= iStart + 2)
            {
               break;
            }
            sText += sData.Substring(iStart, iFind - (iStart + 2));
            iStart = iFind + 11;
            iFind = iStart;
         }
         /* Step through the record data to find jan, feb, mar, ...
          */
         for (iMonth = 0; iMonth < 12; iMonth++)
         {
            // Each month is an 8-character (4-byte) slice of s_Months. Months are tried in table
            // order, and the first month that yields a valid date ends the search.
            sMonth = s_Months.Substring(iMonth * 8, 8);
            /* Look for the date, allowing spaces only at positions 3 and 6 - 'Nov 15 2019'
             */
            iFind = -1;
            while (true)
            {
               iFind = sText.IndexOf(sMonth, iFind + 1);
               if (0 > iFind)
               {
                  break;
               }
               // Pairs are read from the match onward: positions 3 and 6 must be spaces, positions
               // 4, 5 and 7 onward must be digits, and a "00" pair or position 13 stops the read.
               // A space in place of a leading zero of the day fails the digit check at position
               // 4.
               iCnt = 0;
               iStart = iFind;
               while (iStart < sText.Length)
               {
                  sHex = sText.Substring(iStart, 2);
                  if ("00" != sHex)
                  {
                     sChar = HexToChar(sHex);
                     if (((3 == iCnt) || (6 == iCnt)) && (" " != sChar))
                     {
                        break;
                     }
                     if ((3 < iCnt) && (6 != iCnt) && ((0 > String.Compare(sChar, "0")) || (0 < String.Compare(sChar, "9"))))
                     {
                        break;
                     }
                     if (12 < iCnt)
                     {
                        break;
                     }
                     _filedate += sChar;
                     iCnt++;
                     iStart += 2;
                  }
                  else
                  {
                     break;
                  }
               }
               // Exactly 11 characters ends the search; any other length is discarded and the next
               // occurrence of the month is tried.
               if (11 == _filedate.Length)
               {
                  break;
               }
               _filedate = String.Empty;
            }
            if (false == String.IsNullOrEmpty(_filedate))
            {
               break;
            }
         }

         /* Look for the build time - two digit pairs separated by ':'
          */
         iFind = -1;
         while (true)
         {
            iFind = sText.IndexOf("3A", iFind + 1);
            if (0 > iFind)
            {
               break;
            }
            iCnt = 0;
            // Each "3A" hit is taken as position 2 of a time, so reading starts two characters,
            // four hex digits, before it. Positions 2 and 5 must match ":" and the rest must be
            // digits, and only an 8-character hh:mm:ss result is kept.
            iStart = iFind - 4;
            while (iStart < sText.Length)
            {
               sHex = sText.Substring(iStart, 2);
               if ("00" != sHex)
               {
                  sChar = HexToChar(sHex);
                  if (((2 == iCnt) || (5 == iCnt)) && (":" != sChar))
                  {
                     break;
                  }
                  if (((2 != iCnt) && (5 != iCnt)) &&
                        ((0 > String.Compare(sChar, "0")) || (0 < String.Compare(sChar, "9"))))
                  {
                     break;
                  }
                  if (9 < iCnt)
                  {
                     break;
                  }
                  _filetime += sChar;
                  iCnt++;
                  iStart += 2;
               }
               else
               {
                  break;
               }
            }
            if (8 == _filetime.Length)
            {
               break;
            }
            _filetime = String.Empty;
         }

         /* Look for an explicit 'Firmware revision=' tag
          * 
          */
         iFind = sText.IndexOf("4669726D77617265207265766973696F6E3D");
         if (0 <= iFind)
         {
            // 36 is the length of the tag's hex text, so reading starts right after it; every
            // following pair up to a "00" pair or the end of text is taken as the revision, with
            // no check on which characters they are.
            iStart = (iFind + 36);
            while (iStart < sText.Length)
            {
               sHex = sText.Substring(iStart, 2);
               if ("00" != sHex)
               {
                  sRev += HexToChar(sHex);
                  iStart += 2;
               }
               else
               {
                  break;
               }
            }
         }

         /* Otherwise look for a dotted revision number
          */
         if (String.IsNullOrEmpty(sRev))
         {
            // For each "2E" hit the scan first steps back over pairs between "30" and "39" to the
            // start of the number, then reads forward.
            iFind = -1;
            while (true)
            {
               iFind = sText.IndexOf("2E", iFind + 1);
               if (0 > iFind)
               {
                  break;
               }
               iStart = iFind - 2;
               while ((0 <= iStart) && (0 <= String.Compare(sText.Substring(iStart, 2), "30")) &&
                      (0 >= String.Compare(sText.Substring(iStart, 2), "39")))
               {
                  iStart -= 2;
               }
               iCnt = 0;
               // A dot directly after the start or after another dot stops the read, as does a
               // third dot or any other character. So "1.2.3" followed by "00" is kept, while
               // "1.2" (one dot) and "1..2" are rejected.
               bLead = true;
               iStart += 2;
               while (iStart < sText.Length)
               {
                  sHex = sText.Substring(iStart, 2);
                  if ("00" != sHex)
                  {
                     sChar = HexToChar(sHex);
                     if (".".Equals(sChar))
                     {
                        if (bLead)
                        {
                           break;
                        }
                        else
                        {
                           iCnt++;
                           if (2 < iCnt)
                           {
                              break;
                           }
                           bLead = true;
                        }
                     }
                     else if ((0 <= String.Compare(sChar, "0")) && (0 >= String.Compare(sChar, "9")))
                     {
                        bLead = false;
                     }
                     else
                     {
                        break;
                     }

                     sRev += sChar;
                     iStart += 2;
                  }
                  else
                  {
                     break;
                  }
               }
               // A candidate is accepted only when the read stopped on a "00" pair after exactly
               // two dots; otherwise the next "2E" hit is tried.
               if ((sHex == "00") && (2 == iCnt))
               {
                  break;
               }
               sRev = String.Empty;
            }
            if (String.IsNullOrEmpty(sRev))
            {
               // "Unknown" parses as 0.0.0 in CompareRevisions, so any real device revision
               // compares as newer than it.
               sRev = "Unknown";
            }
         }
         return sRev;

      }




      /// <summary>
      /// Compare the revision levels of the firmware files
      /// </summary>
      /// <param name="_rev1">The instrument revision number</param>
      /// <param name="_date1">The instrument revision date</param>
      /// <param name="_rev2">The file revision number</param>
      /// <param name="_date2">The file revision date</param>
      /// <returns>0 for match less than zero..</returns>
      public int CompareRevisions(string _rev1, DateTime _date1, string _rev2, DateTime _date2)
      {
         int[] rev1, rev2;
         rev1 = null;
         rev2 = null;

         int ctr, result;
         string[] strs1, strs2;
         strs1 = null;
         strs2 = null;
         result = 0;

         rev1 = new int[3];
         rev2 = new int[3];

         // Up to three dot-separated parts are read, and missing or non-numeric parts count as 0,
         // so "2" is 2.0.0 and "Unknown" is 0.0.0. Parts after the third are ignored.
         strs1 = _rev1.Split('.');
         if (false == Int32.TryParse(strs1[0], out rev1[0]))
         {
            rev1[0] = 0;
         }
         if ((2 > strs1.Length) || (false == Int32.TryParse(strs1[1], out rev1[1])))
         {
            rev1[1] = 0;
         }
         if ((3 > strs1.Length) || (false == Int32.TryParse(strs1[2], out rev1[2])))
         {
            rev1[2] = 0;
         }

         strs2 = _rev2.Split('.');
         if (false == Int32.TryParse(strs2[0], out rev2[0]))
         {
            rev2[0] = 0;
         }
         if ((2 > strs2.Length) || (false == Int32.TryParse(strs2[1], out rev2[1])))
         {
            rev2[1] = 0;
         }
         if ((3 > strs2.Length) || (false == Int32.TryParse(strs2[2], out rev2[2])))
         {
            rev2[2] = 0;
         }

         // Parts compare numerically in order, so "2.10" against "2.9.1" ([2,10,0] against
         // [2,9,1]) gives 1. The dates decide only when all three parts are equal. The result is 1
         // when the first pair is newer, -1 when older and 0 when both match.
         for (ctr = 0; ctr < 3; ctr++)
         {
            if (rev1[ctr] > rev2[ctr])
            {
               result = 1;
               break;
            }
            else if (rev1[ctr] < rev2[ctr])
            {
               result = -1;
               break;
            }
         }
         if (0 == result)
         {
            if (_date1 > _date2)
            {
               result = 1;
            }
            else if (_date1 < _date2)
            {
               result = -1;
            }
         }

         return result;
      }


      /// <summary>
      /// Clean up using IDisposable
      /// </summary>
      private void ReleaseResources()
      {
         if (null != m_methodEngine)
         {
            // Detaches the engine handlers again, which does nothing if OnFormClosing already
            // removed them, then disposes the designer container that owns toolTips.
            m_methodEngine.EquipmentUpdate   -= new MethodEngineEventHandler(OnEquipmentUpdateEvent);
            m_methodEngine.FirmwareUpdateEvent -= new FirmwareEventHandler(OnFirmwareEvent);
         }
         if (null!=components)
         {
            ((IDisposable)components).Dispose();
         }
      }


      /// <summary>
      /// Dispose
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            try
            {
               // Runs only on explicit disposal, and the finally block makes sure base disposal
               // still happens if it throws. The constructor's failure path calls
               // base.Dispose(true) directly and so skips this step.
               ReleaseResources();
            }
            finally
            {
               base.Dispose(true);
            }
         }
         else
         {
            base.Dispose(false);
         }
      }


      /// <summary>
      /// Generated Dialog Code
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         this.buttonCancel = new System.Windows.Forms.Button();
         this.toolTips = new System.Windows.Forms.ToolTip(this.components);
         this.labelInstrumentHeader = new System.Windows.Forms.Label();
         this.labelFWRevHeader = new System.Windows.Forms.Label();
         this.labelFWDateHeader = new System.Windows.Forms.Label();
         this.labelFWFileHeader = new System.Windows.Forms.Label();
         this.labelFileRevHeader = new System.Windows.Forms.Label();
         this.labelFileDateHeader = new System.Windows.Forms.Label();
         this.lblUpdateComplete = new System.Windows.Forms.Label();
         this.progressPanel = new Norrato.TOFDS.UserInterface.UserControls.ProgressPanel();
         this.SuspendLayout();
         // 
         // buttonCancel
         // 
         this.buttonCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
         this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.buttonCancel.Location = new System.Drawing.Point(701, 142);
         this.buttonCancel.Name = "buttonCancel";
         this.buttonCancel.Size = new System.Drawing.Size(75, 23);
         this.buttonCancel.TabIndex = 0;
         this.buttonCancel.Text = "Cancel*";
         this.buttonCancel.UseVisualStyleBackColor = true;
         // 
         // labelInstrumentHeader
         // 
         this.labelInstrumentHeader.AutoSize = false;
         this.labelInstrumentHeader.Location = new System.Drawing.Point(24, 8);
         this.labelInstrumentHeader.Name = "labelInstrumentHeader";
         this.labelInstrumentHeader.Size = new System.Drawing.Size(81, 32);
         this.labelInstrumentHeader.TabIndex = 1;
         this.labelInstrumentHeader.Text = "Instrument*";
         this.labelInstrumentHeader.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
         // 
         // labelFWRevHeader
         // 
         this.labelFWRevHeader.AutoSize = false;
         this.labelFWRevHeader.Location = new System.Drawing.Point(104, 8);
         this.labelFWRevHeader.Name = "labelFWRevHeader";
         this.labelFWRevHeader.Size = new System.Drawing.Size(97, 32);
         this.labelFWRevHeader.TabIndex = 1;
         this.labelFWRevHeader.Text = "Firmware revision*";
         this.labelFWRevHeader.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
         // 
         // labelFWDateHeader
         // 
         this.labelFWDateHeader.AutoSize = false;
         this.labelFWDateHeader.Location = new System.Drawing.Point(200, 8);
         this.labelFWDateHeader.Name = "labelFWDateHeader";
         this.labelFWDateHeader.Size = new System.Drawing.Size(120, 32);
         this.labelFWDateHeader.TabIndex = 1;
         this.labelFWDateHeader.Text = "Firmware creation time*";
         this.labelFWDateHeader.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
         // 
         // labelFWFileHeader
         // 
         this.labelFWFileHeader.AutoSize = false;
         this.labelFWFileHeader.Location = new System.Drawing.Point(320, 8);
         this.labelFWFileHeader.Name = "labelFWFileHeader";
         this.labelFWFileHeader.Size = new System.Drawing.Size(166, 32);
         this.labelFWFileHeader.TabIndex = 1;
         this.labelFWFileHeader.Text = "File*";
         this.labelFWFileHeader.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
         // 
         // labelFileRevHeader
         // 
         this.labelFileRevHeader.AutoSize = false;
         this.labelFileRevHeader.Location = new System.Drawing.Point(488, 8);
         this.labelFileRevHeader.Name = "labelFileRevHeader";
         this.labelFileRevHeader.Size = new System.Drawing.Size(97, 32);
         this.labelFileRevHeader.TabIndex = 1;
         this.labelFileRevHeader.Text = "File revision*";
         this.labelFileRevHeader.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
         // 
         // labelFileDateHeader
         // 
         this.labelFileDateHeader.AutoSize = false;
         this.labelFileDateHeader.Location = new System.Drawing.Point(584, 8);
         this.labelFileDateHeader.Name = "labelFileDateHeader";
         this.labelFileDateHeader.Size = new System.Drawing.Size(110, 32);
         this.labelFileDateHeader.TabIndex = 1;
         this.labelFileDateHeader.Text = "File creation time*";
         this.labelFileDateHeader.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
         // 
         // lblUpdateComplete
         // 
         this.lblUpdateComplete.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right)));
         this.lblUpdateComplete.Location = new System.Drawing.Point(100, 145);
         this.lblUpdateComplete.Name = "lblUpdateComplete";
         this.lblUpdateComplete.Size = new System.Drawing.Size(600, 32);
         this.lblUpdateComplete.TabIndex = 1;
         this.lblUpdateComplete.Text = "Update successful - Click \'Close\' to shutdown the software*";
         this.lblUpdateComplete.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
         this.lblUpdateComplete.Visible = false;
         // 
         // progressPanel
         // 
         this.progressPanel.BackColor = System.Drawing.SystemColors.Control;
         this.progressPanel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.progressPanel.DoComplete = null;
         this.progressPanel.Location = new System.Drawing.Point(0, 0);
         this.progressPanel.Name = "progressPanel";
         this.progressPanel.ProgressMax = 100;
         this.progressPanel.ProgressValue = 0;
         this.progressPanel.Size = new System.Drawing.Size(809, 430);
         this.progressPanel.TabIndex = 2;
         this.progressPanel.Visible = false;
         // 
         // FirmwareUpdate
         // 
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
         this.ClientSize = new System.Drawing.Size(788, 177);
         this.Controls.Add(this.lblUpdateComplete);
         this.Controls.Add(this.labelFileDateHeader);
         this.Controls.Add(this.labelFileRevHeader);
         this.Controls.Add(this.labelFWFileHeader);
         this.Controls.Add(this.labelFWDateHeader);
         this.Controls.Add(this.labelFWRevHeader);
         this.Controls.Add(this.labelInstrumentHeader);
         this.Controls.Add(this.buttonCancel);
         this.Controls.Add(this.progressPanel);
         this.Font = new System.Drawing.Font("MS Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.Icon = Properties.Resources.FirmwareUpdateIcon;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "FirmwareUpdate";
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
         this.Text = "Firmware Update*";
         this.ResumeLayout(false);

      }
   }
}
