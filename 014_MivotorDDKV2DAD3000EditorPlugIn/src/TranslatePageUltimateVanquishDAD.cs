/*
 * A method-transfer wizard page that finds wavelength-related values in the method being
 * transferred which exceed the target device's allowed maximum. It shows one PropertyRangeAdaptor
 * row per such value so that the user can pick a replacement. Initialize gathers the source
 * channels' properties, builds the rows, stacks them in panel1 and hides the page when there are
 * none. A hidden page rebuilds the stored transfer actions at once through
 * CollectActionsAndMessages. A visible one does so when the user moves next, and then appends each
 * row's new value as a property step action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.DAD3000.EditorPlugIn.Properties;
using IDevice = Mivotor.Torrerix.DDK.V2.Symbols.Client.IDevice;
using ISymbol = Mivotor.Torrerix.DDK.V2.Symbols.Client.ISymbol;
using SymbolType = Mivotor.Torrerix.DDK.V2.Symbols.Client.SymbolType;
using IStage = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.IStage;
using ITimeStep = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.ITimeStep;
using PageValidationArgs = Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer.PageValidationArgs;
using PageLeaveArgs = Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer.PageLeaveArgs;

namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{
    public class TranslatePageUltimateVanquishDAD : UserControl, IInitTransferDevicePage
    {
        private const Mivotor.Torrerix.Help.HelpTopicId MethodTransferTopicId = (Mivotor.Torrerix.Help.HelpTopicId)34200200;

        private IMethodTransferPage m_Page;
        private IDevice m_SourceMainDevice;
        private IDevice m_TargetMainDevice;
        private IEditMethod m_EditMethod;

        private IContainer components;
        private Label labelHint;
        private Panel panel1;
        private Label m_LabelTransferredMethod;
        private Label m_LabelProperty;
        private Label m_LabelOriginalMehod;
        private Label label1;

        /// <summary>
        /// Internal, so the page is created from inside this assembly and is then set up through
        /// Initialize.
        /// </summary>
        internal TranslatePageUltimateVanquishDAD()
        {
            InitializeComponent();
        }

        /// <summary>
        /// plugInSymbol is taken as the target device and sourceDeviceSymbol as the source. If
        /// either is not an IDevice, its name and model number appear as empty strings in the
        /// description.
        /// </summary>
        public void Initialize(IMethodTransferPage page, ISymbol plugInSymbol, IEditMethod editMethod, ISymbol sourceDeviceSymbol)
        {
            m_Page = page;

            m_TargetMainDevice = plugInSymbol as IDevice;
            var targetModelNo = GetModelNo(m_TargetMainDevice);

            m_EditMethod = editMethod;

            m_SourceMainDevice = sourceDeviceSymbol as IDevice;
            var sourceModelNo = GetModelNo(m_SourceMainDevice);

            page.Title = Resources.TranslationUltimateTitle;
            // Format arguments in order: source name, source model number, target name, target
            // model number.
            page.Description = string.Format(Resources.TranslationUltimateDescription,
                m_SourceMainDevice == null ? string.Empty : m_SourceMainDevice.Name,
                sourceModelNo,
                m_TargetMainDevice == null ? string.Empty : m_TargetMainDevice.Name,
                targetModelNo);
            page.PageValidationEvent += OnPageValidationEvent;
            page.PageLeaveEvent += OnPageLeaveEvent;

            // The help topic is set only when the host page supports it.
            var pageHelpSupport = page as IPageHelpSupport;
            if (pageHelpSupport != null)
            {
                pageHelpSupport.TopicId = MethodTransferTopicId;
            }


            // Up to seven named children are collected per acquisition channel, and absent ones
            // are skipped. The order here decides the row order in the panel.
            var sourceWavelengthSymbols = new List<ISymbol>();
            foreach (ISymbol sourceAcquisitionChannel in m_SourceMainDevice.ChildrenOfType(SymbolType.AcquisitionChannel))
            {
                if (sourceAcquisitionChannel.Child("Wavelength") != null)
                {
                    sourceWavelengthSymbols.Add(sourceAcquisitionChannel.Child("Wavelength"));
                }
                if (sourceAcquisitionChannel.Child("Bandwidth") != null)
                {
                    sourceWavelengthSymbols.Add(sourceAcquisitionChannel.Child("Bandwidth"));
                }
                if (sourceAcquisitionChannel.Child("RefBandwidth") != null)
                {
                    sourceWavelengthSymbols.Add(sourceAcquisitionChannel.Child("RefBandwidth"));
                }
                if (sourceAcquisitionChannel.Child("RefWavelength") != null)
                {
                    sourceWavelengthSymbols.Add(sourceAcquisitionChannel.Child("RefWavelength"));
                }
                if (sourceAcquisitionChannel.Child("MinWavelength") != null)
                {
                    sourceWavelengthSymbols.Add(sourceAcquisitionChannel.Child("MinWavelength"));
                }
                if (sourceAcquisitionChannel.Child("MaxWavelength") != null)
                {
                    sourceWavelengthSymbols.Add(sourceAcquisitionChannel.Child("MaxWavelength"));
                }
                if (sourceAcquisitionChannel.Child("BunchWidth") != null)
                {
                    sourceWavelengthSymbols.Add(sourceAcquisitionChannel.Child("BunchWidth"));
                }
            }
            // Layout is suspended while the rows are added and resumed once the last one is in.
            panel1.SuspendLayout();
            // Each row is placed directly below the one before it. For example, rows 25 high get
            // tops 0, 25 and 50.
            var top = 0;
            // OfType keeps only numeric properties, so any collected child that is not numeric
            // produces no row.
            foreach (INumericProperty sourceNumericProperty in sourceWavelengthSymbols.OfType<INumericProperty>())
            {
                foreach (PropertyRangeAdaptor newUi in CreatePropertyRangeAdaptors(sourceNumericProperty))
                {
                    newUi.Location = new Point(newUi.Location.X, top);
                    top += newUi.Height;    // Add a new row
                    panel1.Controls.Add(newUi);
                }
            }
            panel1.ResumeLayout();
            // The page is shown only when at least one out-of-range row exists.
            Visible = panel1.Controls.Count > 0;

            // With no rows to edit, the actions are collected right away.
            if (!Visible)
            {
                CollectActionsAndMessages();
            }
        }

        private void OnPageValidationEvent(object sender, PageValidationArgs args)
        {
            PageEventContext context = args.Context;
        }

        private void CollectActionsAndMessages()
        {
            // The stored actions are cleared first, so each call rebuilds them instead of adding
            // to earlier ones.
            m_Page.StoredActions.RemoveAll();

            // Looks for a child named exactly "DriverID". The setup name is empty when that child
            // is absent or is not a string property.
            var driverIdProperty = m_SourceMainDevice.Children.FirstOrDefault(symbol => symbol.Name.Equals(@"DriverID", StringComparison.InvariantCulture)) as IStringProperty;
            var setupName = driverIdProperty != null ? driverIdProperty.Value : string.Empty;

            IDevice mainDevice = m_SourceMainDevice;
            IEditMethod editMethod = m_EditMethod;
            IDeviceNameMappingAccess deviceMappingAccess = m_Page;
            IMethodTransferActionCollection storedActions = m_Page.StoredActions;
            IMethodTransferMessageCollection methodTransferMessageCollection = m_Page.Messages;
            CollectActionsAndMessagesEventArgs args = new CollectActionsAndMessagesEventArgs(setupName, mainDevice, editMethod, deviceMappingAccess, storedActions,
                methodTransferMessageCollection);

            // The bundled arguments, which carry the page's stored action and message collections,
            // go to DataCollectionRateAdapter.Adapt.
            DataCollectionRateAdapter adapter = new DataCollectionRateAdapter();
            adapter.Adapt(args);
        }

        private void OnPageLeaveEvent(object sender, PageLeaveArgs args)
        {
            // Only moving forward rebuilds the actions, and other leave contexts change nothing.
            if (args.Context == PageEventContext.MovedNext)
            {
                // This must run before the rows are added, because it clears the stored actions
                // and would otherwise also drop the row actions.
                CollectActionsAndMessages();
                foreach (var child in panel1.Controls)
                {
                    var uiElement = child as PropertyRangeAdaptor;
                    if (uiElement != null)
                    {
                        // A step at the initial time gets an action without a stage or time, and
                        // any other step is tied to its stage name and time.
                        if (uiElement.Time.IsInitial)
                        {
                            m_Page.StoredActions.AddPropertyStepAction(uiElement.TargetSymbol as INumericProperty, uiElement.NewValue);
                        }
                        else
                        {
                            m_Page.StoredActions.AddPropertyStepAction(uiElement.StageName, uiElement.Time, uiElement.TargetSymbol as INumericProperty, uiElement.NewValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lazily walks every stage and time step for symbol steps whose symbol path matches the
        /// property's path exactly. For each step with a numeric value, it finds the target device
        /// mapped from the property's parent path and that device's property with the same name. A
        /// row is yielded when the value is above that property's range maximum; for example, a
        /// value of 800 against a maximum of 700 gives a row. A step with no value, no mapped
        /// device, no matching property or no range yields nothing, and values below the minimum
        /// are not flagged.
        /// </summary>
        private IEnumerable<PropertyRangeAdaptor> CreatePropertyRangeAdaptors(INumericProperty sourceNumericProperty)
        {
            foreach (IStage stage in m_EditMethod.Stages)
            {
                foreach (ITimeStep timeStep in stage.TimeSteps)
                {
                    foreach (ISymbolStep symbolStep in timeStep.SymbolSteps.Where(s => s.Symbol.Path.Equals(sourceNumericProperty.Path, StringComparison.InvariantCulture)))
                    {
                        INumericSymbolValue sourceNumericSymbolValue = (symbolStep as IPropertyStep).SymbolValue as INumericSymbolValue;
                        if (sourceNumericSymbolValue != null)
                        {
                            double sourceValue;
                            if (sourceNumericSymbolValue.Value.HasValue)
                            {
                                sourceValue = sourceNumericSymbolValue.Value.Value;
                                var targetDevice = m_Page.DefaultTargetDevice(sourceNumericProperty.Parent.Path);
                                var targetNumericProperty = targetDevice == null ? null : targetDevice.Child(sourceNumericProperty.Name) as INumericProperty;
                                if ((targetNumericProperty != null) && (targetNumericProperty.DataType.Range != null))
                                {
                                    if (sourceValue > targetNumericProperty.DataType.Range.Maximum)
                                    {
                                        // The displayed text is the source value formatted by the
                                        // source property's data type, followed by its default
                                        // unit.
                                        string tolerance = string.Format("{0} {1}", sourceNumericProperty.DataType.ToString(sourceValue, NumericFormatInfo.DefaultFormat),
                                            sourceNumericProperty.DataType.DefaultUnit);
                                        yield return new PropertyRangeAdaptor(stage.Name, timeStep.Time, tolerance, targetNumericProperty);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the device's ModelNo string, or an empty string when there is no device or no
        /// such string property.
        /// </summary>
        private string GetModelNo(IDevice mainDevice)
        {
            if (mainDevice != null)
            {
                IStringProperty modelNoProperty = mainDevice.Child("ModelNo") as IStringProperty;

                if (modelNoProperty != null)
                {
                    return modelNoProperty.Value;
                }
            }
            return string.Empty;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TranslatePageUltimateVanquishDAD));
            labelHint = new Label();
            panel1 = new Panel();
            m_LabelTransferredMethod = new Label();
            m_LabelProperty = new Label();
            m_LabelOriginalMehod = new Label();
            label1 = new Label();
            SuspendLayout();
            //
            // labelHint
            //
            resources.ApplyResources(labelHint, "labelHint");
            labelHint.Name = "labelHint";
            //
            // panel1
            //
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            //
            // m_LabelTransferredMethod
            //
            resources.ApplyResources(m_LabelTransferredMethod, "m_LabelTransferredMethod");
            m_LabelTransferredMethod.Name = "m_LabelTransferredMethod";
            //
            // m_LabelProperty
            //
            resources.ApplyResources(m_LabelProperty, "m_LabelProperty");
            m_LabelProperty.Name = "m_LabelProperty";
            //
            // m_LabelOriginalMehod
            //
            resources.ApplyResources(m_LabelOriginalMehod, "m_LabelOriginalMehod");
            m_LabelOriginalMehod.Name = "m_LabelOriginalMehod";
            //
            // label1
            //
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            //
            // TranslatePageUltimateVanquishDAD
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(label1);
            Controls.Add(m_LabelOriginalMehod);
            Controls.Add(m_LabelTransferredMethod);
            Controls.Add(m_LabelProperty);
            Controls.Add(panel1);
            Controls.Add(labelHint);
            Name = "TranslatePageUltimateVanquishDAD";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
