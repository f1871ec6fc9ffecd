using System.Collections.Generic;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using CmConstraintController = CmHelpers.ConstraintController;
using GcUtils.Modules;

namespace Brimerel.TRACE1110.Utils
{
    internal abstract class TRACEModule : ITRACE1110Module, IGcModule
    {
        /// <summary>
        /// Subclasses add children through ChildModuleCollection. ChildModules exposes the same
        /// list unless it is overridden.
        /// </summary>
        readonly List<IGcModule> m_ChildModules;

        protected TRACE1110Driver Driver;

        public IDevice Device;

        protected TRACEModule(TRACE1110Driver driver)
        {
            m_ChildModules = new List<IGcModule>();
            m_ConstraintControllers = new List<CmConstraintController.IConstraintController>();
            Driver = driver;
        }

        protected List<IGcModule> ChildModuleCollection
        {
            get { return m_ChildModules; }
        }

        /// <summary>
        /// The default null means the module creates no channel.
        /// </summary>
        protected virtual IChannel CreateChannelDevice(IDDK ddk, IDevice owner, string helpText)
        {
            return null;
        }

        protected virtual void PreflightExecutionOfCoolDownCmd(CommandEventArgs args)
        {
        }

        /// <summary>
        /// Obtains the module's method parameters and associates them to instruments which are
        /// bound to symbols in the 'instrument list' of the TraceModule. The instructions will be added to
        /// the 'event list' of the TraceModule.
        /// </summary>
        /// <param name="methodParameters">The parameters of the run method.</param>
        /// <param name="rc">Context of the run.</param>
        /// <returns></returns>
        public virtual bool GetMethodParameters(List<InstrumentInstruction> methodParameters, TRACERunContext rc)
        {
            // With a null run context, children are skipped and the call succeeds. Children that
            // are not ITRACE1110Module are ignored.
            if (rc != null && ChildModules != null)
            {
                foreach (IGcModule i in ChildModules)
                {
                    ITRACE1110Module t = i as ITRACE1110Module;
                    // Processing stops at the first failing child. Earlier children may already
                    // have added entries to methodParameters.
                    if (t != null && !t.GetMethodParameters(methodParameters, rc))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gets if the device supports Cool-down.
        /// </summary>
        public virtual bool SupportsCoolDown
        {
            get { return false; }
        }

        /// <summary>
        /// Holds all the child modules
        /// </summary>
        public virtual IEnumerable<IGcModule> ChildModules
        {
            // Connect, Disconnect and both checks iterate this property, so an override changes
            // which modules they reach.
            get { return m_ChildModules; }
        }

        /// <summary>
        /// Override interface method.
        /// </summary>
        public virtual bool Connect()
        {
            bool result = true;
            foreach (IGcModule i in ChildModules)
            {
                // The && short-circuits, so after the first failure the remaining children are not
                // connected. Unlike the checks, this loop does not skip null entries.
                result = result && i.Connect();
            }
            return result;
        }

        /// <summary>
        /// Override interface method
        /// </summary>
        readonly List<CmConstraintController.IConstraintController> m_ConstraintControllers;
        public IList<CmConstraintController.IConstraintController> ConstraintControllers
        {
            get
            {
                return m_ConstraintControllers;
            }
        }

        /// <summary>
        /// Gets the ddk device.
        /// </summary>
        /// <value>The ddk device.</value>
        public virtual IDevice DDKDevice
        {
            get { return Device; }
        }

        /// <summary>
        /// Override interface method.
        /// </summary>
        public virtual bool Disconnect()
        {
            bool result = true;
            foreach (IGcModule i in ChildModules)
            {
                // As in Connect, children after the first failure are not disconnected.
                result = result && i.Disconnect();
            }
            return result;
        }

        /// <summary>
        /// Executes in IRuntimeCheck of validation process (Validation.RunTimeCheck).
        /// </summary>
        /// <param name="runContext">run context object given from the PA</param>
        public virtual void ExecuteRunTimeChecks(IRunContext runContext)
        {
            // Null children are skipped here.
            if (ChildModules != null)
            {
                foreach (IGcModule i in ChildModules)
                {
                    if (i != null)
                    {
                        i.ExecuteRunTimeChecks(runContext);
                    }
                }
            }
        }

        /// <summary>
        /// Executes in IsemanticCheck process (ValidateChild).
        /// </summary>
        /// <param name="runContext">run context object given from the PA</param>
        public virtual void ExecuteSemanticCheck(IRunContext runContext)
        {
            if (ChildModules != null)
            {
                foreach (IGcModule i in ChildModules)
                {
                    if (i != null)
                    {
                        i.ExecuteSemanticCheck(runContext);
                    }
                }
            }
        }

        /// <summary>
        /// Override interface method.
        /// </summary>
        public virtual void Init(IDriverInfo driver, IDevice owner)
        {
        }

        /// <summary>
        /// Returns if the module is actively acquiring data.
        /// </summary>
        public virtual bool IsAcquiring
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the module location (and the location of any child modules if applicable).
        /// </summary>
        public GcUtils.Defines.Location Location
        {
            get
            {
                // The property is read from Device on every access. LocationError is returned when
                // the property is missing or has no value.
                IIntProperty prop = Driver.GetProperty(Device, string.Empty, "Location") as IIntProperty;
                if (prop != null && prop.Value != null)
                {
                    return (GcUtils.Defines.Location)prop.Value.Value;
                }
                return GcUtils.Defines.Location.LocationError;
            }
        }

        /// <summary>
        /// Override interface method.
        /// </summary>
        public virtual string NotReadyCause()
        {
            // An empty string means there is no cause.
            return string.Empty;
        }

        /// <summary>
        /// Override interface method
        /// </summary>
        public virtual bool ReadyForInject()
        {
            return true;
        }
    }
}
