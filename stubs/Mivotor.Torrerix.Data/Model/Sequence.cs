// Stand-in for the Torrerix data model: the sequence's custom fields and associated files.
using System;
using System.Collections.Generic;
using System.IO;

namespace Mivotor.Torrerix.Data
{
    public partial interface ISequence
    {
        IAssociatedFileList AssociatedFiles { get; }
    }

    public partial class Sequence
    {
        public Sequence() : this(null)
        {
        }

        public IAssociatedFileList AssociatedFiles { get; } = new AssociatedFileList();
    }

    public partial interface IInjectionList
    {
        /// <summary>The custom fields (columns) of the injections.</summary>
        ICustomFieldCollection CustomFields { get; }
    }

    internal partial class InjectionList
    {
        public ICustomFieldCollection CustomFields { get; } = new CustomFieldCollection();
    }

    /// <summary>A file stored with a data item: its content is read when the item is saved.</summary>
    public interface IAssociatedFile
    {
        string Name { get; set; }

        string Comment { get; set; }

        string Path { get; }

        bool ReadOnly { get; }

        byte[] Content { get; }
    }

    public class AssociatedFile : IAssociatedFile
    {
        public AssociatedFile(string path, bool readOnly, string comment)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The file to associate does not exist.", path);
            }
            Path = path;
            ReadOnly = readOnly;
            Comment = comment;
            Name = System.IO.Path.GetFileName(path);
            Content = File.ReadAllBytes(path);
        }

        public AssociatedFile(FileInfo file, bool readOnly) : this(file.FullName, readOnly, string.Empty)
        {
        }

        public string Name { get; set; }

        public string Comment { get; set; }

        public string Path { get; }

        public bool ReadOnly { get; }

        /// <summary>The file's bytes as they were when it was associated (what the item stores).</summary>
        public byte[] Content { get; }
    }

    public interface IAssociatedFileList : IList<IAssociatedFile>
    {
    }

    internal class AssociatedFileList : List<IAssociatedFile>, IAssociatedFileList
    {
    }
}

namespace Mivotor.Torrerix.Data.Common
{
    using System;

    /// <summary>Makes names acceptable as item names: characters a name cannot hold become the separator.</summary>
    public static class DataItemArgumentTester
    {
        private static readonly char[] s_Invalid = { '/', '\\', ':', '*', '?', '"', '<', '>', '|' };

        public static string SanitiseItemName(string name, ItemTypeId type, string separator)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return type.ToString();
            }
            string[] parts = name.Trim().Split(s_Invalid, StringSplitOptions.None);
            return string.Join(separator, parts);
        }
    }
}
