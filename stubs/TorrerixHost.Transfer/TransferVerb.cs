// Stand-in for the Torrerix instrument-method transfer ("TorrerixHost transfer"): loads the target
// instrument's plug-in through 017 (EditorRuntime), reads a method of the source instrument (in the
// text form "edit" prints on Save), then raises the transfer events in the editor's order and prints
// each answer, the mapping, the translations, the messages, the actions and the target method.
//
//   transfer <plug-in assembly> <target symbols.xml> <source symbols.xml> <source method> [--window] [--screenshot file.png]
//
// A transfer page the plug-in gives is initialised and entered; without --window its Next is pressed at
// once, with --window it shows in a window until the user presses Next (--screenshot saves the window
// first and presses Next itself). A hidden page (or one whose control is hidden) is neither shown nor pressed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Common.Symbols.Interfaces;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;

namespace TorrerixHost
{
    public static class TransferVerb
    {
        private const string Usage = "usage: TorrerixHost transfer <plug-in assembly> <target symbols.xml> <source symbols.xml> <source method> [--window] [--screenshot file.png]";

        public static int Run(string[] args)
        {
            bool window = args.Contains("--window");
            int shot = Array.IndexOf(args, "--screenshot");
            string screenshot = shot >= 0 && shot + 1 < args.Length ? args[shot + 1] : null;
            int positional = args.TakeWhile(a => !a.StartsWith("--")).Count();
            if (positional != 4 || (shot >= 0 && screenshot == null))
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            try
            {
                Func<HostMethodTransferPage, string> next = null;
                if (window || screenshot != null)
                    next = page => ShowPage(page, screenshot);
                return Transfer(args[0], args[1], args[2], File.ReadAllText(args[3]), Console.Out, next);
            }
            catch (Exception ex)
            {
                // A missing file and the verb's own refusals (thrown here) are refused with their message.
                Console.Error.WriteLine("transfer: " + (ex is IOException || ex is ArgumentException && ex.TargetSite?.DeclaringType == typeof(TransferVerb) ? ex.Message : ex.ToString()));
                return 1;
            }
        }

        /// <summary>The whole transfer; what it prints goes to the writer. Returns 1 if an action failed.</summary>
        public static int Transfer(string plugInPath, string targetSymbols, string sourceSymbols, string sourceMethod, TextWriter output,
            Func<HostMethodTransferPage, string> showPage = null)
        {
            var target = new XmlDocument();
            target.Load(targetSymbols);
            var source = new XmlDocument();
            source.Load(sourceSymbols);
            var sourceModuleElement = source.DocumentElement.ChildNodes.OfType<XmlElement>().First(e => e.Name == "Device");
            foreach (var device in source.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                if (target.DocumentElement.ChildNodes.OfType<XmlElement>().Any(e => e.GetAttribute("Name") == device.GetAttribute("Name")))
                    throw new ArgumentException("The source device " + device.GetAttribute("Name") + " has the name of a target device.");
                target.DocumentElement.AppendChild(target.ImportNode(device, true));
            }
            HostSymbolTable symbols = HostSymbolTable.Parse(target.OuterXml);
            var session = new EditorSession(new EditorRuntime(), symbols, EditMode.StandardMode, ParseMethod(sourceMethod, symbols));
            Assembly assembly = Assembly.LoadFrom(plugInPath);
            string targetDriverId = target.DocumentElement.ChildNodes.OfType<XmlElement>().First(e => e.Name == "Device").GetAttribute("DriverID");
            Type plugInType = assembly.GetTypes().FirstOrDefault(t => t.IsClass && !t.IsAbstract
                && typeof(Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.IInitEditorPlugIn).IsAssignableFrom(t)
                && t.GetCustomAttributes(typeof(Mivotor.Torrerix.DDK.V2.Driver.DriverIDAttribute), false).Cast<Mivotor.Torrerix.DDK.V2.Driver.DriverIDAttribute>().Any(a => a.DriverID == targetDriverId));
            if (plugInType == null)
                throw new ArgumentException("No editor plug-in of " + plugInPath + " serves the driver " + targetDriverId + ".");
            HostEditorPlugIn plugIn = session.LoadPlugIn(plugInType.FullName + ", " + assembly.Location, targetDriverId);
            string sourceDriverId = sourceModuleElement.GetAttribute("DriverID");
            var transfer = new TransferSession(session, plugIn, symbols.Child(sourceModuleElement.GetAttribute("Name")), sourceDriverId);
            output.WriteLine("Transfer {0} -> {1} ({2})", sourceDriverId, targetDriverId, plugInType.FullName);
            output.WriteLine("Capability: {0}", transfer.QueryCapability());
            foreach (var answer in transfer.QueryTargetDevices())
            {
                output.WriteLine("Target of {0}: {1} ({2}){3}{4}", answer.SourceDevice.Path,
                    string.IsNullOrEmpty(answer.DefaultTargetDevicePath) ? "none" : answer.DefaultTargetDevicePath, answer.MatchLevel,
                    answer.MatchingTargetDevicePaths.Count == 0 ? string.Empty : "; alternatives " + string.Join(", ", answer.MatchingTargetDevicePaths),
                    string.IsNullOrEmpty(answer.IncompatibilityWarning) ? string.Empty : "; warning: " + string.Join(output.NewLine + "    ", answer.IncompatibilityWarning.Split('\n').Select(l => l.Trim())));
            }
            transfer.TranslateSymbols();
            HostMethodTransferPage devicePage = transfer.CreateDevicePage();
            if (devicePage != null)
            {
                bool hidden = !devicePage.Visible || !devicePage.Control.Visible;
                output.WriteLine("Page {0}{1}: {2}", devicePage.Title, hidden ? " (hidden)" : string.Empty, devicePage.Description);
                // A hidden page (or one whose control the plug-in hid) is passed by the wizard: neither shown nor its Next pressed.
                string error = hidden ? null : showPage != null ? showPage(devicePage) : devicePage.Next();
                if (error != null)
                {
                    output.WriteLine("Page refused: {0}", error);
                    return 1;
                }
            }
            transfer.CollectActionsAndMessages();
            foreach (var message in transfer.Messages)
                output.WriteLine("Message {0} {1}: {2}", message.AuditLevel, message.OwnerName, message.Message.Split('\n')[0].Trim());
            // An action with an empty description is one the plug-in keeps from the user (hidden).
            foreach (var action in transfer.Actions.Where(a => !string.IsNullOrEmpty(a.Description)))
                output.WriteLine("Action: {0}", action.Description);
            int failed = 0;
            var results = transfer.Execute();
            // The translations as executed (the plug-ins may drop more symbols once they collected).
            foreach (var translation in transfer.Translations)
                output.WriteLine("Translate {0} -> {1}", translation.Key.Symbol.Path, translation.Value.Length == 0 ? "(dropped)" : translation.Value);
            foreach (var result in results)
            {
                if (result.Value != null)
                {
                    output.WriteLine("Action failed: {0} ({1})", result.Key.Description, result.Value);
                    failed++;
                }
            }
            output.Write(session.PrintMethod());
            return failed == 0 ? 0 : 1;
        }

        /// <summary>The transfer page in a window with its title, description and Next; returns the last refusal or null.</summary>
        private static string ShowPage(HostMethodTransferPage page, string screenshot)
        {
            string error = "The page was closed without Next.";
            using (var form = new System.Windows.Forms.Form { Text = page.Title, Width = Math.Max(520, page.Control.Width + 40), Height = page.Control.Height + 150 })
            {
                var title = new System.Windows.Forms.Label { Text = page.Title, Dock = System.Windows.Forms.DockStyle.Top, Height = 24, Font = new System.Drawing.Font(form.Font, System.Drawing.FontStyle.Bold) };
                var description = new System.Windows.Forms.Label { Text = page.Description, Dock = System.Windows.Forms.DockStyle.Top, Height = 40 };
                var next = new System.Windows.Forms.Button { Text = "Next >", Dock = System.Windows.Forms.DockStyle.Bottom };
                page.Control.Dock = System.Windows.Forms.DockStyle.Fill;
                next.Click += (s, e) =>
                {
                    error = page.Next();
                    // A refusal keeps the window open; the verb prints the last one when it closes.
                    if (error == null)
                        form.Close();
                };
                form.Controls.Add(page.Control);
                form.Controls.Add(description);
                form.Controls.Add(title);
                form.Controls.Add(next);
                if (screenshot != null)
                {
                    var timer = new System.Windows.Forms.Timer { Interval = 500 };
                    timer.Tick += (s, e) =>
                    {
                        timer.Stop();
                        System.Windows.Forms.Application.DoEvents();
                        using (var bitmap = new System.Drawing.Bitmap(form.Width, form.Height))
                        {
                            using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                                graphics.CopyFromScreen(form.Location, System.Drawing.Point.Empty, form.Size);
                            bitmap.Save(screenshot, System.Drawing.Imaging.ImageFormat.Png);
                        }
                        Console.WriteLine("Screenshot saved to {0}.", screenshot);
                        next.PerformClick();
                        form.Close();
                    };
                    timer.Start();
                }
                System.Windows.Forms.Application.Run(form);
            }
            return error;
        }

        /// <summary>
        /// Reads a method in the text form "edit" prints: "Stage Name (...)", then "  Initial" or
        /// "  2.000 min", then "    Path = value [unit]" (a property) or "    Path [parameters]" (a command).
        /// </summary>
        public static HostMethod ParseMethod(string text, HostSymbolTable symbols)
        {
            var method = new HostMethod();
            StageNode stage = null;
            TimeStepNode timeStep = null;
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                Match match;
                if ((match = Regex.Match(line, @"^Stage (\S+)")).Success)
                {
                    stage = (StageNode)method.GetStage(match.Groups[1].Value, true, SyntaxNodeEditContext.None);
                    timeStep = stage.TimeSteps.First();
                }
                else if (stage != null && (match = Regex.Match(line, @"^  (Initial|([-\d.]+) min)\s*$")).Success)
                {
                    MethodTime time = match.Groups[2].Success ? MethodTime.FromMinutes(double.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture)) : stage.Time;
                    timeStep = (TimeStepNode)stage.GetOrCreateTimeStepNode(time, false, SyntaxNodeEditContext.None);
                }
                else if (timeStep != null && (match = Regex.Match(line, @"^    (\S+)(?: = (.*))?$")).Success)
                {
                    ISymbol symbol = symbols.ResolvePath(match.Groups[1].Value, Mivotor.Torrerix.Common.Symbols.Xml.ResolvePathOptions.None)?.ResolvedSymbol;
                    if (symbol == null)
                        throw new ArgumentException("The source symbols have no " + match.Groups[1].Value + ".");
                    var step = method.CreateSymbolStep(symbol);
                    var property = step as PropertyStepNode;
                    if (property != null)
                    {
                        string value = match.Groups[2].Value.Trim();
                        var numeric = ((IProperty)symbol).DataType as ITypeNumeric;
                        if (numeric != null && !string.IsNullOrEmpty(numeric.Unit) && value.EndsWith(" " + numeric.Unit))
                            value = value.Substring(0, value.Length - numeric.Unit.Length - 1);
                        property.ValueExpression.Parse(value, Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.ExpressionParseOptions.Standard);
                    }
                    timeStep.Children.Add(step);
                }
            }
            method.Modified = false;
            return method;
        }
    }
}
