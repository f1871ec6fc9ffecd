/*
 * Holds one state's caption, its XML node and the command values, condition and triggers built
 * from that node. The constructors record the caption and node, create the condition and build the
 * command and trigger lists. The PasteStateValues overloads and DelimitedState convert the state
 * to and from tab-separated rows: caption first, then command values in list order, then the
 * condition. A full row produced by DelimitedState() can therefore be pasted back. UpdateTriggers
 * writes trigger definitions into the node through the shared ModeData instance and rebuilds
 * Triggers from it, and CreateComponentCommandList lines the command list up with ModeData's
 * device command list.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Xml;

#endregion Usings

#region Namespaces

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
  #region StateHolder

  /// <summary>
  /// Class describing state names, temperatures and rates of change
  /// </summary>
  internal partial class StateHolder
  {
    #region Protected Fields

    /// <summary>
    /// The triggers associated to this state
    /// </summary>
    public List<TriggerFunctionEditCellValue> Triggers;

    /// <summary>
    /// The component cells associated to this state
    /// </summary>
    private List<ComponentCommand> m_stateComponentCommandList;

    /// <summary>
    /// Current caption, which the paste overloads can overwrite; OriginalCaption keeps the caption
    /// the state was built with.
    /// </summary>
    public string Caption;

    public string OriginalCaption;

    /// <summary>
    /// The state's XML node, shared by reference with any StateHolder copied from this one;
    /// BuildTriggerList and UpdateTriggers work through it.
    /// </summary>
    public XmlNode Value;

    /// <summary>
    /// A deep clone made by the main constructor, or null when no node was given; the copy
    /// constructor takes the source's clone by reference.
    /// </summary>
    public XmlNode OriginalValue;

    public int Index;

    public ConditionFunctionEditCellValue Condition;

    #endregion

    #region State XML Stuff

    /// <summary>
    /// Gets the command property conponent pairing list for this state
    /// </summary>
    public List<ComponentCommand> ComponentCommands
    {
      get
      {
        return m_stateComponentCommandList;
      }
    }

    #endregion


    #region StateHolder()

    /// <summary>
    /// Builds a holder over the same XML node as copy; Condition and both lists are rebuilt from
    /// Caption and that node instead of being taken from copy.
    /// </summary>
    public StateHolder( StateHolder copy )
    {
      Caption = copy.Caption;
      OriginalCaption = copy.OriginalCaption;
      Value = copy.Value;
      OriginalValue = copy.OriginalValue;
      Index = copy.Index;

      Condition = new ConditionFunctionEditCellValue( Caption, Value );

      BuildComponentCommandList();
      BuildTriggerList();
    }

    #endregion


    #region StateHolder

    /// <summary>
    /// Creates a new instance of the <see cref="StateHolder"/> class
    /// </summary>
    /// <param name="caption">Caption to use for this holder</param>
    /// <param name="value">XmlNode containing information regarding this state</param>
    public StateHolder(string caption, XmlNode value)
    {
      Caption = caption;
      OriginalCaption = caption;
      Value = value;
      if(value != null)
      {
        // Deep-cloned so later edits made through Value do not reach OriginalValue.
        OriginalValue = value.CloneNode(true);
      }
      else
      {
        OriginalValue = null;
      }

      Index = 0;

      Condition = new ConditionFunctionEditCellValue( caption, value );

      BuildComponentCommandList();
      BuildTriggerList();
    }

    #endregion

    #region ToString

    public override string ToString()
    {
      string result;

      // A null Caption is not equal to string.Empty and is returned as null; only an empty caption
      // gives "Unknown".
      if(Caption != string.Empty)
      {
        result = Caption;
      }
      else
      {
        result = "Unknown";
      }

      return result;
    }

    #endregion

    #region PasteStateValues

    public void PasteStateValues(ComponentTypeGroup _typeGroup, string _row, int _toValueIndex)
    {
      int index, count, listCounter, typeCounter;
      string[] fields = null;
      string[] separators = new string[] { "\t" };
      fields = _row.Split( separators, StringSplitOptions.None );

      index = 0;
      // A full row has the caption, one field per command and the condition. For example, with 3
      // commands, "A\t1\t2\t3\tC" has 5 fields, so Caption becomes A, all three commands get 1, 2
      // and 3 regardless of type group, and Condition gets C. Shorter rows, or any non-zero target
      // index, fill only commands of _typeGroup.
      if(_toValueIndex == 0 && fields.Length >= ( ComponentCommands.Count + 2 ))
      {
        count = 1;
      }
      else
      {
        count = 0;
      }

      bool handleTriggers = ( count == 1 );

      // The first field is the state state name
      if(fields.Length > 0 && _toValueIndex == 0)
      {
        Caption = fields[index];
        index++;
      }

      // We need to jump this caption if we are populating the second value in the communcato
      if(fields.Length > index)
      {
        // typeCounter numbers matching commands from 1, so a target index of 0 or 1 fills from the
        // first match. With index 2, row "x\ty" leaves the caption and first match alone and gives
        // x and y to the second and third matches. Surplus fields are ignored, and missing ones
        // leave later commands unchanged.
        typeCounter = 1;
        for(listCounter = 0; listCounter < ComponentCommands.Count && index < fields.Length; listCounter++)
        {
          if(handleTriggers || ComponentCommands[listCounter].TypeGroup == _typeGroup)
          {
            if(typeCounter >= _toValueIndex)
            {
              ComponentCommands[listCounter].Value = fields[index];
              index++;
            }

            typeCounter++;
          }
        }
      }

      if(handleTriggers)
      {
        // The condition is always the last field, which is why the full-row test needs two fields
        // beyond the command count.
        Condition.Value = fields[fields.Length - 1];
      }
    }

    public void PasteStateValues(ComponentTypeGroup _typeGroup, string _row)
    {
      PasteStateValues( _typeGroup, _row, 0 );
    }

    /// <summary>
    /// Copies command values pairwise by position up to the shorter list, then the condition;
    /// Caption is left unchanged.
    /// </summary>
    public void PasteStateValues(StateHolder _fromStateHolder)
    {
      for(int index = 0; index < _fromStateHolder.ComponentCommands.Count && index < ComponentCommands.Count; index++)
      {
        ComponentCommands[index].Value = _fromStateHolder.ComponentCommands[index].Value;
      }

      Condition.Value = _fromStateHolder.Condition.Value;
    }

    #endregion

    #region DelimitedState

    /// <summary>
    /// Produces the full row format that PasteStateValues accepts: caption, each command value and
    /// the condition (empty if null), all tab-separated and ending in CRLF.
    /// </summary>
    public string DelimitedState()
    {
      string result = null;
      result = Caption + "\t";
      foreach(ComponentCommand command in ComponentCommands)
      {
        result += command.Value + "\t";
      }

      result += ( Condition.Value != null ? Condition.Value : string.Empty );

      return result + "\r\n";
    }

    public string DelimitedState(ComponentTypeGroup _typeGroup)
    {
      string result = null;
      result = Caption + "\t";
      foreach(ComponentCommand command in ComponentCommands)
      {
        if(command.TypeGroup == _typeGroup)
        {
          result += command.Value + "\t";
        }
      }

      // Drops the trailing tab; with no matching commands, this removes the tab after the caption,
      // leaving just the caption.
      result = result.Substring( 0, result.Length - 1 );

      return result + "\r\n";
    }

    #endregion

    #region UpdateTriggers

    public void UpdateTriggers(List<TriggerDefinition> _triggers)
    {
      TriggerDefinition trigger = null;

      XmlNode state = Value;

      // Trigger nodes are cleared before each definition is written, and Triggers is rebuilt
      // afterwards so it matches the node.
      ModeData.Instance.ClearTriggers( state );

      foreach(TriggerDefinition trigger_loopVariable in _triggers)
      {
        trigger = trigger_loopVariable;
        ModeData.Instance.UpdateTriggerNode( state, trigger.Name, trigger.Formula, trigger.Actions );
      }

      BuildTriggerList();
    }

    #endregion

    #region BuildTriggerList

    public void BuildTriggerList()
    {
      TriggerFunctionEditCellValue tfecValue = null;
      XmlNodeList triggerNodeList = null;

      // Always replaces Triggers with a new list, which stays empty when Value is null.
      Triggers = new List<TriggerFunctionEditCellValue>();
      if(Value != null)
      {
        // The path is relative to Value, so it expects a State element under that node.
        triggerNodeList = Value.SelectNodes( "State/Triggers/Trigger" );
        if(triggerNodeList.Count == 0)
        {
          // No triggers so add in a default trigger
          tfecValue = new TriggerFunctionEditCellValue( Value, Caption, "Exit" );
          tfecValue.Formula = "{State_Synchronised}";

          tfecValue.Actions = new List<string>();
          tfecValue.Actions.Add( "NextState(  )" );
          Triggers.Add( tfecValue );
        }
        else
        {
          foreach(XmlNode triggerNode in triggerNodeList)
          {
            // One entry per trigger node, named by ModeData from that node.
            Triggers.Add( new TriggerFunctionEditCellValue( Value, Caption, ModeData.Instance.GetTriggerName( triggerNode ) ) );
          }
        }
      }
    }

    #endregion

    #region CreateComponentCommandList

    /// <summary>
    /// Method resposible for creating the component-command pair list ready for the state
    /// </summary>
    /// <param name="_componentCommandList"></param>
    private void CreateComponentCommandList(List<ComponentCommand> _componentCommandList)
    {
      int index;

      ComponentCommand SCC = null;
      List<ComponentCommand> devicesCommandList;
      ComponentCommand CC;
      ComponentCommand command = null;
      devicesCommandList = null;
      CC = null;
      SCC = null;

      // Sorts the caller's list in place before copying from it.
      _componentCommandList.Sort();

      if(ModeData.Instance.DevicesComponentCommandList != null)
      {
        foreach(ComponentCommand commandCell in _componentCommandList)
        {
          command = commandCell;

          // Only commands present in the device list are taken, and ones already held are skipped.
          if(ModeData.Instance.DevicesComponentCommandList.Contains( command ) && !m_stateComponentCommandList.Contains( command ))
          {
            m_stateComponentCommandList.Add( command );
          }
        }

        // Aligns the list with the device list by index, adding blank clones (Function false,
        // empty value, no command node) where a device command is missing. For example, devices
        // [A, B, C] and an input holding those same A and C give [A, C]; B's blank clone is then
        // inserted at 1, yielding [A, B', C].
        if(m_stateComponentCommandList.Count < ModeData.Instance.DevicesComponentCommandList.Count)
        {
          devicesCommandList = ModeData.Instance.DevicesComponentCommandList;
          for(index = 0; index < devicesCommandList.Count; index++)
          {
            // Past the end of the state list, the device command is appended as a blank clone.
            if(m_stateComponentCommandList.Count <= index)
            {
              SCC = devicesCommandList[index].Clone();
              SCC.Function = false;
              SCC.Value = string.Empty;
              SCC.CommandNode = null;
              m_stateComponentCommandList.Add( SCC );
            }
            else
            {
              // A mismatch under != inserts the blank clone at this index, shifting later entries
              // right so they can match the device list at later indices.
              if(m_stateComponentCommandList[index] != devicesCommandList[index])
              {
                CC = devicesCommandList[index].Clone();
                CC.Function = false;
                CC.Value = string.Empty;
                CC.CommandNode = null;
                m_stateComponentCommandList.Insert( index, CC );
              }
            }
          }
        }
      }
    }

    #endregion
  }

  #endregion
}

#endregion Namespaces
