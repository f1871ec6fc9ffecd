/*
 * Holds a method's 2D and 3D channel lists and its run window. The lists start empty and
 * InjectVolumeUnit starts as an empty string rather than null.
 */
using System;
using System.Collections.Generic;
using Brimerel.Torrerix.Sii.Interfaces;

namespace Brimerel.Torrerix.Sii.Implementation
{
    internal class SiiMethodProperties : ISiiMethodProperties
    {
        internal SiiMethodProperties()
        {
            Channels2D = new List<ISiiMethodChannel2DProperties>();
            Channels3D = new List<ISiiMethodChannel3DProperties>();
            InjectVolumeUnit = String.Empty;
        }

  #region ISiiMethodProperties Members

        public List<ISiiMethodChannel2DProperties> Channels2D {get; private set;}
        public List<ISiiMethodChannel3DProperties> Channels3D {get; private set;}

  #endregion

        public TimeSpan StartTime { get; internal set; }

        public TimeSpan StopTime { get; internal set; }

        internal string InjectVolumeUnit { get; set; }

        /// <summary>
        /// "mm\:ss" prints only the minutes component, so a stop time of 1 hour 5 minutes shows as
        /// "05:00". A null channel entry adds an empty line.
        /// </summary>
        public override string ToString()
        {
            var stringBuilder = String.Format("RunTime = {0:mm\\:ss} .. {1:mm\\:ss}", StartTime, StopTime);
            foreach (var channelProperties in Channels2D)
            {
                stringBuilder += Environment.NewLine + channelProperties?.ToString();
            }
            foreach (var channel3DProperties in Channels3D)
            {
                stringBuilder += Environment.NewLine + channel3DProperties?.ToString();
            }
            return stringBuilder;
        }
    }
}
