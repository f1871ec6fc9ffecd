using System;
using System.Collections.Generic;
using System.Linq;

using CoEditorComponent           = Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditorComponent;
using CoSymbol                    = Mivotor.Torrerix.Common.Symbols.Interfaces.ISymbol;
using CoPageEnterArgs             = Mivotor.Torrerix.InstrumentMethod.Interfaces.PageEnterArgs;
using CoPageLeaveArgs             = Mivotor.Torrerix.InstrumentMethod.Interfaces.PageLeaveArgs;
using CoPageValidationArgs        = Mivotor.Torrerix.InstrumentMethod.Interfaces.PageValidationArgs;
using CoActiveChangedEventArgs    = Mivotor.Torrerix.InstrumentMethod.Interfaces.ActiveChangedEventArgs;
using CoUndoApplyObjectStateArgs  = Mivotor.Torrerix.InstrumentMethod.Interfaces.UndoApplyObjectStateArgs;

using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using ClientImplementation = Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;

using InstrumentMethod            = Mivotor.Torrerix.InstrumentMethod;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    /// <summary>
    /// Wraps one editor component and re-raises its events to plug-ins. Each wrapper owns its child
    /// collection, so the whole subtree is reachable from any node.
    /// </summary>
    internal class EditorComponent : IEditorComponent 
    {  
        internal EditorComponent(ComponentFactory factory, CoEditorComponent coComponent)
        {
            this.m_Factory = factory; // must be set before the m_Components and its sub-entries are created ...
            this.m_CoComponent = coComponent;
            // The collection wraps the host children when it is built, so the factory must already
            // be assigned.
            this.m_Components = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.ComponentCollection(this, m_Factory, coComponent.Children); 
            
            // all client interfaces in the tree are initial objects and there are no events connected to the c++ eco-system event handling
            // so setup the event connection to the eco-system 

            this.m_CoComponent.DeviceViewSessionEnterEvent += new EventHandler<EventArgs>                 ( this.CoComponent_SessionEnter   );
            this.m_CoComponent.DeviceViewSessionLeaveEvent += new EventHandler<EventArgs>                 ( this.CoComponent_SessionLeave   );
            this.m_CoComponent.PageEnterEvent              += new EventHandler<CoPageEnterArgs>           ( this.CoComponent_PageEnter      );
            this.m_CoComponent.PageLeaveEvent              += new EventHandler<CoPageLeaveArgs>           ( this.CoComponent_PageLeave      );
            this.m_CoComponent.PageValidationEvent         += new EventHandler<CoPageValidationArgs>      ( this.CoComponent_PageValidate   );
            this.m_CoComponent.IsActiveChanged             += new EventHandler<CoActiveChangedEventArgs>  ( this.CoComponent_IsActiveChanged);
            this.m_CoComponent.EnabledChanged              += new EventHandler                            ( this.CoComponent_EnabledChanged );
            this.m_CoComponent.UndoApplyObjectState        += new EventHandler<CoUndoApplyObjectStateArgs>( this.CoComponent_UndoApplyObjectState);
            this.m_CoComponent.UndoRecordObjectState       += new EventHandler<InstrumentMethod.Interfaces.UndoRecordObjectStateArgs>(this.CoComponent_UndoRecordObjectState);
        }


        #region IEditorComponent members

        //----------------- Properties defined on IEditorComponent -----------------

        public IComponentCollection Children
        {
            get { return m_Components; }
        }

        public ISymbol Symbol
        {
            // The host symbol is resolved through the edit method on every read, not cached.
            get { return m_Factory.EditMethod.GetSymbol(m_CoComponent.Symbol); }
        }

        public IEditMethod EditMethod
        {
            get { return m_Factory.EditMethod; }
        }

        public string Name 
        {
            get { return m_CoComponent.Name; }
        }

        public IEditorComponent Parent
        {
            get 
            { 
                CoEditorComponent coParent = m_CoComponent.Parent;
                if (coParent == null)
                    return null;
                else
                    return this.Factory.GetComponent(coParent); 
            }
        }

        public IChromatographySystem SystemComponent
        {
            get { return m_Factory.System; }
        }

        public IEditorComponent CreateComponent(ISymbol symbol, string name)
        {
            CoEditorComponent coEditorComponent;
            // A null symbol is passed on as null. A non-null symbol must be a
            // ClientImplementation.Symbol, otherwise the as-cast yields null and reading CoSymbol
            // throws.
            if (symbol == null)
                coEditorComponent = m_CoComponent.CreateComponent(null, name);
            else
                coEditorComponent = m_CoComponent.CreateComponent((symbol as ClientImplementation.Symbol).CoSymbol, name);
            // The new host component is mapped through the factory, so callers get its managed
            // wrapper.
            return m_Factory.GetComponent(coEditorComponent);
        }

        public IEditorComponent CreateComponent(ISymbol symbol)
        {
            // There is no null branch here, so the symbol must be a non-null
            // ClientImplementation.Symbol.
            CoEditorComponent coEditorComponent = m_CoComponent.CreateComponent((symbol as ClientImplementation.Symbol).CoSymbol);
            return m_Factory.GetComponent(coEditorComponent);
        }

        public IEditorComponent GetComponent(CoEditorComponent coComponent)
        {
            // Null short-circuits here so the factory is never asked to map a null component.
            if (coComponent == null)
                return null;
            else
                return m_Factory.GetComponent(coComponent);
        }

        public ISymbolStep CreateStep(ISymbol symbol)
        {
            // The step is created by the edit method, with this component passed as its owner.
            return this.EditMethod.CreateStep(symbol, this);
        }

        public bool? Enabled
        {
            get { return m_CoComponent.Enabled; }
            set { m_CoComponent.Enabled = value; }
        }

        public bool? IsActive
        {
            get { return m_CoComponent.IsActive; }
        }

        public void SetEnabled(bool enabled, bool updateScript)
        {
            m_CoComponent.SetEnabled(enabled, updateScript);
        }


        // Events

        public event EventHandler<EnabledChangedEventArgs> EnabledChanged;
        public event EventHandler<ActiveChangedEventArgs> IsActiveChanged;

        public event EventHandler<PageEnterArgs> PageEnterEvent;
        public event EventHandler<PageLeaveArgs> PageLeaveEvent;
        public event EventHandler<PageValidationArgs> PageValidationEvent;

        public event EventHandler<SessionEventArgs> DeviceViewSessionEnterEvent;
        public event EventHandler<SessionEventArgs> DeviceViewSessionLeaveEvent;

        public event EventHandler<UndoApplyObjectStateArgs> UndoApplyObjectState;
        public event EventHandler<UndoRecordObjectStateArgs> UndoRecordObjectState;

        /// <summary>
        /// The WizardFinishEvent is raised when the wizard is finished. Use this to make changes
        /// to the component, i.e. set meaningful names for created instances, ...
        /// </summary>
        public event EventHandler<EventArgs> WizardFinishEvent;
        #endregion 
        //-------------------------------------------------


        //-------------------------------------------------
        // normal internal starts here
        //-------------------------------------------------

        /// <summary>
        /// BeginPage is called by the Wizard object, which is also part of the smarx object model. Since the end wizard page lives on the script page 
        /// by default, BeginPage must be called too. 
        /// To summarize: by default a EndPage/BeginPage sequence is started when leaving the last wizard page.
        /// The wizard may suppress BeginPage, for example if it enters the Operation page manually. Note: If the Wizard.EndPage is suppressed, BeginPage must also 
        /// be explicitly supressed, by calling Wizard.BeginPage(false);
        /// </summary>
        internal void BeginPage()
        {
            // Uses the same children-first order as EndPage. One args instance, with context
            // endwizard and no undo/redo, is shared by every handler.
            PageEnterArgs pe = new PageEnterArgs(PageEventContext.endwizard, false);

            foreach (EditorComponent comp in GetDepthFirstComponents())
                if (comp.PageEnterEvent != null)
                    comp.PageEnterEvent(this, pe);
            
        }

        /// <summary>
        /// Similar to BeginPage, EndPage is called by the Wizard object, that is part of the smarx object model. Therefore if a wizard is implemented, 
        /// the EndPage sequence is automatically initiated when leaving the last page.
        /// The wizard may suppress EndPage, for example if it wants to force an EndWizard before, for example leaving the Operation page. Note: If the Wizard.EndPage is suppressed, 
        /// BeginPage must also be explicitly supressed.
        /// </summary>
        /// <returns>The resulting PageValidationArgs instance. When the validation of the page succeeded, its Failed property is false, otherwise
        /// the Failed property of the PageValidationArgs object is true</returns>
        internal PageValidationArgs EndPage()
        {
            // Every validation handler in the tree runs before any leave handler, and all of them
            // share one args instance. Each delegate is called on its own, so the first one that
            // sets Failed stops the loop: later validators, even other subscribers on the same
            // component, never run, and no PageLeave is raised.
            PageValidationArgs pve = new PageValidationArgs(PageEventContext.endwizard);

            foreach (EditorComponent comp in this.GetDepthFirstComponents())
            {
                if (comp.PageValidationEvent != null)
                {
                    foreach (EventHandler<PageValidationArgs> dg in comp.PageValidationEvent.GetInvocationList())
                    {
                        dg(this, pve);
                        if (pve.Failed == true)
                            return pve;
                    }
                }
            }

            // This point is reached only when no validator failed, so the returned args then has
            // Failed false.
            PageLeaveArgs pl = new PageLeaveArgs(PageEventContext.endwizard);

            // This calls the iterator again and walks the tree afresh. Components added or removed
            // during validation are reflected here.
            foreach (EditorComponent comp in GetDepthFirstComponents())
                if (comp.PageLeaveEvent != null)
                    comp.PageLeaveEvent(this, pl);

            return pve;
        }

        /// <summary>
        /// Iterates the component collection in depth first order of the children hierarchy. 
        /// The children of a component are yielded before the component itself.
        /// </summary>
        /// <returns>An IEnumerable object that is initialized with the tree elements in depth first order</returns>
        private IEnumerable<EditorComponent> GetDepthFirstComponents()
        {
            // Post-order walk: children come before their parent. For root A with children B
            // (holding C) and D, the order is C, B, D, A, so the component this is called on
            // always comes last.
            foreach (EditorComponent comp in this.m_Components)
            {
                foreach (EditorComponent sub in comp.GetDepthFirstComponents())
                {
                    yield return sub;
                }
            }
            yield return this;
        }

        /// <summary>
        /// Iterates the component collection of the children hierarchy, yielding each component before its children
        /// </summary>
        /// <returns>An IEnumerable object that is initialized with the tree elements in depth first order</returns>
        private IEnumerable<EditorComponent> GetBreadthFirstComponents()
        {
            yield return this;
            foreach (EditorComponent comp in m_Components)
            {
                foreach (EditorComponent sub in comp.GetBreadthFirstComponents())
                {
                    yield return sub;
                }
            }
        }

        protected ComponentFactory Factory
        {
            get { return m_Factory; }
        }

        public CoEditorComponent CoComponent
        {
            get { return m_CoComponent; }
        }
        

        #region Events from the smartX eco-system

        private void CoComponent_PageEnter(object sender, CoPageEnterArgs args)
        {
            if (this.PageEnterEvent != null)
                this.PageEnterEvent(this, new PageEnterArgs((PageEventContext)args.Context, args.IsUndoRedoContext));
        }

        private void CoComponent_PageLeave(object sender, CoPageLeaveArgs args)
        {
            if (this.PageLeaveEvent != null)
                this.PageLeaveEvent(this, new PageLeaveArgs((PageEventContext)args.Context));
        }

        private void CoComponent_PageValidate(object sender, CoPageValidationArgs coArgs)
        {
            if (this.PageValidationEvent != null)
            {
                PageValidationArgs args = new PageValidationArgs((PageEventContext)coArgs.Context);

                this.PageValidationEvent(this, args);

                // All managed subscribers run before the result is read, unlike EndPage. Only a
                // failure is passed back to the host. With no subscribers, the host's validation
                // args are left untouched.
                if (args.Failed == true)
                    coArgs.Fail(args.ErrorMessage, args.Control);
            }
        }

        private void CoComponent_SessionEnter(object sender, EventArgs args)
        {
            if (this.DeviceViewSessionEnterEvent != null)
                this.DeviceViewSessionEnterEvent(this,  new SessionEventArgs());
        }

        private void CoComponent_SessionLeave(object sender, EventArgs args)
        {
            if (this.DeviceViewSessionLeaveEvent != null)
                this.DeviceViewSessionLeaveEvent(this, new SessionEventArgs());

            // Wizard finish is raised only on session leave in Wizard mode, and only after the
            // session-leave handlers have run. Plug-ins therefore see the leave before the finish.
            if (this.EditMethod.Mode == EditMode.Wizard && WizardFinishEvent != null)
            {
                WizardFinishEvent(this, EventArgs.Empty);
            }
        }

        private void CoComponent_EnabledChanged(object sender, EventArgs e)
        {
            if (this.EnabledChanged != null)
                this.EnabledChanged(this, EnabledChangedEventArgs.EmptyEnabledChangedEventArgs);
        }

        private void CoComponent_IsActiveChanged(object sender, CoActiveChangedEventArgs e)
        {
            if (this.IsActiveChanged != null)
                this.IsActiveChanged(this, ActiveChangedEventArgs.GetActiveChangedEventArgs(e.UpdateScript));
        }

        private void CoComponent_UndoRecordObjectState(object sender, InstrumentMethod.Interfaces.UndoRecordObjectStateArgs coArgs)
        {
            // With no subscribers, coArgs.ObjectState is not set. Handlers share one args
            // instance, so the ObjectState left after the last handler is the one recorded.
            if (UndoRecordObjectState != null)
            {
                UndoRecordObjectStateArgs args = new UndoRecordObjectStateArgs();
                UndoRecordObjectState(this, args);
                coArgs.ObjectState = args.ObjectState;
            }
        }

        private void CoComponent_UndoApplyObjectState(object sender, CoUndoApplyObjectStateArgs coArgs)
        {
            if (UndoApplyObjectState != null)
            {
                // Hands the state recorded earlier back to the managed handlers so they can
                // restore it.
                UndoApplyObjectStateArgs args = new UndoApplyObjectStateArgs(coArgs.ObjectState);
                UndoApplyObjectState(this, args);
            }
        }
        #endregion 
        //-------------------------------------------------

        #region members

        private CoEditorComponent m_CoComponent;
        private ComponentCollection m_Components;
        private ComponentFactory m_Factory;

        #endregion 

        public override string ToString()
        {
            return m_CoComponent.ToString();
        }
    }
}
