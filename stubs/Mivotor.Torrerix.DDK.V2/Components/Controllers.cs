// Stand-in for the DDK V2 page controllers: EnableController enables its controlled items while the
// controlling property is switched on (non-zero); MinMaxNominalController keeps a nominal value between
// its lower and upper limit (and the limits in order) by refusing values that break the order.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    public class EnableController
    {
        private readonly PropertyStepController m_Controller;

        public EnableController(IEditorComponent component, PropertyStepController controller)
        {
            m_Controller = controller;
            ControlledItems = new ControlledItemCollection(this);
            m_Controller.ValueChanged += (s, e) => Apply();
            if (component != null)
                component.PageEnterEvent += (s, e) => Apply();
        }

        public ControlledItemCollection ControlledItems { get; private set; }

        /// <summary>When the controlled items are enabled, by the controlling property's value (default: not 0).</summary>
        public Func<double, bool> EnableCondition
        {
            get { return m_EnableCondition; }
            set { m_EnableCondition = value; Apply(); }
        }

        private Func<double, bool> m_EnableCondition;

        /// <summary>True while the controlling property's value meets the condition.</summary>
        public bool IsOn { get { return m_Controller.Value.HasValue && (EnableCondition == null ? m_Controller.Value.Value != 0 : EnableCondition(m_Controller.Value.Value)); } }

        internal void Apply()
        {
            foreach (Control control in ControlledItems)
                control.Enabled = IsOn;
        }

        public class ControlledItemCollection : Collection<Control>
        {
            private readonly EnableController m_Owner;

            internal ControlledItemCollection(EnableController owner)
            {
                m_Owner = owner;
            }

            public void AddRange(Control[] controls)
            {
                foreach (Control control in controls)
                    Add(control);
            }

            protected override void InsertItem(int index, Control item)
            {
                base.InsertItem(index, item);
                item.Enabled = m_Owner.IsOn;
            }
        }
    }

    public class MinMaxNominalController
    {
        private readonly PropertyStepController m_Lower;
        private readonly PropertyStepController m_Upper;
        private readonly PropertyStepController m_Nominal;

        public MinMaxNominalController(IEditorComponent component, ISymbol symbol, PropertyStepController lowerLimit, PropertyStepController upperLimit, PropertyStepController nominal)
        {
            Symbol = symbol;
            m_Lower = lowerLimit;
            m_Upper = upperLimit;
            m_Nominal = nominal;
            // Each value is checked against what the other two controls show, written or not yet.
            m_Lower.ValueValidating += (s, e) => e.ErrorMessage = CheckOrder(e.Value, m_Nominal.CurrentValue, m_Upper.CurrentValue, "lower limit");
            m_Nominal.ValueValidating += (s, e) => e.ErrorMessage = CheckOrder(m_Lower.CurrentValue, e.Value, m_Upper.CurrentValue, "nominal value");
            m_Upper.ValueValidating += (s, e) => e.ErrorMessage = CheckOrder(m_Lower.CurrentValue, m_Nominal.CurrentValue, e.Value, "upper limit");
        }

        /// <summary>Binds three plain text boxes to the symbol's LowerLimit, UpperLimit and Nominal.</summary>
        public MinMaxNominalController(IEditorComponent component, ISymbol symbol, TextBox lowerLimit, TextBox upperLimit, TextBox nominal)
            : this(component, symbol, new PropertyStepTextController(component, lowerLimit, symbol.Child("LowerLimit") as IProperty),
                  new PropertyStepTextController(component, upperLimit, symbol.Child("UpperLimit") as IProperty),
                  new PropertyStepTextController(component, nominal, symbol.Child("Nominal") as IProperty))
        {
        }

        public ISymbol Symbol { get; private set; }

        private string CheckOrder(double? lower, double? nominal, double? upper, string what)
        {
            bool ordered = (lower == null || nominal == null || lower <= nominal)
                && (nominal == null || upper == null || nominal <= upper)
                && (lower == null || upper == null || lower <= upper);
            if (ordered)
                return null;
            return string.Format(CultureInfo.CurrentCulture, "The {0} of {1} must keep lower limit <= nominal value <= upper limit.", what, Symbol.Name);
        }
    }
}
