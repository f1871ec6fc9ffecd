using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface
{
    /// <summary>Where a DropDownPanel docks and which way it opens.</summary>
    public enum DropDownPanelStyle { Top, Bottom, Left, Right, Horizontal, Normal }

    /// <summary>Whether the clipboard holds a cut or a copy made by a spreadsheet grid.</summary>
    public enum NorratoCutCopyMode { None = 0, Cut, Copy }

    /// <summary>
    /// A grid value that decides itself whether it passes a column filter.
    /// </summary>
    public interface IFilterable
    {
        /// <summary>True when the value matches one of the checked filter texts.</summary>
        bool MatchesFilter(List<string> filter);
        /// <summary>Adds the value's filter texts to the list (once each).</summary>
        void ExtractFilter(List<string> filter);
    }

    /// <summary>
    /// A NumericUpDown whose shown decimals follow the precision of the increment, so an
    /// increment of 0.05 shows two decimals.
    /// </summary>
    public class NumericUpDownPrecision : NumericUpDown
    {
        public new decimal Increment
        {
            get { return base.Increment; }
            set
            {
                base.Increment = value;
                int places = 0;
                decimal d = Math.Abs(value);
                while (places < 10 && d != decimal.Truncate(d))
                {
                    d *= 10;
                    places++;
                }
                DecimalPlaces = Math.Max(DecimalPlaces, places);
            }
        }
    }

    /// <summary>
    /// A UserControl that runs commands posted from other threads on its own thread, in batches:
    /// a batch is first passed through CombineCmds, which may merge or drop commands.
    /// </summary>
    public class TOFDSUserControl : UserControl
    {
        private readonly List<KeyValuePair<Delegate, object[]>> m_pending = new List<KeyValuePair<Delegate, object[]>>();
        private bool m_bPosted;

        /// <param name="owner">The object the control reports for; may be null.</param>
        public TOFDSUserControl(object owner)
        {
            Owner = owner;
        }

        public object Owner { get; private set; }

        /// <summary>
        /// Queues a command. It runs on the control's thread once the thread is free; without a
        /// window handle it runs at once.
        /// </summary>
        protected void PostInvoke(Delegate method, object[] args)
        {
            lock (m_pending)
            {
                m_pending.Add(new KeyValuePair<Delegate, object[]>(method, args));
                if (m_bPosted)
                    return;
                m_bPosted = true;
            }
            if (IsHandleCreated && !IsDisposed)
                BeginInvoke(new MethodInvoker(RunPending));
            else
                RunPending();
        }

        private void RunPending()
        {
            KeyValuePair<Delegate, object[]>[] cmds;
            lock (m_pending)
            {
                cmds = m_pending.ToArray();
                m_pending.Clear();
                m_bPosted = false;
            }
            foreach (KeyValuePair<Delegate, object[]> cmd in CombineCmds(cmds))
            {
                try
                {
                    cmd.Key.DynamicInvoke(cmd.Value);
                }
                catch (Exception ex)
                {
                    Tracer.Exception(ex);
                }
            }
        }

        /// <summary>The commands of a batch to run; all of them unless overridden.</summary>
        protected virtual KeyValuePair<Delegate, object[]>[] CombineCmds(KeyValuePair<Delegate, object[]>[] _cmds)
        {
            return _cmds;
        }
    }
}

namespace Norrato.TOFDS.UserInterface.General
{
    /// <summary>
    /// A drop-down list of line dash styles, each drawn as a sample line.
    /// </summary>
    public class ComboBoxLineStyle : ComboBox
    {
        public ComboBoxLineStyle()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            DrawMode = DrawMode.OwnerDrawFixed;
            foreach (DashStyle style in new DashStyle[] { DashStyle.Solid, DashStyle.Dash, DashStyle.Dot, DashStyle.DashDot, DashStyle.DashDotDot })
                Items.Add(style);
            SelectedIndex = 0;
        }

        /// <summary>The chosen dash style.</summary>
        public DashStyle LineStyle
        {
            get { return SelectedItem is DashStyle ? (DashStyle)SelectedItem : DashStyle.Solid; }
            set
            {
                int i = Items.IndexOf(value);
                SelectedIndex = i >= 0 ? i : 0;
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                using (Pen pen = new Pen(e.ForeColor, 2) { DashStyle = (DashStyle)Items[e.Index] })
                {
                    int y = e.Bounds.Top + e.Bounds.Height / 2;
                    e.Graphics.DrawLine(pen, e.Bounds.Left + 4, y, e.Bounds.Right - 4, y);
                }
            }
            e.DrawFocusRectangle();
        }
    }
}
