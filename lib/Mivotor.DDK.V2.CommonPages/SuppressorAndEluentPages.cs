using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.CommonPages.SuppressorPage
{
    /// <summary>
    /// The suppressor's settings: its current (the property named by currentName) first, then its
    /// other settings such as on/off.
    /// </summary>
    public class SuppressorOptionsPage : PropertyRowsPage
    {
        private readonly string m_CurrentName;

        /// <param name="prefix">Path of the suppressor's properties below the page's symbol ("" for the page's device itself).</param>
        /// <param name="currentName">The suppressor current property, e.g. "CurrentSet".</param>
        /// <param name="showAll">Whether the suppressor's other settings are shown too.</param>
        public SuppressorOptionsPage(string prefix, string currentName, bool showAll)
        {
            Prefix = prefix;
            m_CurrentName = currentName;
            ShowAll = showAll;
        }

        public string Prefix { get; private set; }
        public bool ShowAll { get; private set; }

        protected override IEnumerable<INumericProperty> SelectProperties(ISymbol pageSymbol)
        {
            ISymbol suppressor = string.IsNullOrEmpty(Prefix) ? pageSymbol : pageSymbol.Child(Prefix);
            if (suppressor == null)
            {
                return Enumerable.Empty<INumericProperty>();
            }
            var properties = suppressor.Children.OfType<INumericProperty>().ToList();
            return properties.Where(p => p.Name == m_CurrentName).Concat(ShowAll ? properties.Where(p => p.Name != m_CurrentName) : Enumerable.Empty<INumericProperty>());
        }
    }

    /// <summary>
    /// A numeric value kept within its limits (Min..Max, steps of Increment, DecimalPlaces) with its
    /// name and unit; the up/down buttons stop at MinDownScroll and MaxUpScroll.
    /// </summary>
    public class ConstrainedValueControl : UserControl
    {
        private readonly NumericUpDown m_UpDown = new NumericUpDown { Name = "m_UpDown", Location = new Point(0, 0), Width = 90 };
        private readonly Label m_Units = new Label { Name = "m_Units", Location = new Point(95, 3), AutoSize = true };
        private decimal m_Min, m_Max = 100;

        public ConstrainedValueControl()
        {
            Controls.Add(m_UpDown);
            Controls.Add(m_Units);
            Size = new Size(160, 22);
            m_UpDown.Minimum = decimal.MinValue;
            m_UpDown.Maximum = decimal.MaxValue;
            m_UpDown.Validating += (s, e) => m_UpDown.Value = Clamp(m_UpDown.Value);
        }

        public decimal Min { get { return m_Min; } set { m_Min = value; Value = Value; } }
        public decimal Max { get { return m_Max; } set { m_Max = value; Value = Value; } }
        public decimal MinDownScroll { get; set; }
        public decimal MaxUpScroll { get; set; }
        public decimal Increment { get { return m_UpDown.Increment; } set { m_UpDown.Increment = value; } }
        public int DecimalPlaces { get { return m_UpDown.DecimalPlaces; } set { m_UpDown.DecimalPlaces = value; } }
        public string Units { get { return m_Units.Text; } set { m_Units.Text = value ?? string.Empty; } }
        public string ValueName { get; set; }
        /// <summary>Whether the value is still written to the method while the control is disabled.</summary>
        public bool WriteValueOnDisable { get; set; }
        /// <summary>Whether the value is kept (not cleared) when the control is disabled.</summary>
        public bool KeepValueOnDisable { get; set; }

        /// <summary>The value, held within Min and Max.</summary>
        public decimal Value
        {
            get { return m_UpDown.Value; }
            set { m_UpDown.Value = Clamp(value); }
        }

        private decimal Clamp(decimal value)
        {
            return Math.Min(Math.Max(value, m_Min), m_Max);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            if (!Enabled && !KeepValueOnDisable)
            {
                m_UpDown.Text = string.Empty;
            }
        }
    }
}

namespace Mivotor.DDK.V2.CommonPages.EGPage
{
    /// <summary>
    /// The concentration gradient of an eluent generator: one row per time of the method at which
    /// the concentration (the description's gradient property) has a step. A value typed in a row
    /// (or in the blank last row, after its time) writes that step; an emptied value removes it.
    /// </summary>
    public class ConcentrationGradientPage : UserControl, IInitPage
    {
        private readonly DataGridView m_Grid = new DataGridView
        {
            Name = "m_GradientGrid",
            Location = new Point(8, 8),
            Size = new Size(300, 250),
            AllowUserToAddRows = false,
            RowHeadersVisible = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
        };
        private IPage m_Page;
        private IEditMethod m_EditMethod;
        private bool m_Showing;

        public ConcentrationGradientPage(IEluentGeneratorDescription description)
        {
            Description = description;
            Size = new Size(320, 270);
            Controls.Add(m_Grid);
            m_Grid.CellValueChanged += OnCellValueChanged;
        }

        public IEluentGeneratorDescription Description { get; private set; }
        public DataGridView Grid { get { return m_Grid; } }
        private INumericProperty Property { get { return Description.ConcentrationProperty.Property; } }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;
            m_EditMethod = editMethod;
            m_Grid.Columns.Add("Time", "Time [min]");
            m_Grid.Columns.Add("Concentration", Description.ConcentrationProperty.DisplayName + (string.IsNullOrEmpty(Property.DataType.Unit) ? "" : " [" + Property.DataType.Unit + "]"));
            page.Component.PageEnterEvent += (s, e) => ShowRows();
            ShowRows();
        }

        private IPropertyStep Step(ITimeStep timeStep)
        {
            return timeStep.SymbolSteps.OfType<IPropertyStep>().FirstOrDefault(step => step.Symbol == Property && !step.Removed);
        }

        private void ShowRows()
        {
            m_Showing = true;
            m_Grid.Rows.Clear();
            foreach (ITimeStep timeStep in m_EditMethod.Stages.GetAllTimeSteps().Where(t => !t.Time.IsInitial && Step(t) != null))
            {
                m_Grid.Rows.Add(timeStep.Time.Minutes.ToString("F3", CultureInfo.CurrentCulture), Step(timeStep).SymbolValue.BindingValue);
            }
            m_Grid.Rows.Add();
            m_Showing = false;
        }

        private void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (m_Showing || e.RowIndex < 0 || e.ColumnIndex != 1)
            {
                return;
            }
            DataGridViewCell cell = m_Grid.Rows[e.RowIndex].Cells[1];
            double minutes, value;
            string text = Convert.ToString(cell.Value, CultureInfo.CurrentCulture);
            if (!double.TryParse(Convert.ToString(m_Grid.Rows[e.RowIndex].Cells[0].Value, CultureInfo.CurrentCulture), NumberStyles.Float, CultureInfo.CurrentCulture, out minutes))
            {
                cell.ErrorText = "Enter the time first.";
                return;
            }
            ITimeStep timeStep = m_EditMethod.GetOrCreateTimeStep(MethodTime.FromMinutes(minutes));
            IPropertyStep step = Step(timeStep);
            if (string.IsNullOrWhiteSpace(text))
            {
                if (step != null)
                {
                    step.Remove();
                }
            }
            else if (!double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) || value < Property.DataType.Minimum || value > Property.DataType.Maximum)
            {
                cell.ErrorText = string.Format(CultureInfo.CurrentCulture, "{0} must be a number from {1} to {2}.", Property.Name, Property.DataType.Minimum, Property.DataType.Maximum);
                return;
            }
            else
            {
                if (step == null)
                {
                    step = (IPropertyStep)m_Page.Component.CreateStep(Property);
                    timeStep.SymbolSteps.Add(step);
                }
                step.ValueExpression.ValueAsConstantDouble = value;
            }
            cell.ErrorText = string.Empty;
            m_EditMethod.SetModified();
            if (IsHandleCreated)
            {
                BeginInvoke((Action)ShowRows);
            }
        }
    }

    /// <summary>The eluent generator's concentration settings and, with a CR-TC, its On/Off.</summary>
    public class EgcPage : PropertyRowsPage
    {
        private readonly ISymbol m_Crtc;

        public EgcPage(IPage gradientPage, ConcentrationGradientPage concentrationGradientPage, ISymbol crtc, IEluentGeneratorDescription description)
        {
            GradientPage = gradientPage;
            ConcentrationGradientPage = concentrationGradientPage;
            m_Crtc = crtc;
            Description = description;
        }

        public IPage GradientPage { get; private set; }
        public ConcentrationGradientPage ConcentrationGradientPage { get; private set; }
        public IEluentGeneratorDescription Description { get; private set; }

        protected override IEnumerable<INumericProperty> SelectProperties(ISymbol pageSymbol)
        {
            var properties = pageSymbol.Children.OfType<INumericProperty>().ToList();
            if (m_Crtc != null && m_Crtc.Child("CR_TC") is INumericProperty)
            {
                properties.Add((INumericProperty)m_Crtc.Child("CR_TC"));
            }
            return properties;
        }
    }
}
