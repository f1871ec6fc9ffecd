using System;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    /// <summary>
    /// Common part of the fraction-collection pages: a column of labelled property controls bound
    /// to the fraction-collection device, and the shared context whose mode decides whether the
    /// page is enabled.
    /// </summary>
    public abstract class FractionCollectionPage : UserControl, IInitPage
    {
        private readonly TableLayoutPanel m_Table;
        private IPage m_Page;

        protected FractionCollectionPage(ISymbol symbol, FractionCollectionContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            Symbol = symbol;
            Context = context;
            m_Table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 0, Padding = new Padding(8) };
            m_Table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 220));
            m_Table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 200));
            Controls.Add(m_Table);
            Size = new System.Drawing.Size(460, 300);
        }

        protected ISymbol Symbol { get; private set; }

        protected FractionCollectionContext Context { get; private set; }

        protected IPage Page { get { return m_Page; } }

        protected abstract HelpTopicId TopicId { get; }

        /// <summary>Adds a labelled control; the control keeps its own Name for lookups.</summary>
        protected T AddRow<T>(string label, string name, T control) where T : Control
        {
            control.Name = name;
            control.Width = 180;
            int row = m_Table.RowCount++;
            m_Table.RowStyles.Add(new RowStyle(SizeType.Absolute, 28));
            m_Table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            m_Table.Controls.Add(control, 1, row);
            return control;
        }

        protected PropertyStepTextBox AddTextBox(string label, string symbolPath)
        {
            return AddRow(label, "m_TextBox" + symbolPath, new PropertyStepTextBox { SymbolPath = symbolPath });
        }

        public virtual void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;
            IPageHelpSupport helpSupport = page as IPageHelpSupport;
            if (helpSupport != null)
                helpSupport.TopicId = TopicId;
            Context.FractionCollectionModeChanged += (s, e) => UpdatePageEnabled();
            UpdatePageEnabled();
        }

        /// <summary>Whether the page's settings take effect in this collection mode.</summary>
        protected abstract bool IsUsedIn(FractionCollectionMode mode);

        private void UpdatePageEnabled()
        {
            if (m_Page != null)
                m_Page.Enabled = IsUsedIn(Context.FractionCollectionMode);
        }
    }
}
