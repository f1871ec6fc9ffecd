/*
 * Exposes a host tandem context to DDK code. Pumps become DDK device symbols on each read, method
 * times are converted through TypeConversionHelper, and simple values are passed through. Three
 * values are cached: the virtual method, built once, and the virtual pump description and
 * consistency issues, which are rebuilt when the host raises PropertyChanged with the matching
 * name. Every host PropertyChanged is raised again under the same name, and only after the caches
 * are refreshed, so a listener that reads the property inside its handler sees the new value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CoDataBlocks = Mivotor.Torrerix.InstrumentMethod.Interfaces;
using DdkDataBlocks = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.CommonPlugInData;
using CoITandemContext = Mivotor.Torrerix.InstrumentMethod.Interfaces.SystemSolutions.Tandem.ITandemContext;
using DdkITandemContext = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.CommonPlugInData.ITandemContext;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using CoTandem = Mivotor.Torrerix.InstrumentMethod.Interfaces.SystemSolutions.Tandem;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.CommonPlugInData
{
    /// <summary>
    /// Adapts the <see cref="CoITandemContext"/>
    /// to be used as an <see cref="DdkITandemContext"/>.
    /// </summary>
    internal class TandemContextAdapter : 
        AdapterWithSymbolSupport<CoITandemContext>,
        DdkITandemContext
    {
        #region Constructor

        /// <summary>
        /// <see cref="CoITandemContext"/> constructor.
        /// </summary>
        /// <param name="adaptee">The <see cref="CoITandemContext"/> instance to adapt.</param> 
        /// <param name="symbolFactory">The shared <see cref="SymbolFactory"/>.</param>
        public TandemContextAdapter(CoITandemContext adaptee, SymbolFactory symbolFactory)
            : base(adaptee, symbolFactory)
        {
            // Built once, so VirtualMethod always returns this same instance. It must exist before
            // UpdateVirtualPumpDescription runs, because the pump description is built from it.
            m_VirtualMethod = new EditMethod(Adaptee.VirtualMethod, SymbolFactory);
            // Filled from the host's current issues, and refreshed when the host reports a
            // "ConsistencyIssues" change.
            UpdateConsistencyIssues();

            // Subscribed after the first fill of the consistency issues, so the handler only ever
            // refreshes an existing snapshot.
            Adaptee.PropertyChanged +=
                new PropertyChangedEventHandler(OnAdapteePropertyChanged);

            // Runs last because it needs m_VirtualMethod. It leaves the field null when the host
            // has no virtual pump description.
            UpdateVirtualPumpDescription();
        }

        #endregion

        #region ITandemContext Implementation 

        /// <summary>
        /// <see cref="DdkITandemContext::AnalyticalPump"/>.
        /// </summary>
        public IDevice AnalyticalPump => 
            GetDDKSymbol<IDevice>(Adaptee.AnalyticalPump);

        /// <summary>
        /// <see cref="DdkITandemContext::ReconditioningPump"/>.
        /// </summary>
        public IDevice ReconditioningPump => 
            GetDDKSymbol<IDevice>(Adaptee.ReconditioningPump);

        /// <summary> 
        ///<see cref="DdkITandemContext::MinimumPurgeTime"/>.
        ///</summary>
        public MethodTime MinimumPurgeTime =>
            TypeConversionHelper.GetDdkMethodTime(Adaptee.MinimumPurgeTime);

        /// <summary>
        /// <see cref="DdkITandemContext::VoidVolumeMl"/>.
        public double? VoidVolumeMl => Adaptee.VoidVolumeMl;

        /// <summary>
        /// <see cref="DdkITandemContext::VirtualMethod"/>.
        public IEditMethod VirtualMethod => m_VirtualMethod;

        /// <summary>
        /// <see cref="DdkITandemContext::SplitVirtualMethod"/>.
        /// </summary>
        public void SplitVirtualMethod(MethodTime splitTime)
        {
            // The DDK time is converted to the host's time type before the call, since the host
            // does the split.
            var coSplitTime = TypeConversionHelper.GetHostMethodTime(splitTime);
            // This adapter keeps no split state; any cached value changes only through
            // OnAdapteePropertyChanged.
            Adaptee.SplitVirtualMethod(coSplitTime);
        }

        /// <summary>
        /// <see cref="DdkITandemContext::VirtualPumpDescription"/>.
        /// </summary> 
        public IPumpDescription VirtualPumpDescription => m_VirtualPumpDescription;

        /// <summary>
        /// <see cref="DdkITandemContext::State"/>.
        /// </summary>
        public DdkDataBlocks.TandemState State => GetWizardStateFromAdaptee(Adaptee.State);

        /// <summary>
        /// <see cref="DdkITandemContext::CheckSolventNameConsistency"/>.
        /// </summary> 
        public IEnumerable<DdkDataBlocks.SolventNameConsistencyError> CheckSolventNameConsistency()
        {
            // The host check runs once per call, but the Select is lazy. Each error is converted
            // only when the result is enumerated, and it is converted again on every new
            // enumeration.
            return Adaptee.CheckSolventNameConsistency().Select(adaptee => ConsistencyErrorFromAdaptee(adaptee));
        }

        /// <summary>
        /// <see cref="DdkITandemContext::ConsistencyIssues"/>.
        /// </summary>
        public System.Collections.Generic.IList<DdkDataBlocks.ConsistencyCheckItem> ConsistencyIssues => m_ConsistencyIssues;

        /// <summary>
        /// <see cref="DdkITandemContext::EditorViewName"/>.
        /// </summary>
        public string EditorViewName
        {
            // Read and written straight on the host, with no caching, so a value set here is
            // visible at once through the host.
            get { return Adaptee.EditorViewName; }
            set { Adaptee.EditorViewName = value; }
        }

        /// <summary>
        /// <see cref="DdkITandemContext::PropertyChanged"/>
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// <see cref="DdkITandemContext::CheckSolventNameConsistency"/>.
        /// </summary>
        /// <returns></returns>
        private static DdkDataBlocks.SolventNameConsistencyError ConsistencyErrorFromAdaptee(CoTandem.SolventNameConsistencyError adaptee)
        {
            // Copies the three fields into a new DDK error, giving one new object per converted
            // element.
            return new DdkDataBlocks.SolventNameConsistencyError
            {
                AnalyticalSolventName = adaptee.AnalyticalSolventName,
                ReconditioningSolventName = adaptee.ReconditioningSolventName,
                Channel = adaptee.Channel
            };
        }

        /// <summary>
        /// Maps the host's DeviceName onto the DDK item's Name; Description is copied as is.
        /// </summary>
        private static DdkDataBlocks.ConsistencyCheckItem ConsistencyCheckItemAdaptee(CoTandem.ConsistencyCheckItem adaptee)
        {
            return new DdkDataBlocks.ConsistencyCheckItem
            {
                Name = adaptee.DeviceName,
                Description = adaptee.Description
            };
        }

        /// <summary>
        /// The two known states map one to one. The State getter therefore throws for any other
        /// host value instead of returning a default.
        /// </summary>
        private static DdkDataBlocks.TandemState GetWizardStateFromAdaptee(CoTandem.TandemState adapteeState)
        {
            switch (adapteeState)
            {
                case CoTandem.TandemState.Compatible:
                    return DdkDataBlocks.TandemState.Compatible;
                case CoTandem.TandemState.Incompatible:
                    return DdkDataBlocks.TandemState.Incompatible;
                default:
                    // Any host state other than Compatible or Incompatible ends up here.
                    throw new NotSupportedException("Unsupported tandem wizard state");
            }
        }

        #endregion ITandemContext Implementation 

        #region Private members

        /// <summary>
        /// The virtual method based on the adapted method.
        /// </summary>
        private IEditMethod m_VirtualMethod;
        /// <summary>
        /// Null while the host's virtual pump description is null; rebuilt on each
        /// "VirtualPumpDescription" change.
        /// </summary>
        private IPumpDescription m_VirtualPumpDescription;
        /// <summary>
        /// Holds an array, so it is fixed-size and Add or Remove on it throws
        /// NotSupportedException. A refresh replaces the array, so a list obtained earlier keeps
        /// its old content.
        /// </summary>
        private IList<DdkDataBlocks.ConsistencyCheckItem> m_ConsistencyIssues;

        #region Event handlers

        /// <summary>
        /// Called when a property is changed in the tandem context.
        /// </summary>
        private void OnAdapteePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Exact, case-sensitive match against the host's property name strings.
            if (e.PropertyName == "VirtualPumpDescription")
                UpdateVirtualPumpDescription();

            if (e.PropertyName == "ConsistencyIssues")
                UpdateConsistencyIssues();

            // Raised for every host property, cached or not. It comes after the refresh above so
            // that listeners read current values.
            RaisePropertyChanged(e.PropertyName);
        }

        private void UpdateConsistencyIssues()
        {
            // ToArray forces every conversion now, so the snapshot does not change when the host's
            // collection changes later.
            m_ConsistencyIssues = Adaptee.ConsistencyIssues
                .Select(issue => ConsistencyCheckItemAdaptee(issue))
                .ToArray();
        }

        private void UpdateVirtualPumpDescription()
        {
            // A new PumpDescription is made on each refresh, wrapping the host description
            // together with the virtual method. The cast succeeds because the constructor always
            // builds an EditMethod.
            m_VirtualPumpDescription =
                Adaptee.VirtualPumpDescription == null ? null: new PumpDescription(m_VirtualMethod as EditMethod, Adaptee.VirtualPumpDescription);
        }

        private void RaisePropertyChanged(string propertyName)
        {
            // New event args are created for each raise, and the call is a no-op when there are no
            // subscribers.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion //Event handlers
        #endregion //Private members
    }
}
