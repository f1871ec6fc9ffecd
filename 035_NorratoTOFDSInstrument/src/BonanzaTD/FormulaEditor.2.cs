using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class FormulaEditor
    {
        /// <summary>True while a trigger's data are put into the boxes, so that no change is recorded.</summary>
        private bool m_bLoadingTrigger;

        /// <summary>The trigger being edited: the Key of the selected node's pair.</summary>
        private TriggerDefinition SelectedTrigger
        {
            get
            {
                if (!m_bShowTriggers || treeViewTriggers.SelectedNode == null || !(treeViewTriggers.SelectedNode.Tag is KeyValuePair<TriggerDefinition, TriggerDefinition>))
                    return null;
                return ((KeyValuePair<TriggerDefinition, TriggerDefinition>)treeViewTriggers.SelectedNode.Tag).Key;
            }
        }

        /// <summary>Shows the clicked trigger's formula and actions (one per line).</summary>
        private void OnTriggerNodeClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            Tracer.FunctionPrologue();
            try
            {
                if (e.Node != null && e.Node.Tag is KeyValuePair<TriggerDefinition, TriggerDefinition>)
                {
                    treeViewTriggers.SelectedNode = e.Node;
                    TriggerDefinition trigger = ((KeyValuePair<TriggerDefinition, TriggerDefinition>)e.Node.Tag).Key;
                    m_bLoadingTrigger = true;
                    try
                    {
                        textBoxFormula.Text = trigger.Formula ?? string.Empty;
                        textBoxTriggerActions.Text = string.Join("\r\n", trigger.Actions.ToArray());
                    }
                    finally
                    {
                        m_bLoadingTrigger = false;
                    }
                }
            }
            catch (Exception exc)
            {
                Tracer.Exception(exc);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>The formula box edits the selected trigger's formula, or the formula itself.</summary>
        private void OnFormulaTextChanged(object sender, EventArgs e)
        {
            if (m_bLoadingTrigger)
                return;
            TriggerDefinition trigger = SelectedTrigger;
            if (trigger != null)
                trigger.Formula = textBoxFormula.Text;
            else
                m_sFormula = textBoxFormula.Text;
            buttonSave.Enabled = true;
        }

        /// <summary>Each non-empty line of the actions box is one action of the selected trigger.</summary>
        private void OnActionTextChanged(object sender, EventArgs e)
        {
            if (m_bLoadingTrigger)
                return;
            TriggerDefinition trigger = SelectedTrigger;
            if (trigger == null)
                return;
            trigger.Actions = new List<string>();
            foreach (string line in textBoxTriggerActions.Text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.Trim().Length > 0)
                    trigger.Actions.Add(line.Trim());
            }
            buttonSave.Enabled = true;
        }

        /// <summary>A trigger may be renamed to a name that is neither empty nor taken.</summary>
        private void OnTriggerNameEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (e.Label == null)
                return;
            string name = e.Label.Trim();
            if (name.Length == 0)
            {
                e.CancelEdit = true;
                Norrato.TOFDS.GlobalObject.Localization.LocalizeMsgBox(this, MsgIds.ErrorNullTriggerName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            foreach (TreeNode node in treeViewTriggers.Nodes)
            {
                if (node != e.Node && string.Compare(node.Text, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    e.CancelEdit = true;
                    Norrato.TOFDS.GlobalObject.Localization.LocalizeMsgBox(this, MsgIds.ErrorDuplicateTriggerName, MessageBoxButtons.OK, MessageBoxIcon.Warning, name);
                    return;
                }
            }
            ((KeyValuePair<TriggerDefinition, TriggerDefinition>)e.Node.Tag).Key.Name = name;
            buttonSave.Enabled = true;
        }

        /// <summary>
        /// Checks the formula (or each trigger's formula and actions) and saves: the triggers to
        /// the editor, a formula to the save callback when one is set, else to the editor.
        /// </summary>
        private void OnSaveClick(object sender, EventArgs e)
        {
            string error;
            Tracer.FunctionPrologue();
            try
            {
                if (m_bShowTriggers)
                {
                    List<TriggerDefinition> triggers = new List<TriggerDefinition>();
                    foreach (TreeNode node in treeViewTriggers.Nodes)
                    {
                        TriggerDefinition trigger = ((KeyValuePair<TriggerDefinition, TriggerDefinition>)node.Tag).Key;
                        error = FormulaInterpreter.ComputeValue(trigger.Formula, m_editor as IFormulaValueProvider, false);
                        if (!string.IsNullOrEmpty(error))
                        {
                            Norrato.TOFDS.GlobalObject.Localization.LocalizeMsgBox(this, MsgIds.ErrorInvalidTriggerFormula, MessageBoxButtons.OK, MessageBoxIcon.Warning, trigger.Name, error);
                            return;
                        }
                        error = FormulaInterpreter.ExecuteAction(string.Join("\r\n", trigger.Actions.ToArray()), m_editor as IFormulaValueProvider, false);
                        if (!string.IsNullOrEmpty(error))
                        {
                            Norrato.TOFDS.GlobalObject.Localization.LocalizeMsgBox(this, MsgIds.ErrorInvalidAction, MessageBoxButtons.OK, MessageBoxIcon.Warning, trigger.Name, error);
                            return;
                        }
                        triggers.Add(trigger);
                    }
                    m_editor.SaveTriggers(m_objKey, triggers);
                }
                else
                {
                    m_sFormula = textBoxFormula.Text;
                    if (!string.IsNullOrEmpty(m_sFormula))
                    {
                        error = FormulaInterpreter.ComputeValue(m_sFormula, m_editor as IFormulaValueProvider, false);
                        if (!string.IsNullOrEmpty(error))
                        {
                            Norrato.TOFDS.GlobalObject.Localization.LocalizeMsgBox(this, MsgIds.ErrorInvalidFormula, MessageBoxButtons.OK, MessageBoxIcon.Warning, error);
                            return;
                        }
                    }
                    if (SaveFormulaMethod != null)
                        SaveFormulaMethod(m_objKey, m_sFormula);
                    else if (m_editor != null)
                        m_editor.SaveFormula(m_objKey, m_sFormula);
                }
                buttonSave.Enabled = false;
                if (m_CloseOnSave)
                    Close();
            }
            catch (Exception exc)
            {
                Tracer.Exception(exc);
            }
            Tracer.FunctionEpilogue();
        }
    }
}
