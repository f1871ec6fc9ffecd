using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.UserInterface.UserControls;
using System.Windows.Forms;


namespace Norrato.TOFDS.Instrument.BonanzaTD
{
	/// <summary>
	/// An embeddable control that acts as a window into all the available
	/// status reports from an instrument library.
	/// </summary>
	/// <remarks>
	/// <para>This control contains a MiStatusBar which extends the normal status bar.</para>
	/// <para>Internally this status bar is constructed into a succession of fields arranged from left to right, showing - 
	/// in order - the overall state of the instrument, the elapsed time since the method was started, the pressure at
	/// the instrument's inlet, the temperatures of all heated zones, and then the flow rate for each pneumatic device.</para>
	/// </remarks>
	public class StatusBarControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Localized message ids used by this class
		/// </summary>
		enum MsgIds
		{
			ClockFormat				= 0,
		};

		private IntPtr				m_pHandle;
		private List<KeyValuePair<Delegate, object[]>> m_cmdQueue;
		private IMethodEngineWrapper			m_methodEngine			= null;
		private List<List<KeyValuePair<string, string>>>	m_listFields		= null;
		private List<int>				m_listWidths		= null;
		private ToolStripMenuItem				m_sender			= null;
		private Options					m_options			= null;
		private Container				components			= null;

		private MiStatusBar				miStatusBar;

		#region Construction  ==========================================================================================


		/// <summary>
		/// Default constructor
		/// </summary>
		/// <param name="sBase">identifier of the instrument that this control is to monitor</param>
		/// <param name="wrapper">Junction point to the library methods</param>
		/// <param name="sender">Icon from the UI representing this controller</param>
		/// <remarks>
		/// <para>The control loads the display options of the specified instrument; the list of displayed status items
		/// is built from the status reports that arrive.</para>
		/// <para>Upon initialization this control asks the method engine for this instrument to transmit its status
		/// if it is open.</para>
		/// </remarks>
		public StatusBarControl( string			sBase,
								 IMethodEngineWrapper wrapper,
								 ToolStripMenuItem sender )
		{
			try
			{
				m_pHandle					= IntPtr.Zero;
				m_cmdQueue					= new List<KeyValuePair<Delegate, object[]>>();

				m_options					= Options.GetOptions( sBase );
				m_listFields				= new List<List<KeyValuePair<string, string>>>();
				m_listWidths				= new List<int>();
				m_sender					= sender;


				/*
				 * Initialize data
				 */
				m_pHandle					= IntPtr.Zero;
				m_cmdQueue					= new List<KeyValuePair<Delegate, object[]>>();


				//
				// Required designer variable. Load the form from the resource file.
				//
				InitializeComponent();


				/*
				 * Initialize the methodEngine object
				 */
				m_methodEngine				= wrapper;
				// Subscribes before the status is requested so the first report is not missed;
				// until the handle exists that report is only queued.
				m_methodEngine.StatusUpdate	+= this.OnStatusUpdateEvent;

				if ( m_methodEngine.IsOpen )
				{
					m_methodEngine.TransmitEquipmentStatus();
				}


				// Attach handlers.
				this.Load					+= this.OnFormLoad;
				if ( m_sender != null )
				{
					m_sender.Checked		= true;
				}

				this.HandleCreated			+= this.OnUCHandleCreated;
				this.HandleDestroyed		+= this.OnUCHandleDestoyed;
			}
			catch
			{
				// Disposes the partly built control before the exception propagates.
				base.Dispose( true );

				throw;
			}
		}

		#endregion
		#region Windows Form Designer generated code

		private void ReleaseResources()
		{
			if ( null != components )
			{
				components.Dispose();
			}

			if ( m_methodEngine != null )
			{
				// Unsubscribes so the engine no longer calls into this control after disposal.
				m_methodEngine.StatusUpdate	-= this.OnStatusUpdateEvent;
			}
		}


		/// <summary>
		/// Windows message handling
		/// </summary>
		/// <summary>
		/// Invokes any cross thread calls that are passing through the command queue
		/// </summary>
		/// <param name="m"></param>
		protected override void WndProc( ref System.Windows.Forms.Message m )
		{
			Exception eFirst						= null;

			try
			{
				if ( m.Msg == 0x401 )	// WM_USER + 1
				{
					KeyValuePair<System.Delegate, object[]>[] pairs	= null;
					// Copies and clears the queue under the lock, then runs the entries outside
					// it. Delegates that run here, and other threads calling PostInvoke, therefore
					// never wait on this lock while a batch executes.
					lock( m_cmdQueue )
					{
						pairs						= m_cmdQueue.ToArray();
						m_cmdQueue.Clear();
					}

					for ( int i = 0; i < pairs.Length; ++i )
					{
						// The arguments array is passed as the parameter list, so each queued
						// array must match the target method's parameters. An exception from one
						// delegate ends this batch, and the entries after it were already removed
						// from the queue and do not run.
						pairs[i].Key.Method.Invoke( pairs[i].Key.Target, pairs[i].Value );
					}
				}
				else
				{
					base.WndProc( ref m );
				}
			}
			catch( Exception e )
			{
				eFirst						= e;
				Tracer.Exception( eFirst );
			}
		}


		private void OnUCHandleCreated( object sender, EventArgs e )
		{
			IntPtr pHandle						= this.Handle;
			m_pHandle							= pHandle;

			// PostInvoke only posts once a handle exists, so this first message drains anything
			// queued earlier, such as the status requested in the constructor.
			PostMessageW( m_pHandle, (uint)0x401, 0, 0 );		// PostMessage( m_hWnd, WM_USER + 1, 0, 0 );
		}

		
		private void OnUCHandleDestoyed( object sender, EventArgs e )
		{
			// With the handle zeroed, PostInvoke keeps queueing but posts nothing. The entries
			// wait until a new handle is created and its first message drains them.
			m_pHandle							= IntPtr.Zero;
		}


		[DllImport("user32.dll", EntryPoint = "PostMessageW")]
		private static extern int PostMessageW( IntPtr hWnd,
												uint Msg,
												int wParam,
												int lParam );


		[DllImport("user32", EntryPoint = "SetWindowPos")]
		private static extern int SetWindowPos( IntPtr pWnd,
												int hWndInsertAfter,
												int x,
												int y,
												int cx,
												int cy,
												int flags );


		/// <summary>
		/// Invokes the delegate method on the thread that created this window
		/// </summary>
		/// <param name="dg"></param>
		/// <param name="args"></param>
		/// <remarks>Required because the library that we are working with is single threaded where as the
		/// main window is multithreaded ( no pun intended ).  All updates to the main window have to
		/// happen on the thread that the main window was created on.  This method enables that to
		/// happen.</remarks>
		void PostInvoke( Delegate dg, params object[] args )
		{
			try
			{
				Monitor.Enter( m_cmdQueue );

				KeyValuePair<Delegate, object[]> kvp	= new KeyValuePair<Delegate,object[]>( dg, args );

				m_cmdQueue.Add( kvp );
			}
			finally
			{
				Monitor.Exit( m_cmdQueue );
			}

			// Posts one message per call, but WndProc drains the whole queue on the first one, so
			// later messages may find it empty.
			if ( this.IsHandleCreated && (!this.IsDisposed) && m_pHandle != IntPtr.Zero )
			{
				PostMessageW( m_pHandle, (uint)0x401, 0, 0 );		// PostMessage( m_hWnd, WM_USER + 1, 0, 0 );
			}
		}


		/// <summary>
		/// Performs various pre-display initialization activities once all the components that make
		/// up this form are fully loaded and ready for use.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnFormLoad( object sender, EventArgs e )
		{
			Exception eFirst						= null;
			Tracer.FunctionPrologue();


			try
			{
				miStatusBar.StatusBarDock		= m_options.StatusBarDockStyle;
				miStatusBar.AlwaysOnTop			= m_options.StatusBarAlwaysOnTop;
			}
			catch( Exception e1 )
			{
				eFirst							= e1;
				Tracer.Exception( eFirst );
			}

			Tracer.FunctionEpilogue();
		}


		/// <summary>
		/// Returns a value that indicates if the two arrays of flags are equal
		/// </summary>
		/// <param name="listFieldsA">first array</param>
		/// <param name="listFieldsB">second array</param>
		/// <returns>true if flags are equal, otherwise false</returns>
		private bool FieldListsEqual( List<List<KeyValuePair<string, string>>> listFieldsA,
									  List<List<KeyValuePair<string, string>>> listFieldsB )
		{
			// Compare lenth of outer lists first
			if ( listFieldsA.Count != listFieldsB.Count )
			{
				return false;
			}

			// Verify that all inner lists are of the same lengths
			for ( int i = 0; i < listFieldsA.Count; ++i )
			{
				if ( listFieldsA[i].Count != listFieldsB[i].Count )
				{
					return false;
				}

				for ( int j = 0; j < listFieldsA[i].Count; ++j )
				{
					KeyValuePair<string, string>	pairA		= listFieldsA[i][j];
					KeyValuePair<string, string>	pairB		= listFieldsB[i][j];

					if( string.Compare( pairA.Key, pairB.Key ) != 0 )
					{
						return false;
					}
				}
			}

			return true;
		}


		/// <summary>
		/// Extracts the fields from the back of the map into a simplified structure
		/// </summary>
		/// <param name="mapStatus">map containing the available statuses</param>
		/// <returns>representation of the fields in columns and rows</returns>
		private List<List<KeyValuePair<string, string>>> ExtractFieldList( Dictionary<string, object> mapStatus )
		{
			List<List<KeyValuePair<string, string>>>	listFields		= null;
			List<string>							listDevices		= null;
			List<string>							listDevice_Fields	= null;
			List<KeyValuePair<string, string[]>>		listSplits		= null;
				

			string[]								arrFields		= null;
			bool									bHasPressure	= false;
			bool									bHasFlowrate	= false;



			arrFields								= null;
			listDevices								= null;
			listFields								= new List<List<KeyValuePair<string, string>>>();

			/*
			 * First extract everything that looks like "component.field.parameter"
			 */
			listSplits								= new List<KeyValuePair<string, string[]>>();

			// Only keys with at least one '.' take part. Keys without one, such as "StateClock"
			// and "QueueStatus", are read directly by InvokedUpdateStatus.
			foreach ( string sKey in mapStatus.Keys )
			{
				arrFields							= sKey.Split( new char[]{'.'} );

				if ( arrFields.Length > 1 )
				{
					KeyValuePair<string, string[]>		pair			= new KeyValuePair<string,string[]>( sKey, arrFields );
					listSplits.Add( pair );

					// Scanning for these two flags stops once both are set.
					if (   (bHasPressure == false)
						|| (bHasFlowrate == false) )
					{
						if ( arrFields.Length > 2 )
						{
							if ( string.Compare( arrFields[2], "PressureReading" ) == 0 )
							{
								bHasPressure		= true;
							}
							else if (   ( string.Compare( arrFields[2], "FlowRate" ) == 0 )
								     || ( string.Compare( arrFields[2], "FlowRateSetpoint" ) == 0 ) )
							{
								bHasFlowrate		= true;
							}
						}
					}
				}
			}


			/*
			 * Now build a table of available components and their fields
			 */
			int	iRow									= 0;

			// Row layout: row 0 holds overall and per-device state, row 1 elapsed time, then an
			// optional pressure row, one temperature row per device, and an optional flow row
			// last. If "Oven.Zone1.TargetTemp" is enumerated before "Inlet.A.PressureReading", the
			// rows are [DeviceStatus, Oven..DeviceState, Inlet..DeviceState], [ElapsedTime],
			// [Pressure, Inlet.A.PressureReading], [Oven, Oven.Zone1.TargetTemp], [Inlet].
			listFields.Add( new List<KeyValuePair<string,string>>() );

			KeyValuePair<string, string>				pairStatus		= new KeyValuePair<string,string>( "DeviceStatus", "" );
			listFields[iRow].Add( pairStatus );

			//
			// Device States List
			//
			listDevices								= new List<string>();

			foreach ( KeyValuePair<string, string[]> pair in listSplits )
			{
				if ( !listDevices.Contains( pair.Value[0] ) )
				{
					// The empty middle segment lets InvokedUpdateStatus recover the device name
					// with IndexOf('.').
					KeyValuePair<string, string>		pairDevice		= new KeyValuePair<string,string>( pair.Value[0] + ".." + "DeviceState", "" );
					listFields[iRow].Add( pairDevice );

					listDevices.Add( pair.Value[0] );
				}
			}


			// Method Execution Status List
			iRow++;
			listFields.Add( new List<KeyValuePair<string, string>>() );

			KeyValuePair<string, string>				pairTime		= new KeyValuePair<string,string>( "ElapsedTime", "" );
			listFields[iRow].Add( pairTime );

			//
			// Pressure
			//
			if ( bHasPressure )
			{
				iRow++;
				listFields.Add( new List<KeyValuePair<string, string>>() );

				KeyValuePair<string, string>			pairPressure	= new KeyValuePair<string,string>( "Pressure", "" );
				listFields[iRow].Add( pairPressure );

				listDevices								= new List<string>();

				foreach ( KeyValuePair<string, string[]> pair in listSplits )
				{
					if ( !listDevices.Contains( pair.Value[0] ) )
					{
						listDevices.Add( pair.Value[0] );


						//
						// Look for components that actually have pressure transducers
						//
						listDevice_Fields			= new List<string>();

						foreach ( KeyValuePair<string, string[]> pair1 in listSplits )
						{
							if (   ( pair1.Value.Length > 2) 
								&& ( string.Compare( pair1.Value[0], pair.Value[0] ) == 0 )
								&& ( string.Compare( pair1.Value[2], "PressureReading" ) == 0 )
								&& !listDevice_Fields.Contains( pair1.Value[1] ) )
							{
								KeyValuePair<string, string>	pairComponent		= new KeyValuePair<string,string>( pair.Value[0] + "." + pair1.Value[1] + "." + "PressureReading", "" );
								listFields[iRow].Add( pairComponent );

								listDevice_Fields.Add( pair1.Value[1] );
							}
						}
					}
				}
			}


			//
			// Temperatures
			//
			listDevices								= new List<string>();

			foreach ( KeyValuePair<string, string[]> pair in listSplits )
			{
				if ( !listDevices.Contains( pair.Value[0] ) )
				{
					// Every device gets a temperature row, even one with no TargetTemp key, and
					// the row's first entry is the bare device name.
					iRow++;
					listDevices.Add( pair.Value[0] );
					listFields.Add( new List<KeyValuePair<string, string>>() );
					KeyValuePair<string, string>		pairDevice		= new KeyValuePair<string,string>( pair.Value[0], "" );
					listFields[iRow].Add( pairDevice );


					//
					// Look for components that actually have temperature sensors
					//
					listDevice_Fields			= new List<string>();

					foreach ( KeyValuePair<string, string[]> pair1 in listSplits )
					{
						if (   ( pair1.Value.Length > 2) 
							&& ( string.Compare( pair1.Value[0], pair.Value[0] ) == 0 )
							&& ( string.Compare( pair1.Value[2], "TargetTemp" ) == 0 )
							&& !listDevice_Fields.Contains( pair1.Value[1] ) )
						{
							KeyValuePair<string, string>	pairComponent		= new KeyValuePair<string,string>( pair.Value[0] + "." + pair1.Value[1] + ".TargetTemp", "" );
							listFields[iRow].Add( pairComponent );

							listDevice_Fields.Add( pair1.Value[1] );
						}
					}
				}
			}


			//
			// MFCs - last row holds the flow rate readings
			//
			if ( bHasFlowrate )
			{
				iRow++;
				listFields.Add( new List<KeyValuePair<string, string>>() );

				KeyValuePair<string, string>			pairPressure	= new KeyValuePair<string,string>( "MFCs", "" );
				listFields[iRow].Add( pairPressure );


				listDevices								= new List<string>();
				foreach ( KeyValuePair<string, string[]> pair in listSplits )
				{
					if ( !listDevices.Contains( pair.Value[0] ) )
					{
						listDevices.Add( pair.Value[0] );


						//
						// Look for components that actually have flow controllers
						//
						listDevice_Fields			= new List<string>();

						foreach ( KeyValuePair<string, string[]> pair1 in listSplits )
						{
							if ( pair1.Value.Length > 2 && ( string.Compare( pair1.Value[0], pair.Value[0] ) == 0 ) )
							{
								if (   ( string.Compare( pair1.Value[2], "FlowRate" ) == 0 ) 
									|| ( string.Compare( pair1.Value[2], "FlowRateSetpoint" ) == 0 ) )
								{
									if ( !listDevice_Fields.Contains( pair1.Value[1] ) )
									{
										// The key always ends in ".FlowRate", even when only a
										// setpoint was reported for that component.
										KeyValuePair<string, string>	pairComponent		= new KeyValuePair<string,string>( pair.Value[0] + "." + pair1.Value[1] + ".FlowRate", "" );
										listFields[iRow].Add( pairComponent );

										listDevice_Fields.Add( pair1.Value[1] );
									}
								}
							}
						}
					}
				}
			}

			return listFields;
		}


		#region Read-write reported state


		/// <summary>
		/// Sizes the MiStatusBar fields.
		/// </summary>
		/// <param name="listFields">Fields for which to size.</param>
		/// <returns>The list of field widths calculated.</returns>
		private List<int> InitializeStatusBar( List<List<KeyValuePair<string, string>>> listFields )
		{
			int									iWidth					= 0;
			string								sTemp					= null;
			Graphics							pGraphics				= null;
			List<int>							listWidths				= null;


			sTemp								= null;
			listWidths							= new List<int>();


			try
			{
				pGraphics						= this.CreateGraphics();


				/*
				 * Clear any remnants from the previous instrument type
				 */
				for ( short i = (short)miStatusBar.NumberOfFields; i > 0; --i )
				{
					miStatusBar.RemoveField( i );
				}


				/*
				 * First determine the widths of each of the columns
				 */
				for ( int i = 0; i < listFields.Count; ++i )
				{
					// First update the text shown in the UC ( mouse hover )
					BorderStyle						eRowBorders			= BorderStyle.Fixed3D;
					// Rows 1 and 2 get no border; all other rows use Fixed3D.
					switch ( i )
					{
						case 1:
						case 2:
                            {
                                eRowBorders = BorderStyle.None;
                            }break;
					}

					// Row 0 and a final flow row are fixed; all other rows are dynamic.
					Boolean							bColumnIsDynamic	= ( i == 0 ? false : true );

					if ( i == (listFields.Count - 1) )
					{
						KeyValuePair<string, string>	pairF		= listFields[i][0];
						if ( string.Compare( pairF.Key, "MFCs" ) == 0 )
						{
							bColumnIsDynamic							= false;
						}
					}

					// Rows 0 and 1 have no header. Other rows use their first key, such as
					// "Pressure", a device name or "MFCs".
					string							sHeader				= ( i < 2 ? string.Empty : listFields[i][0].Key );
					miStatusBar.AddField( sHeader, eRowBorders, false, bColumnIsDynamic );

					// Now update the row text shown in the UC ( mouse hover )
					eRowBorders										= BorderStyle.None;
					iWidth											= 0;
					for ( int j = 1; j < listFields[i].Count; ++j )
					{
						KeyValuePair<string, string>	pair		= listFields[i][j];
						sTemp										= pair.Key;

						if ( i == 0 )
						{
							// Row-0 labels keep the device name, so "Oven..DeviceState" becomes
							// "Oven: ". Other rows keep the middle segment, so
							// "Inlet.A.PressureReading" becomes "A".
							int								iIndex		= sTemp.IndexOf( '.' );
							if ( 0 <= iIndex )
							{
								sTemp									= sTemp.Substring( 0, iIndex );
							}

							sTemp										= sTemp + ": ";
						}
						else
						{
							int								iIndex		= sTemp.IndexOf( '.' );
							if ( 0 <= iIndex )
							{
								sTemp									= sTemp.Substring( iIndex + 1 );
							}

							iIndex											= sTemp.IndexOf( '.' );
							if ( 0 <= iIndex )
							{
								sTemp									= sTemp.Substring( 0, iIndex );
							}
						}

						int								iCalcWidth		= -1;
						if ( i == 0 )
						{
							// The width is the label plus a sample reading, measured in the status
							// bar font, so the sample sets the room for the longest expected
							// value.
							System.Drawing.SizeF	sizeT							= pGraphics.MeasureString( sTemp + "XXXXXXXXXXXXXX", miStatusBar.Font );
							iCalcWidth					= (int)( sizeT.Width );
						}
						else if ( i == 1 )
						{
							// |00:23:42| Standby
							iCalcWidth					= 48;
						}
						else if ( i == 2 )
						{
							// 15.0psi
							// 20.7psi
							System.Drawing.SizeF	sizeT							= pGraphics.MeasureString( sTemp + " 999.9psiX", miStatusBar.Font );
							iCalcWidth					= (int)( sizeT.Width );
						}
						else if ( i == listFields.Count - 1 )
						{
							System.Drawing.SizeF	sizeT							= pGraphics.MeasureString( sTemp + " 9,999.9/9,999.9mlX", miStatusBar.Font );
							iCalcWidth					= (int)( sizeT.Width );
						}
						else
						{
							System.Drawing.SizeF	sizeT							= pGraphics.MeasureString( sTemp + " 999.9/999.9XXX", miStatusBar.Font );
							iCalcWidth					= (int)( sizeT.Width );
						}

						if ( iCalcWidth > iWidth )
						{
							iWidth									= iCalcWidth;
						}


						// Determine the visibility of this reading row
						bool							bVisible		= m_options.GetStatusBarIsVisible( listFields[i][0].Key, j );

						// Trailing digits are stripped after the width was measured, so "Zone12"
						// is shown as "Zone", and a label made only of digits becomes empty.
						int								iChar			= sTemp.Length - 1;
						while ( 0 <= iChar && (sTemp[iChar] >= '0' && sTemp[iChar] <= '9') )
							--iChar;

						sTemp											= sTemp.Substring( 0, iChar + 1 );
						miStatusBar.AddFieldRow( i, sTemp, "", MiStatusBar.StatusBarIcons.None, bVisible );
					}

					// Add a little padding
					iWidth													+= 32;
					// The stored width leaves out the 117 floor, and InvokedUpdateStatus applies
					// it again. The elapsed time row measures 48, plus 32 padding gives 80, and it
					// is shown at 117.
					miStatusBar.SetFieldMinWidth( i, Math.Max( 117, iWidth ) );
					listWidths.Add( iWidth );
				}
			}
			finally
			{
				if ( null != pGraphics )
				{
					// Released in the finally block so the Graphics object does not outlive a
					// failed measurement.
					pGraphics.Dispose();
					pGraphics		= null;
				}
			}


			return listWidths;
		}


		#endregion


		#endregion
		#region Incoming update events from method engine  ==========================================================================================


		/// <summary>
		/// Updates the icons and displayed text 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		/// <remarks>
		/// <para>The method engine calls this method each time it sends a status update; the update is then handed
		/// to the Windows Message Pump</para>
		/// <para>The icon list is constructed by determining the device status showing that every component in the icon's grouping is ready</para>
		/// <para>The text field is populated in the order of field definitons in the status bar ( cycle through components to grab required status
		/// information in that exact order )</para>
		/// </remarks>
		private void OnStatusUpdateEvent( object sender, StatusUpdateEventArgs args )
		{
			Exception							eFirst				= null;
			List<StatusUpdateEventArgs>			listUpdates			= null;


			Tracer.FunctionPrologue();


			try
			{
				Monitor.Enter( m_cmdQueue );


				listUpdates							= new List<StatusUpdateEventArgs>();
				// Merges every update batch still waiting in the queue into one list, keeping
				// their order, and appends the new report last. At most one update entry is then
				// pending, and the UI thread handles reports in arrival order.
				for ( int i = 0; i < m_cmdQueue.Count; ++i )
				{
					if ( m_cmdQueue[i].Value.Length == 1 && typeof( List<StatusUpdateEventArgs> ).IsInstanceOfType( m_cmdQueue[i].Value[0] ) )
					{
						listUpdates.AddRange( (List<StatusUpdateEventArgs>)((KeyValuePair<Delegate, object[]>)m_cmdQueue[i]).Value[0] );

						// Steps the index back so the entry that slides into slot i after RemoveAt
						// is not skipped.
						int							iIndex			= i--;

						m_cmdQueue.RemoveAt( iIndex );
					}
				}

				listUpdates.Add( args );


				object[]							arrArgs				= new object[1];
				arrArgs[0]							= listUpdates;

				// The lock is still held here, and PostInvoke enters the same monitor again, which
				// Monitor allows on the owning thread.
				PostInvoke( new InvokedUpdateStatusInvoker( InvokedUpdateStatus ), arrArgs );
			}
			catch( Exception e )
			{
				eFirst							= e;
				Tracer.Exception( eFirst );
			}
			finally
			{
				Monitor.Exit( m_cmdQueue );
			}


			Tracer.FunctionEpilogue();
		}


		#region Method Completion  ==========================================================================================


		void InvokedUpdateStatus( List<StatusUpdateEventArgs> sData )
		{
			StatusUpdateEventArgs			args				= null;
			string							sText				= null;
			string							sKeyStatus			= null;
			string							sGroup				= null;
			string							sValue				= null;
			object							oValue				= null;

			Exception						eFirst				= null;
			Tracer.FunctionPrologue();


			try
			{
				// Reports that arrive while the control is hidden or has no handle are dropped,
				// not kept for later.
				if ( this.Disposing || !this.IsHandleCreated || !miStatusBar.IsHandleCreated || !this.Visible )
				{
					return;
				}

				bool	bRefreshUI								= false;
				foreach ( StatusUpdateEventArgs _args in sData )
				{
					args										= _args;


					/*
					 * Determine if we have a different set of status components to report
					 * from what we are currently showing in the UI.
					 */
					List<List<KeyValuePair<string, string>>>		listFields			= ExtractFieldList( args.StatusMap );
					// Only keys are compared, so the bar is rebuilt only when the set or order of
					// reported components changes. m_listFields starts empty and ExtractFieldList
					// always returns at least two rows, so the first report always builds the bar.
					if ( !FieldListsEqual( m_listFields, listFields ) )
					{
						m_listWidths											= InitializeStatusBar( listFields );
						m_listFields											= listFields;
						bRefreshUI												= true;
					}

					for ( short i = 0; i < miStatusBar.NumberOfFields; ++i )
					{
						// A row with no visible entries shrinks to 117; the others get their
						// measured width but never below 117. m_listWidths is indexed by field,
						// which relies on InitializeStatusBar adding exactly one field per row.
						int		iWidth											= ( miStatusBar.GetFieldVisibleRows( i + 1 ) == 0 ? 117 : Math.Max( 117, m_listWidths[i] ) );
						miStatusBar.SetFieldMinWidth( i, iWidth );
					}


					MiStatusBar.StatusBarIcons						eIcon				= MiStatusBar.StatusBarIcons.None;

					/*
					 * Update the status icons for each grouping of components
					 */
					// TOFMS only has two fields that are not constituents (DeviceStatus and ElapsedTime) before
					// any groupings are listed in the status bar.  Group2 status bar has three fields prior to
					// groupings. 
					int									iRowOffset			= 1;
					// The offset is 1 when only rows 0 and 1 precede the device rows, and 2 when a
					// pressure row sits at index 2.
					if ( m_listFields.Count > 2 && m_listFields[2].Count > 0 )
					{
						KeyValuePair<string, string>	pair			= m_listFields[2][0];
						if ( string.Compare( pair.Key, "Pressure" ) == 0 )
						{
							// Group2 pressure status
							iRowOffset							+= 1;
						}
					}

					Dictionary<string, KeyValuePair<int, MiStatusBar.StatusBarIcons>>	mapGroups		= new Dictionary<string,KeyValuePair<int,MiStatusBar.StatusBarIcons>>();
					for ( int i = 0; i < m_listFields.Count; ++i )
					{
						eIcon									= MiStatusBar.StatusBarIcons.Normal;
						for ( short j = 1; j < m_listFields[i].Count; ++j )
						{
							KeyValuePair<string, string>		fldList			= m_listFields[i][j];
							sKeyStatus											= fldList.Key;
							KeyValuePair<string, string>		fldSelect		= m_listFields[i][j];
							sText												= fldSelect.Value;
							string												sOldText		= sText;


							if ( i == 0 )
							{
								// Row-0 keys are always built with "..", so IndexOf('.') always
								// finds the end of the device name.
								sGroup											= sKeyStatus.Substring( 0, sKeyStatus.IndexOf( '.' ) );

								// Seed the dictionary
								if ( !mapGroups.ContainsKey( sGroup ) )
								{
									// Seeded from row 0, which is processed first, so later rows
									// find their group. The int is the entry's position in row 0.
									KeyValuePair<int, MiStatusBar.StatusBarIcons>	pairI			= new KeyValuePair<int,MiStatusBar.StatusBarIcons>( j, MiStatusBar.StatusBarIcons.Normal );
									mapGroups.Add( sGroup, pairI );
								}

								// Update the overall state
								if ( args.StatusMap.ContainsKey( sKeyStatus ) )
								{
									oValue										= args.StatusMap[sKeyStatus];
									if ( null != oValue )
										sText									= oValue.ToString();
								}

								// Device-level flags use the same double-dot form as the
								// DeviceState keys, such as "Oven..PurgeGas". Any value other than
								// "1" counts as off.
								string											sBaseKey		= sKeyStatus.Substring(0, sKeyStatus.IndexOf('.')) + "." + "." + "PurgeGas";
								if ( args.StatusMap.ContainsKey( sBaseKey ) )
								{
									oValue										= args.StatusMap[sBaseKey];
									if ( null != oValue && oValue.ToString() != "1" )
									{
										sText									= "Purge gas off";
									}
								}

								// Checked after the purge gas flag, so "Peltier timeout" wins when
								// both are off.
								sBaseKey										= sKeyStatus.Substring(0, sKeyStatus.IndexOf('.')) + "." + "." + "Peltier";
								if ( args.StatusMap.ContainsKey( sBaseKey ) )
								{
									oValue										= args.StatusMap[sBaseKey];
									if ( null != oValue && oValue.ToString() != "1" )
									{
										sText									= "Peltier timeout";
									}
								}


								eIcon											= MiStatusBar.StatusBarIcons.None;
							}
							else if ( i == 1 )
							{
								if ( args.StatusMap.ContainsKey( sKeyStatus ) )
								{
									oValue										= args.StatusMap[sKeyStatus];
									if ( null != oValue )
									{
										// Unboxing requires a boxed float. Any other type throws,
										// and the outer catch then ends the handling of this
										// report and all later ones in the batch; the same holds
										// for the other float casts below.
										float									fTime		= (float)oValue;
										sText									= fTime.ToString( "0.0" );
									}
								}

								if ( string.Compare( sText, "0.0" ) == 0 )
								{
									eIcon										= MiStatusBar.StatusBarIcons.Stopped;
								}
								else
								{
									eIcon										= MiStatusBar.StatusBarIcons.Running;
								}
							}
							else
							{
								bool											bHandled		= false;

								if ( i == 2 )	// Pressure has been confirmed to show up under the .0 index
								{
									KeyValuePair<string, string>		fldPressure	= m_listFields[i][0];
									if ( string.Compare( fldPressure.Key, "Pressure" ) == 0 )
									{
										if ( args.StatusMap.ContainsKey( sKeyStatus ) )
										{
											oValue									= args.StatusMap[sKeyStatus];
											if ( null != oValue )
											{
												float								fPressure	= (float)oValue;
												// Shown as, for example, "15.0psi".
												sText								= fPressure.ToString( "0.0" ) + "psi";
											}
										}


										// Pressures are disabled for gas flow monitoring currently - who would want that anyway?
										eIcon										= MiStatusBar.StatusBarIcons.None;
										bHandled									= true;
									}
								}

								if ( !bHandled && i == m_listFields.Count - 1 )
								{
									KeyValuePair<string, string>		fldMFC		= m_listFields[i][0];
									if ( string.Compare( fldMFC.Key, "MFCs" ) == 0 )
									{
										oValue										= null;
										if ( args.StatusMap.ContainsKey( sKeyStatus ) )
										{
											oValue									= args.StatusMap[sKeyStatus];
										}

										if ( null != oValue )
										{
											float								fRate		= (float)oValue;
											sText								= fRate.ToString( "0.0" ) + "/";
										}
										else
										{
											sText								= "???" + "/";
										}


										// Replaces the last segment, so "Mfc.A.FlowRate" pairs
										// with "Mfc.A.FlowRateSetpoint". The text reads like
										// "12.5/20.0ml/min", with "???" for either side that is
										// missing or null.
										string									sKey3		= sKeyStatus.Substring( 0, sKeyStatus.LastIndexOf( '.' ) ) + ".FlowRateSetpoint";
										oValue										= null;
										if ( args.StatusMap.ContainsKey( sKey3 ) )
										{
											oValue								= args.StatusMap[sKey3];
										}

										if ( null != oValue )
										{
											float								fRate		= (float)oValue;
											sText								= sText + fRate.ToString( "0.0" ) + "ml/min";
										}
										else
										{
											sText								= sText + "???" + "ml/min";
										}


										eIcon									= MiStatusBar.StatusBarIcons.None;
										bHandled								= true;
									}
								}


								if ( !bHandled )
								{
									// Update the overall state of each device grouping
									sValue											= sKeyStatus.Substring( 0, sKeyStatus.IndexOf( '.' ) );

									// For "Oven.Zone1.TargetTemp" this reads "Oven.Zone1.HeaterOn"
									// and "Oven.Zone1.CurrentTemp". A component with no HeaterOn
									// entry in this report gets no new text or icon.
									string											sKeyT		= sKeyStatus.Substring(0, sKeyStatus.LastIndexOf('.')) + ".HeaterOn";
									if ( args.StatusMap.ContainsKey( sKeyT ) )
									{
										bool										bHeater		= false;
										oValue											= args.StatusMap[sKeyT];
										if ( null != oValue )
										{
											// Determine the need to show a heater in ON state or not
											bHeater										= (bool)oValue;
										}

										sKeyT											= sKeyStatus.Substring(0, sKeyStatus.LastIndexOf('.')) + ".CurrentTemp";
										float										fCached;
										if ( args.StatusMap.ContainsKey( sKeyT ) )
										{
											oValue										= args.StatusMap[sKeyT];
											if ( null != oValue )
											{
												fCached										= (float)oValue;
												sText										= fCached.ToString( "0.0" );
											}
											else
											{
												fCached										= float.NaN;
												sText										= "???";
											}
										}
										else
										{
											fCached											= float.NaN;
											sText											= "???";
										}

										// Determine if temperature heater is shown as ON/OFF along with target temperature
										if ( bHeater == false )
										{
											// With the heater off the text reads like "148.5°C
											// (Off)" with the Inactive icon; with it on, like
											// "148.5/150.0°C".
											sText											= sText + "°C (Off)";
											eIcon											= MiStatusBar.StatusBarIcons.Inactive;
										}
										else
										{
											eIcon											= MiStatusBar.StatusBarIcons.Inactive;

											oValue											= null;
											if ( args.StatusMap.ContainsKey( sKeyStatus ) )
											{
												oValue										= args.StatusMap[sKeyStatus];
											}

											if ( null != oValue )
											{
												float								fTarget		= (float)oValue;

												// Update Icon
												if ( !float.IsNaN( fCached ) )
												{
													// Current minus target, with a band of ±2.0. 140.0
													// against 150.0 gives -10.0 and HeatUp; 151.5
													// against 150.0 gives 1.5 and Inactive; 153.0 gives
													// 3.0 and Cool.
													fCached									-= fTarget;
													if ( fCached < -2.0 )
													{
														eIcon								= MiStatusBar.StatusBarIcons.HeatUp;
													}
													else if ( fCached > 2.0 )
													{
														eIcon								= MiStatusBar.StatusBarIcons.Cool;
													}
													else
													{
														eIcon								= MiStatusBar.StatusBarIcons.Inactive;
													}
												}

												// Update Text
												sText										= sText + "/" + fTarget.ToString( "0.0" ) + "°C";
											}
											else
											{
												sText										= sText + "/???°C";
											}
										}

										// A missing or null current temperature overrides whatever
										// icon was chosen above with NotReady.
										if ( float.IsNaN( fCached ) )
										{
											eIcon											= MiStatusBar.StatusBarIcons.NotReady;
										}

										// Carry the component state over to its grouping
										if ( mapGroups.ContainsKey( sValue ) )
										{
											KeyValuePair<int, MiStatusBar.StatusBarIcons>	pairG		= mapGroups[sValue];
											// Only a Normal or Inactive group state is replaced,
											// so the first HeatUp, Cool or NotReady from any
											// component of the group is kept.
											if (   pairG.Value == MiStatusBar.StatusBarIcons.Inactive
												|| pairG.Value == MiStatusBar.StatusBarIcons.Normal )
											{
												mapGroups[sValue]							= new KeyValuePair<int,MiStatusBar.StatusBarIcons>( pairG.Key, eIcon );
											}
										}
									}
								}
							}

							if ( string.Compare( sText, sOldText ) != 0 )
							{
								miStatusBar.SetFieldRow( i, j, sText, false, eIcon, false );
							}
						}
					}

					/*
					 * Update the grouping icons that aggregate the status provided by one or more components
					 */
					foreach ( string sKey in mapGroups.Keys )
					{
						eIcon			= MiStatusBar.StatusBarIcons.Normal;

						KeyValuePair<int, MiStatusBar.StatusBarIcons>		pairM		= mapGroups[sKey];
						// Finds the group's device-state entry in row 0 and reads its reported
						// value from this status update.
						foreach ( KeyValuePair<string, string> pairDS in m_listFields[0] )
						{
							if ( pairDS.Key == sKey + ".." + "DeviceState" )
							{
								if (   args.StatusMap.ContainsKey( pairDS.Key )
									&& args.StatusMap[pairDS.Key] != null
									&& args.StatusMap[pairDS.Key].ToString() != "Ready" )
								{
									eIcon	= MiStatusBar.StatusBarIcons.NotReady;
								}

								break;
							}
						}


						if ( eIcon == MiStatusBar.StatusBarIcons.Normal )
						{
							KeyValuePair<int, MiStatusBar.StatusBarIcons>	pairCheck		= mapGroups[sKey];
							eIcon												= pairCheck.Value;
						}


						KeyValuePair<int, MiStatusBar.StatusBarIcons>		pairR		= mapGroups[sKey];
						// The aggregated icon is written both to the device's entry in row 0 and
						// to the header of its temperature row.
						miStatusBar.SetFieldRow( 0, pairR.Key, sKey, true, eIcon, false );

						KeyValuePair<int, MiStatusBar.StatusBarIcons>		pairC		= mapGroups[sKey];
						miStatusBar.SetFieldRow( pairC.Key + iRowOffset, 0, sKey, true, eIcon, true );
					}


					/*
					 * Redraw elapsed time counter - updated for TOFMS only each time a new method step is started
					 */
					if ( args.StatusMap.ContainsKey( "StateClock" ) && args.StatusMap["StateClock"] != null )
					{
						// A positive clock shows Running; zero, a negative value or a missing
						// entry shows Stopped.
						float									fElapsedTime			= (float)args.StatusMap["StateClock"];
						if ( fElapsedTime > 0 )
						{
							miStatusBar.SetFieldRow( 1, 0, Localization.LocalizeString( MsgIds.ClockFormat, fElapsedTime ), false, MiStatusBar.StatusBarIcons.Running, true );
						}
						else
						{
							miStatusBar.SetFieldRow( 1, 0, Localization.LocalizeString( MsgIds.ClockFormat, fElapsedTime ), false, MiStatusBar.StatusBarIcons.Stopped, true );
						}
					}
					else
					{
						miStatusBar.SetFieldRow( 1, 0, Localization.LocalizeString( MsgIds.ClockFormat, 0.0f ), false, MiStatusBar.StatusBarIcons.Stopped, true );
					}


					/*
					 * Redraw overall device status 
					 */
					if ( args.StatusMap.ContainsKey( "QueueStatus" ) && args.StatusMap["QueueStatus"] != null )
					{
						string									sDeviceStatus			= args.StatusMap["QueueStatus"].ToString();
						// "Idle" is shown as "Standby", which is also the text when no queue
						// status is reported.
						if ( sDeviceStatus == "Idle" )
							sDeviceStatus = "Standby";
						miStatusBar.SetFieldRow( 0, 0, sDeviceStatus, true, MiStatusBar.StatusBarIcons.None, true );
					}
					else
					{
						miStatusBar.SetFieldRow( 0, 0, "Standby", true, MiStatusBar.StatusBarIcons.None, true );
					}
				}


				/*
				 * Now dock this as the user requested
				 */
				if ( bRefreshUI )
				{
					// Dock and always-on-top are applied again only after the fields were rebuilt,
					// in addition to once at load.
					miStatusBar.StatusBarDock		= m_options.StatusBarDockStyle;
					miStatusBar.AlwaysOnTop			= m_options.StatusBarAlwaysOnTop;
				}
			}
			catch( Exception e1 )
			{
				eFirst							= e1;
				Tracer.Exception( eFirst );
			}

			Tracer.FunctionEpilogue();
		}


		#endregion
		/// <summary>
		/// Matches InvokedUpdateStatus. OnStatusUpdateEvent recognises pending update entries by
		/// their single List&lt;StatusUpdateEventArgs&gt; argument.
		/// </summary>
		private delegate void InvokedUpdateStatusInvoker( List<StatusUpdateEventArgs> sData );
		#endregion

		private void InitializeComponent()
		{
			this.miStatusBar = new Norrato.TOFDS.UserInterface.UserControls.MiStatusBar();
			this.SuspendLayout();
			// 
			// miStatusBar
			// 
			this.miStatusBar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.miStatusBar.Enabled = true;
			this.miStatusBar.Location = new System.Drawing.Point(0, 0);
			this.miStatusBar.Name = "miStatusBar";
			this.miStatusBar.Size = new System.Drawing.Size(783, 106);
			this.miStatusBar.TabIndex = 0;
			// 
			// StatusBarControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(1283, 106);
			this.Controls.Add(this.miStatusBar);
			this.Font = new System.Drawing.Font("MS Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "StatusBarControl";
			this.ResumeLayout(false);

		}

		protected override void Dispose( [MarshalAs( UnmanagedType.U1 )] bool bIsDisposing )
		{
			if ( bIsDisposing )
			{
				try { ReleaseResources(); }
				finally { base.Dispose( true ); }
			}
			else
			{
				base.Dispose( false );
			}
		}
	}
}
