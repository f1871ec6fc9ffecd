using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using Norrato.TOFDS.Interop;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface
{
    /// <summary>
    /// The QuantPanel class encapsulates the GUI components within the 'Quantitation' pane
    /// that enable the user to interrogate and adjust settings that are used to calculate
    /// compound and Internal Standard peak area, also displaying a plot of the Calibration Curves
    /// generated from integrated peak data.
    /// </summary>
    public partial class QuantPanel : UserControl
    {
        public GetSelectedPeaksDelegate GetSelectedPeaks;
        public FindPeakIdentityDelegate FindPeakIdentity;

        private VolatileData m_integ = null;            // Integration method.
        private VolatileData m_ident = null;            // Identification method.
        private VolatileData m_calib = null;            // Calibration method.
        private Guid m_guidPeak = Guid.Empty,           // GUID of current peak parameter selected by user.
                     m_guidISTDPeak = Guid.Empty;       // GUID of current internal standard compound selected.
        private IChartDataSource m_ISTDProxy = null;    // Chart Data source for current Internal Standard compound.
        private object m_objLockSource = new object();  // Lock object for source data.
        private Control m_ctrlIdentification = null,    // Identification panel in Compound Setup tab.
                       m_ctrlCalibration = null,        // Calibration panel in Calibration tab.
                       m_ctrlSuitability = null;        // Suitability panel in Suitability tab.
        private DropDownPanel m_ddpAnalyte = null,      // Analyte peak chart dropdown panel in Calibration tab.
                              m_ddpInternalStd = null;  // Internal standard peak chart dropdown panel in Calibration tab.
        private bool m_bShowIStd = false;               // Internal standard charts should not be shown.
        private object m_objPersistCompound = null;     // Chart configuration information for Compound chart.
        private object m_objPersistIStd = null;         // Chart configuration information for Internal Standard chart.

        private MethodInfo m_findDisplayableParentMethod = null;
        private bool m_triedReflection = false;

        private IChartDataSource m_rcpCalib = null;     // Chart data source of the current source.
        private PeakIdentity m_rcpIdent = null;         // Peak identity of the current source.
        private string m_rcpMass = null;                // Mass string of the current source.
        private Guid m_rcpGuidSection = Guid.Empty;     // Section GUID of the current source.

        public bool IgnoreUpdates 
        {
            get 
            {
                // Goes through reflection on the identification page. If that page type has no
                // public IgnoreUpdates property, the getter returns false and the setter does
                // nothing.
                PropertyInfo piIgnoreUpdates = m_ctrlIdentification.GetType().GetProperty("IgnoreUpdates");
                if (null != piIgnoreUpdates)
                    return (bool)piIgnoreUpdates.GetGetMethod().Invoke(m_ctrlIdentification, null);

                return false;
            }
            set
            {
                PropertyInfo piIgnoreUpdates = m_ctrlIdentification.GetType().GetProperty("IgnoreUpdates");
                if (null != piIgnoreUpdates)
                    piIgnoreUpdates.GetSetMethod().Invoke(m_ctrlIdentification, new object[] { value });
            }
        }

        /// <summary>
        /// Gets or sets the integration method; a new method takes over the change handlers of the previous one.
        /// </summary>
        public VolatileData Integration
        {
            get { return m_integ; }

            set
            {
                if (m_integ != value)
                {
                    // The hand-over runs only when both the old and the new method exist. The new
                    // method first copies the old one's change handlers, then this panel detaches
                    // from the old one, and the old one fires a reload with this panel as sender.
                    // Copying must come before the detach, or OnIntegrationUpdate would not be
                    // carried over. Assigning the current instance does nothing.
                    if (null != value && null != m_integ)
                    {
                        value.CopyMethodChanged(m_integ);
                        m_integ.MethodChanged -= new MethodChangedEventHandler(OnIntegrationUpdate);
                        m_integ.FireReloadEvent(this);
                    }
                    m_integ = value;
                }
            }
        }

        public VolatileData Identification
        {
            get { return m_ident; }

            set
            {
                if (m_ident != value)
                {
                    // Same hand-over as Integration: copy the handlers to the new method, detach
                    // OnIdentificationUpdate from the old one, then fire its reload. If either
                    // side is null, nothing is copied and the field is simply replaced.
                    if (null != value && null != m_ident)
                    {
                        value.CopyMethodChanged(m_ident);
                        m_ident.MethodChanged -= new MethodChangedEventHandler(OnIdentificationUpdate);
                        m_ident.FireReloadEvent(this);
                    }
                    m_ident = value;
                }
            }
        }

        public VolatileData Calibration
        {
            get { return m_calib; }

            set
            {
                // There is no same-instance check here, so assigning the current method runs the
                // copy, detach and reload against itself.
                if (null != value && null != m_calib)
                {
                    value.CopyMethodChanged(m_calib);
                    m_calib.MethodChanged -= new MethodChangedEventHandler(OnCalibrationUpdate);
                    m_calib.FireReloadEvent(this);
                }
                m_calib = value;
            }
        }

        /// <summary>
        /// Initialize Quantitation panel.
        /// </summary>
        public QuantPanel()
        {
            InitializeComponent();

            // This needs to be passed as a parameter to ConfigPage.
            string sPackage = "TOF-DS*";

            // Create the identification panel under the Compound Setup tab.
            m_ident = Preferences.GetStaticElement("Norrato.TOFDS.DPA.Identification").CombinedMethod(null);
            // The identification method is subscribed before its page is built, so changes raised
            // while the page is set up reach this panel.
            m_ident.MethodChanged += new MethodChangedEventHandler(OnIdentificationUpdate);
            m_ident.MethodReload += new MethodChangedEventHandler(OnIdentificationReload);
            m_ctrlIdentification = Preferences.GetStaticElement("Norrato.TOFDS.DPA.Identification").
                                    ConfigPage(null, null,
                                                0, m_ident, (int)Package_UIContexts.UIC_QUANTITATION,
                                                false, ref sPackage);
            m_ctrlIdentification.Dock = DockStyle.Fill;
            m_ctrlIdentification.Location = new Point(3, 3);
            panelCompoundSetup.Size = new Size(m_ctrlIdentification.Width + 6, m_ctrlIdentification.Height + 6);

            // Create the integration and calibration methods.
            m_integ = Preferences.GetStaticElement("Norrato.TOFDS.DPA.Integration").CombinedMethod(null);
            m_integ.MethodChanged += new MethodChangedEventHandler(OnIntegrationUpdate);
            m_calib = Preferences.GetStaticElement("Norrato.TOFDS.DPA.Calibration").CombinedMethod(null);
            m_calib.MethodChanged += new MethodChangedEventHandler(OnCalibrationUpdate);

            // Create the calibration panel under the Calibration tab.
            m_ctrlCalibration = Preferences.GetStaticElement("Norrato.TOFDS.DPA.Calibration").
                                    ConfigPage(new List<Control>(new Control[] { m_ctrlIdentification }), null,
                                                0, m_calib, (int)Package_UIContexts.UIC_QUANTITATION,
                                                false, ref sPackage);
            m_ctrlCalibration.Size = new Size(panelCalibration.Width, panelCalibration.Height);
            // StandardSelected, ApplySelected and GetIdentParam are optional on the page types. A
            // member that is not there is skipped without error.
            EventInfo eiStandardSelected = m_ctrlCalibration.GetType().GetEvent("StandardSelected");
            if (null != eiStandardSelected)
                eiStandardSelected.AddEventHandler(m_ctrlCalibration, new StandardSelectedEventHandler(OnCompoundAssociatedStandardChanged));
            m_ctrlCalibration.Dock = DockStyle.Fill;
            m_ctrlCalibration.Location = new Point(0, 0);
            EventInfo eiApplySelected = m_ctrlCalibration.GetType().GetEvent("ApplySelected");
            if (null != eiApplySelected)
                eiApplySelected.AddEventHandler(m_ctrlCalibration, new ApplySelectedEventHandler(OnCalibrationApplySelected));

            FieldInfo fiGetIdentParam = m_ctrlCalibration.GetType().GetField("GetIdentParam");
            if (null != fiGetIdentParam)
                fiGetIdentParam.SetValue(m_ctrlCalibration, new GetIdentParamMethodInvoker(GetIdentParam));

            // Create the suitability panel under the Suitability tab.
            m_ctrlSuitability = Preferences.GetStaticElement("Norrato.TOFDS.DPA.Calibration").
                                    ConfigPage(new List<Control>(new Control[] { m_ctrlIdentification }), null,
                                                0, m_calib, (int)Package_UIContexts.UIC_SUITABILITY,
                                                false, ref sPackage);
            m_ctrlSuitability.Size = new Size(m_ctrlSuitability.Width, panelSuitability.Height);
            m_ctrlSuitability.Dock = DockStyle.Fill;
            // Centres the suitability page horizontally. For example, an 809-pixel panel and a
            // 600-pixel page give x = 104.
            m_ctrlSuitability.Location = new Point((panelSuitability.Width - m_ctrlSuitability.Width) / 2, 3);
            eiApplySelected = m_ctrlSuitability.GetType().GetEvent("ApplySelected");
            if (null != eiApplySelected)
                eiApplySelected.AddEventHandler(m_ctrlSuitability, new ApplySelectedEventHandler(OnSuitabilityApplySelected));

            panelCompoundSetup.Controls.Add(m_ctrlIdentification);
            panelCalibrationHolder.Controls.Add(m_ctrlCalibration);
            panelSuitability.Controls.Add(m_ctrlSuitability);

            // Create drop down panels for Analyte and Internal Standard.
            m_ddpAnalyte = new DropDownPanel();
            m_ddpAnalyte.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            m_ddpAnalyte.AutoScaleMode = AutoScaleMode.None;
            m_ddpAnalyte.Location = new Point(panelCompoundSetup.Left, panelCompoundSetup.Height);
            m_ddpAnalyte.Size = new Size(panelCompoundSetup.Width, panelCompoundSetup.Height / 4);
            m_ddpAnalyte.Style = DropDownPanelStyle.Bottom;
            m_ddpAnalyte.Checked = true;
            m_ddpAnalyte.Name = "AnalyteChart";
            m_ddpAnalyte.Text = "Analyte*";
            m_ddpAnalyte.Dock = DockStyle.Bottom;
            // Both check changes and resizes of either pane route to the same layout handler.
            m_ddpAnalyte.CheckedChanged += new EventHandler(OnDropDownPanelCheckedChanged);
            m_ddpAnalyte.PanelResized += new EventHandler(OnDropDownPanelCheckedChanged);
            m_ddpAnalyte.Panel.BorderStyle = BorderStyle.Fixed3D;

            m_ddpInternalStd = new DropDownPanel();
            m_ddpInternalStd.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            m_ddpInternalStd.AutoScaleMode = AutoScaleMode.None;
            m_ddpInternalStd.Location = new Point(panelCompoundSetup.Left, panelCompoundSetup.Height);
            m_ddpInternalStd.Size = new Size(panelCompoundSetup.Width, panelCompoundSetup.Height / 4);
            m_ddpInternalStd.Style = DropDownPanelStyle.Bottom;
            m_ddpInternalStd.Checked = true;
            m_ddpInternalStd.Name = "IStdChart";
            m_ddpInternalStd.Text = "Internal standard*";
            m_ddpInternalStd.CheckedChanged += new EventHandler(OnDropDownPanelCheckedChanged);
            m_ddpInternalStd.PanelResized += new EventHandler(OnDropDownPanelCheckedChanged);
            m_ddpInternalStd.Panel.BorderStyle = BorderStyle.Fixed3D;

            // The standard pane belongs to the calibration page, so it is only seen with that
            // page. The analyte pane belongs to the control itself and stays on every page.
            panelCalibration.Controls.Add(m_ddpInternalStd);

            // Strange that this seems to be the only way to add controls not display designer, so they appear in
            // front of the tabs control but behind the labels.
            Controls.Add(m_ddpAnalyte);
            Controls.Add(panelCompoundSetup);
            Controls.Add(panelSuitability);
            Controls.Add(panelCalibration);
            Controls.Remove(splitContainer1);

            // Lays the pages out once so they have sensible bounds before Load sizes the panes
            // from the real height.
            OnDropDownPanelCheckedChanged(m_ddpAnalyte, null);
            Load += new EventHandler(OnFormLoad);
        }

        /// <summary>
        /// Disposes of the UI elements before this user control is disposed of. This will prevent 
        /// a situation whereby the user has used the mouse to drag individual compound or IStd charts 
        /// outside of this user control.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Remove the child control from the drop down panes so they are not trapped within
            // the drop down panes and therefore not properly disposed of.
            if (null != m_ddpAnalyte && 0 < m_ddpAnalyte.Panel.Controls.Count)
            {
                Control ctrlChild = m_ddpAnalyte.Panel.Controls[0];
                m_ddpAnalyte.Panel.Controls.Clear();
                ctrlChild.Dispose();
            }
            if (null != m_ddpInternalStd && 0 < m_ddpInternalStd.Panel.Controls.Count)
            {
                Control ctrlChild = m_ddpInternalStd.Panel.Controls[0];
                m_ddpInternalStd.Panel.Controls.Clear();
                ctrlChild.Dispose();
            }
            if (0 < panelCompoundSetup.Controls.Count)
            {
                Control ctrlChild = panelCompoundSetup.Controls[0];
                panelCompoundSetup.Controls.Clear();
                ctrlChild.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Get ident parameters from Ident method.
        /// </summary>
        /// <param name="id">GUID of ident parameters.</param>
        /// <returns>IdentMethodParamInfo Ident parameters to populate dialog field.</returns>
        IdentMethodParamInfo GetIdentParam(Guid id)
        {
            if (null != m_ident)
            {
                // Returns null when there is no identification method, no value for the id, or a
                // value of another type.
                object oVal = m_ident.GetConfigValue("IdentificationParameter", id, (int)UIContexts.UIC_METHOD);
                object oValLocal = oVal;
                if ((null != oVal) && (typeof(IdentMethodParamInfo).IsInstanceOfType(oValLocal)))
                    return (IdentMethodParamInfo)oValLocal;
            }
            return null;
        }

        /// <summary>
        /// Perform initialization for the form.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The arguments for the event.</param>
        private void OnFormLoad(object sender, EventArgs e)
        {
            try
            {
                // Give each drop-down panel a third of the height.
                m_ddpAnalyte.Height = Height / 3;
                m_ddpInternalStd.Height = Height / 3;

                // Position the drop-down panels.
                OnDropDownPanelCheckedChanged(m_ddpAnalyte, null);
            }
            catch (Exception x)
            {
                Tracer.Exception(x);
            }
        }

        /// <summary>
        /// Position the drop-down panels and the panels they share the space with.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The arguments for the event.</param>
        private void OnDropDownPanelCheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (sender == m_ddpAnalyte)
                {
                    if (m_ddpAnalyte.IsUndocked)
                    {
                        // When the analyte chart is undocked, compound setup takes everything
                        // below the radio buttons. For example, a button bottom of 27 gives a top
                        // of 30, and in a 634-pixel control that leaves a height of 604.
                        panelCompoundSetup.Top = radioButtonCompoundSetup.Bottom + 3;
                        panelCompoundSetup.Height = Height - panelCompoundSetup.Top;
                        panelCompoundSetup.Left = 6;
                        panelCompoundSetup.Width = Width - 6;
                    }
                    else
                    {
                        // When the analyte chart is docked, it sits at the bottom and compound
                        // setup fills the space between the buttons and it, with 3-pixel gaps.
                        m_ddpAnalyte.Top = Height - m_ddpAnalyte.Height;
                        m_ddpAnalyte.Left = 6;
                        m_ddpAnalyte.Width = Width - 6;

                        panelCompoundSetup.Top = radioButtonCompoundSetup.Bottom + 3;
                        panelCompoundSetup.Height = m_ddpAnalyte.Top - (panelCompoundSetup.Top + 3);
                        panelCompoundSetup.Left = m_ddpAnalyte.Left;
                        panelCompoundSetup.Width = m_ddpAnalyte.Width;
                    }

                    // Size the IStd so it doesn't skrink and grow while we do this.
                    int top = m_ddpInternalStd.Height;
                    // The three page panels always share the compound setup panel's rectangle. The
                    // standard pane's height is saved and restored because resizing
                    // panelCalibration would otherwise stretch it through its anchors.
                    panelCalibration.Bounds = panelCompoundSetup.Bounds;
                    m_ddpInternalStd.Height = top;
                    panelSuitability.Bounds = panelCompoundSetup.Bounds;
                }

                // This part runs for either sender. The standard pane sits at the bottom of
                // panelCalibration and the holder fills the rest less a 3-pixel gap. For example,
                // a 400-pixel panel with a 133-pixel pane gives a pane top of 267 and a holder
                // height of 264.
                if (m_bShowIStd)
                {
                    m_ddpInternalStd.Top = panelCalibration.Height - m_ddpInternalStd.Height;
                    m_ddpInternalStd.Left = 0;
                    m_ddpInternalStd.Width = panelCalibration.Width;

                    panelCalibrationHolder.Top = 0;
                    panelCalibrationHolder.Height = m_ddpInternalStd.Top - 3;
                    panelCalibrationHolder.Left = m_ddpInternalStd.Left;
                    panelCalibrationHolder.Width = m_ddpInternalStd.Width;
                }
                else
                {
                    panelCalibrationHolder.Top = 0;
                    panelCalibrationHolder.Height = panelCalibration.Height;
                    panelCalibrationHolder.Left = 0;
                    panelCalibrationHolder.Width = panelCalibration.Width;
                }

                Refresh();
            }
            catch (Exception x)
            {
                Tracer.Exception(x);
            }
        }

        /// <summary>
        /// Get GUIDs of currently-selected peaks and pass information along to Calibration ConfigPage() method.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="cParam">The calibration parameters to apply.</param>
        private void OnCalibrationApplySelected(object sender, CalibParam cParam)
        {
            try
            {
                if (null != GetSelectedPeaks)
                {
                    List<Guid> selPeaks = GetSelectedPeaks();
                    // Non-public ApplyToPeaks is found too. Nothing happens when no
                    // GetSelectedPeaks delegate is set or the page lacks the method.
                    MethodInfo miAtp = m_ctrlCalibration.GetType().GetMethod("ApplyToPeaks",
                                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    if (null == miAtp)
                        miAtp = m_ctrlCalibration.GetType().GetMethod("ApplyToPeaks");
                    if (null != miAtp)
                        miAtp.Invoke(m_ctrlCalibration, new object[] { selPeaks, cParam });
                }
            }
            catch (Exception x)
            {
                Tracer.Exception(x);
            }
        }

        /// <summary>
        /// Get GUIDs of currently-selected peaks and pass information along to Suitability ConfigPage() method.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="cParam">The calibration parameters to apply.</param>
        private void OnSuitabilityApplySelected(object sender, CalibParam cParam)
        {
            try
            {
                if (null != GetSelectedPeaks)
                {
                    List<Guid> selPeaks = GetSelectedPeaks();

                    // Unlike the calibration handler, this only tries the single lookup that
                    // includes non-public methods.
                    MethodInfo miAtp = m_ctrlSuitability.GetType().GetMethod("ApplyToPeaks",
                                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    if (null != miAtp)
                        miAtp.Invoke(m_ctrlSuitability, new object[] { selPeaks, cParam });
                }
            }
            catch (Exception x)
            {
                Tracer.Exception(x);
            }
        }

        /// <summary>
        /// Setup dynamic chart for Internal Standard.
        /// </summary>
        /// <param name="sMass">Mass string of the standard compound.</param>
        /// <param name="paramId">Peak parameter identifier of the standard compound.</param>
        /// <param name="type">Compound type of the standard.</param>
        private void OnCompoundAssociatedStandardChanged(string sMass, Guid paramId, Calibration_CompoundType type)
        {
            try
            {
                // An empty mass or an empty peak id means no standard is associated. The standard
                // pane is hidden, the calibration area is relaid out, and the stored proxy and
                // peak id are cleared.
                if (string.IsNullOrEmpty(sMass) || Guid.Empty == paramId)
                {
                    m_bShowIStd = m_ddpInternalStd.Visible = false;
                    OnDropDownPanelCheckedChanged(m_ddpInternalStd, null);

                    m_ISTDProxy = null;
                    m_guidISTDPeak = Guid.Empty;
                }
                else
                {
                    IChartDataSource icdsCC = null, icdsTIC = null, icdsTgtEIC = null;

                    // Grab the calibration chart proxy for the standard.
                    // To use GetChartProxy in its current form: string must be of this format.
                    string[] s = sMass.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                    if (3 == s.Length)
                    {
                        MethodInfo miGCP = null;
                        // GetChartProxy is looked up as a public static method on the runtime type
                        // of the current analyte source. SetSource must therefore have run before
                        // a standard is chosen.
                        if (null != (miGCP = m_rcpCalib.GetType().GetMethod("GetChartProxy",
                                                                            BindingFlags.Static | BindingFlags.Public,
                                                                            null,
                                                                            new Type[] { typeof(string) },
                                                                            null)))
                        {
                            icdsCC = (IChartDataSource)miGCP.Invoke(null, new object[] { "Norrato.TOFDS.DPA.Calibration:" + s[0] + ":" + s[1] });
                        }
                    }

                    if (null == icdsCC)
                    {
                        m_ISTDProxy = null;
                        m_guidISTDPeak = paramId;
                        m_bShowIStd = m_ddpInternalStd.Visible = false;
                        OnDropDownPanelCheckedChanged(m_ddpInternalStd, null);
                        return;
                    }

                    // Get the peak result from the first stored quant function of the chart.
                    CalibParam calP_Validation = null;
                    
                    List<KeyValuePair<string, VolatileData>> lkvpFuncSets = icdsCC.FunctionSettings(0, -1d);
                    if (0 < lkvpFuncSets.Count)
                    {
                        if (null != lkvpFuncSets[0].Value)
                        {
                            MethodInfo miET = lkvpFuncSets[0].Value.GetType().GetMethod("ExtractResult");
                            if (null != miET)
                            {
                                // Reflection copies out and ref arguments back into this array
                                // after Invoke. Slot 2 then holds the CalibParam, so the argument
                                // order is fixed by ExtractResult's signature.
                                object[] aoET = new object[] { paramId, null, null, null, null };
                                miET.Invoke(lkvpFuncSets[0].Value, aoET);
                                calP_Validation = (CalibParam)aoET[2];
                            }
                        }
                    }

                    IdentMethodParamInfo iMPI = (IdentMethodParamInfo)m_ident.GetConfigValue("IdentificationParameter", calP_Validation.IdentParamId, (int)UIContexts.UIC_METHOD);
                    PeakIdentity piQuant = null;
                    RetentionTimeData rtd = iMPI.RTx;

                    // The retention time starts from the identification parameter and is replaced
                    // by the found peak's own time when a peak identity turns up. If s[1] is not
                    // an integer, Convert.ToInt32 throws, and the catch below traces the error.
                    if (null != FindPeakIdentity)
                    {
                        if (null != (piQuant = FindPeakIdentity(s[0], Convert.ToInt32(s[1]), paramId)))
                            rtd = piQuant.rt;
                    }

                    // Look for enclosing chromatogram filter for spectrum calculation.
                    icdsTIC = null;
                    icdsTgtEIC = null;
                    if (null != icdsCC)
                    {
                        IChartDataSource icdsEIC;
                        // Walk up three levels, from the calibration chart to the EIC, then the
                        // target EIC, then the TIC. At each level the data source's own parent is
                        // tried first, and the host form's FindDisplayableParent is the fallback.
                        if (null != (icdsEIC = icdsCC.ParentDataSource) || null != (icdsEIC = FindDisplayableParent(icdsCC)))
                        {
                            if (null != (icdsTgtEIC = icdsEIC.ParentDataSource) || null != (icdsTgtEIC = FindDisplayableParent(icdsEIC)))
                            {
                                if (null == (icdsTIC = icdsTgtEIC.ParentDataSource))
                                    icdsTIC = FindDisplayableParent(icdsTgtEIC);
                            }
                        }
                    }

                    string sPattern = m_ident.GetConfigValue("Pattern", "0", (int)UIContexts.UIC_METHOD);
                    string sColType = m_ident.GetConfigValue("ColType", "0", (int)UIContexts.UIC_METHOD);
                    RIColTypes colType = (RIColTypes)0;
                    int rc;
                    Int32.TryParse(sColType, out rc);
                    colType = (RIColTypes)rc;
                    // The chart factory is picked by the target EIC's underlying class.
                    // m_objPersistIStd is passed by ref so the chart layout the user set survives
                    // each rebuild.
                    Control ctrlStd = Preferences.GetStaticElement(icdsTgtEIC.UnderlyingClass).
                                        CreateQuantResultCharts(icdsTgtEIC, icdsTIC, piQuant, calP_Validation, iMPI, sPattern ,colType, false, null, ref m_objPersistIStd);
                    // If the factory hands back the chart already shown, it is left in place.
                    // Otherwise the old chart is taken out and disposed, and the new one fills the
                    // panel, so the panel never holds more than one child.
                    if(0 >= m_ddpInternalStd.Panel.Controls.Count || m_ddpInternalStd.Panel.Controls[0] != ctrlStd)
                    {
                        Control ctrlChild = 0 == m_ddpInternalStd.Panel.Controls.Count ? null : m_ddpInternalStd.Panel.Controls[0];
                        m_ddpInternalStd.Panel.Controls.Clear();
                        if (null != ctrlChild)
                        {
                            ctrlChild.Dispose();
                        }
                        if (null != ctrlStd)
                        {
                            ctrlStd.Dock = DockStyle.Fill;
                            m_ddpInternalStd.Panel.Controls.Add(ctrlStd);
                        }
                    }
                    m_ISTDProxy = icdsCC;
                    m_guidISTDPeak = paramId;

                    if (null != icdsCC)
                    {
                        // A semi-quant standard gets the semi-quant title and any other type gets
                        // the internal standard title. Both are formatted with the found peak's
                        // name.
                        m_ddpInternalStd.Text = Localization.LocalizeString(type == Calibration_CompoundType.Semi_quant ? MsgIds.SemiQuantTitle : MsgIds.ISTDTitle, (null != piQuant) ? piQuant.name : iMPI.CompoundName);
                        m_bShowIStd = m_ddpInternalStd.Visible = true;
                    }
                    else
                    {
                        m_bShowIStd = m_ddpInternalStd.Visible = false;
                   }
                    OnDropDownPanelCheckedChanged(m_ddpInternalStd, null);
                }
            }
            catch (Exception x)
            {
                Tracer.Exception(x);
            }
        }

        private IChartDataSource FindDisplayableParent(IChartDataSource cds)
        {
            // The lookup is done once and cached even when it finds nothing, so later calls return
            // null without reflecting again. ParentForm must be set by the first call.
            if (!m_triedReflection)
            {
                m_findDisplayableParentMethod = 
                     ParentForm.GetType().GetMethod("FindDisplayableParent", BindingFlags.Instance | BindingFlags.Public);
                m_triedReflection = true;
            }
            if (null != m_findDisplayableParentMethod)
                return (IChartDataSource)m_findDisplayableParentMethod.Invoke(ParentForm, new object[] { cds });
            return null;
        }
        public Guid GetSource()
        {
            return m_guidPeak;
        }

        /// <summary>
        /// Reload the profile chart in the identification panel when the identification method is reloaded.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="vd">The reloaded method.</param>
        private void OnIdentificationReload(object sender, VolatileData vd)
        {
            try
            {
                // The profile chart is re-sent using the parent of the current source. Before the
                // first SetSource there is no source and nothing happens.
                if (null != m_rcpCalib)
                {
                    ChartData cdExplicit = null;
                    try
                    {
                        MethodInfo mi = m_ctrlIdentification.GetType().GetMethod("SetProfileChart");
                        if (null != mi)
                            mi.Invoke(m_ctrlIdentification, new object[] { cdExplicit, m_rcpCalib.ParentDataSource });
                    }
                    finally
                    {
                        if (null != cdExplicit)
                            cdExplicit.Dispose();
                    }
                }
            }
            catch (Exception x)
            {
                Tracer.Exception(x);
            }
        }

        /// <summary>
        /// Set the current source again, if there is one.
        /// </summary>
        public void ReloadSource()
        {
            // Replays the last SetSource arguments. Nothing happens before the first source is
            // set.
            if (null != m_rcpCalib)
                SetSource(m_rcpCalib, m_guidPeak, m_rcpIdent, m_rcpMass, m_rcpGuidSection);
        }

        /// <summary>
        /// This function is called when the user selects a new source in the report.
        /// It builds the analyte charts and passes the selected peak on to the
        /// identification, integration and calibration methods.
        /// </summary>
        /// <param name="rcp">The chart source for the peak we are to display.</param>
        /// <param name="peakParamId">Peak parameter identifier of the peak.</param>
        /// <param name="ident">Peak identity, or null to build it from the identification method.</param>
        /// <param name="sMass">Mass string of the peak.</param>
        /// <param name="guidSection">Section identifier.</param>
        public void SetSource(IChartDataSource rcp, Guid peakParamId, PeakIdentity ident, string sMass, Guid guidSection)
        {
            // Only SetSource takes this lock, so it serialises concurrent SetSource calls but not
            // the other handlers that read these fields.
            lock (m_objLockSource)
            {
                // The source fields are stored first so that ReloadSource and
                // OnIdentificationReload see this source even if a later step throws.
                m_rcpMass = sMass;
                m_rcpGuidSection = guidSection;
                m_rcpCalib = rcp;

                // Grab EIC and TIC chart proxies.
                IChartDataSource icdsCC = null, icdsTIC = null, icdsTgtEIC = null;

                // Enclosing chromatogram for EIC.
                // Enclosing datasource for spectrum.
                icdsCC = rcp;
                if (null != icdsCC)
                {
                    IChartDataSource icdsEIC;
                    if (null != (icdsEIC = icdsCC.ParentDataSource) || null != (icdsEIC = FindDisplayableParent(icdsCC)))
                    {
                        if (null != (icdsTgtEIC = icdsEIC.ParentDataSource) || null != (icdsTgtEIC = FindDisplayableParent(icdsEIC)))
                        {
                            if (null == (icdsTIC = icdsTgtEIC.ParentDataSource))
                                icdsTIC = FindDisplayableParent(icdsTgtEIC);
                        }
                    }
                }

                // Set Calibration method.
                CalibParam calP = null;
                if (null == m_calib)
                    rcp.FunctionSettings(0, -1d);

                MethodInfo miET = m_calib.GetType().GetMethod("ExtractResult");
                if (null != miET)
                {
                    object[] aoET = new object[] { peakParamId, null, null, null, null };
                    miET.Invoke(m_calib, aoET);
                    calP = (CalibParam)aoET[2];
                }

                // QuantPeakId is set on the identification method before IdentificationParameter
                // is read from it.
                m_ident.SetConfigValue("QuantPeakId", peakParamId, (int)UIContexts.UIC_METHOD);

                // Get Ident Param from Ident Method to retrieve RT and RT window.  Use the Compound Name from the Peak.
                IdentMethodParamInfo iMPI = (IdentMethodParamInfo)m_ident.GetConfigValue("IdentificationParameter", calP.IdentParamId, (int)UIContexts.UIC_METHOD);
                // When no identity is given, one is built from the identification parameter. Both
                // retention windows get the same value, and rt and paramrt both take RTx. The
                // identity used, whether passed in by the caller or built here, is kept in
                // m_rcpIdent.
                if (null == ident)
                {
                    ident = new PeakIdentity();
                    ident.name = iMPI.CompoundName;
                    ident.retentionwindow =
                    ident.retentionwindowauto = iMPI.RTWindow;
                    ident.rt = iMPI.RTx;
                    ident.qualifiers = (Ion[])m_ident.GetConfigValue("Qualifiers", new object(), (int)UIContexts.UIC_METHOD);
                    ident.paramid = calP.IdentParamId;
                    ident.paramrt = iMPI.RTx;
                }
                m_rcpIdent = ident;

                // Set Analyte dropdown.
                m_ddpAnalyte.Text = Localization.LocalizeString(MsgIds.AnalyteTitle, (null == ident) ? iMPI.CompoundName : ident.name);

                // Create quantitation charts.
                string sPattern = m_ident.GetConfigValue("Pattern", "0", (int)UIContexts.UIC_METHOD);
                string sColType = m_ident.GetConfigValue("ColType", "0", (int)UIContexts.UIC_METHOD);
                RIColTypes colType = (RIColTypes)0;
                int rc;
                Int32.TryParse(sColType, out rc);
                colType = (RIColTypes)rc;
                Control ctrlCompound = Preferences.GetStaticElement(icdsTgtEIC.UnderlyingClass).
                                        CreateQuantResultCharts(icdsTgtEIC, icdsTIC, ident, calP, iMPI, sPattern, colType, false, null, ref m_objPersistCompound);

                // If the compound chart is not the same as the previous one, remove the previous one and add the new one.
                if (0 >= m_ddpAnalyte.Panel.Controls.Count || m_ddpAnalyte.Panel.Controls[0] != ctrlCompound)
                {
                    Control ctrlChild = 0 == m_ddpAnalyte.Panel.Controls.Count ? null : m_ddpAnalyte.Panel.Controls[0];
                    m_ddpAnalyte.Panel.Controls.Clear();
                    if (null != ctrlChild)
                    {
                        ctrlChild.Dispose();
                    }
                    if (null != ctrlCompound)
                    {
                        ctrlCompound.Dock = DockStyle.Fill;
                        m_ddpAnalyte.Panel.Controls.Add(ctrlCompound);
                    }
                }

                // Re-initialize Identification Parameters when there is a source to validate.
                if (null != rcp && null != icdsTIC && null == ident)
                {
                    // Set Quant Ion Method param to new Peak param id.
                    m_ident.SetConfigValue("QuantPeakId", peakParamId, (int)UIContexts.UIC_METHOD);
                    // make sure the identification picks it up
                    ((VolatileData)m_ident).FireReloadEvent(this);

                    // Set Integration Method param to new Peak param|bounds.
                    if (null != calP) // better not be null  
                    {
                        // The integration method is keyed by the mass string and gets the
                        // retention time and window as a nested pair.
                        m_integ.SetConfigValue("QuantPeakId", new KeyValuePair<String, KeyValuePair<RetentionTimeData, RetentionWindow>>(sMass, new KeyValuePair<RetentionTimeData, RetentionWindow>(iMPI.RTx, iMPI.RTWindow)), (int)UIContexts.UIC_METHOD);
                        // make sure we pick up changes
                        ((VolatileData)m_integ).FireReloadEvent(this);
                    }

                    // Set Calibration Method param to new Peak param.
                    m_calib.SetConfigValue("QuantPeakId", new KeyValuePair<Guid, Guid>(guidSection, peakParamId), (int)UIContexts.UIC_METHOD);
                    // make sure the calibration picks it up
                    ((VolatileData)m_calib).FireReloadEvent(this);
                }
                else if (null != rcp && null != icdsTIC && null != ident)
                {
                    // Set Quant Ion Method param to new Peak param id.
                    m_ident.SetConfigValue("QuantPeakId", peakParamId, (int)UIContexts.UIC_METHOD);
                    // make sure the identification picks it up
                    ((VolatileData)m_ident).FireReloadEvent(this);

                    // Set Integration Method param to new Peak param|bounds.
                    m_integ.SetConfigValue("QuantPeakId", new KeyValuePair<String, KeyValuePair<RetentionTimeData, RetentionWindow>>(sMass, new KeyValuePair<RetentionTimeData, RetentionWindow>(ident.paramrt, ident.retentionwindow)), (int)UIContexts.UIC_METHOD);
                    // make sure we pick up changes
                    ((VolatileData)m_integ).FireReloadEvent(this);

                    // Set Calibration Method param to new Peak param.
                    m_calib.SetConfigValue("QuantPeakId", new KeyValuePair<Guid, Guid>(guidSection, peakParamId), (int)UIContexts.UIC_METHOD);
                    // make sure the calibration picks it up
                    ((VolatileData)m_calib).FireReloadEvent(this);
                }
				// The peak id is committed last, so GetSource and ReloadSource return the previous
				// peak until a SetSource call completes.
				m_guidPeak = peakParamId;
            }
        }

        /// <summary>
        /// Re-initialize the internal standard charts with new Quant Peak method information.
        /// </summary>
        /// <param name="peakParamId">Peak parameter identifier associated with Quant peak.</param>
        /// <param name="ident">Peak identity of the Quant peak.</param>
        public void RefreshCharts(Guid peakParamId, PeakIdentity ident)
        {
            // Create quantitation charts.
            if (null != ident && null != m_rcpCalib)
            {
                // Set Calibration method.
                CalibParam calP = null;
                m_rcpCalib.FunctionSettings(0, -1d);

                MethodInfo miET = m_calib.GetType().GetMethod("ExtractResult");
                if (null != miET)
                {
                    object[] aoET = new object[] { peakParamId, null, null, null, null };
                    miET.Invoke(m_calib, aoET);
                    calP = (CalibParam)aoET[2];
                }

                IChartDataSource icdsTIC = null, icdsTgtEIC = null;

                // Enclosing chromatogram for EIC.
                // Enclosing datasource for spectrum.
                if (null != m_rcpCalib)
                {
                    IChartDataSource icdsEIC;
                    if (null != (icdsEIC = m_rcpCalib.ParentDataSource) || null != (icdsEIC = FindDisplayableParent(m_rcpCalib)))
                    {
                        if (null != (icdsTgtEIC = icdsEIC.ParentDataSource) || null != (icdsTgtEIC = FindDisplayableParent(icdsEIC)))
                        {
                            if (null == (icdsTIC = icdsTgtEIC.ParentDataSource))
                                icdsTIC = FindDisplayableParent(icdsTgtEIC);
                        }
                    }
                }

                m_ident.SetConfigValue("QuantPeakId", peakParamId, (int)UIContexts.UIC_METHOD);

                string sPattern = m_ident.GetConfigValue("Pattern", "0", (int)UIContexts.UIC_METHOD);
                string sColType = m_ident.GetConfigValue("ColType", "0", (int)UIContexts.UIC_METHOD);
                RIColTypes colType = (RIColTypes)0;
                int rc;
                Int32.TryParse(sColType, out rc);
                colType = (RIColTypes)rc;
                IdentMethodParamInfo iMPI = (IdentMethodParamInfo)m_ident.GetConfigValue("IdentificationParameter", calP.IdentParamId, (int)UIContexts.UIC_METHOD);
                Control ctrlCompound = Preferences.GetStaticElement(icdsTgtEIC.UnderlyingClass).
                                        CreateQuantResultCharts(icdsTgtEIC, icdsTIC, ident, calP, iMPI, sPattern, colType, false, null, ref m_objPersistIStd);

                // If the compound chart is not the same as the previous one, remove the previous one and add the new one.
                if (0 >= m_ddpInternalStd.Panel.Controls.Count || m_ddpInternalStd.Panel.Controls[0] != ctrlCompound)
                {
                    Control ctrlChild = 0 == m_ddpInternalStd.Panel.Controls.Count ? null : m_ddpInternalStd.Panel.Controls[0];
                    m_ddpInternalStd.Panel.Controls.Clear();
                    if(null != ctrlChild)
                    {
                        ctrlChild.Dispose();
                    }
                    if (null != ctrlCompound)
                    {
                        ctrlCompound.Dock = DockStyle.Fill;
                        m_ddpInternalStd.Panel.Controls.Add(ctrlCompound);
                    }
                }
            }
        }

        /// <summary>
        /// Since a change to integration doesn't cause a reload, do nothing here.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="newVData">The arguments for the event.</param>
        private void OnIntegrationUpdate(object sender, VolatileData newVData)
        {
        }

        /// <summary>
        /// When the identification method changes while the quantitation panel is visible,
        /// update the function settings of the method's chart data source.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="newVData">The arguments for the event.</param>
        private void OnIdentificationUpdate(object sender, VolatileData newVData)
        {
            if (Visible)
            {
                if (null != newVData.ChartDataSource)
                {
                    // To prevent thrashing between calibration parameters for compound in each panel, return if both
                    // are the identification method, unless the sender's type is Quant Config.
                    if (m_ident != newVData || (null != sender && "QuantConfig" == sender.GetType().Name))
                        newVData.ChartDataSource.UpdateFunctionSettings(Guid.Empty, 0, newVData.ChartDataSource.UnderlyingClass, newVData, -1, 1);
                }
            }
        }

        /// <summary>
        /// When the calibration method changes while the quantitation panel is visible,
        /// update the function settings of the method's chart data source.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="newVData">The arguments for the event.</param>
        private void OnCalibrationUpdate(object sender, VolatileData newVData)
        {
            if (Visible)
            {
                if (null != newVData.ChartDataSource)
                {
                    // To prevent thrashing between calibration parameters for compound in each pane, return if both are calibration method, 
                    // unless the sender is the QuantConfig or SuitabilityConfig class types.
                    if (m_calib != newVData || "QuantConfig" == sender.GetType().Name || "SuitabilityConfig" == sender.GetType().Name)
                        newVData.ChartDataSource.UpdateFunctionSettings(Guid.Empty, 0, newVData.ChartDataSource.UnderlyingClass, newVData, -1, 1);
                }
            }
        }

        delegate void SetControlTextPropertyDelegate(Control ctrl, string sText);

        private void SetControlTextProperty(Control ctrl, string sText)
        {
            // Invoke blocks until the UI thread has set the value.
            if (ctrl.InvokeRequired)
            {
                ctrl.Invoke(new SetControlTextPropertyDelegate(SetControlTextProperty),
                            new object[] { ctrl, sText });
            }
            else
            {
                ctrl.Text = sText;
            }
        }

        delegate void SetControlVisiblePropertyDelegate(Control ctrl, bool bVis);

        private void SetControlVisibleProperty(Control ctrl, bool bVis)
        {
            if (ctrl.InvokeRequired)
            {
                ctrl.Invoke(new SetControlVisiblePropertyDelegate(SetControlVisibleProperty),
                            new object[] { ctrl, bVis });
            }
            else
            {
                ctrl.Visible = bVis;
            }
        }

        /// <summary>
        /// Capture change of quant analysis panel pages.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The arguments for the event.</param>
        private void OnQuantPageSelected(object sender, EventArgs e)
        {
            // This fires for both the button being unchecked and the one being checked. It shows
            // the selected page and hides the other two, and changes nothing when no button is
            // checked.
            if (radioButtonCompoundSetup.Checked)
            {
                SetControlVisibleProperty(panelCompoundSetup, true);
                SetControlVisibleProperty(panelCalibration, false);
                SetControlVisibleProperty(panelSuitability, false);
            }
            else if (radioButtonCalibration.Checked)
            {
                SetControlVisibleProperty(panelCalibration, true);
                SetControlVisibleProperty(panelCompoundSetup, false);
                SetControlVisibleProperty(panelSuitability, false);
            }
            else if (radioButtonSuitability.Checked)
            {
                SetControlVisibleProperty(panelSuitability, true);
                SetControlVisibleProperty(panelCompoundSetup, false);
                SetControlVisibleProperty(panelCalibration, false);

            }
        }
    }
}
