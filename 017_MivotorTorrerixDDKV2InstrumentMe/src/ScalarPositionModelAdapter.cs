/*
 * Adapts a host scalar position model, such as a plot marker, to the DDK interface. Position is
 * read and written straight through. Limits is kept as a converted DDK range and is rebuilt
 * whenever the host reports a Limits change. Every host property change is re-raised from this
 * adapter under the same property name.
 */
using System.ComponentModel;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using Mivotor.Torrerix.InstrumentMethod.UserInterfaces;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    internal class ScalarPositionModelAdapter : Adapter<Torrerix.InstrumentMethod.UserInterfaces.IScalarPositionModel>, IScalarPositionModel, INotifyPropertyChanged
    {
        private IRange<double> m_Limits;

        public ScalarPositionModelAdapter(Torrerix.InstrumentMethod.UserInterfaces.IScalarPositionModel adaptee)
            : base(adaptee)
        {
            // Subscribed before the first limits snapshot so no later Limits change is missed; the
            // subscription is not removed in this class.
            this.Adaptee.PropertyChanged += OnAdapteePropertyChanged;

            this.UpdateLimits();
        }

        private void OnAdapteePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The cached range is refreshed before the event is raised, so handlers that read
            // Limits see the new values.
            if (e.PropertyName == "Limits")
                this.UpdateLimits();

            RaisePropertyChanged(e.PropertyName);
        }

        #region IScalarPositionModel Members

        /// <summary cref="IScalarPositionModel.Limits" />
        public IRange<double> Limits
        {
            get { return m_Limits; }
        }

        /// <summary cref="IScalarPositionModel.Position" />
        public double Position
        {
            get { return this.Adaptee.Position; }
            set { this.Adaptee.Position = value; }
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary cref="INotifyPropertyChanged.PropertyChanged" />
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        private void UpdateLimits()
        {
            m_Limits = LimitsFromAdaptee(this.Adaptee.Limits);
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private static IRange<double> LimitsFromAdaptee(Mivotor.Common.Plotting.Range adapteeRange)
        {
            // Copies From and To into a new DDK range; no reference to the host range is kept.
            return new Range<double>(adapteeRange.From, adapteeRange.To);
        }
    }
}
