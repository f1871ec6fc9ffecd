/*
 * Gives names to one-byte group codes: unit kinds in front and back pairs, auxiliary detector
 * copies at 0xA0 and up, and method, configuration and column groups from 0x80. ParamID numbers
 * repeat from block to block, so the group code is what tells two equal parameter numbers apart.
 */
namespace Brimerel.GCMS.Hermes.Inst.Params
{
    public enum GroupID : byte
    {
        /// <summary>
        /// Zero is also default(GroupID), so a field or array slot never assigned reads as Unknown,
        /// and as None, which shares this value.
        /// </summary>
        Unknown                         = 0,
        /// <summary>
        /// Every member named Front is even and its Back partner is the next odd number, e.g. FID
        /// 0x02 and 0x03, TCD 0x08 and 0x09.
        /// </summary>
        FID_Front                       = 0x02,
        FID_Back                        = 0x03,
        ECD_Front                       = 0x04,
        ECD_Back                        = 0x05,
        NPD_Front                       = 0x06,
        NPD_Back                        = 0x07,
        TCD_Front                       = 0x08,
        TCD_Back                        = 0x09,
        FPD_Front                       = 0x0A,
        FPD_Back                        = 0x0B,

        SSL_Front                       = 0x20,
        SSL_Back                        = 0x21,

        PTV_Front                       = 0x22,
        PTV_Back                        = 0x23,

        AuxTemperature_1                = 0x50,
        AuxTemperature_2                = 0x51,
        AuxCarrier_1                    = 0x54,
        AuxCarrier_2                    = 0x55,

        Oven                            = 0x70,
        Main                            = 0x7F,
        InletMethod_Front               = 0x80,
        InletMethod_Back                = 0x81,
        DetMethod_Front                 = 0x82,
        DetMethod_Back                  = 0x83,
        OvenMethod                      = 0x84,
        EventsMethod                    = 0x85,
        Config_MainFront                = 0x86,
        Config_Back                     = 0x87,
        Column_Front                    = 0x88,
        Column_Back                     = 0x89,
        AuxTempMethod_1                 = 0x8A,
        AuxTempMethod_2                 = 0x8B,
        AuxCarrierMethod_1              = 0x8C,
        AuxCarrierMethod_2              = 0x8D,
        AuxCarrierColumn_1              = 0x8E,
        AuxCarrierColumn_2              = 0x8F,
        /// <summary>
        /// The auxiliary detector method groups are the front and back ones plus 0x10: 0x82 becomes
        /// 0x92 and 0x83 becomes 0x93.
        /// </summary>
        DetMethod_AuxRight              = 0x92,
        DetMethod_AuxLeft               = 0x93,

    // 0xA0 to 0xBF
        FID_AuxRight                    = 0xA2,
        /// <summary>
        /// Each auxiliary detector code is a front or back code plus 0xA0: FID_Front 0x02 gives
        /// FID_AuxRight 0xA2, FID_Back 0x03 gives FID_AuxLeft 0xA3.
        /// </summary>
        FID_AuxLeft                     = 0xA3,
        ECD_AuxRight                    = 0xA4,
        ECD_AuxLeft                     = 0xA5,
        NPD_AuxRight                    = 0xA6,
        NPD_AuxLeft                     = 0xA7,
        TCD_AuxRight                    = 0xA8,
        TCD_AuxLeft                     = 0xA9,
        FPD_AuxRight                    = 0xAA,
        FPD_AuxLeft                     = 0xAB,

        // Other names the parameter classes use: the front group of a device kind, and no group.
        None                            = Unknown,
        /// <summary>
        /// Each of these equals the member on its right, so comparisons treat both as one value,
        /// and ToString or Enum.GetName on it may return either name.
        /// </summary>
        SSL                             = SSL_Front,
        PTV                             = PTV_Front,
        FPD                             = FPD_Front,
        Events                          = EventsMethod,
        Config                          = Config_MainFront,
    }
}
