// Stand-in for the editor's channel editors: a channel is activated while the method holds its
// acquisition-on command step; activating it adds the acquisition-on and -off steps (on at the start of
// the run, off at the end of the method's time table, at the earliest at the on time), deactivating it
// removes them; the acquisition times are the times of those steps and move them when set.
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Common.Symbols.Implementation;
using Mivotor.Torrerix.Common.Symbols.Interfaces;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;

namespace Mivotor.Torrerix.InstrumentMethod.Host
{
    public class HostChannelEditor : IChannelEditor
    {
        private readonly HostChannelDescription m_Channel;
        private readonly HostComponent m_Component;
        private bool m_Activated;

        internal HostChannelEditor(HostChannelDescription channel, HostComponent component)
        {
            m_Channel = channel;
            m_Component = component;
            m_Activated = channel.InitialActivated;
            On = new HostAcquisitionStepEditor(this, channel.AcquisitionOnCommand, true);
            Off = new HostAcquisitionStepEditor(this, channel.AcquisitionOffCommand, false);
        }

        internal HostAcquisitionStepEditor On { get; private set; }
        internal HostAcquisitionStepEditor Off { get; private set; }
        internal HostMethod Method { get { return m_Component.EditMethod.HostMethod; } }
        internal HostEditMethod EditMethod { get { return m_Component.EditMethod; } }
        internal MethodTimeRange TimeRange { get { return m_Channel.AcquisitionTimeRange; } }

        public string Name { get { return m_Channel.Name; } }
        public IAcquisitionStepEditor AcquisitionOnEditor { get { return On; } }
        public IAcquisitionStepEditor AcquisitionOffEditor { get { return Off; } }
        public IEditorComponent Component { get { return m_Component; } }
        public event EventHandler ActivatedChanged;
        public event EventHandler ActivatedChanging;

        /// <summary>True while the method holds the acquisition-on step (a channel without commands keeps a flag).</summary>
        public bool Activated
        {
            get { return m_Channel.AcquisitionOnCommand == null ? m_Activated : On.Step != null; }
            set
            {
                if (value == Activated)
                    return;
                ActivatedChanging?.Invoke(this, EventArgs.Empty);
                m_Activated = value;
                if (value)
                {
                    On.Insert();
                    Off.Insert();
                }
                else
                {
                    On.RemoveStep();
                    Off.RemoveStep();
                }
                ActivatedChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>The time of one acquisition command step of a channel.</summary>
    public class HostAcquisitionStepEditor : IAcquisitionStepEditor
    {
        private readonly HostChannelEditor m_Editor;
        private readonly bool m_IsOn;
        private readonly NumericPropertySymbolValue m_Time;
        private bool m_Moving;

        internal HostAcquisitionStepEditor(HostChannelEditor editor, ICommand command, bool isOn)
        {
            m_Editor = editor;
            m_IsOn = isOn;
            Command = command;
            Default = true;
            var range = editor.TimeRange;
            m_Time = new NumericPropertySymbolValue(new NumericType(range.Valid ? range.From.Minutes : 0, range.Valid ? range.To.Minutes : 10000, 3, "min", null), true);
            m_Time.Value = Step == null ? (double?)null : StepTime.Minutes;
            m_Time.ValueChanged += OnTimeChanged;
        }

        public ISymbol Command { get; private set; }
        /// <summary>The step's time in minutes (null while the channel is not activated); setting it moves the step.</summary>
        public INumericSymbolValue AcquisitionTimeValue { get { return m_Time; } }
        /// <summary>True while the time is the default one (not set by the user).</summary>
        public bool Default { get; private set; }
        public event EventHandler<EventArgs> DefaultChanged;

        /// <summary>The command step of the method, if it holds one.</summary>
        internal CommandStepNode Step
        {
            get { return Command == null ? null : MethodQueries.GetSymbolSteps(m_Editor.Method).Select(s => s.Value).OfType<CommandStepNode>().FirstOrDefault(s => s.Symbol == Command); }
        }

        private MethodTime StepTime
        {
            get { return ((ITimeStepNode)Step.Parent).Time; }
        }

        /// <summary>On at the start of the run, off at the end of the time table (never before the on time).</summary>
        private MethodTime DefaultTime
        {
            get
            {
                if (m_IsOn)
                    return MethodTime.FromMinutes(0);
                var range = m_Editor.Method.GetRunTimeInfo().TimeTableRange;
                double end = range.Valid ? range.To.Minutes : 0;
                double on = m_Editor.On.m_Time.Value ?? 0;
                return MethodTime.FromMinutes(Math.Max(end, on));
            }
        }

        public void SetDefault()
        {
            Default = true;
            DefaultChanged?.Invoke(this, EventArgs.Empty);
            if (Step != null)
                MoveTo(DefaultTime);
        }

        internal void Insert()
        {
            if (Command == null || Step != null)
                return;
            MethodTime time = Default || !m_Time.Value.HasValue ? DefaultTime : MethodTime.FromMinutes(m_Time.Value.Value);
            var node = (CommandStepNode)m_Editor.Method.CreateSymbolStep(Command);
            TimeStepAt(time).Children.Add(node);
            ShowTime(time.Minutes);
        }

        internal void RemoveStep()
        {
            var step = Step;
            if (step != null)
                step.Remove();
            ShowTime(null);
        }

        private void MoveTo(MethodTime time)
        {
            var step = Step;
            if (step == null)
                return;
            TimeStepAt(time).Children.Add(step);
            ShowTime(time.Minutes);
        }

        private TimeStepNode TimeStepAt(MethodTime time)
        {
            return (TimeStepNode)m_Editor.EditMethod.GetOrCreateTimeStepNode(null, null, null, null, time);
        }

        private void ShowTime(double? minutes)
        {
            m_Moving = true;
            try
            {
                m_Time.Value = minutes;
            }
            finally
            {
                m_Moving = false;
            }
        }

        private void OnTimeChanged(object sender, EventArgs e)
        {
            if (m_Moving)
                return;
            // A time set by the user: no longer the default; an activated channel's step moves there.
            if (Default)
            {
                Default = false;
                DefaultChanged?.Invoke(this, EventArgs.Empty);
            }
            if (m_Time.Value.HasValue)
                MoveTo(MethodTime.FromMinutes(m_Time.Value.Value));
        }
    }
}
