#pragma warning restore 1591

using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.UserInterface;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
  /// <summary>
  /// Form for calculating split ratios.
  /// </summary>
  public class SplitRatioCalculator : Form
  {
    /// <summary>
    /// Key both loaded in the constructor and saved in OnOkClick.
    /// </summary>
    private static string GCFLOWREGISTRYKEY = "GCFlow";   // constant representing the registry key for GC flow

    // The 3 types of variable that can be specified as a parameter.
    public enum FieldTypes
    {
      /// <summary>
      /// Decides which of the three flow controls a RatioVariable is shown in and written back
      /// from.
      /// </summary>
      TubeTrap   = 0,  // Trap/Tube flow
      TubeSplit  = 1,  // Tube/Split flow
      TrapSplit  = 2   // Trap/Split flow
    }

    /// <summary>
    /// Passed to Localization as message identifiers.
    /// </summary>
    private enum MsgIds
    {
      WarningMsg = 0,
      InvalidValue = 1
    }

    /// <summary>
    /// Class for holding an individual variable from the json and its properties.
    /// This class should not have any private or interal members to ensure its fully serializable.
    /// </summary>
    public class RatioVariable
    {
      public string Caption;       // the caption to display on the calculator to the left of the numeric control.
      public string Key;           // Json key for the variable (Property Name)
      public double Value;         // Value stored in the method - both read from and written back to
      public bool   Enable;        // true if numeric control is enabled and so the value in the method will be changed
      public FieldTypes FieldType; // see FieldTypes above

      public RatioVariable(string _caption, string _key, double _value, bool _enable, FieldTypes _type)
      {
        Caption = _caption;
        Key = _key;
        Value = _value;
        Enable = _enable;
        FieldType = _type;
      }
    }

    /// <summary>
    /// Class for holding the pair of variables required by the calculator.
    /// This class is designed to be used as a combobox item, and is not related
    /// to the json deserialization.
    /// </summary>
    private class ListRatioVariableHolder
    {
      public string Caption;                 // the string to display in the combobox.
      /// <summary>
      /// The same array the caller passed in; changes to its elements reach the caller.
      /// </summary>
      public RatioVariable[] arrVars;        // the variables to show when this is selected - cannot be simply RatioVariable**

      public ListRatioVariableHolder(string caption, RatioVariable[] vars)
      {
        Caption = caption;
        arrVars = vars;
      }

      public override string ToString()
      {
        return Caption;
      }
    }

    /// <summary>
    /// The list of sample stages and the RatioVariable[] to populate them with.
    /// </summary>
    public List<RatioVariable[]> SampleStages
    {
      // Returns the arrays passed to the constructor, in combobox order; OnGetValuesClick updates
      // their elements in place.
      get
      {
        List<RatioVariable[]> all = new List<RatioVariable[]>(comboBoxSampleStages.Items.Count);
        foreach (object o in comboBoxSampleStages.Items)
        {
          ListRatioVariableHolder lvh = (ListRatioVariableHolder)o;
          all.Add(lvh.arrVars);
        }
        return all;
      }
    }

    /// <summary>
    /// Flow controls ordered from least to most recently edited. When a ratio changes, the
    /// candidate flow that sits earliest is the one recalculated, so the user's latest entries are
    /// kept.
    /// </summary>
    private List<Control> m_MRU = new List<Control>();
    private bool m_bSingleMFC = true;
    IFormulaValueProvider m_valueProvider;

    /// <summary>
    /// The stage arrays are kept, not copied. A null vp leaves the Get button disabled.
    /// </summary>
    public SplitRatioCalculator(List<KeyValuePair<string, RatioVariable[]>> allSampleStages, bool bSingleMFC, double dColFlow, IFormulaValueProvider vp, bool bMFCInstalled)
    {
      // If an exception is thrown while the dialog is being constructed
      // the code checks 'ok' and disposes if not 'ok' to avoid a resource leak.
      Bitmap warning = null;

      string sRTFContent = null;
      bool ok = false;
      try
      {
        m_valueProvider = vp;
        m_bSingleMFC = bSingleMFC;
        InitializeComponent();
        // Since we're creating this dialog programatically (as opposed to in designer) we need
        // reload the strings here.
        Localization.Localize(this, toolTips);

        // Set the initial font size for the dialog. Likely to be a different size based on the OS/screen res.
        this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);

        // Set the columnflow control - this is worked out from the method.
        // - No actual link back to the data - just for info.
        decimal decColFlow = (decimal)dColFlow;
        // Setting Value already fires OnFlowValueChanged, attached in InitializeComponent, before
        // any stage is loaded; that pass adds this control to m_MRU and runs CalculateSplits on
        // the zeroed flows. A dColFlow outside ±100000 makes the setter throw and construction
        // fails.
        numericUpDownColumnFlow.Value = decColFlow;
        decimal decColFlowCurrentPrecision = numericUpDownColumnFlow.Value; // set the precision to the current
        // Tag holds the value SetNumericValue restores when a result falls outside
        // Minimum..Maximum; here it is the method's column flow, not the stored one.
        numericUpDownColumnFlow.Tag = decColFlowCurrentPrecision;
        string val = "5.0"; // use the default if the value is not found in the registry.
        try // This should not matter as fall back is always 5.0
        {
          // If this throws, the "5.0" default above is applied; if it returns null or empty, the
          // column flow from the method stays.
          val = Preferences.LoadConfigSetting(GCFLOWREGISTRYKEY);
        }
        catch (Exception )
        {
        }
        if (!string.IsNullOrEmpty(val))
        {
          // Parsed with the current culture, the same one OnOkClick writes it with. Non-numeric or
          // out-of-range text throws and the dialog is not created.
          decimal decStoredColFlow = Convert.ToDecimal(val);
          numericUpDownColumnFlow.Value = decStoredColFlow;  // Use the stored value if there
        }
        // Fill the sample stage combobox
        foreach (KeyValuePair<string, RatioVariable[]> vs in allSampleStages)
        {
          comboBoxSampleStages.Items.Add(new ListRatioVariableHolder(vs.Key, vs.Value));
        }
        // Hide various controls depending on the number of sample stages.
        if (comboBoxSampleStages.Items.Count > 1)
        {
          comboBoxSampleStages.Visible = true;
          labelTDFlows.Visible = false;
        }
        else
        {
          comboBoxSampleStages.Visible = false;
          labelTDFlows.Visible = true;
        }
        comboBoxSampleStages.SelectedIndexChanged += this.OnSelectedSampleStageChanged;
        // Changing SelectedIndex from -1 to 0 fires the handler attached above. allSampleStages
        // must hold at least one entry; with none this throws and the form is disposed.
        comboBoxSampleStages.SelectedIndex = 0; // automatically sets the 3 numerics in the function

        // Set all the ratio values
        decimal decInletRatioCurrentPrecision = numericUpDownInletRatio.Value;
        // Read after the first stage's CalculateSplits, so these Tags hold that stage's ratios.
        numericUpDownInletRatio.Tag = decInletRatioCurrentPrecision;

        decimal decOutletRatioCurrentPrecision = numericUpDownOutletRatio.Value;
        numericUpDownOutletRatio.Tag = decOutletRatioCurrentPrecision;

        decimal decTotalRatioCurrentPrecision = numericUpDownTotalRatio.Value;
        numericUpDownTotalRatio.Tag = decTotalRatioCurrentPrecision;

        //------------------------------------------------------- 
        // Load the warning icon into the picture box
        //------------------------------------------------------- 
        warning = Properties.Resources.Warning;
        Color makeTransparent = Color.Magenta;
        // Every magenta pixel in the bitmap becomes transparent.
        warning.MakeTransparent(makeTransparent);
        pictureBoxWarning.Image = warning;

      
        //--------------------------------------------------
        // Prepare the RTF code for the warning information
        //--------------------------------------------------

        // startup code for warning rtf text (stores in sRTFContent)
        sRTFContent = string.Empty;


        // \ansicpg1252 makes the characters below 256 that EscapeUnicodeString copies unchanged be
        // read in code page 1252. \fs17 later is in half points, i.e. 8.5 pt.
        sRTFContent += @"{\rtf1\ansi\ansicpg1252\deff0\deflang2057{\fonttbl{\f0\fnil\fcharset0 Arial Unicode MS;}}";

        // Add font colors: 1 blue, 2 black, 3 red, 4 teal
        sRTFContent += @"{\colortbl ;\red0\green0\blue255;\red0\green0\blue0;\red255\green0\blue0;\red0\green128\blue128;}";
        // The default colour for text is black (\cf2); \fs17 sets the font size
        sRTFContent += @"{\*\generator TOF-DS;}\viewkind4\uc1\pard\cf2\lang1033\fs17 ";
        // If language is not English then expand the character spacing
        if (String.Compare(Preferences.Language,"en",true) != 0)
        {
          // \expndtw60 widens spacing by 60 twips (3 pt); \expnd15 is the same setting in quarter
          // points. Only a Language of exactly "en", in any case, skips this, so "en-US" still
          // gets it.
          sRTFContent += @"\ltrch\expnd15\expndtw60";
        }

        object[] _params = { };
    
        // The warning message takes no format arguments; \par ends its paragraph before the
        // closing brace.
        sRTFContent += (EscapeUnicodeString(Localization.LocalizeString(MsgIds.WarningMsg, _params)) + "\\par");
        
        // end warning RTF text
        sRTFContent += "}";
     
        // Since the .Net custom control (RichTextBox) does not support Unicode, we need to do conversion
        richTextBoxWarning.Rtf = sRTFContent;
        // Get needs a value provider to read from and is shown only when an MFC is installed.
        buttonGet.Enabled = m_valueProvider != null;
        buttonGet.Visible = bMFCInstalled;
        ok = true;
      }
      finally
      {
        if ( ok == false )
        {
          // Releases what InitializeComponent built before the exception reaches the caller.
          base.Dispose(true);
        }
      }
    }

    /// <summary>
    /// Disconnect the event handlers and dispose the form.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          RemoveEventHandlers();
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
    /// Disconnect all the events connected with the form.
    /// </summary>
    private void RemoveEventHandlers()
    {
      buttonOK.Click -= OnOkClick;
    }


    /// <summary>
    /// 
    /// Our RichTextBox is a .Net custom control which does not support Unicode; so we need to do conversion in order to let it display \Unicode string correctly
    /// 
    /// </summary>
    /// <param name="_text"></param>
    /// <returns></returns>
    string EscapeUnicodeString( string _text )
    {
      System.Text.StringBuilder sb = null;
      sb = new System.Text.StringBuilder();
      for (int i = 0; i < _text.Length; i++)
      {
        // Each UTF-16 code unit is handled alone, so a character outside the BMP arrives as two
        // surrogate units, each escaped separately.
        uint charVal = (uint)_text[i];
        if (charVal >= 256)
        {
          sb.Append("\\u" + charVal + "?");
        }
        else
        {
          sb.Append(_text[i]);
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// Writes the three flow controls back into the stage held in comboBoxSampleStages.Tag; with a
    /// null Tag nothing is written. A disabled variable keeps its method value.
    /// </summary>
    private void UpdateStoredItem()
    {
      if (comboBoxSampleStages.Tag != null)
      {
        ListRatioVariableHolder lvh = (ListRatioVariableHolder)comboBoxSampleStages.Tag;
        for (int i = 0; i < lvh.arrVars.Length; ++i)
        {
          if (!lvh.arrVars[i].Enable)
          {
            continue;
          }
          if (lvh.arrVars[i].FieldType == FieldTypes.TubeTrap)
          {
            decimal val = numericUpDownTrapTubeDesorb.Value;
            lvh.arrVars[i].Value = (double)val;
          }
          else if (lvh.arrVars[i].FieldType == FieldTypes.TubeSplit)
          {
            decimal val = numericUpDownSplitTubeDesorb.Value;
            lvh.arrVars[i].Value = (double)val;
          }
          else if (lvh.arrVars[i].FieldType == FieldTypes.TrapSplit)
          {
            decimal val = numericUpDownSplitTrapDesorb.Value;
            lvh.arrVars[i].Value = (double)val;
          }
        }
      }
    }


    /// <summary>
    /// Updates the variables stored in the current SelectStage.
    /// Retrieves the new variables from the combobox.
    /// Repopulates the controls with values from the new variables.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnSelectedSampleStageChanged(object sender, System.EventArgs e)
    {
      int decZero = 0;
      Tracer.FunctionPrologue();
      try
      {
        // Turn off event handling while setting numeric controls.
        numericUpDownColumnFlow.ValueChanged -= this.OnFlowValueChanged;
        numericUpDownTrapTubeDesorb.ValueChanged -= this.OnFlowValueChanged;
        numericUpDownSplitTubeDesorb.ValueChanged -= this.OnFlowValueChanged;
        numericUpDownSplitTrapDesorb.ValueChanged -= this.OnFlowValueChanged;
        numericUpDownInletRatio.ValueChanged -= this.OnInletRatioValueChanged;
        numericUpDownOutletRatio.ValueChanged -= this.OnOutletRatioValueChanged;
        numericUpDownTotalRatio.ValueChanged -= this.OnTotalRatioValueChanged;

        // Note: We need to set all numeric controls back to zero whenever we change sample stage.
        // This avoids "rounding" overflows when the precision of the arrVars changes.
        UpdateStoredItem();
        comboBoxSampleStages.Tag = comboBoxSampleStages.SelectedItem;

        numericUpDownTrapTubeDesorb.Value = (decimal)decZero;
        numericUpDownSplitTubeDesorb.Value = (decimal)decZero;
        numericUpDownSplitTrapDesorb.Value = (decimal)decZero;

        ListRatioVariableHolder lvh = (ListRatioVariableHolder)comboBoxSampleStages.SelectedItem;
        bool[] show = { false, false, false };
        // If a stage lists two variables of the same FieldType, the later one wins. A type not
        // listed keeps its zero and is hidden below.
        for (int i = 0; i < lvh.arrVars.Length; ++i)
        {
          if (lvh.arrVars[i].FieldType == FieldTypes.TubeTrap)
          {
            labelTrapTubeDesorb.Text = lvh.arrVars[i].Caption;
            // A value outside ±100000 makes the setter throw; the catch below traces it, the rest
            // of this stage stays unloaded and the handlers are still re-attached.
            decimal value = (decimal)lvh.arrVars[i].Value;
            numericUpDownTrapTubeDesorb.Value = value;
            // Tag is taken before the Enable check, so it holds the method value even when the
            // control is then shown as zero.
            decimal currentPrecision = numericUpDownTrapTubeDesorb.Value;
            numericUpDownTrapTubeDesorb.Tag = currentPrecision;
            numericUpDownTrapTubeDesorb.Enabled = lvh.arrVars[i].Enable;
            // A disabled field shows zero; a zero trap flow gives an inlet ratio of 1.
            // RatioVariable.Value itself is left unchanged.
            if (!numericUpDownTrapTubeDesorb.Enabled)
            {
              decimal value2 = (decimal)decZero;
              numericUpDownTrapTubeDesorb.Value = value2;
            }
            show[0] = true;
          }
          else if (lvh.arrVars[i].FieldType == FieldTypes.TubeSplit)
          {
            labelSplitTubeDesorb.Text = lvh.arrVars[i].Caption;
            decimal value = (decimal)lvh.arrVars[i].Value;
            numericUpDownSplitTubeDesorb.Value = value;
            decimal currentPrecision = numericUpDownSplitTubeDesorb.Value;
            numericUpDownSplitTubeDesorb.Tag = currentPrecision;
            numericUpDownSplitTubeDesorb.Enabled = lvh.arrVars[i].Enable;
            if (!numericUpDownSplitTubeDesorb.Enabled)
            {
              decimal value2 = (decimal)decZero;
              numericUpDownSplitTubeDesorb.Value = value2;
            }
            show[1] = true;
          }
          else if (lvh.arrVars[i].FieldType == FieldTypes.TrapSplit)
          {
            labelSplitTrapDesorb.Text = lvh.arrVars[i].Caption;
            decimal value = (decimal)lvh.arrVars[i].Value;
            numericUpDownSplitTrapDesorb.Value = value;
            decimal currentPrecision = numericUpDownSplitTrapDesorb.Value;
            numericUpDownSplitTrapDesorb.Tag = currentPrecision;
            numericUpDownSplitTrapDesorb.Enabled = lvh.arrVars[i].Enable;
            if (!numericUpDownSplitTrapDesorb.Enabled)
            {
              decimal value2 = (decimal)decZero;
              numericUpDownSplitTrapDesorb.Value = value2;
            }
            show[2] = true;
          }
        }

        // For the moment hide all controls that are not relevant - actually we could set to zero and disable.
        labelTrapTubeDesorb.Visible = show[0];
        numericUpDownTrapTubeDesorb.Visible = show[0];
        labelSplitTubeDesorb.Visible = show[1];
        numericUpDownSplitTubeDesorb.Visible = show[1];
        labelSplitTrapDesorb.Visible = show[2];
        numericUpDownSplitTrapDesorb.Visible = show[2];

        // Reset the MRU.  This probably does not matter.
        m_MRU.Clear();
        m_MRU.Add(numericUpDownSplitTrapDesorb); // drop trap first
        m_MRU.Add(numericUpDownSplitTubeDesorb); // then tube - this is the 'new' variables in the method.
        m_MRU.Add(numericUpDownTrapTubeDesorb);  // then TrapTube
        m_MRU.Add(numericUpDownColumnFlow);      // only drop column if nothing else has been entered.

        CalculateSplits();
      }
      catch (Exception ex)
      {
        Tracer.Exception(ex);
      }
      finally
      {
        // Turn on event handling while setting numeric controls.
        numericUpDownColumnFlow.ValueChanged += this.OnFlowValueChanged;
        numericUpDownTrapTubeDesorb.ValueChanged += this.OnFlowValueChanged;
        numericUpDownSplitTubeDesorb.ValueChanged += this.OnFlowValueChanged;
        numericUpDownSplitTrapDesorb.ValueChanged += this.OnFlowValueChanged;
        numericUpDownInletRatio.ValueChanged += this.OnInletRatioValueChanged;
        numericUpDownOutletRatio.ValueChanged += this.OnOutletRatioValueChanged;
        numericUpDownTotalRatio.ValueChanged += this.OnTotalRatioValueChanged;
      }
      Tracer.FunctionEpilogue();
    }
    /// <summary>
    /// Do the appropriate calculations on change of one of sample stage flows.
    /// Updates the MRU so the last depositor will be calculated second time.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnFlowValueChanged(object sender, System.EventArgs e)
    {
      Tracer.FunctionPrologue();
      try
      {
        // Turn off event handling while setting numeric controls.
        numericUpDownColumnFlow.ValueChanged -= this.OnFlowValueChanged;
        numericUpDownTrapTubeDesorb.ValueChanged -= this.OnFlowValueChanged;
        numericUpDownSplitTubeDesorb.ValueChanged -= this.OnFlowValueChanged;
        numericUpDownSplitTrapDesorb.ValueChanged -= this.OnFlowValueChanged;
        numericUpDownInletRatio.ValueChanged -= this.OnInletRatioValueChanged;
        numericUpDownOutletRatio.ValueChanged -= this.OnOutletRatioValueChanged;
        numericUpDownTotalRatio.ValueChanged -= this.OnTotalRatioValueChanged;

        // the MRU list has entries that have not been updated
        if (m_MRU.Contains((Control)sender))
        {
          m_MRU.Remove((Control)sender);
        }

        // add the current one at the end as the most recent
        m_MRU.Add((Control)sender);

        // With a single MFC the trap and split tube flows are kept equal
        if (m_bSingleMFC == true)
        {
          // The user can only change one of these controls at once
          if(sender == numericUpDownTrapTubeDesorb)
          {
            decimal newTrapTube = numericUpDownTrapTubeDesorb.Value;
            // if this value is OUTSIDE the range of valid values for control of tube split then there's a problem.
            SetNumericValue(numericUpDownSplitTubeDesorb, newTrapTube);
          }
          else if (sender == numericUpDownSplitTubeDesorb)
          {
            decimal newSplitTube = numericUpDownSplitTubeDesorb.Value;
            SetNumericValue(numericUpDownTrapTubeDesorb, newSplitTube);
          }
        }

        CalculateSplits();
      }
      catch (Exception ex)
      {
        Tracer.Exception(ex);
      }
      finally
      {
        // Turn on event handling while setting numeric controls.
        numericUpDownColumnFlow.ValueChanged += this.OnFlowValueChanged;
        numericUpDownTrapTubeDesorb.ValueChanged += this.OnFlowValueChanged;
        numericUpDownSplitTubeDesorb.ValueChanged += this.OnFlowValueChanged;
        numericUpDownSplitTrapDesorb.ValueChanged += this.OnFlowValueChanged;
        numericUpDownInletRatio.ValueChanged += this.OnInletRatioValueChanged;
        numericUpDownOutletRatio.ValueChanged += this.OnOutletRatioValueChanged;
        numericUpDownTotalRatio.ValueChanged += this.OnTotalRatioValueChanged;
      }
      Tracer.FunctionEpilogue();
    }

    /// <summary>
    /// Chains OnValueChanged to either split or trap from inlet.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnInletRatioValueChanged(object sender, System.EventArgs e)
    {
      Tracer.FunctionPrologue();
      try
      {
        // Turn off event handling while setting numeric controls.
        numericUpDownColumnFlow.ValueChanged -= this.OnFlowValueChanged;
        numericUpDownTrapTubeDesorb.ValueChanged -= this.OnFlowValueChanged;
        numericUpDownSplitTubeDesorb.ValueChanged -= this.OnFlowValueChanged;
        numericUpDownSplitTrapDesorb.ValueChanged -= this.OnFlowValueChanged;
        numericUpDownInletRatio.ValueChanged -= this.OnInletRatioValueChanged;
        numericUpDownOutletRatio.ValueChanged -= this.OnOutletRatioValueChanged;
        numericUpDownTotalRatio.ValueChanged -= this.OnTotalRatioValueChanged;


        // IndexOf gives -1 for a control missing from m_MRU, which ranks it as least recent, so
        // that control is the one recalculated.
        int iSplitTubeIdxMRU = m_MRU.IndexOf(numericUpDownSplitTubeDesorb);
        int iTrapTubeIdxMRU = m_MRU.IndexOf(numericUpDownTrapTubeDesorb);
        // Split tube edited less recently than trap tube: recompute the split tube flow and keep
        // the trap tube flow, otherwise the reverse.
        if (iSplitTubeIdxMRU < iTrapTubeIdxMRU)
        {
          SplitFromInlet();
        }
        else
        {
          TrapFromInlet();
        }
      }
      catch (Exception ex)
      {
        Tracer.Exception(ex);
      }
      finally
      {
        // Turn on event handling while setting numeric controls.
        numericUpDownColumnFlow.ValueChanged += this.OnFlowValueChanged;
        numericUpDownTrapTubeDesorb.ValueChanged += this.OnFlowValueChanged;
        numericUpDownSplitTubeDesorb.ValueChanged += this.OnFlowValueChanged;
        numericUpDownSplitTrapDesorb.ValueChanged += this.OnFlowValueChanged;
        numericUpDownInletRatio.ValueChanged += this.OnInletRatioValueChanged;
        numericUpDownOutletRatio.ValueChanged += this.OnOutletRatioValueChanged;
        numericUpDownTotalRatio.ValueChanged += this.OnTotalRatioValueChanged;
      }
      Tracer.FunctionEpilogue();
    }

    /// <summary>
    /// Calculate Splits or column on change of outlet ratio value
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnOutletRatioValueChanged(object sender, System.EventArgs e)
    {
      Tracer.FunctionPrologue();
      try
      {
        // Turn off event handling while setting numeric controls.
        numericUpDownColumnFlow.ValueChanged -= this.OnFlowValueChanged;
        numericUpDownTrapTubeDesorb.ValueChanged -= this.OnFlowValueChanged;
        numericUpDownSplitTubeDesorb.ValueChanged -= this.OnFlowValueChanged;
        numericUpDownSplitTrapDesorb.ValueChanged -= this.OnFlowValueChanged;
        numericUpDownInletRatio.ValueChanged -= this.OnInletRatioValueChanged;
        numericUpDownOutletRatio.ValueChanged -= this.OnOutletRatioValueChanged;
        numericUpDownTotalRatio.ValueChanged -= this.OnTotalRatioValueChanged;


        int iSplitTrapIdxMRU = m_MRU.IndexOf(numericUpDownSplitTrapDesorb);
        int iColumnIdxMRU = m_MRU.IndexOf(numericUpDownColumnFlow);
        // Split-trap edited less recently than column flow: recompute split-trap and keep the
        // column flow, otherwise the reverse.
        if (iSplitTrapIdxMRU < iColumnIdxMRU)
        {
          SplitTrapFromOutlet();
        }
        else
        {
          ColumnFromOutlet();
        }
      }
      catch (Exception ex)
      {
        Tracer.Exception(ex);
      }
      finally
      {
        // Turn on event handling while setting numeric controls.
        numericUpDownColumnFlow.ValueChanged += this.OnFlowValueChanged;
        numericUpDownTrapTubeDesorb.ValueChanged += this.OnFlowValueChanged;
        numericUpDownSplitTubeDesorb.ValueChanged += this.OnFlowValueChanged;
        numericUpDownSplitTrapDesorb.ValueChanged += this.OnFlowValueChanged;
        numericUpDownInletRatio.ValueChanged += this.OnInletRatioValueChanged;
        numericUpDownOutletRatio.ValueChanged += this.OnOutletRatioValueChanged;
        numericUpDownTotalRatio.ValueChanged += this.OnTotalRatioValueChanged;
      }
      Tracer.FunctionEpilogue();
    }

    /// <summary>
    /// Chains OnFlowValueChanged with the appropriate calculations depending on MRU.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnTotalRatioValueChanged(object sender, System.EventArgs e)
    {
      Tracer.FunctionPrologue();
      try
      {
        // Turn off event handling while setting numeric controls.
        numericUpDownColumnFlow.ValueChanged -= this.OnFlowValueChanged;
        numericUpDownTrapTubeDesorb.ValueChanged -= this.OnFlowValueChanged;
        numericUpDownSplitTubeDesorb.ValueChanged -= this.OnFlowValueChanged;
        numericUpDownSplitTrapDesorb.ValueChanged -= this.OnFlowValueChanged;
        numericUpDownInletRatio.ValueChanged -= this.OnInletRatioValueChanged;
        numericUpDownOutletRatio.ValueChanged -= this.OnOutletRatioValueChanged;
        numericUpDownTotalRatio.ValueChanged -= this.OnTotalRatioValueChanged;


        int iSplitTubeTotalIdxMRU = m_MRU.IndexOf(numericUpDownSplitTubeDesorb);
        int iTrapTubeTotalIdxMRU = m_MRU.IndexOf(numericUpDownTrapTubeDesorb);
        int iSplitTrapTotalIdxMRU = m_MRU.IndexOf(numericUpDownSplitTrapDesorb);
        int iColumnTotalIdxMRU = m_MRU.IndexOf(numericUpDownColumnFlow);
        // Recompute the least recently edited of the four flows; when indexes are equal the
        // earlier branch wins.
        if (iSplitTubeTotalIdxMRU < iTrapTubeTotalIdxMRU && iSplitTubeTotalIdxMRU < iSplitTrapTotalIdxMRU && iSplitTubeTotalIdxMRU < iColumnTotalIdxMRU)
        {
          SplitTubeFromTotal();
        }
        else if (iTrapTubeTotalIdxMRU < iSplitTrapTotalIdxMRU && iTrapTubeTotalIdxMRU < iColumnTotalIdxMRU)
        {
          TrapFromTotal();
        }
        else if (iSplitTrapTotalIdxMRU < iColumnTotalIdxMRU)
        {
          SplitTrapFromTotal();
        }
        else
        {
          ColumnFromTotal();
        }
      }
      catch (Exception ex)
      {
        Tracer.Exception(ex);
      }
      finally
      {
        // Turn on event handling while setting numeric controls.
        numericUpDownColumnFlow.ValueChanged += this.OnFlowValueChanged;
        numericUpDownTrapTubeDesorb.ValueChanged += this.OnFlowValueChanged;
        numericUpDownSplitTubeDesorb.ValueChanged += this.OnFlowValueChanged;
        numericUpDownSplitTrapDesorb.ValueChanged += this.OnFlowValueChanged;
        numericUpDownInletRatio.ValueChanged += this.OnInletRatioValueChanged;
        numericUpDownOutletRatio.ValueChanged += this.OnOutletRatioValueChanged;
        numericUpDownTotalRatio.ValueChanged += this.OnTotalRatioValueChanged;
      }
      Tracer.FunctionEpilogue();

    }

    /// <summary>
    /// Gets values from method.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnGetValuesClick(object sender, EventArgs e)
    {
      Tracer.FunctionPrologue();
      try
      {
        if (m_valueProvider != null)
        {
          // Every stage is refreshed, not only the one shown.
          foreach (Object o in comboBoxSampleStages.Items)
          {
            ListRatioVariableHolder lvh = (ListRatioVariableHolder)o;
            RatioVariable[] arrVars = lvh.arrVars;
            for (int i = 0; i < arrVars.Length; ++i)
            {
              RatioVariable var = arrVars[i];
              string valTemp = m_valueProvider.GetVariableValue(var.Key);
              double val;
              // TryParse uses the current culture; a key with no numeric value, including null,
              // keeps the variable's old value.
              if (double.TryParse(valTemp, out val))
              {
                // Update the variable
                var.Value = val;
              }
            }
          }

          // Force a repopulation of the controls from the new variables.
          comboBoxSampleStages.Tag = null; // Force an update of the properties stored in the selected sample stage.
          // Called directly because SelectedIndex does not change, so SelectedIndexChanged would
          // not fire.
          OnSelectedSampleStageChanged(comboBoxSampleStages, null);
        }
      }
      catch (Exception ex)
      {
        Tracer.Exception(ex);
      }

      Tracer.FunctionEpilogue();

    }

    /// <summary>
    /// Store the GC flow from the OK button click.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnOkClick(object sender, System.EventArgs e)
    {
      Tracer.FunctionPrologue();
      try
      {
        UpdateStoredItem(); // The shown stage's flows go back into its variables
        decimal decGcFlow = this.numericUpDownColumnFlow.Value; // Load the user-entered flow value
        // Written with the current culture, matching the constructor's Convert.ToDecimal. buttonOK
        // has DialogResult OK, so the dialog still closes if this throws.
        Preferences.SaveConfigSetting(GCFLOWREGISTRYKEY, Convert.ToString(decGcFlow));
      }
      catch (Exception ex)
      {
        Tracer.Exception(ex);
      }

      Tracer.FunctionEpilogue();
    }

    /// <summary>
    /// Update a numeric control to the desired value.
    /// </summary>
    /// <param name="nud"></param>
    /// <param name="value"></param>
    void SetNumericValue(NumericUpDown nud, decimal value)
    {
      // If one of the values is outside of the valid range for the corresponding nud
      // overflow or argument exceptions can be generated in the calculations and in the setting of the numerics.
      if (!(value < nud.Minimum || value > nud.Maximum))
      {
        // Bounds are inclusive. Tag follows Value so the next rejection restores this value.
        nud.Value = value;
        nud.Tag = value;
      }
      else // Show a message and reset the values.
      {
        Localization.LocalizeMsgBox(this, MsgIds.InvalidValue,
                        MessageBoxIcon.Warning, value, nud.Minimum, nud.Maximum);
        // Tag must already hold a decimal here: the last value accepted for this control.
        nud.Value = (decimal)nud.Tag;
      }
    }

    /// <summary>
    /// Calculate the new split ratios from the flows shown in the controls.
    /// Purely visual - no change to method
    /// </summary>
    private void CalculateSplits()
    {
      int value = 1;
      int zeroValue = 0;

      decimal dratioInlet = value;
      // A zero trap flow would divide by zero; the inlet ratio is shown as 1 instead.
      if (numericUpDownTrapTubeDesorb.Value != zeroValue)
      {
        double dTrapTube = (double)numericUpDownTrapTubeDesorb.Value;
        double dSplitTube = (double)numericUpDownSplitTubeDesorb.Value;
        // (trap + split) / trap, e.g. trap 2 and split 18 give 10. Trap 0.001 with split 10000
        // gives 10000001, above the ratio Maximum of 1000000, so SetNumericValue rejects it.
        dratioInlet = (decimal)((dTrapTube + dSplitTube) / dTrapTube);   // v1.2.9 overflow earlier than exception
      }
      SetNumericValue(numericUpDownInletRatio, dratioInlet);

      decimal dratioOutlet = zeroValue;
      // A zero column flow shows an outlet ratio of 0.
      if (numericUpDownColumnFlow.Value != zeroValue)
      {
        decimal dColFlow = numericUpDownColumnFlow.Value;
        decimal dSplitTrap = numericUpDownSplitTrapDesorb.Value;
        decimal dGCFlow = numericUpDownColumnFlow.Value;
        // (column + split-trap) / column, e.g. column 1.5 and split-trap 13.5 give 10.
        dratioOutlet = (decimal)(((double)dColFlow + (double)dSplitTrap)/(double)dGCFlow);       // v1.2.9 overflow here earlier than exception
        SetNumericValue(numericUpDownOutletRatio, dratioOutlet);
      }
      else
      {
        decimal dratioOutletZero = zeroValue;
        SetNumericValue(numericUpDownOutletRatio, dratioOutletZero);
      }
      // Uses the computed ratios, not what the controls accepted. With trap 2, split 18, column
      // 1.5 and split-trap 13.5 the ratios are 10, 10 and 100; a zero column flow makes the total
      // 0.
      decimal dratioTotal = dratioInlet * dratioOutlet;           // v1.2.9 overflow here earlier than the exception above; zero column flow could cause that
      SetNumericValue(numericUpDownTotalRatio, dratioTotal);
    }

    /// <summary>
    /// From the outlet ratio split trap desorb
    /// </summary>
    private void SplitTrapFromOutlet()
    {
      decimal outletRatio = numericUpDownOutletRatio.Value;
      decimal gcFlow = numericUpDownColumnFlow.Value;
      // outlet × column − column, e.g. outlet 10 and column 1.5 give 13.5.
      decimal newSplitTrapVal = (decimal)((double)(outletRatio * gcFlow) - (double)numericUpDownColumnFlow.Value);
      SetNumericValue(numericUpDownSplitTrapDesorb, newSplitTrapVal);
    }

    /// <summary>
    /// From the outlet ratio and the split trap calculate column flow
    /// </summary>
    private void ColumnFromOutlet()
    {
      int value = 1;
      int zeroValue = 0;

      decimal outletRatio = numericUpDownOutletRatio.Value;
      decimal newGCFlow;

      // An outlet ratio of 1 would divide by zero below; the column flow is set to 0.
      if (outletRatio != value)
      {
        decimal calcGCFlow = (decimal)((double)outletRatio - 1);   // v.1.28.9 overflow errors here
        // split-trap / (outlet − 1), e.g. 13.5 / 9 = 1.5.
        newGCFlow = numericUpDownSplitTrapDesorb.Value / calcGCFlow;
        SetNumericValue(numericUpDownColumnFlow, newGCFlow);
      }
      else
      {
        newGCFlow = zeroValue;
        SetNumericValue(numericUpDownColumnFlow, newGCFlow);
      }
    }

    /// <summary>
    /// From the inlet calculate split tube desorb
    /// </summary>
    private void SplitFromInlet()
    {
      decimal inlet = numericUpDownInletRatio.Value;
      decimal tubTrap = numericUpDownTrapTubeDesorb.Value;

      decimal newFlow = inlet * tubTrap;
      // inlet × trap − trap, e.g. 10 × 2 − 2 = 18.
      decimal newSplitTube = (decimal)((double)newFlow - (double)numericUpDownTrapTubeDesorb.Value);
      SetNumericValue(numericUpDownSplitTubeDesorb, newSplitTube);

      // With a single MFC the trap flow is then copied from the new split flow so both stay equal.
      if (m_bSingleMFC == true)
      {
        decimal newTrapTube = numericUpDownSplitTubeDesorb.Value;
        SetNumericValue(numericUpDownTrapTubeDesorb, newTrapTube);
      }
    }

    /// <summary>
    /// From the inlet calculate the trap flow during tube desorb
    /// </summary>
    private void TrapFromInlet()
    {
      int value = 1;
      int zeroValue = 0;

      decimal inlet = numericUpDownInletRatio.Value;
      decimal newTubeTrap;

      // An inlet ratio of 1 would divide by zero below; the trap flow is set to 0.
      if (inlet != value)
      {
        decimal calcTrapTube = (decimal)((double)inlet - 1); 
        // split / (inlet − 1), e.g. 18 / 9 = 2.
        newTubeTrap = numericUpDownSplitTubeDesorb.Value / calcTrapTube;
        SetNumericValue(numericUpDownTrapTubeDesorb, newTubeTrap);
      }
      else
      {
        newTubeTrap = zeroValue;
        SetNumericValue(numericUpDownTrapTubeDesorb, newTubeTrap);
      }
      // With a single MFC the split flow is then copied from the new trap flow so both stay equal.
      if (m_bSingleMFC == true)
      {
        decimal newSplitTube = numericUpDownTrapTubeDesorb.Value;
        SetNumericValue(numericUpDownSplitTubeDesorb, newSplitTube);
      }
    }

    /// <summary>
    /// From the total ratio and the TrapTube and SplitTube calculate the OutletRatio.
    /// Then from the OutletRatio calculate the SplitTrap.
    /// </summary>
    private void SplitTrapFromTotal()
    {
      int zeroValue = 0;

      decimal totalRatio = numericUpDownTotalRatio.Value;

      decimal valtotalRatioLocked;

      // The inlet ratio is rebuilt from the flows; a zero trap flow sets it to 0 here, which
      // forces the outlet ratio to 0.
      if (numericUpDownTrapTubeDesorb.Value != zeroValue)
      {
        decimal trapTubeValue = numericUpDownTrapTubeDesorb.Value;
        decimal splitTubeValue = numericUpDownSplitTubeDesorb.Value;
        decimal trapTubeValue2 = numericUpDownTrapTubeDesorb.Value;
        valtotalRatioLocked = (decimal)(((double)trapTubeValue + (double)splitTubeValue)/(double)trapTubeValue2);  // v1.2.9 overflow earlier than exception here
      }
      else
      {
        valtotalRatioLocked = zeroValue;
      }

      if (valtotalRatioLocked != zeroValue)
      {
        // total / inlet, e.g. 100 / 10 = 10.
        decimal newVal = totalRatio / valtotalRatioLocked;  // v.1.28.9 Overflow here earlier than exception
        SetNumericValue(numericUpDownOutletRatio, newVal);
      }
      else
      {
        decimal newVal = zeroValue;
        SetNumericValue(numericUpDownOutletRatio, newVal);
      }
      // Must follow the outlet update because it reads the outlet ratio back from its control.
      SplitTrapFromOutlet();
    }

    /// <summary>
    /// From the total ratio and the TrapTube and SplitTube calculate the OutletRatio.
    /// Then from the OutletRatio calculate the GCFlow.
    /// </summary>
    private void ColumnFromTotal()
    {
      int zeroValue = 0; ;

      decimal totalRatio = numericUpDownTotalRatio.Value;

      decimal valtotalRatioLocked;

      if (numericUpDownTrapTubeDesorb.Value != zeroValue)
      {
        decimal trapTubeValue = numericUpDownTrapTubeDesorb.Value;
        decimal splitTubeValue = numericUpDownSplitTubeDesorb.Value;
        decimal trapTubeValue2 = numericUpDownTrapTubeDesorb.Value;

        valtotalRatioLocked = (decimal)(((double)trapTubeValue + (double)splitTubeValue)/(double)trapTubeValue2); // v1.2.9 overflow again earlier than exception
      }
      else
      {
        valtotalRatioLocked = zeroValue;
      }

      if (valtotalRatioLocked != zeroValue)
      {
        decimal newVal = totalRatio / valtotalRatioLocked; // v.1.28.9 Overflow here earlier than exception
        SetNumericValue(numericUpDownOutletRatio, newVal);
      }
      else
      {
        decimal newVal = zeroValue;
        SetNumericValue(numericUpDownOutletRatio, newVal);
      }
      // Must follow the outlet update because it reads the outlet ratio back from its control.
      ColumnFromOutlet();
    }

    /// <summary>
    /// From the total ratio and the SplitTrap and GCFlow calculate the InletRatio.
    /// Then from the InletRatio calculate the SplitTube.
    /// </summary>
    private void SplitTubeFromTotal()
    {
      int zeroValue = 0;

      decimal totalRatio = numericUpDownTotalRatio.Value;

      decimal valtotalRatioLocked;

      // The outlet ratio is rebuilt from the flows; a zero column flow sets it to 0 here, which
      // forces the inlet ratio to 0.
      if (numericUpDownColumnFlow.Value != zeroValue)
      {
        decimal columnFlow = numericUpDownColumnFlow.Value; 
        decimal splitTrap = numericUpDownSplitTrapDesorb.Value;
        decimal columnFlow2 = numericUpDownColumnFlow.Value;

        valtotalRatioLocked = (decimal)(((double)columnFlow + (double)splitTrap) / (double)columnFlow2);  // v1.2.9 Overflow earlier than Exception here
      }
      else
      {
        valtotalRatioLocked = zeroValue;
      }

      if (valtotalRatioLocked != zeroValue)
      {
        // total / outlet, e.g. 100 / 10 = 10.
        decimal newVal = totalRatio / valtotalRatioLocked;  // v.1.28.9 Overflow here earlier than exception
        SetNumericValue(numericUpDownInletRatio, newVal);
      }
      else
      {
        decimal newVal = zeroValue;
        SetNumericValue(numericUpDownInletRatio, newVal);
      }
      // Must follow the inlet update because it reads the inlet ratio back from its control.
      SplitFromInlet();
    }

    /// <summary>
    /// From the total ratio and the SplitTrap and GCFlow calculate the InletRatio.
    /// Then from the InletRatio calculate the TrapTube.
    /// </summary>
    private void TrapFromTotal()
    {
      int zeroValue = 0; 

      decimal totalRatio = numericUpDownTotalRatio.Value;

      decimal valtotalRatioLocked;

      if (numericUpDownColumnFlow.Value != zeroValue)
      {
        decimal columnFlow = numericUpDownColumnFlow.Value;
        decimal splitTrap = numericUpDownSplitTrapDesorb.Value;
        decimal columnFlow2 = numericUpDownColumnFlow.Value;

        valtotalRatioLocked = (decimal)(((double)columnFlow + (double)splitTrap) / (double)columnFlow2); // v1.2.9 Overflow earlier than Exception here
      }
      else
      {
        valtotalRatioLocked = zeroValue;
      }

      decimal inlet;
      if (valtotalRatioLocked != zeroValue)
      {
        decimal newVal = totalRatio / valtotalRatioLocked; // v.1.28.9 Overflow here earlier than exception
        SetNumericValue(numericUpDownInletRatio, newVal);
      }
      else
      {
        inlet = zeroValue;
        SetNumericValue(numericUpDownInletRatio, inlet);
      }

      // Must follow the inlet update because it reads the inlet ratio back from its control.
      TrapFromInlet();
    }

    #region Windows Form Designer generated code

    private System.ComponentModel.Container components;
    private System.Windows.Forms.ToolTip toolTips;
    private System.Windows.Forms.Label labelSep1;
    private System.Windows.Forms.Label labelSep2;
    private System.Windows.Forms.Label labelGCFlow;
    private System.Windows.Forms.NumericUpDown numericUpDownColumnFlow;
    private System.Windows.Forms.Label labelColumnFlow;
    private System.Windows.Forms.Label labelTDFlows;
    private System.Windows.Forms.Label labelSplitRatios;
    private System.Windows.Forms.RichTextBox richTextBoxWarning;
    private System.Windows.Forms.PictureBox pictureBoxWarning;
    private System.Windows.Forms.Label labelInletFlow;
    private System.Windows.Forms.Label labelOutletFlow;
    private System.Windows.Forms.Label labelTotalFlow;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonGet;
    private System.Windows.Forms.Label labelSplitTrapDesorb;
    private System.Windows.Forms.Label labelSplitTubeDesorb;
    private System.Windows.Forms.Label labelTrapTubeDesorb;
    private System.Windows.Forms.NumericUpDown numericUpDownTrapTubeDesorb;
    private System.Windows.Forms.NumericUpDown numericUpDownSplitTubeDesorb;
    private System.Windows.Forms.NumericUpDown numericUpDownSplitTrapDesorb;
    private System.Windows.Forms.NumericUpDown numericUpDownInletRatio;
    private System.Windows.Forms.NumericUpDown numericUpDownOutletRatio;
    private System.Windows.Forms.NumericUpDown numericUpDownTotalRatio;
    private System.Windows.Forms.ComboBox comboBoxSampleStages;

    /// <summary>
    /// Flow controls take ±100000 with 3 decimals; ratio controls take 0..1000000, are read-only
    /// and disabled, and lose Controls[0], their spin buttons, so only code changes them. The
    /// ValueChanged handlers attached here are already live while the constructor sets values.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.toolTips = new System.Windows.Forms.ToolTip(this.components);
      this.labelSep1 = new System.Windows.Forms.Label();
      this.labelSep2 = new System.Windows.Forms.Label();
      this.labelGCFlow = new System.Windows.Forms.Label();
      this.numericUpDownColumnFlow = new NumericUpDownPrecision();
      this.labelColumnFlow = new System.Windows.Forms.Label();
      this.labelTDFlows = new System.Windows.Forms.Label();
      this.labelSplitRatios = new System.Windows.Forms.Label();
      this.richTextBoxWarning = new System.Windows.Forms.RichTextBox();
      this.pictureBoxWarning = new System.Windows.Forms.PictureBox();
      this.labelInletFlow = new System.Windows.Forms.Label();
      this.labelOutletFlow = new System.Windows.Forms.Label();
      this.labelTotalFlow = new System.Windows.Forms.Label();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonGet = new System.Windows.Forms.Button();
      this.labelSplitTrapDesorb = new System.Windows.Forms.Label();
      this.labelSplitTubeDesorb = new System.Windows.Forms.Label();
      this.labelTrapTubeDesorb = new System.Windows.Forms.Label();
      this.numericUpDownTrapTubeDesorb = new NumericUpDownPrecision();
      this.numericUpDownSplitTubeDesorb = new NumericUpDownPrecision();
      this.numericUpDownSplitTrapDesorb = new NumericUpDownPrecision();
      this.numericUpDownInletRatio = new NumericUpDownPrecision();
      this.numericUpDownOutletRatio = new NumericUpDownPrecision();
      this.numericUpDownTotalRatio = new NumericUpDownPrecision();
      this.comboBoxSampleStages = new System.Windows.Forms.ComboBox();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownColumnFlow)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxWarning)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTrapTubeDesorb)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSplitTubeDesorb)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSplitTrapDesorb)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownInletRatio)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownOutletRatio)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTotalRatio)).BeginInit();
      this.SuspendLayout();
      // 
      // labelSep1
      // 
      this.labelSep1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.labelSep1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.labelSep1.Location = new System.Drawing.Point(12, 59);
      this.labelSep1.Size = new System.Drawing.Size(326, 1);
      this.labelSep1.TabIndex = 0;
      // 
      // labelSep2
      // 
      this.labelSep2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.labelSep2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.labelSep2.Location = new System.Drawing.Point(12, 170);
      this.labelSep2.Size = new System.Drawing.Size(326, 1);
      this.labelSep2.TabIndex = 1;
      // 
      // labelGCFlow
      // 
      this.labelGCFlow.AutoSize = true;
      this.labelGCFlow.Location = new System.Drawing.Point(12, 9);
      this.labelGCFlow.Name = "labelGCFlow";
      this.labelGCFlow.Size = new System.Drawing.Size(88, 13);
      this.labelGCFlow.TabIndex = 2;
      this.labelGCFlow.Text = "GC flow (mL/min)";
      // 
      // numericUpDownColumnFlow
      // 
      this.numericUpDownColumnFlow.DecimalPlaces = 3;
      this.numericUpDownColumnFlow.Location = new System.Drawing.Point(12, 27);
      this.numericUpDownColumnFlow.Maximum = 100000;
      this.numericUpDownColumnFlow.Minimum = -100000;
      this.numericUpDownColumnFlow.Name = "numericUpDownColumnFlow";
      this.numericUpDownColumnFlow.Size = new System.Drawing.Size(71, 20);
      this.numericUpDownColumnFlow.TabIndex = 1;
      this.numericUpDownColumnFlow.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.numericUpDownColumnFlow.ValueChanged += new System.EventHandler(this.OnFlowValueChanged);
      // 
      // labelColumnFlow
      // 
      this.labelColumnFlow.AutoSize = true;
      this.labelColumnFlow.Location = new System.Drawing.Point(89, 29);
      this.labelColumnFlow.Name = "labelColumnFlow";
      this.labelColumnFlow.Size = new System.Drawing.Size(64, 13);
      this.labelColumnFlow.TabIndex = 4;
      this.labelColumnFlow.Text = "Column flow";
      // 
      // labelTDFlows
      // 
      this.labelTDFlows.AutoSize = true;
      this.labelTDFlows.Location = new System.Drawing.Point(9, 70);
      this.labelTDFlows.Name = "labelTDFlows";
      this.labelTDFlows.Size = new System.Drawing.Size(93, 13);
      this.labelTDFlows.TabIndex = 5;
      this.labelTDFlows.Text = "TD flows (mL/min)";
      // 
      // labelSplitRatios
      // 
      this.labelSplitRatios.AutoSize = true;
      this.labelSplitRatios.Location = new System.Drawing.Point(12, 180);
      this.labelSplitRatios.Name = "labelSplitRatios";
      this.labelSplitRatios.Size = new System.Drawing.Size(55, 13);
      this.labelSplitRatios.TabIndex = 6;
      this.labelSplitRatios.Text = "Split ratios";
      // 
      // richTextBoxWarning
      // 
      this.richTextBoxWarning.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.richTextBoxWarning.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.richTextBoxWarning.Location = new System.Drawing.Point(228, 180);
      this.richTextBoxWarning.Name = "richTextBoxWarning";
      this.richTextBoxWarning.ReadOnly = true;
      this.richTextBoxWarning.Size = new System.Drawing.Size(109, 88);
      this.richTextBoxWarning.TabIndex = 7;
      this.richTextBoxWarning.TabStop = false;
      this.richTextBoxWarning.Text = "";
      // 
      // pictureBoxWarning
      // 
      this.pictureBoxWarning.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.pictureBoxWarning.Location = new System.Drawing.Point(203, 180);
      this.pictureBoxWarning.Name = "pictureBoxWarning";
      this.pictureBoxWarning.Size = new System.Drawing.Size(19, 18);
      this.pictureBoxWarning.TabIndex = 8;
      this.pictureBoxWarning.TabStop = false;
      // 
      // labelInletFlow
      // 
      this.labelInletFlow.AutoSize = true;
      this.labelInletFlow.Location = new System.Drawing.Point(89, 198);
      this.labelInletFlow.Name = "labelInletFlow";
      this.labelInletFlow.Size = new System.Drawing.Size(48, 13);
      this.labelInletFlow.TabIndex = 10;
      this.labelInletFlow.Text = ": 1   Inlet";
      // 
      // labelOutletFlow
      // 
      this.labelOutletFlow.AutoSize = true;
      this.labelOutletFlow.Location = new System.Drawing.Point(89, 224);
      this.labelOutletFlow.Name = "labelOutletFlow";
      this.labelOutletFlow.Size = new System.Drawing.Size(56, 13);
      this.labelOutletFlow.TabIndex = 12;
      this.labelOutletFlow.Text = ": 1   Outlet";
      // 
      // labelTotalFlow
      // 
      this.labelTotalFlow.AutoSize = true;
      this.labelTotalFlow.Location = new System.Drawing.Point(89, 250);
      this.labelTotalFlow.Name = "labelTotalFlow";
      this.labelTotalFlow.Size = new System.Drawing.Size(52, 13);
      this.labelTotalFlow.TabIndex = 14;
      this.labelTotalFlow.Text = ": 1   Total";
      // 
      // buttonOK
      // 
      this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Location = new System.Drawing.Point(181, 272);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 23);
      this.buttonOK.TabIndex = 9;
      this.buttonOK.Text = "OK";
      this.buttonOK.UseVisualStyleBackColor = true;
      this.buttonOK.Click += new System.EventHandler(this.OnOkClick);
      // 
      // buttonCancel
      // 
      this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Location = new System.Drawing.Point(262, 272);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 10;
      this.buttonCancel.Text = "Cancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      // 
      // buttonGet
      // 
      this.buttonGet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonGet.Location = new System.Drawing.Point(262, 92);
      this.buttonGet.Name = "buttonGet";
      this.buttonGet.Size = new System.Drawing.Size(75, 56);
      this.buttonGet.TabIndex = 5;
      this.buttonGet.Text = "Get from current method";
      this.buttonGet.UseVisualStyleBackColor = true;
      this.buttonGet.Click += new System.EventHandler(this.OnGetValuesClick);
      // 
      // labelSplitTrapDesorb
      // 
      this.labelSplitTrapDesorb.AutoSize = true;
      this.labelSplitTrapDesorb.Location = new System.Drawing.Point(89, 140);
      this.labelSplitTrapDesorb.Name = "labelSplitTrapDesorb";
      this.labelSplitTrapDesorb.Size = new System.Drawing.Size(137, 13);
      this.labelSplitTrapDesorb.TabIndex = 21;
      this.labelSplitTrapDesorb.Text = "Split flow during trap desorb";
      // 
      // labelSplitTubeDesorb
      // 
      this.labelSplitTubeDesorb.AutoSize = true;
      this.labelSplitTubeDesorb.Location = new System.Drawing.Point(89, 114);
      this.labelSplitTubeDesorb.Name = "labelSplitTubeDesorb";
      this.labelSplitTubeDesorb.Size = new System.Drawing.Size(149, 13);
      this.labelSplitTubeDesorb.TabIndex = 20;
      this.labelSplitTubeDesorb.Text = "Split flow during tube desorb 1";
      // 
      // labelTrapTubeDesorb
      // 
      this.labelTrapTubeDesorb.AutoSize = true;
      this.labelTrapTubeDesorb.Location = new System.Drawing.Point(89, 88);
      this.labelTrapTubeDesorb.Name = "labelTrapTubeDesorb";
      this.labelTrapTubeDesorb.Size = new System.Drawing.Size(151, 13);
      this.labelTrapTubeDesorb.TabIndex = 19;
      this.labelTrapTubeDesorb.Text = "Trap flow during tube desorb 1";
      // 
      // numericUpDownTrapTubeDesorb
      // 
      this.numericUpDownTrapTubeDesorb.DecimalPlaces = 3;
      this.numericUpDownTrapTubeDesorb.Location = new System.Drawing.Point(12, 86);
      this.numericUpDownTrapTubeDesorb.Maximum = 100000;
      this.numericUpDownTrapTubeDesorb.Minimum = -100000;
      this.numericUpDownTrapTubeDesorb.Name = "numericUpDownTrapTubeDesorb";
      this.numericUpDownTrapTubeDesorb.Size = new System.Drawing.Size(71, 20);
      this.numericUpDownTrapTubeDesorb.TabIndex = 2;
      this.numericUpDownTrapTubeDesorb.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.numericUpDownTrapTubeDesorb.ValueChanged += new System.EventHandler(this.OnFlowValueChanged);
      // 
      // numericUpDownSplitTubeDesorb
      // 
      this.numericUpDownSplitTubeDesorb.DecimalPlaces = 3;
      this.numericUpDownSplitTubeDesorb.Location = new System.Drawing.Point(12, 112);
      this.numericUpDownSplitTubeDesorb.Maximum = 100000;
      this.numericUpDownSplitTubeDesorb.Minimum = -100000;
      this.numericUpDownSplitTubeDesorb.Name = "numericUpDownSplitTubeDesorb";
      this.numericUpDownSplitTubeDesorb.Size = new System.Drawing.Size(71, 20);
      this.numericUpDownSplitTubeDesorb.TabIndex = 3;
      this.numericUpDownSplitTubeDesorb.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.numericUpDownSplitTubeDesorb.ValueChanged += new System.EventHandler(this.OnFlowValueChanged);
      // 
      // numericUpDownSplitTrapDesorb
      // 
      this.numericUpDownSplitTrapDesorb.DecimalPlaces = 3;
      this.numericUpDownSplitTrapDesorb.Location = new System.Drawing.Point(12, 138);
      this.numericUpDownSplitTrapDesorb.Maximum = 100000;
      this.numericUpDownSplitTrapDesorb.Minimum = -100000;
      this.numericUpDownSplitTrapDesorb.Name = "numericUpDownSplitTrapDesorb";
      this.numericUpDownSplitTrapDesorb.Size = new System.Drawing.Size(71, 20);
      this.numericUpDownSplitTrapDesorb.TabIndex = 4;
      this.numericUpDownSplitTrapDesorb.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.numericUpDownSplitTrapDesorb.ValueChanged += new System.EventHandler(this.OnFlowValueChanged);
      // 
      // numericUpDownInletRatio
      // 
      this.numericUpDownInletRatio.DecimalPlaces = 3;
      this.numericUpDownInletRatio.Location = new System.Drawing.Point(12, 196);
      this.numericUpDownInletRatio.Maximum = 1000000;
      this.numericUpDownInletRatio.Name = "numericUpDownInletRatio";
      this.numericUpDownInletRatio.Size = new System.Drawing.Size(71, 20);
      this.numericUpDownInletRatio.TabIndex = 6;
      this.numericUpDownInletRatio.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.numericUpDownInletRatio.ValueChanged += new System.EventHandler(this.OnInletRatioValueChanged);
      this.numericUpDownInletRatio.ReadOnly = true;
      this.numericUpDownInletRatio.Enabled = false;
      this.numericUpDownInletRatio.Controls.RemoveAt(0);
      // 
      // numericUpDownOutletRatio
      // 
      this.numericUpDownOutletRatio.DecimalPlaces = 3;
      this.numericUpDownOutletRatio.Location = new System.Drawing.Point(12, 222);
      this.numericUpDownOutletRatio.Maximum = 1000000;
      this.numericUpDownOutletRatio.Name = "numericUpDownOutletRatio";
      this.numericUpDownOutletRatio.Size = new System.Drawing.Size(71, 20);
      this.numericUpDownOutletRatio.TabIndex = 7;
      this.numericUpDownOutletRatio.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.numericUpDownOutletRatio.ValueChanged += new System.EventHandler(this.OnOutletRatioValueChanged);
      this.numericUpDownOutletRatio.ReadOnly = true;
      this.numericUpDownOutletRatio.Enabled = false;
      this.numericUpDownOutletRatio.Controls.RemoveAt(0);
      // 
      // numericUpDownTotalRatio
      // 
      this.numericUpDownTotalRatio.DecimalPlaces = 3;
      this.numericUpDownTotalRatio.Location = new System.Drawing.Point(12, 248);
      this.numericUpDownTotalRatio.Maximum = 1000000;
      this.numericUpDownTotalRatio.Name = "numericUpDownTotalRatio";
      this.numericUpDownTotalRatio.Size = new System.Drawing.Size(71, 20);
      this.numericUpDownTotalRatio.TabIndex = 8;
      this.numericUpDownTotalRatio.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.numericUpDownTotalRatio.ValueChanged += new System.EventHandler(this.OnTotalRatioValueChanged);
      this.numericUpDownTotalRatio.ReadOnly = true;
      this.numericUpDownTotalRatio.Enabled = false;
      this.numericUpDownTotalRatio.Controls.RemoveAt(0);
      // 
      // comboBoxSampleStages
      // 
      this.comboBoxSampleStages.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxSampleStages.FormattingEnabled = true;
      this.comboBoxSampleStages.Location = new System.Drawing.Point(12, 62);
      this.comboBoxSampleStages.Name = "comboBoxSampleStages";
      this.comboBoxSampleStages.Size = new System.Drawing.Size(228, 21);
      this.comboBoxSampleStages.TabIndex = 22;
      // 
      // SplitRatioCalculator
      // 
      this.AcceptButton = this.buttonOK;
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(349, 305);
      this.Controls.Add(this.comboBoxSampleStages);
      this.Controls.Add(this.numericUpDownTotalRatio);
      this.Controls.Add(this.numericUpDownOutletRatio);
      this.Controls.Add(this.numericUpDownInletRatio);
      this.Controls.Add(this.numericUpDownSplitTrapDesorb);
      this.Controls.Add(this.numericUpDownSplitTubeDesorb);
      this.Controls.Add(this.numericUpDownTrapTubeDesorb);
      this.Controls.Add(this.labelSplitTrapDesorb);
      this.Controls.Add(this.labelSplitTubeDesorb);
      this.Controls.Add(this.labelTrapTubeDesorb);
      this.Controls.Add(this.buttonGet);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.labelTotalFlow);
      this.Controls.Add(this.labelOutletFlow);
      this.Controls.Add(this.labelInletFlow);
      this.Controls.Add(this.pictureBoxWarning);
      this.Controls.Add(this.richTextBoxWarning);
      this.Controls.Add(this.labelSplitRatios);
      this.Controls.Add(this.labelTDFlows);
      this.Controls.Add(this.labelColumnFlow);
      this.Controls.Add(this.numericUpDownColumnFlow);
      this.Controls.Add(this.labelGCFlow);
      this.Controls.Add(this.labelSep2);
      this.Controls.Add(this.labelSep1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SplitRatioCalculator";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Split Ratio Calculator";
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownColumnFlow)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxWarning)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTrapTubeDesorb)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSplitTubeDesorb)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSplitTrapDesorb)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownInletRatio)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownOutletRatio)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTotalRatio)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion
  }
}
