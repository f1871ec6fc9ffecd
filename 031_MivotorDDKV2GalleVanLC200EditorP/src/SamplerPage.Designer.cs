namespace Mivotor.DDK.V2.GalleVan.LC200.EditorPlugIn {
   using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
   using System.Windows.Forms;

   partial class SamplerPage {

      #region Component Designer generated code
      
      /// <summary> 
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary> 
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose(bool disposing) {
         if (disposing && (this.components != null)) {
            this.components.Dispose();
         }
         base.Dispose (disposing);
      }

      #region Windows Form Designer generated code

      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent() {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SamplerPage));
         this.laExcessVolume = new System.Windows.Forms.Label();
         this.teboExcessVolume = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
         this.laRangeExcessVolume = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
         this.laRangeSampleSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
         this.laSampleSpeed = new System.Windows.Forms.Label();
         this.laSampleHeight = new System.Windows.Forms.Label();
         this.teboSampleHeight = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
         this.laRangeSampleHeight = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
         this.laRangeInjectMode = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
         this.laInjectMode = new System.Windows.Forms.Label();
         this.coboInjectMode = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
         this.laAirGap = new System.Windows.Forms.Label();
         this.teboAirGap = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
         this.laRangeAirGap = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
         this.coboSampleSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
         this.checkBoVialVenting = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
         this.separatorLine1 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
         this.laWashCycles = new System.Windows.Forms.Label();
         this.teboWashCycles = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
         this.laRangeWashCycles = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
         this.laWashVolume = new System.Windows.Forms.Label();
         this.teboWashVolume = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
         this.laRangeWashVolume = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
         this.coboWashSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
         this.laWashSpeed = new System.Windows.Forms.Label();
         this.laRangeWashSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
         this.SuspendLayout();
         // 
         // laExcessVolume
         // 
         resources.ApplyResources(this.laExcessVolume, "laExcessVolume");
         this.laExcessVolume.Name = "laExcessVolume";
         // 
         // teboExcessVolume
         // 
         resources.ApplyResources(this.teboExcessVolume, "teboExcessVolume");
         this.teboExcessVolume.Name = "teboExcessVolume";
         this.teboExcessVolume.SymbolPath = "ExcessVolume";
         // 
         // laRangeExcessVolume
         // 
         resources.ApplyResources(this.laRangeExcessVolume, "laRangeExcessVolume");
         this.laRangeExcessVolume.Name = "laRangeExcessVolume";
         this.laRangeExcessVolume.SymbolPath = "ExcessVolume";
         // 
         // laRangeSampleSpeed
         // 
         resources.ApplyResources(this.laRangeSampleSpeed, "laRangeSampleSpeed");
         this.laRangeSampleSpeed.Name = "laRangeSampleSpeed";
         this.laRangeSampleSpeed.SymbolPath = "SampleSpeed";
         // 
         // laSampleSpeed
         // 
         resources.ApplyResources(this.laSampleSpeed, "laSampleSpeed");
         this.laSampleSpeed.Name = "laSampleSpeed";
         // 
         // laSampleHeight
         // 
         resources.ApplyResources(this.laSampleHeight, "laSampleHeight");
         this.laSampleHeight.Name = "laSampleHeight";
         // 
         // teboSampleHeight
         // 
         resources.ApplyResources(this.teboSampleHeight, "teboSampleHeight");
         this.teboSampleHeight.Name = "teboSampleHeight";
         this.teboSampleHeight.SymbolPath = "SampleHeight";
         // 
         // laRangeSampleHeight
         // 
         resources.ApplyResources(this.laRangeSampleHeight, "laRangeSampleHeight");
         this.laRangeSampleHeight.Name = "laRangeSampleHeight";
         this.laRangeSampleHeight.SymbolPath = "SampleHeight";
         // 
         // laRangeInjectMode
         // 
         resources.ApplyResources(this.laRangeInjectMode, "laRangeInjectMode");
         this.laRangeInjectMode.Name = "laRangeInjectMode";
         this.laRangeInjectMode.SymbolPath = "InjectMode";
         // 
         // laInjectMode
         // 
         resources.ApplyResources(this.laInjectMode, "laInjectMode");
         this.laInjectMode.Name = "laInjectMode";
         // 
         // coboInjectMode
         // 
         this.coboInjectMode.FormattingEnabled = true;
         resources.ApplyResources(this.coboInjectMode, "coboInjectMode");
         this.coboInjectMode.Name = "coboInjectMode";
         this.coboInjectMode.SymbolPath = "InjectMode";
         // 
         // laAirGap
         // 
         resources.ApplyResources(this.laAirGap, "laAirGap");
         this.laAirGap.Name = "laAirGap";
         // 
         // teboAirGap
         // 
         resources.ApplyResources(this.teboAirGap, "teboAirGap");
         this.teboAirGap.Name = "teboAirGap";
         this.teboAirGap.SymbolPath = "AirGap";
         // 
         // laRangeAirGap
         // 
         resources.ApplyResources(this.laRangeAirGap, "laRangeAirGap");
         this.laRangeAirGap.Name = "laRangeAirGap";
         this.laRangeAirGap.SymbolPath = "AirGap";
         // 
         // coboSampleSpeed
         // 
         this.coboSampleSpeed.FormattingEnabled = true;
         resources.ApplyResources(this.coboSampleSpeed, "coboSampleSpeed");
         this.coboSampleSpeed.Name = "coboSampleSpeed";
         this.coboSampleSpeed.SymbolPath = "SampleSpeed";
         // 
         // checkBoVialVenting
         // 
         resources.ApplyResources(this.checkBoVialVenting, "checkBoVialVenting");
         this.checkBoVialVenting.Name = "checkBoVialVenting";
         this.checkBoVialVenting.SymbolPath = "VialVenting";
         this.checkBoVialVenting.UseVisualStyleBackColor = true;
         // 
         // separatorLine1
         // 
         this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
         this.separatorLine1.ForeColor = System.Drawing.SystemColors.Desktop;
         this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
         resources.ApplyResources(this.separatorLine1, "separatorLine1");
         this.separatorLine1.Name = "separatorLine1";
         this.separatorLine1.TabStop = false;
         // 
         // laWashCycles
         // 
         resources.ApplyResources(this.laWashCycles, "laWashCycles");
         this.laWashCycles.Name = "laWashCycles";
         // 
         // teboWashCycles
         // 
         resources.ApplyResources(this.teboWashCycles, "teboWashCycles");
         this.teboWashCycles.Name = "teboWashCycles";
         this.teboWashCycles.SymbolPath = "WashCycles";
         // 
         // laRangeWashCycles
         // 
         resources.ApplyResources(this.laRangeWashCycles, "laRangeWashCycles");
         this.laRangeWashCycles.Name = "laRangeWashCycles";
         this.laRangeWashCycles.SymbolPath = "WashCycles";
         // 
         // laWashVolume
         // 
         resources.ApplyResources(this.laWashVolume, "laWashVolume");
         this.laWashVolume.Name = "laWashVolume";
         // 
         // teboWashVolume
         // 
         resources.ApplyResources(this.teboWashVolume, "teboWashVolume");
         this.teboWashVolume.Name = "teboWashVolume";
         this.teboWashVolume.SymbolPath = "WashVolume";
         // 
         // laRangeWashVolume
         // 
         resources.ApplyResources(this.laRangeWashVolume, "laRangeWashVolume");
         this.laRangeWashVolume.Name = "laRangeWashVolume";
         this.laRangeWashVolume.SymbolPath = "WashVolume";
         // 
         // coboWashSpeed
         // 
         this.coboWashSpeed.FormattingEnabled = true;
         resources.ApplyResources(this.coboWashSpeed, "coboWashSpeed");
         this.coboWashSpeed.Name = "coboWashSpeed";
         this.coboWashSpeed.SymbolPath = "WashSpeed";
         // 
         // laWashSpeed
         // 
         resources.ApplyResources(this.laWashSpeed, "laWashSpeed");
         this.laWashSpeed.Name = "laWashSpeed";
         // 
         // laRangeWashSpeed
         // 
         resources.ApplyResources(this.laRangeWashSpeed, "laRangeWashSpeed");
         this.laRangeWashSpeed.Name = "laRangeWashSpeed";
         this.laRangeWashSpeed.SymbolPath = "WashSpeed";
         // 
         // SamplerPage
         // 
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.coboWashSpeed);
         this.Controls.Add(this.laWashSpeed);
         this.Controls.Add(this.laRangeWashSpeed);
         this.Controls.Add(this.laWashVolume);
         this.Controls.Add(this.teboWashVolume);
         this.Controls.Add(this.laRangeWashVolume);
         this.Controls.Add(this.laWashCycles);
         this.Controls.Add(this.teboWashCycles);
         this.Controls.Add(this.laRangeWashCycles);
         this.Controls.Add(this.separatorLine1);
         this.Controls.Add(this.checkBoVialVenting);
         this.Controls.Add(this.coboSampleSpeed);
         this.Controls.Add(this.laAirGap);
         this.Controls.Add(this.teboAirGap);
         this.Controls.Add(this.laRangeAirGap);
         this.Controls.Add(this.coboInjectMode);
         this.Controls.Add(this.laInjectMode);
         this.Controls.Add(this.laSampleHeight);
         this.Controls.Add(this.laRangeInjectMode);
         this.Controls.Add(this.teboSampleHeight);
         this.Controls.Add(this.laRangeSampleHeight);
         this.Controls.Add(this.laSampleSpeed);
         this.Controls.Add(this.laExcessVolume);
         this.Controls.Add(this.laRangeSampleSpeed);
         this.Controls.Add(this.teboExcessVolume);
         this.Controls.Add(this.laRangeExcessVolume);
         this.Name = "SamplerPage";
         this.ResumeLayout(false);
         this.PerformLayout();

      }
      #endregion

      #endregion

      private Label laExcessVolume;
      private PropertyStepTextBox teboExcessVolume;
      private PropertyRangeLabel laRangeExcessVolume;
      private PropertyRangeLabel laRangeSampleSpeed;
      private Label laSampleSpeed;
      private Label laSampleHeight;
      private PropertyStepTextBox teboSampleHeight;
      private PropertyRangeLabel laRangeSampleHeight;
      private PropertyRangeLabel laRangeInjectMode;
      private Label laInjectMode;
      private PropertyStepComboBox coboInjectMode;
      private Label laAirGap;
      private PropertyStepTextBox teboAirGap;
      private PropertyRangeLabel laRangeAirGap;
      private PropertyStepComboBox coboSampleSpeed;
      private PropertyStepCheckBox checkBoVialVenting;
      private SeparatorLine separatorLine1;
      private Label laWashCycles;
      private PropertyStepTextBox teboWashCycles;
      private PropertyRangeLabel laRangeWashCycles;
      private Label laWashVolume;
      private PropertyStepTextBox teboWashVolume;
      private PropertyRangeLabel laRangeWashVolume;
      private PropertyStepComboBox coboWashSpeed;
      private Label laWashSpeed;
      private PropertyRangeLabel laRangeWashSpeed;
   }
}
