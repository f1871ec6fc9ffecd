/*
 * Adapts a host edit method and its method to the DDK and SmartX editing interfaces. The
 * constructor resolves the symbol table through the symbol factory, builds the stage collection,
 * runtime editor, queries and info wrappers, and subscribes to four host events. It relays those
 * events as ModifiedChanged, MethodValidationEvent and MethodSavingEvent. The step-adding methods
 * check their arguments and pick a time step: the stage's first one for a zero offset, otherwise
 * one found or created at stage time plus offset. They then build the step through CreateStep and
 * append it, wrapping most failures in SmartXException. Several adapters are created on first
 * read, and Dispose detaches the handlers and disposes the owned objects once, under a lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.XPath;

using Mivotor.Torrerix.Common;
using Mivotor.Torrerix.Common.CommonTypes.Interfaces;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using Mivotor.DDK.InstrumentMethodInterfaces;
using Mivotor.DDK.InstrumentMethodInterfaces.Editor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.CommonPlugInData;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.DataBlocks;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.DataBlocks;
using Mivotor.Torrerix.InstrumentMethod.Interfaces.ComponentModel;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	/// <summary>
	/// Dispose must be called to detach this object's handlers from the host edit method and host
	/// method events.
	/// </summary>
	internal class EditMethod : IEditMethod
		, Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.IBaseMethod
		, Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.IEditSmartXMethod
		, Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.IEditMethodExtensions
		, IDisposable
	{
		/// <summary>
		/// Host edit-method object from which session state, mode, time-step lookup, plug-in data
		/// and fluidics information are read.
		/// </summary>
		private Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditMethod m_CoEditMethod = null;
		/// <summary>
		/// Host method behind m_CoEditMethod, taken once in the constructor; step and comment
		/// creation, the Modified flag and the last-value queries go through it.
		/// </summary>
		private Mivotor.Torrerix.InstrumentMethod.Interfaces.IMethod m_CoMethod = null;
		/// <summary>
		/// Maps host symbols to DDK symbols; this class disposes it in Dispose.
		/// </summary>
		private Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.SymbolFactory m_SymbolFactory = null;
		/// <summary>
		/// DDK view of the host symbol table; because of the as-cast it stays null, rather than
		/// throwing, if the factory returns another symbol kind.
		/// </summary>
		private Mivotor.Torrerix.DDK.V2.Symbols.Client.ISymbolTable m_SymbolTable = null;

		private StageCollection m_Stages = null;
		private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.Extensions.MethodRuntimeEditor m_RuntimeEditor = null;
		private MethodQueries m_MethodQueries = null;
		/// <summary>
		/// This field and the five after it start null, are built on the first read of their
		/// property, and are then reused.
		/// </summary>
		private TorrerixTypes m_TorrerixTypes = null;
		private MethodVisualization m_MethodVisualization = null;
		private MethodData m_MethodData = null;
		private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.DataBlocks.IPlugInDataBlocks m_DataBlocks = null;
		private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.CommonPlugInData.CommonPlugInDataAdapter m_CommonPlugInDataAdapter = null;
		private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.IFluidicsInformation m_FluidicsInformation = null;

		/// <summary>
		/// Steps looked up by host node in FindPreallocatedStep; filled through the
		/// PreallocatedSteps property, emptied on each host session enter and disposed in Dispose.
		/// </summary>
		private List<SymbolStep> m_PreallocatedSteps = new List<SymbolStep>();

		// This list is used to track any newly created object that needs to be disposed of in the EditMethod.Dispose() method.
		private List<IDisposable> m_ObjectsToDispose = new List<IDisposable>();

		#region Added to Remove Callback interface that is not cross process boundaries
		// This is just used to determine if we have disposed of ourselves, it not the most
		// thread safe implementation but it will avoid dialogs getting disposed of twice.
		private bool m_Disposed = false;
		#endregion

		private const string XmlElement3rdPartyDataTag = "<BinaryData><![CDATA[{0}]]></BinaryData>";
		private const string XPathToBinaryDataElement = @"//BinaryData";

		#region Constructor
		/// <summary>
		/// Fields are set before StageCollection, MethodQueries and EditMethodInfo receive this.
		/// The host events are hooked last, and each subscription is undone in Dispose.
		/// </summary>
		internal EditMethod(Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditMethod coEditMethod,
							Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.SymbolFactory symbolFactory)
		{
			m_CoEditMethod = coEditMethod;
			m_SymbolFactory = symbolFactory;

			m_CoMethod = m_CoEditMethod.Method;
			// If the factory returns something that is not an ISymbolTable, SymbolTable is null
			// rather than an exception being thrown.
			m_SymbolTable = m_SymbolFactory.GetSymbol(coEditMethod.SymbolTable) as ISymbolTable;

			m_Stages = new StageCollection(this);
			m_RuntimeEditor = new MethodRuntimeEditor(coEditMethod.RuntimeEditor);
			m_MethodQueries = new MethodQueries(this);

			m_EditMethodInfo = new EditMethodInfo(coEditMethod, this);

			// While these four subscriptions exist the host objects hold a reference to this
			// instance; Dispose removes them.
			m_CoEditMethod.SessionEnterEvent += new EventHandler<EventArgs>(CoEditMethod_SessionEnterEvent);
			((INotifyPropertyChanged)m_CoMethod).PropertyChanged += new PropertyChangedEventHandler(CoMethod_PropertyChanged);
			m_CoEditMethod.MethodValidationEvent += new EventHandler<Mivotor.Torrerix.InstrumentMethod.Interfaces.ComponentModel.MethodValidationEventArgs>(coEditMethod_MethodValidationEvent);
			m_CoEditMethod.MethodSavingEvent += OnMethodSaving;
		}

		#endregion

		#region IEditMethod implementation

		/// <summary>
		/// Raised with empty args when the host method reports a change of its Modified property.
		/// </summary>
		public event EventHandler<EventArgs> ModifiedChanged;

		private void CoMethod_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only the host's Modified property is relayed; every other PropertyName passes
			// through without raising anything.
			if (e.PropertyName == "Modified")
			{
				if ( ModifiedChanged != null )
				{
					ModifiedChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// DDK validation handlers; coEditMethod_MethodValidationEvent calls each one separately,
		/// giving each its own MethodValidationArgs.
		/// </summary>
		public event EventHandler<MethodValidationArgs> MethodValidationEvent;

        /// <summary>
        /// Relayed from the host MethodSavingEvent by OnMethodSaving, passing on the host's
        /// EventArgs as received.
        /// </summary>
        public event EventHandler<EventArgs> MethodSavingEvent;

        /// <summary>
        /// Entering a host session empties the preallocated step list.
        /// </summary>
        private void CoEditMethod_SessionEnterEvent(object sender, EventArgs e)
		{
			m_PreallocatedSteps.Clear();
		}

		/// <summary>
		/// Runs each DDK handler in turn so one that throws does not stop the rest. Each handler's
		/// messages are copied into the host args, with the page turned into a host object path and
		/// the severity converted.
		/// </summary>
		private void coEditMethod_MethodValidationEvent(object sender, Mivotor.Torrerix.InstrumentMethod.Interfaces.ComponentModel.MethodValidationEventArgs e)
		{
			if (this.MethodValidationEvent != null)
			{
				Exception exception = null;

				// Walking the invocation list, instead of invoking the multicast delegate, gives
				// every handler its own try block and its own args.
				foreach (EventHandler<MethodValidationArgs> m_MethodValidationEvent in MethodValidationEvent.GetInvocationList())
				{
					try
					{
						// Fresh args per handler keep one handler's messages and
						// AllowSavingMethodWithErrors answer apart from another's.
						MethodValidationArgs messageArgs = new MethodValidationArgs();
						m_MethodValidationEvent(this, messageArgs);

						foreach (MethodValidationMessage message in messageArgs.Messages)
						{
							Page coPage = message.Page as Page;

							// A message with no page, or with a page that is not this library's
							// Page type, gets an empty symbol path.
							string symbolPath = coPage != null ? coPage.CoPage.CreateObjectPath().CreatePath() : string.Empty;
							e.AddMessage(new Torrerix.InstrumentMethod.Interfaces.Editor.MethodValidationMessage(message.Message,
								symbolPath, message.DeviceName, ConvertSeverityFromDDK(message.Severity)));
						}

						// Saving is only switched off here: a handler answering false sets the
						// host flag to false, and a later true from another handler does not set
						// it back. Handlers answering true, false, true leave it false.
						if (!messageArgs.AllowSavingMethodWithErrors)
						{
							e.AllowSavingMethodWithErrors = messageArgs.AllowSavingMethodWithErrors;
						}
					}
					catch (Exception ex)
					{
						// Only the last exception is kept; one from an earlier handler is
						// overwritten by a later failure.
						exception = ex;
					}
				}

				if (exception != null)
				{
					// Thrown only after every handler has run, so messages already added to e stay
					// in place.
					throw exception;
				}
			}
		}

		private void OnMethodSaving(object sender, EventArgs e)
		{
		    // Reading the event into a local makes the null check and the call use the same
		    // delegate.
		    var handler = this.MethodSavingEvent;
		    if (handler != null)
		    {
		        handler(this, e);
		    }
		}

		#endregion

		public Mivotor.Torrerix.DDK.V2.Symbols.Client.ISymbolTable SymbolTable
		{
			get
			{
				return m_SymbolTable;
			}
		}

		/// <summary>
		/// Creates a host symbol step with dialog editor data keyed by the component's driver ID;
		/// the step is not placed in any time step. component must be an EditorComponent, because
		/// the cast result is dereferenced.
		/// </summary>
		public ISymbolStep CreateStep(Mivotor.Torrerix.DDK.V2.Symbols.Client.ISymbol symbol, IEditorComponent component)
		{
			if (symbol == null)
			{
				throw new ArgumentNullException("symbol");
			}

			// A struct is swapped here for its default set property, so the host node is built
			// from that property, not the struct.
			symbol = CheckValidSymbol(symbol);

			string driverID = (component as EditorComponent).CoComponent.AssociatedDriverId;
			Mivotor.Torrerix.InstrumentMethod.Interfaces.ISymbolStepNode newNode =
				m_CoMethod.CreateSymbolStep(((symbol as Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.Symbol).CoSymbol));
			
			newNode.StepData.CreateDialogEditorData(driverID);

			return SymbolStepFactory.CreateStep(this, newNode);
		}

	    /// <summary>
	    /// Same as the fuller overload with position LinkAtStart and a null identifier.
	    /// </summary>
	    public IStepLink CreateStepLink ( Torrerix.DDK.V2.Symbols.Client.ISymbol symbol,
            IEditorComponent parentComponent, SeparationMethodStage stage )
        {

			if (symbol == null)
			{
				throw new ArgumentNullException("symbol");
			}

			if (parentComponent == null)
			{
				throw new ArgumentNullException("parentComponent");
			}

			symbol = CheckValidSymbol(symbol);

            return new StepLink( this, symbol, parentComponent, stage, 
                StepLinkPosition.LinkAtStart, null );
        }

		/// <summary>
		/// Same as the overload taking an identifier, with a null identifier.
		/// </summary>
		public IStepLink CreateStepLink ( Torrerix.DDK.V2.Symbols.Client.ISymbol symbol,
			IEditorComponent parentComponent, SeparationMethodStage stage, StepLinkPosition position )
		{

			if ( symbol == null )
			{
				throw new ArgumentNullException( "symbol" );
			}

			if ( parentComponent == null )
			{
				throw new ArgumentNullException( "parentComponent" );
			}

			symbol = CheckValidSymbol( symbol );

			return new StepLink( this, symbol, parentComponent, stage,
				position, null );
		}

		/// <summary>
		/// All checks happen here; building and placing the link is done by the StepLink
		/// constructor.
		/// </summary>
		public IStepLink CreateStepLink ( Torrerix.DDK.V2.Symbols.Client.ISymbol symbol,
			IEditorComponent parentComponent, SeparationMethodStage stage, StepLinkPosition position, string identifier )
		{

			if ( symbol == null )
			{
				throw new ArgumentNullException( "symbol" );
			}

			if ( parentComponent == null )
			{
				throw new ArgumentNullException( "parentComponent" );
			}

			symbol = CheckValidSymbol( symbol );

			return new StepLink( this, symbol, parentComponent, stage,
				position, identifier );
		}

		#region Time Events

		/// <summary>
		/// Gets the first time step which has the given time or create new one
		/// </summary>
		public ITimeStep GetOrCreateTimeStep(MethodTime time)
		{
			// Time-step nodes may only be created while the device view session is open.
			AssertSessionOpen();

			// The host finds or creates the node for the converted time, given stage names as
			// strings. The DDK wrapper is then looked up by its host node.
			Mivotor.Torrerix.InstrumentMethod.Interfaces.ITimeStepNode node =
				m_CoEditMethod.GetOrCreateTimeStepNode(Torrerix.InstrumentMethod.Interfaces.SeparationMethodStage.StartupMin.ToString(),
													   Torrerix.InstrumentMethod.Interfaces.SeparationMethodStage.ShutdownMin.ToString(),
													   Torrerix.InstrumentMethod.Interfaces.SeparationMethodStage.StartupMax.ToString(),
													   Torrerix.InstrumentMethod.Interfaces.SeparationMethodStage.ShutdownMin.ToString(),
													   TypeConversionHelper.GetHostMethodTime(time)
													   );

			return GetStepFromNode(node);
		}

		/// <summary>
		/// Linear search over every time step of every stage, matching by host node reference;
		/// returns null when no TimeStep wraps node.
		/// </summary>
		private ITimeStep GetStepFromNode(Torrerix.InstrumentMethod.Interfaces.ITimeStepNode node)
		{
			foreach (ITimeStep step in Stages.GetAllTimeSteps())
			{
				TimeStep ts = step as TimeStep;
				if (ts != null && (ts.CoNode == node))
				{
					return step;
				}
			}

			return null;
		}

		#endregion

		public bool IsDeviceViewSessionOpen
		{
			get
			{
				return m_CoEditMethod.IsDeviceViewSessionOpen;
			}
		}

		/// <summary>
		/// Converts through int, so the host and DDK EditMode enums must share numeric values.
		/// </summary>
		public EditMode Mode
		{
			get
			{
				return (EditMode)(int)m_CoEditMethod.Mode;
			}
		}
		public IStageCollection Stages
		{
			get
			{
				return m_Stages;
			}
		}

		public bool Modified
		{
			get
			{
				return m_CoMethod.Modified;
			}
		}

		/// <summary>
		/// Only ever sets the host flag to true; clearing it is left to the host.
		/// </summary>
		public void SetModified()
		{
			m_CoMethod.Modified = true;
		}

		public IMethodQueries Queries
		{
			get
			{
				return m_MethodQueries;
			}
		}

		public Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.ITorrerixTypes TorrerixTypes
		{
			get
			{
				if (m_TorrerixTypes == null)
				{
					m_TorrerixTypes = new TorrerixTypes();
				}
				return m_TorrerixTypes;
			}
		}

		public Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.IMethodVisualization MethodVisualization
		{
			get
			{
				if (m_MethodVisualization == null)
				{
					m_MethodVisualization = new MethodVisualization(this);
				}
				return m_MethodVisualization;
			}
		}

		/// <summary>
		/// Built from the host edit method rather than the host method.
		/// </summary>
		public IMethodData MethodData
		{
			get
			{
				if (m_MethodData == null)
				{
					m_MethodData = new MethodData(this.m_CoEditMethod);
				}
				return m_MethodData;
			}
		}

		public Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.DataBlocks.IPlugInDataBlocks PlugInDataBlocks
		{
			get
			{
				if (m_DataBlocks == null)
					m_DataBlocks = new DataBlocks.PlugInDataBlocks(m_CoEditMethod.PlugInDataBlocks);
				return m_DataBlocks;
			}
		}

		/// <summary>
		/// Deferred iterator: stages and time steps are read afresh on each enumeration, so changes
		/// made between enumerations show up.
		/// </summary>
		public IEnumerable<Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.ISymbolStep> GetAllSymbolSteps()
		{
			foreach (ITimeStep timeStep in this.GetAllTimeSteps())
			{
				foreach (ISymbolStep symbolStep in timeStep.SymbolSteps)
				{
					yield return symbolStep;
				}
			}
		}

		/// <summary>
		/// Deferred iterator over stages in collection order, then over each stage's time steps.
		/// </summary>
		public IEnumerable<Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.ITimeStep> GetAllTimeSteps()
		{
			foreach (IStage stage in this.Stages)
			{
				foreach (ITimeStep timeStep in stage.TimeSteps)
				{
					yield return timeStep;
				}
			}
		}

		/// <summary>
		/// Asks the host for the last step giving property a valid value and returns that value as
		/// a constant double, or null when no step exists. property must be this library's Symbol.
		/// </summary>
		public double? GetLastValidPropertyValue(INumericProperty property)
		{
			var symbol = ((property as Symbol).CoSymbol) as Torrerix.Common.Symbols.Interfaces.INumericProperty;
			var step = Torrerix.InstrumentMethod.Interfaces.MethodQueries.GetLastValidPropertyStep(m_CoMethod, symbol);

			if (step == null)
				return null;

			return step.ValueExpression.ValueAsConstantDouble;
		}

		/// <summary>
		/// Same as GetLastValidPropertyValue, but uses the host's last initial step for the
		/// property.
		/// </summary>
		public double? GetLastInitialPropertyStepValue(INumericProperty property)
		{
			var symbol = ((property as Symbol).CoSymbol) as Torrerix.Common.Symbols.Interfaces.INumericProperty;
			var step = Torrerix.InstrumentMethod.Interfaces.MethodQueries.GetLastInitialPropertyStep(m_CoMethod, symbol);

			if (step == null)
				return null;

			return step.ValueExpression.ValueAsConstantDouble;
		}

		/// <summary>
		/// String form of the initial-step query; null when the host finds no step.
		/// </summary>
		public string GetLastInitialPropertyStepValue(IStringProperty property)
		{
			var symbol = ((property as Symbol).CoSymbol) as Torrerix.Common.Symbols.Interfaces.IStringProperty;
			var step = Torrerix.InstrumentMethod.Interfaces.MethodQueries.GetLastInitialPropertyStep(m_CoMethod, symbol);

			if (step == null)
				return null;

			return step.ValueExpression.ValueAsConstantString;
		}

		/// <summary>
		/// SmartX callers get the same StageCollection as Stages, typed as ISmartXStageCollection.
		/// </summary>
		ISmartXStageCollection IEditSmartXMethod.Stages
		{
			get
			{
				return m_Stages;
			}
		}

		/// <summary>
		/// Unlike the overload taking a component, no dialog editor data is created. A null symbol
		/// reaches CheckValidSymbol and fails there with ArgumentException.
		/// </summary>
		public ISymbolStep CreateStep(ISymbol symbol)
		{
			symbol = CheckValidSymbol(symbol);

			Mivotor.Torrerix.InstrumentMethod.Interfaces.ISymbolStepNode newNode =
				m_CoMethod.CreateSymbolStep((symbol as Symbol).CoSymbol);

			return SymbolStepFactory.CreateStep(this, newNode);
		}

		/// <summary>
		/// Creates and add new if block to the device view
		/// </summary>
		/// <param name="timeStep">Time step to which this if block belongs to</param>
		/// <param name="conditionExpression">Condition to evaluate before executing the if steps</param>
		/// <param name="ifSteps">Steps executed when the condition is true</param>
		/// <param name="elseSteps">Steps executed when the condition is false</param>
        public void AddIfBlock(ITimeStep timeStep, string conditionExpression, IEnumerable<ISymbolStep> ifSteps, IEnumerable<ISymbolStep> elseSteps)
        {
			if (timeStep == null)
			{
				throw new ArgumentNullException("timeStep");
			}

			if (ifSteps == null)
			{
				throw new ArgumentNullException("ifSteps");
			}

			if (!ifSteps.Any())
			{
				throw new ArgumentException("Must provide at least one if step", "ifSteps");
			}

			try 
			{
				var ts = timeStep as TimeStep;

				ts.AddIfBlock(conditionExpression, ifSteps, elseSteps);
			}
			catch (Exception e)
			{
				throw new SmartXException("Couldn't add an if block", e);
			}
        }

		/// <summary>
		/// Same checks and wrapping as AddIfBlock, with a single body of steps.
		/// </summary>
		public void AddWhileBlock(ITimeStep timeStep, string conditionExpression, IEnumerable<ISymbolStep> steps)
        {
			if (timeStep == null)
			{
				throw new ArgumentNullException("timeStep");
			}

			if (steps == null)
			{
				throw new ArgumentNullException("steps");
			}

			if (!steps.Any())
			{
				throw new ArgumentException("Must provide at least one if step", "steps");
			}

            try
            {
                var ts = timeStep as TimeStep;

                ts.AddWhileBlock(conditionExpression, steps);
            }
            catch (Exception e)
            {
				throw new SmartXException("Couldn't add a while block", e);
            }
        }

        /// <summary>
        /// Appends each step's host node under parentNode in sequence order; every element must be
        /// a SymbolStep.
        /// </summary>
        private void AddStepsToBlock(Mivotor.Torrerix.InstrumentMethod.Interfaces.ISyntaxNode parentNode, IEnumerable<ISymbolStep> steps)
        {
            foreach (var s in steps)
            {
                var node = (s as SymbolStep).CoNode;
                parentNode.Children.Add(node);
            }
        }

		/// <summary>
		/// Puts the step in the stage's first time step, that is at the stage start, with the same
		/// checks and wrapping as the time-step overload.
		/// </summary>
		public IPropertyStep AddPropertyStep(IStage stage, INumericProperty property, double value)
        {
			if (stage == null)
			{
				throw new ArgumentNullException("stage");
			}

			return AddPropertyStep(stage.TimeSteps[0], property, value);
        }

		/// <summary>
		/// The offset is relative to the stage: for a stage at 2 min, an offset of 0.5 min targets
		/// 2.5 min. A zero offset reuses the first time step instead of looking one up by time.
		/// </summary>
		public IPropertyStep AddPropertyStep(IStage stage, MethodTime offset, INumericProperty property, double value)
        {
			if (stage == null)
			{
				throw new ArgumentNullException("stage");
			}

			if (property == null)
			{
				throw new ArgumentNullException("property");
			}

			// Rejects invalid or negative offsets; zero is accepted and handled below.
			if (!offset.Valid || offset.Minutes < 0.0)
			{
				throw new ArgumentException("time offset must be valid and greater than zero.", "offset");
			}

			MethodTime totalOffset = stage.Time + offset;

			try
			{
				ITimeStep timeStep;

				if (offset == MethodTime.Zero)
				{
					timeStep = stage.TimeSteps[0];
				}
				else
				{
					timeStep = stage.TimeSteps.GetOrCreateTimeStep(totalOffset);
				}

				return AddNumericPropertyStepCore(timeStep, property, value);
			}
			catch (Exception e)
			{
				// Any failure, including from the time-step lookup, becomes a SmartXException that
				// carries the property name.
				throw new SmartXException("Couldn't add a step for numeric property {0}", property.Name, e);
			}
        }

		public IPropertyStep AddPropertyStep(ITimeStep timeStep, INumericProperty property, double value)
        {
			if (timeStep == null)
			{
				throw new ArgumentNullException("timeStep");
			}

			if (property == null)
			{
				throw new ArgumentNullException("property");
			}

			try
			{
				return AddNumericPropertyStepCore(timeStep, property, value);
			}
			catch (Exception e)
			{
				throw new SmartXException("Couldn't add a step for numeric property {0}", property.Name, e);
			}
        }

		/// <summary>
		/// CreateStep first replaces a struct property by its default set property. The numeric
		/// value is set on the new step before the step is appended to the time step.
		/// </summary>
		private IPropertyStep AddNumericPropertyStepCore(ITimeStep timeStep, INumericProperty property,
			double value)
		{
			IPropertyStep step = this.CreateStep(property as ISymbol) as IPropertyStep;
			((step.SymbolValue as INumericSymbolValue) as INumericSymbolValue).Value = value;

			timeStep.SymbolSteps.Add(step);

			return step;
		}

		/// <summary>
		/// Same time selection and checks as the numeric overload, plus a null check on value.
		/// </summary>
		public IPropertyStep AddPropertyStep(IStage stage, MethodTime offset, IStringProperty property, string value)
        {
			if (stage == null)
			{
				throw new ArgumentNullException("stage");
			}

			if (!offset.Valid || offset.Minutes < 0.0)
			{
				throw new ArgumentException("time offset must be valid and greater than zero.", "offset");
			}

			if (property == null)
			{
				throw new ArgumentNullException("property");
			}

			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			MethodTime totalOffset = stage.Time + offset;

			try
			{
				ITimeStep timeStep;

				if (offset == MethodTime.Zero)
				{
					timeStep = stage.TimeSteps[0];
				}
				else
				{
					timeStep = stage.TimeSteps.GetOrCreateTimeStep(totalOffset);
				}

				return AddStringPropertyStepCore(timeStep, property, value);
			}
			catch (Exception e)
			{
				throw new SmartXException("Couldn't add a step for string property {0}", property.Name, e);
			}
        }

		public IPropertyStep AddPropertyStep(ITimeStep timeStep, IStringProperty property, string value)
		{
			if (timeStep == null)
			{
				throw new ArgumentNullException("timeStep");
			}

			if (property == null)
			{
				throw new ArgumentNullException("property");
			}

			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			try
			{
				return AddStringPropertyStepCore(timeStep, property, value);
			}
			catch (Exception e)
			{
				throw new SmartXException("Couldn't add a step for string property {0}", property.Name, e);
			}
		}

		private IPropertyStep AddStringPropertyStepCore(ITimeStep timeStep, IStringProperty property,
			string value)
		{
			IPropertyStep step = this.CreateStep(property as ISymbol) as IPropertyStep;
			// The string is run through the expression parser with all options, not stored as a
			// plain literal.
			step.ValueExpression.Parse(value, ExpressionParseOptions.All);

			timeStep.SymbolSteps.Add(step);
			
			return step;
		}

		/// <summary>
		/// Command step at stage time plus offset with no parameter expression; the offset is
		/// checked before command.
		/// </summary>
		public ICommandStep AddCommandStep(IStage stage, MethodTime offset, ICommand command)
        {
			if (stage == null)
			{
				throw new ArgumentNullException("stage");
			}

			if (!offset.Valid || offset.Minutes < 0.0)
			{
				throw new ArgumentException("time offset must be valid and greater than zero.", "offset");
			}

			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			MethodTime totalOffset = stage.Time + offset;

			try
			{
				ITimeStep timeStep;

				if (offset == MethodTime.Zero)
				{
					timeStep = stage.TimeSteps[0];
				}
				else
				{
					timeStep = stage.TimeSteps.GetOrCreateTimeStep(totalOffset);
				}

				return AddCommandStepCore(timeStep, command, null);
			}
			catch (Exception e)
			{
				throw new SmartXException("Couldn't add a step for command {0}", command.Name, e);
			}
        }

		public ICommandStep AddCommandStep(ITimeStep timeStep, ICommand command)
        {
			if (timeStep == null)
			{
				throw new ArgumentNullException("timeStep");
			}

			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			try
			{
				return AddCommandStepCore(timeStep, command, null);
			}
			catch (Exception e)
			{
				throw new SmartXException("Couldn't add a step for command {0}", command.Name, e);
			}
        }

		/// <summary>
		/// Unlike the other overloads, failures here reach the caller without being wrapped in
		/// SmartXException.
		/// </summary>
		public ICommandStep AddCommandStep(ITimeStep timeStep, ICommand command, string expression)
        {
			if (timeStep == null)
			{
				throw new ArgumentNullException("timeStep");
			}

			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			return AddCommandStepCore(timeStep, command, expression);
        }

		/// <summary>
		/// commandName is looked up as a direct child of the symbol table; a child that is not an
		/// ICommand counts as not found.
		/// </summary>
		public ICommandStep AddSystemCommandStep(ITimeStep timeStep, string commandName, string expression)
        {
			if (timeStep == null)
			{
				throw new ArgumentNullException("timeStep");
			}

			if (string.IsNullOrEmpty(commandName))
			{
				throw new ArgumentException("Must not be null or empty", "commandName");
			}

			// Find a System Command
			ICommand systemCommand = m_SymbolTable.Child(commandName) as ICommand;
			if (systemCommand == null)
			{
				throw new ArgumentException("System command not found", "commandName");
			}

			return AddCommandStepCore(timeStep, systemCommand, expression);
        }

		/// <summary>
		/// A null or empty expression leaves the parameter list as created; otherwise it is parsed
		/// before the step is appended.
		/// </summary>
		private ICommandStep AddCommandStepCore(ITimeStep timeStep, ICommand command, string expression)
		{
			ICommandStep step = this.CreateStep(command as ISymbol) as ICommandStep;
			if (!string.IsNullOrEmpty(expression))
			{
				step.ParameterListExpression.Parse(expression, false);
			}
			timeStep.SymbolSteps.Add(step);
			return step;
		}

		/// <summary>
		/// The comment is a host node appended straight to the time step's host children rather
		/// than through SymbolSteps; timeStep must be a TimeStep.
		/// </summary>
		public void AddComment(ITimeStep timeStep, string comment)
        {
			if (timeStep == null)
			{
				throw new ArgumentNullException("timeStep");
			}

			if (comment == null)
			{
				throw new ArgumentNullException("comment");
			}

			try
			{
				var node = m_CoMethod.CreateComment();
				node.Comment = comment;
				(timeStep as TimeStep).CoNode.Children.Add(node);
			}
			catch (Exception e)
			{
				throw new SmartXException("Couldn't add a step for comment", e);
			}
        }

		/// <summary>
		/// The enum value's name is the stage key, and true is passed to GetStage; any failure is
		/// wrapped in SmartXException with that name.
		/// </summary>
		public IStage GetStartupStage(SmartStartupStage stage)
		{
			try
			{
				return ((IEditSmartXMethod)this).Stages.GetStage(stage.ToString(), true);
			}
			catch (Exception e)
			{
				throw new SmartXException("Couldn't create a stage of type {0}", stage.ToString(), e);
			}
		}

		public IStage GetShutdownStage(SmartShutdownStage stage)
		{
			try
			{
				return ((IEditSmartXMethod)this).Stages.GetStage(stage.ToString(), true);
			}
			catch (Exception e)
			{
				throw new SmartXException("Couldn't create a stage of type {0}", stage.ToString(), e);
			}
		}

		public Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.IMethodRuntimeEditor RuntimeEditor
		{
			get
			{
				return m_RuntimeEditor;
			}
		}

		/// <summary>
		/// Forwarded to the host with the stage's host node; stage must be a Stage.
		/// </summary>
		public void CleanupEmptyTimeStepsInStage(IStage stage)
		{
			if (stage == null)
			{
				throw new ArgumentNullException("stage");
			}

			this.m_CoEditMethod.CleanupEmptyTimeStepsInStage((stage as Stage).CoNode);
		}

		public Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.CommonPlugInData.ICommonPlugInData CommonPlugInData
		{
			get
			{
				if (m_CommonPlugInDataAdapter == null)
				{
					m_CommonPlugInDataAdapter = new CommonPlugInDataAdapter(
						m_CoEditMethod.CommonPlugInData, m_SymbolFactory);
				}
				return m_CommonPlugInDataAdapter;
			}
		}

		#region Binary Plugin Data

		public IEditMethodInfo EditMethodInfo
		{
			get
			{
				return m_EditMethodInfo;
			}
		}

		public string GetDDKHostLocation()
		{
			return m_CoEditMethod.GetDDKHostLocation();
		}

		public Uri ParentLocation
		{
			get 
			{
				return m_CoEditMethod.ParentLocation;
			}
		}

		#endregion

		/// <summary>
		/// Returns null when the host has no symbol table; otherwise returns the root node of the
		/// host symbol table's XML.
		/// </summary>
		public IXPathNavigable GetSymbolTableRootXml()
		{
			if (m_CoEditMethod.SymbolTable == null)
				return null;
			return ((Torrerix.Common.Symbols.Interfaces.ISymbol)m_CoEditMethod.SymbolTable).XmlSymbolTable.RootNode;
		}

		private EditMethodInfo m_EditMethodInfo;

		/// <summary>
		/// Stays null while the host has no fluidics information, and the check is repeated on each
		/// read until the host provides it.
		/// </summary>
		public IFluidicsInformation FluidicsInformation
		{
			get
			{
				if (m_FluidicsInformation == null && m_CoEditMethod.FluidicsInformation != null)
				{
                    m_FluidicsInformation = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.Extensions.FluidicsInformationAdapter(
						m_CoEditMethod.FluidicsInformation, m_SymbolFactory);
				}
				return m_FluidicsInformation;
			}
		}


		/// <summary>
		/// Exposed so other classes in this library can register and look up preallocated steps.
		/// </summary>
		internal List<SymbolStep> PreallocatedSteps
		{
			get { return m_PreallocatedSteps; }
		}

		/// <summary>
		/// Everything added to this list is disposed in Dispose.
		/// </summary>
		internal IList<IDisposable> ObjectsToDispose
		{
			get { return m_ObjectsToDispose; }
		}

		internal Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditMethod CoEditMethod
		{
			get { return this.m_CoEditMethod; }
		}

		internal Mivotor.Torrerix.DDK.V2.Symbols.Client.ISymbol GetSymbol(Torrerix.Common.Symbols.Interfaces.ISymbol coSymbol)
		{
			return m_SymbolFactory.GetSymbol(coSymbol);
		}

		internal SymbolFactory SymbolFactory
		{
			get
			{
				return m_SymbolFactory;
			}
		}

		/// <summary>
		/// Throws InvalidOperationException when no device view session is open;
		/// GetOrCreateTimeStep calls it first.
		/// </summary>
		internal void AssertSessionOpen()
		{
			if (!IsDeviceViewSessionOpen)
			{
				throw new InvalidOperationException("The device view session must be open in order to modifiy the instrument method");
			}
		}

		/// <summary>
		/// A struct is replaced by its default set property, and the result must be a property or a
		/// command. A struct whose default set property is numeric yields that property; a struct
		/// without one throws.
		/// </summary>
		private static ISymbol CheckValidSymbol(ISymbol symbol)
		{
			IStruct symbolStruct = symbol as IStruct;
			if (symbolStruct != null)
			{
				if (symbolStruct.DefaultSetProperty == null)
				{
					throw new ArgumentException("The struct must have a default set property in order to be used for method steps.", "symbol");
				}

				symbol = (symbol as IStruct).DefaultSetProperty;
			}

			IProperty property = symbol as IProperty;
			ICommand command = symbol as ICommand;
			if (property == null && command == null)
			{
				throw new ArgumentException("The symbol must be either property or a command in order to be used as for method steps.", "symbol");
			}

			return symbol;
		}

		/// <summary>
		/// Linear search matching by host node reference; returns null when no preallocated step
		/// wraps coSymbolStep.
		/// </summary>
		internal SymbolStep FindPreallocatedStep(Mivotor.Torrerix.InstrumentMethod.Interfaces.ISymbolStepNode coSymbolStep)
		{
			foreach (SymbolStep step in m_PreallocatedSteps)
			{
				if (step.CoNode == coSymbolStep)
				{
					return step;
				}
			}
			return null;
		}

		/// <summary>
		/// Maps Error, Warning and Information one to one; any other value falls back to Warning.
		/// </summary>
		private Torrerix.InstrumentMethod.Interfaces.Severity ConvertSeverityFromDDK(MessageSeverity severity)
		{
			switch (severity)
			{
				case MessageSeverity.Error:
					{
						return Torrerix.InstrumentMethod.Interfaces.Severity.Error;
					}
				case MessageSeverity.Warning:
					{
						return Torrerix.InstrumentMethod.Interfaces.Severity.Warning;
					}
				case MessageSeverity.Information:
					{
						return Torrerix.InstrumentMethod.Interfaces.Severity.Information;
					}
			}

			return Torrerix.InstrumentMethod.Interfaces.Severity.Warning;
		}


		#region IDisposable Members

		/// <summary>
		/// The lock and m_Disposed make repeat calls do nothing. Handlers are removed first, then
		/// the preallocated steps, the tracked objects, the stages, the symbol factory, the info
		/// object and the runtime editor are disposed in that order.
		/// </summary>
		public void Dispose()
		{
			lock (this)
			{
				if (!m_Disposed)
				{
					// Removing a newly built delegate works because delegate equality compares
					// target and method.
					m_CoEditMethod.SessionEnterEvent -= new EventHandler<EventArgs>(CoEditMethod_SessionEnterEvent);
					((INotifyPropertyChanged)m_CoMethod).PropertyChanged -= new PropertyChangedEventHandler(CoMethod_PropertyChanged);
					m_CoEditMethod.MethodValidationEvent -= coEditMethod_MethodValidationEvent;
					m_CoEditMethod.MethodSavingEvent -= OnMethodSaving;

					foreach (SymbolStep step in m_PreallocatedSteps)
					{
						step.Dispose();
					}

					foreach (IDisposable toDispose in ObjectsToDispose)
					{
						toDispose.Dispose();
					}

					m_Stages.Dispose();
					m_SymbolFactory.Dispose();
					if (m_EditMethodInfo != null)
					{
						m_EditMethodInfo.Dispose();
					}
					m_RuntimeEditor.Dispose();

					// Set only after all disposal steps succeed; if one of them throws, the flag
					// stays false and a later call starts over.
					m_Disposed = true;
				}
			}
		}

		#endregion
	}
}
