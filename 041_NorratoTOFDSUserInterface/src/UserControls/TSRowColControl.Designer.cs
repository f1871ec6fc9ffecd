using System;
using System.ComponentModel;
using System.Windows.Forms;
using Norrato.TOFDS.UserInterface.Properties;
using Norrato.TOFDS.TracerUtils;

using Color = System.Drawing.Color;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    /// <summary>
    /// A standard ToolStrip with generic handling for its items.
    /// </summary>
    class RowColumnToolStrip : ToolStrip
    {
        public enum RowColumnToolStripItem
        {
            Undo = 0,
            Redo,
            NumberOfRows,
            AddRows,
            AddRowsWithIncrement,
            FillColumn,
            FillColumnWithIncrement
        }

        /// <summary>
        /// Occurs when the Undo button is clicked.
        /// </summary>
        public event EventHandler ToolbarUndoEvent;
        /// <summary>
        /// Occurs when the Redo button is clicked.
        /// </summary>
        public event EventHandler ToolbarRedoEvent;
        /// <summary>
        /// Occurs when the Add Rows button is clicked.
        /// </summary>
        public event EventHandler ToolbarAddRowsEvent;
        public event EventHandler ToolbarAddRowsWithIncrementEvent;
        public event EventHandler ToolbarFillColumnEvent;
        public event EventHandler ToolbarFillColumnWithIncrementEvent;

        public int NumberOfRows
        {
            get
            {
                ToolStripNumericUpDown numericUpDownControl = Items[(int)RowColumnToolStripItem.NumberOfRows] as ToolStripNumericUpDown;
                return (numericUpDownControl != null) ? Convert.ToInt32(numericUpDownControl.Value) : 1;
            }
        }
        public bool FillEnabled
        {
            set
            {
                Items[(int)RowColumnToolStripItem.NumberOfRows].Enabled =
                    Items["ToolsAddRowsInc"].Enabled =
                    Items["ToolsFillCol"].Enabled = value;
            }
        }
        public bool EnableUndo { set { Items[(int)RowColumnToolStripItem.Undo].Enabled = value; } }
        public bool EnableRedo { set { Items[(int)RowColumnToolStripItem.Redo].Enabled = value; } }

        // CONSTRUCTORS /////////////////////////////////////////////////////////////////////////////////
        public RowColumnToolStrip()
        {
            Anchor = (AnchorStyles.Top | AnchorStyles.Left);
            Dock = DockStyle.None;
            GripStyle = ToolStripGripStyle.Hidden;
            Location = new System.Drawing.Point (0, 0);
            Name = "rowcolToolStrip";
            Size = new System.Drawing.Size(209, 25);
            // Undo
            ToolStripButton button = new ToolStripButton();
            button.DisplayStyle = ToolStripItemDisplayStyle.Image;
            button.Image = Resources.UndoActive;
            button.ImageTransparentColor = Color.Magenta;
            button.Name = "ToolsUndo";
            button.Size = new System.Drawing.Size(23, 22);
            button.ToolTipText = "Undo";
            button.Enabled = false;
            button.Click += OnUndoToolBarItem_Click;
            Items.Add(button);
            // Redo
            button = new ToolStripButton();
            button.DisplayStyle = ToolStripItemDisplayStyle.Image;
            button.Image = Resources.RedoActive;
            button.ImageTransparentColor = Color.Magenta;
            button.Name = "ToolsReDo";
            button.Size = new System.Drawing.Size(23, 22);
            button.ToolTipText = "Redo";
            button.Enabled = false;
            button.Click += OnRedoToolBarItem_Click;
            Items.Add(button);
            // NumericUpDown for number of rows to add
            ToolStripNumericUpDown numericUpDown = new ToolStripNumericUpDown();
            numericUpDown.Increment = 1;
            numericUpDown.Minimum = 1;
            numericUpDown.Maximum = 999;
            numericUpDown.Align = HorizontalAlignment.Right;
            numericUpDown.Name = "ToolsNumRows";
            numericUpDown.Size = new System.Drawing.Size(100, 25);
            numericUpDown.ToolTipText = "Number of rows to add";
            Items.Add(numericUpDown);
            Items.Add(new ToolStripSeparator());
            // AddRows
            button = new ToolStripButton();
            button.DisplayStyle = ToolStripItemDisplayStyle.Image;
            button.Image = Resources.AddRows;
            button.ImageTransparentColor = Color.Magenta;
            button.Name = "ToolsAddRows";
            button.Size = new System.Drawing.Size(23, 22);
            button.ToolTipText = "Add rows";
            button.Click += new EventHandler(OnAddRowsToolBarItem_Click);
            Items.Add(button);
            // AddRowsWithIncrement
            button = new ToolStripButton();
            button.DisplayStyle = ToolStripItemDisplayStyle.Image;
            button.Image = Resources.AddRowsIncrement;
            button.ImageTransparentColor = Color.Magenta;
            button.Name = "ToolsAddRowsInc";
            button.Size = new System.Drawing.Size(23, 22);
            button.ToolTipText = "Add rows and increment numeric fields";
            button.Click += new EventHandler(OnAddRowsWithIncrementToolBarItem_Click);
            Items.Add(button);
            Items.Add(new ToolStripSeparator());
            // FillColumn
            button = new ToolStripButton();
            button.DisplayStyle = ToolStripItemDisplayStyle.Image;
            button.Enabled = true;
            button.Image = Resources.FillCol;
            button.ImageTransparentColor = Color.Magenta;
            button.Name = "ToolsFillCol";
            button.Size = new System.Drawing.Size(23, 22);
            button.ToolTipText = "Fill the column with the first value";
            button.Click += OnFillColumnToolBarItem_Click;
            Items.Add(button);
            // FillColumnWithIncrement
            button = new ToolStripButton();
            button.DisplayStyle = ToolStripItemDisplayStyle.Image;
            button.Enabled = true;
            button.Image = Resources.FillColIncrement;
            button.ImageTransparentColor = Color.Magenta;
            button.Name = "ToolsFillColInc";
            button.Size = new System.Drawing.Size(23, 22);
            button.ToolTipText = "Fill the column with the first value incrementing for each row";
            button.Click += OnFillColumnWithIncrementToolBarItem_Click;
            Items.Add(button);

            // Total up the space for all the items and add an an extra width for the gripper
            int width = 0;
            foreach (ToolStripItem item in Items)
            {
                if (typeof(ToolStripButton).IsInstanceOfType(item))
                {
                    width += item.Width;
                }
                else
                {
                    width += item.Width;
                }
            }
            Width = width + 21;
            BackColor = Color.Transparent;
        }

        #region Tool Strip Functions
        private void OnUndoToolBarItem_Click(object sender, EventArgs e)
        {
            if (null != ToolbarUndoEvent)
                ToolbarUndoEvent(this, new EventArgs());
        }
        private void OnRedoToolBarItem_Click(object sender, EventArgs e)
        {
            if (null != ToolbarRedoEvent)
                ToolbarRedoEvent(this, new EventArgs());
        }
        private void OnAddRowsToolBarItem_Click(object sender, EventArgs e)
        {
            if (null != ToolbarAddRowsEvent)
                ToolbarAddRowsEvent(this, new EventArgs());
        }
        private void OnAddRowsWithIncrementToolBarItem_Click(object sender, EventArgs e)
        {
            if (null != ToolbarAddRowsWithIncrementEvent)
                ToolbarAddRowsWithIncrementEvent(this, new EventArgs());
        }
        private void OnFillColumnToolBarItem_Click(object sender, EventArgs e)
        {
            if (ToolbarFillColumnEvent != null)
                ToolbarFillColumnEvent(this, new EventArgs());
        }
        private void OnFillColumnWithIncrementToolBarItem_Click(object sender, EventArgs e)
        {
            if (null != ToolbarFillColumnWithIncrementEvent)
                ToolbarFillColumnWithIncrementEvent(this, new EventArgs());
        }
        #endregion
    }

    /// <summary>
    /// A standard numeric up down control to be used within a ToolstripControlHost.
    /// </summary>
    [ToolboxItem(false)]
    public class ToolStripNumericUpDown : ToolStripControlHost
    {
        #region Constructors
        public ToolStripNumericUpDown()
            : base(new NumericUpDownPrecision())
        {
        }
        #endregion

        #region Properties
        public NumericUpDown NumericUpDownControl
        {
            get { return Control as NumericUpDown; }
        }
        public HorizontalAlignment Align
        {
            get { return NumericUpDownControl.TextAlign; }
            set { NumericUpDownControl.TextAlign = value; }
        }
        public int DecimalPlaces
        {
            get { return NumericUpDownControl.DecimalPlaces; }
            set { NumericUpDownControl.DecimalPlaces = value; }
        }
        public double Increment
        {
            get { return (double)NumericUpDownControl.Increment; }
            set { NumericUpDownControl.Increment = (decimal)value; }
        }
        public double Maximum
        {
            get { return (double)NumericUpDownControl.Maximum; }
            set { NumericUpDownControl.Maximum = (value > 7.922816251426434e+28) ? decimal.MaxValue : (decimal)value; }
        }
        public double Minimum
        {
            get { return (double)NumericUpDownControl.Minimum; }
            set { NumericUpDownControl.Minimum = (decimal)value; }
        }
        public double Value
        {
            get { return (double)NumericUpDownControl.Value; }
            set { NumericUpDownControl.Value = (decimal)value; }
        }
        #endregion

        #region Events
        public event EventHandler ValueChanged;
        protected override void OnSubscribeControlEvents(Control c)
        {
            base.OnSubscribeControlEvents(c);

            var numericUpDown = (NumericUpDown)c;

            NumericUpDownControl.ValueChanged += OnValueChanged;
        }
        protected override void OnUnsubscribeControlEvents(Control c)
        {
            base.OnUnsubscribeControlEvents(c);

            var numericUpDown = (NumericUpDown)c;
            numericUpDown.ValueChanged -= OnValueChanged;
        }
        private void OnValueChanged(object sender, EventArgs e)
        {
            try
            {
                if (null != ValueChanged)
                    ValueChanged(this, e);

            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        #endregion
    }
}
