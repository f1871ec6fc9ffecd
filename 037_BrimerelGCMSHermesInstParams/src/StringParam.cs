/*
 * A variable-length UTF-8 string parameter. On the wire it is a total-size byte, then a
 * string-length byte, then the string bytes. Every value stored through InnerValue is cut to at
 * most MaxLength encoded bytes. ReadValue and WriteLengthAndValue convert between the value and
 * that stream form.
 */
using System;
using System.IO;
using System.Text;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    public abstract class StringParam : Param<string>
    {
        protected StringParam(GroupID groupID, ParamID paramID, int maxLength)
            : base(groupID, paramID, null)
        {
            MaxLength = maxLength;
        }

        protected StringParam(Location location, GroupID frontGroupID, ParamID paramID, int maxLength)
            : base(location, frontGroupID, paramID, null)
        {
            MaxLength = maxLength;
        }

        public int MaxLength { get; protected set; }

        protected override string InnerValue
        {
            get
            {
                return base.InnerValue;
            }

            set
            {
                if (value == null)
                {
                    base.InnerValue = null;
                    return;
                }

                // Removes one character at a time from the end until the encoded size fits, so a
                // multibyte character is dropped whole. With MaxLength 3, "aé" (3 bytes) stays,
                // while "aéb" (4 bytes) becomes "aé".
                var trimmed = value;
                while (trimmed.Length > 0)
                {
                    var bytes = Encoding.UTF8.GetBytes(trimmed);
                    if (bytes.Length <= MaxLength) break;

                    trimmed = trimmed.Substring(0, trimmed.Length - 1);
                }

                base.InnerValue = trimmed;
            }
        }

        /// <summary>
        /// Here length is the total size that precedes this field in the stream. The string-length
        /// byte must be exactly one less; otherwise this returns false after consuming that one
        /// byte.
        /// </summary>
        public override bool ReadValue(Stream stream, int length)
        {
            // First read the "expected" length of the string
            var strLen = stream.ReadByte();

            if (strLen != length - 1)
                return false;

            string value;
            if (strLen == 0)
            {
                value = string.Empty;
            }
            else
            {
                // Then read the string
                var strBytes = new byte[strLen];
                // Read may return fewer bytes than requested. A short read returns false and
                // leaves the stored value unchanged.
                if (stream.Read(strBytes, 0, strLen) != strLen)
                    return false;
                value = Encoding.UTF8.GetString(strBytes);
            }

            // The assignment goes through InnerValue, so text read from the stream is also trimmed
            // to MaxLength bytes.
            InnerValue = value;
            return true;
        }

        public override void WriteLengthAndValue(Stream stream)
        {
            if (InnerValue == null) 
                throw new Exception("No value to write.");

            // Write the total size meta-field (number of bytes to follow decremented by 1)
            var bytes = Encoding.UTF8.GetBytes(InnerValue);
            var strLen = bytes.Length;
            // For example, "ab" is written as 03 02 61 62: the total size 3, the string length 2,
            // then the bytes.
            stream.WriteByte((byte)(strLen + 1));

            // Write the string length meta-field and the string itself
            stream.WriteByte((byte)strLen);
            stream.Write(bytes, 0, strLen);
        }
    }
}
