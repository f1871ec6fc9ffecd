/*
 * Computes a minimum/maximum limit pair for a sequence field from a spec of the form
 * "config::limits". The part before "::" seeds a volatile data object, and every supplied variable
 * is copied into it. The part after "::" then has its embedded functions expanded against that
 * object and is split on '|' into minimum and maximum. Any input that does not fit this shape
 * yields (0, 0).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Norrato.TOFDS.Sequencing;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Instrument.BonanzaTD;

namespace Norrato.TOFDS.Instrument
{
    public class BonanzaFieldValidator : ISequenceFieldValidator
    {
        public virtual KeyValuePair<double, double> ValidationLimits(string _data, Dictionary<string, string> _variables)
        {
            string[] dataArray = null;
            BonanzaTDInstrument.BonanzaVolatileData dataConfig = null;
            string key = null;
            string[] dataList = null;
            KeyValuePair<double, double> kvpResult = new KeyValuePair<double, double>(0.0, 0.0);

            // StringSplitOptions.None keeps empty parts, so exactly one "::" is required; for
            // example "X::10|20" gives min 10 and max 20, while "X::a::b" falls through to (0, 0).
            dataArray = _data.Split(new string[] { "::" }, StringSplitOptions.None);
            if (dataArray.Length == 2)
            {
                dataConfig = new BonanzaTDInstrument.BonanzaVolatileData(BonanzaTDInstrument.OPT_BASE, dataArray[0]);
                foreach (string p in _variables.Keys)
                {
                    key = p;
                    dataConfig.SetConfigValue(key, _variables[key], 1);
                }
                // Now process the string for dynamic parameters
                string sLimits = DynamicParameterDisplay.ExpandEmbeddedFunctions(dataArray[1], dataConfig, false);

                dataList = sLimits.Split(new char[] { '|' });
                double fMax, fMin;
                // Both values parse with the invariant culture, so '.' is the decimal separator.
                // Fields after the second are ignored, and if either parse fails the result stays
                // (0, 0).
                if (dataList.Length >= 2 &&
                    double.TryParse(dataList[0], NumberStyles.Number, CultureInfo.InvariantCulture, out fMin) &&
                    double.TryParse(dataList[1], NumberStyles.Number, CultureInfo.InvariantCulture, out fMax))
                {
                    KeyValuePair<double, double> kvpThis = new KeyValuePair<double, double>(fMin, fMax);
                    kvpResult = kvpThis;
                }
            }
            return kvpResult;
        }

    }
}
