/*
 * Shows the method engine's configuration errors in a dialog that resizes to its text, and offers
 * three ways out: shut down, open the instrument connection setup, or rewrite MFC mappings for
 * missing mass flow controllers. The constructor subscribes to the engine's StatusUpdate event.
 * Each update rebuilds the text through SetErrors, which closes the form once no missing or extra
 * components remain. Dispose unsubscribes through rsa. ShutdownSelected and the static CanOpen
 * report the choices made.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
  /// <summary>
  /// Summary description for ConfigurationErrors.
  /// </summary>
  public class ConfigurationErrors : Form
  {
    /// <summary>
    /// Keys passed to Localization for the message text; ShutdownMessage is shown just before the
    /// application exits after a reconfiguration.
    /// </summary>
    private enum MsgIds
    {
      MissingHeader,
			MissingFormat,
			ExtraHeader,
			ExtraFormat,
			ShutdownMessage
    }
    private IMethodEngineWrapper m_methodEngine;
    private Options m_options;
    private BonanzaConfiguration m_currentConfig;
    private Dictionary<String, Object> m_mapFields;
    /// <summary>
    /// Set by either exit path and read through ShutdownSelected.
    /// </summary>
    private bool m_bShutdown;
    /// <summary>
    /// Static, so once a completed reconfiguration clears it, CanOpen reports false for every later
    /// instance in the process.
    /// </summary>
    private static bool m_bCanOpen = true;
    private System.Windows.Forms.Label labelErrors;
    private System.Windows.Forms.Button buttonShutdown;
    private System.Windows.Forms.Button buttonConfigure;
    private System.Windows.Forms.Button buttonRemoveMFCs;
    private System.Windows.Forms.ToolTip toolTips;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components;

    /// <summary>
    /// Fits the label to the wrapped text and resizes the form around it. In the designer layout
    /// the label bottom is 212 and the client height is 261, hence the 49 pixels kept for the
    /// button row.
    /// </summary>
    private void SetLabel(String _text)
    {
      Graphics g = null;
      this.labelErrors.Text = _text;


      try {
        using (g = this.CreateGraphics())
        {
          Size size;
          // Measures within the label width less 6, then adds 6 back to the measured height as a
          // margin.
          SizeF wsize = new SizeF(this.labelErrors.Width - 6, this.labelErrors.Height);

          SizeF sizef = g.MeasureString(_text, this.Font, wsize);
          this.labelErrors.Height = (int)(sizef.Height) + 6;
          size = this.ClientSize;
          this.ClientSize = new Size(size.Width, this.labelErrors.Bottom + 49);
        }
      } catch (Exception exc) {
        Tracer.Exception(exc);
      }
    }

    private delegate void SetLabelInvoker(String _text);

    /// <summary>
    /// Handles engine status updates. Any status other than ConfigurationError passes a freshly
    /// constructed ConfigurationErrorData, so SetErrors closes the form unless that object lists
    /// components.
    /// </summary>
    private void OnStatusUpdate(object sender, StatusUpdateEventArgs e)
    {
      try {
        ConfigurationErrorData errors = new ConfigurationErrorData();

        if (e.Status == DPAStatus.ConfigurationError) {
          errors = m_methodEngine.ConfigurationErrors;
        }

        this.SetErrors(errors);
      } catch (Exception exc) {
        Tracer.Exception(exc);
      }
    }

    private void OnOpenConfiguration(Object _sender, EventArgs _e)
    {
      Form owner, configForm=null;
      Control panel;

      // Captures Owner before Hide; both the setup dialog and the shutdown message are parented to
      // it.
      owner = Owner;
      Hide();
      try {
        configForm = new Form();
        configForm.SuspendLayout();
        // The connection setup panel comes from BonanzaTDInstrument and is hosted in a plain form
        // sized to the panel.
        panel = BonanzaTDInstrument.InstrumentConnectionSetup(configForm);

        panel.Location = new Point(0, 0);
        panel.Anchor = AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;

        configForm.AutoScaleMode = AutoScaleMode.None;
        configForm.ClientSize = new Size(panel.Size.Width, panel.Size.Height);
        configForm.Controls.Add(panel);
        configForm.Font = new System.Drawing.Font("MS Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
        configForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
        configForm.Icon = (System.Drawing.Icon)Preferences.ApplicationIcon;
        configForm.MaximizeBox = false;
        configForm.MinimizeBox = false;
        configForm.Name = "InstrumentConfig";
        configForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        configForm.Text = panel.Text;
        configForm.ResumeLayout(false);
        configForm.PerformLayout();

        // Any result other than Cancel applies the change: reconfigure, wait 150 ms, flag
        // shutdown, block reopening, tell the user and exit.
        if (configForm.ShowDialog(owner) != DialogResult.Cancel) {
          m_methodEngine.ReconfigureSystem();
          System.Threading.Thread.Sleep(150);
          m_bShutdown = true;
          m_bCanOpen = false;
          Localization.LocalizeMsgBox(owner, ConfigurationErrors.MsgIds.ShutdownMessage);
          Application.Exit();
        }
      } catch (Exception exc) {
        Tracer.Exception(exc);
      } finally {
        if (configForm != null) {
          configForm.Dispose();
        }

        // Runs on every path, so this form closes whether the setup dialog was accepted, cancelled
        // or threw.
        Close();
      }
    }

    private void OnResetMFCs(Object _sender, EventArgs _e)
    {
      int i;
      ConfigurationErrorData errors;
      String unusedMapping;

      try {
        errors = m_methodEngine.ConfigurationErrors;

        // The mapping value read for an empty device and name; it is assigned to each missing MFC
        // below.
        unusedMapping = m_options.GetMFCMapping("", "");

        for (int idx = 0; idx < errors.Missing.Count; idx++) {
          if (errors.Missing[idx].ComponentType == "MassFlowController") {
            // Walks back over trailing digits. For "MFC12", i stops at index 2, Substring(3) is
            // "12", and the key becomes "MFC12" for that device.
            for (i = errors.Missing[idx].ComponentName.Length-1; i >= 0 && (errors.Missing[idx].ComponentName[i] >= '0') && (errors.Missing[idx].ComponentName[i] <= '9'); i--) ;

            // A name without trailing digits yields an empty substring, so TryParse fails, i
            // becomes 0 and the entry is skipped; a parsed 0 is skipped too.
            if (!Int32.TryParse(errors.Missing[idx].ComponentName.Substring(i+1), out i)) {
              i = 0;
            }
            if (i > 0) {
              m_options.SetMFCMapping(errors.Missing[idx].Device, "MFC" + i, unusedMapping);
            }
          }
        }

        // Reconfigures once, after all mappings are written.
        m_methodEngine.ReconfigureSystem();
      } catch (Exception e) {
        Tracer.Exception(e);
      }
    }

    private void OnShutdownApplication(Object _sender, EventArgs _e)
    {
      try {
        m_bShutdown = true;
        Application.Exit();
      } catch (Exception e) {
        Tracer.Exception(e);
      }
    }

    public bool ShutdownSelected { get {return m_bShutdown;} }
    
    public static bool CanOpen { get {return m_bCanOpen;} }

    /// <summary>
    /// Loads options for _base, builds the configuration used to translate device and component
    /// names, and subscribes to engine status. If any step throws, the form is disposed and the
    /// exception propagates.
    /// </summary>
    public ConfigurationErrors(String _base, IMethodEngineWrapper _meng)
    {
      bool success=false;

      try {
        m_bShutdown = false;
        m_options = Options.GetOptions(_base);
        m_currentConfig = new BonanzaConfiguration(m_options.Base, m_options.CreateLocalConfig("", ref m_mapFields));
        m_methodEngine = _meng;

        //
        // Required for Windows Form Designer support
        //
        InitializeComponent();


        //
        // Setup translations
        //
        Localization.Localize(this, this.toolTips);


        //
        // Watch for status updates
        //
        m_methodEngine.StatusUpdate += new StatusUpdateEventHandler(this.OnStatusUpdate);
        success = true;
      } finally {
        if (!success) {
				  base.Dispose(true);
        }
			}
    }

    /// <summary>
    /// Builds a localized list of missing components, then a blank line, then extra devices.
    /// Returns true when errors are shown and false when the form closes, marshalled as a one-byte
    /// bool. Every control access goes through Invoke when InvokeRequired, so callers on another
    /// thread reach the UI thread.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)] public bool SetErrors(ConfigurationErrorData _data)
    {
      String errstr;
      int i;
      bool result = true;
      int mfccnt=0;

      errstr = String.Empty;

      //
      // Check the configuration errors
      //
      if ((_data.Missing.Count > 0) || (_data.Extra.Count > 0)) {
        if (_data.Missing.Count > 0) {
          errstr += Localization.LocalizeString(MsgIds.MissingHeader) + "\r\n";
          for (i = 0; i < _data.Missing.Count; i++) {
            // Format arguments are the localized type, the translated device, and the component
            // translated under the key device.component; the raw names go as the third argument to
            // translate.
            Object[] args = new Object[] {Localization.LocalizeString(_data.Missing[i].ComponentType), m_currentConfig.localize.translate("device", _data.Missing[i].Device, _data.Missing[i].Device), m_currentConfig.localize.translate("component", _data.Missing[i].Device + "." + _data.Missing[i].ComponentName, _data.Missing[i].ComponentName)};
            errstr += Localization.LocalizeString(MsgIds.MissingFormat, args) + "\r\n";

            if (_data.Missing[i].ComponentType == "MassFlowController") {
              mfccnt++;
            }
          }

          if (_data.Extra.Count > 0) {
            errstr += "\r\n";
          }
        }

        if (_data.Extra.Count > 0) {
          errstr += Localization.LocalizeString(MsgIds.ExtraHeader) + "\r\n";
          for (i = 0; i < _data.Extra.Count; i++) {
            Object[] args = new Object[] {Localization.LocalizeString(_data.Extra[i].ComponentType), m_currentConfig.localize.translate("device", _data.Extra[i].Device, _data.Extra[i].Device)};
            errstr += Localization.LocalizeString(MsgIds.ExtraFormat, args) + "\r\n";
          }
        }
        if (InvokeRequired) {
          // Remove MFCs is enabled only when at least one missing component is a
          // MassFlowController; with no errors the button keeps its prior state.
          this.Invoke(new MethodInvoker(delegate { buttonRemoveMFCs.Enabled = (mfccnt > 0); }));
        } else {
          buttonRemoveMFCs.Enabled = (mfccnt > 0);
        }
      }

      //
      // If there are no configuration errors, close
      //
      if (String.IsNullOrEmpty(errstr)) {
        // Both lists were empty, so the form closes and false is returned.
        result = false;
        if (InvokeRequired) {
          this.Invoke(new MethodInvoker(this.Close));
        } else {
          this.Close();
        }
      } else {
        //
        // Set the label to the configuration error message
        //
        if (InvokeRequired) {
          this.Invoke(new SetLabelInvoker(SetLabel), errstr);
        } else {
          SetLabel(errstr);
        }
      }
      return result;
    }

		#region Dispose
    /// <summary>
    /// Releases designer components and detaches OnStatusUpdate, so the engine stops calling into a
    /// disposed form.
    /// </summary>
    private void rsa()
		{
			if( components != null )
      {
        ((IDisposable)components).Dispose();
      }

			if (m_methodEngine != null) {
				m_methodEngine.StatusUpdate -= (new StatusUpdateEventHandler(this.OnStatusUpdate));
			}
		}

    /// <summary>
    /// The disposing path runs rsa first and puts the base disposal in finally, so it happens even
    /// if rsa throws; the finalizer path only calls base.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing) {
        try {
          rsa();
        } finally {
          base.Dispose(true);
        }
      } else {
        base.Dispose(false);
      }
    }
		#endregion

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.toolTips = new System.Windows.Forms.ToolTip(this.components);
      this.labelErrors = new System.Windows.Forms.Label();
      this.buttonShutdown = new System.Windows.Forms.Button();
      this.buttonConfigure = new System.Windows.Forms.Button();
      this.buttonRemoveMFCs = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // labelErrors
      // 
      this.labelErrors.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.labelErrors.Location = new System.Drawing.Point(12, 9);
      this.labelErrors.Name = "labelErrors";
      this.labelErrors.Size = new System.Drawing.Size(434, 203);
      this.labelErrors.TabIndex = 0;
      this.labelErrors.Text = "labelErrors";
      // 
      // buttonShutdown
      // 
      this.buttonShutdown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonShutdown.Location = new System.Drawing.Point(361, 226);
      this.buttonShutdown.Name = "buttonShutdown";
      this.buttonShutdown.Size = new System.Drawing.Size(85, 23);
      this.buttonShutdown.TabIndex = 2;
      this.buttonShutdown.Text = "Shutdown";
      this.buttonShutdown.UseVisualStyleBackColor = true;
      this.buttonShutdown.Click += new System.EventHandler(this.OnShutdownApplication);
      // 
      // buttonConfigure
      // 
      this.buttonConfigure.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonConfigure.Location = new System.Drawing.Point(270, 226);
      this.buttonConfigure.Name = "buttonConfigure";
      this.buttonConfigure.Size = new System.Drawing.Size(85, 23);
      this.buttonConfigure.TabIndex = 2;
      this.buttonConfigure.Text = "Configuration";
      this.buttonConfigure.UseVisualStyleBackColor = true;
      this.buttonConfigure.Click += new System.EventHandler(this.OnOpenConfiguration);
      // 
      // buttonRemoveMFCs
      // 
      this.buttonRemoveMFCs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonRemoveMFCs.Location = new System.Drawing.Point(179, 226);
      this.buttonRemoveMFCs.Name = "buttonRemoveMFCs";
      this.buttonRemoveMFCs.Size = new System.Drawing.Size(85, 23);
      this.buttonRemoveMFCs.TabIndex = 1;
      this.buttonRemoveMFCs.Text = "Remove MFCs";
      this.buttonRemoveMFCs.UseVisualStyleBackColor = true;
      this.buttonRemoveMFCs.Click += new System.EventHandler(this.OnResetMFCs);
      // 
      // ConfigurationErrors
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(458, 261);
      this.ControlBox = false;
      this.Controls.Add(this.buttonRemoveMFCs);
      this.Controls.Add(this.buttonConfigure);
      this.Controls.Add(this.buttonShutdown);
      this.Controls.Add(this.labelErrors);
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ConfigurationErrors";
      this.Text = "Configuration Errors";
      this.ResumeLayout(false);
    }
    #endregion
  }
}
