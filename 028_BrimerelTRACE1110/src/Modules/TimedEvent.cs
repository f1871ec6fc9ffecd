/*
 * Drives one numbered timed event output. Create builds its device, the State property, the On and
 * Off commands with their Duration parameters, and a timer that stays idle until a broadcast
 * starts it. During preflight, AnalyzeProgramSteps turns the program's State assignments and
 * On/Off commands into a TimedEventMethod. ExecuteRunTimeChecks validates that method, adds the
 * download instructions to the TRACERunContext and stores the method there by device, and
 * GetMethodParameters later reads both back to make it active. After the inject response, the
 * timer callback sets State to 1 while elapsed run time lies in one of the method's two
 * on-windows, and to 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using CmHelpers.ConstraintController;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using GcUtils.Modules;
using Brimerel.TRACE1110.Properties;
using Brimerel.TRACE1110.Utils;

namespace Brimerel.TRACE1110.Modules
{
	[Localizable(false)]
	internal class TimedEvent : TRACEModule
	{
		/// <summary>
		/// Kind of program step that produced an entry in the TimedEventMethod list.
		/// </summary>
		internal enum TimedEventMethodValueType
		{
			PropertyOnOff,
			CommandOn,
			CommandOff
		}
		public readonly string Module = "TimedEvent";

		private IDDK m_DDK;
		private SymbolTable m_SymbolTable;
		private EnvironmentVariables m_EnvVariables;
		private List<ICommand> m_Commands; 
		/// <summary>
		/// Reflects the event's on/off output and is written in this class only by the timer
		/// callback.
		/// </summary>
		private IIntProperty m_StateProp;

		// On, Off
		private ICommand m_OnCmd, m_OffCmd;
		private IDoubleParameter m_OnParam, m_OffParam;

		/// <summary>
		/// Run clock restarted at the inject response; the timer callback reads its elapsed
		/// minutes.
		/// </summary>
		private readonly Stopwatch m_Sw = new Stopwatch();
		/// <summary>
		/// Set from the run context in GetMethodParameters. While it is null, the callback always
		/// reports 0.
		/// </summary>
		private TimedEventMethod m_ActiveMethod;
		private Timer m_Timer;

		public TimedEvent(TRACE1110Driver driver)
			: base(driver)
		{
		}

		/// <summary>
		/// index is zero-based. It selects this event's symbols and is exposed as EventNo index +
		/// 1, so index 2 gives EventNo 3. Returns null if either symbol factory fails.
		/// </summary>
		internal IDevice Create(IDDK cmDDK, string name, IDevice owner, int index)
		{
			m_DDK = cmDDK;
			Device = cmDDK.CreateDevice(name, PropertyHelpText.HID_TimedEvent);
			Device.ImmediateNotReady = true;
			Device.AuditLevel = AuditLevel.None;
			Device.OnBroadcast += Device_OnBroadcast;

			if (owner != null)
			{
				Device.SetOwner(owner);
			}

			if (!Driver.PropSymbolFactory.CreateSymbols(Device, Module, index))
			{
				Driver.DumpWithTime(String.Format(CultureInfo.InvariantCulture,
													"Symbol table (properties) creation failed for module \"{0}\".",
													Module));
				return null;
			}
			if (!Driver.CmdSymbolFactory.CreateSymbols(Device, Module, index))
			{
				Driver.DumpWithTime(String.Format(CultureInfo.InvariantCulture,
													"Symbol table creation (commands) failed for module \"{0}\".",
													Module));
				return null;
			}

			m_SymbolTable = Driver.GetOrCreateSymbolTableForDevice(Device);
			m_EnvVariables = Driver.GetOrCreateEnvironmentVariablesForDevice(Device);

			// Properties
			m_StateProp = Driver.GetProperty(Device, string.Empty, "State") as IIntProperty;

			// Commands
			m_OnCmd = Driver.GetCommand(Device, "On");
			m_OnParam = m_OnCmd.FindParameter("Duration") as IDoubleParameter;
			m_OffCmd = Driver.GetCommand(Device, "Off");
			m_OffParam = m_OffCmd.FindParameter("Duration") as IDoubleParameter;
			// Used by AnalyzeProgramSteps to recognise On and Off command steps.
			m_Commands = new List<ICommand> { m_OnCmd, m_OffCmd }; 

			// Variables.
			Driver.SetVariableValue(Device, "EventNo", index + 1);

			// Created stopped; only Device_OnBroadcast schedules it.
			m_Timer = new Timer(OnTimerCallback);
			return Device;
		}

		/// <summary>
		/// Resume and Step stop and zero the clock and schedule one callback after 100 ms. Because
		/// the clock is then not running, that callback sets State to 0.
		/// </summary>
		private void Device_OnBroadcast(BroadcastEventArgs args)
		{
			Broadcast brc = args.Broadcast;
			if (brc == Broadcast.Resume || brc == Broadcast.Step)
			{
				m_Sw.Reset();
				m_Timer.Change(100, Timeout.Infinite);
			}
			else if (brc == Broadcast.InjectResponse)
			{
				// Restart times each run from zero at the inject response; the timer then polls
				// every 100 ms.
				m_Sw.Restart();
				m_Timer.Change(0, 100);
			}
		}

		/// <summary>
		/// Each window includes its start and excludes its end. With times 1, 2, 5 and 6 min, an
		/// elapsed 1.5 min gives 1, 3 min gives 0 and 5.2 min gives 1. The property is updated only
		/// when the state changes or has no value yet, so the repeated 100 ms ticks do not rewrite
		/// it.
		/// </summary>
		private void OnTimerCallback(object state)
		{
			int newState = 0;
			if (m_Sw.IsRunning && m_ActiveMethod != null)
			{
				double elapsed = m_Sw.Elapsed.TotalMinutes;
			    
                if ((elapsed >= (m_ActiveMethod.GetRetentionTimeAt(0)) && elapsed < (m_ActiveMethod.GetRetentionTimeAt(1)))
					|| (elapsed >= (m_ActiveMethod.GetRetentionTimeAt(2)) && elapsed < (m_ActiveMethod.GetRetentionTimeAt(3))))
				{
					newState = 1;
				}
			}
            if(!m_StateProp.Value.HasValue || m_StateProp.Value.Value != newState)
				m_StateProp.Update(newState);
		}

		/// <summary>
		/// Validation only: the analysed method is neither stored nor scheduled here, and the
		/// result of ValidateTimedEventMethod is not used.
		/// </summary>
		public override void ExecuteSemanticCheck(IRunContext runContext)
		{
		    base.ExecuteSemanticCheck(runContext);

            if (runContext.CustomData is TRACERunContext && runContext.ProgramTime != null)
			{
				TimedEventMethod analyzedTimedEventMethod = AnalyzeProgramSteps(
                    runContext, runContext.ProgramTime.Minutes);

				if (analyzedTimedEventMethod != null && runContext.ProgramTime != null)
				{
					analyzedTimedEventMethod.ValidateTimedEventMethod(runContext.ProgramTime.Minutes);
				}
			}
		}

		/// <summary>
		/// Sample runs that are not emergencies are analysed. Manual runs that touch On, Off or
		/// State fail with a runtime error and stop. A method is scheduled only when it validates
		/// against the program time; every other case leaves analyzedTimedEventMethod null, so
		/// nothing is added.
		/// </summary>
		public override void ExecuteRunTimeChecks(IRunContext runContext)
		{
			TRACERunContext traceContext = runContext.CustomData as TRACERunContext;
			TimedEventMethod analyzedTimedEventMethod = null;

			if (traceContext != null && runContext.IsSample && runContext.IsEmergency == false)
			{
				analyzedTimedEventMethod = 
                    AnalyzeProgramSteps(runContext, runContext.ProgramTime.Minutes);
			} 
			else if (traceContext != null && runContext.IsManual)
			{
                if (CmHelpers.PreflightHelper.IsUsed(runContext, m_OffCmd)
                    || CmHelpers.PreflightHelper.IsUsed(runContext, m_OnCmd)
                    || CmHelpers.PreflightHelper.IsUsed(runContext, m_StateProp))
                {
                    DDKDevice.AuditMessage(AuditLevel.RuntimeError,
                                 ErrorMessages.ManualExecutionOfTimeEventsIsNotSupported);
                    return; 
                }
				// all other commands for manual execution are ignored here.
			}

			if (traceContext != null && analyzedTimedEventMethod != null
                && analyzedTimedEventMethod.ValidateTimedEventMethod(
                    runContext.ProgramTime.Minutes))
			{
                // Add Instructions to traceContext
				AddInstructionsToScheduleEvents(traceContext, analyzedTimedEventMethod);
                // Stored by device so that GetMethodParameters can make it the active method for
                // the timer.
                traceContext.TimedEventMethods[Device] = analyzedTimedEventMethod; 
			}
		}

	    /// <summary>
	    /// Returns null only when a Duration would end after the run. Steps that break the position
	    /// rule are audited, and the method is still returned without them.
	    /// </summary>
	    private TimedEventMethod AnalyzeProgramSteps(IRunContext runContext, double runTimeInMin)
		{
			// analysing the method, to get all significant ON/OFF Steps for TimedEvent
			bool markValid = false;
			var timedEventMethod = new TimedEventMethod(DDKDevice);
            bool containsInject = CmHelpers.PreflightHelper.ContainsInjectCommand(runContext);     
			
			foreach (var programStep in runContext.ProgramSteps)
			{
				ISymbol relevantSymbol = null;
				double? doubleValue = null;
				RetentionTime retTime = programStep.Retention;
				IPropertyAssignmentStep propStep = programStep as IPropertyAssignmentStep;
				ICommandStep cmdStep = programStep as ICommandStep;
				IBroadcastStep bcStep = programStep as IBroadcastStep;
                TimedEventMethodValueType? valueType = null;
                IDoubleParameterValue parameterValue = null; 
				
				if (propStep != null && propStep.Property == m_StateProp)
				{
                    relevantSymbol = propStep.Property;
                    doubleValue = 
                        CmHelpers.PreflightHelper.GetDoubleValueFromPropertyStep(propStep);
                    valueType = TimedEventMethodValueType.PropertyOnOff; 
                    if (retTime != null && retTime.Minutes >= 0.0 && !containsInject)
					{
						markValid = true;
					}
				}
				else if (cmdStep != null && m_Commands.Contains(cmdStep.Command))
				{
					relevantSymbol = cmdStep.Command;
					if (retTime != null && retTime.Minutes >= 0.0 && !containsInject)
					{
						markValid = true;
					}
				    if (m_OnCmd == cmdStep.Command)
				    {
                        valueType = TimedEventMethodValueType.CommandOn;
                        parameterValue = cmdStep.ParameterValue(m_OnParam) as IDoubleParameterValue; 
				    }
				    else if (m_OffCmd == cmdStep.Command)
				    {
                        valueType = TimedEventMethodValueType.CommandOff;
                        parameterValue = cmdStep.ParameterValue(m_OffParam) as IDoubleParameterValue; 
				    }
				}
				else if (bcStep != null)
				{
					if (bcStep.Broadcast == Broadcast.Start || bcStep.Broadcast == Broadcast.Inject || bcStep.Broadcast == Broadcast.InjectResponse)
					{
						markValid = true;
					}
				}

				if (relevantSymbol != null)
				{
					// With an inject command in the program, the step came before any Start,
					// Inject or InjectResponse step. Otherwise it also lacked a non-negative
					// retention.
					if (!markValid)
					{
						if (containsInject)
						{
							Device.AuditMessage(AuditLevel.RuntimeError,
								string.Format(ErrorMessages.TimedEventNotBeforeInjection,
											  CmHelpers.PreflightHelper.BuildQualifiedSymbolName(relevantSymbol, Device)));
						}
						else
						{
							Device.AuditMessage(AuditLevel.RuntimeError,
								string.Format(ErrorMessages.TimedEventNotTimeZero,
											  CmHelpers.PreflightHelper.BuildQualifiedSymbolName(relevantSymbol, Device)));
						}
					}
					else
					{
                        // For On and Off commands the Duration replaces the value. A step at 9 min
                        // whose Duration converts to 2 min, in a 10 min run, ends at 11 min, and
                        // that makes the whole analysis fail.
                        if (cmdStep != null && parameterValue != null)
						{
                            doubleValue = parameterValue.Value;

                            if ((doubleValue != null && 
                                TimedEventMethod.ConvertSecToMin(doubleValue.Value) + retTime.Minutes 
                                > runTimeInMin))
						    {
                                Device.AuditMessage(AuditLevel.RuntimeError,
                                    string.Format(ErrorMessages.TimedEventDurationMustBeSmallerAsRuntime,
                                        CmHelpers.PreflightHelper.BuildQualifiedSymbolName(relevantSymbol, Device)));
                                return null; 
						    }
                        }
                        // Broadcast steps never reach here, since relevantSymbol stays null for
                        // them. Each entry keeps the retention, the kind, and either the state
                        // value or the duration.
                        if (valueType != null && valueType.HasValue)
                        {
                            timedEventMethod.AddTimedEventToList(retTime, valueType.Value, doubleValue);
                        }
					}
				}
			}
			return timedEventMethod; 
		}

        /// <summary>
        /// Copies this device's scheduled instructions from the custom data of rc.RunContext, not
        /// from rc itself. It also sets m_ActiveMethod, which becomes null when no method was
        /// stored, and it always returns true.
        /// </summary>
        public override bool GetMethodParameters(List<InstrumentInstruction> methodParameters, TRACERunContext rc)
		{
            if (rc.RunContext != null)
			{
                var traceCtx = rc.RunContext.CustomData as TRACERunContext;
				if (traceCtx != null && traceCtx.TimedEventParameters != null)
				{
					if (traceCtx.TimedEventParameters.ContainsKey(Device))
					{
						methodParameters.AddRange(traceCtx.TimedEventParameters[Device]);
					}

					m_ActiveMethod = traceCtx.TimedEventMethods.ContainsKey(Device)
										 ? traceCtx.TimedEventMethods[Device]
										 : null;
				}
			}
			return true;
		}

        /// <summary>
        /// Appends instructions in a fixed order: first the event pointer (TimedEventNo, range 1 to
        /// 8, SETTIMEEVENTPTR), then On1Time, Off1Time and On2Time carrying the method's first
        /// three times. Last comes a TimedEvent instruction (SETTIMEEVENT, range 0 to 200) that
        /// carries the fourth time under Off2Time. These four times form the same two windows the
        /// timer callback tests.
        /// </summary>
        private void AddInstructionsToScheduleEvents(TRACERunContext traceCtx, 
                                                     TimedEventMethod timedEventMethod)
		{
            var timedEventNoProp = new PropertySymbolDefinition("TimedEventNo",
                string.Empty, AuditLevel.None, true, string.Empty, false, null,
                null, 1.0, 8.0, 1, string.Empty, false, string.Empty, string.Empty, 
                PropertySymbolDefinition.Usage.Default, string.Empty, "SETTIMEEVENTPTR",
                string.Empty, PropertySymbolDefinition.Usage.SendWithMethodDownload, 0.0d);
            var tempTimedEventProp = new PropertySymbolDefinition("TimedEvent",
                string.Empty, AuditLevel.None, true, string.Empty, false, null,
                null, 0.0, 200.0, 1, string.Empty, false, string.Empty, string.Empty, 
                PropertySymbolDefinition.Usage.Default, string.Empty, "SETTIMEEVENT",
                "Off2Time", PropertySymbolDefinition.Usage.SendWithMethodDownload, 0.0d);

			traceCtx.AddToTimeEventParameter(Device,
				new InstrumentInstruction(Device, timedEventNoProp, 0.0d, string.Empty, 0.0d));
			traceCtx.AddToTimeEventParameter(Device,
				new InstrumentInstruction(Device, null, 0.0d, "On1Time",
				timedEventMethod.GetRetentionTimeAt(0)));
			traceCtx.AddToTimeEventParameter(Device,
				new InstrumentInstruction(Device, null, 0.0d, "Off1Time",
				timedEventMethod.GetRetentionTimeAt(1)));
			traceCtx.AddToTimeEventParameter(Device,
				new InstrumentInstruction(Device, null, 0.0d, "On2Time",
				timedEventMethod.GetRetentionTimeAt(2)));
			traceCtx.AddToTimeEventParameter(Device,
				new InstrumentInstruction(Device, tempTimedEventProp,
					timedEventMethod.GetRetentionTimeAt(3), string.Empty, 0.0d));
		}
	}
}
