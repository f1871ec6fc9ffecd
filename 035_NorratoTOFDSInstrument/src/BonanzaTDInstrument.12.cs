namespace Norrato.TOFDS.Instrument
{
    public partial class BonanzaTDInstrument
    {
        public partial class TDStatusDigest
        {
            /// <summary>The category the application files the digest under: the TD's.</summary>
            public virtual string InstrumentCategory
            {
                get { return "TD"; }
            }
        }
    }
}
