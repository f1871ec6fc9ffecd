/*
 * Emulates a CouloChem III instrument link in software. Commands sent through the three Send
 * overloads are answered at once with text pushed to Driver.OnTextModeResponse, and set commands
 * check ranges and update in-memory system, DC and pulse settings that later queries report back.
 * Connect starts a writer thread, which drains Driver.Main's send queue every 10 ms, and a reader
 * thread, which replays a recorded demo file in real time and calls Driver.Main.DoPoll once per
 * poll interval. A non-zero DATA,SET opens the demo file through StartDemoDataStream, and zero
 * closes it through StopDemoDataStream; the demo reader fields are shared with the reader thread
 * and guarded by locking this instance. Attach must run first, because responses go through the
 * Driver it stores.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Threading;
using Mivotor.CouloChemIII.Properties;

namespace Mivotor.CouloChemIII
{
	/// <summary>
	/// Stands in for real hardware behind ICouloChemIII_Comm; Dispose releases only the demo file
	/// handles, and the two threads end only through Disconnect or their own error handling.
	/// </summary>
	internal class CouloChemIII_Comm_Emul : ICouloChemIII_Comm, IDisposable
	{
		/// <summary>
		/// Background loop that pushes the driver's queued outgoing commands; Connect creates it
		/// and Disconnect stops and joins it.
		/// </summary>
		internal class CouloChemIIIWriter
		{
			/// <summary>
			/// Cleared by Stop; the loop sees it at its next check, after the current
			/// ProcessSendQueue call and the 10 ms sleep.
			/// </summary>
			private bool m_keepgoing;
			private readonly CouloChemIII_Comm_Emul m_comm;

			public CouloChemIIIWriter(CouloChemIII_Comm_Emul comm)
			{
				m_comm = comm;
				m_keepgoing = true;
			}

			public void Stop()
			{
				m_keepgoing = false;
			}

			/// <summary>
			/// Thread body: calls ProcessSendQueue every 10 ms until stopped. Any exception ends
			/// the loop after auditing it and dropping the DDK connection.
			/// </summary>
			public void FrameSendThread()
			{
				while (m_keepgoing)
				{
					try
					{
						m_comm.Driver.Main.ProcessSendQueue();
						// The sleep sets the cadence of the send queue and keeps the loop from
						// spinning.
						Thread.Sleep(10);
					}
					catch (Exception ex)
					{
						// The message is audited at Abort level and the stack trace separately at
						// Debug level, so the full trace shows only in debug output.
						m_comm.Driver.Main.Device.AuditMessage(
							Torrerix.Symbols.AuditLevel.Abort,
							ex.Message);
						m_comm.Driver.Main.Device.AuditMessage(
							Torrerix.Symbols.AuditLevel.Debug,
							Resources.Exception_writer_thread + ex.StackTrace);
						// Stop must come before Disconnect so that this loop ends even though the
						// exception is not rethrown.
						Stop();
						m_comm.Driver.DDK.Disconnect();
					}
				}
			}
		}

		/// <summary>
		/// Background loop that replays the demo file against wall-clock time and drives the
		/// driver's periodic poll; Connect creates it and Disconnect stops and joins it.
		/// </summary>
		internal class CouloChemIIIReader
		{
			private bool m_keepgoing;
			private readonly CouloChemIII_Comm_Emul m_comm;

			public CouloChemIIIReader(CouloChemIII_Comm_Emul comm)
			{
				m_comm = comm;
				m_keepgoing = true;
			}

			public void Stop()
			{
				m_keepgoing = false;
			}

			/// <summary>
			/// Thread body. Each 10 ms pass delivers every demo record that is due, then calls
			/// DoPoll if a poll interval has passed. A truncated record ends the replay but not the
			/// thread; any other exception stops the thread and disconnects.
			/// </summary>
			public void FrameReadThread()
			{
				// Starts at thread start, so the first DoPoll comes one full poll interval after
				// Connect.
				DateTime lastPollTime = DateTime.Now;

				while (m_keepgoing)
				{
					try
					{
						// Same lock object that StartDemoDataStream and CleanupDemoReader take, so
						// the reader cannot be closed or replaced in the middle of a record.
						lock (m_comm)
						{
							// m_mayRead is true only between StartDemoDataStream and the next
							// CleanupDemoReader; with no demo file path the reader stays null and
							// nothing is replayed.
							if (m_comm.m_demoReader != null &&
								m_comm.m_mayRead)
							{
								bool doloop;
								// Repeats while records are overdue, so after a slow pass several
								// records are delivered back to back until the file catches up
								// with the clock.
								do
								{
									doloop = false;
									// Wall time since the stream started, compared with the
									// current record's offset from the first record in the file.
									TimeSpan timeNow = DateTime.Now - m_comm.m_demoStartTime;
									TimeSpan isupd = m_comm.m_demoCurrentFrameTime - m_comm.m_demoFirstFrameTime;
									// Example: first stamp 10:00:00, current record stamped
									// 10:00:02, so isupd is 2 s; the record is delivered once more
									// than 2 s of wall time have passed since StartDemoDataStream.
									if (timeNow > isupd)
									{
										// Each record is an Int32 id, a string only when the id is
										// negative, then the Int64 stamp of the next record; the
										// file starts with one Int64 stamp read by
										// StartDemoDataStream.
										int id = m_comm.m_demoReader.ReadInt32();
										// Only negative ids carry a payload, and it is passed on
										// exactly like an instrument text reply; non-negative ids
										// are consumed and dropped.
										if (id < 0)
										{
											string response = m_comm.m_demoReader.ReadString();
											m_comm.Driver.OnTextModeResponse(response);
										}
										try
										{
											// The next stamp is shifted by the loop offset, so
											// stamps on a second pass continue from where the
											// first pass ended instead of jumping back.
											m_comm.m_demoCurrentFrameTime =
												DateTime.FromBinary(m_comm.m_demoReader.ReadInt64()) +
												m_comm.m_demoLoopOffset;
										}
										catch (EndOfStreamException)
										{
											// End of file: the offset becomes the current record's
											// distance from the first stamp, which already
											// includes any earlier offset, so each pass adds its
											// length. Example: after a 60 s file the offset is 60
											// s; after the second pass it is 120 s.
											m_comm.m_demoLoopOffset = isupd;
											// Rewinds to the file start and skips the leading
											// stamp so that the next read lands on the first
											// record's id.
											m_comm.m_demoReader.BaseStream.Seek(0, SeekOrigin.Begin);
											m_comm.m_demoReader.ReadInt64(); // skip over first time
											// Resets Main's hour count and its previous-minute and
											// previous-timestamp values as the replay restarts
											// from the beginning.
											m_comm.Driver.Main.m_hours = 0;
											m_comm.Driver.Main.m_previousMinutes = null;
											m_comm.Driver.Main.m_previousTimestampMs = null;
										}
										// m_demoCurrentFrameTime is unchanged after a rewind, so
										// the first record of the new pass is due at once and the
										// loop continues immediately.
										doloop = true;
									} // if (timeNow > isupd)
								} while (doloop);
							} // if demo reader active
						} // lock

						// Polling runs outside the lock and whether or not a demo stream is
						// active. Example: with PollIntervalMs 500, DoPoll runs on the first pass
						// after more than 500 ms since the last poll.
						bool gotmeasurement = (DateTime.Now - lastPollTime).TotalMilliseconds > m_comm.Driver.PollIntervalMs;
						if (gotmeasurement)
						{
							m_comm.Driver.Main.DoPoll();
							lastPollTime = DateTime.Now;
						}

						Thread.Sleep(10);
					}
					catch (EndOfStreamException eose)
					{
						// Reached when the file ends inside a record (id or string), which the
						// inner catch does not cover. It tells the driver no more data will come
						// and closes the demo file, but the thread keeps running and polling.
						m_comm.Driver.Main.Device.AuditMessage(
							Torrerix.Symbols.AuditLevel.Error,
							eose.Message);
						m_comm.Driver.NoMoreData();
						m_comm.CleanupDemoReader();
					}
					catch (Exception ex)
					{
						// Any other failure is audited like in the writer, stops this loop and
						// drops the DDK connection.
						m_comm.Driver.Main.Device.AuditMessage(
							Torrerix.Symbols.AuditLevel.Abort,
							ex.Message);
						m_comm.Driver.Main.Device.AuditMessage(
							Torrerix.Symbols.AuditLevel.Debug,
							Resources.Exception_reader_thread + ex.StackTrace);
						Stop();
						m_comm.Driver.DDK.Disconnect();
					}
				}
			}
		}

		/// <summary>
		/// Set by Attach; every response and the reader and writer threads go through it.
		/// </summary>
		private Driver m_driver;

		private CouloChemIIIWriter m_writer;
		private Thread m_writerThread;
		private CouloChemIIIReader m_reader;
		private Thread m_readerThread;

		/// <summary>
		/// Channels currently started; used as a reference count so that acquisition starts with
		/// the first channel and stops with the last.
		/// </summary>
		private ArrayList m_runningChannels;

		/// <summary>
		/// Demo replay state, written under lock(this) by StartDemoDataStream and CleanupDemoReader
		/// and read by the reader thread under the same lock.
		/// </summary>
		private FileStream m_demoFile;
		private BinaryReader m_demoReader;
		/// <summary>
		/// Wall-clock time the current replay started.
		/// </summary>
		private DateTime m_demoStartTime;
		/// <summary>
		/// Stamp from the file header; all record times are measured from it.
		/// </summary>
		private DateTime m_demoFirstFrameTime;
		/// <summary>
		/// Stamp of the next record waiting to be delivered, already shifted by m_demoLoopOffset.
		/// </summary>
		private DateTime m_demoCurrentFrameTime;
		/// <summary>
		/// Total file time covered by completed replay passes; zero until the first rewind.
		/// </summary>
		private TimeSpan m_demoLoopOffset;
		/// <summary>
		/// Gate for the reader thread: set last in StartDemoDataStream and cleared first in
		/// CleanupDemoReader.
		/// </summary>
		private bool m_mayRead;

		/// <summary>
		/// Also resets the running-channel list, so channels started before a re-attach are
		/// forgotten.
		/// </summary>
		public void Attach(Driver drv)
		{
			m_driver = drv;
			m_runningChannels = new ArrayList();
		}

		/// <summary>
		/// Nothing to release here: threads stop in Disconnect, and the demo file closes in
		/// CleanupDemoReader or Dispose.
		/// </summary>
		public void Detach()
		{
		}

		/// <summary>
		/// The reader starts before the writer; each thread gets a fresh worker object with its
		/// loop flag set.
		/// </summary>
		public void Connect()
		{
			m_reader = new CouloChemIIIReader(this);
			m_readerThread = new Thread(m_reader.FrameReadThread)
			{
				Name = "CouloChemIII.Driver.CouloChemIII_Comm_Emul.ReaderThread"
			};
			m_readerThread.Start();

			m_writer = new CouloChemIIIWriter(this);
			m_writerThread = new Thread(m_writer.FrameSendThread)
			{
				Name = "CouloChemIII.Driver.CouloChemIII_Comm_Emul.WriterThread"
			};
			m_writerThread.Start();
		}

		/// <summary>
		/// The writer is stopped and joined before the reader, and each Join blocks until that
		/// thread's loop has seen its flag.
		/// </summary>
		public void Disconnect()
		{
			m_writer.Stop();
			m_writerThread.Join();
			m_reader.Stop();
			m_readerThread.Join();
		}

		/// <summary>
		/// Reported as the first DC status field and the second pulse status field.
		/// </summary>
		private readonly int m_inputs = 7;

		// --- system --------------------------

		private int m_contacts;
		/// <summary>
		/// Starting heater values reported by the HEAT queries until a set command changes them.
		/// </summary>
		private int m_heatPower = 1;
		private int m_heatTemp = 32;

		/// <summary>
		/// Query overload: answers fixed system replies or the currently stored settings, and
		/// unknown ids get "ERROR,2,command unknown".
		/// </summary>
		public void Send(string id)
		{
			switch (id)
			{
				case "SYSTEM:REMOTE,VERSION":
					// Fixed reply; no version value is kept in state.
					Driver.OnTextModeResponse("SYSTEM,REMOTE,VERSION,\"11.22.33\",0,0,12345,1,52227");
					break;
				case "SYSTEM:STATUS":
				{
					// Bit mask built from configuration: DC mode adds 1, pulse mode 2 and a
					// configured thermal organizer 4. Example: DC plus thermal organizer gives 5.
					int state = 0;
					if (Driver.Cfg.IsDcMode())
						state += 1;
					if (Driver.Cfg.IsPulseMode())
						state += 2;
					if (Driver.Cfg.IsThermalOrganizerConfigured())
						state += 4;
					Driver.OnTextModeResponse("SYSTEM,STATUS,1000,8,0,0,0," + state.ToString(CultureInfo.InvariantCulture));
					break;
				}
				case "SYSTEM:SELFTEST":
					Driver.OnTextModeResponse("SYSTEM,SELFTEST,0,0,0,0,0,0,1000");
					break;
				case "SYSTEM:REMOTE,NORM":
					Driver.OnTextModeResponse("SYSTEM,REMOTE,NORM,0");
					break;
				case "SYSTEM:REMOTE,LOCK":
					Driver.OnTextModeResponse("SYSTEM,REMOTE,LOCK,0");
					break;
				case "SYSTEM:CELLS":
					Driver.OnTextModeResponse("SYSTEM,CELLS,0");
					break;
				case "SYSTEM:HEAT,TEMP":
					Driver.OnTextModeResponse("SYSTEM,HEAT,TEMP," + m_heatTemp.ToString(CultureInfo.InvariantCulture));
					break;
				case "SYSTEM:HEAT,DISPLAY":
					Driver.OnTextModeResponse("SYSTEM,HEAT,DISPLAY," + m_heatTemp.ToString(CultureInfo.InvariantCulture)
						 + ",\"\"");
					break;
				case "SYSTEM:HEAT,STATUS":
					Driver.OnTextModeResponse("SYSTEM,HEAT,STATUS,1");
					break;
				case "SYSTEM:HEAT,POWER":
					Driver.OnTextModeResponse("SYSTEM,HEAT,POWER," + m_heatPower.ToString(CultureInfo.InvariantCulture));
					break;
				case "SYSTEM:CONTACT,1":
					Driver.OnTextModeResponse("SYSTEM,CONTACT,1,0");
					break;
				case "SYSTEM:CONTACT,2":
					Driver.OnTextModeResponse("SYSTEM,CONTACT,2,0");
					break;
				case "SYSTEM:CONTACT,3":
					Driver.OnTextModeResponse("SYSTEM,CONTACT,3,0");
					break;
				case "SYSTEM:CONTACT,4":
					Driver.OnTextModeResponse("SYSTEM,CONTACT,4,0");
					break;
				case "SYSTEM:CONTACT,5":
					Driver.OnTextModeResponse("SYSTEM,CONTACT,5,0");
					break;

				// --- DC ------------------------------

				case "DC:FETCH,STATUS":
				{
					string response = string.Empty;
					// m_chan is 1 or 2 (default 2, and DC:CHAN accepts only 1..2), giving 12
					// fields for one channel and 19 for two.
					if (m_chan == 1)
					{
						// The stored filter index is reported one lower, with 0 wrapping to 6.
						// Example: the default 5 is reported as 4, and 0 is reported as 6.
						int filt = m_filt1 - 1;
						if (filt == -1)
							filt = 6;
						response = String.Format(CultureInfo.InvariantCulture,
							"DC,FETCH,STATUS,{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11}",
							m_inputs, m_contacts, m_dcBflag, m_gpotl, m_gcur, m_gain1,
							m_dcPotl1, m_out1, filt, m_off1, m_limit1, m_azcur1);
					}
					if (m_chan == 2)
					{						
						int filt1 = m_filt1 - 1;
						if (filt1 == -1)
							filt1 = 6;
						int filt2 = m_filt2 - 1;
						if (filt2 == -1)
							filt2 = 6;
						response = String.Format(CultureInfo.InvariantCulture,
							"DC,FETCH,STATUS,{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16},{17},{18}",
							m_inputs, m_contacts, m_dcBflag, m_gpotl, m_gcur, m_gain1, m_gain2,
							m_dcPotl1, m_dcPotl2, m_out1, m_out2, filt1, filt2,
							m_off1, m_off2, m_limit1, m_limit2, m_azcur1, m_azcur2);
					}
					Driver.OnTextModeResponse(response);
					break;
				}
				case "DC:CHAN":
					Driver.OnTextModeResponse("DC,CHAN," + m_chan.ToString(CultureInfo.InvariantCulture));
					break;
				case "DC:GUARD":
					Driver.OnTextModeResponse("DC,GUARD," + m_gpotl.ToString(CultureInfo.InvariantCulture));
					break;
				case "DC:CELLS":
					Driver.OnTextModeResponse("DC,CELLS,0");
					break;
				case "DC:AUTOZ":
					Driver.OnTextModeResponse("DC,AUTOZ,0");
					break;
				case "DC:DATA,SET":
					Driver.OnTextModeResponse("DC,DATA,SET,0");
					break;
				case "DC:POTL1":
					Driver.OnTextModeResponse("DC,POTL1," + m_dcPotl1.ToString(CultureInfo.InvariantCulture));
					break;
				case "DC:RANGE1":
					Driver.OnTextModeResponse("DC,RANGE1," + m_gain1.ToString(CultureInfo.InvariantCulture));
					break;
				case "DC:FILTER1":
					Driver.OnTextModeResponse("DC,FILTER1," + m_filt1.ToString(CultureInfo.InvariantCulture));
					break;
				case "DC:OFFSET1":
					Driver.OnTextModeResponse("DC,OFFSET1," + m_off1.ToString(CultureInfo.InvariantCulture));
					break;
				case "DC:OUTPUT1":
					Driver.OnTextModeResponse("DC,OUTPUT1," + m_out1.ToString(CultureInfo.InvariantCulture));
					break;
				case "DC:POTL2":
					Driver.OnTextModeResponse("DC,POTL2," + m_dcPotl2.ToString(CultureInfo.InvariantCulture));
					break;
				case "DC:RANGE2":
					Driver.OnTextModeResponse("DC,RANGE2," + m_gain2.ToString(CultureInfo.InvariantCulture));
					break;
				case "DC:FILTER2":
					Driver.OnTextModeResponse("DC,FILTER2," + m_filt2.ToString(CultureInfo.InvariantCulture));
					break;
				case "DC:OFFSET2":
					Driver.OnTextModeResponse("DC,OFFSET2," + m_off2.ToString(CultureInfo.InvariantCulture));
					break;
				case "DC:OUTPUT2":
					Driver.OnTextModeResponse("DC,OUTPUT2," + m_out2.ToString(CultureInfo.InvariantCulture));
					break;

				// --- pulses ------------------------------

				case "PULSE:FETCH,STATUS":
				{
					int fraction = 0;
					// The pulse flag word is written in hex by {3:x}: the default 12 gives "c",
					// and with the 512 cell bit set it gives "20c". The fractional current values
					// use invariant formatting.
					string response = String.Format(CultureInfo.InvariantCulture,
						"PULSE,FETCH,STATUS,{0},{1},{2},{3:x},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16},{17},{18}",
						fraction, m_inputs, m_contacts, m_bflag, m_time1, m_time2, m_time3, m_time4,
						m_potl1, m_potl2, m_potl3, m_potl4, m_delay, m_range, m_filter, m_outv, m_off,
						m_azcur, m_limit);
					Driver.OnTextModeResponse(response);
					break;
				}
				case "PULSE:DOWNLOAD":
					// Four leading zeros stand in the mode, calibration and gate fields; the tail
					// order (output, offset, filter) differs from FETCH,STATUS (filter, output,
					// offset).
					Driver.OnTextModeResponse("PULSE,DOWNLOAD,0,0,0,0,"
						+ m_time1.ToString(CultureInfo.InvariantCulture) + ","
						+ m_time2.ToString(CultureInfo.InvariantCulture) + ","
						+ m_time3.ToString(CultureInfo.InvariantCulture) + ","
						+ m_time4.ToString(CultureInfo.InvariantCulture) + ","
						+ m_potl1.ToString(CultureInfo.InvariantCulture) + ","
						+ m_potl2.ToString(CultureInfo.InvariantCulture) + ","
						+ m_potl3.ToString(CultureInfo.InvariantCulture) + ","
						+ m_potl4.ToString(CultureInfo.InvariantCulture) + ","
						+ m_delay.ToString(CultureInfo.InvariantCulture) + ","
						+ m_range.ToString(CultureInfo.InvariantCulture) + ","
						+ m_outv.ToString(CultureInfo.InvariantCulture) + ","
						+ m_off.ToString(CultureInfo.InvariantCulture) + ","
						+ m_filter.ToString(CultureInfo.InvariantCulture));
					break;
				case "PULSE:SETPOINT,1":
					Driver.OnTextModeResponse("PULSE,SETPOINT,1,"
						+ m_potl1.ToString(CultureInfo.InvariantCulture) + ","
						+ m_time1.ToString(CultureInfo.InvariantCulture));
					break;
				case "PULSE:SETPOINT,2":
					Driver.OnTextModeResponse("PULSE,SETPOINT,2,"
						+ m_potl2.ToString(CultureInfo.InvariantCulture) + ","
						+ m_time2.ToString(CultureInfo.InvariantCulture));
					break;
				case "PULSE:SETPOINT,3":
					Driver.OnTextModeResponse("PULSE,SETPOINT,3,"
						+ m_potl3.ToString(CultureInfo.InvariantCulture) + ","
						+ m_time3.ToString(CultureInfo.InvariantCulture));
					break;
				case "PULSE:SETPOINT,4":
					Driver.OnTextModeResponse("PULSE,SETPOINT,4,"
						+ m_potl4.ToString(CultureInfo.InvariantCulture) + ","
						+ m_time4.ToString(CultureInfo.InvariantCulture));
					break;
				case "PULSE:ACQ,1":
					// The trailing 11 is fixed; only the delay is stored state.
					Driver.OnTextModeResponse("PULSE,ACQ,1," +
						m_delay.ToString(CultureInfo.InvariantCulture) + ",11");
					break;
				case "PULSE:RANGE":
					Driver.OnTextModeResponse("PULSE,RANGE,"
						+ m_range.ToString(CultureInfo.InvariantCulture));
					break;
				case "PULSE:FILTER":
					Driver.OnTextModeResponse("PULSE,FILTER,"
						+ m_filter.ToString(CultureInfo.InvariantCulture));
					break;
				case "PULSE:OFFSET":
					Driver.OnTextModeResponse("PULSE,OFFSET,"
						+ m_off.ToString(CultureInfo.InvariantCulture));
					break;
				case "PULSE:OUTPUT":
					Driver.OnTextModeResponse("PULSE,OUTPUT,"
						+ m_outv.ToString(CultureInfo.InvariantCulture));
					break;
				case "PULSE:CELLS":
					Driver.OnTextModeResponse("PULSE,CELLS,0");
					break;
				case "PULSE:AUTOZ":
					Driver.OnTextModeResponse("PULSE,AUTOZ,0");
					break;
				case "PULSE:DATA,SET":
					Driver.OnTextModeResponse("PULSE,DATA,SET,0");
					break;
				default:
					// Any id not listed above, including set-only ids, falls through here.
					Driver.OnTextModeResponse("ERROR,2,command unknown");
					break;
			}
		}

		// --- DC ------------------------------

		private int m_chan = 2;
		/// <summary>
		/// DC cell bits 4 and 8 (together 12), set and cleared together by DC:CELLS and cleared by
		/// SYSTEM:CELLS.
		/// </summary>
		private int m_dcBflag = 12;
		private int m_gpotl;
		/// <summary>
		/// Fixed value for the DC status field; no command changes it.
		/// </summary>
		private readonly int m_gcur = 1192;
		private int m_gain1 = 21;
		private int m_gain2 = 21;
		private int m_dcPotl1 = 50;
		private int m_dcPotl2 = 50;
		private int m_out1 = 3;
		private int m_out2 = 3;
		/// <summary>
		/// Raw filter index 0..6 as set by DC:FILTER1/2; only FETCH,STATUS shifts it, while
		/// FILTER1/2 queries return it unchanged.
		/// </summary>
		private int m_filt1 = 5;
		private int m_filt2 = 5;
		private int m_off1;
		private int m_off2;
		/// <summary>
		/// The three limit fields are never assigned and report 0.
		/// </summary>
		private readonly int m_limit1;
		private readonly int m_limit2;
		/// <summary>
		/// Fixed values returned in the status replies.
		/// </summary>
		private readonly double m_azcur1 = -0.002193451;
		private readonly double m_azcur2 = 0.01009941;

		// --- pulses ------------------------------

		private int m_bflag = 12;
		/// <summary>
		/// Pulse timings; PULSE:DOWNLOAD accepts 0..1000 for each.
		/// </summary>
		private int m_time1 = 500;
		private int m_time2 = 10;
		private int m_time3 = 1;
		private int m_time4 = 10;
		/// <summary>
		/// Pulse potentials; PULSE:DOWNLOAD and the DC potential commands accept -2000..2000.
		/// </summary>
		private int m_potl1 = 200;
		private int m_potl2 = -1000;
		private int m_potl3 = 600;
		private int m_potl4 = -100;
		private int m_delay = 300;
		/// <summary>
		/// Accepted range 0..27 by PULSE:RANGE and PULSE:DOWNLOAD.
		/// </summary>
		private int m_range = 15;
		private int m_outv = 3;
		/// <summary>
		/// Accepted range 0..3.
		/// </summary>
		private int m_filter;
		private int m_off;
		private readonly int m_limit;
		private readonly double m_azcur = -0.2479553;

		/// <summary>
		/// Set overload: each case checks the value's range, stores it where the emulator keeps
		/// state, and echoes the accepted value. Out-of-range values get "ERROR,1,parameter out of
		/// range" and leave state unchanged.
		/// </summary>
		public void Send(string id, int value)
		{
			switch (id)
			{
				// --- system --------------------------

				case "SYSTEM:REMOTE,NORM":
					// These 0..1 switches are only echoed; nothing is stored, so later queries
					// still return their fixed replies.
					if (value >= 0 && value <= 1)
						Driver.OnTextModeResponse("SYSTEM,REMOTE,NORM," + value.ToString(CultureInfo.InvariantCulture));
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "SYSTEM:REMOTE,LOCK":
					if (value >= 0 && value <= 1)
						Driver.OnTextModeResponse("SYSTEM,REMOTE,LOCK," + value.ToString(CultureInfo.InvariantCulture));
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "SYSTEM:REMOTE,DISPLAY":
					if (value >= 0 && value <= 1)
						Driver.OnTextModeResponse("SYSTEM,REMOTE,DISPLAY," + value.ToString(CultureInfo.InvariantCulture));
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;

				case "SYSTEM:HEAT,TEMP":
					// Accepts 15..60 and stores it for the HEAT,TEMP and HEAT,DISPLAY queries.
					if (value >= 15 && value <= 60)
					{
						m_heatTemp = value;
						Driver.OnTextModeResponse("SYSTEM,HEAT,TEMP," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;

				case "SYSTEM:HEAT,POWER":
					if (value >= 0 && value <= 1)
					{
						m_heatPower = value;
						Driver.OnTextModeResponse("SYSTEM,HEAT,POWER," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;

				// Contact n maps to bit 1 << (n-1): 1, 2, 4, 8, 16. Example: CONTACT,3 with 1
				// turns m_contacts 0 into 4, which appears as the contacts field of both status
				// replies.
				case "SYSTEM:CONTACT,1":
					if (value >= 0 && value <= 1)
					{
						if (value == 0)
							m_contacts &= ~1;
						if (value == 1)
							m_contacts |= 1;
						Driver.OnTextModeResponse("SYSTEM,CONTACT,1," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "SYSTEM:CONTACT,2":
					if (value >= 0 && value <= 1)
					{
						if (value == 0)
							m_contacts &= ~2;
						if (value == 1)
							m_contacts |= 2;
						Driver.OnTextModeResponse("SYSTEM,CONTACT,2," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "SYSTEM:CONTACT,3":
					if (value >= 0 && value <= 1)
					{
						if (value == 0)
							m_contacts &= ~4;
						if (value == 1)
							m_contacts |= 4;
						Driver.OnTextModeResponse("SYSTEM,CONTACT,3," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "SYSTEM:CONTACT,4":
					if (value >= 0 && value <= 1)
					{
						if (value == 0)
							m_contacts &= ~8;
						if (value == 1)
							m_contacts |= 8;
						Driver.OnTextModeResponse("SYSTEM,CONTACT,4," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "SYSTEM:CONTACT,5":
					if (value >= 0 && value <= 1)
					{
						if (value == 0)
							m_contacts &= ~16;
						if (value == 1)
							m_contacts |= 16;
						Driver.OnTextModeResponse("SYSTEM,CONTACT,5," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;

				// --- DC ------------------------------

				case "DC:STATUS,ENABLE":
					if (value >= 0 && value <= 1)
						Driver.OnTextModeResponse("DC,STATUS,ENABLE," + value.ToString(CultureInfo.InvariantCulture));
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "PULSE:STATUS,ENABLE":
					if (value >= 0 && value <= 1)
						Driver.OnTextModeResponse("PULSE,STATUS,ENABLE," + value.ToString(CultureInfo.InvariantCulture));
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "SYSTEM:CELLS":
					// Only 0 passes this range check; it clears both the DC cell bits and the
					// pulse cell bit at once.
					if (value >= 0 && value <= 0)
					{
						m_dcBflag &= ~12;
						m_bflag &= ~512;
						Driver.OnTextModeResponse("SYSTEM,CELLS," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "DC:CELLS":
					if (value >= 0 && value <= 1)
					{
						if (value == 0)
							m_dcBflag &= ~12;
						if (value == 1)
							m_dcBflag |= 12;
						Driver.OnTextModeResponse("DC,CELLS," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "DC:CHAN":
					// Selects one- or two-channel DC status replies.
					if (value >= 1 && value <= 2)
					{
						m_chan = value;
						Driver.OnTextModeResponse("DC,CHAN," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "DC:GUARD":
					if (value >= -2000 && value <= 2000)
					{
						m_gpotl = value;
						Driver.OnTextModeResponse("DC,GUARD," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "DC:POTL1":
					if (value >= -2000 && value <= 2000)
					{
						m_dcPotl1 = value;
						Driver.OnTextModeResponse("DC,POTL1," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "DC:RANGE1":
					if (value >= 0 && value <= 24)
					{
						m_gain1 = value;
						Driver.OnTextModeResponse("DC,RANGE1," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "DC:FILTER1":
					if (value >= 0 && value <= 6)
					{
						m_filt1 = value;
						Driver.OnTextModeResponse("DC,FILTER1," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "DC:OFFSET1":
					if (value >= -50 && value <= 50)
					{
						m_off1 = value;
						Driver.OnTextModeResponse("DC,OFFSET1," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "DC:OUTPUT1":
					if (value >= 0 && value <= 3)
					{
						m_out1 = value;
						Driver.OnTextModeResponse("DC,OUTPUT1," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "DC:POTL2":
					if (value >= -2000 && value <= 2000)
					{
						m_dcPotl2 = value;
						Driver.OnTextModeResponse("DC,POTL2," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "DC:RANGE2":
					if (value >= 0 && value <= 24)
					{
						m_gain2 = value;
						Driver.OnTextModeResponse("DC,RANGE2," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "DC:FILTER2":
					if (value >= 0 && value <= 6)
					{
						m_filt2 = value;
						Driver.OnTextModeResponse("DC,FILTER2," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "DC:OFFSET2":
					if (value >= -50 && value <= 50)
					{
						m_off2 = value;
						Driver.OnTextModeResponse("DC,OFFSET2," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "DC:OUTPUT2":
					if (value >= 0 && value <= 3)
					{
						m_out2 = value;
						Driver.OnTextModeResponse("DC,OUTPUT2," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "DC:RUN":
					// Run state is only echoed; the demo stream follows DATA,SET instead.
					if (value >= 0 && value <= 1)
						Driver.OnTextModeResponse("DC,RUN," + value.ToString(CultureInfo.InvariantCulture));
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "DC:AUTOZ":
					if (value >= 0 && value <= 1)
						Driver.OnTextModeResponse("DC,AUTOZ," + value.ToString(CultureInfo.InvariantCulture));
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "DC:DATA,SET":
					// Any value 1..6 starts (or restarts) the demo stream, and 0 stops it. With 0
					// the caller receives "DC,DATA,SET,0" twice: once from StopDemoDataStream and
					// once from the echo below.
					if (value >= 0 && value <= 6)
					{
						if (value == 0)
							StopDemoDataStream();
						else
							StartDemoDataStream();
						Driver.OnTextModeResponse("DC,DATA,SET," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;

				// --- pulses ------------------------------

				case "PULSE:CELLS":
					// Bit 512 of the pulse flag word, shown in hex in PULSE:FETCH,STATUS.
					if (value >= 0 && value <= 1)
					{
						if (value == 0)
							m_bflag &= ~512;
						if (value == 1)
							m_bflag |= 512;
						Driver.OnTextModeResponse("PULSE,CELLS," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "PULSE:ACQ,1":
					// Stores the acquisition delay; PULSE:DOWNLOAD also writes it.
					if (value >= 0 && value <= 1000)
					{
						m_delay = value;
						Driver.OnTextModeResponse("PULSE,ACQ,1," +
							  value.ToString(CultureInfo.InvariantCulture) + ",11");
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "PULSE:RANGE":
					if (value >= 0 && value <= 27)
					{
						m_range = value;
						Driver.OnTextModeResponse("PULSE,RANGE,"
							+ value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "PULSE:FILTER":
					if (value >= 0 && value <= 3)
					{
						m_filter = value;
						Driver.OnTextModeResponse("PULSE,FILTER,"
							+ value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "PULSE:OFFSET":
					if (value >= -50 && value <= 50)
					{
						m_off = value;
						Driver.OnTextModeResponse("PULSE,OFFSET,"
							+ value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "PULSE:OUTPUT":
					if (value >= 0 && value <= 3)
					{
						m_outv = value;
						Driver.OnTextModeResponse("PULSE,OUTPUT,"
							+ value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "PULSE:RUN":
					if (value >= 0 && value <= 1)
						Driver.OnTextModeResponse("PULSE,RUN," + value.ToString(CultureInfo.InvariantCulture));
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				case "PULSE:DATA,SET":
					if (value >= 0 && value <= 6)
					{
						if (value == 0)
							StopDemoDataStream();
						else
							StartDemoDataStream();
						Driver.OnTextModeResponse("PULSE,DATA,SET," + value.ToString(CultureInfo.InvariantCulture));
					}
					else
						Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					break;
				// Accepted with an integer value, but nothing changes and no reply is sent.
				case "PULSE:SETPOINT,1":
				case "PULSE:SETPOINT,2":
				case "PULSE:SETPOINT,3":
				case "PULSE:SETPOINT,4":
					break;
				default:
					Driver.OnTextModeResponse("ERROR,2,command unknown");
					break;
			}
		}

		/// <summary>
		/// Opens (or reopens) the demo file and arms the reader thread. The RUN replies and
		/// m_mayRead are set even when no file path is configured, in which case the reader thread
		/// has no reader and replays nothing.
		/// </summary>
		public void StartDemoDataStream()
		{
			lock (this)
			{
				// Closing any previous reader first means that a repeated DATA,SET restarts the
				// replay from the file start.
				CleanupDemoReader();
				string demoFilePath = Driver.Cfg.DemoFilePath(Driver.Main.DemoFileName);
				if (!String.IsNullOrEmpty(demoFilePath))
				{
					// The file is opened read-only and can be shared with other readers.
					m_demoFile = new FileStream(demoFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
					m_demoReader = new BinaryReader(m_demoFile);
					string message = String.Format(CultureInfo.CurrentCulture,
												   Resources.Reading_from_demo_file,
												   demoFilePath);
					Driver.Main.Device.AuditMessage(Torrerix.Symbols.AuditLevel.Normal, message);
				}

				// Reports both modes as running, as the instrument would once data streaming
				// starts.
				Driver.OnTextModeResponse("DC,RUN,1");
				Driver.OnTextModeResponse("PULSE,RUN,1");
				m_demoStartTime = DateTime.Now;
				if (m_demoReader != null)
					m_demoCurrentFrameTime = m_demoFirstFrameTime = DateTime.FromBinary(m_demoReader.ReadInt64());
				// A new stream starts with no loop offset, so DemoOffsetMs returns 0 again.
				m_demoLoopOffset = new TimeSpan(0);
				// Set last, under the lock, so that the reader thread sees a fully prepared state.
				m_mayRead = true;
			}
		}

		/// <summary>
		/// Closes the demo file through the locked cleanup, then reports both modes as stopped and
		/// streaming off.
		/// </summary>
		public void StopDemoDataStream()
		{
			CleanupDemoReader();
			Driver.OnTextModeResponse("DC,RUN,0");
			Driver.OnTextModeResponse("DC,DATA,SET,0");
			Driver.OnTextModeResponse("PULSE,RUN,0");
			Driver.OnTextModeResponse("PULSE,DATA,SET,0");
		}

		/// <summary>
		/// String overload: only PULSE:DOWNLOAD is recognised, with 17 comma-separated integers:
		/// mode, calibration mode, gate 1, gate 2, four times, four potentials, delay, range,
		/// output, offset, filter.
		/// </summary>
		public void Send(string id, string value)
		{
			if (id == "PULSE:DOWNLOAD")
			{
				// Fewer than 17 fields throws IndexOutOfRangeException and a non-integer field
				// throws FormatException, both before any state changes.
				string[] param = value.Split(',');
				int mode = Int32.Parse(param[0], CultureInfo.InvariantCulture);
				// The only accepted mode is 3, and calibration mode and both gates must be 0; each
				// failure returns at once with the range error.
				if (mode != 3)
				{
					Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					return;
				}
				int calmode = Int32.Parse(param[1], CultureInfo.InvariantCulture);
				if (calmode != 0)
				{
					Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					return;
				}
				int gate1 = Int32.Parse(param[2], CultureInfo.InvariantCulture);
				if (gate1 != 0)
				{
					Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					return;
				}
				int gate2 = Int32.Parse(param[3], CultureInfo.InvariantCulture);
				if (gate2 != 0)
				{
					Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					return;
				}
				// All remaining fields are parsed before any range check, so a parse error is
				// raised even when an earlier value is out of range.
				int time1 = Int32.Parse(param[4], CultureInfo.InvariantCulture);
				int time2 = Int32.Parse(param[5], CultureInfo.InvariantCulture);
				int time3 = Int32.Parse(param[6], CultureInfo.InvariantCulture);
				int time4 = Int32.Parse(param[7], CultureInfo.InvariantCulture);
				int potl1 = Int32.Parse(param[8], CultureInfo.InvariantCulture);
				int potl2 = Int32.Parse(param[9], CultureInfo.InvariantCulture);
				int potl3 = Int32.Parse(param[10], CultureInfo.InvariantCulture);
				int potl4 = Int32.Parse(param[11], CultureInfo.InvariantCulture);
				int delay = Int32.Parse(param[12], CultureInfo.InvariantCulture);
				int range = Int32.Parse(param[13], CultureInfo.InvariantCulture);
				int outv = Int32.Parse(param[14], CultureInfo.InvariantCulture);
				int off = Int32.Parse(param[15], CultureInfo.InvariantCulture);
				int filter = Int32.Parse(param[16], CultureInfo.InvariantCulture);
				// Checks run in this order and stop at the first failure; the delay field is
				// parsed but not range-checked here.
				if (potl1 < -2000 || potl1 > 2000)
				{
					Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					return;
				}
				if (potl2 < -2000 || potl2 > 2000)
				{
					Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					return;
				}
				if (potl3 < -2000 || potl3 > 2000)
				{
					Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					return;
				}
				if (potl4 < -2000 || potl4 > 2000)
				{
					Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					return;
				}
				if (time1 < 0 || time1 > 1000)
				{
					Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					return;
				}
				if (time2 < 0 || time2 > 1000)
				{
					Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					return;
				}
				if (time3 < 0 || time3 > 1000)
				{
					Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					return;
				}
				if (time4 < 0 || time4 > 1000)
				{
					Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					return;
				}
				if (range < 0 || range > 27)
				{
					Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					return;
				}
				if (outv < 0 || outv > 3)
				{
					Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					return;
				}
				if (off < -50 || off > 50)
				{
					Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					return;
				}
				if (filter < 0 || filter > 3)
				{
					Driver.OnTextModeResponse("ERROR,1,parameter out of range");
					return;
				}
				// Reached only when every check has passed, so a download either updates all pulse
				// settings or none.
				m_time1 = time1;
				m_time2 = time2;
				m_time3 = time3;
				m_time4 = time4;
				m_potl1 = potl1;
				m_potl2 = potl2;
				m_potl3 = potl3;
				m_potl4 = potl4;
				m_delay = delay;
				m_range = range;
				m_outv = outv;
				m_off = off;
				m_filter = filter;

				// Echo of the accepted download, including the mode, calibration and gate values
				// as sent.
				Driver.OnTextModeResponse("PULSE,DOWNLOAD," +
					mode.ToString(CultureInfo.InvariantCulture) + "," +
					calmode.ToString(CultureInfo.InvariantCulture) + "," +
					gate1.ToString(CultureInfo.InvariantCulture) + "," +
					gate2.ToString(CultureInfo.InvariantCulture) + "," +
					m_time1.ToString(CultureInfo.InvariantCulture) + "," +
					m_time2.ToString(CultureInfo.InvariantCulture) + "," +
					m_time3.ToString(CultureInfo.InvariantCulture) + "," +
					m_time4.ToString(CultureInfo.InvariantCulture) + "," +
					m_potl1.ToString(CultureInfo.InvariantCulture) + "," +
					m_potl2.ToString(CultureInfo.InvariantCulture) + "," +
					m_potl3.ToString(CultureInfo.InvariantCulture) + "," +
					m_potl4.ToString(CultureInfo.InvariantCulture) + "," +
					m_delay.ToString(CultureInfo.InvariantCulture) + "," +
					m_range.ToString(CultureInfo.InvariantCulture) + "," +
					m_outv.ToString(CultureInfo.InvariantCulture) + "," +
					m_off.ToString(CultureInfo.InvariantCulture) + "," +
					m_filter.ToString(CultureInfo.InvariantCulture));
			}
			else
				Driver.OnTextModeResponse("ERROR,2,command unknown");
		}

		/// <summary>
		/// The first channel started triggers Driver.StartAcq. Adding the same channel twice counts
		/// twice and needs two StopChannel calls.
		/// </summary>
		public void StartChannel(object channel)
		{
			if (m_runningChannels.Count == 0)
				Driver.StartAcq();
			m_runningChannels.Add(channel);
		}

		/// <summary>
		/// ArrayList.Remove removes one occurrence and ignores unknown channels; once the list is
		/// empty, StopAcq runs, including on a stop for a channel that was never started.
		/// </summary>
		public void StopChannel(object channel)
		{
			m_runningChannels.Remove(channel);
			if (m_runningChannels.Count == 0)
				Driver.StopAcq();
		}

		/// <summary>
		/// Loop offset truncated to whole milliseconds. Example: after two passes of a 60 s file it
		/// returns 120000.
		/// </summary>
		public int DemoOffsetMs()
		{
			return (int)m_demoLoopOffset.TotalMilliseconds;
		}

		/// <summary>
		/// No command id is tracked, so this is always empty.
		/// </summary>
		public string LastID()
		{
			return String.Empty;
		}

		/// <summary>
		/// Null until Attach runs.
		/// </summary>
		internal Driver Driver
		{
			get
			{
				return m_driver;
			}
		}

		/// <summary>
		/// Stops replay and releases the demo file. It takes the same lock as the reader thread, so
		/// it waits for any record being read to finish.
		/// </summary>
		internal void CleanupDemoReader()
		{
			lock (this)
			{
				// Cleared first so that the reader thread skips replay even while the fields are
				// being released.
				m_mayRead = false;
				if (m_demoReader != null)
				{
					// BinaryReader.Close also closes its underlying stream; the FileStream field
					// is still closed and nulled below so that no stale reference remains.
					m_demoReader.Close();
					m_demoReader = null;
				}
				if (m_demoFile != null)
				{
					m_demoFile.Close();
					m_demoFile = null;
				}
			}
		}

		/// <summary>
		/// Releases the demo file and reader when called from Dispose(); with disposing false
		/// nothing is released.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// free managed resources
				if (m_demoFile != null)
				{
					m_demoFile.Dispose();
					m_demoFile = null;
				}
				if (m_demoReader != null)
				{
					m_demoReader.Dispose();
					m_demoReader = null;
				}
			}
		}

		/// <summary>
		/// GC.SuppressFinalize is called after the managed release, following the standard dispose
		/// pattern.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
