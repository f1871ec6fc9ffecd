// The GC-MS common library's run log entries (Brimerel.GCMS.Hermes): what the GC changed or did
// during a run, decoded from the raw old and new values of each record.

using System;
using System.Globalization;
using System.Runtime.Serialization;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes
{
	/// <summary>A run log entry; the run time is sent in milliseconds.</summary>
	[Serializable]
	[KnownType(typeof(RunLogEvent)), KnownType(typeof(RunLogBoolean)), KnownType(typeof(RunLogInteger))]
	[KnownType(typeof(RunLogTemperature)), KnownType(typeof(RunLogPressure)), KnownType(typeof(RunLogFlow))]
	[KnownType(typeof(RunLogTemperatureRate)), KnownType(typeof(RunLogPressureRate)), KnownType(typeof(RunLogFlowRate))]
	[KnownType(typeof(RunLogTime)), KnownType(typeof(RunLogPulseTime)), KnownType(typeof(RunLogCurrent)), KnownType(typeof(RunLogVoltage))]
	public class RunLogEntry
	{
		public RunLogEntry(uint runTime, RunLogCode code)
		{
			RunTime = TimeSpan.FromMilliseconds(runTime);
			Code = code;
		}

		public TimeSpan RunTime { get; private set; }
		public RunLogCode Code { get; private set; }

		/// <summary>Gets what the entry records, as words.</summary>
		public string Description
		{
			get
			{
				string name = Brimerel.GCMS.ExtensionMethods.EnumExtensions.ToStringMsg(Code);
				return (OldText.Length == 0 && NewText.Length == 0) ? name : name + ": " + OldText + " -> " + NewText;
			}
		}

		/// <summary>Gets the old value as text, empty for an event.</summary>
		public virtual string OldText { get { return string.Empty; } }

		/// <summary>Gets the new value as text, empty for an event.</summary>
		public virtual string NewText { get { return string.Empty; } }

		public override string ToString()
		{
			string text = string.Format(CultureInfo.InvariantCulture, "{0:0.00} min {1}", RunTime.TotalMinutes, Code);
			return (OldText.Length == 0 && NewText.Length == 0) ? text : text + ": " + OldText + " -> " + NewText;
		}
	}

	/// <summary>An entry with an old and a new value.</summary>
	[Serializable]
	public class RunLogEntry<T> : RunLogEntry
	{
		public RunLogEntry(uint runTime, RunLogCode code, T oldValue, T newValue) : base(runTime, code)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}

		public T OldValue { get; private set; }
		public T NewValue { get; private set; }
		public override string OldText { get { return Convert.ToString(OldValue, CultureInfo.InvariantCulture); } }
		public override string NewText { get { return Convert.ToString(NewValue, CultureInfo.InvariantCulture); } }
	}

	[Serializable]
	public class RunLogEvent : RunLogEntry
	{
		public RunLogEvent(uint runTime, RunLogCode code) : base(runTime, code) { }
	}

	[Serializable]
	public class RunLogBoolean : RunLogEntry<bool>
	{
		public RunLogBoolean(uint runTime, RunLogCode code, uint oldValue, uint newValue) : base(runTime, code, oldValue != 0, newValue != 0) { }
	}

	[Serializable]
	public class RunLogInteger : RunLogEntry<int>
	{
		public RunLogInteger(uint runTime, RunLogCode code, uint oldValue, uint newValue) : base(runTime, code, (int)oldValue, (int)newValue) { }
	}

	/// <summary>Temperatures are sent in hundredths of a kelvin.</summary>
	[Serializable]
	public class RunLogTemperature : RunLogEntry<Temperature>
	{
		public RunLogTemperature(uint runTime, RunLogCode code, uint oldValue, uint newValue)
			: base(runTime, code, Temperature.FromKelvin(oldValue / 100.0), Temperature.FromKelvin(newValue / 100.0)) { }
	}

	/// <summary>Pressures are sent in hundredths of a kilopascal.</summary>
	[Serializable]
	public class RunLogPressure : RunLogEntry<Pressure>
	{
		public RunLogPressure(uint runTime, RunLogCode code, uint oldValue, uint newValue)
			: base(runTime, code, Pressure.FromKPA(oldValue / 100.0), Pressure.FromKPA(newValue / 100.0)) { }
	}

	/// <summary>Flows are sent in thousandths of a millilitre per minute.</summary>
	[Serializable]
	public class RunLogFlow : RunLogEntry<VolumeFlow>
	{
		public RunLogFlow(uint runTime, RunLogCode code, uint oldValue, uint newValue)
			: base(runTime, code, VolumeFlow.FromMilPerMinute(oldValue / 1000.0), VolumeFlow.FromMilPerMinute(newValue / 1000.0)) { }
	}

	[Serializable]
	public class RunLogTemperatureRate : RunLogEntry<TemperatureRate>
	{
		public RunLogTemperatureRate(uint runTime, RunLogCode code, uint oldValue, uint newValue)
			: base(runTime, code, TemperatureRate.FromKelvinPerMinute(oldValue / 100.0), TemperatureRate.FromKelvinPerMinute(newValue / 100.0)) { }
	}

	[Serializable]
	public class RunLogPressureRate : RunLogEntry<PressureRate>
	{
		public RunLogPressureRate(uint runTime, RunLogCode code, uint oldValue, uint newValue)
			: base(runTime, code, PressureRate.FromKPAperMinute(oldValue / 100.0), PressureRate.FromKPAperMinute(newValue / 100.0)) { }
	}

	[Serializable]
	public class RunLogFlowRate : RunLogEntry<VolumeFlowRate>
	{
		public RunLogFlowRate(uint runTime, RunLogCode code, uint oldValue, uint newValue)
			: base(runTime, code, VolumeFlowRate.FromMilPerMinutePerMinute(oldValue / 1000.0), VolumeFlowRate.FromMilPerMinutePerMinute(newValue / 1000.0)) { }
	}

	/// <summary>Times are sent in milliseconds.</summary>
	[Serializable]
	public class RunLogTime : RunLogEntry<TimeSpan>
	{
		public RunLogTime(uint runTime, RunLogCode code, uint oldValue, uint newValue)
			: base(runTime, code, TimeSpan.FromMilliseconds(oldValue), TimeSpan.FromMilliseconds(newValue)) { }
	}

	/// <summary>Pulse times are sent in microseconds.</summary>
	[Serializable]
	public class RunLogPulseTime : RunLogEntry<TimeSpan>
	{
		public RunLogPulseTime(uint runTime, RunLogCode code, uint oldValue, uint newValue)
			: base(runTime, code, TimeSpan.FromTicks(oldValue * 10L), TimeSpan.FromTicks(newValue * 10L)) { }
	}

	/// <summary>Currents are sent in picoampere (nanoampere for an NPD source).</summary>
	[Serializable]
	public class RunLogCurrent : RunLogEntry<Current>
	{
		public RunLogCurrent(uint runTime, RunLogCode code, uint oldValue, uint newValue, DetectorType detType)
			: base(runTime, code, ToCurrent(oldValue, detType), ToCurrent(newValue, detType))
		{
			DetectorType = detType;
		}

		public DetectorType DetectorType { get; private set; }

		private static Current ToCurrent(uint value, DetectorType detType)
		{
			return detType == DetectorType.NPD ? Current.FromNanoAmps(value) : Current.FromPicoAmps(value);
		}
	}

	/// <summary>Voltages are sent as an integer with scale decimal places.</summary>
	[Serializable]
	public class RunLogVoltage : RunLogEntry<Voltage>
	{
		public RunLogVoltage(uint runTime, RunLogCode code, uint oldValue, uint newValue, int scale)
			: base(runTime, code, Voltage.FromVolts(oldValue / Math.Pow(10, scale)), Voltage.FromVolts(newValue / Math.Pow(10, scale))) { }
	}
}
