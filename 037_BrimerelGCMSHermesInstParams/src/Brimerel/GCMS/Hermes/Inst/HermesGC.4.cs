/*
 * Exchanges parameter values and maintenance data with the GC over the Execute command channel.
 * SendParams and GetParams split a list of Param objects into blocks of at most 255, encode each
 * block into one SetParams or GetParams command, and then check one status byte per param or read
 * values back into the same Param objects. The leak check, column evaluation, column info and
 * maintenance cooldown helpers build typed params for a location, pass them through those two
 * methods and copy the results into info objects. Maintenance records use their own commands and
 * parse raw reply bytes, and GetMethod fills a HermesMethod one section at a time. TRACE is
 * undefined and then defined again, so the Trace.WriteLine calls here stay compiled in.
 */
#undef TRACE
#define TRACE

using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;
using Brimerel.GCMS.Hermes.Inst.Params;
using Brimerel.GCMS.Data.PhysicalQuantity;


namespace Brimerel.GCMS.Hermes.Inst
{
	public partial class HermesGC : GCBase 
	{
		#region Params

		/// <summary>
		/// Sends param info to GC and sets value if appropriate.
		/// </summary>
		/// <param name="list">List of params to send to GC.</param>
		/// <returns>True for succes, false for error.</returns>
		public bool SendParams(params Param[] list)
		{
			// Copies the array into a List so that both overloads share the block splitting in the
			// IList overload; a call with no arguments sends nothing and returns true.
			return SendParams(new List<Param>(list));
		}

		/// <summary>
		/// Sends param info to GC and sets value if appropriate.
		/// </summary>
		/// <param name="list">List of params to send to GC.</param>
		/// <returns>True for succes, false for error.</returns>
		public bool SendParams(IList<Param> list)
		{
			// Returns false with no trace message, unlike GetParams, which logs the disconnected
			// case.
			if (!IsConnected)
				return false;

			int count = list.Count;
			// An empty list counts as success without contacting the GC.
			if (count == 0)
				return true;

			// Cleared by any error reply, but later blocks are still sent, so the result covers
			// every block.
			bool success = true;

			// Start is the list index of the first param in the current block; for example, 600
			// params go out as blocks of 255, 255 and 90.
			int start = 0;
			while (start < count)
			{
				// Split list into 255 param blocks.
				int length = Math.Min(255, count - start);
				byte[] data;
				using (MemoryStream stream = new MemoryStream())
				{
					for (int idx = 0; idx < length; idx++)
					{
						// Params are written in list order with no separators, so the position of
						// each confirmation byte identifies which param it belongs to.
						list[start + idx].WriteData(stream);
					}
					data = stream.ToArray();
				}

				byte[] confirm;
				// The block's param count travels as the command's byte argument; length never
				// exceeds 255, so the cast does not truncate it. Any blocks before a failed one
				// have already been sent.
				if (!Execute((CommandID)(byte)CommandByte.SetParams, (byte)length, data, out confirm))
				{
					Trace.WriteLine(string.Format("HermesGC: Unable to send params."));
					return false;
				}

				// The reply must hold exactly one status byte per param sent; any other length
				// aborts the whole call.
				if (confirm.Length != length)
				{
					Trace.WriteLine(string.Format("HermesGC: Sent {0} params but received confirmation of {1} params", length, confirm.Length));
					return false;
				}

				// Check for any errors.
				// Note: We have to continue even if we receive one, as we must end up having received confirmation of all params send.
				for (int idx = 0; idx < confirm.Length; idx++)
				{
					if (confirm[idx] != (byte)ParamReply.OK)
					{
						// The confirmation index plus start maps back to the param's position in
						// the caller's list.
						Param param = list[start + idx];
						Trace.WriteLine(string.Format("HermesGC: Param {0}:{1:X2} error - {2:X2}"
							, param.GroupID, (byte)param.ParamID, confirm[idx]));

						// Note: We'll let it slide if we receive just a warning.
						if (confirm[idx] != (byte)ParamReply.Warning)
						{
							// A Warning reply is logged but keeps success true; any other non-OK
							// value makes the call return false once every block has been sent.
							success = false;
						}
					}
				}

				start += length;
			}

			return success;
		}


		/// <summary>
		/// Queries GC for param values, setting value in param if appropriate.
		/// </summary>
		/// <param name="list">List of params to get values into.</param>
		/// <returns>True for success, false for error.</returns>
		public bool GetParams(params Param[] list)
		{
			// Wraps the array the same way SendParams does, so an empty call returns true.
			return GetParams(new List<Param>(list));
		}

		/// <summary>
		/// Queries GC for param values, setting value in param if appropriate.
		/// </summary>
		/// <param name="list">List of params to get values into.</param>
		/// <returns>True for success, false for error.</returns>
		public bool GetParams(IList<Param> list)
		{
			if (!IsConnected)
			{
				Trace.WriteLine(string.Format("HermesGC: Unable to get params - not connected."));
				return false;
			}

			int count = list.Count;
			if (count == 0)
				return true;

			int start = 0;
			while (start < count)
			{
				// Split list into 255 param blocks.
				int length = Math.Min(255, count - start);
				byte[] data;
				using (MemoryStream stream = new MemoryStream())
				{
					for (int idx = 0; idx < length; idx++)
					{
						// Null entries are skipped both when writing requests and when reading the
						// reply, so they send no request and consume no reply bytes.
						Param param = list[start + idx];
						if (param != null)
						{
							// The old value is cleared before the request is written, so a value
							// left over from earlier use does not survive into this query.
							param.ClearValue();
							param.WriteRequest(stream);
						}
					}
					data = stream.ToArray();
				}

				byte[] reply;
				if (!Execute((CommandID)(byte)CommandByte.GetParams, (byte)length, data, out reply))
				{
					Trace.WriteLine(string.Format("HermesGC: Unable to get params."));
					return false;
				}

				// ReadParam takes each param's bytes from one read-only stream in request order,
				// so requests and reads must walk the list identically. A read failure returns
				// false and leaves later blocks unrequested.
				using (MemoryStream stream = new MemoryStream(reply, false))
				{
					for (int idx = 0; idx < length; idx++)
					{
						Param param = list[start + idx];
						if (param != null)
						{
							if (!ReadParam(param, stream))
								return false;
						}
					}
				}

				start += length;
			}

			return true;
		}


		#endregion


		#region Utility


		/// <summary>
		/// Only the Sample and SplitSplitless inlets support leak checks; other locations return
		/// false before anything is sent, and the connection check happens inside SendParams.
		/// </summary>
		public bool StartLeakCheck(InletLocation location)
		{
			if (location != InletLocation.Sample && location != InletLocation.SplitSplitless)
				return false;

			Column_ColumnEvalLeakCheckCtrl param = new Column_ColumnEvalLeakCheckCtrl(location, Column_ColumnEvalLeakCheckCtrl.Command.StartLeakCheck);
			return SendParams(param);
		}


		public bool StopLeakCheck(InletLocation location)
		{
			if (location != InletLocation.Sample && location != InletLocation.SplitSplitless)
				return false;

			Column_ColumnEvalLeakCheckCtrl param = new Column_ColumnEvalLeakCheckCtrl(location, Column_ColumnEvalLeakCheckCtrl.Command.StopLeakCheck);
			return SendParams(param);
		}


		/// <summary>
		/// The three leak check settings are fetched in a single GetParams call, and the param
		/// objects themselves are then assigned to the info properties. info is null on every
		/// failure path.
		/// </summary>
		public bool GetLeakCheckParams(InletLocation location, out LeakCheckParams info)
		{
			if (!IsConnected)
			{
				info = null;
				return false;
			}

			// Check location.
			if (location != InletLocation.Sample && location != InletLocation.SplitSplitless)
			{
				info = null;
				return false;
			}

			// Store in list.
			List<Param> paramList = new List<Param>();

			Column_LeakCheckPressureSet pressureSetParam = new Column_LeakCheckPressureSet(location);
			paramList.Add(pressureSetParam);

			Column_LeakCheckAllowedPressureDrop pressureDropParam = new Column_LeakCheckAllowedPressureDrop(location);
			paramList.Add(pressureDropParam);

			Column_LeakCheckTimeout timeoutParam = new Column_LeakCheckTimeout(location);
			paramList.Add(timeoutParam);

			if (!GetParams(paramList))
			{
				info = null;
				return false;
			}

			info = new LeakCheckParams();
			info.PressureSetpoint = pressureSetParam;
			info.PressureAllowedDrop = pressureDropParam;
			info.Duration = timeoutParam;

			return true;
		}


		/// <summary>
		/// info is dereferenced without a check, so passing null throws a NullReferenceException
		/// once the connection and location checks have passed.
		/// </summary>
		public bool SendLeakCheckParams(InletLocation location, LeakCheckParams info)
		{
			if (!IsConnected)
				return false;

			// Check location.
			if (location != InletLocation.Sample && location != InletLocation.SplitSplitless)
				return false;

			// Store in list.
			List<Param> paramList = new List<Param>();

			Column_LeakCheckPressureSet pressureSetParam = new Column_LeakCheckPressureSet(location, info.PressureSetpoint);
			paramList.Add(pressureSetParam);

			Column_LeakCheckAllowedPressureDrop pressureDropParam = new Column_LeakCheckAllowedPressureDrop(location, info.PressureAllowedDrop);
			paramList.Add(pressureDropParam);

			Column_LeakCheckTimeout timeoutParam = new Column_LeakCheckTimeout(location, info.Duration);
			paramList.Add(timeoutParam);

			return SendParams(paramList);
		}


		/// <summary>
		/// Combines the control status, the timeout param (reported as remaining time) and the
		/// actual pressure from an inlet-specific param, all read in one query.
		/// </summary>
		public bool GetLeakCheckRunStatus(InletLocation location, out LeakCheckRunStatus status)
		{
			if (!IsConnected)
			{
				status = null;
				return false;
			}

			// Check location.
			if (location != InletLocation.Sample && location != InletLocation.SplitSplitless)
			{
				status = null;
				return false;
			}

			// Store in list.
			List<Param> paramList = new List<Param>();

			Column_ColumnEvalLeakCheckStatus statusParam = new Column_ColumnEvalLeakCheckStatus(location);
			paramList.Add(statusParam);

			Column_LeakCheckTimeout timeoutParam = new Column_LeakCheckTimeout(location);
			paramList.Add(timeoutParam);

			PressureParam pressureParam = null;
			// The inlet's configured type picks the pressure param: SSL or PTV. Any other type is
			// traced and fails before the GC is queried.
			switch (Configuration.Inlet[(int)location].InletType)
			{
				case InletType.SSL:
					{
						pressureParam = new SSL_PressureAct(location);
						break;
					}
				case InletType.PTV:
					{
						pressureParam = new PTV_PressureAct(location);
						break;
					}
				default:
					{
						Trace.WriteLine("HermesGC: Unknown inlet type.");
						status = null;
						return false;
					}
			}
			paramList.Add(pressureParam);

			if (!GetParams(paramList))
			{
				status = null;
				return false;
			}

			status = new LeakCheckRunStatus();
			// The status comes from the same param type that GetColumnEvalStatus uses, read here
			// through its LeakCheckStatus property.
			status.Status = statusParam.LeakCheckStatus;
			status.MeasuredPressure = pressureParam;
			status.RemainingTime = timeoutParam;

			return true;
		}


		/// <summary>
		/// Sends the same control param as the leak check helpers, carrying the start column
		/// evaluation command, and applies the same location restriction.
		/// </summary>
		public bool StartColumnEvaluation(InletLocation location)
		{
			if (location != InletLocation.Sample && location != InletLocation.SplitSplitless)
				return false;

			Column_ColumnEvalLeakCheckCtrl param = new Column_ColumnEvalLeakCheckCtrl(location, Column_ColumnEvalLeakCheckCtrl.Command.StartColumnEval);
			return SendParams(param);
		}


		public bool StopColumnEvaluation(InletLocation location)
		{
			if (location != InletLocation.Sample && location != InletLocation.SplitSplitless)
				return false;

			Column_ColumnEvalLeakCheckCtrl param = new Column_ColumnEvalLeakCheckCtrl(location, Column_ColumnEvalLeakCheckCtrl.Command.StopColumnEval);
			return SendParams(param);
		}


		/// <summary>
		/// This method does not restrict the location to the two inlets. For AuxCarrier0 to
		/// AuxCarrier2, an extra column position param is queried first.
		/// </summary>
		public bool GetColumnInfo(InletLocation location, out ColumnInfo info)
		{
			if (!IsConnected)
			{
				info = null;
				return false;
			}

			// Store in list.
			List<Param> paramList = new List<Param>();

			Config_AuxCarrierColumnPos columnLocParam = null;
			if (location >= (InletLocation)InletLocation.AuxCarrier0 && location <= (InletLocation)InletLocation.AuxCarrier2)
			{
				// The offset from AuxCarrier0 is split into a carrier index (quotient) and a
				// column position index (remainder) by ColumnLocation.Count; for example, if Count
				// were 2, an offset of 1 would give carrier 0 and position 1.
				int allIndex = (int)location - (int)InletLocation.AuxCarrier0;
				int locCarrierIndex = allIndex / (int)ColumnLocation.Count;
				int colLocIndex = allIndex % (int)ColumnLocation.Count;
				columnLocParam = new Config_AuxCarrierColumnPos(locCarrierIndex, colLocIndex);
				paramList.Add(columnLocParam);
			}

			Column_Length lengthParam = new Column_Length(location);
			paramList.Add(lengthParam);

			Column_NominalID idParam = new Column_NominalID(location);
			paramList.Add(idParam);

			Column_FilmThickness filmParam = new Column_FilmThickness(location);
			paramList.Add(filmParam);

			Column_Description descParam = new Column_Description(location);
			paramList.Add(descParam);

			Column_PreColumnPresent preUseParam = new Column_PreColumnPresent(location);
			paramList.Add(preUseParam);

			Column_PreColumnLength preLengthParam = new Column_PreColumnLength(location);
			paramList.Add(preLengthParam);

			Column_PreColumnNominalID preIDParam = new Column_PreColumnNominalID(location);
			paramList.Add(preIDParam);

			Column_PostColumnPresent postUseParam = new Column_PostColumnPresent(location);
			paramList.Add(postUseParam);

			Column_PostColumnLength postLengthParam = new Column_PostColumnLength(location);
			paramList.Add(postLengthParam);

			Column_PostColumnNominalID postIDParam = new Column_PostColumnNominalID(location);
			paramList.Add(postIDParam);

			// The measured ID is only ever read; SendColumnInfo writes all the other column fields
			// but not this one.
			Column_MeasuredID measuredParam = new Column_MeasuredID(location);
			paramList.Add(measuredParam);

			if (!GetParams(paramList))
			{
				info = null;
				return false;
			}

			info = new ColumnInfo();
			// Locations without an aux carrier position param always report Inside; for aux
			// carriers, the fetched value is cast to ColumnLocation.
			info.ColumnLocation = columnLocParam == null ? ColumnLocation.Inside : (ColumnLocation)columnLocParam.Value;
			info.ColumnLength = lengthParam;
			info.ColumnID = idParam;
			info.FilmThickness = filmParam;
			info.ColumnDescription = descParam;
			info.UsePreColumn = preUseParam;
			info.PreColumnLength = preLengthParam;
			info.PreColumnID = preIDParam;
			info.UsePostColumn = postUseParam;
			info.PostColumnLength = postLengthParam;
			info.PostColumnID = postIDParam;
			info.MeasuredColumnID = measuredParam;

			return true;
		}


		/// <summary>
		/// Mirrors GetColumnInfo's param list and position arithmetic, but builds each param with a
		/// value from info and leaves out the measured ID. A null info throws.
		/// </summary>
		public bool SendColumnInfo(InletLocation location, ColumnInfo info)
		{
			if (!IsConnected)
				return false;

			// Store in list.
			List<Param> paramList = new List<Param>();

			if (location >= (InletLocation)InletLocation.AuxCarrier0 && location <= (InletLocation)InletLocation.AuxCarrier2)
			{
				int allIndex = (int)location - (int)InletLocation.AuxCarrier0;
				int locCarrierIndex = allIndex / (int)ColumnLocation.Count;
				int colLocIndex = allIndex % (int)ColumnLocation.Count;

				Config_AuxCarrierColumnPos columnLocParam = new Config_AuxCarrierColumnPos(locCarrierIndex, colLocIndex, info.ColumnLocation);
				paramList.Add(columnLocParam);
			}

			Column_Length lengthParam = new Column_Length(location, info.ColumnLength);
			paramList.Add(lengthParam);

			Column_NominalID idParam = new Column_NominalID(location, info.ColumnID);
			paramList.Add(idParam);

			Column_FilmThickness filmParam = new Column_FilmThickness(location, info.FilmThickness);
			paramList.Add(filmParam);

			Column_Description descParam = new Column_Description(location, info.ColumnDescription);
			paramList.Add(descParam);

			Column_PreColumnPresent preUseParam = new Column_PreColumnPresent(location, info.UsePreColumn);
			paramList.Add(preUseParam);

			Column_PreColumnLength preLengthParam = new Column_PreColumnLength(location, info.PreColumnLength);
			paramList.Add(preLengthParam);

			Column_PreColumnNominalID preIDParam = new Column_PreColumnNominalID(location, info.PreColumnID);
			paramList.Add(preIDParam);

			Column_PostColumnPresent postUseParam = new Column_PostColumnPresent(location, info.UsePostColumn);
			paramList.Add(postUseParam);

			Column_PostColumnLength postLengthParam = new Column_PostColumnLength(location, info.PostColumnLength);
			paramList.Add(postLengthParam);

			Column_PostColumnNominalID postIDParam = new Column_PostColumnNominalID(location, info.PostColumnID);
			paramList.Add(postIDParam);

			return SendParams(paramList);
		}


		/// <summary>
		/// The flow value is sent as a single param, which is valid only for the Sample and
		/// SplitSplitless locations.
		/// </summary>
		public bool SendMeasuredFlow(InletLocation location, VolumeFlow flow)
		{
			if (location != InletLocation.Sample && location != InletLocation.SplitSplitless)
				return false;

			Column_ColumnEvalMeasuredFlow param = new Column_ColumnEvalMeasuredFlow(location, flow);
			return SendParams(param);
		}


		/// <summary>
		/// status is set to NONE on every failure path, so callers can read it even when the method
		/// returns false.
		/// </summary>
		public bool GetColumnEvalStatus(InletLocation location, out ColumnEvalStatus status)
		{
			if (!IsConnected)
			{
				status = ColumnEvalStatus.NONE;
				return false;
			}

			if (location != InletLocation.Sample && location != InletLocation.SplitSplitless)
			{
				status = ColumnEvalStatus.NONE;
				return false;
			}

			Column_ColumnEvalLeakCheckStatus param = new Column_ColumnEvalLeakCheckStatus(location);
			if (!GetParams(param))
			{
				status = ColumnEvalStatus.NONE;
				return false;
			}

			status = param.ColumnEvalStatus;
			return true;
		}


		public bool StartMaintenanceCooldown(MaintenanceCool maintenance)
		{
			if (!IsConnected)
				return false;

			// SupportsExtendedInfo is passed to the param, and the true flag marks this as a start
			// request for the given zones.
			Main_SetMaintenanceZones param = new Main_SetMaintenanceZones(SupportsExtendedInfo, maintenance, true);
			return SendParams(param);
		}


		public bool StopMaintenanceCooldown()
		{
			if (!IsConnected)
				return false;

			MaintenanceCool requested;
			// The zones the GC currently reports are read back first and resent with the false
			// flag, so stopping takes two round trips and a failed read sends nothing.
			if (!GetMaintenanceCoolInfo(out requested))
				return false;

			Main_SetMaintenanceZones param = new Main_SetMaintenanceZones(SupportsExtendedInfo, requested, false);
			return SendParams(param);
		}


		public bool GetMaintenanceCoolInfo(out MaintenanceCool maintenance)
		{
			maintenance = MaintenanceCool.None;
			if (!IsConnected)
				return false;

			Main_SetMaintenanceZones param = new Main_SetMaintenanceZones(SupportsExtendedInfo);
			// A successful query is not enough: the param must also hold a value before its zones
			// are reported.
			if (!GetParams(param) || !param.HasValue)
				return false;

			maintenance = param.CoolZones;
			return true;
		}


		public bool GetMaintenanceRecord(out MaintenanceEntry[] record)
		{
			if (!IsConnected)
			{
				record = null;
				return false;
			}

			byte[] reply;
			// Both maintenance commands take 0xFF and no data. The standard reply is a run of
			// 7-byte entries: item, a two-byte year, then month, day, hour and minute.
			if (!Execute((CommandID)CommandByte.GetStandardMaintenance, 0xFF, null, out reply))
			{
				record = null;
				return false;
			}

			List<MaintenanceEntry> entries = new List<MaintenanceEntry>();

			// Read standard items.
			// Reply is formatted as item index followed by useful year, month, day, hour and minute.
			int index = 0;
			while (index < reply.Length)
			{
				try
				{
					// Item flag.
					MaintenanceItem item = (MaintenanceItem)reply[index++];
					// An item byte that is not a defined MaintenanceItem is stored as the
					// unchecked value -1 instead of being rejected.
					if (!Enum.IsDefined(typeof(MaintenanceItem), item))
						item = unchecked((MaintenanceItem)(-1));

					// Other info.
					int year = Brimerel.GCMS.GC.Inst.BigEndianBitConverter.ToInt16(reply, index);
					index += 2;
					int month = reply[index++];
					int day = reply[index++];
					int hour = reply[index++];
					// Every iteration reads at least the item byte, so the loop always ends. A
					// truncated tail throws inside the try and ends the parse without adding an
					// entry.
					int minute = reply[index++];
					// Default start value is 0 (0000-00-00 00:00:00) which we must not create a DateTime object for.
					if (year != 0 && month != 0 && day != 0)
					{
						// Out-of-range date parts, such as month 13 or hour 25, make DateTime
						// throw; the catch skips that entry and parsing continues at the advanced
						// index.
						MaintenanceEntry entry = new MaintenanceEntry(new DateTime(year, month, day, hour, minute, 0), item);
						entries.Add(entry);
					}
				}
				catch
				{
					// Skip malformed entries.
				}
			}

			// Custom entries use the same layout plus a length byte and that many UTF-8 bytes, so
			// each entry takes 8 bytes plus the string length.
			if (!Execute((CommandID)CommandByte.GetCustomMaintenance, 0xFF, null, out reply))
			{
				record = null;
				return false;
			}

			// Read custom items.
			// Reply is formatted as item index followed by useful year, month, day, hour and minute followed by a string.
			index = 0;
			while (index < reply.Length)
			{
				try
				{
					// Item flag.
					int item = reply[index++];

					// Other info.
					int year = Brimerel.GCMS.GC.Inst.BigEndianBitConverter.ToInt16(reply, index);
					index += 2;
					int month = reply[index++];
					int day = reply[index++];
					int hour = reply[index++];
					int minute = reply[index++];
					// String.
					int stringLen = reply[index++];
					// GetString throws if the stated length runs past the end of the reply; the
					// catch drops that entry.
					string custom = System.Text.Encoding.UTF8.GetString(reply, index, stringLen);
					index += stringLen;
					// Default start value is 0 (0000-00-00 00:00:00) which we must not create a DateTime object for.
					if (year != 0 && month != 0 && day != 0)
					{
						MaintenanceEntry entry = new MaintenanceEntry(new DateTime(year, month, day, hour, minute, 0), item, custom);
						entries.Add(entry);
					}
				}
				catch
				{
					// Skip malformed entries.
				}
			}

			// Standard and custom entries are merged and sorted together using MaintenanceEntry's
			// own ordering.
			entries.Sort();

			record = entries.ToArray();

			return true;
		}


		public bool SetMaintenanceItem(Brimerel.GCMS.Hermes.Inst.MaintenanceItem item)
		{
			// The item value is carried in the command's byte argument with an empty payload; no
			// connection check is made here.
			return Execute((CommandID)CommandByte.UpdateStandardMaintenance, (byte)item, new byte[0]);
		}


		public bool AppendCustomMaintenanceItem(string text)
		{
			const int maxStringLen = 64;

			byte[] utf8 = System.Text.Encoding.UTF8.GetBytes(text);
			// The payload is a length byte followed by at most 64 UTF-8 bytes, so a 70-byte string
			// is cut to 64 and the data array is 65 bytes long. A null text throws in GetBytes.
			int length = Math.Min(utf8.Length, maxStringLen);
			byte[] data = new byte[length + 1];
			data[0] = (byte)length;
			Array.Copy(utf8, 0, data, 1, length);
			
			return Execute((CommandID)CommandByte.AppendCustomMaintenance, (byte)0x00, data);
		}


		public bool DeleteMaintenanceItem(Brimerel.GCMS.Hermes.Inst.MaintenanceItem item)
		{
			// Removes one standard entry by sending its item to the clear command;
			// ClearStandardMaintenanceItems uses the same command with 0xFF to clear them all.
			return Execute((CommandID)CommandByte.ClearStandardMaintenance, (byte)item, new byte[0]);
		}


		public bool DeleteCustomMaintenanceItem(int index)
		{
			// The index is cast to a byte, so only the low 8 bits are sent; for example, 256
			// becomes 0.
			return Execute((CommandID)CommandByte.DeleteCustomMaintenance, (byte)index, new byte[0]);
		}


		public bool ClearStandardMaintenanceItems()
		{
			return Execute((CommandID)CommandByte.ClearStandardMaintenance, 0xFF, new byte[0]);
		}


		public bool ClearCustomMaintenanceItems()
		{
			// Sends the custom delete command with 0xFF, the same argument pattern
			// ClearStandardMaintenanceItems uses.
			return Execute((CommandID)CommandByte.DeleteCustomMaintenance, 0xFF, new byte[0]);
		}


		#endregion


		#region Method


		public bool GetMethod(out HermesMethod method)
		{
			// method stays null on the early failure paths below. Once it has been constructed, a
			// later failure returns false with a partly filled method.
			method = null;

			if (this.Configuration == null)
			{
				Trace.WriteLine("HermesGC: No configuration available from GC.");
				return false;
			}

			// Do not allow method read while GC is in a run.
			if (this.LastStatus == GCMainStatus.Running
				|| this.LastStatus == GCMainStatus.NotReady
				|| this.LastStatus == GCMainStatus.StandBy)
			{
				Trace.WriteLine("HermesGC: Cannot get method, GC is currently in a run.");
				return false;
			}

			method = new HermesMethod(this.Configuration);

			if (!GetOvenMethod(method.Oven))
			{
				Trace.WriteLine("HermesGC: Error getting oven method parameters.");
				return false;
			}

			// Inlet and detector sections are matched to GC locations purely by array index, cast
			// to Location.
			for (int index = 0; index < method.Inlet.Length; index++)
				if (!GetInletMethod(method.Inlet[index], (Location)index))
				{
					Trace.WriteLine("HermesGC: Error getting inlet method parameters.");
					return false;
				}

			for (int index = 0; index < method.Detector.Length; index++)
				if (!GetDetectorMethod(method.Detector[index], (Location)index))
				{
					Trace.WriteLine("HermesGC: Error getting detector method parameters.");
					return false;
				}

			if (!GetAuxMethod(method.Aux))
			{
				Trace.WriteLine("HermesGC: Error getting aux method parameters.");
				return false;
			}

			// Both event steps fill the same Events object: external valve defaults first, then
			// run-time events.
			if (!GetExtEventDefaultsMethod(method.Events))
			{
				Trace.WriteLine("HermesGC: Error getting external valve defaults method parameters.");
				return false;
			}

			if (!GetRunTimeEventsMethod(method.Events))
			{
				Trace.WriteLine("HermesGC: Error getting events method parameters.");
				return false;
			}

			return true;
		}


		#endregion
	}
}
