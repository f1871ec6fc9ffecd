using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.CommonPages
{
    /// <summary>
    /// A page with one row per property of its device: the property's name, a property-step control
    /// (a list of the named values, or a text box for a number) and its range. What is entered becomes
    /// the property's step in the method.
    /// </summary>
    public abstract class PropertyRowsPage : UserControl, IInitPage
    {
        private readonly List<Control> m_ValueControls = new List<Control>();

        protected PropertyRowsPage()
        {
            AutoScroll = true;
            Size = new Size(460, 300);
        }

        protected IPage Page { get; private set; }
        protected IEditMethod EditMethod { get; private set; }

        /// <summary>The controls holding the values, in row order.</summary>
        public IList<Control> ValueControls { get { return m_ValueControls; } }

        /// <summary>The properties the page shows, below the page's symbol.</summary>
        protected abstract IEnumerable<INumericProperty> SelectProperties(ISymbol pageSymbol);

        public virtual void Initialize(IPage page, IEditMethod editMethod)
        {
            Page = page;
            EditMethod = editMethod;
            ISymbol pageSymbol = page.Component.Symbol;
            int top = 8;
            foreach (INumericProperty property in SelectProperties(pageSymbol))
            {
                string path = RelativePath(pageSymbol, property);
                Controls.Add(new Label { Text = path.Replace('_', ' ') + ":", Location = new Point(8, top + 3), Size = new Size(170, 17), Name = "m_Label" + path });
                Control value;
                bool discrete = property.DataType.DiscreteValues.Any();
                if (!property.Path.StartsWith(pageSymbol.Path + ".", StringComparison.Ordinal))
                {
                    // A property of another device (e.g. a CR-TC shown on an eluent generator's page)
                    // is bound by a controller rather than by a path below the page's device.
                    value = discrete ? (Control)new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList } : new TextBox();
                }
                else if (discrete)
                {
                    value = new PropertyStepComboBox { SymbolPath = path, DropDownStyle = ComboBoxStyle.DropDownList };
                }
                else
                {
                    value = new PropertyStepTextBox { SymbolPath = path };
                }
                value.Name = "m_Value" + path;
                value.Location = new Point(180, top);
                value.Size = new Size(110, 21);
                var range = new Label { Location = new Point(300, top + 3), Size = new Size(150, 17) };
                Controls.Add(value);
                Controls.Add(range);
                if (value is IInitPage)
                {
                    ((IInitPage)value).Initialize(page, editMethod);
                    range.Text = RangeText(property);
                }
                else if (discrete)
                {
                    new PropertyStepComboBoxController(page.Component, (ComboBox)value, property);
                }
                else
                {
                    new PropertyStepTextController(page.Component, value, property);
                    range.Text = RangeText(property);
                }
                m_ValueControls.Add(value);
                top += 28;
            }
        }

        private static string RangeText(INumericProperty property)
        {
            ITypeNumeric type = property.DataType;
            if (type.DiscreteValues.Any())
            {
                return string.Empty;
            }
            int digits = Math.Max(0, type.Digits);
            return "[" + type.Minimum.ToString("F" + digits) + " - " + type.Maximum.ToString("F" + digits) + (string.IsNullOrEmpty(type.Unit) ? "" : " " + type.Unit) + "]";
        }

        /// <summary>The property's path below the page's symbol ("CC.ColumnTemperature").</summary>
        protected static string RelativePath(ISymbol pageSymbol, ISymbol property)
        {
            string prefix = pageSymbol.Path + ".";
            return property.Path.StartsWith(prefix, StringComparison.Ordinal) ? property.Path.Substring(prefix.Length) : property.Name;
        }

        /// <summary>The numeric properties of the symbol and of its devices, depth first.</summary>
        protected static IEnumerable<INumericProperty> AllProperties(ISymbol symbol)
        {
            foreach (ISymbol child in symbol.Children)
            {
                if (child is INumericProperty)
                {
                    yield return (INumericProperty)child;
                }
                else if (child is IDevice)
                {
                    foreach (INumericProperty property in AllProperties(child))
                    {
                        yield return property;
                    }
                }
            }
        }
    }

    /// <summary>The pump's flow and eluent settings.</summary>
    public class PumpPage : PropertyRowsPage
    {
        protected override IEnumerable<INumericProperty> SelectProperties(ISymbol pageSymbol)
        {
            return pageSymbol.Children.OfType<INumericProperty>();
        }
    }

    /// <summary>The outputs of the power-supply devices (those with a PowerSupplyType) below the page's symbol.</summary>
    public class PowerSupplyPage : PropertyRowsPage
    {
        protected override IEnumerable<INumericProperty> SelectProperties(ISymbol pageSymbol)
        {
            return pageSymbol.SelectSymbols("descendant-or-self::Device[Property[@Name='PowerSupplyType']]")
                .SelectMany(device => device.Children.OfType<INumericProperty>());
        }
    }

    /// <summary>Adds the system's pumps and signal channels to the method editor.</summary>
    public static class PumpHelper
    {
        /// <summary>
        /// One device model per pump (a device with a Flow property) with its flow and eluent page in
        /// the device view and, with addToWizard, in the wizard.
        /// </summary>
        public static void AddPumpPages(IEditorPlugIn plugIn, bool addToWizard)
        {
            foreach (ISymbol pump in plugIn.Symbol.SelectSymbols("descendant-or-self::Device[*[@Name='Flow']]"))
            {
                IDeviceModel model = plugIn.DeviceModels.Add(pump, DeviceIcon.Pump);
                IPage page = model.CreatePage(new PumpPage(), pump.Name + " Flow", pump);
                model.EditorDeviceViews.Add(EditorViewOrder.Pump).Pages.Add(page);
                if (addToWizard)
                {
                    model.WizardPages.Add(page, WizardPageOrder.Pump);
                }
            }
        }

        /// <summary>The signal channels of the system and its devices go to the data acquisition.</summary>
        public static void AddChannels(IEditorPlugIn plugIn)
        {
            foreach (ISymbol channel in plugIn.Symbol.SelectSymbols("descendant::Channel"))
            {
                plugIn.System.DataAcquisition.Channels.Add(channel);
            }
        }
    }
}

namespace Mivotor.DDK.V2.CommonPages.TemperaturesPage
{
    /// <summary>The column and compartment temperatures and their control (the properties named …Temperature…).</summary>
    public class TemperaturesPage : PropertyRowsPage
    {
        protected override IEnumerable<INumericProperty> SelectProperties(ISymbol pageSymbol)
        {
            return AllProperties(pageSymbol).Where(p => p.Name.IndexOf("Temperature", StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
