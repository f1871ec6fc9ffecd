// Stand-in for the DDK V2 command list control: lists the command steps a page's device has in the
// method (of the commands the plug-in offers), adds a chosen command as a step (the plug-in fills its
// parameter defaults) and removes the selected one; the plug-in's parameter check runs on page
// validation, and the steps go when the component is deactivated if the plug-in asks so.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components
{
    public class ApplyParameterDefaultValuesEventArgs : EventArgs
    {
        public ApplyParameterDefaultValuesEventArgs(ICommandStep commandStep)
        {
            CommandStep = commandStep;
        }

        public ICommandStep CommandStep { get; private set; }
    }

    public class ParameterCustomValidationEventArgs : EventArgs
    {
        public ParameterCustomValidationEventArgs(ICommandStep currentStep)
        {
            CurrentStep = currentStep;
        }

        public ICommandStep CurrentStep { get; private set; }
        public bool Failed { get; private set; }
        public string ErrorMessage { get; private set; }

        public void Fail(string errorMessage)
        {
            Failed = true;
            ErrorMessage = errorMessage;
        }
    }

    public class CommandListControl : UserControl, IInitPage
    {
        private readonly List<ICommand> m_Commands = new List<ICommand>();
        private readonly ComboBox m_ComboBoxCommands = new ComboBox { Name = "m_ComboBoxCommands", DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        private readonly ListBox m_ListBoxSteps = new ListBox { Name = "m_ListBoxSteps", Dock = DockStyle.Fill };
        private IPage m_Page;
        private IEditMethod m_EditMethod;

        public CommandListControl()
        {
            Button add = new Button { Name = "m_ButtonAdd", Text = "Add command", Dock = DockStyle.Bottom };
            Button remove = new Button { Name = "m_ButtonRemove", Text = "Remove step", Dock = DockStyle.Bottom };
            add.Click += (s, e) => { if (m_ComboBoxCommands.SelectedItem != null) AddStep((string)m_ComboBoxCommands.SelectedItem); };
            remove.Click += (s, e) =>
            {
                ICommandStep step = m_ListBoxSteps.SelectedIndex < 0 ? null : Steps.ElementAt(m_ListBoxSteps.SelectedIndex);
                if (step != null)
                {
                    step.Remove();
                    ShowSteps();
                }
            };
            Controls.Add(m_ListBoxSteps);
            Controls.Add(m_ComboBoxCommands);
            Controls.Add(add);
            Controls.Add(remove);
        }

        public event EventHandler<ApplyParameterDefaultValuesEventArgs> ApplyParameterDefaultValues;
        public event EventHandler<ParameterCustomValidationEventArgs> OnParameterCustomValidation;

        /// <summary>Removes the listed steps when the page's component is deactivated.</summary>
        public bool RemoveCommandsOnComponentDeactivated { get; set; }

        /// <summary>The stage the command steps go to (at its initial time); a sampler's user program lives in Misc.</summary>
        public SeparationMethodStage Stage { get; set; } = SeparationMethodStage.Misc;

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;
            m_EditMethod = editMethod;
            page.Component.PageEnterEvent += (s, e) => ShowSteps();
            page.Component.PageValidationEvent += (s, e) =>
            {
                foreach (ICommandStep step in Steps.ToArray())
                {
                    ParameterCustomValidationEventArgs args = new ParameterCustomValidationEventArgs(step);
                    OnParameterCustomValidation?.Invoke(this, args);
                    if (args.Failed)
                    {
                        e.Fail(args.ErrorMessage, this);
                        return;
                    }
                }
            };
            page.Component.IsActiveChanged += (s, e) =>
            {
                if (RemoveCommandsOnComponentDeactivated && page.Component.IsActive == false)
                {
                    foreach (ICommandStep step in Steps.ToArray())
                        step.Remove();
                }
            };
        }

        public void AddCommands(IEnumerable<ICommand> commands)
        {
            foreach (ICommand command in commands)
            {
                m_Commands.Add(command);
                m_ComboBoxCommands.Items.Add(command.Name);
            }
            ShowSteps();
        }

        /// <summary>The method's steps of the listed commands, in method order.</summary>
        public IEnumerable<ICommandStep> Steps
        {
            get
            {
                if (m_EditMethod == null)
                    return Enumerable.Empty<ICommandStep>();
                return m_EditMethod.Stages.GetAllTimeSteps().SelectMany(t => t.SymbolSteps).OfType<ICommandStep>()
                    .Where(step => !step.Removed && m_Commands.Contains(step.Symbol));
            }
        }

        /// <summary>Adds a step of the named command with its defaults applied; null if the command is not listed.</summary>
        public ICommandStep AddStep(string commandName)
        {
            ICommand command = m_Commands.FirstOrDefault(c => c.Name == commandName);
            if (command == null)
                return null;
            ICommandStep step = m_EditMethod.CreateStep(command, m_Page.Component) as ICommandStep;
            ApplyParameterDefaultValues?.Invoke(this, new ApplyParameterDefaultValuesEventArgs(step));
            m_EditMethod.Stages.GetStage(Stage, true).TimeSteps.GetOrCreateTimeStep(MethodTime.Initial).SymbolSteps.Add(step);
            ShowSteps();
            return step;
        }

        private void ShowSteps()
        {
            m_ListBoxSteps.Items.Clear();
            foreach (ICommandStep step in Steps)
                m_ListBoxSteps.Items.Add(step.Symbol.Name);
        }
    }
}
