/*
 * Keeps DDK injector wrappers in step with a CO injector collection and exposes which injector is
 * selected. The selected index lives in the CO collection. SelectedInjector and
 * SetSelectedInjector translate between that index and wrapper objects through the base
 * collection's indexer and IndexOf. Both CO events are re-raised with this collection as sender.
 */
using System;
using System.Collections.Generic;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;

using DdkSymbol = Mivotor.Torrerix.DDK.V2.Symbols.Client.ISymbol;
using CoSymbol = Mivotor.Torrerix.Common.Symbols.Interfaces.ISymbol;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    internal class InjectorDeviceCollection : SynchronizedCollection<Torrerix.InstrumentMethod.Interfaces.IInjectorDevice, IInjectorDevice>,
        IInjectorDeviceCollection, IInjectorDeviceCollectionExtensions
    {
        #region Constructor

        public InjectorDeviceCollection(EditMethod editMethod,
            Torrerix.InstrumentMethod.Interfaces.IInjectorDeviceCollection coInjectorDeviceCollection,
            ObjectFactory<Torrerix.InstrumentMethod.Interfaces.IInjectorDevice, IInjectorDevice> objectFactory)
            : base(coInjectorDeviceCollection, objectFactory)
        {
            m_EditMethod = editMethod;
            m_CoInjectorDeviceCollection = coInjectorDeviceCollection;
            // Handlers are attached in the constructor and not removed, so the CO collection keeps
            // this wrapper reachable while it lives.
            m_CoInjectorDeviceCollection.InjectorSelectionChanged += m_CoInjectorDeviceCollection_InjectorSelectionChanged;
            m_CoInjectorDeviceCollection.OnApplyInjectorSelection += m_CoInjectorDeviceCollection_OnApplyInjectorSelection;
        }

        private void m_CoInjectorDeviceCollection_OnApplyInjectorSelection(object sender, Torrerix.InstrumentMethod.Interfaces.InjectorSelectionChangeArgs args)
        {
            if (null != OnApplyInjectorSelection)
                OnApplyInjectorSelection(this, new InjectorSelectionChangeArgs(args.Context));
        }

        private void m_CoInjectorDeviceCollection_InjectorSelectionChanged(object sender, EventArgs args)
        {
            // The original EventArgs instance is passed on unchanged; only the sender is replaced.
            if (null != InjectorSelectionChanged)
                InjectorSelectionChanged(this, args);
        }
        #endregion
        #region IInjectorDeviceCollection Implementation

        public IInjectorDevice Add(DdkSymbol deviceSymbol)
        {
            if (deviceSymbol == null)
            {
                throw new ArgumentNullException("deviceSymbol");
            }
            // After the null check, deviceSymbol must still be a Symbol implementation so that
            // CoSymbol can be read.
            CoSymbol coSymbol = (deviceSymbol as Symbol).CoSymbol;
            
            Torrerix.InstrumentMethod.Interfaces.IInjectorDevice coObject = 
                m_CoInjectorDeviceCollection.CreateInjectorDevice(coSymbol);

            return base.Add(coObject);
        }

        public int SelectedInjectorIndex
        {
            get
            {
                return m_CoInjectorDeviceCollection.SelectedInjectorIndex;
            }
            set
            {
                m_CoInjectorDeviceCollection.SelectedInjectorIndex = value;
            }
        }

        public IInjectorDevice SelectedInjector
        {
            get
            {
                // Any negative index means no selection and yields null. A non-negative index goes
                // to the indexer as is, with no upper-bound check here.
                if (SelectedInjectorIndex < 0)
                {
                    return null;
                }
                else
                {
                    return this[SelectedInjectorIndex];
                }
            }
        }

        public void SetSelectedInjector(IInjectorDevice injector)
        {
            // Null clears the selection by writing -1, which SelectedInjector then reports as
            // null.
            if (null == injector)
            {
                SelectedInjectorIndex = -1;
                return;
            }
            // IndexOf gives the injector's position in this collection, so the third wrapper gives
            // 2, and that becomes the CO selected index. A wrapper not in the collection gives a
            // negative result and is rejected below.
            int newSelectedInjectorIndex = IndexOf(injector);
            if (newSelectedInjectorIndex < 0)
            {
                throw new ArgumentException(
                    "The collection doesn't contain the injector to select"
                    , "injector");
            }
            SelectedInjectorIndex = newSelectedInjectorIndex;
        }

        public event EventHandler<EventArgs> InjectorSelectionChanged;

        public event EventHandler<InjectorSelectionChangeArgs> OnApplyInjectorSelection;
        #endregion

        #region Private Data Members

        private EditMethod m_EditMethod;
        private Torrerix.InstrumentMethod.Interfaces.IInjectorDeviceCollection m_CoInjectorDeviceCollection;

        #endregion

    }
}
