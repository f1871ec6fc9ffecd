// Stand-in for the Torrerix data model: the items of the data tree (folders, sequences), kept in
// memory with what the import plug-ins put in them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Mivotor.Torrerix.Data
{
    /// <summary>An item of the Torrerix data tree.</summary>
    public interface IDataItem
    {
        string Name { get; set; }

        Uri Url { get; }
    }

    /// <summary>An item that can hold other items (a folder or a sequence).</summary>
    public interface IParentItem : IDataItem
    {
    }

    /// <summary>A folder of the data tree, the place an import puts its sequences.</summary>
    public class DataFolder : IParentItem
    {
        public DataFolder(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        /// <summary>The items in the folder; a sequence joins or leaves it through its Parent.</summary>
        public IList<IDataItem> Items { get; } = new List<IDataItem>();

        public Uri Url => new Uri("torrerix://data/" + Uri.EscapeDataString(Name ?? string.Empty));
    }

    /// <summary>A sequence: its injections and its processing methods.</summary>
    public partial interface ISequence : IParentItem
    {
        IParentItem Parent { get; set; }

        IInjectionList Injections { get; }

        IList<IProcessingMethod> ProcessingMethods { get; }

        bool Imported { get; set; }

        bool DisplayingImportedResults { get; set; }
    }

    public partial class Sequence : ISequence
    {
        private readonly InjectionList m_Injections = new InjectionList();

        private readonly List<IProcessingMethod> m_ProcessingMethods = new List<IProcessingMethod>();

        private IParentItem m_Parent;

        public Sequence(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public Uri Url => new Uri((Parent != null ? Parent.Url.ToString().TrimEnd('/') : "torrerix://data") + "/" + Uri.EscapeDataString(Name ?? string.Empty));

        public IParentItem Parent
        {
            get { return m_Parent; }
            set
            {
                if (m_Parent == value)
                {
                    return;
                }
                (m_Parent as DataFolder)?.Items.Remove(this);
                m_Parent = value;
                (m_Parent as DataFolder)?.Items.Add(this);
            }
        }

        public IInjectionList Injections => m_Injections;

        public IList<IProcessingMethod> ProcessingMethods => m_ProcessingMethods;

        public bool Imported { get; set; }

        public bool DisplayingImportedResults { get; set; }

        internal InjectionList InjectionItems => m_Injections;

        internal List<IProcessingMethod> MethodItems => m_ProcessingMethods;
    }

    /// <summary>The injections of a sequence, in order. An injection joins or leaves it through its Parent.</summary>
    public partial interface IInjectionList : IEnumerable<IInjection>
    {
        int Count { get; }

        IInjection this[int index] { get; }

        int IndexOf(IInjection injection);
    }

    internal partial class InjectionList : IInjectionList
    {
        private readonly List<IInjection> m_Items = new List<IInjection>();

        public int Count => m_Items.Count;

        public IInjection this[int index] => m_Items[index];

        public int IndexOf(IInjection injection) => m_Items.IndexOf(injection);

        internal void Add(IInjection injection) => m_Items.Add(injection);

        internal void Remove(IInjection injection) => m_Items.Remove(injection);

        public IEnumerator<IInjection> GetEnumerator() => m_Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Mivotor.Torrerix.Data.Common
{
    /// <summary>The kinds of item of the data tree.</summary>
    public enum ItemTypeId
    {
        Folder,
        Sequence,
        Injection,
        ProcessingMethod,
        Category,
        Series,
        LibrarySpectrum
    }
}
