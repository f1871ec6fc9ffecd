/*
 * Builds one calibration panel for the diagnostics form: a GroupBox holding offset and scale
 * controls, plus extra controls chosen by the calibration type. The panel has clear-calibration,
 * mode, correct-offset and correct-scale buttons, three read-only value boxes and one editable
 * entry box. Each button's Click is wired to the form's own handlers. The caller gets the finished
 * box back and decides where it goes.
 */
namespace Norrato.TOFDS.Instrument.BonanzaTD
{
  using Norrato.TOFDS.GlobalObject;
  using System;
  using System.Drawing;
  using System.Windows.Forms;

  public partial class DiagnosticsForm : Form
  {
    /// <summary>
    /// The caption sets both the box text and its Name, with spaces turned into underscores, so
    /// "Oven 1" gives "groupBoxCalibrationOven_1". A null caption throws when Replace is called.
    /// Temperature adds a heater checkbox and a zone power label, and Flow adds two MFC scale
    /// labels. Pressure adds no controls; it only changes the offset button's text to the set-zero
    /// string.
    /// </summary>
    private GroupBox InitializeCalibrationControl(CalibrationControlType type, string sCaption)
    {
      // These optional controls stay null unless the type selects them. Every later use sits
      // behind the same type test, so the other types never touch a null control.
      CheckBox checkBox = (CheckBox) null;
      Label label1 = (Label) null;
      Label label2 = (Label) null;
      Label label3 = (Label) null;
      // The base panel is 432 by 100. Temperature makes it 15 px taller (115), because the heater
      // row starts at y=95 and is 17 px high, ending at 112. Flow makes it 151 px wider (583) to
      // make room for the labels that start at x=436.
      Size size = new Size(432, 100);
      // Only Temperature and Flow create extra controls here; every other type keeps the default
      // size and just the shared controls.
      if (type == CalibrationControlType.Temperature)
      {
        checkBox = new CheckBox();
        label1 = new Label();
        size = new Size(432, 115);
      }
      else if (type == CalibrationControlType.Flow)
      {
        label2 = new Label();
        label3 = new Label();
        size = new Size(432 + 151, 100);
      }
      // The GroupBox and everything created from here on are built for every type.
      GroupBox groupBox1 = new GroupBox();
      Button idleButton1 = new Button();
      Button idleButton2 = new Button();
      Button idleButton3 = new Button();
      Button idleButton4 = new Button();
      Label label5 = new Label();
      Label label6 = new Label();
      Label label7 = new Label();
      Label label8 = new Label();
      TextBox textBox1 = new TextBox();
      TextBox textBox2 = new TextBox();
      TextBox textBox3 = new TextBox();
      TextBox textBox4 = new TextBox();
      // Only the Flow panel stretches with its parent's width; the other types keep their fixed
      // size.
      if (type == CalibrationControlType.Flow)
        groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      // The type-specific controls go into the collection before the shared ones, so they come
      // first in the z-order. They are never added when they were left null above.
      if (type == CalibrationControlType.Temperature)
      {
        ((Control) groupBox1).Controls.Add((Control) checkBox);
        ((Control) groupBox1).Controls.Add((Control) label1);
      }
      else if (type == CalibrationControlType.Flow)
      {
        ((Control) groupBox1).Controls.Add((Control) label2);
        ((Control) groupBox1).Controls.Add((Control) label3);
      }
      ((Control) groupBox1).Controls.Add((Control) idleButton1);
      ((Control) groupBox1).Controls.Add((Control) idleButton2);
      ((Control) groupBox1).Controls.Add((Control) idleButton3);
      ((Control) groupBox1).Controls.Add((Control) idleButton4);
      ((Control) groupBox1).Controls.Add((Control) textBox1);
      ((Control) groupBox1).Controls.Add((Control) textBox2);
      ((Control) groupBox1).Controls.Add((Control) label5);
      ((Control) groupBox1).Controls.Add((Control) label6);
      ((Control) groupBox1).Controls.Add((Control) textBox3);
      ((Control) groupBox1).Controls.Add((Control) textBox4);
      ((Control) groupBox1).Controls.Add((Control) label7);
      ((Control) groupBox1).Controls.Add((Control) label8);
      ((Control) groupBox1).Location = new Point(8, 8);
      ((Control) groupBox1).Name = "groupBoxCalibration" + sCaption.Replace(" ", "_");
      ((Control) groupBox1).Size = size;
      ((Control) groupBox1).TabIndex = 0;
      ((Control) groupBox1).TabStop = false;
      ((Control) groupBox1).Text = sCaption;
      // The heater checkbox text is localized with the caption filled in. The power label starts
      // out showing 0.0 until something updates it.
      if (type == CalibrationControlType.Temperature)
      {
        ((ButtonBase) checkBox).AutoSize = false;
        ((Control) checkBox).Location = new Point(8, 95);
        ((Control) checkBox).Name = "checkBoxHeaterOn";
        ((Control) checkBox).Size = new Size(233, 17);
        ((Control) checkBox).TabIndex = 2;
        // AutoSize is off and AutoEllipsis is on, so a long localized caption is cut off at 233 px
        // instead of running into the power label at x=243.
        checkBox.TextAlign = ContentAlignment.MiddleLeft;
        ((Control) checkBox).Text = GlobalObject.Localization.LocalizeString((Enum) DiagnosticsForm.MsgIds.CalibCheckBoxHeaterOn, sCaption);
        ((ButtonBase) checkBox).AutoEllipsis = true;
        ((ButtonBase) checkBox).UseVisualStyleBackColor = true;
        ((Control) checkBox).Click += new EventHandler(this.OnHeaterOnClick);
        ((Control) label1).Location = new Point(243, 96);
        ((Control) label1).Name = "labelZonePower";
        ((Control) label1).Size = new Size(183, 16);
        ((Control) label1).TabIndex = 0;
        ((Control) label1).Text = GlobalObject.Localization.LocalizeString((Enum) DiagnosticsForm.MsgIds.CalibLabelZonePower, 0.0);
      }
      else if (type == CalibrationControlType.Flow)
      {
        ((Control) label2).Location = new Point(436, 29);
        ((Control) label2).Name = "labelMFCScaleTitle";
        ((Control) label2).Size = new Size(200, 23);
        ((Control) label2).TabIndex = 0;
        ((Control) label2).Text = GlobalObject.Localization.LocalizeString((Enum) DiagnosticsForm.MsgIds.UsingMFCScale);
        ((Control) label3).Location = new Point(436, 73);
        ((Control) label3).Name = "labelMFCScaleRange";
        ((Control) label3).Size = new Size(200, 23);
        ((Control) label3).TabIndex = 0;
        ((Control) label3).Text = "He 0-500ml/min";
      }
      ((Control) idleButton1).Location = new Point(114, 57);
      ((Control) idleButton1).Name = "buttonCorrectScale";
      ((Control) idleButton1).Size = new Size(126, 23);
      ((Control) idleButton1).TabIndex = 2;
      ((Control) idleButton1).Text = GlobalObject.Localization.LocalizeString((Enum) DiagnosticsForm.MsgIds.CalibButtonCorrectScale);
      ((ButtonBase) idleButton1).UseVisualStyleBackColor = true;
      ((Control) idleButton1).Click += new EventHandler(this.OnCorrectScaleClick);
      ((Control) idleButton2).Location = new Point(114, 29);
      ((Control) idleButton2).Name = "buttonCorrectOffset";
      ((Control) idleButton2).Size = new Size(126, 23);
      ((Control) idleButton2).TabIndex = 2;
      ((Control) idleButton2).Text = type == CalibrationControlType.Pressure ? GlobalObject.Localization.LocalizeString((Enum) DiagnosticsForm.MsgIds.CalibButtonSetZero) : GlobalObject.Localization.LocalizeString((Enum) DiagnosticsForm.MsgIds.CalibButtonCorrectOffset);
      ((ButtonBase) idleButton2).UseVisualStyleBackColor = true;
      ((Control) idleButton2).Click += new EventHandler(this.OnCorrectOffsetClick);
      ((Control) idleButton3).Location = new Point(8, 57);
      ((Control) idleButton3).Name = "buttonMode";
      ((Control) idleButton3).Size = new Size(100, 23);
      ((Control) idleButton3).TabIndex = 2;
      ((Control) idleButton3).Text = GlobalObject.Localization.LocalizeString((Enum) DiagnosticsForm.MsgIds.CalibButtonMode);
      ((ButtonBase) idleButton3).UseVisualStyleBackColor = true;
      ((Control) idleButton3).Click += new EventHandler(this.OnCalibrationModeClick);
      ((Control) idleButton4).Location = new Point(8, 29);
      ((Control) idleButton4).Name = "buttonClearCalibration";
      ((Control) idleButton4).Size = new Size(100, 23);
      ((Control) idleButton4).TabIndex = 2;
      ((Control) idleButton4).Text = GlobalObject.Localization.LocalizeString((Enum) DiagnosticsForm.MsgIds.CalibButtonClearCalibration);
      ((ButtonBase) idleButton4).UseVisualStyleBackColor = true;
      ((Control) idleButton4).Click += new EventHandler(this.OnClearCalibrationClick);
      ((Control) textBox1).Location = new Point(339, 73);
      ((Control) textBox1).Enabled = false;
      ((Control) textBox1).Name = "textboxScaleFactor";
      ((Control) textBox1).Size = new Size(87, 20);
      ((Control) textBox1).TabIndex = 1;
      ((Control) textBox1).Text = "1.000";
      // The scale factor box is disabled and starts at "1.000", the neutral scale. The offset box
      // below starts at "0.00", the neutral offset. Both are display-only.
      textBox1.TextAlign = HorizontalAlignment.Right;
      ((Control) textBox2).Location = new Point(339, 31);
      ((Control) textBox2).Enabled = false;
      ((Control) textBox2).Name = "textboxZoneOffset";
      ((Control) textBox2).Size = new Size(87, 20);
      ((Control) textBox2).TabIndex = 1;
      ((Control) textBox2).Text = "0.00";
      // The values are right-aligned so their decimal places line up in the 87 px column.
      textBox2.TextAlign = HorizontalAlignment.Right;
      ((Control) label5).Location = new Point(336, 54);
      ((Control) label5).Enabled = false;
      ((Control) label5).Name = "labelScaleFactor";
      ((Control) label5).Size = new Size(90, 16);
      ((Control) label5).TabIndex = 0;
      ((Control) label5).Text = GlobalObject.Localization.LocalizeString((Enum) DiagnosticsForm.MsgIds.CalibLabelScaleFactor);
      ((Control) label6).Location = new Point(336, 12);
      ((Control) label6).Enabled = false;
      ((Control) label6).Name = "labelZoneOffset";
      ((Control) label6).Size = new Size(90, 16);
      ((Control) label6).TabIndex = 0;
      ((Control) label6).Text = GlobalObject.Localization.LocalizeString((Enum) DiagnosticsForm.MsgIds.CalibLabelZoneOffset);
      ((Control) textBox3).Location = new Point(246, 73);
      ((Control) textBox3).Name = "textboxCorrectActual";
      ((Control) textBox3).Size = new Size(87, 20);
      ((Control) textBox3).TabIndex = 1;
      // This correct-actual box is the only text box not disabled, so it is where the user types
      // the reference value. Buttons use TabIndex 2, text boxes 1 and labels 0.
      textBox3.TextAlign = HorizontalAlignment.Right;
      ((Control) textBox4).Location = new Point(246, 31);
      ((Control) textBox4).Enabled = false;
      ((Control) textBox4).Name = "textboxMeasuredActual";
      ((Control) textBox4).Size = new Size(87, 20);
      ((Control) textBox4).TabIndex = 1;
      // The measured-actual box is disabled and has no starting text; it is only filled in by
      // code.
      textBox4.TextAlign = HorizontalAlignment.Right;
      ((Control) label7).Location = new Point(243, 54);
      ((Control) label7).Name = "labelCorrectActual";
      ((Control) label7).Size = new Size(90, 16);
      ((Control) label7).TabIndex = 0;
      ((Control) label7).Text = GlobalObject.Localization.LocalizeString((Enum) DiagnosticsForm.MsgIds.CalibLabelCorrectActual);
      ((Control) label8).Location = new Point(243, 12);
      ((Control) label8).Enabled = false;
      ((Control) label8).Name = "labelMeasuredActual";
      ((Control) label8).Size = new Size(90, 16);
      ((Control) label8).TabIndex = 0;
      ((Control) label8).Text = GlobalObject.Localization.LocalizeString((Enum) DiagnosticsForm.MsgIds.CalibLabelMeasuredActual);
      // The box is returned without being added to any form and always sits at (8, 8). The child
      // control names are the same in every box built here, so only the box's own name tells the
      // boxes apart.
      return groupBox1;
    }
  }
}
