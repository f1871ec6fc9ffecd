/*
 * Pairs a file path with a string-to-string parameter map that starts empty; both are public
 * fields callers fill directly.
 */
namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    using System.Collections.Generic;

    public class ModeConfigData
    {
        public string File;
        public Dictionary<string, string> Parameters;

        public ModeConfigData(string _file)
        {
            this.File = _file;
            this.Parameters = new Dictionary<string, string>();
        }
    }
}
