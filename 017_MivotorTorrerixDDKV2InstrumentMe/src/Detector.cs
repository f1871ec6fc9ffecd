/*
 * Wraps CO detectors and their collection for the DDK method editor. DetectorCollection turns a
 * DDK device symbol into its CO symbol, asks the CO collection to create a detector, and adds it
 * through the synchronized base, which builds the DDK wrapper with the supplied object factory.
 * Each Detector passes selection state through to its CO detector and re-raises the CO events with
 * itself as sender. It builds a ChannelCollection over the CO channels once, at construction. When
 * given a DDK Dcr calculator, it installs an adapter for it on the CO detector.
 */
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using CoDetectorChannelType = Mivotor.Torrerix.InstrumentMethod.Interfaces.DetectorChannelType;
using DdkDetectorChannelType = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.DetectorChannelType;
using CoDetectorSelection = Mivotor.Torrerix.InstrumentMethod.Interfaces.DetectorSelection;
using DdkDetectorSelection = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.DetectorSelection;
using CoAcquisitionControl = Mivotor.Torrerix.InstrumentMethod.Interfaces.AcquisitionControl;
using DdkAcquisitionControl = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.AcquisitionControl;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    internal class DetectorCollection : SynchronizedCollection<Torrerix.InstrumentMethod.Interfaces.IDetector, IDetector>, IDetectorCollection
    {
        #region Constructor

        public DetectorCollection(ComponentFactory componentFactory, 
            Mivotor.Torrerix.InstrumentMethod.Interfaces.IDetectorCollection coDetectorCollection,
            ObjectFactory<Torrerix.InstrumentMethod.Interfaces.IDetector, IDetector> objectFactory)
            : base(coDetectorCollection, objectFactory)
        {
            m_CoDetectorCollection = coDetectorCollection;
            m_ObjectFactory = objectFactory;
            m_ComponentFactory = componentFactory;
        }

        #endregion


        #region IDetectorCollection implementation


        /// <summary>
        /// deviceSymbol must be a Symbol implementation, because CoSymbol is read directly after
        /// the as-cast.
        /// </summary>
        public IDetector Add(DDK.V2.Symbols.Client.ISymbol deviceSymbol)
        {
            Common.Symbols.Interfaces.ISymbol coSymbol =
                (deviceSymbol as Symbol).CoSymbol;

            Torrerix.InstrumentMethod.Interfaces.IDetector coDetector =
                m_CoDetectorCollection.CreateDetector(coSymbol);

            return base.Add(coDetector);
        }

        public IDetector Add(DDK.V2.Symbols.Client.ISymbol deviceSymbol, bool addInWizardModeOnly)
        {
            Common.Symbols.Interfaces.ISymbol coSymbol =
                (deviceSymbol as Symbol).CoSymbol;

            Torrerix.InstrumentMethod.Interfaces.IDetector coDetector =
                m_CoDetectorCollection.CreateDetector(coSymbol);

            // The CO detector is created in both branches, and both conditions must hold to skip
            // base.Add. Outside wizard mode, or with the flag false, this overload behaves like
            // the one-argument Add.
            if (m_ComponentFactory.EditMethod.Mode == EditMode.Wizard && addInWizardModeOnly)
            {
                // In wizard mode, the c# object has to be returned but it must not be added to the CO collection
                return m_ObjectFactory(coDetector);
            }

            return base.Add(coDetector);
        }
        #endregion


        #region Private Data Members

        private Torrerix.InstrumentMethod.Interfaces.IDetectorCollection m_CoDetectorCollection;
        private ComponentFactory m_ComponentFactory;
        private ObjectFactory<Torrerix.InstrumentMethod.Interfaces.IDetector, IDetector> m_ObjectFactory;

        #endregion
    }


    internal class Detector : IDetector
    {
        #region Constructor

        public Detector(
            ComponentFactory componentFactory,
            Torrerix.InstrumentMethod.Interfaces.IDetector coDetector)
        {
            m_CoDetector = coDetector;
            m_ComponentFactory = componentFactory;
            // m_ComponentFactory is assigned before the ChannelCollection is built because
            // ChannelDescriptionFactory reads it for every channel wrapper. These handlers are
            // never detached in this class, so the CO detector keeps this wrapper reachable while
            // it lives.
            m_CoDetector.SelectedChanged += OnCoDetectorSelectedChanged;
            m_CoDetector.OnApplyDetectorSelection += OnCoDetectorApplyDetectorSelection;
            m_Channels = new ChannelCollection(
                m_CoDetector.Channels,
                ChannelDescriptionFactory);
        }

        private IChannelDescription ChannelDescriptionFactory(
            Torrerix.InstrumentMethod.Interfaces.IChannelDescription syncObject)
        {
            return new ChannelDescription(m_ComponentFactory, syncObject);
        }
        #endregion


        #region Public and Internal Properties

        internal Torrerix.InstrumentMethod.Interfaces.IDetector CoDetector
        {
            get
            {
                return m_CoDetector;
            }
        }

        public IChannelCollection Channels
        {
            get
            {
                return m_Channels;
            }
        }

        public bool Selected
        {
            get
            {
                return m_CoDetector.Selected;
            }
            set
            {
                m_CoDetector.Selected = value;
            }
        }

        public DDK.V2.Symbols.Client.ISymbol Symbol
        {
            get
            {
                // Resolved on each read, so the DDK symbol follows whatever symbol the CO detector
                // currently holds.
                return m_ComponentFactory.EditMethod.GetSymbol(m_CoDetector.Symbol);
            }
        }

        public IDcrCalculator DcrCalculator
        {
            get
            {
                return m_DcrCalculator;
            }
            set
            {
                // Rejects null. On the same reference it returns early, so the CO detector is not
                // handed a second adapter for an unchanged calculator.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                if (value == m_DcrCalculator)
                {
                    return;
                }
                m_DcrCalculator = value;
                // The CO detector receives an adapter, not the DDK calculator itself. The getter
                // returns the DDK calculator stored in m_DcrCalculator.
                DcrCalculator impl = new DcrCalculator(m_ComponentFactory.EditMethod.SymbolFactory,
                    m_DcrCalculator);
                m_CoDetector.DcrCalculator = impl;
            }
        }

        #endregion


        #region Public Events

        public event EventHandler<EventArgs> SelectedChanged;

        #endregion


        #region Private Event Handlers

        /// <summary>
        /// Re-raises the CO event with this wrapper as sender and new DDK args carrying the same
        /// Context, so DDK subscribers see no CO types.
        /// </summary>
        private void OnCoDetectorApplyDetectorSelection(object sender, Mivotor.Torrerix.InstrumentMethod.Interfaces.DetectorSelectionChangedArgs e)
        {
            if (null != OnApplyDetectorSelection)
                OnApplyDetectorSelection(this, new DetectorSelectionChangedArgs(e.Context));
        }
        public event EventHandler<DetectorSelectionChangedArgs> OnApplyDetectorSelection;
        /// <summary>
        /// Only forwards the notification. Handlers that then read Selected get the value straight
        /// from the CO detector.
        /// </summary>
        private void OnCoDetectorSelectedChanged(object sender, EventArgs e)
        {
            if (null != SelectedChanged)
            {
                SelectedChanged(this, EventArgs.Empty);
            }
        }
        #endregion


        #region Private Data Members

        private Torrerix.InstrumentMethod.Interfaces.IDetector m_CoDetector;
        private ComponentFactory m_ComponentFactory;

        private ChannelCollection m_Channels;
        /// <summary>
        /// Holds the DDK calculator last assigned; it is null until the setter runs once.
        /// </summary>
        private IDcrCalculator m_DcrCalculator;
        #endregion

    }
}
