// Stand-in for the DDK's GC editor components (namespaces …InstrumentMethodEditor.InternalComponents.GcComponents
// and …Grid.GcRampGrid): the interfaces GC pages implement, the inlet types (the driver's TypeId codes),
// the helper reading a device's GC side and ramp struct, and the ramp descriptions (which property is
// ramped, how it is switched on, which ramp modes the user may pick).
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid.GcRampGrid;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents
{
    /// <summary>A page of one GC device (inlet, column, detector, injector …).</summary>
    public interface IGcPage
    {
        IDevice Device { get; }
        string DeviceName { get; }
        /// <summary>The GC side (front/back position) the device sits on, null if it has none.</summary>
        int? GcSide { get; }
        bool PageEnabled { set; }
        /// <summary>Shows (true) or hides the page in the wizard.</summary>
        bool ShowPageInWizard { set; }
    }

    /// <summary>An inlet page (initialised with its editor page): the columns connected to the inlet and what the inlet supports.</summary>
    public interface IInletPage : IGcPage, IInitPage
    {
        IList<IGcPage> ConnectedColumns { get; }
        void AddConnectedColumn(IGcPage connectedColumn);
        bool IsEpcInstalled { get; }
        bool HasGradientSupport { get; }
    }

    /// <summary>A page with sub-pages that follow it (shown and enabled with it).</summary>
    public interface ISupportGcSubPages
    {
        void AddSubPages(IGcPage subPage);
        IList<IGcPage> SubPages { get; }
    }

    /// <summary>The inlet types by the code the driver publishes in the inlet's TypeId property.</summary>
    public enum InletType
    {
        Unknown = 0,
        SplitSplitless = 1,
        PurgedPacked = 2,
        CoolOnColumn = 3,
        ProgrammableTemperatureVaporizer = 4,
        VolatilesInterface = 5,
        PackedOnColumn = 6,
        Aci = 7,
        Pcm = 8,
        Multimode = 9,
        Pcm7890 = 10,
        Generic = 11,
    }

    /// <summary>What an aux module selection page selects.</summary>
    public enum AuxModuleSelectionPageType
    {
        Pressure,
        Temperature,
    }

    public static class GcPageHelper
    {
        /// <summary>Name of the attribute that tells a device's GC side.</summary>
        public const string GcSideAttribute = "GcSide";
        /// <summary>Vendor attribute of a struct that can be ramped: the number of ramp segments the GC takes.</summary>
        public const string MaxRampNoAttribute = "MaxRampNo";

        /// <summary>The GC side from the symbol's GcSide attribute, or null when it has none (or not a number).</summary>
        public static int? GetGcSideAttributeValue(ISymbol symbol)
        {
            if (symbol == null)
                return null;
            int side;
            string value = symbol.GetAttribute(GcSideAttribute);
            return int.TryParse(value, out side) ? side : (int?)null;
        }

        /// <summary>The device's Temperature struct when the GC can ramp it (it carries MaxRampNo), else null.</summary>
        public static IStruct GetGradientStruct(IDevice device)
        {
            IStruct temperature = device == null ? null : device.Child("Temperature") as IStruct;
            if (temperature == null || string.IsNullOrEmpty(temperature.GetAttribute(AttributeCategory.VendorReserved, MaxRampNoAttribute)))
                return null;
            return temperature;
        }
    }
}

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid.GcRampGrid
{
    /// <summary>The ramp modes a ramp description may offer.</summary>
    public enum RampTypes
    {
        /// <summary>Nothing is written: the instrument keeps its current settings.</summary>
        Current,
        Installed,
        Off,
        R12_Nominal,
        /// <summary>The property is switched off (its control property 0).</summary>
        Disabled,
        /// <summary>One constant value.</summary>
        Constant,
        R13_ConstantValue,
        /// <summary>A start value with timed segments.</summary>
        Ramp,
        Segment,
        Gradient,
        TemperatureRamp,
        R16_ConstantStep,
        /// <summary>The property follows a reference (e.g. the oven): only the mode value is written.</summary>
        Reference,
    }

    /// <summary>A ramp mode offered by a description: its text and the values written to the mode property.</summary>
    public class GcRampMode
    {
        internal GcRampMode(RampTypes type, string text, double? modeValue, double? modeOffValue)
        {
            Type = type;
            Text = text;
            ModeValue = modeValue;
            ModeOffValue = modeOffValue;
        }

        public RampTypes Type { get; private set; }
        public string Text { get; private set; }
        /// <summary>Written to the mode property while this mode is chosen (null: nothing).</summary>
        public double? ModeValue { get; private set; }
        /// <summary>Written to the mode property when another mode is chosen (null: nothing).</summary>
        public double? ModeOffValue { get; private set; }

        /// <summary>Modes that write a start value.</summary>
        public bool HasValue { get { return IsConstant || HasSegments; } }
        public bool IsConstant { get { return Type == RampTypes.Constant || Type == RampTypes.R13_ConstantValue; } }
        public bool HasSegments
        {
            get
            {
                return Type == RampTypes.Ramp || Type == RampTypes.Segment || Type == RampTypes.Gradient
                    || Type == RampTypes.TemperatureRamp || Type == RampTypes.R16_ConstantStep;
            }
        }

        public override string ToString() { return Text; }
    }

    /// <summary>Describes one ramped property: its nominal value, the property that switches it on and
    /// the optional mode property, and the ramp modes offered.</summary>
    public class GcRampDescription
    {
        private static readonly Dictionary<string, GcRampDescription> s_DefaultTemperatureRamps = new Dictionary<string, GcRampDescription>();
        private readonly List<GcRampMode> m_Modes = new List<GcRampMode>();

        /// <summary>A description on a device with the names of its struct, control, nominal and mode properties.</summary>
        public GcRampDescription(IDevice device, string name, string controlProperty, string nominalProperty)
            : this(device, name, controlProperty, nominalProperty, null)
        {
        }

        public GcRampDescription(IDevice device, string name, string controlProperty, string nominalProperty, string modeProperty)
            : this(device == null ? null : device.Child(name),
                   device == null || controlProperty == null ? null : device.Child(controlProperty) as INumericProperty,
                   device == null ? null : (device.Child(nominalProperty) as INumericProperty ?? NominalOf(device.Child(nominalProperty))),
                   device == null || modeProperty == null ? null : device.Child(modeProperty) as INumericProperty)
        {
            Device = device;
            Name = name;
        }

        /// <summary>A description on a symbol (usually a struct) with its numeric properties.</summary>
        public GcRampDescription(ISymbol symbol, INumericProperty controlProperty, INumericProperty nominalProperty)
            : this(symbol, controlProperty, nominalProperty, null)
        {
        }

        public GcRampDescription(ISymbol symbol, INumericProperty controlProperty, INumericProperty nominalProperty, INumericProperty modeProperty)
        {
            Symbol = symbol;
            Name = symbol == null ? (nominalProperty == null ? string.Empty : nominalProperty.Name) : symbol.Name;
            ControlProperty = controlProperty;
            NominalProperty = nominalProperty;
            ModeProperty = modeProperty;
        }

        public IDevice Device { get; private set; }
        public ISymbol Symbol { get; private set; }
        public string Name { get; private set; }
        /// <summary>Switches the ramped property on (1) or off (0); may be null.</summary>
        public INumericProperty ControlProperty { get; private set; }
        /// <summary>The value that is ramped.</summary>
        public INumericProperty NominalProperty { get; private set; }
        /// <summary>Receives the mode value of the chosen ramp mode; may be null.</summary>
        public INumericProperty ModeProperty { get; private set; }
        public IList<GcRampMode> SupportedRampModes { get { return m_Modes; } }
        /// <summary>The mode a new method (wizard, create) starts with when the method holds no steps.</summary>
        public RampTypes? DefaultWizardRampType { get; set; }

        public void AddSupportedRampMode(RampTypes type, string text)
        {
            m_Modes.Add(new GcRampMode(type, text, null, null));
        }

        public void AddSupportedRampMode(RampTypes type, string text, double modeValue)
        {
            m_Modes.Add(new GcRampMode(type, text, modeValue, null));
        }

        public void AddSupportedRampMode(RampTypes type, string text, double modeValue, double modeOffValue)
        {
            m_Modes.Add(new GcRampMode(type, text, modeValue, modeOffValue));
        }

        public GcRampMode FindMode(RampTypes type)
        {
            return m_Modes.FirstOrDefault(m => m.Type == type);
        }

        /// <summary>The oven temperature program of a GC (Temperature struct, TempCtrl, Temperature.Nominal):
        /// constant, ramped or current settings. The description is kept for the device: the oven page uses it.</summary>
        public static GcRampDescription CreateDefaultTemperatureRampDescription(IDevice device)
        {
            var description = new GcRampDescription(device, "Temperature", "TempCtrl", "Temperature.Nominal");
            description.AddSupportedRampMode(RampTypes.Constant, "Constant temperature");
            description.AddSupportedRampMode(RampTypes.TemperatureRamp, "Temperature ramp");
            description.AddSupportedRampMode(RampTypes.Current, "Use current settings");
            lock (s_DefaultTemperatureRamps)
                s_DefaultTemperatureRamps[device.Path] = description;
            return description;
        }

        /// <summary>The default temperature description made for the device, or null.</summary>
        internal static GcRampDescription DefaultTemperatureRampOf(IDevice device)
        {
            GcRampDescription description;
            lock (s_DefaultTemperatureRamps)
                return s_DefaultTemperatureRamps.TryGetValue(device.Path, out description) ? description : null;
        }

        private static INumericProperty NominalOf(ISymbol symbol)
        {
            return symbol == null ? null : symbol.Child("Nominal") as INumericProperty;
        }

        public override string ToString() { return Name; }
    }
}
