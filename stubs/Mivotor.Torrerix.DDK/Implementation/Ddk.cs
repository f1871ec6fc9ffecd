// Stand-in for the Torrerix DDK (V1) and the instrument server's side of it: the driver creates
// its symbols through IDDK; the server (the TorrerixHost "driver" verb, or a test) connects the
// driver, writes properties, runs commands and methods, raises broadcasts and preflight events,
// and reads the audit trail and the data the channels received.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.Implementation
{
    public class AuditEntry
    {
        public AuditEntry(Device device, AuditLevel level, string text)
        {
            Time = DateTime.Now;
            Device = device;
            Level = level;
            Text = text;
        }

        public DateTime Time { get; }
        public Device Device { get; }
        public AuditLevel Level { get; }
        public string Text { get; }

        public override string ToString()
        {
            return "[" + LevelText(Level) + "] " + (Device != null ? Device.Name + ": " : "") + Text;
        }

        /// <summary>The level by its plain names (the enum has several names for one level).</summary>
        public static string LevelText(AuditLevel level)
        {
            KeyValuePair<AuditLevel, string>[] names =
            {
                P(AuditLevel.Debug, nameof(AuditLevel.Debug)), P(AuditLevel.Diagnostic, nameof(AuditLevel.Diagnostic)),
                P(AuditLevel.Status, nameof(AuditLevel.Status)), P(AuditLevel.Normal, nameof(AuditLevel.Normal)),
                P(AuditLevel.Note, nameof(AuditLevel.Note)), P(AuditLevel.Warning, nameof(AuditLevel.Warning)),
                P(AuditLevel.Error, nameof(AuditLevel.Error)), P(AuditLevel.Abort, nameof(AuditLevel.Abort)),
                P(AuditLevel.Serious, nameof(AuditLevel.Serious)), P(AuditLevel.Operational, nameof(AuditLevel.Operational)),
                P(AuditLevel.Analytical, nameof(AuditLevel.Analytical)), P(AuditLevel.Structural, nameof(AuditLevel.Structural)),
                P(AuditLevel.Logical, nameof(AuditLevel.Logical)), P(AuditLevel.Maintenance, nameof(AuditLevel.Maintenance)),
                P(AuditLevel.Convenience, nameof(AuditLevel.Convenience)),
            };
            string text = string.Join(", ", names.Where(n => (level & n.Key) != 0).Select(n => n.Value));
            return text.Length > 0 ? text : level == AuditLevel.None ? nameof(AuditLevel.None) : ((int)level).ToString("X", CultureInfo.InvariantCulture);
        }

        private static KeyValuePair<AuditLevel, string> P(AuditLevel level, string name)
        {
            return new KeyValuePair<AuditLevel, string>(level, name);
        }
    }

    public partial class Ddk : IDDK
    {
        private readonly List<Device> m_devices = new List<Device>();
        private readonly List<AuditEntry> m_audit = new List<AuditEntry>();
        private readonly object m_connectLock = new object();
        private bool m_connected;

        public Ddk(IDriver driver)
        {
            Driver = driver;
        }

        public IDriver Driver { get; }

        public bool IsConnected
        {
            get { lock (m_connectLock) { return m_connected; } }
        }

        /// <summary>Set when the driver asked to be disconnected (IDDK.Disconnect).</summary>
        public bool DisconnectRequested { get; private set; }

        public event Action<AuditEntry> AuditMessageAdded;
        /// <summary>A property got a new value: the property and its old value text.</summary>
        public event Action<PropertyBase, string> PropertyChanged;

        #region IDDK

        public IDevice CreateDevice(string name, string helpText)
        {
            return AddDevice(new Device(this, name, helpText));
        }

        public IChannel CreateChannel(string name, string helpText, ITypeDouble signalType)
        {
            return AddDevice(new Channel(this, name, helpText, (TypeDouble)signalType));
        }

        public IIntType CreateInt(int minimum, int maximum)
        {
            return new TypeInt(minimum, maximum);
        }

        public ITypeDouble CreateDouble(double minimum, double maximum, int precision)
        {
            return new TypeDouble(minimum, maximum, precision);
        }

        public ITypeString CreateString(int maxLength)
        {
            return new TypeString(maxLength);
        }

        public void Disconnect()
        {
            DisconnectRequested = true;
            AddAuditMessage(null, AuditLevel.Warning, "The driver asked to be disconnected.");
            // The server disconnects later, on its own thread: the driver may be asking from one
            // of the threads its Disconnect waits for.
            new Thread(DisconnectDriver) { IsBackground = true, Name = "Ddk.Disconnect" }.Start();
        }

        #endregion IDDK

        #region Server side

        public IList<Device> Devices
        {
            get { lock (m_devices) { return m_devices.ToList(); } }
        }

        public IList<AuditEntry> AuditTrail
        {
            get { lock (m_audit) { return m_audit.ToList(); } }
        }

        public void InitDriver(string configuration)
        {
            Driver.Configuration = configuration;
            // the ports come first: the driver's devices take theirs when Init creates them
            (Driver as IPortProvidingDriver)?.InitPorts(this);
            Driver.Init(this);
        }

        public void ConnectDriver()
        {
            lock (m_connectLock)
            {
                if (!m_connected)
                {
                    DisconnectRequested = false;
                    try
                    {
                        Driver.Connect();
                    }
                    catch (Exception ex)
                    {
                        // the server reports a refused connect in the audit trail; the driver stays disconnected
                        AddAuditMessage(null, AuditLevel.Error, ex.Message);
                        return;
                    }
                    m_connected = true;
                }
            }
        }

        public void DisconnectDriver()
        {
            lock (m_connectLock)
            {
                if (m_connected)
                {
                    m_connected = false;
                    Broadcast(Symbols.Broadcast.CommunicationClosing);
                    Driver.Disconnect();
                }
            }
        }

        public void ExitDriver()
        {
            DisconnectDriver();
            Driver.Exit();
        }

        public Device FindDevice(string name)
        {
            return Devices.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Finds "Device.Property".</summary>
        public PropertyBase FindProperty(string path)
        {
            int dot = path.LastIndexOf('.');
            Device device = dot > 0 ? FindDevice(path.Substring(0, dot)) : null;
            return device?.FindProperty(path.Substring(dot + 1));
        }

        /// <summary>Finds "Device.Command".</summary>
        public Command FindCommand(string path)
        {
            int dot = path.LastIndexOf('.');
            Device device = dot > 0 ? FindDevice(path.Substring(0, dot)) : null;
            return device?.FindCommand(path.Substring(dot + 1));
        }

        /// <summary>
        /// Writes a property as the user or a method does: checks the value, calls the driver's
        /// handler, then syncs. Returns an error text, or null when the value was accepted.
        /// </summary>
        public string WriteProperty(string path, string text)
        {
            return WriteProperties(new[] { path + "=" + text });
        }

        /// <summary>
        /// Writes several "Device.Property=value" assignments as one step: the server runs them as
        /// a manual run (preflight, preflight handed to the run), hands each to the driver, then
        /// one sync follows. Stops at the first error and returns it.
        /// </summary>
        public string WriteProperties(IEnumerable<string> assignments)
        {
            List<string> steps = new List<string>();
            foreach (string assignment in assignments)
            {
                int eq = assignment.IndexOf('=');
                string path = eq > 0 ? assignment.Substring(0, eq).Trim() : assignment.Trim();
                PropertyBase property = FindProperty(path);
                if (property == null || eq < 0)
                {
                    return "no property " + path;
                }
                if (!property.AcceptsWrites)
                {
                    return property.Path + " is read-only";
                }
                steps.Add(path + "=" + assignment.Substring(eq + 1).Trim());
            }
            string error;
            RunContext runContext = PreflightToRun(ManualRunContext(), steps, out error);
            if (runContext == null)
            {
                return error;
            }
            foreach (PropertyAssignmentStep step in runContext.ProgramSteps)
            {
                try
                {
                    ((PropertyBase)step.Property).RaiseSet(step.Arguments);
                }
                catch (Exception ex)
                {
                    return ((PropertyBase)step.Property).Path + ": " + ex.Message;
                }
            }
            Sync();
            return null;
        }

        /// <summary>
        /// Runs a command with "Name=value" arguments as a manual run. Returns an error text, or null.
        /// </summary>
        public string RunCommand(string path, IEnumerable<string> arguments)
        {
            Command command = FindCommand(path);
            if (command == null)
            {
                return "no command " + path;
            }
            string error;
            RunContext runContext = PreflightToRun(ManualRunContext(), new[] { string.Join(" ", new[] { path }.Concat(arguments)) }, out error);
            if (runContext == null)
            {
                return error;
            }
            CommandStep step = (CommandStep)runContext.ProgramSteps[0];
            try
            {
                command.Raise(new CommandEventArgs(command, runContext, step.RetentionTime, step.Values));
            }
            catch (Exception ex)
            {
                return command.Path + ": " + ex.Message;
            }
            Sync();
            return null;
        }

        public void Broadcast(Broadcast broadcast)
        {
            BroadcastEventArgs args = new BroadcastEventArgs(broadcast);
            foreach (Device device in Devices)
            {
                device.RaiseBroadcast(args);
            }
        }

        /// <summary>The sync the server raises after the settings of a step are written.</summary>
        public void Sync()
        {
            RuntimeEventArgs args = new RuntimeEventArgs(new RetentionTime(0));
            foreach (Device device in Devices)
            {
                device.RaiseSync(args);
            }
        }

        /// <summary>
        /// Checks an instrument method given as steps ("Device.Property=value" or
        /// "Device.Command [Name=value …]"): raises the preflight events of each step, then
        /// preflight sync and preflight end on every device. Returns null (with the error) when a
        /// step is not understood. A semantic check is the check of the method itself.
        /// </summary>
        public RunContext Preflight(bool readyCheck, IEnumerable<string> steps, out string error, bool semanticCheck = false)
        {
            RunContext runContext = new RunContext(readyCheck, Devices) { IsSemanticCheck = semanticCheck };
            PrepareRunContext(runContext);
            return Preflight(runContext, steps, out error);
        }

        private RunContext Preflight(RunContext runContext, IEnumerable<string> steps, out string error)
        {
            PreflightEventArgs beginArgs = new PreflightEventArgs(runContext);
            foreach (Device device in Devices)
            {
                device.RaisePreflightBegin(beginArgs);
            }
            foreach (string timedStepText in steps.Select(s => s.Trim()).Where(s => s.Length > 0))
            {
                // "@minutes step" gives the step its time in the method
                RetentionTime time;
                string stepText = StepTime(timedStepText, out time);
                string[] tokens = stepText.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                int eq = tokens[0].IndexOf('=');
                if (eq > 0)
                {
                    PropertyBase property = FindProperty(tokens[0].Substring(0, eq));
                    if (property == null)
                    {
                        error = "no property " + tokens[0].Substring(0, eq);
                        return null;
                    }
                    SetPropertyEventArgs args;
                    IPropertyValue value;
                    if (!property.TryParse(stepText.Substring(stepText.IndexOf('=') + 1), runContext, out args, out value, out error))
                    {
                        error = property.Path + ": " + error;
                        return null;
                    }
                    args.RetentionTime = time;
                    runContext.ProgramSteps.Add(new PropertyAssignmentStep(property, value, args) { RetentionTime = time });
                }
                else
                {
                    Command command = FindCommand(tokens[0]);
                    if (command == null)
                    {
                        error = "no command " + tokens[0];
                        return null;
                    }
                    Dictionary<IParameter, IParameterValue> values;
                    if (!command.TryParseArguments(tokens.Skip(1), out values, out error))
                    {
                        return null;
                    }
                    runContext.ProgramSteps.Add(new CommandStep(command, values) { RetentionTime = time });
                }
            }

            foreach (IProgramStep step in runContext.ProgramSteps)
            {
                PropertyAssignmentStep assignment = step as PropertyAssignmentStep;
                CommandStep commandStep = step as CommandStep;
                // a method's step is checked at its time in the method (direct control has none)
                if (!runContext.IsManual)
                {
                    runContext.ProgramTime = step.RetentionTime;
                }
                if (assignment != null)
                {
                    ((PropertyBase)assignment.Property).RaisePreflightSet(assignment.Arguments);
                }
                else
                {
                    ((Command)commandStep.Command).RaisePreflight(
                        new CommandEventArgs(commandStep.Command, runContext, commandStep.RetentionTime, commandStep.Values));
                }
            }
            // the preflight's end and the run see the method's end: its latest step time (0 without one)
            if (!runContext.IsManual)
            {
                runContext.ProgramTime = new RetentionTime(
                    runContext.ProgramSteps.Select(s => s.RetentionTime.HundredthSeconds).Concat(new[] { 0 }).Max());
            }
            PreflightEventArgs preflightArgs = new PreflightEventArgs(runContext);
            foreach (Device device in Devices)
            {
                device.RaisePreflightLatch(preflightArgs);
            }
            foreach (Device device in Devices)
            {
                device.RaisePreflightSync(preflightArgs);
            }
            foreach (Device device in Devices)
            {
                device.RaisePreflightEnd(preflightArgs);
            }
            error = null;
            return runContext;
        }

        /// <summary>
        /// Runs a method: preflight, hands the preflight to the run, then executes the steps in
        /// order. Outside a sample (SampleRun) the user runs it directly: a manual run. Returns an
        /// error text, or null.
        /// </summary>
        public string Run(IEnumerable<string> steps)
        {
            string error;
            RunContext runContext = SampleRun ? new RunContext(false, Devices) : ManualRunContext();
            PrepareRunContext(runContext);
            runContext = PreflightToRun(runContext, steps, out error);
            if (runContext == null)
            {
                return error;
            }
            // a sample is prepared before its steps run and has started once they ran
            if (SampleRun)
            {
                Broadcast(Symbols.Broadcast.Prepare);
            }
            foreach (IProgramStep step in runContext.ProgramSteps)
            {
                PropertyAssignmentStep assignment = step as PropertyAssignmentStep;
                CommandStep commandStep = step as CommandStep;
                try
                {
                    if (assignment != null)
                    {
                        ((PropertyBase)assignment.Property).RaiseSet(
                            assignment.Arguments);
                    }
                    else
                    {
                        ((Command)commandStep.Command).Raise(
                            new CommandEventArgs(commandStep.Command, runContext, commandStep.RetentionTime, commandStep.Values));
                    }
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
                Sync();
            }
            if (SampleRun)
            {
                Broadcast(Symbols.Broadcast.StartRun);
            }
            return null;
        }

        /// <summary>
        /// Checks steps right before they run and hands the preflight to the run. What the user
        /// writes or commands directly runs so in a manual run context (ManualRunContext).
        /// </summary>
        private RunContext PreflightToRun(RunContext runContext, IEnumerable<string> steps, out string error)
        {
            if (Preflight(runContext, steps, out error) == null)
            {
                return null;
            }
            runContext.IsExecution = true;
            PreflightEventArgs args = new PreflightEventArgs(runContext);
            foreach (Device device in Devices)
            {
                device.RaiseTransferPreflightToRun(args);
            }
            return runContext;
        }

        /// <summary>Raises batch preflight end on every device for the given samples' methods.</summary>
        public void BatchPreflight(IList<IRunContext> runContexts)
        {
            BatchPreflightEventArgs args = new BatchPreflightEventArgs(runContexts);
            foreach (Device device in Devices)
            {
                device.RaiseBatchPreflightBegin(args);
            }
            foreach (Device device in Devices)
            {
                device.RaiseBatchPreflightEnd(args);
            }
        }

        /// <summary>Writes the published symbol table: symbols excluded by the driver are left out.</summary>
        public void WriteSymbolTable(TextWriter writer)
        {
            foreach (Device device in Devices.Where(d => !d.ExcludeFromSymbolTable))
            {
                Channel channel = device as Channel;
                string kind = channel != null
                    ? "Channel " + device.Name + " [" + channel.SignalType.Describe() + ", " + channel.PhysicalQuantity + "]"
                    : "Device " + device.Name;
                writer.WriteLine(kind + (device.Owner != null ? " (in " + device.Owner.Name + ")" : "") + ": " + device.HelpText);
                foreach (PropertyBase property in device.Properties.Where(p => !p.ExcludeFromSymbolTable))
                {
                    writer.WriteLine("  " + property.Name + " : " + property.Type.Describe() + " = " + property.ValueText +
                        (property.AcceptsWrites ? "" : " [read-only]"));
                }
                foreach (Command command in device.Commands.Where(c => !c.ExcludeFromSymbolTable))
                {
                    writer.WriteLine("  " + command.Name + "(" + string.Join(", ", command.Parameters.Select(
                        p => p.Name + " : " + ((DataTypeBase)p.DataType).Describe() + (p.Required ? "" : " [optional]"))) + ")");
                }
            }
        }

        #endregion Server side

        internal void AddAuditMessage(Device device, AuditLevel level, string text)
        {
            AuditEntry entry = new AuditEntry(device, level, text);
            lock (m_audit)
            {
                m_audit.Add(entry);
            }
            AuditMessageAdded?.Invoke(entry);
        }

        internal void OnPropertyChanged(PropertyBase property, string oldText)
        {
            PropertyChanged?.Invoke(property, oldText);
        }

        private T AddDevice<T>(T device) where T : Device
        {
            lock (m_devices)
            {
                if (m_devices.Any(d => string.Equals(d.Name, device.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "a device {0} exists already", device.Name));
                }
                m_devices.Add(device);
            }
            return device;
        }
    }
}
