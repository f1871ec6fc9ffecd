/*
 * Presents a fixed-size byte field from ByteArrayParam as a string: the text is UTF-8, padded with
 * zero bytes, and ends at the first zero.
 */
using System;
using System.Text;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Properties;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    public abstract class FixedTextParam : ByteArrayParam
    {
        protected FixedTextParam(GroupID groupID, ParamID paramID, byte count)
            : base(groupID, paramID, count)
        {
        }

        protected FixedTextParam(Location location, GroupID frontGroupID, ParamID paramID, byte count)
            : base(location, frontGroupID, paramID, count)
        {
        }

        public static implicit operator string(FixedTextParam value)
        {
            return value.Value;
        }

        public string Value
        {
            get 
            {
                // A field with no zero byte is decoded whole. The bytes 41 42 00 43 read as "AB".
                int index = Array.IndexOf(InnerValue, (byte)0x00);
                if (index < 0) index = Length;
                return Encoding.UTF8.GetString(InnerValue, 0, index);
            }

            set
            {
                // Length limits bytes, not characters, so multibyte characters fill the field
                // sooner. The field is cleared first so that shorter text leaves none of the old
                // bytes behind. Text of exactly Length bytes has no terminating zero.
                var bytes = Encoding.UTF8.GetBytes(value);
                if (bytes.Length > Length)
                    throw new Exception(Resources.Error_TextParameterLength);
                
                Array.Clear(InnerValue, 0, Length);
                Array.Copy(bytes, InnerValue, bytes.Length);
                HasValue = true;
            }
        }
    }
}
