// Stand-in for the editor's instrument-method transfer: a method written for a source instrument is
// taken into the target instrument's editor. The host hands each target plug-in its transfer info
// (through 017), asks it for its capability per source driver, maps every source device to a target
// device, translates every step's symbol (an empty path drops the step), collects the plug-ins'
// actions and messages and executes the actions: its own property-step actions write their value at
// their stage and time, the plug-ins' actions go back through 017.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Common.Symbols.Interfaces;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodTransfer;

namespace Mivotor.Torrerix.InstrumentMethod.Host
{
    public class HostMethodTransferInfo : IMethodTransferInfo
    {
        public event EventHandler<QueryTranslationCapabilitiesEventArgs> OnQueryTranslationCapabilities;
        public event EventHandler<QueryTargetDeviceEventArgs> OnQueryTargetDevice;
        public event EventHandler<TranslateSymbolEventArgs> OnTranslateSymbol;
        public event EventHandler<CreateDevicePageEventArgs> OnCreateDevicePage;
        public event EventHandler<CollectActionsAndMessagesEventArgs> OnCollectActionsAndMessages;
        public event EventHandler<ExecuteActionEventArgs> OnExecuteTransferAction;
        public event EventHandler<QueryResolveDataBlockEventArgs> OnQueryResolveDataBlock;
        public event EventHandler<ResolveDataBlockEventArgs> OnResolveDataBlock;

        internal void Raise<T>(T args) where T : EventArgs
        {
            Delegate handler = args is QueryTranslationCapabilitiesEventArgs ? (Delegate)OnQueryTranslationCapabilities
                : args is QueryTargetDeviceEventArgs ? OnQueryTargetDevice
                : args is TranslateSymbolEventArgs ? OnTranslateSymbol
                : args is CreateDevicePageEventArgs ? OnCreateDevicePage
                : args is CollectActionsAndMessagesEventArgs ? OnCollectActionsAndMessages
                : args is ExecuteActionEventArgs ? OnExecuteTransferAction
                : args is QueryResolveDataBlockEventArgs ? OnQueryResolveDataBlock
                : (Delegate)OnResolveDataBlock;
            if (handler != null)
                handler.DynamicInvoke(this, args);
        }
    }

    public class HostEditorPlugInInfo : IEditorPlugInInfo
    {
        public HostEditorPlugInInfo(string driverId, ISymbol symbol, IEditMethod editMethod, IMethodTransferInfo transferInfo)
        {
            DriverID = driverId;
            Symbol = symbol;
            EditMethod = editMethod;
            MethodTransferInfo = transferInfo;
        }

        public string DriverID { get; private set; }
        public ISymbol Symbol { get; private set; }
        public IEditMethod EditMethod { get; private set; }
        public Interfaces.DataBlocks.IPlugInData PlugInData { get { return null; } }
        public IMethodTransferInfo MethodTransferInfo { get; private set; }
    }

    /// <summary>Source device path to the target device path chosen for it ("" or absent: none).</summary>
    public class HostDeviceNameMapping : Dictionary<string, string>, IDeviceNameMappingAccess
    {
        public string DefaultTargetDevicePath(string sourceDevicePath)
        {
            string target;
            return TryGetValue(sourceDevicePath, out target) ? target : string.Empty;
        }
    }

    /// <summary>The host's own action: a property step with a value at a stage and time of the target method.</summary>
    public class HostPropertyStepAction : IMethodTransferAction
    {
        public HostPropertyStepAction(string stageName, MethodTime? time, IProperty property, string value, string description)
        {
            StageName = stageName;
            Time = time;
            Property = property;
            Value = value;
            Description = description ?? string.Format(CultureInfo.InvariantCulture, value == null ? "Remove {0}{2}." : "Set {0} to {1}{2}.", property.Path, value,
                stageName == null ? string.Empty : " in " + stageName + (time == null || time.Value.IsInitial ? string.Empty : " at " + time.Value + " min"));
        }

        public string StageName { get; private set; }
        public MethodTime? Time { get; private set; }
        public IProperty Property { get; private set; }
        public string Value { get; private set; }
        public string Description { get; private set; }

        /// <summary>
        /// Writes the value: into the step of the property at the stage and time (made if missing); without a
        /// stage into each step the method has of the property (else a new Initial step); null removes them.
        /// </summary>
        public void Execute(HostMethod method)
        {
            if (StageName == null)
            {
                var steps = method.Stages.SelectMany(s => s.TimeSteps).SelectMany(t => t.Children.OfType<PropertyStepNode>()).Where(s => s.Symbol == Property).ToList();
                if (steps.Count > 0)
                {
                    foreach (PropertyStepNode existing in steps)
                    {
                        if (Value == null)
                            existing.Remove();
                        else
                            existing.ValueExpression.Parse(Value, DDK.V2.InstrumentMethodEditor.ExpressionParseOptions.Standard);
                    }
                    return;
                }
            }
            var stage = (StageNode)method.GetStage(StageName ?? "Initial", true, SyntaxNodeEditContext.None);
            MethodTime time = Time ?? MethodTime.Initial;
            var timeStep = (TimeStepNode)stage.GetOrCreateTimeStepNode(time.IsInitial ? stage.Time : time, false, SyntaxNodeEditContext.None);
            var step = timeStep.Children.OfType<PropertyStepNode>().LastOrDefault(s => s.Symbol == Property);
            if (Value == null)
            {
                if (step != null)
                    step.Remove();
                return;
            }
            if (step == null)
            {
                step = (PropertyStepNode)method.CreateSymbolStep(Property);
                timeStep.Children.Add(step);
            }
            step.ValueExpression.Parse(Value, DDK.V2.InstrumentMethodEditor.ExpressionParseOptions.Standard);
        }
    }

    public class HostMethodTransferActionCollection : List<IMethodTransferAction>, IMethodTransferActionCollection
    {
        public void AddPropertyStepAction(INumericProperty property, double? value, string description)
        {
            Add(new HostPropertyStepAction(null, null, property, Format(value), description));
        }

        public void AddPropertyStepAction(string stageName, MethodTime time, INumericProperty property, double? value, string description)
        {
            Add(new HostPropertyStepAction(stageName, time, property, Format(value), description));
        }

        public void AddPropertyStepAction(IStringProperty property, string value, string description)
        {
            Add(new HostPropertyStepAction(null, null, property, value, description));
        }

        public void AddPropertyStepAction(string stageName, MethodTime time, IStringProperty property, string value, string description)
        {
            Add(new HostPropertyStepAction(stageName, time, property, value, description));
        }

        private static string Format(double? value)
        {
            return value == null ? null : value.Value.ToString("R", CultureInfo.InvariantCulture);
        }
    }

    public class HostMethodTransferMessageCollection : List<MethodTransferMessage>, IMethodTransferMessageCollection
    {
        public void AddMessage(string ownerName, DDK.V2.Symbols.AuditLevel auditLevel, string message)
        {
            Add(new MethodTransferMessage(ownerName, auditLevel, message));
        }

        bool IMethodTransferMessageCollection.Remove(MethodTransferMessage message)
        {
            return Remove(message);
        }
    }

    /// <summary>
    /// The editor's transfer wizard page for one source device: the plug-in's control, its title and
    /// description, the actions it stores and the messages it adds; the wizard raises the page events.
    /// </summary>
    public class HostMethodTransferPage : IMethodTransferPage
    {
        private readonly HostDeviceNameMapping m_Mapping;

        public HostMethodTransferPage(string sourceDevicePath, HostDeviceNameMapping mapping, HostMethodTransferActionCollection actions, HostMethodTransferMessageCollection messages)
        {
            SourceDevicePath = sourceDevicePath;
            m_Mapping = mapping;
            StoredActions = actions;
            Messages = messages;
            Visible = true;
        }

        public string Title { get; set; }
        public string Description { get; set; }
        public bool Visible { get; set; }
        public string SourceDevicePath { get; private set; }
        public IMethodTransferActionCollection StoredActions { get; private set; }
        public IMethodTransferMessageCollection Messages { get; private set; }
        public System.Windows.Forms.UserControl Control { get; internal set; }
        public int PageOrder { get; internal set; }
        public event EventHandler PageInitialize;
        public event EventHandler PageEnterEvent;
        public event EventHandler<PageValidationArgs> PageValidationEvent;
        public event EventHandler<PageLeaveArgs> PageLeaveEvent;
        public event EventHandler<System.ComponentModel.HandledEventArgs> ShowHelp;

        public string DefaultTargetDevicePath(string sourceDevicePath)
        {
            return m_Mapping.DefaultTargetDevicePath(sourceDevicePath);
        }

        public void Initialize() { PageInitialize?.Invoke(this, EventArgs.Empty); }
        public void Enter() { PageEnterEvent?.Invoke(this, EventArgs.Empty); }

        /// <summary>The wizard's Next: validation (returns its message if it fails, leaving nothing), then leave.</summary>
        public string Next()
        {
            var args = new PageValidationArgs(DDK.V2.InstrumentMethodEditor.PageEventContext.MovedNext);
            PageValidationEvent?.Invoke(this, args);
            if (args.Failed)
                return args.ErrorMessage ?? "The page holds an invalid value.";
            PageLeaveEvent?.Invoke(this, new PageLeaveArgs(DDK.V2.InstrumentMethodEditor.PageEventContext.MovedNext));
            return null;
        }

        public bool RequestHelp()
        {
            var args = new System.ComponentModel.HandledEventArgs();
            ShowHelp?.Invoke(this, args);
            return args.Handled;
        }
    }

    /// <summary>
    /// One transfer into the plug-in loaded in an editor session whose method is the source method (the
    /// symbol table holds the target's and the source's devices). Each step is done by its own call,
    /// in the order the editor does them.
    /// </summary>
    public class TransferSession
    {
        private readonly EditorSession m_Session;
        private readonly HostEditorPlugIn m_Target;
        private readonly HostMethodTransferInfo m_Info = new HostMethodTransferInfo();

        public TransferSession(EditorSession session, HostEditorPlugIn target, ISymbol sourceModule, string sourceDriverId)
        {
            m_Session = session;
            m_Target = target;
            SourceModule = sourceModule;
            SourceDriverId = sourceDriverId;
            Mapping = new HostDeviceNameMapping();
            Actions = new HostMethodTransferActionCollection();
            Messages = new HostMethodTransferMessageCollection();
            Translations = new List<KeyValuePair<SymbolStepNode, string>>();
            if (target.InitPlugIn.SupportsPlugInInfo)
                target.InitPlugIn.InitializePlugInInfo(new HostEditorPlugInInfo(target.DriverID, target.Symbol, session.EditMethod, m_Info));
        }

        public ISymbol SourceModule { get; private set; }
        public string SourceDriverId { get; private set; }
        public HostDeviceNameMapping Mapping { get; private set; }
        public HostMethodTransferActionCollection Actions { get; private set; }
        public HostMethodTransferMessageCollection Messages { get; private set; }
        /// <summary>Each step of the source method with the path of its target symbol ("" drops it).</summary>
        public List<KeyValuePair<SymbolStepNode, string>> Translations { get; private set; }

        public TranslationCapability QueryCapability()
        {
            var args = new QueryTranslationCapabilitiesEventArgs(SourceDriverId);
            m_Info.Raise(args);
            return args.Result;
        }

        /// <summary>Asks for the target of the source module and of each device below it (parents first).</summary>
        public IList<QueryTargetDeviceEventArgs> QueryTargetDevices()
        {
            var answers = new List<QueryTargetDeviceEventArgs>();
            foreach (ISymbol device in Devices(SourceModule))
            {
                string parentTarget = device == SourceModule || device.Parent == null ? string.Empty : Mapping.DefaultTargetDevicePath(device.Parent.Path);
                var args = new QueryTargetDeviceEventArgs(SourceDriverId, device, parentTarget);
                m_Info.Raise(args);
                // Unanswered, a device goes to the one of its name below its parent's target, if there is one.
                if (string.IsNullOrEmpty(args.DefaultTargetDevicePath) && parentTarget.Length > 0 && Resolve(parentTarget + "." + device.Name) != null)
                    args.DefaultTargetDevicePath = parentTarget + "." + device.Name;
                Mapping[device.Path] = args.DefaultTargetDevicePath ?? string.Empty;
                answers.Add(args);
            }
            return answers;
        }

        private static IEnumerable<ISymbol> Devices(ISymbol device)
        {
            yield return device;
            foreach (ISymbol child in device.Children.Where(c => c is IDevice || ((HostSymbol)c).Kind == SymbolKind.Channel))
                foreach (ISymbol d in Devices(child))
                    yield return d;
        }

        /// <summary>Translates the symbol of each step of the source module: the plug-in's path, else the same path below the mapped device.</summary>
        public void TranslateSymbols()
        {
            Translations.Clear();
            foreach (SymbolStepNode step in m_Session.Method.Stages.SelectMany(s => s.TimeSteps).SelectMany(t => t.Children.OfType<SymbolStepNode>()).ToList())
            {
                ISymbol device = step.Symbol;
                while (device != null && !(device is IDevice && Mapping.ContainsKey(device.Path)))
                    device = device.Parent;
                if (device == null)
                    continue;
                string mappedDevice = Mapping.DefaultTargetDevicePath(device.Path);
                var args = new TranslateSymbolEventArgs(SourceDriverId, step.Symbol, mappedDevice);
                m_Info.Raise(args);
                string target = args.TargetSymbolPath;
                if (target == null)
                    target = mappedDevice.Length == 0 ? string.Empty : mappedDevice + step.Symbol.Path.Substring(device.Path.Length);
                // A path the target instrument does not have drops the step as well.
                if (Resolve(target) == null)
                    target = string.Empty;
                Translations.Add(new KeyValuePair<SymbolStepNode, string>(step, target));
            }
        }

        /// <summary>The step's value in the target property's unit (e.g. psi to bar), else as it stands.</summary>
        private static string ConvertValue(PropertyStepNode step, IProperty target)
        {
            var from = ((IProperty)step.Symbol).DataType as ITypeNumeric;
            var to = target.DataType as ITypeNumeric;
            double? value = step.ValueExpression.ValueAsConstantDouble;
            double converted;
            if (from == null || to == null || value == null || from.Unit == to.Unit
                || !Mivotor.Common.PhysicalUnits.TryConvert(Mivotor.Common.PhysicalUnits.FindForNonLocalizedName(from.Unit), Mivotor.Common.PhysicalUnits.FindForNonLocalizedName(to.Unit), value.Value, out converted))
                return step.ValueExpression.ValueAsConstantString;
            return Math.Round(converted, Math.Max(0, to.Digits)).ToString("R", CultureInfo.InvariantCulture);
        }

        private ISymbol Resolve(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            var result = m_Session.SymbolTable.ResolvePath(path, Mivotor.Torrerix.Common.Symbols.Xml.ResolvePathOptions.None);
            return result == null ? null : result.ResolvedSymbol;
        }

        /// <summary>The plug-in's transfer page for the source module (initialised and entered), or null when it gives none.</summary>
        public HostMethodTransferPage CreateDevicePage()
        {
            var page = new HostMethodTransferPage(SourceModule.Path, Mapping, Actions, Messages);
            var args = new CreateDevicePageEventArgs(SourceDriverId, page);
            m_Info.Raise(args);
            if (args.PageControl == null)
                return null;
            page.Control = args.PageControl;
            page.PageOrder = args.PageOrder;
            page.Initialize();
            page.Enter();
            return page;
        }

        public void CollectActionsAndMessages()
        {
            m_Info.Raise(new CollectActionsAndMessagesEventArgs(SourceDriverId, SourceModule.Path, Mapping, Actions, Messages));
        }

        /// <summary>
        /// Translates the symbols again (the plug-ins may drop more once they collected), turns the source
        /// steps into target steps (dropping the untranslated ones), then executes the actions; returns each
        /// action with the error of a failed one (null when it worked).
        /// </summary>
        public IList<KeyValuePair<IMethodTransferAction, string>> Execute()
        {
            TranslateSymbols();
            foreach (var translation in Translations)
            {
                SymbolStepNode step = translation.Key;
                ISymbol target = Resolve(translation.Value);
                if (target != null && step is PropertyStepNode)
                {
                    var node = (PropertyStepNode)m_Session.Method.CreateSymbolStep(target);
                    node.ValueExpression.Parse(ConvertValue((PropertyStepNode)step, (IProperty)target), DDK.V2.InstrumentMethodEditor.ExpressionParseOptions.Standard);
                    ((SyntaxNode)step.Parent).Children.Insert(node, step);
                }
                else if (target != null && step is CommandStepNode)
                {
                    ((SyntaxNode)step.Parent).Children.Insert(m_Session.Method.CreateSymbolStep(target), step);
                }
                step.Remove();
            }
            var results = new List<KeyValuePair<IMethodTransferAction, string>>();
            // The plug-ins' actions write through the editor, which takes steps only in an open session.
            m_Session.OpenSession();
            IEditorComponent component = m_Target.DeviceModels.Cast<HostDeviceModel>().Select(m => (IEditorComponent)m.Component).FirstOrDefault() ?? m_Session.EditMethod.Root;
            foreach (IMethodTransferAction action in Actions.ToList())
            {
                var hostAction = action as HostPropertyStepAction;
                if (hostAction != null)
                {
                    hostAction.Execute(m_Session.Method);
                    results.Add(new KeyValuePair<IMethodTransferAction, string>(action, null));
                    continue;
                }
                var args = new ExecuteActionEventArgs(action, component);
                m_Info.Raise(args);
                results.Add(new KeyValuePair<IMethodTransferAction, string>(action, args.Failed ? args.Error ?? "failed" : null));
            }
            m_Session.CloseSession();
            return results;
        }
    }
}
