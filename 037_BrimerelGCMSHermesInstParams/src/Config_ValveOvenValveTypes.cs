/*
 * Converts between the eight valve-oven slot types and an 8-byte parameter in group 0x86, one byte
 * per slot. Each byte holds the private GCValveType code: 0 none, 1 sampling, 2 switching. The two
 * ConvertValveType overloads translate those codes to and from GC.ValveType, and any unrecognised
 * value becomes the empty or none type.
 */
using System;
using GC = Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    public class Config_ValveOvenValveTypes : ByteArrayParam
    {
        public Config_ValveOvenValveTypes() : base((GroupID) 0x86, (ParamID) 0x7C, 0x08)
        {
        }
        public Config_ValveOvenValveTypes(GC.ValveType[] valveTypes) : this()
        {
            // The array must hold at least 8 entries; a shorter one throws
            // IndexOutOfRangeException partway through the writes.
            for (int i = 0; i < 8; i++)
            {
                this.InnerValue[i] = (byte) this.ConvertValveType(valveTypes[i]);
            }
        }
        public GC.ValveType[] GetValveTypes()
        {
            GC.ValveType[] types = new GC.ValveType[8];
            for (int i = 0; i < 8; i++)
            {
                types[i] = this.ConvertValveType((GCValveType)this.InnerValue[i]);
            }
            return types;
        }

        private GC.ValveType ConvertValveType(GCValveType gcType)
        {
            switch (gcType)
            {
                case GCValveType.None:
                    return GC.ValveType.Empty;

                case GCValveType.Sampling:
                    return GC.ValveType.ValveSampling;

                case GCValveType.Switching:
                    return GC.ValveType.ValveSwitching;
            }
            // A stored byte other than 0, 1 or 2 also reads back as Empty.
            return GC.ValveType.Empty;
        }

        private GCValveType ConvertValveType(GC.ValveType valveType)
        {
            switch (valveType)
            {
                case GC.ValveType.ValveSwitching:
                    return GCValveType.Switching;

                case GC.ValveType.ValveSampling:
                    return GCValveType.Sampling;
            }
            // Every other ValveType, including Empty, is stored as 0, so it reads back as Empty.
            return GCValveType.None;
        }

        private enum GCValveType
        {
            None,
            Sampling,
            Switching
        }
    }
}
