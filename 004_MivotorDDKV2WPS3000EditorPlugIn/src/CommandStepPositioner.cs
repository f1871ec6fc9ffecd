using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;

namespace Mivotor.DDK.V2.WPS3000.EditorPlugIn
{
  /// <summary>
  /// A helper component to position the loader valve switching commands during a separation method.
  /// </summary>
  public class CommandStepPositioner : ISupportEditorComponent
  {
    private ICommand m_Command;
    private ICommandStep m_ScannedCommandStep;
    private ITimeStep m_ScannedTimeStep;
    private IEditorComponent m_Component;

    private MethodTime? m_Time;
    private SeparationMethodStage m_DefaultStage;
    private bool m_ScannedPositionIsDefault;
    private bool m_IsDefault;
    private bool m_SetToDefaultPositionInWizard;

    /// <summary>
    /// Creates a new instance of the CommandStepPositioner class.
    /// </summary>
    /// <param name="parentComponent">The editor component of the object that owns the command. The editor component
    ///   must be on the same page as this injector positioner component. Because of this value, no special
    ///   enabling/disabling of the positioner component is necessary. This is done in one place only.</param>
    /// <param name="command">The command to be positioned.</param>
    /// <remarks>This component is only user adjustable in the method wizards.</remarks>
    public CommandStepPositioner(IEditorComponent parentComponent, ICommand command)
    {
      // Both constructors reject null arguments before Init, so Init can assume a non-null parent
      // and command.
      if (parentComponent == null)
        throw new ArgumentNullException("parentComponent");
      if (command == null)
        throw new ArgumentNullException("command");
      Init(parentComponent, command);
    }

    /// <summary>
    /// Creates a new instance of the CommandStepPositioner class.
    /// </summary>
    /// <param name="parentComponent">The editor component of the object that owns the command. The editor component
    ///   must be on the same page as this injector positioner component. Because of this value, no special
    ///   enabling/disabling of the positioner component is necessary. This is done in one place only.</param>
    /// <param name="symbolName">The name of the command in the device model.</param>
    /// <remarks>This component is only user adjustable in the method wizards.</remarks>
    public CommandStepPositioner(IEditorComponent parentComponent, string symbolName)
    {
      if (parentComponent == null)
        throw new ArgumentNullException("parentComponent");
      if (string.IsNullOrEmpty(symbolName))
        throw new ArgumentException("Must not be null or empty", "symbolName");

      // A child that exists but is not a command is reported the same as a missing one.
      ICommand command = parentComponent.Symbol.Child(symbolName) as ICommand;
      if (command == null)
        throw new ArgumentException("Symbol not found", "symbolName");

      Init(parentComponent, command);
    }

    /// <summary>
    /// Init all fields at construction.
    /// </summary>
    /// <param name="parentComponent">The editor component of the object that owns the command.</param>
    /// <param name="command">The command to be positioned.</param>
    private void Init(IEditorComponent parentComponent, ICommand command)
    {
      m_Command = command;
      // The created component becomes a child of the parent so that it lives on the parent's page.
      // Its page enter and leave events drive reading from and writing to the method.
      m_Component = parentComponent.CreateComponent(command);
      parentComponent.Children.Add(m_Component);
      m_Component.PageEnterEvent += m_Component_PageEnterEvent;
      m_Component.PageLeaveEvent += m_Component_PageLeaveEvent;
    }

    /// <summary>
    /// Gets or sets the time in the method when the command should be executed. Set to null (empty 
    /// field in the UI control) to ignore/remove the command.
    /// </summary>
    public MethodTime? Time
    {
      get { return m_Time; }
      set { m_Time = value; }
    }

    /// <summary>
    /// Gets or sets the command time in minutes. Null if no command time has been selected.
    /// </summary>
    public double? TimeInMinutes
    {
      get { return (m_Time == null) ? (double?)null : m_Time.Value.Minutes; }
      set
      {
        m_Time = (value.HasValue) ? MethodTime.FromMinutes(value.Value) : (MethodTime?)null;
      }
    }

    /// <summary>
    /// Gets or sets the default position flag. Used in case the command should always be executed at the beginning
    /// of a method. Set DefaultStage to configure where the default time step is.
    /// </summary>
    public bool IsDefault
    {
      get { return m_IsDefault; }
      set { m_IsDefault = value; }
    }

    /// <summary>
    /// The stage in the method when the command should be executed in case IsDefault is true.
    /// </summary>
    public SeparationMethodStage DefaultStage
    {
      get { return m_DefaultStage; }
      set { m_DefaultStage = value; }
    }


    /// <summary>
    /// This member applies solely to method wizards. If true, and IsDefault is true, the command
    /// will be inserted at the default position in the grid view; otherwise it will be inserted at the first 
    /// timed position (if any).
    /// </summary>
    public bool SetToDefaultPositionInWizard
    {
      get { return m_SetToDefaultPositionInWizard; }
      set { m_SetToDefaultPositionInWizard = value; }
    }


    /// <summary>
    /// Fired whenever the command position in the method changes.
    /// </summary>
    public event EventHandler CommandChanged;

    /// <summary>
    /// Handles the event called when the component is about to enter a page.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">the parameters</param>
    private void m_Component_PageEnterEvent(object sender, PageEnterArgs e)
    {
      // Rescanning overwrites Time and IsDefault with what the method contains, so values set
      // through the properties before page entry do not survive it.
      ScanTimetabledCommand();
    }

    /// <summary>
    /// Handles the event called when the component is about to leave a page.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">the parameters</param>
    private void m_Component_PageLeaveEvent(object sender, PageLeaveArgs e)
    {
      // Null IsActive means no decision and falls through. False means the field was emptied: the
      // existing step is removed, nothing is added and CommandChanged is not raised.
      if (m_Component.IsActive != null)
      {
        if (m_Component.IsActive == false)
        {
          // If leaving page means that field was emptied, clean up an existing step for this command.
          if (m_ScannedCommandStep != null)
            m_ScannedCommandStep.Remove();
          return;
        }
      }

      // An unchanged position leaves the method untouched and raises no event.
      if (!StepChanged())
        return;

      // Remove multiple command positions
      if (m_ScannedCommandStep != null)
        m_ScannedCommandStep.Remove();

      // The old step is removed before the new one is added, so the method holds at most one step
      // of this command. If neither branch applies (not default, no time), the step is only
      // removed.
      if (IsDefault) // Default position
      {
        // create: true makes the stage exist. A default stage has a single time step at index 0.
        IStage stage = m_Component.EditMethod.Stages.GetStage(m_DefaultStage, create: true);
        ICommandStep cmdStep = m_Component.CreateStep(m_Command) as ICommandStep;
        stage.TimeSteps[0].SymbolSteps.Add(cmdStep);
      }
      else if (m_Time != null) // Timed position
      {
        // An existing time step at the same time is reused, so the command joins the steps already
        // there.
        ITimeStep timeStep = m_Component.EditMethod.GetOrCreateTimeStep((MethodTime)m_Time);
        ICommandStep cmdStep = m_Component.CreateStep(m_Command) as ICommandStep;
        timeStep.SymbolSteps.Add(cmdStep);
      }

      // Trigger the valve switch event
      if (CommandChanged != null)
        CommandChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Returns true if the step has changed.
    /// </summary>
    /// <returns>true if the switch position has changed</returns>
    private bool StepChanged()
    {
      // No scanned step: changed if a time or the default flag is now set. Scanned at default:
      // changed only if no longer default. Scanned timed: changed if now default or cleared,
      // otherwise compare times, e.g. scanned 2.0 min with Time 2.0 min gives false.
      if (m_ScannedCommandStep == null)
        return m_Time != null || m_IsDefault;
      if (m_ScannedPositionIsDefault)
        return !m_IsDefault;
      // Last case: the current position is timed:
      if (m_IsDefault || m_Time == null)
        return true;
      // m_ScannedTimeStep is set together with m_ScannedCommandStep, so it is non-null here.
      return m_ScannedTimeStep.Time != (MethodTime)m_Time;
    }

    /// <summary>
    /// Scans the edit method for an existing step of the command.
    /// </summary>
    private void ScanTimetabledCommand()
    {
      m_ScannedCommandStep = null;
      m_ScannedTimeStep = null;

      // Fill the control with the values according to the edit method, i.e. check what is in the method file.
      m_Time = null;
      // Start value only; a step found below overrides it. The scan stops at the first match in
      // stage enumeration order.
      m_IsDefault = m_Component.EditMethod.Mode == EditMode.Wizard && m_SetToDefaultPositionInWizard;  // m_IsDefault will be false for timetable methods.

      m_ScannedPositionIsDefault = false;
      foreach (IStage stage in m_Component.EditMethod.Stages)
      {
        // Stages are matched by name against the enum's ToString text.
        if (stage.Name == m_DefaultStage.ToString())
        {
          ISymbolStep step = stage.TimeSteps[0].SymbolSteps.FirstOrDefault(
                               (ISymbolStep step1) => step1.Symbol == m_Command);
          if (step == null)
            continue;
          m_ScannedCommandStep = step as ICommandStep;
          m_ScannedPositionIsDefault = true;
          m_IsDefault = true;
          m_ScannedTimeStep = stage.TimeSteps[0]; // 0 is the only allowed index in default step
          // Time/TimeInMinutes stay empty for a default step, so clearing the flag only removes it.
          m_Time = null;
          return;
        }
        if (stage.Name == SeparationMethodStage.Timetable.ToString())
        {
          foreach (ITimeStep timeStep in stage.TimeSteps)
          {
            ISymbolStep step = timeStep.SymbolSteps.FirstOrDefault(
                                 (ISymbolStep step1) => step1.Symbol == m_Command);
            if (step != null)
            {
              m_ScannedCommandStep = step as ICommandStep;
              m_ScannedTimeStep = timeStep;
              m_Time = timeStep.Time;
              return;
            }
          }
        }
      }
    }

    #region ISupportEditorComponent Members

    /// <summary>
    /// Represents the editor component as an Editor Component
    /// </summary>
    public IEditorComponent EditorComponent
    {
      get { return m_Component; }
    }

    #endregion
  }
}
