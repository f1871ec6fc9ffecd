// Stand-in for the Torrerix DDK (V1), configuration side: names the bitmap that the server
// configuration program shows for a driver's configuration plug-in.
using System;

namespace Mivotor.Torrerix.DDK
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class CustomIconAttribute : Attribute
    {
        public CustomIconAttribute(string iconName)
        {
            IconName = iconName;
        }

        /// <summary>File name of the icon bitmap, e.g. "rs232.bmp".</summary>
        public string IconName { get; }
    }
}
