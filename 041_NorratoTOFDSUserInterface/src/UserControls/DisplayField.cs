using System;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Sequencing;



namespace Norrato.TOFDS.UserInterface.UserControls
{
   /// <summary>
   /// The DisplayField structure is used to describe each of 'fields' inside the
   /// ContainedObjectDisplay grid (virtual items) and what value should be
   /// displayed for each Object 'Property'
   /// </summary>
    public class DisplayField
    {
        /// <summary> The property name of the Object to display in this column </summary>
        public string Key;
        /// <summary> The caption for this column </summary>
        public string Caption;
        /// <summary> A description for each of the Values </summary>        
        public ListItemHolder[] Values;

        /// <summary> The 'type' of display (e.g. Text, Configurations list, Link, etc.) </summary>
        public DisplayFieldType TypeCode;

        /// <summary> A minimum value for integer and double fields </summary>
        public double Min;
        /// <summary> A maximum value for integer and double fields </summary>
        public double Max;

        /// <summary> The Validator instance that should be used to validate editing
        /// activities on this field.</summary>
        public ISequenceFieldValidator Validator;

        /// <summary> Properties for the validator (if needed)</summary>
        public string ValidatorData;

        /// <summary> This is the "Editor" asscoited with the Link display type </summary>
        public IParameterEditor Editor;
        /// <summary> Field alignment </summary>
        public DataGridViewContentAlignment Alignment;

        /// <summary>
        /// Limit checking is on by default. Only the min/max constructor turns it off, and only
        /// when dMax is -1.
        /// </summary>
        public bool ValidateMinMaxValues = true;
        /// <summary> My generic constructor </summary>
        public DisplayField( string sKey, string sCaption )
        {
            Key = sKey;
            Caption = sCaption;
            // Min and Max stay 0 here, unlike the DisplayFieldType constructor, which opens them
            // to the full double range.
            TypeCode = DisplayFieldType.String;
        }
        /// <summary> This contructor handles the simple case where the value list values are all strings </summary>
        public DisplayField( string sKey, string sCaption, string[] sVal)
        {
            Key = sKey;
            Caption = sCaption;
            // A null sVal throws; an empty array gives an empty value list.
            Values = new ListItemHolder[sVal.Length];
            // Each string is used for both arguments, as the stored value and as its text.
            for (int a = 0; a < sVal.Length; a++) Values[a] = new ListItemHolder(sVal[a], sVal[a]);
            TypeCode = DisplayFieldType.ValueList;
        }
        /// <summary> This contructor handles the slight more complex case where the value list values are strings that need to convert to another object type </summary>
        public DisplayField( string sKey, string sCaption, string[] sVal, object[] oVal)
        {
            Key = sKey;
            Caption = sCaption;
            Values = new ListItemHolder[sVal.Length];
            // oVal must have at least sVal.Length entries or this throws IndexOutOfRangeException.
            // Extra entries are ignored.
            for (int a = 0; a < sVal.Length; a++) Values[a] = new ListItemHolder(oVal[a], sVal[a]);
            TypeCode = DisplayFieldType.ValueList;
        }  
        /// <summary> This is my custom IParameterEditor constructor </summary>
        public DisplayField( string sKey, string sCaption, IParameterEditor pEd)
        {
            Key = sKey;
            Caption = sCaption;
            Editor = pEd;
            TypeCode = DisplayFieldType.Link;
        }
        /// <summary> This is my constructor for most things </summary>
        public DisplayField( string sKey, string sCaption, DisplayFieldType dftType )
        {
            Key = sKey;
            Caption = sCaption;
            TypeCode = dftType;
            // Full double range, so no value fails the limit check.
            Min = double.MinValue;
            Max = double.MaxValue;
        }
        /// <summary> My constructor for things which can be validated</summary>
        public DisplayField( string sKey, string sCaption, DisplayFieldType dftType , double dMin, double dMax)
        {
            Key = sKey;
            Caption = sCaption;
            TypeCode = dftType;
            Min = dMin;
            Max = dMax;
            // A dMax of -1 turns checking off, e.g. (0, -1) stores Min 0 and Max -1 with no limit
            // check. The test is exact double equality.
            if (dMax == -1) ValidateMinMaxValues = false;
        }
    }
}
