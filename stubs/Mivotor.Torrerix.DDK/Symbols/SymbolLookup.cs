// Stand-in for the Torrerix DDK (V1): looking up a device's property by name, as the GC module
// helpers do for the properties of a structure (Nominal, Value, Ready, UpperLimit...).
namespace Mivotor.Torrerix.Symbols
{
    public partial interface IDevice
    {
        /// <summary>The device's property of that name (null when it has none).</summary>
        IProperty FindProperty(string name);
    }
}

namespace Mivotor.Torrerix.DDK.Implementation
{
    using Mivotor.Torrerix.Symbols;

    public partial class Device
    {
        IProperty IDevice.FindProperty(string name)
        {
            return FindProperty(name);
        }
    }
}
