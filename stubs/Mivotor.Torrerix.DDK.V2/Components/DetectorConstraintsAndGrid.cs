// Stand-in for the DDK V2 components the diode-array detector plug-in (014) adds to the others: the
// binary constraint between two property controllers (a predicate over both values and the message
// shown on both controls while it fails; the page then fails validation), and the channel grid's
// column visibility, channel list and default values.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    /// <summary>A rule over the values of two controllers (first, second) with the message of its failure.</summary>
    public class BinaryConstraint
    {
        public BinaryConstraint(Func<double, double, bool> predicate, string message)
        {
            Predicate = predicate;
            Message = message;
        }

        public Func<double, double, bool> Predicate { get; private set; }
        public string Message { get; private set; }
    }

    public class BinaryConstraintController
    {
        /// <summary>The first value is greater than the second.</summary>
        public static readonly Func<double, double, bool> GreaterThanConstraint = (first, second) => first > second;
        /// <summary>The first value is lower than the second.</summary>
        public static readonly Func<double, double, bool> LowerThanConstraint = (first, second) => first < second;

        private readonly ErrorProvider m_ErrorProvider = new ErrorProvider();

        public BinaryConstraintController(IEditorComponent component, ISymbol symbol, PropertyStepController first, PropertyStepController second)
        {
            Symbol = symbol;
            First = first;
            Second = second;
            Constraints = new List<BinaryConstraint>();
            first.ValueChanged += (s, e) => Check();
            second.ValueChanged += (s, e) => Check();
            component.PageValidationEvent += (s, e) =>
            {
                string error = Check();
                if (!e.Failed && error != null)
                    e.Fail(error, first.Control);
            };
        }

        public ISymbol Symbol { get; private set; }
        public PropertyStepController First { get; private set; }
        public PropertyStepController Second { get; private set; }
        public IList<BinaryConstraint> Constraints { get; private set; }

        /// <summary>The message of the first failing constraint (shown on both controls), or null.</summary>
        public string Check()
        {
            double? first = First.CurrentValue, second = Second.CurrentValue;
            BinaryConstraint failed = first.HasValue && second.HasValue ? Constraints.FirstOrDefault(c => !c.Predicate(first.Value, second.Value)) : null;
            string error = failed == null ? null : failed.Message;
            m_ErrorProvider.SetError(First.Control, error ?? string.Empty);
            m_ErrorProvider.SetError(Second.Control, error ?? string.Empty);
            return error;
        }
    }

    public partial class ChannelGridControl
    {
        /// <summary>The channels of the grid, in its order.</summary>
        public IList<IChannelDescription> Channels { get { return m_Editors.Select(e => e.ChannelDescription).ToList().AsReadOnly(); } }

        /// <summary>Asked for the default value of each channel property when ApplyDefaultValues runs.</summary>
        public event EventHandler<RequestPropertyDefaultValueArgs> RequestPropertyDefaultValue;

        public void SetPropertyColumnVisible(string propertyName, bool visible)
        {
            if (m_Grid.Columns.Contains(propertyName))
                m_Grid.Columns[propertyName].Visible = visible;
        }

        /// <summary>Writes each channel property's default: the plug-in's answer, else the driver's current value.</summary>
        public void ApplyDefaultValues()
        {
            foreach (var cell in m_PropertyCells.Where(c => c.Value.IsBound).ToList())
            {
                IChannelDescription channel = m_Editors[cell.Key.RowIndex].ChannelDescription;
                var args = new RequestPropertyDefaultValueArgs(channel, cell.Value.Property);
                RequestPropertyDefaultValue?.Invoke(this, args);
                if (args.Cancel)
                    continue;
                double? value = args.DefaultValueSet ? args.DefaultValue : cell.Value.Property.Value;
                if (value.HasValue)
                    cell.Value.SymbolValue.Value = value;
            }
        }
    }
}
