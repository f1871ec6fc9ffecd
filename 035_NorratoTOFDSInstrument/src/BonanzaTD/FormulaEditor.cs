/*
 * Provides a dialog for composing a formula and, optionally, a list of named triggers with action
 * text, by inserting ready-made snippets from a tree. FillTree rebuilds the item tree from the
 * given editor, an options.xml file under the Options assembly path and an optional state XML
 * node, and stores the editor, key and formula. FillTriggerTree does the same, then appends action
 * snippets and loads the editor's triggers. Each leaf's Tag holds the text to insert, which
 * double-click or drag and drop places in the formula box or the trigger actions box. The Save
 * button's Enabled state doubles as the unsaved-changes flag checked on closing, and mouse
 * handlers on the gaps between panes act as splitters with minimum sizes of 40 px in height and
 * 220 px in width.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Xml;

using Norrato.TOFDS.TracerUtils;
using System.IO;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    /// <summary>
    /// Formula editor
    /// </summary>
    public partial class FormulaEditor : Form
    {
        /// <summary>
        /// Callback used to save the edited formula
        /// </summary>
        public delegate void SaveFormulaInvoker(object objKey, string sVResult);

        /// <summary>
        /// True while a left-button drag that began in the horizontal strip between the top and
        /// bottom panes is moving that boundary; set by OnFormMouseDown, cleared on mouse up or on
        /// any move without the left button.
        /// </summary>
        bool m_bChangeVerticalProportion;
        /// <summary>
        /// True while a left-button drag that began in the vertical gap between the tree column and
        /// the text box column is moving that boundary; set and cleared like the vertical flag.
        /// </summary>
        bool m_bChangeHorizontalProportion;
        /// <summary>
        /// Last pointer position in form client coordinates during a splitter drag; each applied
        /// step moves it to the pointer, so every mouse move applies only the change since the
        /// previous step.
        /// </summary>
        Point m_ptStart;
        /// <summary>
        /// Armed by a left press in the item tree and disarmed on release, on a move without the
        /// left button, or once a drag has been started, so each press starts at most one drag.
        /// </summary>
        bool bItemDrag;
        /// <summary>
        /// Press position in the item tree's own client coordinates, used both for the 3 px
        /// movement threshold and for HitTest to pick the dragged node.
        /// </summary>
        Point ptItemDragStart;

        /// <summary>
        /// Editor handed to the last FillTree call; it supplies configuration counts, parameter
        /// names, events and triggers.
        /// </summary>
        IMethodEditor m_editor;
        /// <summary>
        /// Key handed to the last FillTree call, of the same type as the first argument of
        /// SaveFormulaInvoker.
        /// </summary>
        object m_objKey;
        /// <summary>
        /// Formula text as last set through FillTree or the Formula setter.
        /// </summary>
        string m_sFormula;
        /// <summary>
        /// Starts true in the constructor, matching the designer layout in which every trigger
        /// control is visible.
        /// </summary>
        bool m_bShowTriggers;
        /// <summary>
        /// Options from the constructor; FillTree reads AppAssemblyPath from it to locate
        /// options.xml.
        /// </summary>
        Options m_options;

        /// <summary>
        /// Backing field for CloseOnSave; the constructor assigns false again before anything else
        /// runs.
        /// </summary>
        private bool m_CloseOnSave = false;

        /// <summary>
        /// Public delegate field that callers assign to receive the saved result; it may be null if
        /// nobody assigns it.
        /// </summary>
        public SaveFormulaInvoker SaveFormulaMethod;

        /// <summary>
        /// Owns the tooltip component and is released by DisposeComponents.
        /// </summary>
        private System.ComponentModel.Container components;
        private System.Windows.Forms.TreeView treeViewItems;
        private System.Windows.Forms.TextBox textBoxFormula;
        private System.Windows.Forms.TextBox textBoxTriggerActions;
        private System.Windows.Forms.TreeView treeViewTriggers;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Button buttonNewTrigger;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Button buttonDeleteTrigger;
        private System.Windows.Forms.Label labelItems;
        private System.Windows.Forms.Label labelFormula;
        private System.Windows.Forms.Label labelTriggers;
        private System.Windows.Forms.Label labelTriggerActions;
        private System.Windows.Forms.ToolTip toolTips;

        /// <summary>
        /// Keys passed to the global localization service, both for the captions of the item tree
        /// roots and for message boxes.
        /// </summary>
        private enum MsgIds
        {
            ActionsRoot,
            VariablesRoot,
            FunctionsRoot,
            ParametersRoot,
            InputEventsRoot,
            OutputEventsRoot,
            InstrumentsRoot,
            ArithOpsRoot,
            BoolOpsRoot,
            CompOpsRoot,
            /// <summary>
            /// Used by OnFormClosing for the Yes/No/Cancel prompt when Save is still enabled.
            /// </summary>
            QueryExitWithoutSaving,
            ErrorNullTriggerName,
            ErrorDuplicateTriggerName,
            ErrorInvalidFormula,
            ErrorInvalidTriggerFormula,
            ErrorInvalidAction
        };

        /// <summary>
        /// Plain accessor pair over m_CloseOnSave with no side effects.
        /// </summary>
        public bool CloseOnSave { get { return m_CloseOnSave; } set { m_CloseOnSave = value; } }

        /// <summary>
        /// Return/Set whether or not triggers are displayed
        /// </summary>
        public bool ShowTriggers
        {
            get { return m_bShowTriggers; }

            set
            {
                // Layout and visibility are touched only when the value really changes, so
                // assigning the same value repeatedly does nothing.
                if (m_bShowTriggers != value)
                {
                    m_bShowTriggers = value;

                    // Adjust the height of the tree view to match the trigger tree view.
                    treeViewItems.Height = treeViewTriggers.Bottom - treeViewItems.Top;
                    // The formula box copies the item tree height so the two top panes keep
                    // matching bottoms, which the splitter and resize code rely on.
                    textBoxFormula.Height = treeViewItems.Height;

                    // All six trigger-related controls follow the flag together; hiding them
                    // leaves OnResize to use its single-pane layout.
                    labelTriggers.Visible = m_bShowTriggers;
                    buttonNewTrigger.Visible = m_bShowTriggers;
                    buttonDeleteTrigger.Visible = m_bShowTriggers;
                    labelTriggerActions.Visible = m_bShowTriggers;
                    treeViewTriggers.Visible = m_bShowTriggers;
                    textBoxTriggerActions.Visible = m_bShowTriggers;
                }
            }
        }

        /// <summary>
        /// Instantiate a formula editor object
        /// </summary>
        public FormulaEditor(Options opt)
        {
            // Becomes true only after every setup step has succeeded; if any step throws, the
            // finally block disposes the half-built form before the exception reaches the caller.
            bool bDispose = false;
            try
            {
                m_CloseOnSave = false;

                m_options = opt;

                m_bChangeVerticalProportion = false;
                m_bChangeHorizontalProportion = false;
                m_bShowTriggers = true;

                // Must run before localization and the tree settings below, because those touch
                // controls that it creates.
                InitializeComponent();

                // Localizes the form's texts and its tooltips through the global localization
                // service.
                Norrato.TOFDS.GlobalObject.Localization.Localize(this, toolTips);

                // Set the properties of the trigger tree view.
                treeViewTriggers.CheckBoxes = false;
                // Trigger names are edited in place; the designer wires AfterLabelEdit to
                // OnTriggerNameEdit.
                treeViewTriggers.LabelEdit = true;
                // Lines, plus/minus glyphs and root lines are turned off because the trigger tree
                // holds a flat list of names with no children.
                treeViewTriggers.ShowLines = false;
                treeViewTriggers.ShowPlusMinus = false;
                treeViewTriggers.ShowRootLines = false;
                bDispose = true;
            }
            finally
            {
                // Reached only when construction failed part way; base.Dispose(true) releases
                // whatever controls already exist.
                if (!bDispose) base.Dispose(true);
            }
        }

        /// <summary>
        /// Return/Set the text in the formula field
        /// </summary>
        public string Formula
        {
            // Returns the stored field, not textBoxFormula.Text, so text typed into the box shows
            // up here only if something writes it back to m_sFormula.
            get { return m_sFormula; }

            set
            {
                m_sFormula = value;
                // Pushing the value into the box raises its TextChanged event, wired to
                // OnFormulaTextChanged.
                textBoxFormula.Text = m_sFormula;
            }
        }

        /// <summary>
        /// Fill the trigger tree with entries
        /// </summary>
        public void FillTriggerTree(IMethodEditor editor, XmlNode state, string sKey, string sFormula, bool bEvents)
        {
            TreeNode tn = null, root = null;
            List<TriggerDefinition> listTriggers = null;

            // FillTree clears and rebuilds the item tree first, so the Actions root added next
            // always ends up as the last root.
            FillTree(editor, state, sKey, sFormula, bEvents);

            // Add actions not specified in FillTree()
            root = treeViewItems.Nodes.Add("ActionOpsRoot", 
                                       Norrato.TOFDS.GlobalObject.Localization.LocalizeString(MsgIds.ActionsRoot));
            // Every action leaf's name starts with ActionOp, which is what routes a double-click
            // to the actions box; each Tag ends in CRLF so each inserted action lands on its own
            // line.
            tn = root.Nodes.Add("ActionOp1", "ApplyState");
            tn.Tag = "ApplyState( StateName )\r\n";
            tn = root.Nodes.Add("ActionOp2", "AuditMessage");
            tn.Tag = "AuditMessage( Message )\r\n";
            tn = root.Nodes.Add("ActionOp3", "JumpToState");
            tn.Tag = "JumpToState( StateName )\r\n";
            tn = root.Nodes.Add("ActionOp4", "NextSample");
            tn.Tag = "NextSample( )\r\n";
            tn = root.Nodes.Add("ActionOp5", "NextState");
            tn.Tag = "NextState( )\r\n";
            tn = root.Nodes.Add("ActionOp6", "RestartSample");
            tn.Tag = "RestartSample( )\r\n";
            tn = root.Nodes.Add("ActionOp7", "SetVariable");
            tn.Tag = "SetVariable( VariableName, Value )\r\n";
            tn = root.Nodes.Add("ActionOp8", "Stop");
            tn.Tag = "Stop( )\r\n";
            tn = root.Nodes.Add("ActionOp9", "CriticalStop");
            tn.Tag = "CriticalStop( )\r\n";
            tn = root.Nodes.Add("ActionOp10", "TagCommands");
            tn.Tag = "TagCommands( Command:data)\r\n";
            tn = root.Nodes.Add("ActionOp11", "Warning");
            tn.Tag = "Warning( Message )\r\n";


            // Old trigger nodes are dropped before the editor's current list is loaded.
            treeViewTriggers.Nodes.Clear();

            // Node order follows the order of editor.AllTriggers.
            listTriggers = editor.AllTriggers;
            foreach (TriggerDefinition trigger in listTriggers)
            {
                tn = treeViewTriggers.Nodes.Add(trigger.Name);
                // Each node stores two separate TriggerDefinition copies made through the copy
                // constructor, so edits to either copy do not touch the editor's own object.
                KeyValuePair<TriggerDefinition, TriggerDefinition> kv = new KeyValuePair<TriggerDefinition,TriggerDefinition>(
                                                                             new TriggerDefinition(trigger),
                                                                             new TriggerDefinition(trigger));
                tn.Tag = kv;
            }

            // Select the first node if possible
            if (treeViewTriggers.Nodes.Count > 0)
            {
                // Selects the first trigger and calls the click handler directly with a synthetic
                // left click, so the boxes show that trigger exactly as a real click would.
                treeViewTriggers.SelectedNode = treeViewTriggers.Nodes[0];
                OnTriggerNodeClick(treeViewTriggers,
                                   new TreeNodeMouseClickEventArgs(treeViewTriggers.SelectedNode,
                                                                   MouseButtons.Left, 1, 0, 0));
            }
            else
            {
                // With no triggers both boxes are emptied, which also wipes any sFormula that
                // FillTree just put into the formula box.
                textBoxFormula.Text = String.Empty;
                textBoxTriggerActions.Text = String.Empty;
            }
        }

        /// <summary>
        /// Fill the trigger tree with entries
        /// </summary>
        public void FillTriggerTree(IMethodEditor editor, XmlNode state, string sKey, bool bEvents)
        {
            // Same as the full overload with an empty starting formula.
            FillTriggerTree(editor, state, sKey, String.Empty, bEvents);
        }

        #region Fill tree view

        /// <summary>
        /// Fill the tree
        /// </summary>
        public void FillTree(IMethodEditor editor, XmlNode state, object objKey, string sFormula, bool bEvents)
        {
            int iItemIdx, i, nOutputEvent;
            XmlNode dependencyNode;
            int nDevice, nComponent, nProperty;
            TreeNode tnDevice, tnComponent, tnProperty;
            string sParamName, sInputEvent, sOutputEvent;
            XmlNode fieldFrame;
            string sFieldName;
            XmlDocument opt = null;
            XmlNodeList colFields = null;
            XmlNodeList colStateDevices = null, colStateComponents = null;
            List<string> listFieldNames = new List<string>();

            // Editor, key and formula are stored before the tree is built, so they are kept even
            // if loading options.xml throws later on.
            m_editor = editor;
            m_objKey = objKey;
            m_sFormula = sFormula;
            textBoxFormula.Text = sFormula;

            iItemIdx = 0;
            // Roots are added in a fixed order and the code below addresses them only by position
            // through iItemIdx, so their order and the increments must stay in step.
            treeViewItems.Nodes.Clear();

            // Variables
            treeViewItems.Nodes.Add("VarRoot", 
                Norrato.TOFDS.GlobalObject.Localization.LocalizeString(MsgIds.VariablesRoot));
            treeViewItems.Nodes.Add("FunctionRoot", 
                Norrato.TOFDS.GlobalObject.Localization.LocalizeString(MsgIds.FunctionsRoot));
            treeViewItems.Nodes.Add("ParamRoot", 
                Norrato.TOFDS.GlobalObject.Localization.LocalizeString(MsgIds.ParametersRoot));
            // The two event roots exist only when bEvents is true, which shifts every later root:
            // Instruments sits at index 5 with events and at 3 without, Arithmetic at 6 or 4, and
            // so on.
            if (bEvents)
            {
                treeViewItems.Nodes.Add("InputEventRoot", 
                    Norrato.TOFDS.GlobalObject.Localization.LocalizeString(MsgIds.InputEventsRoot));
                treeViewItems.Nodes.Add("OutputEventRoot", 
                    Norrato.TOFDS.GlobalObject.Localization.LocalizeString(MsgIds.OutputEventsRoot));
            }
            treeViewItems.Nodes.Add("DeviceRoot", 
                Norrato.TOFDS.GlobalObject.Localization.LocalizeString(MsgIds.InstrumentsRoot));
            treeViewItems.Nodes.Add("ArithOpsRoot", 
                Norrato.TOFDS.GlobalObject.Localization.LocalizeString(MsgIds.ArithOpsRoot));
            treeViewItems.Nodes.Add("CompOpsRoot", 
                Norrato.TOFDS.GlobalObject.Localization.LocalizeString(MsgIds.CompOpsRoot));
            treeViewItems.Nodes.Add("BoolOpsRoot", 
                Norrato.TOFDS.GlobalObject.Localization.LocalizeString(MsgIds.BoolOpsRoot));

            // Add variables 

            // Root iItemIdx = 0
            i = 0;

            // The post-increment builds the key "Var" + i and leaves i one past the new node, so
            // Nodes[i - 1] is the node just added; its Tag is the name wrapped in braces.
            treeViewItems.Nodes[iItemIdx].Nodes.Add("Var" + (i++).ToString(), "Sample_Id");
            treeViewItems.Nodes[iItemIdx].Nodes[i - 1].Tag = "{Sample_Id}";
            // Tray and tube identifiers are offered only when the configuration has more than one
            // sample tube.
            if (editor.Configuration.SampleTubes > 1)
            {
                treeViewItems.Nodes[iItemIdx].Nodes.Add("Var" + (i++).ToString(), "Sample_Tray_Id");
                treeViewItems.Nodes[iItemIdx].Nodes[i - 1].Tag = "{Sample_Tray_Id}";
                treeViewItems.Nodes[iItemIdx].Nodes.Add("Var" + (i++).ToString(), "Sample_Tube_Id");
                treeViewItems.Nodes[iItemIdx].Nodes[i - 1].Tag = "{Sample_Tube_Id}";
            }
            // Channel is offered only when at least one sample channel is configured.
            if (editor.Configuration.SampleChannels > 0)
            {
                treeViewItems.Nodes[iItemIdx].Nodes.Add("Var" + (i++).ToString(), "Channel");
                treeViewItems.Nodes[iItemIdx].Nodes[i - 1].Tag = "{Channel}";
            }
            // Recollection tray and tube identifiers appear only when there is more than one
            // output tube.
            if (editor.Configuration.OutputTubes > 1)
            {
                treeViewItems.Nodes[iItemIdx].Nodes.Add("Var" + (i++).ToString(), "Recollection_Tray_Id");
                treeViewItems.Nodes[iItemIdx].Nodes[i - 1].Tag = "{Recollection_Tray_Id}";
                treeViewItems.Nodes[iItemIdx].Nodes.Add("Var" + (i++).ToString(), "Recollection_Tube_Id");
                treeViewItems.Nodes[iItemIdx].Nodes[i - 1].Tag = "{Recollection_Tube_Id}";
            }
            treeViewItems.Nodes[iItemIdx].Nodes.Add("Var" + (i++).ToString(), "Injections");
            treeViewItems.Nodes[iItemIdx].Nodes[i - 1].Tag = "{Injections}";
            treeViewItems.Nodes[iItemIdx].Nodes.Add("Var" + (i++).ToString(), "SeqFirst");
            treeViewItems.Nodes[iItemIdx].Nodes[i - 1].Tag = "{SeqFirst}";
            treeViewItems.Nodes[iItemIdx].Nodes.Add("Var" + (i++).ToString(), "State_Clock");
            treeViewItems.Nodes[iItemIdx].Nodes[i - 1].Tag = "{State_Clock}";
            treeViewItems.Nodes[iItemIdx].Nodes.Add("Var" + (i++).ToString(), "State_Synchronised");
            treeViewItems.Nodes[iItemIdx].Nodes[i - 1].Tag = "{State_Synchronised}";
            treeViewItems.Nodes[iItemIdx].Nodes.Add("Var" + (i++).ToString(), "Time_Stamp");
            treeViewItems.Nodes[iItemIdx].Nodes[i - 1].Tag = "{Time_Stamp}";

            // Load throws if options.xml is missing or malformed, and FillTree has no handler, so
            // the exception propagates to the caller after the built-in variables are already in
            // the tree.
            listFieldNames = new List<string>();
            opt = new XmlDocument();
            opt.Load(Path.Combine(m_options.AppAssemblyPath, "options.xml"));
            // Selects Field elements under a FieldRow of any Frame found below a child of the
            // document's first node.
            colFields = opt.FirstChild.SelectNodes("*//Frame/FieldRow/Field");
            foreach(XmlNode fieldRow in colFields)
            {
                dependencyNode = fieldRow.SelectSingleNode("Dependency");
                if (dependencyNode == null || dependencyNode.Value != "0")
                {
                    // Fields without a name attribute are skipped.
                    fieldFrame = fieldRow.Attributes.GetNamedItem("name");
                    if (fieldFrame != null)
                    {
                        sFieldName = fieldFrame.Value;
                        // A name that occurs in several frames is added once, so the variable list
                        // holds each field name at most once; it is not compared with the built-in
                        // variables above.
                        if (!listFieldNames.Contains(sFieldName))
                        {
                            treeViewItems.Nodes[iItemIdx].Nodes.Add("Var" + (i++).ToString(), sFieldName);
                            treeViewItems.Nodes[iItemIdx].Nodes[i - 1].Tag = "{" + sFieldName + "}";
                            listFieldNames.Add(sFieldName);
                        }
                    }
                }
            }

            // Functions
            iItemIdx++;

            // Root iItemIdx = 1
            i = 0;

            // Function leaves reuse the Var key prefix; their Tags are call templates with
            // placeholder argument names and no braces, meant to be edited after insertion.
            treeViewItems.Nodes[iItemIdx].Nodes.Add("Var" + (i++).ToString(), "OptionInstalled");
            treeViewItems.Nodes[iItemIdx].Nodes[i - 1].Tag = "OptionInstalled( OptionName )";
            treeViewItems.Nodes[iItemIdx].Nodes.Add("Var" + (i++).ToString(), "Conditional");
            treeViewItems.Nodes[iItemIdx].Nodes[i - 1].Tag = "Conditional( Condition, IfTrue, IfFalse )";
            treeViewItems.Nodes[iItemIdx].Nodes.Add("Var" + (i++).ToString(), "INIFileValue");
            treeViewItems.Nodes[iItemIdx].Nodes[i - 1].Tag = "INIFileValue( INIFile, Section, Field )";
            treeViewItems.Nodes[iItemIdx].Nodes.Add("Var" + (i++).ToString(), "abs");
            treeViewItems.Nodes[iItemIdx].Nodes[i - 1].Tag = "abs( Value )";
            treeViewItems.Nodes[iItemIdx].Nodes.Add("Var" + (i++).ToString(), "round");
            treeViewItems.Nodes[iItemIdx].Nodes[i - 1].Tag = "round( Value, DecimalPlaces )";
            treeViewItems.Nodes[iItemIdx].Nodes.Add("Var" + (i++).ToString(), "QueryUser");
            treeViewItems.Nodes[iItemIdx].Nodes[i - 1].Tag = "QueryUser( Caption, Prompt, Buttons, Fields )";
            treeViewItems.Nodes[iItemIdx].Nodes.Add("Var" + (i++).ToString(), "FindVial");
            treeViewItems.Nodes[iItemIdx].Nodes[i - 1].Tag = "FindVial( Container, Index )";

            // Parameters iItemIdx = 2
            iItemIdx++;

            // Parameters go under root 2 with keys Param0, Param1 and so on, each tagged as the
            // name in braces.
            i = 0;

            foreach (string colParameterNames in editor.ParameterNames)
            {
                sParamName = colParameterNames;
                treeViewItems.Nodes[iItemIdx].Nodes.Add("Param" + (i++).ToString(), sParamName);
                treeViewItems.Nodes[iItemIdx].Nodes[i - 1].Tag = "{" + sParamName + "}";
            }

            // Moves to the Input Events root when bEvents is true, otherwise straight to
            // Instruments.
            iItemIdx++;

            // Events
            if (bEvents)
            {
                // Input event leaves are numbered by i from zero and tagged as the event name in
                // braces.
                i = 0;
                foreach (string colEvents in editor.InputEvents)
                {
                    sInputEvent = colEvents;
                    treeViewItems.Nodes[iItemIdx].Nodes.Add("Event" + (i++).ToString(), sInputEvent);
                    treeViewItems.Nodes[iItemIdx].Nodes[i - 1].Tag = "{" + sInputEvent + "}";
                }

                iItemIdx++;

                // nOutputEvent counts the children of the Output Events root, so
                // Nodes[nOutputEvent++] is the node just added there.
                nOutputEvent = 0;
                foreach (string colEvents in editor.OutputEvents)
                {
                    sOutputEvent = colEvents;
                    treeViewItems.Nodes[iItemIdx].Nodes.Add("Event" + i.ToString(), sOutputEvent);
                    treeViewItems.Nodes[iItemIdx].Nodes[nOutputEvent++].Tag = "{" + sOutputEvent + "}";
                }

                iItemIdx++;
            }

            // With a null state the Instruments root stays empty, but its index is still skipped
            // below so the operator roots are found correctly.
            if (state != null)
            {
                // Accepts either the State element itself or a node that contains one, replacing
                // the parameter with the inner element in the second case.
                if (state.SelectSingleNode("State") != null)
                    state = state.SelectSingleNode("State");

                nDevice = 0;
                // Only Device children with a name attribute produce nodes, and nDevice counts
                // only those, so the keys Dev0, Dev1 and so on stay contiguous.
                colStateDevices = state.SelectNodes("Device");
                foreach (XmlNode stateDevice in colStateDevices)
                {
                    fieldFrame = stateDevice.Attributes.GetNamedItem("name");
                    if (fieldFrame != null)
                    {
                        tnDevice = treeViewItems.Nodes[iItemIdx].Nodes.Add("Dev" + nDevice.ToString(), fieldFrame.Value);

                        nComponent = 0;
                        colStateComponents = stateDevice.SelectNodes("Component");
                        foreach (XmlNode stateComponent in colStateComponents)
                        {
                            fieldFrame = stateComponent.Attributes.GetNamedItem("name");
                            if (fieldFrame != null)
                            {
                                tnComponent = tnDevice.Nodes.Add("Dev" + nDevice.ToString()
                                                               + "Comp" + nComponent.ToString(),
                                                                 fieldFrame.Value);

                                nProperty = 0;
                                // Every child of a named component becomes a property leaf tagged
                                // Device.Component.Property in braces; for example device D,
                                // component C and child P give "{D.C.P}".
                                foreach (XmlNode childNode in stateComponent.ChildNodes)
                                {
                                    // A Calibrate child is offered only through its Full sub-node,
                                    // tagged "{D.C.Full}", and yields nothing when Full is absent.
                                    if (childNode.Name == "Calibrate")
                                    {
                                        XmlNode cNode = childNode.SelectSingleNode("Full");
                                        if (cNode != null)
                                        {
                                            tnProperty = tnComponent.Nodes.Add("Dev" + nDevice.ToString()
                                                                             + "Comp" + nComponent.ToString()
                                                                             + "Prop" + (nProperty++).ToString(),
                                                                                 "Full");
                                            tnProperty.Tag = "{" + tnDevice.Text
                                                    + "." + tnComponent.Text + ".Full}";
                                        }
                                    }
                                    else
                                    {
                                        tnProperty = tnComponent.Nodes.Add("Dev" + nDevice.ToString()
                                                                         + "Comp" + nComponent.ToString()
                                                                         + "Prop" + (nProperty++).ToString(),
                                                                           childNode.Name);
                                        tnProperty.Tag = "{" + tnDevice.Text + "."
                                                             + tnComponent.Text + "."
                                                             + tnProperty.Text + "}";
                                    }
                                }

                                // Counted only for named components, mirroring nDevice so
                                // component keys stay contiguous within each device.
                                nComponent++;
                            }
                        }

                        nDevice++;
                    }
                }
            }

            // Arithmetic operations
            iItemIdx++;

            // Display labels are padded with trailing spaces, while the Tags carry one space on
            // each side so an inserted operator stays apart from the operands around it.
            treeViewItems.Nodes[iItemIdx].Nodes.Add("ArithOp0", "+         ").Tag = " + ";
            treeViewItems.Nodes[iItemIdx].Nodes.Add("ArithOp1", "-         ").Tag = " - ";
            treeViewItems.Nodes[iItemIdx].Nodes.Add("ArithOp2", "/         ").Tag = " / ";
            treeViewItems.Nodes[iItemIdx].Nodes.Add("ArithOp3", "*         ").Tag = " * ";
            treeViewItems.Nodes[iItemIdx].Nodes.Add("ArithOp4", "Mod       ").Tag = " Mod ";

            // Comparison operatios
            iItemIdx++;

            // The comparison operators follow the same padding pattern as the arithmetic ones.
            treeViewItems.Nodes[iItemIdx].Nodes.Add("CompOp0", "<         ").Tag = " < ";
            treeViewItems.Nodes[iItemIdx].Nodes.Add("CompOp1", "<=        ").Tag = " <= ";
            treeViewItems.Nodes[iItemIdx].Nodes.Add("CompOp2", "!=        ").Tag = " != ";
            treeViewItems.Nodes[iItemIdx].Nodes.Add("CompOp3", "=         ").Tag = " = ";
            treeViewItems.Nodes[iItemIdx].Nodes.Add("CompOp4", ">=         ").Tag = " >= ";
            treeViewItems.Nodes[iItemIdx].Nodes.Add("CompOp5", ">         ").Tag = " > ";

            // Boolean operations
            iItemIdx++;

            // Not is inserted with empty parentheses for its operand, and the caret is left after
            // the closing bracket.
            treeViewItems.Nodes[iItemIdx].Nodes.Add("BoolOp0", "Not       ").Tag = " Not( ) ";
            treeViewItems.Nodes[iItemIdx].Nodes.Add("BoolOp1", "And       ").Tag = " And ";
            treeViewItems.Nodes[iItemIdx].Nodes.Add("BoolOp2", "Or        ").Tag = " Or ";

            // No later code reads iItemIdx, so this last increment has no effect.
            iItemIdx++;
        }

        /// <summary>
        /// Fill the tree
        /// </summary>
        public void FillTree(IMethodEditor editor, XmlNode state, object objKey, bool bEvents)
        {
            // Same as the full overload with an empty starting formula.
            FillTree(editor, state, objKey, String.Empty, bEvents);
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Handle resize event
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            int i, iOffset;
            Exception thrownException = null;

            Tracer.FunctionPrologue();
            try
            {

                // With triggers hidden, the item tree takes all the height except 51 px for the
                // top label row and the bottom button row; the width is split with a 7 px gap.
                if(!m_bShowTriggers)
                {
                    treeViewItems.Height +=
                        (this.ClientSize.Height - (treeViewItems.Height + 51));

                    iOffset =
                        (this.ClientSize.Width - (treeViewItems.Width + textBoxFormula.Width + 7));
                    // The formula box never drops below 220 px; when it would, the item tree gives
                    // up the rest. At client width 500 with widths 326 and 358, the offset is
                    // -191, so it becomes -53: the formula box is set to 220, moved left by 53,
                    // and the tree shrinks to 273.
                    if (textBoxFormula.Width + iOffset < 220)
                    {
                        iOffset = iOffset + (textBoxFormula.Width - 220);
                        textBoxFormula.Width = 220;
                        textBoxFormula.Left += iOffset;
                        treeViewItems.Width += iOffset;
                        labelFormula.Left += iOffset;
                    }
                    else
                    {
                        textBoxFormula.Width += iOffset;
                    }
                }
                else
                {
                    // With triggers shown, i is the vertical slack beyond both trees plus 75 px of
                    // fixed rows; at the designer size of 269 it is 269 - (97 + 97 + 75) = 0.
                    i =
                        (this.ClientSize.Height - (treeViewItems.Height + treeViewTriggers.Height + 75));

                    // Slack goes to the trigger pane while it stays at least 40 px tall.
                    if (treeViewTriggers.Height + i >= 40)
                    {
                        treeViewTriggers.Height = treeViewTriggers.Height + i;
                        textBoxTriggerActions.Height = treeViewTriggers.Height;
                    }
                    else
                    {
                        // Otherwise the trigger pane is pinned at 40 and the rest is taken from
                        // the item tree; at height 200, i = -69 becomes -12, the items pane drops
                        // to 85 and the trigger row moves up 12 px.
                        i += (treeViewTriggers.Height - 40);

                        treeViewTriggers.Height = 40;
                        treeViewTriggers.Top += i;
                        treeViewItems.Height += i;
                        textBoxTriggerActions.Top = treeViewTriggers.Top;
                        textBoxTriggerActions.Height = treeViewTriggers.Height;
                        textBoxFormula.Height = treeViewItems.Height;

                        // The labels and the two trigger buttons sit in the strip between the
                        // panes, so they move by the same amount as the trigger pane.
                        labelTriggers.Top = labelTriggers.Top + i;
                        labelTriggerActions.Top = labelTriggers.Top;

                        buttonNewTrigger.Top = labelTriggers.Top - 5;
                        buttonDeleteTrigger.Top = labelTriggers.Top - 5;
                    }

                    iOffset =
                        (this.ClientSize.Width - (treeViewItems.Width + textBoxFormula.Width + 7));

                    // Same 220 px minimum as in the hidden layout, with the trigger controls
                    // following the top ones.
                    if (textBoxFormula.Width + iOffset >= 220)
                    {
                        textBoxFormula.Width = textBoxFormula.Width + iOffset;
                        textBoxTriggerActions.Width = textBoxFormula.Width;
                    }
                    else
                    {
                        iOffset = iOffset + (textBoxFormula.Width - 220);

                        textBoxFormula.Width = 220;
                        textBoxFormula.Left += iOffset;

                        treeViewItems.Width += iOffset;
                        textBoxTriggerActions.Left = textBoxFormula.Left;
                        textBoxTriggerActions.Width = textBoxFormula.Width;
                        treeViewTriggers.Width = treeViewItems.Width;

                        labelFormula.Left = labelFormula.Left + iOffset;
                        labelTriggerActions.Left = labelFormula.Left;

                        // Delete is right-aligned to the trigger tree, and New sits 6 px to its
                        // left.
                        buttonDeleteTrigger.Left = treeViewTriggers.Right - buttonDeleteTrigger.Width;
                        buttonNewTrigger.Left = buttonDeleteTrigger.Left - (buttonNewTrigger.Width + 6);
                    }
                }
            }
            catch (Exception exc)
            {
                // Any layout exception is logged and swallowed, so a resize never throws back into
                // Windows Forms.
                thrownException = exc;
                Tracer.Exception(thrownException);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Double click of an item node
        /// </summary>
        private void OnItemNodeDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            int nSelectionStart;
            Exception thrownException = null;
            Tracer.FunctionPrologue();
            try
            {
                // Only leaves insert text; roots, devices and components with children are ignored
                // on double-click.
                if (e.Node.Nodes.Count == 0)
                {
                    // Nodes whose key starts with ActionOp go to the trigger actions box;
                    // everything else goes to the formula box.
                    if (e.Node.Name.StartsWith("ActionOp"))
                    {
                        nSelectionStart = textBoxTriggerActions.SelectionStart;
                        // Replaces the current selection with the Tag and puts the caret right
                        // after it; for text "a+b", caret 2, no selection and Tag "{X}", the
                        // result is "a+{X}b" with the caret at 5.
                        textBoxTriggerActions.Text = textBoxTriggerActions.Text.Substring(0, nSelectionStart)
                                                     + e.Node.Tag.ToString()
                                                     + textBoxTriggerActions.Text.Substring(nSelectionStart +
                                                                                            textBoxTriggerActions.SelectionLength);
                        textBoxTriggerActions.SelectionStart = nSelectionStart + e.Node.Tag.ToString().Length;
                        textBoxTriggerActions.SelectionLength = 0;
                        textBoxTriggerActions.Focus();
                    }
                    else
                    {
                        // Same insertion into the formula box, using its own caret and selection.
                        nSelectionStart = textBoxFormula.SelectionStart;
                        textBoxFormula.Text = textBoxFormula.Text.Substring(0, nSelectionStart)
                                              + e.Node.Tag.ToString()
                                              + textBoxFormula.Text.Substring(nSelectionStart +
                                                                              textBoxFormula.SelectionLength);
                        textBoxFormula.SelectionStart = nSelectionStart + e.Node.Tag.ToString().Length;
                        textBoxFormula.SelectionLength = 0;
                        textBoxFormula.Focus();

                    }
                }
            }
            catch (Exception exc)
            {
                thrownException = exc;
                Tracer.Exception(thrownException);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Process a click of the New Trigger button.
        /// 
        /// Generate a new entry for the triggers tree and show the blank data.
        /// </summary>
        private void OnNewTriggerClick(object sender, EventArgs e)
        {
            int nTriggerSequence;
            TriggerDefinition triggerDef = null;
            TreeNode node = null;
            List<string> listTriggerNames = null;
            Exception thrownException = null;

            Tracer.FunctionPrologue();
            try
            {

                listTriggerNames = new List<string>();
                foreach (TreeNode tn in treeViewTriggers.Nodes)
                {
                    listTriggerNames.Add(tn.Text);
                }

                // Find an unused node name
                nTriggerSequence = 1;

                // Picks the smallest number from 1 upward not already used as "Trigger" + n, so
                // with Trigger1 and Trigger3 present the new node is Trigger2.
                while (listTriggerNames.Contains("Trigger" + nTriggerSequence.ToString()))
                    ++nTriggerSequence;

                // A new trigger starts with an empty formula and an empty action list.
                triggerDef = new TriggerDefinition();
                triggerDef.Name = "Trigger" + nTriggerSequence.ToString();
                triggerDef.Formula = String.Empty;
                triggerDef.Actions = new List<string>();
                node = treeViewTriggers.Nodes.Add(triggerDef.Name);
                // Unlike the nodes built in FillTriggerTree, the key here is the new definition
                // itself and only the value is a copy.
                KeyValuePair<TriggerDefinition, TriggerDefinition> kv = new KeyValuePair<TriggerDefinition,TriggerDefinition>(
                                                                            triggerDef,
                                                                            new TriggerDefinition(triggerDef));
                node.Tag = kv;

                // Selects the new node and calls the click handler so the boxes switch to the
                // blank trigger.
                treeViewTriggers.SelectedNode = node;
                OnTriggerNodeClick(treeViewTriggers, new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, 0, 0));

                // Enabling Save marks the form as having unsaved changes, which OnFormClosing
                // checks.
                buttonSave.Enabled = true;
            }
            catch (Exception exc)
            {
                thrownException = exc;
                Tracer.Exception(thrownException);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Process a click of the Delete Trigger button.
        /// </summary>
        private void OnDeleteTriggerClick(object sender, EventArgs e)
        {
            int iIndex;
            Exception thrownException = null;

            Tracer.FunctionPrologue();
            try
            {
                if (treeViewTriggers.SelectedNode != null)
                {
                    // The index is taken before removal so the node that moves into that slot
                    // becomes selected; deleting the last of three selects the new last one (index
                    // 1), and deleting the only node leaves nothing selected and skips the click
                    // handler.
                    iIndex = treeViewTriggers.Nodes.IndexOf(treeViewTriggers.SelectedNode);
                    treeViewTriggers.Nodes.Remove(treeViewTriggers.SelectedNode);
                    if (iIndex == treeViewTriggers.Nodes.Count) iIndex--;

                    if (iIndex >= 0)
                    {
                        treeViewTriggers.SelectedNode = treeViewTriggers.Nodes[iIndex];
                        OnTriggerNodeClick(treeViewTriggers,
                                           new TreeNodeMouseClickEventArgs(treeViewTriggers.SelectedNode,
                                                                           MouseButtons.Left, 1, 0, 0));
                    }
                    // Any deletion counts as an unsaved change.
                    buttonSave.Enabled = true;
                }
            }
            catch (Exception exc)
            {
                thrownException = exc;
                Tracer.Exception(thrownException);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Check for unsaved data and warn user before closing
        /// </summary>
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            DialogResult result;
            Exception thrownException = null;

            Tracer.FunctionPrologue();
            try
            {

                // Query user if there is unsaved data
                if (buttonSave.Enabled)
                {
                    // Cancel keeps the form open, Yes runs the save handler with the closing event
                    // args before the close goes on, and No closes without saving.
                    result = Norrato.TOFDS.GlobalObject.Localization.LocalizeMsgBox(this,
                                   MsgIds.QueryExitWithoutSaving,
                                   MessageBoxButtons.YesNoCancel);

                    if (DialogResult.Cancel == result)
                    {
                        e.Cancel = true;
                    }
                    else if (DialogResult.Yes == result)
                    {
                        OnSaveClick(buttonSave, e);
                    }
                }
            }
            catch (Exception exc)
            {
                thrownException = exc;
                Tracer.Exception(thrownException);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Handle close button
        /// </summary>
        private void OnCloseClick(object sender, EventArgs e)
        {
            Exception thrownException = null;

            Tracer.FunctionPrologue();
            try
            {
                // Closing goes through FormClosing, so the unsaved-changes prompt also applies to
                // the Close button.
                Close();
            }
            catch (Exception exc)
            {
                thrownException = exc;
                Tracer.Exception(thrownException);
            }
            Tracer.FunctionEpilogue();
        }

        #endregion

        #region Proportioning

        /// <summary>
        /// Handle mouse release
        /// </summary>
        private void OnFormMouseUp(object sender, MouseEventArgs e)
        {
            Exception thrownException = null;

            Tracer.FunctionPrologue();
            try
            {
                // Releasing the button anywhere wired to this handler ends both splitter drags and
                // restores the arrow cursor.
                m_bChangeVerticalProportion = false;
                m_bChangeHorizontalProportion = false;
                this.Cursor = Cursors.Default;
            }
            catch (Exception exc)
            {
                thrownException = exc;
                Tracer.Exception(thrownException);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Handle mouse moving over other controls
        /// </summary>
        private void OnOtherMouseMove(object sender, MouseEventArgs e)
        {
            Exception thrownException = null;

            Tracer.FunctionPrologue();
            try
            {
                // Over the trees and text boxes the cursor is reset, so a resize cursor set over a
                // gap does not stay once the pointer enters a pane.
                this.Cursor = Cursors.Default;
                Tracer.FunctionPrologue();
            }
            catch (Exception exc)
            {
                thrownException = exc;
                Tracer.Exception(thrownException);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Handle mouse moving
        /// </summary>
        private void OnFormMouseMove(object sender, MouseEventArgs e)
        {
            Point ptScreen, ptForm;
            Exception thrownException = null;

            Tracer.FunctionPrologue();
            try
            {
                // The handler is shared by the form, the trigger labels and the trigger buttons,
                // so the sender's coordinates are converted to form client coordinates first.
                ptScreen = ((Control)sender).PointToScreen(e.Location);
                ptForm = this.PointToClient(ptScreen);

                // Set correct cursor
                if (!m_bChangeHorizontalProportion
                 && !m_bChangeVerticalProportion)
                {
                    // The strip below the item tree gives an up-down cursor, the gap right of it
                    // gives a left-right cursor, and where the two cross the cursor shows movement
                    // in all directions.
                    if (ptForm.Y > (treeViewItems.Top + treeViewItems.Height)
                     && ptForm.Y < textBoxTriggerActions.Top)
                    {
                        if (ptForm.X > (treeViewItems.Left + treeViewItems.Width)
                         && ptForm.X < textBoxFormula.Left)
                        {
                            this.Cursor = Cursors.SizeAll;
                        }
                        else
                        {
                            this.Cursor = Cursors.SizeNS;
                        }
                    }
                    else if (ptForm.X > (treeViewItems.Left + treeViewItems.Width)
                          && ptForm.X < textBoxFormula.Left)
                    {
                        this.Cursor = Cursors.SizeWE;
                    }
                    else
                    {
                        this.Cursor = Cursors.Default;
                    }
                }

                // Change proportion if field is beeing changed
                if (m_bChangeVerticalProportion
                 && (e.Button & MouseButtons.Left) == MouseButtons.Left)
                {
                    // A step is refused if it would make the item tree (moving up) or the trigger
                    // tree (moving down) shorter than 40 px; m_ptStart is then left alone, so the
                    // boundary stays put until the pointer returns to the allowed range.
                    if (ptForm.Y < m_ptStart.Y
                     && treeViewItems.Height + (ptForm.Y - m_ptStart.Y) < 40)
                    {
                    }
                    else if (ptForm.Y > m_ptStart.Y
                     && treeViewTriggers.Height - (ptForm.Y - m_ptStart.Y) < 40)
                    {
                    }
                    else
                    {
                        // The same delta moves every control on both sides of the boundary so the
                        // top panes, the strip and the bottom panes stay aligned.
                        treeViewTriggers.Top = treeViewTriggers.Top + (ptForm.Y - m_ptStart.Y);
                        treeViewTriggers.Height = treeViewTriggers.Height - (ptForm.Y - m_ptStart.Y);
                        textBoxTriggerActions.Top = treeViewTriggers.Top;
                        textBoxTriggerActions.Height = treeViewTriggers.Height;
                        treeViewItems.Height = treeViewItems.Height + (ptForm.Y - m_ptStart.Y);
                        textBoxFormula.Height = treeViewItems.Height;
                        labelTriggers.Top = labelTriggers.Top + (ptForm.Y - m_ptStart.Y);
                        labelTriggerActions.Top = labelTriggers.Top;

                        buttonNewTrigger.Top = labelTriggers.Top - 5;
                        buttonDeleteTrigger.Top = labelTriggers.Top - 5;

                        // For example, with the start at Y 130 and the pointer at 135, the trigger
                        // pane moves down 5 px and loses 5 px of height, the items pane gains 5
                        // px, and the start becomes 135.
                        m_ptStart.Y = ptForm.Y;
                    }
                }

                // Change proportion if field is beeing changed
                if (m_bChangeHorizontalProportion
                 && (e.Button & MouseButtons.Left) == MouseButtons.Left)
                {
                    // The horizontal step is refused if either the item tree or the formula box
                    // would become narrower than 220 px.
                    if (ptForm.X < m_ptStart.X
                     && treeViewItems.Width + (ptForm.X - m_ptStart.X) <
                         220)
                    {
                    }
                    else if (ptForm.X > m_ptStart.X
                          && textBoxFormula.Width - (ptForm.X - m_ptStart.X) < 220)
                    {
                    }
                    else
                    {
                        // The text boxes and their label move and resize together, while the tree
                        // widths absorb the opposite change.
                        textBoxFormula.Left = textBoxFormula.Left + (ptForm.X - m_ptStart.X);
                        textBoxFormula.Width = textBoxFormula.Width - (ptForm.X - m_ptStart.X);
                        textBoxTriggerActions.Left = textBoxFormula.Left;
                        textBoxTriggerActions.Width = textBoxFormula.Width;
                        treeViewItems.Width = treeViewItems.Width + (ptForm.X - m_ptStart.X);
                        treeViewTriggers.Width = treeViewItems.Width;
                        labelFormula.Left = labelFormula.Left + (ptForm.X - m_ptStart.X);
                        labelTriggerActions.Left = labelFormula.Left;

                        buttonDeleteTrigger.Left = treeViewTriggers.Right - buttonDeleteTrigger.Width;
                        buttonNewTrigger.Left = buttonDeleteTrigger.Left - (buttonNewTrigger.Width + 6);

                        // The reference moves only after the step has been applied, so each move
                        // event applies just its own increment.
                        m_ptStart.X = ptForm.X;
                    }
                }

                // Make sure that drag is reset if movement is just mousemovement
                // and not dragging
                if ((e.Button & MouseButtons.Left) != MouseButtons.Left)
                {
                    // Guards against a stale drag when the button was released outside any control
                    // wired to OnFormMouseUp.
                    m_bChangeVerticalProportion = false;
                    m_bChangeHorizontalProportion = false;
                }
            }
            catch (Exception exc)
            {
                thrownException = exc;
                Tracer.Exception(thrownException);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Handle mouse button
        /// </summary>
        private void OnFormMouseDown(object sender, MouseEventArgs e)
        {
            Point ptScreen, ptForm;
            Exception thrownException = null;

            Tracer.FunctionPrologue();
            try
            {

                // Where are we?
                ptScreen = ((Control)sender).PointToScreen(e.Location);
                ptForm = this.PointToClient(ptScreen);
                // Records the press point as the reference that OnFormMouseMove measures deltas
                // from.
                m_ptStart.X = ptForm.X;
                m_ptStart.Y = ptForm.Y;

                // Set flag if drag was started
                if ((e.Button & MouseButtons.Left) == MouseButtons.Left
                 && ptForm.Y > textBoxFormula.Top + textBoxFormula.Height
                 && ptForm.Y < textBoxTriggerActions.Top)
                {
                    // Armed only for a left press between the formula box bottom and the actions
                    // box top, the same strip the cursor logic uses, since both top panes share
                    // their top and height.
                    m_bChangeVerticalProportion = true;
                }
                else
                {
                    m_bChangeVerticalProportion = false;
                }

                // Both flags can be set by one press at the crossing of the two gaps, and then one
                // drag moves both boundaries.
                if ((e.Button & MouseButtons.Left) == MouseButtons.Left
                 && ptForm.X > treeViewItems.Left + treeViewItems.Width
                 && ptForm.X < textBoxFormula.Left)
                {
                    m_bChangeHorizontalProportion = true;
                }
                else
                {
                    m_bChangeHorizontalProportion = false;
                }
            }
            catch (Exception exc)
            {
                thrownException = exc;
                Tracer.Exception(thrownException);
            }
            Tracer.FunctionEpilogue();
        }

        #endregion

        #region Dragging of items to formula field
        /// <summary>
        /// Handle mouse button
        /// </summary>
        private void OnItemTreeMouseDown(object sender, MouseEventArgs e)
        {
            Exception thrownException = null;

            Tracer.FunctionPrologue();
            try
            {

                // Where are we?
                if (e.Button == MouseButtons.Left)
                {
                    // Kept in tree client coordinates because HitTest in the move handler expects
                    // those.
                    ptItemDragStart = e.Location;
                    bItemDrag = true;
                }
            }
            catch (Exception exc)
            {
                thrownException = exc;
                Tracer.Exception(thrownException);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Handle mouse button
        /// </summary>
        private void OnItemTreeMouseUp(object sender, MouseEventArgs e)
        {
            Exception thrownException = null;

            Tracer.FunctionPrologue();
            try
            {
                bItemDrag = false;
            }
            catch (Exception exc)
            {
                thrownException = exc;
                Tracer.Exception(thrownException);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Handle mouse moving
        /// </summary>
        private void OnItemTreeMouseMove(object sender, MouseEventArgs e)
        {
            int iDistanceMoved;
            TreeNode node = null;
            Exception thrownException = null;

            Tracer.FunctionPrologue();
            try
            {
                if (bItemDrag && e.Button == MouseButtons.Left)
                {
                    // Straight-line distance truncated to an integer; a move of (3,2) gives 3 and
                    // does not start a drag, while (3,3) gives 4 and does.
                    iDistanceMoved = (int)Math.Sqrt(Math.Pow(e.Location.X - ptItemDragStart.X, 2.0) + Math.Pow(e.Location.Y - ptItemDragStart.Y, 2.0));
                    if (iDistanceMoved > 3)
                    {
                        //drag the node
                        node = treeViewItems.HitTest(ptItemDragStart).Node;
                        // The node under the original press point is dragged, not the one under
                        // the pointer now, and only leaves with a non-empty Tag qualify.
                        if (node != null && node.Nodes.Count == 0 && node.Tag != null && !String.IsNullOrEmpty(node.Tag.ToString()))
                        {
                            // DoDragDrop does not return until the drop ends; clearing the flag
                            // afterwards stops a second drag from starting in the same press.
                            this.DoDragDrop(node.Tag.ToString(), DragDropEffects.Copy);
                            bItemDrag = false;
                        }
                    }
                }
                else
                {
                    // Any move without the left button disarms the drag.
                    bItemDrag = false;
                }
            }
            catch (Exception exc)
            {
                thrownException = exc;
                Tracer.Exception(thrownException);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Dragging item to input field
        /// </summary>
        private void OnItemDragDrop(object sender, DragEventArgs e)
        {
            int i, col, row;
            object obj = null;
            TextBox textBox = null;
            Graphics graph = null;
            string[] atext = null;
            SizeF size;
            string sText;
            Exception thrownException = null;

            Tracer.FunctionPrologue();
            try
            {

                // Is this the correct drag?
                if (e.Data.GetDataPresent(typeof(string)) && (e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
                {
                    // Get drag data
                    obj = e.Data.GetData(typeof(string));
                    // Shared by both text boxes, so the sender is the target; unlike double-click,
                    // an action snippet dropped on the formula box goes into the formula box.
                    if (obj != null)
                    {
                        textBox = (TextBox)sender;
                        graph = null;
                        try
                        {
                            // A Graphics object from the box measures text in its font, and the
                            // finally block always disposes it.
                            graph = textBox.CreateGraphics();

                            //split the text box's text up into lines
                            atext = textBox.Text.Split(new string[] { "\r\n" }, StringSplitOptions.None);

                            //if there are no lines, just set the text with the inserted text
                            if (atext.Length == 0)
                            {
                                textBox.Text += obj.ToString();
                            }
                            else
                            {
                                // Where do we have to put the text to?
                                Point pt = new Point(e.X, e.Y);
                                // Drop coordinates arrive in screen space and are turned into the
                                // box's client space.
                                Point pos = textBox.PointToClient(pt);

                                // which line is this?
                                size = graph.MeasureString("XXX", textBox.Font);

                                // The row is estimated from the height of a measured sample
                                // string: with a height of 13 and Y of 20, ceil(1.54) - 1 gives
                                // row 1; Y of 0 or less gives row 0, column 0.
                                row = (int)Math.Ceiling((float)pos.Y / size.Height) - 1;
                                if (row < 0)
                                {
                                    row = 0;
                                    col = 0;
                                }
                                else if (row >= atext.Length)
                                {
                                    // A drop below the last line appends to the end of the last
                                    // line.
                                    row = atext.Length - 1;
                                    col = atext[row].Length;
                                }
                                else
                                {
                                    // col becomes the first prefix length whose measured width is
                                    // greater than the drop X, or the line length if none is, so
                                    // dropping right of the text appends to that line.
                                    for (col = 0; col < atext[row].Length; col++)
                                    {
                                        size = graph.MeasureString(atext[row].Substring(0, col), textBox.Font);
                                        if (size.Width > pos.X) break;
                                    }
                                }


                                // Build new textbox content
                                atext[row] = atext[row].Substring(0, col) + obj.ToString() + atext[row].Substring(col);

                                // The lines are joined again with CRLF and the whole content is
                                // replaced; the caret is not moved to the inserted text.
                                sText = atext[0];
                                for (i = 1; i < atext.Length; i++)
                                {
                                    sText += "\r\n" + atext[i];
                                }
                                textBox.Text = sText;

                            }

                        }
                        finally
                        {
                            // Clean up
                            if (graph != null)
                                graph.Dispose();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                    // Any failure during the drop is logged and swallowed, leaving the box as it
                    // was unless the final assignment had already happened.
                    thrownException = exc;
                    Tracer.Exception(thrownException);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Test for dragging condition
        /// </summary>
        private void OnItemDragOver(object sender, DragEventArgs e)
        {
            Exception thrownException = null;

            Tracer.FunctionPrologue();
            try
            {

                // Is this the correct drag?
                if (e.Data.GetDataPresent(typeof(string)) && (e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
                {
                    // Any string payload that allows Copy is accepted, including text dragged from
                    // outside this form.
                    e.Effect = DragDropEffects.Copy;
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }
            }
            catch (Exception exc)
            {
                thrownException = exc;
                Tracer.Exception(thrownException);
            }
            Tracer.FunctionEpilogue();
        }
        #endregion Dragging of items to formula field

        #region Windows Form Designer generated code

        /// <summary>
        /// Release the designer components
        /// </summary>
        private void DisposeComponents()
        {
            // Releases the container, and with it the tooltip component.
            if (components != null)
            {
                components.Dispose();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // On explicit disposal the designer components are released first, and
            // base.Dispose(true) runs even if that step throws.
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Builds the fixed pixel layout that the resize and splitter code assume: a 7 px gap
        /// between the 326 px tree column and the text boxes at 333, a 24 px strip from 116 to 140
        /// holding labels and trigger buttons whose mouse events feed the splitter handlers, and
        /// AutoScaleMode None so these constants stay valid.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.treeViewItems = new System.Windows.Forms.TreeView();
            this.textBoxFormula = new System.Windows.Forms.TextBox();
            this.textBoxTriggerActions = new System.Windows.Forms.TextBox();
            this.treeViewTriggers = new System.Windows.Forms.TreeView();
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonNewTrigger = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonDeleteTrigger = new System.Windows.Forms.Button();
            this.labelItems = new System.Windows.Forms.Label();
            this.labelFormula = new System.Windows.Forms.Label();
            this.labelTriggers = new System.Windows.Forms.Label();
            this.labelTriggerActions = new System.Windows.Forms.Label();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // treeViewItems
            // 
            this.treeViewItems.Location = new System.Drawing.Point(0, 19);
            this.treeViewItems.Name = "treeViewItems";
            this.treeViewItems.Size = new System.Drawing.Size(326, 97);
            this.treeViewItems.TabIndex = 0;
            this.treeViewItems.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.OnItemNodeDoubleClick);
            this.treeViewItems.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnItemTreeMouseDown);
            this.treeViewItems.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnOtherMouseMove);
            this.treeViewItems.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnItemTreeMouseMove);
            this.treeViewItems.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnItemTreeMouseUp);
            // 
            // textBoxFormula
            // 
            this.textBoxFormula.AllowDrop = true;
            this.textBoxFormula.Location = new System.Drawing.Point(333, 19);
            this.textBoxFormula.Multiline = true;
            this.textBoxFormula.Name = "textBoxFormula";
            this.textBoxFormula.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxFormula.Size = new System.Drawing.Size(358, 97);
            this.textBoxFormula.TabIndex = 1;
            this.textBoxFormula.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnItemDragDrop);
            this.textBoxFormula.DragOver += new System.Windows.Forms.DragEventHandler(this.OnItemDragOver);
            this.textBoxFormula.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnOtherMouseMove);
            this.textBoxFormula.TextChanged += new System.EventHandler(this.OnFormulaTextChanged);
            // 
            // textBoxTriggerActions
            // 
            this.textBoxTriggerActions.AllowDrop = true;
            this.textBoxTriggerActions.Location = new System.Drawing.Point(333, 140);
            this.textBoxTriggerActions.Multiline = true;
            this.textBoxTriggerActions.Name = "textBoxTriggerActions";
            this.textBoxTriggerActions.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxTriggerActions.Size = new System.Drawing.Size(358, 97);
            this.textBoxTriggerActions.TabIndex = 5;
            this.textBoxTriggerActions.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnItemDragDrop);
            this.textBoxTriggerActions.DragOver += new System.Windows.Forms.DragEventHandler(this.OnItemDragOver);
            this.textBoxTriggerActions.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnOtherMouseMove);
            this.textBoxTriggerActions.TextChanged += new System.EventHandler(this.OnActionTextChanged);
            // 
            // treeViewTriggers
            // 
            this.treeViewTriggers.Location = new System.Drawing.Point(0, 140);
            this.treeViewTriggers.Name = "treeViewTriggers";
            this.treeViewTriggers.Size = new System.Drawing.Size(326, 97);
            this.treeViewTriggers.TabIndex = 4;
            this.treeViewTriggers.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.OnTriggerNameEdit);
            this.treeViewTriggers.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.OnTriggerNodeClick);
            this.treeViewTriggers.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnOtherMouseMove);
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.Location = new System.Drawing.Point(616, 243);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 7;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.OnCloseClick);
            // 
            // buttonNewTrigger
            // 
            this.buttonNewTrigger.Location = new System.Drawing.Point(170, 116);
            this.buttonNewTrigger.Name = "buttonNewTrigger";
            this.buttonNewTrigger.Size = new System.Drawing.Size(75, 23);
            this.buttonNewTrigger.TabIndex = 2;
            this.buttonNewTrigger.Text = "gcnew";
            this.buttonNewTrigger.UseVisualStyleBackColor = true;
            this.buttonNewTrigger.Click += new System.EventHandler(this.OnNewTriggerClick);
            this.buttonNewTrigger.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnFormMouseDown);
            this.buttonNewTrigger.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnFormMouseMove);
            this.buttonNewTrigger.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnFormMouseUp);
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSave.Enabled = false;
            this.buttonSave.Location = new System.Drawing.Point(535, 243);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(75, 23);
            this.buttonSave.TabIndex = 6;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.OnSaveClick);
            // 
            // buttonDeleteTrigger
            // 
            this.buttonDeleteTrigger.Location = new System.Drawing.Point(251, 116);
            this.buttonDeleteTrigger.Name = "buttonDeleteTrigger";
            this.buttonDeleteTrigger.Size = new System.Drawing.Size(75, 23);
            this.buttonDeleteTrigger.TabIndex = 3;
            this.buttonDeleteTrigger.Text = "Delete";
            this.buttonDeleteTrigger.UseVisualStyleBackColor = true;
            this.buttonDeleteTrigger.Click += new System.EventHandler(this.OnDeleteTriggerClick);
            this.buttonDeleteTrigger.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnFormMouseDown);
            this.buttonDeleteTrigger.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnFormMouseMove);
            this.buttonDeleteTrigger.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnFormMouseUp);
            // 
            // labelItems
            // 
            this.labelItems.AutoSize = true;
            this.labelItems.Location = new System.Drawing.Point(3, 3);
            this.labelItems.Name = "labelItems";
            this.labelItems.Size = new System.Drawing.Size(32, 13);
            this.labelItems.TabIndex = 8;
            this.labelItems.Text = "Items";
            // 
            // labelFormula
            // 
            this.labelFormula.AutoSize = true;
            this.labelFormula.Location = new System.Drawing.Point(332, 3);
            this.labelFormula.Name = "labelFormula";
            this.labelFormula.Size = new System.Drawing.Size(44, 13);
            this.labelFormula.TabIndex = 9;
            this.labelFormula.Text = "Formula";
            // 
            // labelTriggers
            // 
            this.labelTriggers.AutoSize = true;
            this.labelTriggers.Location = new System.Drawing.Point(3, 121);
            this.labelTriggers.Name = "labelTriggers";
            this.labelTriggers.Size = new System.Drawing.Size(45, 13);
            this.labelTriggers.TabIndex = 10;
            this.labelTriggers.Text = "Triggers";
            this.labelTriggers.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnFormMouseDown);
            this.labelTriggers.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnFormMouseMove);
            this.labelTriggers.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnFormMouseUp);
            // 
            // labelTriggerActions
            // 
            this.labelTriggerActions.AutoSize = true;
            this.labelTriggerActions.Location = new System.Drawing.Point(332, 121);
            this.labelTriggerActions.Name = "labelTriggerActions";
            this.labelTriggerActions.Size = new System.Drawing.Size(77, 13);
            this.labelTriggerActions.TabIndex = 11;
            this.labelTriggerActions.Text = "Trigger actions";
            this.labelTriggerActions.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnFormMouseDown);
            this.labelTriggerActions.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnFormMouseMove);
            this.labelTriggerActions.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnFormMouseUp);
            // 
            // FormulaEditor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(692, 269);
            this.Controls.Add(this.labelTriggerActions);
            this.Controls.Add(this.labelTriggers);
            this.Controls.Add(this.labelFormula);
            this.Controls.Add(this.labelItems);
            this.Controls.Add(this.buttonDeleteTrigger);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonNewTrigger);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.textBoxTriggerActions);
            this.Controls.Add(this.treeViewTriggers);
            this.Controls.Add(this.textBoxFormula);
            this.Controls.Add(this.treeViewItems);
            this.Font = new System.Drawing.Font("MS Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MinimumSize = new System.Drawing.Size(460, 200);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Name = "FormulaEditor";
            this.Text = "Formula Editor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnFormMouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnFormMouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnFormMouseUp);
            this.Resize += new System.EventHandler(this.OnResize);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
