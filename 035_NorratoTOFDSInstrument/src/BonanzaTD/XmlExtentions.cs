using System.Xml;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    /// <summary>
    /// Summary description for XmlExtentions.
    /// </summary>
    public static class XmlExtentions
    {
        /// <summary>
        /// Removes all child nodes of the given node and leaves its attributes in place.
        /// </summary>
        /// <param name="_node">Remove the child nodes of this XmlNode</param>
        public static void RemoveChildNodes(XmlNode _node)
        {
            int i;
            // The count is read once and the first child is removed on each pass, so the live
            // ChildNodes list shrinking cannot skip nodes.
            int last = _node.ChildNodes.Count;
            for( i = 0; i < last; i++ )
                _node.RemoveChild(_node.FirstChild);
        }
    }
}
