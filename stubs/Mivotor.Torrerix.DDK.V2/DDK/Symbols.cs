// Stand-in for the DDK V2 symbol basics (namespace Mivotor.Torrerix.DDK.V2.Symbols): method time,
// ranges, symbol values and audit levels as the editor plug-ins and the editor implementation use them.
using System;
using System.Globalization;

namespace Mivotor.Torrerix.DDK.V2.Symbols
{
    /// <summary>A time in an instrument method; "Initial" is the time before the run starts.</summary>
    public struct MethodTime : IComparable<MethodTime>
    {
        private const long TicksPerMinute = TimeSpan.TicksPerMinute;
        private readonly long m_Ticks;
        private readonly byte m_Kind; // 0 = invalid, 1 = time, 2 = initial

        private MethodTime(long ticks, byte kind)
        {
            m_Ticks = ticks;
            m_Kind = kind;
        }

        public static MethodTime Initial { get { return new MethodTime(0, 2); } }
        public static MethodTime Zero { get { return new MethodTime(0, 1); } }
        public static MethodTime Minimum { get { return new MethodTime(long.MinValue / 2, 1); } }
        public static MethodTime Maximum { get { return new MethodTime(long.MaxValue / 2, 1); } }

        public static MethodTime FromMinutes(double minutes) { return new MethodTime((long)Math.Round(minutes * TicksPerMinute), 1); }
        public static MethodTime FromSeconds(double seconds) { return FromMinutes(seconds / 60.0); }
        public static MethodTime FromTicks(long ticks) { return new MethodTime(ticks, 1); }

        public bool Valid { get { return m_Kind != 0; } }
        public bool IsInitial { get { return m_Kind == 2; } }
        public double Minutes { get { return (double)m_Ticks / TicksPerMinute; } }
        public long Ticks { get { return m_Ticks; } }

        public static MethodTime operator +(MethodTime a, MethodTime b) { return new MethodTime(a.m_Ticks + b.m_Ticks, 1); }
        public static MethodTime operator -(MethodTime a, MethodTime b) { return new MethodTime(a.m_Ticks - b.m_Ticks, 1); }
        public static bool operator ==(MethodTime a, MethodTime b) { return a.m_Kind == b.m_Kind && a.m_Ticks == b.m_Ticks; }
        public static bool operator !=(MethodTime a, MethodTime b) { return !(a == b); }
        public static bool operator <(MethodTime a, MethodTime b) { return a.CompareTo(b) < 0; }
        public static bool operator >(MethodTime a, MethodTime b) { return a.CompareTo(b) > 0; }
        public static bool operator <=(MethodTime a, MethodTime b) { return a.CompareTo(b) <= 0; }
        public static bool operator >=(MethodTime a, MethodTime b) { return a.CompareTo(b) >= 0; }

        public int CompareTo(MethodTime other)
        {
            // The initial time comes before every run time.
            if (IsInitial != other.IsInitial)
                return IsInitial ? -1 : 1;
            return m_Ticks.CompareTo(other.m_Ticks);
        }

        public override bool Equals(object obj) { return obj is MethodTime && this == (MethodTime)obj; }
        public override int GetHashCode() { return m_Ticks.GetHashCode() ^ m_Kind; }

        public override string ToString()
        {
            if (!Valid) return "invalid";
            return IsInitial ? "Initial" : Minutes.ToString("0.000", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A span of method time.</summary>
    public struct MethodTimeRange
    {
        public MethodTimeRange(MethodTime from, MethodTime to)
        {
            From = from;
            To = to;
        }

        public MethodTime From { get; private set; }
        public MethodTime To { get; private set; }

        public override string ToString() { return From + " - " + To; }
    }

    public interface IRange<T>
    {
        T Minimum { get; }
        T Maximum { get; }
    }

    /// <summary>PropertyChanged("Value") follows ValueChanged.</summary>
    public interface ISymbolValue : IDisposable, System.ComponentModel.INotifyPropertyChanged
    {
        bool AllowNullValue { get; set; }
        object Value { get; }
        /// <summary>The property (or parameter) the value belongs to; null if none.</summary>
        Client.ISymbol Symbol { get; }
        /// <summary>The value as text: reading formats it (number with the digits of its type), writing parses it.</summary>
        string BindingValue { get; set; }
        event EventHandler ValueChanged;
        /// <summary>Raised after a new value was set (or refused: Result.Failed).</summary>
        event EventHandler<ValidationEventArgs> OnValidation;
        InstrumentMethodEditor.IConstraintError ConstraintError { get; }
    }

    public interface INumericSymbolValue : ISymbolValue
    {
        new double? Value { get; set; }
        /// <summary>Failed while the value carries a constraint error.</summary>
        ValidationResult ValidationState { get; }
    }

    public interface IStringSymbolValue : ISymbolValue
    {
        new string Value { get; set; }
    }

    /// <summary>How important a symbol or message is; a larger value is more important.</summary>
    public enum AuditLevel
    {
        Invisible = -30,
        SilentMissing = -20,
        User10 = -10,
        /// <summary>The lowest level: every symbol the driver publishes is at or above it.</summary>
        FactoryLevel = -1,
        Service = 0,
        Expert = 1,
        Advanced = 2,
        Normal = 3,
        /// <summary>The level a symbol has when the driver names none.</summary>
        Default = Normal,
        Warning = 4,
        Error = 5,
        Abort = 6,
        // The levels the pump transfer compares by name (a channel's or device's role); distinct values.
        Minor = 7,
        Display = 8,
        Critical = 9,
        Secured = 10,
        /// <summary>Symbols for the session only; ~Session as a minimum takes every published level from User10 up.</summary>
        Session = 11,
        SalCommonEventOut = 12,
        SalCommonMethodOut = 13,
        SalMeasuredOutput = 14,
        /// <summary>Signals the driver always publishes (e.g. a VWD's signal channels).</summary>
        Always = 15,
        /// <summary>A source device whose every symbol the transfer may read (050).</summary>
        Full = 16,
        /// <summary>The channels a sampler registers: those at the normal level and above (004).</summary>
        OperationalPermanent = Normal,
        ServiceLevel = Service,
        /// <summary>Symbols of medium and high importance: from Advanced up.</summary>
        MediumAndHigh = Advanced,
        /// <summary>Locked symbols (053 skips channels at or below it); the key levels rank above it.</summary>
        Locked = -25,
        // Roles of a detector's channels (053): value, reference and system channels.
        ValueKey = 17,
        ReferenceKey = 18,
        SystemKey = 19,
    }

    /// <summary>Access levels of symbols as audit levels.</summary>
    public static class AccessLevel
    {
        /// <summary>Symbols up to this level are hidden: 020 keeps numeric properties from -32 up, so hidden is -33 and below.</summary>
        public const AuditLevel Hidden = (AuditLevel)(-33);
    }
}
