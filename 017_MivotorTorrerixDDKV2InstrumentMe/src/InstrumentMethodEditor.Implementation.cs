using System;
using System.Linq;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.DataBlocks;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Symbols;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    using IEditMethod = DDK.V2.InstrumentMethodEditor.IEditMethod;

    #region Namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.Extensions

    namespace Extensions
    {
        /// <summary>
        /// This class holds all <see cref="Stage"/> and <see cref="SyntaxTree"/> starttime Changeevents and retrieves
        /// events from the underlaying CoSyntaxtree and from the underlaying stages. Moreover it facilitates the retrieving
        /// of the complete method runtime.
        /// </summary>
        public class EditMethodInfo : IEditMethodInfo
        {
            /// <summary>
            /// Host-side edit method. Its Method property is the syntax tree the observer
            /// subscribes to, so this field must be set before the observer is created.
            /// </summary>
            private readonly Torrerix.InstrumentMethod.Interfaces.IEditMethod m_CoEditMethod;

            private MethodObserver m_MethodObserver;

            private readonly IEditMethod m_EditMethod;
            /// <summary>
            /// These flags are set only by the FirstStage and LastStage setters. The default stage
            /// values alone never count as a selection.
            /// </summary>
            private bool m_StartStageDefined;
            private bool m_EndStageDefined;
            private bool m_Disposed;

            /// <summary>
            /// These defaults only take part in the ordering check in GetMethodRunTime. The
            /// stage-based range is used only after both setters have run.
            /// </summary>
            private SeparationMethodStage m_FirstStage = SeparationMethodStage.Initial;
            private SeparationMethodStage m_LastStage = SeparationMethodStage.Cleanup;

            /// <summary>
            /// Initializes a new instance of the <see cref="EditMethodInfo"/> class.
            /// </summary>
            /// <param name="coEditMethod">The co edit method.</param>
            /// <param name="editMethod">The edit method.</param>
            public EditMethodInfo(Torrerix.InstrumentMethod.Interfaces.IEditMethod coEditMethod, IEditMethod editMethod)
            {
                // This must be assigned before the observer is built, because the MethodObserver
                // constructor reads Method through this instance. If Method is null at that point,
                // no stage events are ever raised for this instance.
                m_CoEditMethod = coEditMethod;
                m_MethodObserver = new MethodObserver(this);

                m_EditMethod = editMethod;
                m_StartStageDefined = false;
                m_EndStageDefined = false;
            }

            /// <summary>
            /// Gets the instrument method timerange.
            /// The retrieved range is taken from the first stage to the last stage which both need to be definded before by the user.
            /// If at least one stage is not definded the MethodRuntime can not be found. Only two possible 2 elements can the returned array
            /// have.
            /// </summary>
            /// <returns>Returns the starttime and the endtime of the run, both will never exceed the Range.Min of the instrument</returns>
            public MethodTimeRange GetMethodRunTime()
            {
                // Resolution order: if both stages were selected and exist, the range runs from
                // the first time step of the first stage to the last time step of the last stage.
                // Otherwise it spans all time steps of the method. A missing start becomes
                // MethodTime.Minimum and a missing end becomes MethodTime.Maximum.
                if (m_EditMethod != null)
                {
                    // This compares the enum order and runs before the defined flags are
                    // consulted. Stage values kept after ResetStageSelection still throw here when
                    // out of order.
                    if (m_LastStage < m_FirstStage)
                    {
                        throw new System.InvalidOperationException("LastStage must be smaller than FirstStage");
                    }

                    // This is recomputed on every call, so HaveStagesBeenFound only reflects the
                    // latest GetMethodRunTime. A stage that was selected but is absent from the
                    // method falls back to the whole-method range.
                    HaveStagesBeenFound = m_StartStageDefined && m_EndStageDefined && (m_EditMethod.Stages.GetStage(m_FirstStage, false) != null &&
                                                       m_EditMethod.Stages.GetStage(m_LastStage, false) != null);
                    ITimeStep firstTimeStep;
                    ITimeStep lastTimeStep;
                    if (HaveStagesBeenFound)
                    {
                        // A selected stage without time steps yields null here, which is handled
                        // by the partial-range cases below.
                        firstTimeStep = m_EditMethod.Stages.GetStage(m_FirstStage, false).TimeSteps.FirstOrDefault();
                        lastTimeStep = m_EditMethod.Stages.GetStage(m_LastStage, false).TimeSteps.LastOrDefault();
                    }
                    else
                    {
                        // Steps at MethodTime.Initial are skipped so the start is the first timed
                        // step. If every step is at Initial, the start becomes MethodTime.Minimum.
                        firstTimeStep = m_EditMethod.Stages.GetAllTimeSteps().FirstOrDefault(elem => elem != null && elem.Time != MethodTime.Initial);
                        lastTimeStep = m_EditMethod.Stages.GetAllTimeSteps().LastOrDefault();
                    }
                    
                    if (firstTimeStep != null && lastTimeStep != null)
                    {
                        return new MethodTimeRange(firstTimeStep.Time, lastTimeStep.Time);
                    }

                    // Only the end is known, so the start is open.
                    if (firstTimeStep == null && lastTimeStep != null)
                    {
                        return new MethodTimeRange(MethodTime.Minimum, lastTimeStep.Time);
                    }

                    // Only the start is known, so the end is open.
                    if (lastTimeStep == null && firstTimeStep != null)
                    {
                        return new MethodTimeRange(firstTimeStep.Time, MethodTime.Maximum);
                    }
                }
                // Reached when there is no edit method or when neither end was found, for example
                // a method with no time steps.
                return new MethodTimeRange(MethodTime.Zero, MethodTime.Zero);
            }

            /// <summary>
            /// Starting stage of the stages to analyze.
            /// By default set to CoDriverConstants.SeparationMethodStage.Initial
            /// </summary>
            public SeparationMethodStage FirstStage
            {
                get
                {
                    return m_FirstStage;
                }

                set
                {
                    // Assigning any value, including the default, marks the start stage as
                    // selected.
                    m_FirstStage = value;
                    m_StartStageDefined = true;
                }
            }

            /// <summary>
            /// Ending stage of the stages to analyze.
            /// By default set to CoDriverConstants.SeparationMethodStage.Cleanup
            /// </summary>
            public SeparationMethodStage LastStage
            {
                get
                {
                    return m_LastStage;
                }

                set
                {
                    m_LastStage = value;
                    m_EndStageDefined = true;
                }
            }

            /// <summary>
            /// Resets the stage selection.
            /// </summary>
            public void ResetStageSelection()
            {
                // Only the flags are cleared. FirstStage and LastStage keep their values and still
                // take part in the ordering check.
                m_EndStageDefined = false;
                m_StartStageDefined = false;
            }

            /// <summary>
            /// Gets a value indicating whether first and laststage have been found.
            /// </summary>
            public bool HaveStagesBeenFound { get; private set; }

            /// <summary>
            /// Signals the event which has to be fired if the stage structure changes.
            /// </summary>
            /// <remarks>
            /// Events will be raised as long as there are subscribers.
            /// </remarks>
            public event EventHandler<StageListChangedArgs> StageListChanged;

            /// <summary>
            /// Signals the event which has to be fired if the time a stage starts (start time) or its duration changes.
            /// </summary>
            /// <remarks>
            /// <para>
            /// Start time changed events will be raised as long as there are subscribers.
            /// Duration changed events will only be raised if there are more than one time step in a stage.
            /// </para>
            /// <para>
            /// It will be raised at the time new values are available. That may lead to unexpected results if not all
            /// required values have been updated. Take this into account when implementing event handlers.
            /// </para>
            /// <para>
            /// There may be more than one events involved here. Let's assume a start time change. This will lead to a
            /// start time change event. This event may be correct with regards to the start time, but it may not be
            /// correct with regards to the duration, that is because it can be that both changes (that is what has
            /// easiest be implemented) are not done as one transaction. Such transactions should  be avoided. But if
            /// implemented a change event must only be raised when both values are updated.
            /// </para>
            /// <para>
            /// The event may be raised from any thread. If necessary they should be re-directed into the UI thread
            /// using the DdkWindow.Invoke method.
            /// </para>
            /// </remarks>
            public event EventHandler<StageTimePropertyChangedArgs> StageTimePropertyChanged;

            /// <summary>
            /// Releases used resources
            /// </summary>
            public void Dispose()
            {
                // Guarded so repeated calls dispose the observer, and so unsubscribe from the
                // host, only once.
                lock (this)
                {
                    if (m_Disposed == false)
                    {
                        if (m_MethodObserver != null)
                        {
                            m_MethodObserver.Dispose();
                        }

                        m_MethodObserver = null;

                        m_Disposed = true;
                    }
                }
            }

            private void HandleComponentException(Exception ex, string eventName)
            {
                // Only the exception message is logged; the stack trace is not kept.
                string logMessage = string.Format("Component'{0}' threw an Exception in event {1}.\n Details:{2}",
                                                    nameof(EditMethodInfo), eventName, ex.Message);
                s_Log.Error(logMessage);
            }

            /// <summary>
            /// Checked before any node inspection so that host notifications cost nothing while
            /// nobody listens.
            /// </summary>
            private bool HasStageModelChangedSucribers
            {
                get
                {
                    return null != this.StageListChanged;
                }
            }

            private bool HasStageTimePropertyChangedEventSucribers
            {
                get
                {
                    return null != this.StageTimePropertyChanged;
                }
            }

            private void RaiseStageListChangedEvent(StageListChangedArgs args)
            {
                try
                {
                    // The sender is the DDK edit method, not this object. Subscriber exceptions
                    // are caught and logged so they never propagate back into the host's syntax
                    // tree notification.
                    StageListChanged(this.EditMethod, args);
                }
                catch (Exception ex)
                {
                    HandleComponentException(ex, "StageModelChanged");
                }
            }

            private void RaiseStageTimePropertyChangedEvent(StageTimePropertyChangedArgs args)
            {
                try
                {
                    // The same isolation applies here: a failing handler is logged and the host
                    // notification continues.
                    StageTimePropertyChanged(this.EditMethod, args);
                }
                catch (Exception ex)
                {
                    HandleComponentException(ex, "StageTimePropertyChanged");
                }
            }

            private Torrerix.InstrumentMethod.Interfaces.IMethod Method
            {
                get
                {
                    // This is read on every access. Subscribe and unsubscribe both go through it,
                    // so the observer detaches from whatever Method returns at dispose time.
                    return m_CoEditMethod.Method;
                }
            }

            private IEditMethod EditMethod
            {
                get { return m_EditMethod; }
            }

            static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(typeof(EditMethod));

            #region Nested classes

            #region Class MethodObserver

            /// <summary>
            /// Translates host syntax tree notifications into StageListChanged and
            /// StageTimePropertyChanged. It subscribes in its constructor and must be disposed to
            /// unsubscribe.
            /// </summary>
            private class MethodObserver : IDisposable
            {
                private readonly EditMethodInfo m_EditMethodInfo;
                private bool m_Disposed;

                internal MethodObserver(EditMethodInfo editMethodInfo)
                {
                    m_EditMethodInfo = editMethodInfo;

                    if (m_EditMethodInfo.Method != null)
                    {
                        m_EditMethodInfo.Method.SyntaxNodeModified += OnCoMethodSyntaxNodeModified;
                        m_EditMethodInfo.Method.SyntaxNodeListModified += OnCoMethodSyntaxNodeListModified;
                    }
                }

                /// <summary>
                /// A list change may be a stage added or removed, or a time step added or removed
                /// inside a stage. Both checks run independently and each filters for its own case.
                /// </summary>
                private void OnCoMethodSyntaxNodeListModified(object sender, Torrerix.InstrumentMethod.Interfaces.SyntaxTreeModificationEventArgs e)
                {
                    CheckForStageModelChange(e);
                    CheckForStageDurationChange(e);
                }

                /// <summary>
                /// A property change may be a stage's Time, meaning a start time change, or a time
                /// step's RelativeTime, meaning a duration change. Both are tested.
                /// </summary>
                private void OnCoMethodSyntaxNodeModified(object sender, Torrerix.InstrumentMethod.Interfaces.SyntaxNodeModificationEventArgs e)
                {
                    CheckForStageStartTimeChange(e);
                    CheckForStageDurationChange(e);
                }

                #region CheckMethods for occured events

                /// <summary>
                /// Determines whether there is a stage structure change. Should be called if the CoSyntaxTree has been changed.
                /// </summary>
                /// <param name="e">The events args from the CoModifiedEvent.</param>
                private void CheckForStageModelChange(Torrerix.InstrumentMethod.Interfaces.SyntaxTreeModificationEventArgs e)
                {
                    if (!m_EditMethodInfo.HasStageModelChangedSucribers)
                    {
                        return;
                    }

                    // Only stage nodes matter. Time step additions are handled by the duration
                    // check.
                    if (!IsStageNode(e.Item))
                    {
                        return;
                    }

                    // This yields Undefined when the stage definition name is not a
                    // SeparationMethodStage member, and the event is still raised with Undefined.
                    var separationStage = GetSeparationStageFromSyntaxNode(e.Item);

                    //if modification type and node type matches add or remove
                    if (e.ModificationType == Torrerix.InstrumentMethod.Interfaces.SyntaxNodeListModificationType.Added)
                    {
                        m_EditMethodInfo.RaiseStageListChangedEvent(new StageListChangedArgs(StageListChangeType.StageAdded, separationStage));
                    }

                    if (e.ModificationType == Torrerix.InstrumentMethod.Interfaces.SyntaxNodeListModificationType.Removed)
                    {
                        m_EditMethodInfo.RaiseStageListChangedEvent(new StageListChangedArgs(StageListChangeType.StageRemoved, separationStage));
                    }
                }

                /// <summary>
                /// Determines whether there is a stage starttime. Should be called if the CoSyntaxTree has been changed.
                /// </summary>
                /// <param name="e">The events arguments from the CoModifiedEvent.</param>
                private void CheckForStageStartTimeChange(Torrerix.InstrumentMethod.Interfaces.SyntaxNodeModificationEventArgs e)
                {
                    if (!m_EditMethodInfo.HasStageTimePropertyChangedEventSucribers)
                    {
                        return;
                    }

                    // Only a stage node whose Time property changed qualifies. Values that are not
                    // host MethodTime become MethodTime.Initial in the event.
                    if (IsStageTimeModification(e))
                    {
                        var stage = GetSeparationStageFromSyntaxNode(e.Node);
                        var newValue = ConvertObjectToMethodTime(e.NewValue);
                        var oldValue = ConvertObjectToMethodTime(e.OldValue);
                        m_EditMethodInfo.RaiseStageTimePropertyChangedEvent(new StageTimePropertyChangedArgs(StageTimeProperty.StartTimeChanged, stage, oldValue, newValue));
                    }
                }

                /// <summary>
                /// Determines whether there is a stage starttime change. Should be called if the CoSyntaxTree has 
                /// been changed.
                /// </summary>
                /// <param name="e">The events arguments from the CoModifiedEvent.</param>
                private void CheckForStageDurationChange(Torrerix.InstrumentMethod.Interfaces.SyntaxTreeModificationEventArgs e)
                {
                    if (!m_EditMethodInfo.HasStageTimePropertyChangedEventSucribers)
                    {
                        return;
                    }

                    // Only time steps that are direct children of a stage node are considered.
                    if (IsTimeStepNode(e.Item) && IsStageNode(e.Parent))
                    {
                        var stgNode = e.Parent;
                        var stage = GetSeparationStageFromSyntaxNode(stgNode);
                        // This is null when the DDK edit method rejects the stage with
                        // ArgumentException, and then neither branch raises an event.
                        var theStage = GetStage(stage);

                        // Remove node or Add node as last child.
                        if (e.ModificationType == Torrerix.InstrumentMethod.Interfaces.SyntaxNodeListModificationType.Removed
                            && IsLastTimeStep(e.Item, stgNode))
                        {
                            var ts = e.Item as Torrerix.InstrumentMethod.Interfaces.ITimeStepNode;
                            if (theStage != null && ts != null)
                            {
                                // The duration event is only raised if a time step precedes the
                                // removed one. Removing the only step of a stage raises nothing.
                                ts = ts.Previous as Torrerix.InstrumentMethod.Interfaces.ITimeStepNode;
                                if (ts != null)
                                {
                                    m_EditMethodInfo.RaiseStageTimePropertyChangedEvent(new StageTimePropertyChangedArgs(StageTimeProperty.DurationChanged, stage, ConvertObjectToMethodTime(ts.RelativeTime), theStage.Duration));
                                }
                            }
                        }
                        else if (e.ModificationType == Torrerix.InstrumentMethod.Interfaces.SyntaxNodeListModificationType.Added && theStage != null)
                        {
                            var ts = e.Item as Torrerix.InstrumentMethod.Interfaces.ITimeStepNode;
                            if (ts != null)
                            {
                                var lastTimeStep =
                                stgNode.Children.Where(child => child.NodeType == Torrerix.InstrumentMethod.Interfaces.NodeType.TimeStep).LastOrDefault() as
                                    Torrerix.InstrumentMethod.Interfaces.ITimeStepNode;
                                if (lastTimeStep != null)
                                {
                                    double lastRelativeTime = Math.Abs(lastTimeStep.Time.Minutes);
                                    double actTime = Math.Abs(ts.Time.Minutes);

                                    // only raise it when the last absolute time is deeper than the new last absolute time
                                    if (lastRelativeTime < actTime)
                                    {
                                        m_EditMethodInfo.RaiseStageTimePropertyChangedEvent(new StageTimePropertyChangedArgs(StageTimeProperty.DurationChanged,
                                                                                                   stage,
                                                                                                   MethodTime.FromMinutes(
                                                                                                       actTime -
                                                                                                       theStage.Time.Minutes),
                                                                                                   MethodTime.FromMinutes(
                                                                                                       Math.Abs(
                                                                                                           lastTimeStep.
                                                                                                               RelativeTime.
                                                                                                               Minutes))));
                                    }
                                }
                            }
                        }
                    }
                }

                /// <summary>
                /// Determines whether there is a stage duration change. Should be called if a IEditParameterNode has
                /// been changed.
                /// </summary>
                /// <param name="e">The events arguments from the Node modification.</param>
                private void CheckForStageDurationChange(Torrerix.InstrumentMethod.Interfaces.SyntaxNodeModificationEventArgs e)
                {
                    // Raised only for a RelativeTime change on the last time step of a stage,
                    // because only that step determines the stage duration.
                    if (!m_EditMethodInfo.HasStageTimePropertyChangedEventSucribers)
                    {
                        return;
                    }

                    if (!IsTimeStepModification(e))
                    {
                        return;
                    }

                    if (!IsStageNode(e.Node.Parent))
                    {
                        return;
                    }

                    if (!IsLastTimeStep(e.Node, e.Node.Parent))
                    {
                        return;
                    }

                    var stage = GetSeparationStageFromSyntaxNode(e.Node.Parent);
                    // The Equilibration stage never reports a duration change from this path, even
                    // when its last step moves.
                    if (stage != SeparationMethodStage.Equilibration)
                    {
                        m_EditMethodInfo.RaiseStageTimePropertyChangedEvent(new StageTimePropertyChangedArgs(StageTimeProperty.DurationChanged, stage,
                                                                                   ConvertObjectToMethodTime(e.OldValue),
                                                                                   ConvertObjectToMethodTime(e.NewValue)));
                    }
                }

                #endregion

                #region Criteria methods

                /// <summary>
                /// Determines whether the modification event arguments are meant to be an stage start time change.
                /// </summary>
                /// <param name="e">The event arguments to check.</param>
                /// <returns>True if the event argument are meant to be a stage start-time change.</returns>
                private bool IsStageTimeModification(Torrerix.InstrumentMethod.Interfaces.SyntaxNodeModificationEventArgs e)
                {
                    return IsStageNode(e.Node) && IsTimePropertyInvolved(e);
                }

                /// <summary>
                /// Determines whether the modification event args are meant to be a stage duration time change.
                /// </summary>
                /// <param name="e">The event arguments to check.</param>
                /// <returns>True if the event argument are meant to be a stage duration-time change.</returns>
                private bool IsTimeStepModification(Torrerix.InstrumentMethod.Interfaces.SyntaxNodeModificationEventArgs e)
                {
                    return IsTimeStepNode(e.Node) && IsRelativeTimePropertyInvolved(e);
                }

                /// <summary>
                /// Determines whether the timeStep node is the last timestep which is passed. This is important
                /// to determine a duration change.
                /// </summary>
                /// <param name="timeStepNode">The timestep node.</param>
                /// <param name="stageNode">The stage that timestep belongs.</param>
                /// <returns>True if the timestep node is the last timestep.</returns>
                private bool IsLastTimeStep(Torrerix.InstrumentMethod.Interfaces.ISyntaxNode timeStepNode, Torrerix.InstrumentMethod.Interfaces.ISyntaxNode stageNode)
                {
                    // This compares references. For a stage without time steps LastOrDefault is
                    // null, so no real node matches.
                    return stageNode.Children.LastOrDefault(child => child.NodeType == Torrerix.InstrumentMethod.Interfaces.NodeType.TimeStep) == timeStepNode;
                }

                #endregion

                #region Helper methods

                /// <summary>
                /// Null and values that are not a host MethodTime both map to MethodTime.Initial.
                /// The failed cast is swallowed, so callers cannot tell these cases apart.
                /// </summary>
                private MethodTime ConvertObjectToMethodTime(object value)
                {
                    if (value != null)
                    {
                        try
                        {
                            var coTime = (Mivotor.Torrerix.Common.DataTypes.MethodTime)value;
                            return MethodTime.FromMinutes(coTime.Minutes);
                        }
                        catch
                        {
                            // Probably a MethodTime.Undefined
                        }
                    }
                    return MethodTime.Initial;
                }

                private static bool IsStageNode(Torrerix.InstrumentMethod.Interfaces.ISyntaxNode node)
                {
                    return (null != node && Torrerix.InstrumentMethod.Interfaces.NodeType.Stage == node.NodeType);
                }

                private static bool IsTimeStepNode(Torrerix.InstrumentMethod.Interfaces.ISyntaxNode node)
                {
                    return (null != node && Torrerix.InstrumentMethod.Interfaces.NodeType.TimeStep == node.NodeType);
                }

                private static bool IsTimePropertyInvolved(Torrerix.InstrumentMethod.Interfaces.SyntaxNodeModificationEventArgs e)
                {
                    return (null != e && Torrerix.InstrumentMethod.Interfaces.SyntaxNodeProperty.Time == e.Property);
                }

                private static bool IsRelativeTimePropertyInvolved(Torrerix.InstrumentMethod.Interfaces.SyntaxNodeModificationEventArgs e)
                {
                    return (null != e && Torrerix.InstrumentMethod.Interfaces.SyntaxNodeProperty.RelativeTime == e.Property);
                }

                private SeparationMethodStage GetSeparationStageFromSyntaxNode(Torrerix.InstrumentMethod.Interfaces.ISyntaxNode node)
                {
                    SeparationMethodStage stage = SeparationMethodStage.Undefined;
                    var stgNode = node as Torrerix.InstrumentMethod.Interfaces.IStageNode;
                    if (stgNode != null)
                    {
                        // The name must match a member exactly, because IsDefined with a string is
                        // case-sensitive and ignores numeric text. Unknown names give Undefined
                        // instead of an exception from Enum.Parse.
                        if (Enum.IsDefined(typeof(SeparationMethodStage), stgNode.Definition.Name))
                        {
                            stage = (SeparationMethodStage)Enum.Parse(typeof(SeparationMethodStage), stgNode.Definition.Name);
                        }
                    }

                    return stage;
                }

                private IStage GetStage(SeparationMethodStage sepStage)
                {
                    try
                    {
                        // Only ArgumentException is treated as "stage absent". Any other exception
                        // reaches the caller.
                        return m_EditMethodInfo.EditMethod.Stages.GetStage(sepStage);
                    }
                    catch (ArgumentException)
                    {
                        return null;
                    }
                }
                #endregion

                /// <summary>
                /// Guarded so the handlers are removed at most once, even under concurrent Dispose
                /// calls.
                /// </summary>
                public void Dispose()
                {
                    lock (this)
                    {
                        if (m_Disposed == false)
                        {
                            if (m_EditMethodInfo.Method != null)
                            {
                                m_EditMethodInfo.Method.SyntaxNodeModified -= OnCoMethodSyntaxNodeModified;
                                m_EditMethodInfo.Method.SyntaxNodeListModified -= OnCoMethodSyntaxNodeListModified;
                            }

                            m_Disposed = true;
                        }
                    }
                }
            }

            #endregion

            #endregion
        }

        #region Helper Classes

        /// <summary>
        /// Device symbols from the DDK side are mapped to host symbols through the symbol factory
        /// before the host is asked.
        /// </summary>
        internal class FluidicsInformationAdapter : AdapterWithSymbolSupport<Torrerix.InstrumentMethod.Interfaces.IFluidicsInformation>, IFluidicsInformation
        {
            public FluidicsInformationAdapter(Torrerix.InstrumentMethod.Interfaces.IFluidicsInformation adaptee, Symbols.Client.Implementation.SymbolFactory symbolFactory)
                : base(adaptee, symbolFactory)
            {
            }

            public bool HasConnection(Symbols.Client.IDevice fromDevice, Symbols.Client.IDevice toDevice)
            {
                var coFromDevice = GetAdapteeSymbol<Common.Symbols.Interfaces.IDevice>(fromDevice);
                var coToDevice = GetAdapteeSymbol<Common.Symbols.Interfaces.IDevice>(toDevice);
                // The host answers for the devices in the order passed, from fromDevice to
                // toDevice.
                return Adaptee.HasConnection(coFromDevice, coToDevice);
            }
        }

        #endregion

        #region Internal Wrapping Helper Classes

        /// <summary>
        /// Class to provide the method runtime editing functionality as defined in SDK 2.0
        /// </summary>
        internal class MethodRuntimeEditor : IMethodRuntimeEditor, IDisposable
        {
            /// <summary>
            /// The host editor's event holds a reference to this wrapper until Dispose removes the
            /// handler.
            /// </summary>
            private Torrerix.InstrumentMethod.Interfaces.IMethodRuntimeEditor m_CoRuntimeEditor;
            private bool m_IsDisposed;

            #region Construction and Destruction

            /// <summary>
            /// Initializes a new instance of the <see cref="MethodRuntimeEditor"/> class.
            /// </summary>
            /// <param name="coRuntimeEditor">The CoRuntimeEditor which handles the events.</param>
            public MethodRuntimeEditor(Torrerix.InstrumentMethod.Interfaces.IMethodRuntimeEditor coRuntimeEditor)
            {
                m_CoRuntimeEditor = coRuntimeEditor;
                // A null coRuntimeEditor throws NullReferenceException here, since the event is
                // subscribed immediately.
                m_CoRuntimeEditor.MinimumRunTimeChanged += OnCoMinimumRunTimeChanged;
            }

            #endregion

            #region Implementation of IMethodRuntimeEditor

            public event EventHandler MinimumRunTimeChanged;

            /// <summary>
            /// Gets the minimum run time for the current method.
            /// <para>This is the minimum require time a method must run due to the current method configuration.</para>
            /// </summary>
            /// <value>The minimum run time of the method.</value>
            /// <remarks>The minium run time is the time value for the method default time.</remarks>
            public MethodTime MinimumRunTime
            {
                // Converted on every read; no value is cached.
                get { return TypeConversionHelper.GetDdkMethodTime(m_CoRuntimeEditor.MinimumRunTime); }
            }

            /// <summary>
            /// Gets or sets the current run time for the method.
            /// </summary>
            /// <value>The current run time of the method.</value>
            /// <remarks>Setting a value less than the <see cref="MinimumRunTime"/> results in no change.</remarks>
            public MethodTime CurrentRunTime
            {
                get
                {
                    return TypeConversionHelper.GetDdkMethodTime(m_CoRuntimeEditor.CurrentRunTime);
                }

                set
                {
                    // Converted and passed straight through. This class does no range checking of
                    // its own.
                    m_CoRuntimeEditor.CurrentRunTime = TypeConversionHelper.GetHostMethodTime(value);
                }
            }

            /// <summary>
            /// Gets or sets a value indicating whether existing time steps may be removed.
            /// </summary>
            public bool AllowRemoveExistingTimeSteps
            {
                get
                {
                    return m_CoRuntimeEditor.AllowRemoveExistingTimeSteps;
                }

                set
                {
                    m_CoRuntimeEditor.AllowRemoveExistingTimeSteps = value;
                }
            }

            private void OnCoMinimumRunTimeChanged(object sender, EventArgs e)
            {
                // Forwarded with this wrapper as sender and empty arguments, so subscribers never
                // see the host sender or its arguments.
                if (MinimumRunTimeChanged != null)
                {
                    // forward the event 
                    MinimumRunTimeChanged(this, EventArgs.Empty);
                }
            }
            #endregion

            #region Implementation of IDisposable

            public void Dispose()
            {
                // Guarded so the host handler is removed only once.
                lock (this)
                {
                    if (!m_IsDisposed)
                    {
                        // Unregister from all CoEvents
                        m_CoRuntimeEditor.MinimumRunTimeChanged -= OnCoMinimumRunTimeChanged;

                        m_IsDisposed = true;
                        GC.SuppressFinalize(this);
                    }
                }
            }

            #endregion
        }

        #endregion
    }

    #endregion Namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.Extensions
}
