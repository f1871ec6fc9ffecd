/*
 * Collects the files last written within a chosen range of local days from four application data
 * folders and packs them into a zip package on a background thread, together with a generated
 * README that lists them. The Extract click records the target path, locks the inputs, clears the
 * cancel event, sets the running event and starts CreateZIPFile. The worker calls ObtainLogFiles,
 * sizes the progress bar to the file count and adds each file through AddFileToZIPFile and
 * CopyToStream. It then writes the README from memory and closes the package, and ExtractComplete
 * marshals back to the UI thread to restore the controls and report the outcome. mreCancel is
 * polled by the worker between files and read by ExtractComplete to choose the message, while
 * mreRunning makes FormClosing refuse to close the form during a run.
 */
namespace Norrato.TOFDS.UserInterface.UserControls
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Threading;
	using System.IO;
	using System.IO.Packaging;
	using System.Collections.Generic;
	using Norrato.TOFDS.GlobalObject;
	using Norrato.TOFDS.TracerUtils;

	public class LogExtractor : Form
	{
		/// <summary>
		/// message IDs used by this form. 
		/// </summary>
		private enum MsgIds
		{
			ExtractSuccess = 0,
			ExtractFail=1,
			ExtractCaption=2,
			Cancelled = 3,
			Complete = 4,
			Starting = 5,
			Add = 6,
			ExtractTo = 7,
			LogGenerated = 8,
			LogRange = 9,
			LogContent = 10,
		}

		/// <summary>
		/// Target path chosen in the save dialog, written on the UI thread before the worker starts
		/// and read by the worker.
		/// </summary>
		private string m_ZipFile;
		/// <summary>
		/// Set by Cancel, by closing the form or by a failed run; the worker polls it between files
		/// and ExtractComplete reads it to choose between the success and failure messages.
		/// </summary>
		private ManualResetEvent mreCancel = new ManualResetEvent(false);
		/// <summary>
		/// Set for the whole life of a run so that OnFormClosing can veto closing the form while
		/// the worker is still writing.
		/// </summary>
		private ManualResetEvent mreRunning = new ManualResetEvent(false);

		delegate void SetupProgressBarInvoker( int _min, int _max, int _value, int _step );

		private IContainer components = null;
		private DateTimePicker dateTimePickerFrom;
		private Label labelFrom;
		private Label labelTo;
		private DateTimePicker dateTimePickerTo;
		private Button buttonExtract;
		private Button buttonCancel;
		private SaveFileDialog saveFileDialog1;
		private ProgressBar progressBarZip;
		private ToolTip toolTips;

		// Variables used to add files to the zip file.
		private const string sContentType = "TOFDS/DataFile";
		private const string sLogDirName = "log";
		private const string sLogsDirName = "Logs";
		private const string sSequencesDirName = "Sequences";
		private const string sSystemInfoDirName = "System Info";
		private Label labelProgress;

		public LogExtractor()
		{
			InitializeComponent();

			// Runs after InitializeComponent because the controls must exist before their texts
			// can be localized.
			Localization.Localize(this, toolTips);

			// Both pickers are limited to the last 20 days up to today; for example, with today
			// being 25 May the earliest selectable day is 5 May.
			dateTimePickerFrom.MinDate = DateTime.Today.AddDays( -20 );
			dateTimePickerFrom.MaxDate = DateTime.Today;
			dateTimePickerTo.MaxDate = DateTime.Today;
			dateTimePickerTo.MinDate = DateTime.Today.AddDays( -20 );
		}

		private void OnExtractButtonClick(object sender, EventArgs e)
		{
			saveFileDialog1.Title = Localization.LocalizeString( MsgIds.ExtractTo );

			if( saveFileDialog1.ShowDialog() == DialogResult.OK )
			{
				buttonExtract.Enabled = false;
				dateTimePickerFrom.Enabled = false;
				dateTimePickerTo.Enabled = false;

				Cursor.Current = Cursors.WaitCursor;

				m_ZipFile = saveFileDialog1.FileName;

				// The order matters: cancel is cleared and running is set before the thread
				// starts, so the worker never sees a stale cancel from an earlier run.
				mreCancel.Reset();
				mreRunning.Set();

				// Create the zip file.
				Thread thread = Preferences.AllocateThread( new ThreadStart( CreateZIPFile ) );
				// A background thread does not keep the process alive if the application exits
				// during a run.
				thread.IsBackground = true;
				thread.Start();
			}
		}

		private void ExtractComplete()
		{
			// The worker thread calls this method, so it re-enters itself on the UI thread; Invoke
			// is synchronous, so the worker waits until the message box has been dismissed.
			if( buttonExtract.InvokeRequired )
			{
				this.Invoke( new MethodInvoker( this.ExtractComplete ) );
				return;
			}

			SetupProgressBar( 0, 100, 0, 1 );

			Cursor.Current = Cursors.Default;

			buttonExtract.Enabled = true;
			dateTimePickerFrom.Enabled = true;
			dateTimePickerTo.Enabled = true;

			// WaitOne(0) only polls the event; a set cancel event means the run was cancelled,
			// failed, or had no target path.
			if( mreCancel.WaitOne( 0 ) == false )
			{
				Localization.LocalizeMsgBox( this, MsgIds.ExtractCaption, MsgIds.ExtractSuccess,
																		 MessageBoxButtons.OK,
																		 MessageBoxIcon.Information, m_ZipFile );
				// On a modal form OK closes the dialog; None keeps it open so the user can pick
				// other dates and try again.
				DialogResult = DialogResult.OK;
			}
			else
			{
				Localization.LocalizeMsgBox( this, MsgIds.ExtractCaption,
																		 MsgIds.ExtractFail,
																		 MessageBoxButtons.OK,
																		 MessageBoxIcon.Information );
				DialogResult = DialogResult.None;
			}

			// Cleared only after the message box returns, so the form cannot be closed while the
			// result is still being shown.
			mreRunning.Reset();
		}

		/// <summary>
		/// Locates all the log files between the start and end dates.
		/// </summary>
		/// <param name="logFile">Variable to store the contents of the log file.</param>
		/// <returns>An array containing all the log files.</returns>
		private string[] ObtainLogFiles( ref string logFile )
		{
			List<string> allFiles = new List<string>();
			DateTime actualDateFrom, actualDateTo;

			// Strips the time of day to give midnight of the From day; To becomes midnight of the
			// following day, an exclusive bound. Example: To = 5 March 14:30 gives 6 March 14:30
			// minus 14:30 = 6 March 00:00, and the README line subtracts one second so that it
			// shows 5 March.
			actualDateFrom = dateTimePickerFrom.Value.Subtract( dateTimePickerFrom.Value.TimeOfDay );
			actualDateTo = (dateTimePickerTo.Value.AddDays( 1 )).Subtract( dateTimePickerTo.Value.TimeOfDay );

			logFile = "";
			logFile += Localization.LocalizeString( MsgIds.LogGenerated ) + " " + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + "\n";
			logFile += Localization.LocalizeString( MsgIds.LogRange ) + " " + actualDateFrom.ToLongDateString() + " - " +
				actualDateTo.AddSeconds(-1).ToLongDateString() + "\n";

			logFile += "\n";

			// File times are compared in UTC, so the local-day bounds are converted to match.
			actualDateFrom = actualDateFrom.ToUniversalTime();
			actualDateTo = actualDateTo.ToUniversalTime();

			// A single try covers all four scans, so an exception in one folder skips the folders
			// after it, but files already found are still returned.
			try
			{
				if( Directory.Exists( Preferences.AppDataPath( sLogDirName ) ) == true )
				{
					DirectoryInfo info = new DirectoryInfo( Preferences.AppDataPath( sLogDirName ) );
					FileInfo[] files = info.GetFiles();

					foreach( FileInfo file in files )
					{
						// A half-open interval: a file written exactly at midnight after the To
						// day is excluded.
						if( file.LastWriteTimeUtc >= actualDateFrom
						&&  file.LastWriteTimeUtc < actualDateTo )
						{
							allFiles.Add( file.FullName );
						}
					}
				}

				if( Directory.Exists( Preferences.AppDataPath( sLogsDirName ) ) == true )
				{
					DirectoryInfo info = new DirectoryInfo( Preferences.AppDataPath( sLogsDirName ) );
					FileInfo[] files = info.GetFiles();

					foreach( FileInfo file in files )
					{
						if( file.LastWriteTimeUtc >= actualDateFrom
						&&  file.LastWriteTimeUtc < actualDateTo )
						{
							allFiles.Add( file.FullName );
						}
					}
				}

				if( Directory.Exists( Preferences.AppDataPath( sSequencesDirName ) ) == true )
				{
					DirectoryInfo info = new DirectoryInfo( Preferences.AppDataPath( sSequencesDirName ) );
					FileInfo[] files = info.GetFiles();

					foreach( FileInfo file in files )
					{
						if( file.LastWriteTimeUtc >= actualDateFrom
						&&  file.LastWriteTimeUtc < actualDateTo )
						{
							allFiles.Add( file.FullName );
						}
					}
				}

				if( Directory.Exists( Preferences.AppDataPath( sSystemInfoDirName ) ) == true )
				{
					DirectoryInfo info = new DirectoryInfo( Preferences.AppDataPath( sSystemInfoDirName ) );
					FileInfo[] files = info.GetFiles();

					foreach( FileInfo file in files )
					{
						if( file.LastWriteTimeUtc >= actualDateFrom
						&&  file.LastWriteTimeUtc < actualDateTo )
						{
							allFiles.Add( file.FullName );
						}
					}
				}
			}
			catch( Exception e )
			{
				Tracer.Exception( e );
			}
			
			logFile += Localization.LocalizeString( MsgIds.LogContent ) + "\n";
			logFile += "==========================================================================================\n";

			// The README lists full local paths, while the files inside the package sit under
			// their folder names.
			foreach( string name in allFiles )
			{
				logFile += name + "\n";
			}

			logFile += "==========================================================================================\n";

			return allFiles.ToArray();
		}

		private void AddFileToZIPFile(string sFileToAdd, Package objZIPFileToAddTo, bool bAddFileToDir)
		{
			byte[] arrBuffer = new byte[300];
			try
			{
				if(sFileToAdd != null && sFileToAdd != string.Empty && objZIPFileToAddTo != null )
				{
					string sRelativeFilePath = null;
					if(bAddFileToDir)
					{
						// The part is placed under its parent folder's name with spaces turned
						// into underscores, e.g. "System Info\a.txt" becomes
						// "./System_Info/a.txt"; a second file with the same folder and name would
						// produce an existing part URI, and that error is caught and logged.
						string sDir = Directory.GetParent(sFileToAdd).Name.Replace(" ", "_");
						sRelativeFilePath = ".\\" + sDir + "\\" + Path.GetFileName(sFileToAdd);
					}
					else
					{
						sRelativeFilePath = ".\\" + Path.GetFileName(sFileToAdd);
					}
					// Turns the relative path into a package part URI rooted at the package root.
					Uri uriPartToAddLocation = PackUriHelper.CreatePartUri(new Uri(sRelativeFilePath, UriKind.Relative));
					PackagePart pkgToAdd = objZIPFileToAddTo.CreatePart(uriPartToAddLocation, sContentType, CompressionOption.Maximum);
					CopyToStream(sFileToAdd, pkgToAdd.GetStream(), arrBuffer);
				}
			}
			catch(Exception Inst )
			{
				Tracer.Exception(Inst);
			}
			finally
			{
				arrBuffer = null;
			}
		}

		private void CopyToStream(string sPath, System.IO.Stream objOutput, byte[] arrBuffer)
		{
			try
			{
				if(sPath != null && sPath != string.Empty && objOutput != null && arrBuffer != null)
				{
					// FileShare.ReadWrite allows other handles to keep the file open for reading
					// and writing, so logs still being written can be copied.
					FileStream objFileStream = new FileStream(sPath , FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
					if(objFileStream != null)
					{
						int iBytesRead = 0;
						int iBufferLength = arrBuffer.Length;
						// Copies in chunks of the buffer's size (300 bytes here) until Read
						// returns 0 at end of file.
						while((iBytesRead = objFileStream.Read(arrBuffer, 0,iBufferLength)) > 0)  
						{                                          
							objOutput.Write(arrBuffer, 0, iBytesRead);
						}
					}
					//close input stream
					objFileStream.Close();
				}
			}
			catch(Exception Inst)
			{
				Tracer.Exception(Inst);
			}
			finally
			{
			}
		}

		private void SetupProgressBar( int _min, int _max, int _value, int _step )
		{
			if( progressBarZip.InvokeRequired )
			{
				// BeginInvoke posts the update without blocking the worker, so the bar may update
				// slightly after the worker has moved on.
				this.BeginInvoke( new SetupProgressBarInvoker( this.SetupProgressBar ), new object[] {_min, _max, _value, _step} );
				return;
			}

			try
			{
				progressBarZip.Minimum = _min;
				progressBarZip.Maximum = _max;
				progressBarZip.Value = _value;
				progressBarZip.Step = _step;
			}
			catch( Exception e )
			{
				Tracer.Exception( e );
			}
		}

		private void StepProgressBar()
		{
			if( progressBarZip.InvokeRequired )
			{
				// Posted asynchronously for the same reason as in SetupProgressBar.
				this.BeginInvoke( new MethodInvoker( this.StepProgressBar ) );
				return;
			}

			progressBarZip.PerformStep();
		}

		private void CreateZIPFile()
		{
			// Track whether the operation was successul or not.
			bool failed = false;

			// With no target path the run is reported as a failure through the cancel event.
			if( String.IsNullOrEmpty( m_ZipFile ) )
			{
				mreCancel.Set();
				ExtractComplete();
				return;
			}

			UpdateProgressLabel( Localization.LocalizeString( MsgIds.Starting ) );

			// Remove the existing zip file
			if( File.Exists( m_ZipFile ) )
			{
				try
				{
					// A failed delete is only logged; Package.Open with FileMode.Create below
					// still tries to overwrite the file.
					File.Delete( m_ZipFile );
				}
				catch( Exception e )
				{
					Tracer.Exception( e );
				}
			}

			Package pkgZipFile = null;				

			try
			{
				if( !String.IsNullOrEmpty( m_ZipFile ) )
				{
					string logContent = String.Empty;

					// Find the log files.
					string[] files = ObtainLogFiles( ref logContent );

					// Set the progress bar.
					this.SetupProgressBar( 0, files.Length, 0, 1 );

					// Open the zipped file for writing
					pkgZipFile = Package.Open( m_ZipFile, FileMode.Create );

					if( pkgZipFile != null )
					{
						Tracer.InfoFormat( "Created zip file {0}", m_ZipFile );

						foreach( string filename in files )
						{
							// Make sue it is not null or empty.
							if( filename != null && filename != String.Empty )
							{
								this.UpdateProgressLabel( Localization.LocalizeString( MsgIds.Add, Path.GetFileName( filename ) ) );
								AddFileToZIPFile( filename, pkgZipFile, true );
							}

							// Cancel is checked only after the current file has been added, so a
							// large file finishes before the loop stops; the finally block still
							// closes the partial package.
							if( mreCancel.WaitOne( 0 ) == true )
							{
								failed = true;
								break;
							}

							this.StepProgressBar();
						}

						
						// Add the log text to the file.
						System.IO.MemoryStream readmeFile = new System.IO.MemoryStream();
						StreamWriter writer = new StreamWriter( readmeFile );
						writer.Write( logContent );
						writer.Flush();
						// Rewinds the stream after writing; without it the copy would start at the
						// end, read 0 bytes and add an empty README.
						readmeFile.Position = 0;

						if( readmeFile != null )
						{
							// The README goes at the package root, beside the folder entries.
							AddStreamToZIPFile( readmeFile, "README.TXT", pkgZipFile, false );
						}
					}
					else
					{
						Tracer.InfoFormat( "Failed to create zip file {0}", m_ZipFile );
					}
				}
			}
			catch( Exception e )
			{
				failed = true;
				Tracer.Exception( e );
			}
			finally
			{
				// Close the file.
				if( pkgZipFile != null )
				{
					// Closing the package flushes its parts to the zip file on disk, including
					// after a cancel or an exception.
					pkgZipFile.Close();
				}
			}

			// failed is set either by cancel or by an exception; setting mreCancel makes
			// ExtractComplete report both cases with the failure message.
			if( failed == true )
			{
				UpdateProgressLabel( Localization.LocalizeString( MsgIds.Cancelled ) );
				this.mreCancel.Set();
			}
			else
			{
				UpdateProgressLabel( Localization.LocalizeString( MsgIds.Complete ) );
			}

			// Reset
			ExtractComplete();
		}

		private void AddStreamToZIPFile( System.IO.MemoryStream _stream, string _name, Package _file, bool _dir )
		{
			// Passes no folder, so it is meant for calls with _dir false, which add the part at
			// the root.
			IntAddStreamToZIPFile( _stream, _name, _file, _dir, null );
		}

		private void AddStreamToZIPFile( System.IO.MemoryStream _stream, string _name, Package _file, bool _dir, string _filedir )
		{
			IntAddStreamToZIPFile( _stream, _name, _file, _dir, _filedir );
		}

		private void IntAddStreamToZIPFile(System.IO.MemoryStream objStreamToAdd, string sFileNameToAdd, Package objZIPFileToAddTo, bool bAddFileToDir, string sDirToAddTo)
		{
			byte[] arrBuffer = new byte[30];
			Uri uriPartToAddLocation = null;
			PackagePart pkgToAdd = null;
			
			string sRelativeFilePath = null;
			try
			{
				if(objStreamToAdd != null && sFileNameToAdd != null & sFileNameToAdd != string.Empty && objZIPFileToAddTo != null )
				{
					if(bAddFileToDir)
					{
						// Unlike the file variant, sDirToAddTo is used as given, with no
						// replacement of spaces.
						sRelativeFilePath = ".\\" + sDirToAddTo + "\\" + Path.GetFileName(sFileNameToAdd);
					}
					else
					{
						sRelativeFilePath = ".\\" + Path.GetFileName(sFileNameToAdd);
					}
					uriPartToAddLocation = PackUriHelper.CreatePartUri(new Uri(sRelativeFilePath, UriKind.Relative));
					pkgToAdd = objZIPFileToAddTo.CreatePart(uriPartToAddLocation, sContentType, CompressionOption.Maximum);
					CopyToStream(objStreamToAdd, pkgToAdd.GetStream(), arrBuffer);
				}
			}
			catch( Exception Inst )
			{
				Tracer.Exception( Inst );
			}
			finally
			{
				arrBuffer = null;
				uriPartToAddLocation = null;
				pkgToAdd = null;
				sRelativeFilePath = null;
			}
		}

		/// <summary>
		/// Reads from the stream's current position, so callers must rewind it first.
		/// </summary>
		private void CopyToStream(System.IO.MemoryStream objInput, System.IO.Stream objOutput, byte[] arrBuffer)
		{
			try
			{
				if(objInput != null && objOutput != null && arrBuffer != null)
				{
					int iBytesRead = 0;
					int iBufferLength = arrBuffer.Length;
					while((iBytesRead = objInput.Read(arrBuffer, 0,iBufferLength)) > 0)  
					{                                          
						objOutput.Write(arrBuffer, 0, iBytesRead);
					}
				}
			}
			catch( Exception Inst )
			{
				Tracer.Exception( Inst );
			}
			finally
			{
			}
		}

		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			if( mreCancel != null )
			{
				mreCancel.Set();
			}

			// On a modal form this starts closing; OnFormClosing vetoes that while a run is
			// active, and the worker stops at its next check of the cancel event.
			DialogResult = DialogResult.Cancel;
		}

		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			// Keeps the dialog open during a run; the cancel event is then set in either case, so
			// closing also asks the worker to stop.
			if( mreRunning.WaitOne( 0 ) == true )
			{
				e.Cancel = true;
			}

			mreCancel.Set();
		}

		private delegate void UpdateProcessLabelHandler( string _progress);

		private void UpdateProgressLabel( string _progress )
		{
			if( labelProgress.InvokeRequired )
			{
				// Invoke is synchronous, so the worker waits until the label has been updated.
				this.Invoke( new UpdateProcessLabelHandler( UpdateProgressLabel ), new object[] {_progress} );
				return;
			}

			labelProgress.Text = _progress;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls and wires the Extract, Cancel and FormClosing handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.dateTimePickerFrom = new System.Windows.Forms.DateTimePicker();
			this.labelFrom = new System.Windows.Forms.Label();
			this.labelTo = new System.Windows.Forms.Label();
			this.dateTimePickerTo = new System.Windows.Forms.DateTimePicker();
			this.buttonExtract = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.progressBarZip = new System.Windows.Forms.ProgressBar();
			this.toolTips = new System.Windows.Forms.ToolTip(this.components);
			this.labelProgress = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// dateTimePickerFrom
			// 
			this.dateTimePickerFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dateTimePickerFrom.Location = new System.Drawing.Point(93, 11);
			this.dateTimePickerFrom.Name = "dateTimePickerFrom";
			this.dateTimePickerFrom.Size = new System.Drawing.Size(113, 20);
			this.dateTimePickerFrom.TabIndex = 0;
			// 
			// labelFrom
			// 
			this.labelFrom.AutoSize = true;
			this.labelFrom.Location = new System.Drawing.Point(12, 11);
			this.labelFrom.Name = "labelFrom";
			this.labelFrom.Size = new System.Drawing.Size(33, 13);
			this.labelFrom.TabIndex = 1;
			this.labelFrom.Text = "From:";
			this.labelFrom.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelTo
			// 
			this.labelTo.AutoSize = true;
			this.labelTo.Location = new System.Drawing.Point(212, 11);
			this.labelTo.Name = "labelTo";
			this.labelTo.Size = new System.Drawing.Size(23, 13);
			this.labelTo.TabIndex = 2;
			this.labelTo.Text = "To:";
			this.labelTo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// dateTimePickerTo
			// 
			this.dateTimePickerTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dateTimePickerTo.Location = new System.Drawing.Point(285, 11);
			this.dateTimePickerTo.Name = "dateTimePickerTo";
			this.dateTimePickerTo.Size = new System.Drawing.Size(113, 20);
			this.dateTimePickerTo.TabIndex = 3;
			// 
			// buttonExtract
			// 
			this.buttonExtract.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonExtract.Location = new System.Drawing.Point(242, 117);
			this.buttonExtract.Name = "buttonExtract";
			this.buttonExtract.Size = new System.Drawing.Size(75, 23);
			this.buttonExtract.TabIndex = 4;
			this.buttonExtract.Text = "Extract";
			this.buttonExtract.UseVisualStyleBackColor = true;
			this.buttonExtract.Click += new System.EventHandler(this.OnExtractButtonClick);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.Location = new System.Drawing.Point(323, 117);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 5;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.OnCancelButtonClick);
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.DefaultExt = "zip";
			this.saveFileDialog1.Filter = "zip files |*.zip";
			this.saveFileDialog1.FilterIndex = 0;
			// 
			// progressBarZip
			// 
			this.progressBarZip.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.progressBarZip.Location = new System.Drawing.Point(12, 95);
			this.progressBarZip.Name = "progressBarZip";
			this.progressBarZip.Size = new System.Drawing.Size(386, 13);
			this.progressBarZip.TabIndex = 6;
			// 
			// labelProgress
			// 
			this.labelProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.labelProgress.Location = new System.Drawing.Point(12, 48);
			this.labelProgress.Name = "labelProgress";
			this.labelProgress.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.labelProgress.Size = new System.Drawing.Size(386, 39);
			this.labelProgress.TabIndex = 8;
			this.labelProgress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// LogExtractor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(410, 152);
			this.Controls.Add(this.labelProgress);
			this.Controls.Add(this.progressBarZip);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonExtract);
			this.Controls.Add(this.dateTimePickerTo);
			this.Controls.Add(this.labelTo);
			this.Controls.Add(this.labelFrom);
			this.Controls.Add(this.dateTimePickerFrom);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LogExtractor";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "LogExtractor";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
