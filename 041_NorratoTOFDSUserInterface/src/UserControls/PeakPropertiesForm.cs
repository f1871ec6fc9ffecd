/*
 * Dialog that edits a peak group's drawing properties: its gradient palette, whether it uses an
 * individual palette, and its marker shape. The constructor that takes PeakDrawingProperties
 * copies those values into the controls. The Palette, UseIndividual and Shape properties read and
 * write the controls directly, so they always reflect what is on screen. OnUseIndividualChanged
 * ties the palette selector's Enabled state to the checkbox.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    /// <summary>
    /// Form used to edit the drawing properties of a peak group.
    /// </summary>
    public class PeakPropertiesForm : System.Windows.Forms.Form
    {
        #region Designer Variables

        //Required by .Net Framework Forms designer.
        private IContainer components;
        private GradientPaletteSelect gradientPaletteSelect;
        private Button buttonOK;
        private Button buttonCancel;
        private CheckBox checkBoxUseIndividualPalette;
        private RadioButton rbCone;
        private RadioButton rbBox;
        private RadioButton rbSphere;
        private RadioButton rbCylinder;
        private RadioButton rbTorus;
        private RadioButton rbEllipsoid;
        #endregion

        /// <summary>
        /// Designer form requires a default Constructor.
        /// </summary>
        public PeakPropertiesForm()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Constructor initialised from existing drawing properties.
        /// </summary>
        /// <param name="properties">Reference to a <see cref="PeakDrawingProperties"/> instance.</param>
        public PeakPropertiesForm(PeakDrawingProperties properties)
        {
            InitializeComponent();

            // A null palette leaves the selector with the palette assigned in InitializeComponent.
            if (properties.Palette != null) { Palette = properties.Palette; }

            // Inverts UseCurrentPalette. Setting Checked to true raises CheckedChanged, because
            // the checkbox starts unchecked, and that enables the palette selector.
            UseIndividual = !properties.UseCurrentPalette;
            // Checking one radio button unchecks the others, since all of them sit in the same
            // container.
            Shape = properties.Shape;
        }

        public GradientPalette Palette
        {
            get { return gradientPaletteSelect.LivePalette; }
            set { gradientPaletteSelect.LivePalette = value; }
        }

        public bool UseIndividual
        {
            get { return checkBoxUseIndividualPalette.Checked; }
            set { checkBoxUseIndividualPalette.Checked = value; }
        }

        public PeakMarkerShape Shape
        {
            get
            {
                // Checked in a fixed order. If no button is checked, as on a default-constructed
                // form, the result is Cone.
                if (rbBox.Checked) { return PeakMarkerShape.Box; }
                if (rbCone.Checked) { return PeakMarkerShape.Cone; }
                if (rbCylinder.Checked) { return PeakMarkerShape.Cylinder; }
                if (rbEllipsoid.Checked) { return PeakMarkerShape.Ellipsoid; }
                if (rbSphere.Checked) { return PeakMarkerShape.Sphere; }
                if (rbTorus.Checked) { return PeakMarkerShape.Torus; }
                return PeakMarkerShape.Cone;
            }
            set
            {
                // Any value not listed falls back to Cone, which matches the getter's default.
                switch (value)
                {
                    case PeakMarkerShape.Box: rbBox.Checked = true; break;
                    case PeakMarkerShape.Cone: rbCone.Checked = true; break;
                    case PeakMarkerShape.Cylinder: rbCylinder.Checked = true; break;
                    case PeakMarkerShape.Ellipsoid: rbEllipsoid.Checked = true; break;
                    case PeakMarkerShape.Sphere: rbSphere.Checked = true; break;
                    case PeakMarkerShape.Torus: rbTorus.Checked = true; break;
                    default: rbCone.Checked = true; break;
                }
            }
        }

        #region Events Implementations

        #region Private Events

        private void OnUseIndividualChanged(object sender, EventArgs e)
        {
            // The selector starts disabled in InitializeComponent, so it becomes editable only
            // while the checkbox is checked.
            try { gradientPaletteSelect.Enabled = checkBoxUseIndividualPalette.Checked; }
            catch (Exception _ex) { Tracer.Exception(_ex); }
        }
        #endregion

        #endregion

        #region Private Methods
        #region Form Designer Methods
        /// <summary>
        /// Required designer method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose call and only if the designer
            // created it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required designer method.
        /// </summary>
        private void InitializeComponent()
        {
            GradientPalette gradientPalette1 = new GradientPalette();
            this.gradientPaletteSelect = new GradientPaletteSelect();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.checkBoxUseIndividualPalette = new CheckBox();
            this.rbCone = new System.Windows.Forms.RadioButton();
            this.rbBox = new System.Windows.Forms.RadioButton();
            this.rbSphere = new System.Windows.Forms.RadioButton();
            this.rbCylinder = new System.Windows.Forms.RadioButton();
            this.rbTorus = new System.Windows.Forms.RadioButton();
            this.rbEllipsoid = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // gradientPaletteSelect
            // 
            this.gradientPaletteSelect.Enabled = false;
            this.gradientPaletteSelect.Location = new System.Drawing.Point(80, 0);
            this.gradientPaletteSelect.Maximum = 1224354343;
            this.gradientPaletteSelect.Name = "gradientPaletteSelect";
            this.gradientPaletteSelect.PreventCurrentUpdate = true;
            this.gradientPaletteSelect.Size = new System.Drawing.Size(642, 393);
            this.gradientPaletteSelect.TabIndex = 0;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(561, 393);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "Ok";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(642, 393);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // checkBoxUseIndividualPalette
            // 
            this.checkBoxUseIndividualPalette.BackColor = System.Drawing.SystemColors.Control;
            this.checkBoxUseIndividualPalette.Location = new System.Drawing.Point(470, 0);
            this.checkBoxUseIndividualPalette.Name = "checkBoxUseIndividualPalette";
            this.checkBoxUseIndividualPalette.Size = new System.Drawing.Size(223, 27);
            this.checkBoxUseIndividualPalette.TabIndex = 3;
            this.checkBoxUseIndividualPalette.Text = "Use individual palette";
            this.checkBoxUseIndividualPalette.UseVisualStyleBackColor = false;
            this.checkBoxUseIndividualPalette.CheckedChanged += new System.EventHandler(this.OnUseIndividualChanged);
            // 
            // rbCone
            // 
            this.rbCone.AutoSize = true;
            this.rbCone.Location = new System.Drawing.Point(13, 37);
            this.rbCone.Name = "rbCone";
            this.rbCone.Size = new System.Drawing.Size(50, 17);
            this.rbCone.TabIndex = 4;
            this.rbCone.Text = "Cone";
            this.rbCone.UseVisualStyleBackColor = true;
            // 
            // rbBox
            // 
            this.rbBox.AutoSize = true;
            this.rbBox.Location = new System.Drawing.Point(13, 61);
            this.rbBox.Name = "rbBox";
            this.rbBox.Size = new System.Drawing.Size(43, 17);
            this.rbBox.TabIndex = 5;
            this.rbBox.Text = "Box";
            this.rbBox.UseVisualStyleBackColor = true;
            // 
            // rbSphere
            // 
            this.rbSphere.AutoSize = true;
            this.rbSphere.Location = new System.Drawing.Point(13, 85);
            this.rbSphere.Name = "rbSphere";
            this.rbSphere.Size = new System.Drawing.Size(59, 17);
            this.rbSphere.TabIndex = 6;
            this.rbSphere.Text = "Sphere";
            this.rbSphere.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.rbSphere.UseVisualStyleBackColor = true;
            // 
            // rbCylinder
            // 
            this.rbCylinder.AutoSize = true;
            this.rbCylinder.Location = new System.Drawing.Point(13, 109);
            this.rbCylinder.Name = "rbCylinder";
            this.rbCylinder.Size = new System.Drawing.Size(62, 17);
            this.rbCylinder.TabIndex = 7;
            this.rbCylinder.Text = "Cylinder";
            this.rbCylinder.UseVisualStyleBackColor = true;
            // 
            // rbTorus
            // 
            this.rbTorus.AutoSize = true;
            this.rbTorus.Location = new System.Drawing.Point(13, 133);
            this.rbTorus.Name = "rbTorus";
            this.rbTorus.Size = new System.Drawing.Size(52, 17);
            this.rbTorus.TabIndex = 8;
            this.rbTorus.Text = "Torus";
            this.rbTorus.UseVisualStyleBackColor = true;
            // 
            // rbEllipsoid
            // 
            this.rbEllipsoid.AutoSize = true;
            this.rbEllipsoid.Location = new System.Drawing.Point(13, 157);
            this.rbEllipsoid.Name = "rbEllipsoid";
            this.rbEllipsoid.Size = new System.Drawing.Size(63, 17);
            this.rbEllipsoid.TabIndex = 9;
            this.rbEllipsoid.Text = "Ellipsoid";
            this.rbEllipsoid.UseVisualStyleBackColor = true;
            // 
            // PeakPropertiesForm
            // 
            this.AcceptButton = buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = buttonCancel;
            this.ClientSize = new System.Drawing.Size(720, 423);
            this.ControlBox = false;
            this.Controls.Add(this.rbEllipsoid);
            this.Controls.Add(this.rbTorus);
            this.Controls.Add(this.rbCylinder);
            this.Controls.Add(this.rbSphere);
            this.Controls.Add(this.rbBox);
            this.Controls.Add(this.rbCone);
            this.Controls.Add(this.checkBoxUseIndividualPalette);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.gradientPaletteSelect);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ExpressionProperties";
            this.Text = "Expression properties";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #endregion
    }
}
