/*
 * A WinForms user control that shows one target symbol's path, the stage and method time it
 * applies to, its old value as text and, for numeric properties, the allowed range, and lets the
 * user type a new value. Each constructor builds the child controls first and then sets the
 * properties, whose setters write straight into those controls. When the text box is validated,
 * its text is parsed against the target's numeric data type. The parsed number is stored for
 * NewValue, and any parse message is shown through the error provider.
 */
namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{
    using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
    using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
    using Mivotor.Torrerix.DDK.V2.Symbols;
    using Mivotor.Torrerix.DDK.V2.Symbols.Client;
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Property Range Adapter form
    /// </summary>
    public class PropertyRangeAdaptor : UserControl
    {
        #region Private Status Members.

        /// <summary>
        /// The time.
        /// </summary>
        private MethodTime m_time;

        /// <summary>
        /// The target symbol
        /// </summary>
        private ISymbol m_targetSymbol;

        /// <summary>
        /// The new value
        /// </summary>
        private double? m_newValue;
        #endregion Private Status Members.

        #region Components.
        private System.Windows.Forms.Label m_lblOldValue;
        private System.Windows.Forms.Label m_lblNewRange;
        private PropertyStepTextBox m_teboNewValue;
        private System.Windows.Forms.Label m_lblTargetPath;
        private ErrorProvider errorProvider1;
        private System.Windows.Forms.Label m_lblTime;
        private System.ComponentModel.IContainer components;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyRangeAdaptor" /> class.
        /// </summary>
        public PropertyRangeAdaptor()
        {
            // This constructor only builds the controls and sets no target. The validating handler
            // then does nothing, because a null target is not an INumericProperty, so NewValue
            // stays null.
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyRangeAdaptor" /> class.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="targetSymbol">The target symbol.</param>
        internal PropertyRangeAdaptor(String oldValue, ISymbol targetSymbol)
        {
            // InitializeComponent has to come first, because the Time, OldValue and TargetSymbol
            // setters below write into labels and the text box that it creates.
            InitializeComponent();

            // Without a stage and time, the control uses the invariant stage at the initial method
            // time, so the time label shows the initial time's own text and not minutes.
            this.StageName = SeparationMethodStage.Invariant.ToString();
            this.Time = MethodTime.Initial;
            this.OldValue = oldValue;
            this.TargetSymbol = targetSymbol;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyRangeAdaptor" /> class.
        /// </summary>
        /// <param name="stageName">Name of the stage.</param>
        /// <param name="time">The time.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="targetSymbol">The target symbol.</param>
        internal PropertyRangeAdaptor(String stageName, MethodTime time, String oldValue, ISymbol targetSymbol)
        {
            InitializeComponent();

            this.StageName = stageName;
            this.Time = time;
            this.OldValue = oldValue;
            this.TargetSymbol = targetSymbol;
        }

        /// <summary>
        /// Gets the name of the stage.
        /// </summary>
        internal String StageName { get; private set; }

        /// <summary>
        /// Gets the method time.
        /// </summary>
        internal MethodTime Time
        {
            get => m_time;

            set
            {
                m_time = value;
                // The initial time is shown as its own text. Any other time is shown in minutes
                // with three decimals, so 1.5 minutes shows as 1.500 min, with the decimal
                // separator taken from the current culture.
                if (this.Time.IsInitial)
                {
                    m_lblTime.Text = this.Time.ToString();
                }
                else
                {
                    m_lblTime.Text = string.Format("{0:f3} min", this.Time.Minutes);
                }
            }
        }

        /// <summary>
        /// Gets the old value.
        /// </summary>
        internal String OldValue
        {
            // OldValue has no field of its own; the label text is the value.
            get => m_lblOldValue.Text;

            set => m_lblOldValue.Text = value;
        }

        /// <summary>
        /// Gets the target symbol.
        /// </summary>
        internal ISymbol TargetSymbol
        {
            get => m_targetSymbol;

            set
            {
                m_targetSymbol = value;
                // The target must not be null, because its Path is read here and again for the
                // path label.
                m_teboNewValue.SymbolPath = m_targetSymbol.Path;

                var numericSymbol = this.TargetSymbol as INumericProperty;
                // Only numeric properties get a range text, formatted with units. For any other
                // symbol, the range label keeps its earlier text.
                if (numericSymbol != null)
                {
                    NumericFormatInfo formatinfo = new NumericFormatInfo();
                    formatinfo.UseUnits = true;

                    m_lblNewRange.Text = numericSymbol.DataType.FormatRange(formatinfo);
                }

                m_lblTargetPath.Text = m_targetSymbol.Path;
            }
        }

        /// <summary>
        /// Gets the new value.
        /// </summary>
        internal double? NewValue
        {
            // NewValue is read-only here. Only the validating handler writes it, through
            // TryParse's out argument.
            get { return m_newValue; }
        }

        #region Event
        private void m_teboNewValue_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var doubleRangeSymbol = this.TargetSymbol as INumericProperty;
            if (doubleRangeSymbol != null)
            {
                // m_newValue is passed as the out argument, so NewValue holds whatever the last
                // parse produced. The event is never cancelled, so focus can leave the box while
                // an error is shown.
                ParseResult result = doubleRangeSymbol.DataType.TryParse(m_teboNewValue.Text, out m_newValue, NumericFormatInfo.DefaultFormat, true);
                this.errorProvider1.SetError(m_teboNewValue, result.ErrorMessage);
            }
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds the error provider, so disposing it here releases that provider
            // along with the control.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyRangeAdaptor));
            this.m_lblOldValue = new System.Windows.Forms.Label();
            this.m_lblNewRange = new System.Windows.Forms.Label();
            this.m_teboNewValue = new PropertyStepTextBox();
            this.m_lblTargetPath = new System.Windows.Forms.Label();
            this.errorProvider1 = new ErrorProvider(this.components);
            this.m_lblTime = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // m_lblOldValue
            // 
            resources.ApplyResources(this.m_lblOldValue, "m_lblOldValue");
            this.m_lblOldValue.Name = "m_lblOldValue";
            // 
            // m_lblNewRange
            // 
            resources.ApplyResources(this.m_lblNewRange, "m_lblNewRange");
            this.m_lblNewRange.Name = "m_lblNewRange";
            // 
            // m_teboNewValue
            // 
            resources.ApplyResources(this.m_teboNewValue, "m_teboNewValue");
            this.m_teboNewValue.Name = "m_teboNewValue";
            this.m_teboNewValue.SymbolPath = "";
            this.m_teboNewValue.Validating += new System.ComponentModel.CancelEventHandler(this.m_teboNewValue_Validating);
            // 
            // m_lblTargetPath
            // 
            resources.ApplyResources(this.m_lblTargetPath, "m_lblTargetPath");
            this.m_lblTargetPath.Name = "m_lblTargetPath";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // m_lblTime
            // 
            resources.ApplyResources(this.m_lblTime, "m_lblTime");
            this.m_lblTime.Name = "m_lblTime";
            // 
            // PropertyRangeAdaptor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_lblTime);
            this.Controls.Add(this.m_lblTargetPath);
            this.Controls.Add(this.m_lblNewRange);
            this.Controls.Add(this.m_teboNewValue);
            this.Controls.Add(this.m_lblOldValue);
            this.Name = "PropertyRangeAdaptor";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
