// Stand-in for the sampler SDK's task scheduler and the script engine of the TriPlus II: scheduled
// tasks run a method script on their vials against the simulated sampler, inject, read barcodes and
// react to errors with the task's error-reaction mode.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Ctc.Palplus.Integration.Driver.DataExchange;
using Ctc.Palplus.Integration.Driver.Modules;
using Ctc.Palplus.Integration.Driver.Scheduled;

namespace Ctc.Palplus.Integration.Driver.Scheduled
{
    /// <summary>
    /// What the sampler does when a sample fails.
    /// </summary>
    public enum ErrorReactionMode
    {
        /// <summary>The failed sample is skipped and the task goes on.</summary>
        None = 0,
        /// <summary>The task pauses after the failed sample until it is resumed.</summary>
        PauseOnError = 1,
        /// <summary>The task is aborted.</summary>
        AbortOnError = 2
    }

    public enum TaskState
    {
        Idle,
        Running,
        Paused,
        Finished,
        Aborted
    }

    /// <summary>
    /// One vial of a task with its parameters, run Repetition times.
    /// </summary>
    public class TaskSample
    {
        public TaskSample(string location, ParameterCollection parameters, int repetition)
        {
            Location = location;
            Parameters = parameters ?? new ParameterCollection();
            Repetition = repetition < 1 ? 1 : repetition;
        }

        public string Location { get; private set; }
        public ParameterCollection Parameters { get; private set; }
        public int Repetition { get; private set; }
        /// <summary>Runs done (failed ones included).</summary>
        public int Done { get; set; }
        public int Injections { get; set; }
        public string Barcode { get; set; }
        /// <summary>Error of the last run of this sample, empty if it went well.</summary>
        public string Error { get; set; }
    }

    /// <summary>
    /// A method script run over a list of samples.
    /// </summary>
    public class ScheduledTask
    {
        public ScheduledTask(string name, string script, ErrorReactionMode errorReactionMode)
        {
            Name = name;
            Script = script ?? "";
            ErrorReactionMode = errorReactionMode;
            Samples = new List<TaskSample>();
            Errors = new List<string>();
            State = TaskState.Idle;
        }

        public string Name { get; private set; }
        public string Script { get; private set; }
        public ErrorReactionMode ErrorReactionMode { get; private set; }
        public List<TaskSample> Samples { get; private set; }
        public List<string> Errors { get; private set; }
        public TaskState State { get; set; }

        public TaskSample NextSample
        {
            get { return Samples.FirstOrDefault(sample => sample.Done < sample.Repetition); }
        }
    }
}

namespace Ctc.Palplus.Integration.Driver.Controls
{
    public class SampleEventArgs : EventArgs
    {
        public SampleEventArgs(ScheduledTask task, TaskSample sample)
        {
            Task = task;
            Sample = sample;
        }

        public ScheduledTask Task { get; private set; }
        public TaskSample Sample { get; private set; }
    }

    /// <summary>
    /// Runs scheduled tasks on the sampler. Script lines (one command each, '#' starts a comment):
    /// Option &lt;name&gt;, Aspirate &lt;µL&gt;, Incubate &lt;s&gt;, Inject, ReadBarcode, Wash &lt;n&gt;.
    /// An argument is a number or the name of a parameter (mL values are taken as 1000 µL).
    /// </summary>
    public class SchedulerControl
    {
        private static readonly string[] s_commands = { "option", "aspirate", "incubate", "inject", "readbarcode", "wash" };

        private readonly PalSystem m_pal;

        public SchedulerControl(PalSystem pal)
        {
            m_pal = pal;
        }

        /// <summary>Raised when a sample is injected into the GC.</summary>
        public event EventHandler<SampleEventArgs> SampleInjected;

        /// <summary>Raised after each run of a sample, with its Error set when it failed.</summary>
        public event EventHandler<SampleEventArgs> SampleDone;

        public ScheduledTask CurrentTask { get; private set; }

        /// <summary>
        /// Total time the sampler spent incubating, in seconds of simulated time.
        /// </summary>
        public double IncubationSeconds { get; private set; }

        /// <summary>
        /// Checks a script without moving anything: commands, arguments, parameters and the volume the
        /// syringe can hold. Returns the first error, or an empty string.
        /// </summary>
        public string ValidateScript(string script, ParameterCollection parameters)
        {
            if (string.IsNullOrEmpty(script) || !Lines(script).Any())
            {
                return "The script is empty";
            }
            foreach (string[] line in Lines(script))
            {
                string command = line[0].ToLowerInvariant();
                if (!s_commands.Contains(command))
                {
                    return string.Format("Unknown script command '{0}'", line[0]);
                }
                if ((command == "aspirate" || command == "incubate" || command == "wash" || command == "option") && line.Length < 2)
                {
                    return string.Format("'{0}' needs an argument", line[0]);
                }
                if (command == "option")
                {
                    continue;
                }
                if (line.Length > 1)
                {
                    string error;
                    double value = Resolve(line[1], parameters, out error);
                    if (error != null)
                    {
                        return error;
                    }
                    if (command == "aspirate" && value > SyringeVolume)
                    {
                        return string.Format(CultureInfo.InvariantCulture, "Volume {0} uL exceeds the {1} uL syringe", value, SyringeVolume);
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Makes the task the current one and runs its next pending sample once.
        /// Returns the sample run, or null when the task has nothing left or is paused or aborted.
        /// </summary>
        public TaskSample RunNext(ScheduledTask task)
        {
            CurrentTask = task;
            if (task.State == TaskState.Paused || task.State == TaskState.Aborted || task.State == TaskState.Finished)
            {
                return null;
            }
            TaskSample sample = task.NextSample;
            if (sample == null)
            {
                task.State = TaskState.Finished;
                return null;
            }
            task.State = TaskState.Running;
            sample.Error = RunScript(task, sample);
            sample.Done++;
            if (!string.IsNullOrEmpty(sample.Error))
            {
                task.Errors.Add(sample.Location + ": " + sample.Error);
                if (task.ErrorReactionMode == ErrorReactionMode.PauseOnError)
                {
                    task.State = TaskState.Paused;
                }
                else if (task.ErrorReactionMode == ErrorReactionMode.AbortOnError)
                {
                    task.State = TaskState.Aborted;
                }
                else
                {
                    sample.Done = sample.Repetition;
                }
            }
            if (task.State == TaskState.Running && task.NextSample == null)
            {
                task.State = TaskState.Finished;
            }
            if (SampleDone != null)
            {
                SampleDone(this, new SampleEventArgs(task, sample));
            }
            return sample;
        }

        /// <summary>
        /// Runs every pending sample of the task until it finishes, pauses or aborts.
        /// </summary>
        public void Run(ScheduledTask task)
        {
            while (RunNext(task) != null)
            {
            }
        }

        /// <summary>
        /// A paused task goes on with its next sample at the next run.
        /// </summary>
        public void Resume()
        {
            if (CurrentTask != null && CurrentTask.State == TaskState.Paused)
            {
                CurrentTask.State = CurrentTask.NextSample == null ? TaskState.Finished : TaskState.Running;
            }
        }

        public void Abort()
        {
            if (CurrentTask != null && CurrentTask.State != TaskState.Finished)
            {
                CurrentTask.State = TaskState.Aborted;
            }
            CurrentTask = null;
        }

        private double SyringeVolume
        {
            get
            {
                IModule syringe = m_pal.FindModuleByType("SampleSyringe");
                return syringe == null || syringe["Volume"] == null ? 0 : Convert.ToDouble(syringe["Volume"], CultureInfo.InvariantCulture);
            }
        }

        private string RunScript(ScheduledTask task, TaskSample sample)
        {
            if (!m_pal.Responding)
            {
                return "The sampler does not answer";
            }
            SamplePosition position = m_pal.FindPosition(sample.Location) as SamplePosition;
            if (position == null)
            {
                return "No vial position " + sample.Location;
            }
            double inSyringe = 0;
            foreach (string[] line in Lines(task.Script))
            {
                string command = line[0].ToLowerInvariant();
                string error = null;
                double value = line.Length > 1 && command != "option" ? Resolve(line[1], sample.Parameters, out error) : 0;
                if (error != null)
                {
                    return error;
                }
                switch (command)
                {
                    case "option":
                        break;
                    case "aspirate":
                        if (!position.HasVial)
                        {
                            return "No vial at " + position.Location;
                        }
                        if (value > SyringeVolume)
                        {
                            return string.Format(CultureInfo.InvariantCulture, "Volume {0} uL exceeds the {1} uL syringe", value, SyringeVolume);
                        }
                        if (position.Volume < value)
                        {
                            return string.Format(CultureInfo.InvariantCulture, "The vial at {0} holds {1} uL, {2} uL needed", position.Location, position.Volume, value);
                        }
                        position.Volume -= value;
                        inSyringe = value;
                        break;
                    case "incubate":
                        IncubationSeconds += value;
                        break;
                    case "inject":
                        if (inSyringe <= 0)
                        {
                            return "Nothing aspirated to inject";
                        }
                        IModule injector = m_pal.FindModuleByType("Injector");
                        injector["Injections"] = (injector["Injections"] == null ? 0 : (int)injector["Injections"]) + 1;
                        inSyringe = 0;
                        sample.Injections++;
                        if (SampleInjected != null)
                        {
                            SampleInjected(this, new SampleEventArgs(task, sample));
                        }
                        break;
                    case "readbarcode":
                        try
                        {
                            sample.Barcode = m_pal.ReadBarcode(position);
                        }
                        catch (PalException exception)
                        {
                            return exception.Message;
                        }
                        break;
                    case "wash":
                        IModule wash = m_pal.FindModuleByType("WashStation");
                        wash["Washes"] = (wash["Washes"] == null ? 0 : (int)wash["Washes"]) + (int)value;
                        break;
                    default:
                        return string.Format("Unknown script command '{0}'", line[0]);
                }
            }
            return "";
        }

        private static IEnumerable<string[]> Lines(string script)
        {
            foreach (string raw in (script ?? "").Split('\n'))
            {
                string line = raw.Split('#')[0].Trim();
                if (line.Length > 0)
                {
                    yield return line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
        }

        private static double Resolve(string argument, ParameterCollection parameters, out string error)
        {
            error = null;
            double value;
            if (double.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            Parameter parameter = parameters == null ? null : parameters[argument];
            if (parameter == null || parameter.Value == null)
            {
                error = string.Format("Parameter '{0}' is not set", argument);
                return 0;
            }
            try
            {
                value = Convert.ToDouble(parameter.Value, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                error = string.Format("Parameter '{0}' is not a number", argument);
                return 0;
            }
            return parameter.Unit == "mL" ? value * 1000 : value;
        }
    }
}
