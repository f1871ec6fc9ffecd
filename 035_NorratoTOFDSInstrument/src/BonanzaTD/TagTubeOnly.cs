/*
 * A Windows Forms user control for editing a tag's tube fields: tube number, adsorbent packing,
 * thermal cycles, tube status and free text. It holds a TagUtils object. DisplayData replaces that
 * object and copies its fields into the controls. Each control's Leave or SelectedIndexChanged
 * handler writes the edited value back into whichever object is held at that moment. Both
 * drop-down lists are filled from text files in the application data folder, and the tag stores
 * list positions rather than item text. Callers read the edited object back through GetTagData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public class TagTubeOnly : TagInterface
    {
        public delegate void StartWriteDelegate();
        public event StartWriteDelegate WriteDelegate;

        /// <summary>
        /// DisplayData and TransferFields replace this reference. Later edits go only into the new
        /// instance, so a caller holding an older reference will not see them.
        /// </summary>
        public TagUtils tag;

        private System.ComponentModel.Container components;
        private GroupBox groupBox1;
        private Label label9;
        private Label label6;
        private Label label4;
        private Label label1;
        private ComboBox TubeStatus;
        private MaskedTextBox ThermalCycles;
        private ComboBox Adsorbent;
        private MaskedTextBox TubeNumber;
        private TextBox TagText;
        private Label label2;
        private Label TextCount;
        private ToolTip toolTips;

        // Constructor
        public TagTubeOnly()
        {
            // If any step throws, the finally block disposes the partly built control before the
            // exception reaches the caller.
            bool constructed = false;
            try
            {
                InitializeComponent();

                Localization.Localize(this, toolTips);

                //create tag object using the TAG5552 format
                tag = new TagUtils(TagType.TAG_5552, TagFormat.Bluegrass);

                // Handlers are attached only after the lists are filled, so a selection change
                // made while loading does not write into the tag.
                LoadListBoxes();

                TagText.Leave += new EventHandler(TagTextLeave);
                TubeStatus.SelectedIndexChanged += new EventHandler(TubeStatusChanged);
                ThermalCycles.Leave += new EventHandler(ThermalCyclesLeave);
                Adsorbent.SelectedIndexChanged += new EventHandler(AdsorbentChanged);
                TubeNumber.Leave += new EventHandler(TubeNumberLeave);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        // This function loads drop-down lists from text files
        public override void LoadListBoxes()
        {
            string path = null;
            Exception err = null;

            #region Load Adsorbent List
            // One try block covers both files, so a failure loading the adsorbent file also leaves
            // the status list unloaded. The exception is logged, not rethrown.
            try
            {
                // build path to sorbent file
                path = Preferences.AppDataPath("");

                // load adsorbents
                TagUtils.LoadComboText(Adsorbent, Path.Combine(path, "tagadsorbents.txt"), 0);

                // load tube status
                TagUtils.LoadComboText(TubeStatus, Path.Combine(path, "tagstatus.txt"), 0);
            }
            catch (Exception e)
            {
                err = e;
                Tracer.Exception(err);
            }
            #endregion
        }

        // This function clears all display fields but does not changed interanl data
        public override void ClearDisplay()
        {
            TubeNumber.Text = "";
            // Setting index 0 requires each list to hold at least one item. Because the change
            // handlers are attached, moving either list to index 0 from another position also
            // stores 0 in the tag.
            Adsorbent.SelectedIndex = 0;
            ThermalCycles.Text = "";
            TubeStatus.SelectedIndex = 0;
            TagText.Text = "";
        }

        // This function clears all associated fields in tag object
        public override void ClearFields()
        {
            tag.SetData(TagUtils.FIELD_TUBE_NUMBER, "");
            // List fields are cleared to "0" as text so that DisplayData parses them back as index
            // 0.
            tag.SetData(TagUtils.FIELD_SORBENT_TYPE, "0");
            tag.SetData(TagUtils.FIELD_THERMAL_CYCLES, "");
            tag.SetData(TagUtils.FIELD_TUBE_STATUS, "0");
            tag.SetData(TagUtils.FIELD_TEXT, "");
        } 

        // This function displays tag data
        public override void DisplayData(TagUtils tagData)
        {
            int index;
            Exception err = null;

            
            // Setting SelectedIndex below fires the change handlers, which write the same index
            // back into this new object. The text boxes write nothing until they are left.
            tag = tagData;

            //tube number
            TubeNumber.Text = tag.GetData(TagUtils.FIELD_TUBE_NUMBER);

            //adsorbent type
            try
            {
                // With 5 items, "3" selects item 3 and "7" falls back to 0. Non-numeric or empty
                // text throws FormatException. A negative value such as "-2" passes the count
                // check but is rejected by the SelectedIndex setter. Both cases land in the catch
                // block, which selects 0, or -1 if the list is empty.
                index = int.Parse(tag.GetData(TagUtils.FIELD_SORBENT_TYPE));
                if (index < Adsorbent.Items.Count)
                    Adsorbent.SelectedIndex = index;
                else
                    Adsorbent.SelectedIndex = 0;
            }
            catch (Exception e)
            {
                err = e;
                Adsorbent.SelectedIndex = Adsorbent.Items.Count > 0 ? 0 : -1;
                Tracer.Exception(err);
            }

            //thermal cycles
            ThermalCycles.Text = tag.GetData(TagUtils.FIELD_THERMAL_CYCLES);

            //tube status
            try
            {
                index = int.Parse(tag.GetData(TagUtils.FIELD_TUBE_STATUS));
                if (index < TubeStatus.Items.Count)
                    TubeStatus.SelectedIndex = index;
                else
                    TubeStatus.SelectedIndex = 0;
            }
            catch (Exception e)
            {
                err = e;
                TubeStatus.SelectedIndex = TubeStatus.Items.Count > 0 ? 0 : -1;
                Tracer.Exception(err);
            }

            //Tag Text
            TagText.Text = tag.GetData(TagUtils.FIELD_TEXT);
        }


        // This function transfers hidden fields from one object to the other
        public override void TransferFields(TagUtils tagData, TagUtils existingData)
        {            
            // Only the four tube fields are copied. FIELD_TEXT keeps whatever tagData already
            // held, and tagData then becomes the control's object.
            tagData.SetData(TagUtils.FIELD_TUBE_NUMBER, existingData.GetData(TagUtils.FIELD_TUBE_NUMBER));
            tagData.SetData(TagUtils.FIELD_SORBENT_TYPE, existingData.GetData(TagUtils.FIELD_SORBENT_TYPE));
            tagData.SetData(TagUtils.FIELD_THERMAL_CYCLES, existingData.GetData(TagUtils.FIELD_THERMAL_CYCLES));
            tagData.SetData(TagUtils.FIELD_TUBE_STATUS, existingData.GetData(TagUtils.FIELD_TUBE_STATUS));

            tag = tagData;
        }

        // This function returns tag data.  Used when the program data needs
        // to be updated from what is in the tag control.
        public override TagUtils GetTagData()
        {
            return tag;
        }

        // Overlaod of Clean-up function
        protected override void Dispose(bool disposing)
        {
            // Components are disposed only on explicit disposal. The finally block makes sure the
            // base class is disposed even if that step throws.
            if (disposing)
            {
                try
                {
                    if (components != null) components.Dispose();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        // These functions assign values to the internal tag object when
        // the tag control is updated
        private void AdsorbentChanged(object sender, EventArgs e)
        {
            // The position is stored as an integer, so it is -1 when nothing is selected.
            tag.SetData(TagUtils.FIELD_SORBENT_TYPE, Adsorbent.SelectedIndex);
        }

        // handle tube number data entry
        private void TubeNumberLeave(object sender, EventArgs e)
        {
            tag.SetData(TagUtils.FIELD_TUBE_NUMBER, TubeNumber.Text);
        }

        // handle thermal cycles data entry
        private void ThermalCyclesLeave(object sender, EventArgs e)
        {
            tag.SetData(TagUtils.FIELD_THERMAL_CYCLES, ThermalCycles.Text);
        }

        // handle tube status select
        private void TubeStatusChanged(object sender, EventArgs e)
        {
            tag.SetData(TagUtils.FIELD_TUBE_STATUS, TubeStatus.SelectedIndex);
        }

        // handle tag text update
        private void TagTextLeave(object sender, EventArgs e)
        {
            tag.SetData(TagUtils.FIELD_TEXT, TagText.Text);
        }

        // Handle length of tag text
        private void TagText_TextChanged(object sender, EventArgs e)
        {
            // The denominator matches TagText.MaxLength of 20; seven characters show as "(7/20)".
            TextCount.Text = "(" + TagText.Text.Length + "/20)";
        }

        // Called when WRITE button is clicked
        private void WriteTag()
        {
            // Copying the handler first means an unsubscribe between the null check and the call
            // cannot lead to a null invocation.
            StartWriteDelegate handler = WriteDelegate;
            if (handler != null)
                handler();
        }

        /// <summary>
        /// The masks accept digits only, up to six for the tube number and four for thermal cycles.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new GroupBox();
            this.TextCount = new Label();
            this.TagText = new TextBox();
            this.label2 = new Label();
            this.label9 = new Label();
            this.label6 = new Label();
            this.label4 = new Label();
            this.label1 = new Label();
            this.TubeStatus = new ComboBox();
            this.ThermalCycles = new MaskedTextBox();
            this.Adsorbent = new ComboBox();
            this.TubeNumber = new MaskedTextBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.TextCount);
            this.groupBox1.Controls.Add(this.TagText);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.TubeStatus);
            this.groupBox1.Controls.Add(this.ThermalCycles);
            this.groupBox1.Controls.Add(this.Adsorbent);
            this.groupBox1.Controls.Add(this.TubeNumber);
            this.groupBox1.Location = new Point(3, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(674, 262);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = " Tube Information ";
            // 
            // TextCount
            // 
            this.TextCount.AutoSize = true;
            this.TextCount.Location = new Point(486, 188);
            this.TextCount.Name = "TextCount";
            this.TextCount.Size = new Size(36, 13);
            this.TextCount.TabIndex = 21;
            this.TextCount.Text = "(0/20)";
            // 
            // TagText
            // 
            this.TagText.Location = new Point(286, 185);
            this.TagText.MaxLength = 20;
            this.TagText.Name = "TagText";
            this.TagText.Size = new Size(194, 20);
            this.TagText.TabIndex = 20;
            this.TagText.TextChanged += new EventHandler(this.TagText_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(230, 188);
            this.label2.Name = "label2";
            this.label2.Size = new Size(50, 13);
            this.label2.TabIndex = 19;
            this.label2.Text = "Tag Text";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new Point(215, 161);
            this.label9.Name = "label9";
            this.label9.Size = new Size(65, 13);
            this.label9.TabIndex = 18;
            this.label9.Text = "Tube Status";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(201, 135);
            this.label6.Name = "label6";
            this.label6.Size = new Size(79, 13);
            this.label6.TabIndex = 15;
            this.label6.Text = "Thermal Cycles";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(183, 108);
            this.label4.Name = "label4";
            this.label4.Size = new Size(97, 13);
            this.label4.TabIndex = 13;
            this.label4.Text = "Adsorbent Packing";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(208, 78);
            this.label1.Name = "label1";
            this.label1.Size = new Size(72, 13);
            this.label1.TabIndex = 10;
            this.label1.Text = "Tube Number";
            // 
            // TubeStatus
            // 
            this.TubeStatus.FormattingEnabled = true;
            this.TubeStatus.Location = new Point(286, 158);
            this.TubeStatus.Name = "TubeStatus";
            this.TubeStatus.Size = new Size(139, 21);
            this.TubeStatus.TabIndex = 9;
            // 
            // ThermalCycles
            // 
            this.ThermalCycles.Location = new Point(286, 132);
            this.ThermalCycles.Mask = "0000";
            this.ThermalCycles.Name = "ThermalCycles";
            this.ThermalCycles.ResetOnPrompt = false;
            this.ThermalCycles.ResetOnSpace = false;
            this.ThermalCycles.Size = new Size(139, 20);
            this.ThermalCycles.TabIndex = 6;
            // 
            // Adsorbent
            // 
            this.Adsorbent.FormattingEnabled = true;
            this.Adsorbent.Location = new Point(286, 101);
            this.Adsorbent.Name = "Adsorbent";
            this.Adsorbent.Size = new Size(139, 21);
            this.Adsorbent.TabIndex = 4;
            // 
            // TubeNumber
            // 
            this.TubeNumber.Location = new Point(286, 75);
            this.TubeNumber.Mask = "000000";
            this.TubeNumber.Name = "TubeNumber";
            this.TubeNumber.ResetOnPrompt = false;
            this.TubeNumber.ResetOnSpace = false;
            this.TubeNumber.Size = new Size(139, 20);
            this.TubeNumber.TabIndex = 1;
            // 
            // TagTubeOnly
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "TagBluegrass";
            this.Size = new Size(680, 500);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
