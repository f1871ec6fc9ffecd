/*
 * Attribute, repeatable on a class, that stores a description of one status field: element name,
 * meaning, content type, format text and array settings. The values are only stored and exposed,
 * and nothing here interprets them.
 */
using System;

namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class StatusFieldAttribute : Attribute
    {
        private string m_internalElementName;
        private string m_meaning;
        private Type m_contentType;
        private string m_format;
        private bool m_isArray;
        private int m_arrayLength;
        /// <summary>
        /// No constructor sets ElementType, so it keeps the enum's default value unless it is given
        /// as a named argument.
        /// </summary>
        private ElementType m_elementType;

        public string InternalElementName
        {
            get { return m_internalElementName; }
        }

        public string Meaning
        {
            get { return m_meaning; }
        }

        public Type ContentType
        {
            get { return m_contentType; }
        }

        /// <summary>
        /// Format, IsArray, ArrayLength and ElementType have setters, so they can also be given as
        /// named arguments where the attribute is applied.
        /// </summary>
        public string Format
        {
            get { return m_format; }
            set { m_format = value; }
        }

        public bool IsArray
        {
            get { return m_isArray; }
            set { m_isArray = value; }
        }

        public int ArrayLength
        {
            get { return m_arrayLength; }
            set { m_arrayLength = value; }
        }

        public ElementType ElementType
        {
            get { return m_elementType; }
            set { m_elementType = value; }
        }

        /// <summary>
        /// Scalar field with an empty format: IsArray stays false and ArrayLength stays 0.
        /// </summary>
        public StatusFieldAttribute(string internalElementName, string meaning, Type contentType)
        {
            m_internalElementName = internalElementName;
            m_meaning = meaning;
            m_contentType = contentType;
            m_format = "";
        }

        public StatusFieldAttribute(string internalElementName, string meaning, Type contentType, string format)
        {
            m_internalElementName = internalElementName;
            m_meaning = meaning;
            m_contentType = contentType;
            m_format = format;
        }

        /// <summary>
        /// Array form: ContentType holds the element type, the name and meaning are empty, and
        /// ArrayLength stays 0 unless the next constructor supplies it.
        /// </summary>
        public StatusFieldAttribute(Type arrayElementType)
        {
            m_internalElementName = "";
            m_meaning = "";
            m_contentType = arrayElementType;
            m_format = "";
            m_isArray = true;
        }

        public StatusFieldAttribute(Type arrayElementType, int arrayLength)
        {
            m_internalElementName = "";
            m_meaning = "";
            m_contentType = arrayElementType;
            m_format = "";
            m_isArray = true;
            m_arrayLength = arrayLength;
        }
    }
}
