/*
 * Bridges the host's SmartX runtime to .NET plugins using V2 symbols. LoadPlugIn builds plugins
 * through the DDK loader. Initialize must run first, since most members use the stored host. Each
 * generated method then runs BeginCreateMethod, DefineStages, CreateSteps for each stage, and
 * EndCreateMethod. The startup, shutdown and standby user task collections hold registered tasks;
 * the method type selects a collection and, for startup types, filters tasks by scope. An
 * exception thrown by a task is caught and added to the caller's error list, so the other tasks
 * still run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Mivotor.Torrerix.DDK.Loader;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX;
using Mivotor.Torrerix.DDK.Loader.Implementation;
    
namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX
{
    using Interfaces = Mivotor.Torrerix.InstrumentMethod.Interfaces;

    /// <summary>
    /// SmartX runtime. Used to run SmartX-enabled plugins.
    /// Wraps the CO version of the SmartX runtime, 
    /// and provides an API with .NET Symbols (the V2.Symbols API)
    /// instead of COM issymbols. 
    /// </summary>
    public class SmartXRuntime : Interfaces.SmartX.ISmartXRuntime, Torrerix.Common.DDKPlugIn.Contracts.IRuntime
    {
        private readonly ICmDDKLoader m_DDKLoader = new CmDDKLoader();
        private StartupUserTaskCollection m_StartupUserTasks = new StartupUserTaskCollection();
        private ShutdownUserTaskCollection m_ShutdownUserTasks = new ShutdownUserTaskCollection();
        /// <summary>
        /// Standby tasks use the shutdown collection type but are kept separate and are selected
        /// only for GotoStandby.
        /// </summary>
        private ShutdownUserTaskCollection m_StandbyUserTasks = new ShutdownUserTaskCollection();

        private Interfaces.SmartX.ISmartXDDKHost m_DDKHost;
        private SymbolFactory m_SymbolFactory;
        /// <summary>
        /// Filled on the first GetAllDevices call and reused afterwards.
        /// </summary>
        private IList<IDevice> m_DevicesOfInstrument;
        private EditMethod m_BaseMethod;

        /// <summary>
        /// The current method and stage context are valid only between BeginCreateMethod and
        /// EndCreateMethod; EndCreateMethod clears both but keeps the method type.
        /// </summary>
        private EditMethod m_CurrentSmartXMethod;
        private SmartXDefineStageContext m_CurrentStageContext;
        private Interfaces.SmartX.SmartXMethodType m_CurrentMethodType;

        /// <summary>
        /// Creates a new <see cref="Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX.SmartXRuntime"/>
        /// </summary>
        public SmartXRuntime()
        {
            m_SymbolFactory = new SymbolFactory();
        }

        internal EditMethod CurrentSmartXMethod
        {
            get { return m_CurrentSmartXMethod; }
        }

        internal CustomGradientData CreateCustomGradientData()
        {
            // Uses the host stored by Initialize, so it cannot be called before Initialize.
            Interfaces.SmartX.ICustomGradientData gradData = m_DDKHost.CreateCustomGradientData();
            return new CustomGradientData(m_SymbolFactory, gradData);
        }

        internal IPumpDescription CreatePumpDescription(EditMethod editMethod, IDevice deviceSymbol)
        {
            // The device must be the V2 Symbol implementation so that its underlying common device
            // can be passed to the host.
            Mivotor.Torrerix.Common.Symbols.Interfaces.IDevice coSymbol = (deviceSymbol as Torrerix.DDK.V2.Symbols.Client.Implementation.Symbol).CoSymbol as Torrerix.Common.Symbols.Interfaces.IDevice;
            Mivotor.Torrerix.InstrumentMethod.Interfaces.IPumpDescription pumpDescSyntaxNode = m_DDKHost.CreatePumpDescription(coSymbol);
            return new PumpDescription(editMethod, pumpDescSyntaxNode);
        }

        internal ShutdownUserTaskCollection ShutdownUserTasks
        {
            get { return m_ShutdownUserTasks; }
        }

        internal ShutdownUserTaskCollection StandbyUserTasks
        {
            get { return m_StandbyUserTasks; }
        }

        internal StartupUserTaskCollection StartupUserTasks
        {
            get { return m_StartupUserTasks; }
        }

        internal SymbolFactory SymbolFactory
        {
            get { return m_SymbolFactory; }
        }

        internal EditMethod BaseMethod
        {
            get { return m_BaseMethod; }
        }

        /// <summary>
        /// The symboltable associated with the method, either a pump, autosampler or union domain.
        /// </summary>
        internal ISymbolTable SymbolTable
        {
            get 
            {
                // Each access wraps the host's current symbol table through the shared factory; a
                // symbol that is not an ISymbolTable gives null.
                return SymbolFactory.GetSymbol(m_DDKHost.SymbolTable) as ISymbolTable;
            }
        }

        /// <summary>
        /// The first call selects every Device element whose Type attribute is "general" and keeps
        /// those the factory turns into IDevice. Later calls return that same list even if the
        /// symbol table has changed.
        /// </summary>
        internal IList<IDevice> GetAllDevices()
        {
            if (m_DevicesOfInstrument == null)
            {
                m_DevicesOfInstrument = new List<IDevice>();
                foreach (Torrerix.Common.Symbols.Interfaces.ISymbol symbol in m_DDKHost.SymbolTable.SelectSymbols("//Device[@Type=\"general\"]"))
                {
                    ISymbol newSymbol = SymbolFactory.GetSymbol(symbol);
                    if (newSymbol is IDevice)
                        m_DevicesOfInstrument.Add(newSymbol as IDevice);
                }
            }
            return m_DevicesOfInstrument;
        }

        #region ISmartXRuntime member
        /// <summary>
        /// Creates an instance of the specified .NET SmartX plugin.
        /// </summary>
        /// <param name="plugInDescription">The plugin description string, in the format [&lt;AssemblyPath&gt;!]&lt;TypeName&gt;,
        /// where AssemblyPath is optional.</param>
        public Torrerix.Common.DDKPlugIn.Contracts.IPlugIn LoadPlugIn(string plugInDescription)
        {
            // The loaded object must implement IInitSmartXPlugIn; any other result is traced as an
            // error and null is returned instead of throwing.
            IInitSmartXPlugIn smartXPlugInInitializer = m_DDKLoader.CreateInstance(plugInDescription) as IInitSmartXPlugIn;
            if(smartXPlugInInitializer != null)
            {
                return new SmartXPlugIn(smartXPlugInInitializer, this);
            }
            else
            {
                Trace.WriteLineIf(DebugTrace.General.TraceError, string.Format("PlugInFactory: Could not create an object for DDK SmartX plugin: {0}", plugInDescription));
                return null;
            }            
        }

        /// <summary>
        /// Initializes the SmartX Runtime.
        /// </summary>
        public void Initialize(Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX.ISmartXDDKHost ddkHost)
        {
            m_DDKHost = ddkHost;
            // The base method is wrapped with the same symbol factory that all later wrappers use.
            m_BaseMethod = new EditMethod(ddkHost.BaseMethod, m_SymbolFactory);
        }

        /// <summary>
        /// Begins the process of creating a SmartX method
        /// </summary>
        public void BeginCreateMethod(Interfaces.SmartX.SmartXMethodType methodType, Interfaces.SmartX.SmartXDefineStageContext coContext)            
        {
            m_CurrentMethodType = methodType;
            m_CurrentSmartXMethod = new EditMethod(coContext.EditMethod, m_SymbolFactory);
            // Each method generation gets a fresh system task collection and stage context, so no
            // stage registrations carry over from the previous method.
            SystemTaskCollection systemTasks = new SystemTaskCollection(this, coContext.SystemTasks);
            m_CurrentStageContext = new SmartXDefineStageContext(m_CurrentSmartXMethod, coContext, systemTasks);
        }

        /// <summary>
        /// Ends the process of creating a SmartX method.
        /// </summary>
        public void EndCreateMethod()
        {
            m_CurrentSmartXMethod = null;
            m_CurrentStageContext = null;
        }

        /// <summary>
        /// Defines the stages of the active user tasks.
        /// </summary>
        public void DefineStages(IList<Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodCheckResultItem> errors)
        {
            // Needs BeginCreateMethod first, because the stage context it passes is only set
            // there. A task that throws is reported and the loop moves on to the next task.
            foreach (UserTask  userTask in GetUserTasks(m_CurrentMethodType).Where(userTask => IsUserTaskActive(userTask, m_CurrentMethodType)))
            {
                try
                {
                    userTask.DefineStages(m_CurrentStageContext);
                }
                catch (Exception ex)
                {
                    ReportError(errors, userTask.Task, ex);
                }
            }
        }


        /// <summary>
        /// Creates SmartX plugin steps for the specified stage.
        /// </summary>
        public bool CreateSteps(IList<Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodCheckResultItem> errors, string stageName)
        {
            bool overwriteExistingPlugins = false;
            SmartXCreateStepsArgs createStepsArgs = null;
            // Only tasks that registered this stage in DefineStages and are active for the current
            // method type take part.
            IEnumerable<UserTask> tasks = m_CurrentStageContext.GetTasksOfStage(stageName).Where(userTask => IsUserTaskActive(userTask, m_CurrentMethodType));

            foreach(UserTask userTask in tasks)
            {
                // The arguments are built once and shared by all tasks of the stage; if no task is
                // active, the stage is never looked up and false is returned.
                if (createStepsArgs == null)
                {
	                IStage stage = m_CurrentSmartXMethod.Stages.GetStage(stageName);
	                createStepsArgs = new SmartXCreateStepsArgs(m_CurrentSmartXMethod, stage, m_CurrentMethodType);
                }
				try
				{
                    // Every task runs even after one returns true; the result is true when at
                    // least one task returned true.
                    if (userTask.CreateSteps(createStepsArgs))
					    overwriteExistingPlugins = true;
				}
                catch (Exception ex)
                {
                    ReportError(errors, userTask.Task, ex);
				}
            }
            return overwriteExistingPlugins;
        }
        #endregion

        /// <summary>
        /// Maps the method type to the stage names of the startup or shutdown stage enumeration, in
        /// enumeration order.
        /// </summary>
        private IEnumerable<string> GetStages(Interfaces.SmartX.SmartXMethodType methodType)
        {
            switch (methodType)
            {
                case Interfaces.SmartX.SmartXMethodType.StartMethodSet:
                case Interfaces.SmartX.SmartXMethodType.StartInstrument:
                case Interfaces.SmartX.SmartXMethodType.StartAcquisition:
                    return Enum.GetNames(typeof(SmartStartupStage));
                case Interfaces.SmartX.SmartXMethodType.EndMethodSet:
                case Interfaces.SmartX.SmartXMethodType.GotoStandby:
                    return Enum.GetNames(typeof(SmartShutdownStage));
                default:
                    throw new InvalidOperationException("Unsupported SmartX method type");
            }
        }

        /// <summary>
        /// Lazily yields the tasks stage by stage; a task that registered several stages is yielded
        /// once for each of them.
        /// </summary>
        private IEnumerable<UserTask> GetActiveUserTasksByStage(Interfaces.SmartX.SmartXMethodType methodType)
        {
            foreach (string stageName in GetStages(methodType))
            {
                foreach (UserTask userTask in m_CurrentStageContext.GetTasksOfStage(stageName))
                {
                    yield return userTask;
                }
            }
        }

        private static bool IsUserTaskActive(UserTask task, Interfaces.SmartX.SmartXMethodType methodType)
        {
            switch(methodType)
            {
                case Interfaces.SmartX.SmartXMethodType.StartMethodSet:
                case Interfaces.SmartX.SmartXMethodType.StartInstrument:
                case Interfaces.SmartX.SmartXMethodType.StartAcquisition:
                    StartupUserTask startupUserTask = task as StartupUserTask;
                    // A startup task is active when its scope shares at least one flag with the
                    // method type's scope: for StartMethodSet, a task scoped AcqControlExtern
                    // qualifies.
                    return ((startupUserTask.Scope & StartupScopeFromMethodType(methodType)) != 0);
                case Interfaces.SmartX.SmartXMethodType.EndMethodSet:
                case Interfaces.SmartX.SmartXMethodType.GotoStandby:
                    // Shutdown and standby tasks are never filtered.
                    return true;
                default:
                    throw new InvalidOperationException("Unsupported SmartX method type");
            }
        }

        private IEnumerable<UserTask> GetUserTasks(Interfaces.SmartX.SmartXMethodType methodType)
        {
            switch(methodType)
            {
                case Interfaces.SmartX.SmartXMethodType.StartMethodSet:
                case Interfaces.SmartX.SmartXMethodType.StartInstrument:
                case Interfaces.SmartX.SmartXMethodType.StartAcquisition:
                    // All three startup method types draw from one collection and differ only in
                    // the scope filter.
                    return m_StartupUserTasks.UserTasks;
                case Interfaces.SmartX.SmartXMethodType.GotoStandby:
                    return m_StandbyUserTasks.UserTasks;
                case Interfaces.SmartX.SmartXMethodType.EndMethodSet:
                    return m_ShutdownUserTasks.UserTasks;
                default:
                    throw new InvalidOperationException("Unsupported SmartX method type");
            }
        }

        private static StartupScope StartupScopeFromMethodType(Interfaces.SmartX.SmartXMethodType methodType)
        {
            switch(methodType)
            {
                case Interfaces.SmartX.SmartXMethodType.StartInstrument:
                    return StartupScope.SystemStartup;
                case Interfaces.SmartX.SmartXMethodType.StartMethodSet:
                    // Starting a method set covers two scopes, so tasks with either flag run for
                    // it.
                    return StartupScope.MethodStart | StartupScope.AcqControlExtern;
                case Interfaces.SmartX.SmartXMethodType.StartAcquisition:
                    return StartupScope.AcquisitionStart;
                default:
                    // Other types map to None, which shares no flag with any scope.
                    return StartupScope.None;
            }
        }

        private static void ReportError(IList<Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodCheckResultItem> errors, ISmartXTask task, Exception ex)
        {
            ReportError(errors, task, ex.Message);
        }

        private static void ReportError(IList<Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodCheckResultItem> errors, ISmartXTask task, string errorDetails)
        {
            // The message names the task by its runtime type, and the first two result fields are
            // left empty.
            Type type = task.GetType();
            string errorMessage = string.Format("The task {0} caused an error. Details: {1}", type.ToString(), errorDetails);
            errors.Add(new Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodCheckResultItem(string.Empty, string.Empty, errorMessage));
        }
    }
}
