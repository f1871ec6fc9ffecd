/*
 * Lets the user log in to an Empower database through Empower3Convert, browse its projects and
 * their sample sets, and pick sample sets to import (or all of them), then writes those choices
 * into an EmpowerImportTask. The task constructor fills the database list, restores credentials
 * from the task or from the last successful login, and tries to log in at once. After a login,
 * EmpowerProjectList holds every project with its SampleSet objects. The project combo fills the
 * checked list from that model, and ticking items writes back to SampleSet.Selected. UpdateTask
 * copies the connection and the selections into the task, and Validating blocks leaving the
 * control until it is connected with at least one sample set selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.Help;
using Syncfusion.Windows.Forms.Tools;
using Brimerel.DataImport.EmpowerImportPlugin.Properties;
using Brimerel.DataImport.Utilities;
using Brimerel.Converters;

namespace Brimerel.DataImport.EmpowerImportPlugin
{
    public class EmpowerImportControl : UserControl, IImportControl
    {
        /// <summary>
        /// Maps each project name to its sample sets; this is the selection model the list controls
        /// read from and write to.
        /// </summary>
        private class EmpowerProjectList : Dictionary<string, SampleSetList>
        {
            /// <summary>
            /// A project whose sample-set query throws, including an id without '_' rejected by
            /// SampleSet, is skipped silently, so Count can be lower than the number of project
            /// names.
            /// </summary>
            public EmpowerProjectList(Empower3Convert empower3)
            {
                foreach (string projectName in empower3.GetProjectNames())
                {
                    try
                    {
                        Add(projectName, new SampleSetList(empower3.GetSampleSetNames(projectName)));
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            /// <summary>
            /// Each sample set of a listed project becomes selected only if its Id is in that
            /// project's saved list. Projects not in this model are ignored, and projects missing
            /// from the task keep their current flags. Null input does nothing.
            /// </summary>
            internal void PopulateFromTask(Dictionary<string, List<string>> importTaskProjects)
            {
                if (importTaskProjects != null)
                {
                    foreach (var project in importTaskProjects)
                    {
                        if (ContainsKey(project.Key))
                        {
                            foreach (var sampleSet in this[project.Key])
                            {
                                sampleSet.Selected = project.Value.Contains(sampleSet.Id);
                            }
                        }
                    }
                }
            }

            internal void SelectAll(bool set)
            {
                foreach (var sampleSetList in Values)
                {
                    sampleSetList.SelectAll(set);
                }
            }

            /// <summary>
            /// Every project key is included, even when nothing in it is selected. Example: P1 with
            /// a_1 selected and b_2 not gives {"P1": ["a_1"]}.
            /// </summary>
            internal Dictionary<string, List<string>> GetProjectsList()
            {
                return this.ToDictionary(project => project.Key, project => project.Value.Where(sampleSet => sampleSet.Selected).Select(sampleSet => sampleSet.Id).ToList());
            }

            /// <summary>
            /// Total across all projects; the Validating handler uses it to require at least one
            /// selection.
            /// </summary>
            internal int SelectedCount
            {
                get{ return Values.Sum(project => project.SelectedCount); }
            }
        }

        private class SampleSetList : List<SampleSet>
        {
            internal SampleSetList(IEnumerable<string> sampleSets)
            {
                AddRange(sampleSets);
            }

            private void AddRange(IEnumerable<string> empSampSetIds)
            {
                foreach (var empSampSetId in empSampSetIds)
                {
                    Add(empSampSetId);
                }
            }

            /// <summary>
            /// If the new id's trimmed name matches existing entries, the new entry and all
            /// matching earlier entries switch to a name that includes the id suffix. Example:
            /// adding "Run_12" then "Run_15" gives two entries with trimmed name "Run", so both are
            /// renamed with "12" and "15".
            /// </summary>
            private void Add(string empSampleSetId)
            {
                var newSampleSet = new SampleSet(empSampleSetId);
                var duplicateList = new List<SampleSet> { newSampleSet };
                duplicateList.AddRange(this.Where(project => project.TrimmedName.Equals(newSampleSet.TrimmedName)));
                if (duplicateList.Count > 1)
                {
                    foreach (var duplicate in duplicateList)
                    {
                        duplicate.SetNameWithId();
                    }
                }
                base.Add(newSampleSet);
            }

            internal void SelectAll(bool set)
            {
                foreach (var sampleSet in this)
                {
                    sampleSet.Selected = set;
                }
            }

            internal int SelectedCount
            {
                get { return this.Count(sampleSet => sampleSet.Selected); }
            }
        }

        /// <summary>
        /// Id is the raw name from the database. TrimmedName is Id without its last '_' and what
        /// follows it.
        /// </summary>
        private class SampleSet
        {
            internal string Id { get; private set; }
            internal string TrimmedName { get; private set; }
            private string DisplayName { get; set; }
            internal bool Selected { get; set; }

            internal SampleSet(string id)
            {
                Id = id;
                // The id must contain '_'. Otherwise LastIndexOf returns -1 and Substring throws
                // ArgumentOutOfRangeException.
                DisplayName = TrimmedName = id.Substring(0, id.LastIndexOf('_'));
            }

            internal void SetNameWithId()
            {
                // Takes the text after the last '_' as the suffix and combines it with TrimmedName
                // using the resource format string.
                DisplayName = string.Format(Resources.EmpowerSampleSetNameFormat, TrimmedName, Id.Substring(Id.LastIndexOf('_') + 1));
            }

            /// <summary>
            /// Returns DisplayName, which is the text list controls show for this object by
            /// default.
            /// </summary>
            public override string ToString()
            {
                return DisplayName;
            }
        }

        /// <summary>
        /// Shared by all instances: the database and credentials of the last login that produced at
        /// least one project. Set only in PopulateProjects, used as fallback defaults and copied
        /// into the task by UpdateTask.
        /// </summary>
        private static string s_Database;
        private static string s_UserName;
        private static string s_Password;
        /// <summary>
        /// Null until a login has populated projects.
        /// </summary>
        private EmpowerProjectList m_EmpowerProjectList;
        private string m_SelectedProject;
        private readonly EmpowerImportTask m_ImportTask;
        private IContainer components;
        private Button btnConnect;
        private TextBox txtPassword;
        private TextBox txtUsername;
        private Label label1;
        private Label lblUsername;
        private Label lblDatabase;
        private GroupBox groupBox1;
        private GroupBox grpImportSelection;
        private CheckBox chkSelectAll;
        private CheckedListBox checkedListSamplesSets;
        private Label lblSample;
        private ComboBoxAdv comboProjectsList;
        private Label lblProject;
        private ErrorProvider errorProvider1;
        private ComboBoxAdv comboDatabaseList;
        private CheckBox chkImportAll;
        private readonly Empower3Convert m_Empower3 = new Empower3Convert();

        public EmpowerImportControl()
        {
            InitializeComponent();
            m_Empower3.IdList = "<EMPOWER_TOOLKIT_ID>";
        }

        /// <summary>
        /// Order matters: fill the database list, select the task's database (or the last-used
        /// one), fill credentials, then auto-login. A successful login locks the login fields, and
        /// any exception shows the toolkit-not-installed error and disables Connect.
        /// </summary>
        public EmpowerImportControl(EmpowerImportTask task) : this()
        {
            try
            {
                string[] databases = m_Empower3.GetDatabaseNames();
                if (databases != null)
                {
                    foreach (string database in databases)
                    {
                        comboDatabaseList.Items.Add(database);
                    }
                    comboDatabaseList.SelectedIndex = 0;
                    if (comboDatabaseList.Items.Count == 1)
                    {
                        comboDatabaseList.Enabled = false;
                    }
                }
                m_ImportTask = task;
                // A value in the task wins over the last-used one. Matching is an exact,
                // case-sensitive string compare.
                string selectedDb = m_ImportTask.Database ?? s_Database;
                if (selectedDb != null)
                {
                    foreach (object db in comboDatabaseList.Items)
                    {
                        if (db.ToString().Equals(selectedDb))
                        {
                            comboDatabaseList.SelectedItem = db;
                            break;
                        }
                    }
                }
                txtUsername.Text = m_ImportTask.UserName ?? s_UserName;
                txtPassword.Text = m_ImportTask.UserPassword ?? s_Password;
                // The && means DoLogin runs only on valid fields. Passing true restores the task's
                // saved selections.
                if (ValidateLoginFields() && DoLogin())
                {
                    PopulateProjects(true);
                    txtPassword.Enabled = txtUsername.Enabled = comboDatabaseList.Enabled = btnConnect.Enabled = false;
                }
                // Clears errors an auto-login attempt may have set, so a new control opens without
                // error icons.
                errorProvider1.Clear();
                chkImportAll.Checked = m_ImportTask.ImportAll;
                // Shows the first project, in dictionary enumeration order, that has any selected
                // sample set. Setting SelectedItem fires OnProjectsSelectedIndexChanged, which
                // fills the checked list.
                if ((m_EmpowerProjectList != null) && (!m_ImportTask.ImportAll))
                {
                    string selectedProject = m_EmpowerProjectList.Where(project => project.Value.Any(sampleSet => sampleSet.Selected)).Select(project => project.Key).FirstOrDefault();
                    if (selectedProject != null)
                    {
                        foreach (object p in comboProjectsList.Items)
                        {
                            if (((string)p).Equals(selectedProject))
                            {
                                comboProjectsList.SelectedItem = p;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                errorProvider1.SetError(comboDatabaseList, Resources.EmpowerToolkitNotInstalled);
                btnConnect.Enabled = false;
            }
        }

        public Control ImportControl
        {
            get { return this; }
        }
        
        /// <summary>
        /// Uses the static last-successful connection values, not the current text box contents.
        /// GetProjectsList is called on m_EmpowerProjectList, so a populated project list must
        /// already exist.
        /// </summary>
        public void UpdateTask()
        {
            m_ImportTask.Database = s_Database;
            m_ImportTask.UserName = s_UserName;
            m_ImportTask.UserPassword = s_Password;
            m_ImportTask.Name = Resources.EmpowerImport;
            m_ImportTask.ImportAll = chkImportAll.Checked;
            m_ImportTask.Projects = m_EmpowerProjectList.GetProjectsList();
            m_ImportTask.Source = String.Format(Resources.EmpowerDatabase, s_Database);
        }

        /// <summary>
        /// Passing false means no task selections are restored, so every sample set starts
        /// unselected.
        /// </summary>
        private void OnBtnConnectClick(object sender, EventArgs e)
        {
            errorProvider1.Clear();
            if (ValidateLoginFields() && DoLogin())
            {
                PopulateProjects(false);
            }
        }

        /// <summary>
        /// Username must be 4–30 characters with no spaces, and password 4–30 characters. The first
        /// failing rule sets its error and returns false; for example, username "ab" fails the
        /// length rule.
        /// </summary>
        private bool ValidateLoginFields()
        {
            errorProvider1.Clear();
            if (txtUsername.Text.Length < 4 || txtUsername.Text.Length > 30)
            {
                errorProvider1.SetError(txtUsername, Resources.EmpowerImporter_Between4_30chars);
                return false;
            }
            if (txtUsername.Text.IndexOf(' ') != -1)
            {
                errorProvider1.SetError(txtUsername, Resources.EmpowerImporter_UsernameNoSpaces);
                return false;
            }
            if (txtPassword.Text.Length < 4 || txtPassword.Text.Length > 30)
            {
                errorProvider1.SetError(txtPassword, Resources.EmpowerImporter_Between4_30chars);
                return false;
            }
            return true;
        }

        /// <summary>
        /// On failure the exception message is shown on the password box, and the selection group
        /// is reset so projects from an earlier login don't remain.
        /// </summary>
        private bool DoLogin()
        {
            try
            {
                m_Empower3.Login(comboDatabaseList.Text, txtUsername.Text, txtPassword.Text);
                return true;
            }
            catch (Exception ex)
            {
                ResetSelectionGroup(true);
                errorProvider1.SetError(txtPassword, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// PopulateFromTask runs before the combo is filled, so the first project shown already has
        /// its restored checks. Adding the keys and setting SelectedIndex to 0 fires
        /// OnProjectsSelectedIndexChanged, which fills the sample-set list.
        /// </summary>
        private void PopulateProjects(bool importTask)
        {
            try
            {
                ResetSelectionGroup(true);
                m_EmpowerProjectList = new EmpowerProjectList(m_Empower3);
                if (importTask)
                {
                    m_EmpowerProjectList.PopulateFromTask(m_ImportTask.Projects);
                }
                if (m_EmpowerProjectList.Count > 0)
                {
                    chkImportAll.Enabled = true;
                    grpImportSelection.Enabled = true;
                    s_Database = comboDatabaseList.Text;
                    s_UserName = txtUsername.Text;
                    s_Password = txtPassword.Text;
                    comboProjectsList.Items.AddRange(m_EmpowerProjectList.Keys.ToArray());
                    comboProjectsList.SelectedIndex = 0;
                }
                else
                {
                    errorProvider1.SetError(comboProjectsList, Resources.EmpowerImporter_NoProjects);
                }
            }
            catch (Exception ex)
            {
                ResetSelectionGroup(true);
                errorProvider1.SetError(btnConnect, ex.Message);
            }
        }

        /// <summary>
        /// False is used when Import All is being checked, so that checkbox stays enabled.
        /// </summary>
        private void ResetSelectionGroup(bool includeSelectAll)
        {
            if (includeSelectAll)
            {
                chkImportAll.Enabled = false;
            }
            grpImportSelection.Enabled = false;
            comboProjectsList.Items.Clear();
            checkedListSamplesSets.Items.Clear();
            chkSelectAll.Checked = false;
        }

        /// <summary>
        /// Each SetItemChecked raises ItemCheck, and ItemChecked writes the same Selected value
        /// back. Select-all ends up checked when every item is checked, including when the project
        /// has no sample sets (0 == 0).
        /// </summary>
        private void OnProjectsSelectedIndexChanged(object sender, EventArgs e)
        {
            errorProvider1.Clear();
            m_SelectedProject = (string)comboProjectsList.SelectedItem;
            checkedListSamplesSets.Items.Clear();
            checkedListSamplesSets.Items.AddRange(m_EmpowerProjectList[m_SelectedProject].ToArray());
            for (int i = 0; i < checkedListSamplesSets.Items.Count; i++)
            {
                checkedListSamplesSets.SetItemChecked(i, ((SampleSet)checkedListSamplesSets.Items[i]).Selected);
            }
            chkSelectAll.Checked = checkedListSamplesSets.Items.Count == checkedListSamplesSets.CheckedItems.Count;
        }

        /// <summary>
        /// Each SetItemChecked raises ItemChecked, which updates SampleSet.Selected. ItemChecked
        /// detaches this handler while it sets the checkbox, so the two handlers don't call each
        /// other.
        /// </summary>
        private void SelectAllCheckedChanged(object sender, EventArgs e)
        {
            errorProvider1.Clear();
            bool selected = chkSelectAll.Checked;
            for (int i = 0; i < checkedListSamplesSets.Items.Count; i++)
            {
                checkedListSamplesSets.SetItemChecked(i, selected);
            }
        }

        /// <summary>
        /// If not connected, leaving is cancelled and Connect is clicked to try a login with the
        /// current fields. Otherwise at least one sample set in any project must be selected; with
        /// Import All on, SelectAll has already selected every one.
        /// </summary>
        private void EmpowerImportControlValidating(object sender, CancelEventArgs e)
        {
            errorProvider1.Clear();
            if (!chkImportAll.Enabled && !grpImportSelection.Enabled)
            {
                e.Cancel = true;
                btnConnect.PerformClick();
            }
            else if (m_EmpowerProjectList.SelectedCount <= 0)
            {
                e.Cancel = true;
                errorProvider1.SetError(checkedListSamplesSets, Resources.EmpowerImporter_AtLeastOneSampleSet);
            }
        }

        /// <summary>
        /// Attached to both text boxes, so Enter in either one tries to connect.
        /// </summary>
        private void EmpowerImportControlKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                btnConnect.PerformClick();
            }
        }

        /// <summary>
        /// Checking marks every sample set selected and empties the project combo and list.
        /// Unchecking clears every selection, including earlier manual choices, refills the combo
        /// and shows the first project.
        /// </summary>
        private void ImportAllCheckedChanged(object sender, EventArgs e)
        {
            errorProvider1.Clear();
            comboProjectsList.Enabled = checkedListSamplesSets.Enabled = chkSelectAll.Enabled = !chkImportAll.Checked;
            // This fires SelectAllCheckedChanged on the list items that are still shown, before
            // ResetSelectionGroup clears them.
            chkSelectAll.Checked = chkImportAll.Checked;
            if (m_EmpowerProjectList != null)
            {
                m_EmpowerProjectList.SelectAll(chkImportAll.Checked);
            }
            if (chkImportAll.Checked)
            {
                ResetSelectionGroup(false);
            }
            else if (m_EmpowerProjectList != null)
            {
                grpImportSelection.Enabled = true;
                comboProjectsList.Items.AddRange(m_EmpowerProjectList.Keys.ToArray());
                comboProjectsList.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// ItemCheck fires before the item's state changes, so CheckedItems.Count is still the old
        /// count and is adjusted by the transition. Example: 3 items with 2 checked, and the third
        /// goes Unchecked to Checked, gives 3, so select-all becomes checked.
        /// </summary>
        private void ItemChecked(object sender, ItemCheckEventArgs e)
        {
            errorProvider1.Clear();
            ((SampleSet)checkedListSamplesSets.Items[e.Index]).Selected = (e.NewValue == CheckState.Checked);
            int selectedCount = checkedListSamplesSets.CheckedItems.Count;
            if ((e.CurrentValue == CheckState.Unchecked) && (e.NewValue == CheckState.Checked))
            {
                selectedCount++;
            }
            if ((e.CurrentValue == CheckState.Checked) && (e.NewValue == CheckState.Unchecked))
            {
                selectedCount--;
            }

            // Detached so that updating select-all doesn't re-check or uncheck every item. Without
            // this, unchecking one item of a fully checked list would uncheck them all.
            chkSelectAll.CheckedChanged -= SelectAllCheckedChanged;
            chkSelectAll.Checked = checkedListSamplesSets.Items.Count == selectedCount;
            chkSelectAll.CheckedChanged += SelectAllCheckedChanged;
        }

        private void OnFormHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Marks the request handled so it isn't passed on to parent controls.
            hlpevent.Handled = true;
            var help = new Mivotor.Torrerix.Help.HelpManager();
            help.DisplayTopicId(this, HelpTopicId.Plugin_Empower);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout from resources and wires the handlers: Connect click, Enter in both
        /// text boxes, item check, project change, select-all, import-all, help, and the control's
        /// Validating.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EmpowerImportControl));
            btnConnect = new Button();
            txtPassword = new TextBox();
            txtUsername = new TextBox();
            label1 = new Label();
            lblUsername = new Label();
            lblDatabase = new Label();
            groupBox1 = new GroupBox();
            comboDatabaseList = new ComboBoxAdv();
            grpImportSelection = new GroupBox();
            chkSelectAll = new CheckBox();
            checkedListSamplesSets = new CheckedListBox();
            lblSample = new Label();
            comboProjectsList = new ComboBoxAdv();
            lblProject = new Label();
            chkImportAll = new CheckBox();
            errorProvider1 = new ErrorProvider(components);
            groupBox1.SuspendLayout();
            ((ISupportInitialize)comboDatabaseList).BeginInit();
            grpImportSelection.SuspendLayout();
            ((ISupportInitialize)comboProjectsList).BeginInit();
            ((ISupportInitialize)errorProvider1).BeginInit();
            SuspendLayout();
            // 
            // btnConnect
            // 
            resources.ApplyResources(btnConnect, "btnConnect");
            btnConnect.Name = "btnConnect";
            btnConnect.UseVisualStyleBackColor = true;
            btnConnect.Click += OnBtnConnectClick;
            // 
            // txtPassword
            // 
            resources.ApplyResources(txtPassword, "txtPassword");
            txtPassword.Name = "txtPassword";
            txtPassword.UseSystemPasswordChar = true;
            txtPassword.KeyDown += EmpowerImportControlKeyDown;
            // 
            // txtUsername
            // 
            resources.ApplyResources(txtUsername, "txtUsername");
            txtUsername.Name = "txtUsername";
            txtUsername.KeyDown += EmpowerImportControlKeyDown;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // lblUsername
            // 
            resources.ApplyResources(lblUsername, "lblUsername");
            lblUsername.Name = "lblUsername";
            // 
            // lblDatabase
            // 
            resources.ApplyResources(lblDatabase, "lblDatabase");
            lblDatabase.Name = "lblDatabase";
            // 
            // groupBox1
            // 
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(comboDatabaseList);
            groupBox1.Controls.Add(lblDatabase);
            groupBox1.Controls.Add(lblUsername);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(btnConnect);
            groupBox1.Controls.Add(txtPassword);
            groupBox1.Controls.Add(txtUsername);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // comboDatabaseList
            // 
            resources.ApplyResources(comboDatabaseList, "comboDatabaseList");
            comboDatabaseList.DropDownStyle = ComboBoxStyle.DropDownList;
            comboDatabaseList.Name = "comboDatabaseList";
            // 
            // grpImportSelection
            // 
            resources.ApplyResources(grpImportSelection, "grpImportSelection");
            grpImportSelection.Controls.Add(chkSelectAll);
            grpImportSelection.Controls.Add(checkedListSamplesSets);
            grpImportSelection.Controls.Add(lblSample);
            grpImportSelection.Controls.Add(comboProjectsList);
            grpImportSelection.Controls.Add(lblProject);
            grpImportSelection.Name = "grpImportSelection";
            grpImportSelection.TabStop = false;
            // 
            // chkSelectAll
            // 
            resources.ApplyResources(chkSelectAll, "chkSelectAll");
            chkSelectAll.Name = "chkSelectAll";
            chkSelectAll.UseVisualStyleBackColor = true;
            chkSelectAll.CheckedChanged += SelectAllCheckedChanged;
            // 
            // checkedListSamplesSets
            // 
            resources.ApplyResources(checkedListSamplesSets, "checkedListSamplesSets");
            checkedListSamplesSets.CheckOnClick = true;
            checkedListSamplesSets.DisplayMember = "DisplayName";
            checkedListSamplesSets.Name = "checkedListSamplesSets";
            checkedListSamplesSets.ItemCheck += ItemChecked;
            // 
            // lblSample
            // 
            resources.ApplyResources(lblSample, "lblSample");
            lblSample.Name = "lblSample";
            // 
            // comboProjectsList
            // 
            resources.ApplyResources(comboProjectsList, "comboProjectsList");
            comboProjectsList.DropDownStyle = ComboBoxStyle.DropDownList;
            comboProjectsList.Name = "comboProjectsList";
            comboProjectsList.SelectedIndexChanged += OnProjectsSelectedIndexChanged;
            // 
            // lblProject
            // 
            resources.ApplyResources(lblProject, "lblProject");
            lblProject.Name = "lblProject";
            // 
            // chkImportAll
            // 
            resources.ApplyResources(chkImportAll, "chkImportAll");
            chkImportAll.Name = "chkImportAll";
            chkImportAll.UseVisualStyleBackColor = true;
            chkImportAll.CheckedChanged += ImportAllCheckedChanged;
            // 
            // errorProvider1
            // 
            errorProvider1.ContainerControl = this;
            // 
            // EmpowerImportControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(chkImportAll);
            Controls.Add(grpImportSelection);
            Controls.Add(groupBox1);
            Name = "EmpowerImportControl";
            HelpRequested += OnFormHelpRequested;
            Validating += EmpowerImportControlValidating;
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((ISupportInitialize)comboDatabaseList).EndInit();
            grpImportSelection.ResumeLayout(false);
            grpImportSelection.PerformLayout();
            ((ISupportInitialize)comboProjectsList).EndInit();
            ((ISupportInitialize)errorProvider1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
