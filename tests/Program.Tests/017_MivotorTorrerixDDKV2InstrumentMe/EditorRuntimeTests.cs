using System;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Program.Tests.F003;
using Xunit;
using Host = Mivotor.Torrerix.InstrumentMethod.Interfaces;

namespace Program.Tests.F017
{
    /// <summary>017's jobs as the ASI-100 plug-in (003) reaches them in the editor stand-in.</summary>
    public class EditorRuntimeTests
    {
        private static IEditorComponent Component(AsiEditor editor)
        {
            return editor.Control<PropertyStepTextBox>("m_TextBoxSyringeDelay").Controller.Component;
        }

        [Fact]
        public void LoadPlugInWrapsOnlyEditorPlugIns()
        {
            var runtime = new EditorRuntime();
            new EditorSession(runtime, HostSymbolTable.Parse(AsiEditor.Symbols), Host.EditMode.StandardMode);
            Assert.Null(runtime.LoadPlugIn(typeof(object).AssemblyQualifiedName));
            Assert.Null(runtime.LoadPlugIn("No.Such.PlugIn, NoSuchAssembly"));
            Assert.IsAssignableFrom<Host.IInitEditorPlugIn>(runtime.LoadPlugIn(typeof(Mivotor.DDK.V2.ASI100.EditorPlugIn.PlugIn).AssemblyQualifiedName));
        }

        [Fact]
        public void PageHelpTopicOfThePlugInReachesTheHost()
        {
            using (var editor = new AsiEditor().Open())
                Assert.Equal(Mivotor.Torrerix.Help.HelpTopicId.Dx_InstMethodEditor_ASI100Options, editor.Page.RequestHelp());
        }

        [Fact]
        public void EditMethodCreatesFindsAndRemovesStepsInTheHostMethod()
        {
            using (var editor = new AsiEditor().Open())
            {
                IEditorComponent component = Component(editor);
                IEditMethod method = component.EditMethod;
                int modifiedChanges = 0;
                method.ModifiedChanged += (s, e) => modifiedChanges++;
                ITimeStep timeStep = method.Stages.GetStage(SeparationMethodStage.Separation).TimeSteps[0];

                ISymbolStep inject = method.CreateStep(component.Symbol.Child("Inject"), component);
                timeStep.SymbolSteps.Add(inject);
                Assert.Equal(new[] { "Sampler.Inject" }, editor.Steps("Separation"));
                Assert.Same(timeStep, inject.TimeStep);
                Assert.True(method.Modified);
                Assert.Equal(1, modifiedChanges);

                // A step the host adds shows up in the plug-in's view of the time step, in host order.
                var hostTimeStep = editor.Session.Method.Stages.Single(s => s.Definition.Name == "Separation").TimeSteps.First();
                var hostStep = (Host.IPropertyStepNode)editor.Session.Method.CreateSymbolStep(editor.Session.SymbolTable.ResolvePath("Sampler.DrawSpeed", 0).ResolvedSymbol);
                hostStep.ValueExpression.ValueAsConstantDouble = 5;
                hostTimeStep.Children.Insert(hostStep, hostTimeStep.Children[0]);
                Assert.Equal(new[] { "DrawSpeed", "Inject" }, timeStep.SymbolSteps.Select(s => s.Symbol.Name).ToArray());
                Assert.Equal(5.0, ((IPropertyStep)timeStep.SymbolSteps[0]).ValueExpression.ValueAsConstantDouble);

                inject.Remove();
                Assert.Equal(new[] { "Sampler.DrawSpeed = 5.0 µl/s" }, editor.Steps("Separation"));
                Assert.Equal(1, timeStep.SymbolSteps.Count);

                editor.Session.CloseSession();
                Assert.Throws<InvalidOperationException>(() => timeStep.SymbolSteps.Add(method.CreateStep(component.Symbol.Child("Inject"), component)));
            }
        }

        [Fact]
        public void StagesAreCreatedOnDemandInSequenceOrder()
        {
            using (var editor = new AsiEditor().Open())
            {
                IStageCollection stages = Component(editor).EditMethod.Stages;
                Assert.Null(stages.GetStage(SeparationMethodStage.Cleanup, false));
                IStage equilibration = stages.GetStage(SeparationMethodStage.Equilibration, true);
                Assert.Equal(1, equilibration.TimeSteps.Count);
                Assert.Equal(new[] { "Initial", "Equilibration", "Separation" }, stages.Select(s => s.Name).ToArray());
                Assert.Equal(new[] { "Initial", "Equilibration", "Separation" }, editor.Session.Method.Stages.Select(s => s.Definition.Name).ToArray());
                Assert.True(stages.RemoveStage(SeparationMethodStage.Equilibration));
                Assert.Equal(new[] { "Initial", "Separation" }, stages.Select(s => s.Name).ToArray());
            }
        }

        [Fact]
        public void NextTimeStepSkipsAStageWithoutTimeSteps()
        {
            using (var editor = new AsiEditor().Open())
            {
                IStageCollection stages = Component(editor).EditMethod.Stages;
                stages.GetStage(SeparationMethodStage.Equilibration, true);
                editor.Session.Method.Stages.Single(s => s.Definition.Name == "Equilibration").TimeSteps.Single().Remove();
                ITimeStep initial = stages.GetStage(SeparationMethodStage.Initial).TimeSteps.Last();
                Assert.Same(stages.GetStage(SeparationMethodStage.Separation).TimeSteps[0], stages.NextTimeStep(initial));
            }
        }

        [Fact]
        public void ValidationMessagesOfPlugInsReachTheHostAndCanForbidSaving()
        {
            using (var editor = new AsiEditor().Open())
            {
                IEditMethod method = Component(editor).EditMethod;
                int saving = 0;
                method.MethodSavingEvent += (s, e) => saving++;
                method.SetModified();
                EventHandler<MethodValidationArgs> fail = (s, e) =>
                {
                    e.Messages.Add(new MethodValidationMessage("No vial", "Sampler", MessageSeverity.Error, null));
                    e.AllowSavingMethodWithErrors = false;
                };
                method.MethodValidationEvent += fail;
                var message = editor.Session.Save().Messages.Single();
                Assert.Equal(Host.Severity.Error, message.Severity);
                Assert.Equal("No vial", message.Message);
                Assert.True(editor.Session.Method.Modified);
                Assert.Equal(0, saving);

                method.MethodValidationEvent -= fail;
                Assert.Empty(editor.Session.Save().Messages);
                Assert.False(editor.Session.Method.Modified);
                Assert.Equal(1, saving);
            }
        }

        [Fact]
        public void InjectorSubsystemFollowsTheHostSelection()
        {
            using (var editor = new AsiEditor().Open())
            {
                var injectors = (IInjectorDeviceCollectionExtensions)Component(editor).SystemComponent.InjectorSubsystem.InjectorDevices;
                Assert.Null(injectors.SelectedInjector);
                editor.Session.System.Injectors.Injectors.Select(0, DeviceSelectionChangeContext.UserSelection);
                Assert.Equal("Sampler", injectors.SelectedInjector.Symbol.Name);
                Assert.True(injectors.SelectedInjector.Selected);
                injectors.SetSelectedInjector(null);
                Assert.Equal(-1, editor.Session.System.Injectors.Injectors.SelectedInjectorIndex);
                Assert.Equal("Sampler", Component(editor).SystemComponent.InjectorSubsystem.ReadyForInjectDevices.Single().Symbol.Name);
            }
        }
    }
}
