// Stand-in for the Torrerix data model: a processing method of a sequence and its components
// (peaks identified by name and retention time), kept in memory.
using System;
using System.Collections.Generic;

namespace Mivotor.Torrerix.Data
{
    public partial interface IProcessingMethod : IDataItem
    {
        /// <summary>The sequence holding the method; setting it moves the method there, null detaches it.</summary>
        ISequence Parent { get; set; }

        ISequence Sequence { get; }

        IComponentCollection Components { get; }
    }

    public partial class ProcessingMethod : IProcessingMethod
    {
        private ISequence m_Parent;

        public ProcessingMethod(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public Uri Url => new Uri((m_Parent != null ? m_Parent.Url.ToString() : "torrerix://data") + "/" + Uri.EscapeDataString(Name ?? string.Empty));

        public ISequence Parent
        {
            get { return m_Parent; }
            set
            {
                if (m_Parent == value)
                {
                    return;
                }
                (m_Parent as Sequence)?.MethodItems.Remove(this);
                m_Parent = value;
                (m_Parent as Sequence)?.MethodItems.Add(this);
            }
        }

        public ISequence Sequence => m_Parent;

        public IComponentCollection Components => m_Components ?? (m_Components = new ComponentCollection(this));
    }

    /// <summary>A component of a processing method.</summary>
    public partial interface IComponent
    {
        DataProperty<double> RetentionTime { get; }
    }

    /// <summary>How a peak is identified: by its name.</summary>
    public partial interface IPeakIdentification
    {
        TextProperty Name { get; }
    }

    public partial class Component : IComponent, IPeakIdentification
    {
        public Component(string name)
        {
            Name.Value = name;
        }

        public TextProperty Name { get; } = new TextProperty();

        public DataProperty<double> RetentionTime { get; } = new DataProperty<double>();
    }
}
