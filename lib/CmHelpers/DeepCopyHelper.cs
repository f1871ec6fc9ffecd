using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace CmHelpers
{
    /// <summary>Copies a serializable object graph (nothing of the copy is shared with the original).</summary>
    public static class DeepCopyHelper
    {
        public static object DeepCopy(object source)
        {
            if (source == null)
            {
                return null;
            }
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);
                stream.Position = 0;
                return formatter.Deserialize(stream);
            }
        }
    }
}
