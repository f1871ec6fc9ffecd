// Stand-in for the editor's eluent generators: the curve property (a numeric property with its
// interpolation between timed values; linear when none is given) and the eluent generator (its device
// and its concentration, a gradient property controlled by the curve) that a plug-in registers with the
// pump subsystem.
using Mivotor.Torrerix.Common.Symbols.Interfaces;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;

namespace Mivotor.Torrerix.InstrumentMethod.Host
{
    public class HostCurveProperty : ICurveProperty
    {
        public HostCurveProperty(INumericProperty property, ICurveInterpolation interpolation)
        {
            Property = property;
            CurveInterpolation = interpolation ?? new LinearCurveInterpolation();
        }

        public ICurveInterpolation CurveInterpolation { get; private set; }
        public INumericProperty Property { get; private set; }
        public string DisplayName { get { return Property == null ? string.Empty : Property.Name; } }
    }

    /// <summary>Straight lines between two timed values.</summary>
    public class LinearCurveInterpolation : ICurveInterpolation
    {
        public double? Interpolate(double? parameter, double time0, double time1, double time, double val0, double val1)
        {
            return time1 == time0 ? val1 : val0 + (val1 - val0) * (time - time0) / (time1 - time0);
        }

        public bool IsLinear(double? parameter) { return true; }
    }

    public class HostEluentGenerator : IEluentGenerator
    {
        public HostEluentGenerator(IDevice device, IGradientProperty concentration)
        {
            DeviceSymbol = device;
            ConcentrationSymbol = concentration;
        }

        public IDevice DeviceSymbol { get; private set; }
        public IGradientProperty ConcentrationSymbol { get; private set; }
        public DDK.V2.InstrumentMethodEditor.EgCartridgeType CartridgeType { get; set; }
    }
}
