using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Brimerel.Vanquish.VFLD.ModuleCommunication.Properties;

namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
	/// <summary>
	/// Watches one expected package stream. It reports MissingData when no package arrives within
	/// s_limit, and can record packages to a simulation file.
	/// </summary>
	public class DataPackageOperator
	{
		private const string TextExtension = "Ext";
		
		private static string s_filePath = "";

		/// <summary>
		/// Three minutes without an Update triggers MissingData in CyclicWork.
		/// </summary>
		private static TimeSpan s_limit = new TimeSpan(0, 0, 3, 0); // timeout

		bool m_supressTimeout = false;
		private readonly Stopwatch m_watchReceiveTime = new Stopwatch();
		private readonly object m_watchTimeSync = new object();
		private readonly object m_simulationFileSync = new object();
		/// <summary>
		/// After this many counted packages, recording stops and the mode falls back to Validating.
		/// </summary>
		private static readonly int maxRecordCount = 600000;
		private int m_recordCount;
		private DateTime m_lastMessageTime = DateTime.MinValue;
		/// <summary>
		/// Limits the "Reset timer" audit to at most one per minute. m_lastMessageTime starts at
		/// MinValue, so the first Update always logs.
		/// </summary>
		private TimeSpan m_messageTimeOffset = new TimeSpan(0, 1, 0);

		/// True if eventually always xml header was written to simulation file.
		private bool m_headerWritten;

		/// Name of simulation file to write to when simulation mode is right.
		private string m_fileName;

		/// Mode in witch the operator works, determines if incomming data will be processed or just forwarded.
		private DataPackageOperatorRunMode m_runMode;

		/// Main communication transaction witch initiated the package reception.
		private CommunicationTransaction m_transaction;

		/// Identifier of the expected package.
		private string m_packageIdentifier;

		/// Text writer to write in simulation file.
		private StreamWriter m_writer;

		static DataPackageOperator()
		{
			// Simulation files are created in the directory of the executing assembly.
			s_filePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		}

		/// <summary>
		/// Initialize a new instance of the DataPackageOperator class.
		/// </summary>
		/// <param name="runMode">Mode in which the inspection should be (validation, recording, ...).</param>
		/// <param name="fileName">Name of file to write in for data recording, fill empty if no recording should be done.</param>
		/// <param name="transaction">Main communication transaction witch initiated the package reception.</param>
		/// <param name="packageIdentifier">Identifier of the expected package (for instance Temp data package).</param>
		public DataPackageOperator(
			DataPackageOperatorRunMode runMode,
			string fileName,
			CommunicationTransaction transaction,
			string packageIdentifier)
		{
			m_fileName = fileName;
			m_runMode = runMode;
			m_recordCount = 0; // Reset record count when new start
			m_watchReceiveTime.Reset();
			m_watchReceiveTime.Start();
			m_transaction = transaction;
			m_packageIdentifier = packageIdentifier;
			EventManager manager = EventManager.GetInstance();
			manager.RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "", new object[] { AuditMessageLevel.Service, "Create DataPackageOperator " + packageIdentifier + transaction }));

			string debugString = string.Empty;
			// Records only in WritingSimulationData mode with a non-empty name; the file name gets
			// TextExtension appended. If creation fails, m_writer stays null and Update writes
			// nothing.
			if (!string.IsNullOrEmpty(fileName) && m_runMode == DataPackageOperatorRunMode.WritingSimulationData)
			{
				string xmlFilePath = Path.Combine(s_filePath, m_fileName + TextExtension);

				try
				{
					lock (m_simulationFileSync)
					{
						m_writer = File.CreateText(xmlFilePath);
						m_headerWritten = false;
					}

					debugString = String.Format(Resources.Simulation_file_created, xmlFilePath);
					manager.RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "", new object[] { AuditMessageLevel.Normal, debugString }));
				}
				catch (Exception ex)
				{
					debugString = String.Format(Resources.Simulation_file_creation_error, xmlFilePath, ex.Message);
					manager.RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "", new object[] { AuditMessageLevel.Error, debugString }));
					m_writer = null;
				}
			}

			m_recordCount = 0;
		}

		//***************************************************************************
		/// <summary>
		/// Destroy object and remove buffered data.
		/// </summary>
		public void DestroyObject()
		{
			EventManager manager = EventManager.GetInstance();
			manager.RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "", new object[] { AuditMessageLevel.Service, "Destroy DataPackageOperator " + m_packageIdentifier + m_transaction }));
			if (m_runMode == DataPackageOperatorRunMode.WritingSimulationData)
			{
				FlushSimulationFile();
			}

			m_runMode = DataPackageOperatorRunMode.Inactive;
		}


		//***************************************************************************
		/// <summary>
		/// Update object with new received data. Write it to the simulation file when recording and reset the receive timer.
		/// </summary>
		/// <param name="package">Received data package.</param>
		public void Update(DataPackage package)
		{
			EventManager manager = EventManager.GetInstance();
			string debugString = string.Empty;

			lock (m_watchTimeSync)
			{
				// The watch is stopped during file I/O, so slow writes do not count toward the
				// timeout. It is restarted after the writes.
				m_watchReceiveTime.Stop();
			}

			if (m_runMode == DataPackageOperatorRunMode.WritingSimulationData && m_writer != null)
			{
				// The header is written once, from the first package whose header is non-empty.
				// Packages before that are counted but not written.
				if (!m_headerWritten)
				{
					string header = package.SerializeHeader();
					if (header.Length > 0)
					{
						lock (m_simulationFileSync)
						{
							try
							{
								m_writer.WriteLine(header);
							}
							catch (Exception ex)
							{
								debugString = String.Format(Resources.Simulation_file_write_error, ex.Message, ex.StackTrace);
							}
							
							// Set even when the write failed, so the header is not retried.
							m_headerWritten = true;
						}
					}
				}

				lock (m_simulationFileSync)
				{
					if (m_headerWritten)
					{
						List<String> serializedData = package.Serialize();
						try
						{
							foreach (String serializedString in serializedData)
							{
								m_writer.WriteLine(serializedString);
							}
						}
						catch (Exception ex)
						{
							debugString = String.Format(Resources.Simulation_file_write_error, ex.Message, ex.StackTrace);
						}
					}
				}

				// Counts every package in recording mode, whether or not its lines were written.
				m_recordCount++;

				if (!string.IsNullOrEmpty(debugString))
				{
					manager.RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "Simulation_file_write_error", new object[] { AuditMessageLevel.Error, debugString }));
				}
				// With >, the 600001st package stops recording. Validating mode makes later
				// Updates skip all writing.
				if (m_recordCount > maxRecordCount)
				{
					m_runMode = DataPackageOperatorRunMode.Validating;
					debugString = Resources.SimulationRecordingStopped;
					manager.RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "", new object[] { AuditMessageLevel.Warning, debugString }));
					FlushSimulationFile();
				}
			}

			lock (m_watchTimeSync)
			{
				m_watchReceiveTime.Reset();
				m_watchReceiveTime.Start();
			}

			if (DateTime.Now >= (m_lastMessageTime + m_messageTimeOffset))
			{
				manager.RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "", new object[] { AuditMessageLevel.Service, "Reset timer for DataPackageOperator" + m_packageIdentifier + m_transaction }));
				m_lastMessageTime = DateTime.Now;
			}
		}


		//***************************************************************************
		/// <summary>
		/// Regular update method used in the rx task of the cyclic transaction.
		/// </summary>
		public List<CommunicationEvent> CyclicWork()
		{
			List<CommunicationEvent> listCommunicationEvents = new List<CommunicationEvent>();
			TimeSpan deltaTimeStop;

			lock (m_watchTimeSync)
			{
				deltaTimeStop = m_watchReceiveTime.Elapsed;
			}

			// Fires only when not suppressed, elapsed exceeds s_limit, and the mode is active.
			// DestroyObject sets Inactive, so MissingData is reported at most once.
			if (!m_supressTimeout && (deltaTimeStop > s_limit) && (m_runMode != DataPackageOperatorRunMode.Inactive))
			{
				EventManager manager = EventManager.GetInstance(); manager.RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "", new object[] { AuditMessageLevel.Service, "Missing Data for DataPackageOperator " + m_packageIdentifier }));
				listCommunicationEvents.Add(new CommunicationEvent(Communication.MissingData, m_transaction.Name, m_transaction, m_transaction.MessageId));
				DestroyObject();
			}
			return listCommunicationEvents;
		}

		public void SupressTimeout()
		{
			// Only a StartAcqTransaction can suppress the timeout; for other transactions the call
			// has no effect.
			if (m_transaction is StartAcqTransaction)
			{
				// For StartAcqTransaction the timeout is suppressed when scanning is stopped
				m_supressTimeout = true;
			}
		}

		/// <summary>
		/// Restarts the watch, so the time spent suppressed does not count toward the next timeout.
		/// </summary>
		public void ReleaseTimeout()
		{
			m_supressTimeout = false;

			lock (m_watchTimeSync)
			{
				m_watchReceiveTime.Reset();
				m_watchReceiveTime.Start();
			}
		}

		//***************************************************************************
		// Implementation

		private void FlushSimulationFile()
		{
			string debugString;
			string xmlFilePath = Path.Combine(s_filePath, m_fileName);

			lock (m_simulationFileSync)
			{
				try
				{
					// Any exception from Close is audited and not rethrown.
					m_writer.Close();
				}
				catch (Exception ex)
				{
					debugString = String.Format(Resources.Simulation_file_creation_error, xmlFilePath, ex.Message);
					EventManager manager = EventManager.GetInstance();
					manager.RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "", new object[] { AuditMessageLevel.Error, debugString }));
				}
			}
		}
	}
}
