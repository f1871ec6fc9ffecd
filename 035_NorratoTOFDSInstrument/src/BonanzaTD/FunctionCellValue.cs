/*
 * Gives all cell values one static event that they share. Subclasses call
 * raise_FunctionDataChangedEvent after they write to the XML, so a listener attached once hears
 * about edits made through any instance.
 */
using System;

using Norrato.TOFDS.UserInterface.DataGridViewControls;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    /// <summary>
    /// Base for cell values whose edits raise FunctionDataChangedEvent.
    /// </summary>
    public class FunctionCellValue : FunctionEditCellValue
    {

        public static event System.EventHandler FunctionDataChangedEvent;
        protected static void raise_FunctionDataChangedEvent(object value0, System.EventArgs value1)
        {
            System.EventHandler eventHandler = null;
            eventHandler = FunctionDataChangedEvent;
            if (eventHandler != null)
                eventHandler(value0, value1);
        }
    }
}
