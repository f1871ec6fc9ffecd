/*
 * Declares data set "STA" as a single Int32 field with count 1024.
 */
using System;

namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
#pragma warning disable 612,618

    [Serializable]
    [DataSetAttribute("STA")]
    [StatusField(typeof(Int32), 1024)]
    public class MeasureData1 : DataSet 
    {
    }
}
