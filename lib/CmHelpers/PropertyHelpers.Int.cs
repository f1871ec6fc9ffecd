using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;

namespace CmHelpers
{
    public static partial class PropertyHelpers
    {
        /// <summary>Creates an integer property with its range, unit, audit level and whether the server may write it.</summary>
        public static IIntProperty CreateIntProperty(IDDK ddk, IDevice device, string name, string helpText, AuditLevel level,
            int minimum, int maximum, string unit, bool writeable)
        {
            ITypeInt type = ddk.CreateInt(minimum, maximum);
            if (!string.IsNullOrEmpty(unit))
            {
                type.Unit = unit;
            }
            IIntProperty property = device.CreateProperty(name, helpText, type);
            property.AuditLevel = level;
            property.Writeable = writeable;
            return property;
        }
    }
}
