/*
 * Event data pairing a field string with a value string, passed to event handlers.
 */
using System;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{

    #region ClassEvents
    public class DPDValueChangedEventArgs : EventArgs
    {
        public string Field;
        public string Value;
        /// <summary>
        /// Stores both arguments as given, with no check for null or empty strings.
        /// </summary>
        public DPDValueChangedEventArgs(string sField, string sValue)
        {
            Field = sField;
            Value = sValue;
        }
    }
    #endregion

}
