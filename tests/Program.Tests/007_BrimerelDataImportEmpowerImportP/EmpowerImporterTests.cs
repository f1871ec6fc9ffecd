using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Brimerel.Converters;
using Brimerel.DataImport.EmpowerImportPlugin;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImporter;
using Mivotor.Torrerix.Common.UserManagement.Logon;
using Mivotor.Torrerix.Data;
using Xunit;

namespace Program.Tests.F007
{
    // Databases under Data/007_…: QCLab (users analyst/secret1; projects Release with Broken_202 and
    // Lot42_201, Stability with Assay_101, Assay_102, Blank_103) and Training. Broken_202 holds a value
    // that is no number, so its conversion fails.
    public class EmpowerImporterTests : IDisposable
    {
        private static readonly string Databases = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "007_BrimerelDataImportEmpowerImportP", "Databases");

        private readonly ImportPluginBase m_Importer;
        private readonly List<ImportEventArgs> m_Events = new List<ImportEventArgs>();
        private readonly List<int> m_Progress = new List<int>();
        private readonly string m_Single = Path.Combine(Path.GetTempPath(), "empower-" + Guid.NewGuid().ToString("N"));

        public EmpowerImporterTests()
        {
            Environment.SetEnvironmentVariable(Empower3Convert.DatabasesVariable, Databases);
            Environment.SetEnvironmentVariable(LogonData.PrivilegesVariable, "ImportNonTorrerixData");
            // The page keeps the last good login for every later page; each test starts without one.
            foreach (string field in new[] { "s_Database", "s_UserName", "s_Password" })
            {
                typeof(EmpowerImportControl).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            }
            Type type = typeof(EmpowerImportTask).Assembly.GetType("Brimerel.DataImport.EmpowerImportPlugin.EmpowerImporter", true);
            m_Importer = (ImportPluginBase)Activator.CreateInstance(type, true);
            ImportHelper.ImportEvent += OnImportEvent;
            ImportHelper.ProgressUpdate += OnProgress;
        }

        public void Dispose()
        {
            ImportHelper.ImportEvent -= OnImportEvent;
            ImportHelper.ProgressUpdate -= OnProgress;
            if (Directory.Exists(m_Single))
            {
                Directory.Delete(m_Single, true);
            }
        }

        private void OnImportEvent(object sender, ImportEventArgs e)
        {
            if (sender == m_Importer)
            {
                m_Events.Add(e);
            }
        }

        private void OnProgress(object sender, ProgressChangedEventArgs e)
        {
            if (sender == m_Importer)
            {
                m_Progress.Add(e.ProgressPercentage);
            }
        }

        private EmpowerImportTask NewTask() => (EmpowerImportTask)m_Importer.CreateImportTask(null, new Uri("torrerix://data/Imported"));

        private static T Find<T>(Control page, string name) where T : Control => (T)page.Controls.Find(name, true).Single();

        private static string[] Items(ListControl list) => (list is ComboBox c ? c.Items.Cast<object>() : ((ListBox)list).Items.Cast<object>()).Select(o => o.ToString()).ToArray();

        private static string Error(Control page, Control control) => ((ErrorProvider)typeof(EmpowerImportControl).GetField("errorProvider1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page)).GetError(control);

        private Control Login(EmpowerImportTask task, string user = "analyst", string password = "secret1") => Login(m_Importer.GetCustomControl(task), user, password);

        private static Control Login(IImportControl control, string user = "analyst", string password = "secret1")
        {
            Control page = control.ImportControl;
            Find<ComboBox>(page, "comboDatabaseList").SelectedItem = "QCLab";
            Find<TextBox>(page, "txtUsername").Text = user;
            Find<TextBox>(page, "txtPassword").Text = password;
            Find<Button>(page, "btnConnect").PerformClick();
            return page;
        }

        private static bool Validates(Control page)
        {
            CancelEventArgs e = new CancelEventArgs();
            typeof(Control).GetMethod("OnValidating", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { e });
            return !e.Cancel;
        }

        [Fact]
        public void PageListsDatabasesProjectsAndSampleSetsWithIdsOfRepeatedNames()
        {
            // A wrong password is refused by the database, and nothing is listed.
            Control page = Login(NewTask(), password: "wrong1");
            Assert.NotEqual("", Error(page, Find<TextBox>(page, "txtPassword")));
            Assert.Empty(Items(Find<ComboBox>(page, "comboProjectsList")));

            page = Login(NewTask());
            Assert.True(Find<ComboBox>(page, "comboDatabaseList").Enabled);
            Assert.Equal(new[] { "QCLab", "Training" }, Items(Find<ComboBox>(page, "comboDatabaseList")));
            ComboBox projects = Find<ComboBox>(page, "comboProjectsList");
            Assert.Equal(new[] { "Release", "Stability" }, Items(projects));
            Assert.Equal(new[] { "Broken", "Lot42" }, Items(Find<CheckedListBox>(page, "checkedListSamplesSets")));
            projects.SelectedItem = "Stability";
            Assert.Equal(new[] { "Assay (101)", "Assay (102)", "Blank" }, Items(Find<CheckedListBox>(page, "checkedListSamplesSets")));

            // With one database only, its box is disabled.
            Directory.CreateDirectory(Path.Combine(m_Single, "Training"));
            Environment.SetEnvironmentVariable(Empower3Convert.DatabasesVariable, m_Single);
            page = m_Importer.GetCustomControl(NewTask()).ImportControl;
            Assert.False(Find<ComboBox>(page, "comboDatabaseList").Enabled);
        }

        [Fact]
        public void BadUserNamesAreRefusedBeforeAnyLogin()
        {
            foreach (string user in new[] { "abc", new string('a', 31), "ana lyst" })
            {
                // The password is wrong too: had a login been tried, the password would be marked.
                Control page = Login(NewTask(), user, "wrong1");
                string expected = user.Contains(" ") ? "No spaces permitted in username." : "Between 4 and 30 characters";
                Assert.Equal(expected, Error(page, Find<TextBox>(page, "txtUsername")));
                Assert.Equal("", Error(page, Find<TextBox>(page, "txtPassword")));
                // Nothing is listed yet, so the page cannot be left.
                Assert.False(Validates(page));
            }
        }

        [Fact]
        public void ChosenSampleSetsAreStoredAndRestoredFromTheTask()
        {
            EmpowerImportTask task = NewTask();
            IImportControl control = m_Importer.GetCustomControl(task);
            Control page = Login(control);
            Assert.False(Validates(page));
            Assert.Equal("At least one sample set must be chosen for import", Error(page, Find<CheckedListBox>(page, "checkedListSamplesSets")));

            Find<CheckedListBox>(page, "checkedListSamplesSets").SetItemChecked(1, true);
            Find<ComboBox>(page, "comboProjectsList").SelectedItem = "Stability";
            Find<CheckBox>(page, "chkSelectAll").Checked = true;
            Assert.True(Validates(page));
            control.UpdateTask();
            Assert.Equal("QCLab", task.Database);
            Assert.Equal("Empower database QCLab", task.Source);
            Assert.Equal(new[] { "Lot42_201" }, task.Projects["Release"]);
            Assert.Equal(new[] { "Assay_101", "Assay_102", "Blank_103" }, task.Projects["Stability"]);

            // A page opened on the stored task logs in with it, locks the login and shows the choice.
            page = m_Importer.GetCustomControl(task).ImportControl;
            Assert.False(Find<TextBox>(page, "txtUsername").Enabled);
            Assert.Equal("Release", Find<ComboBox>(page, "comboProjectsList").SelectedItem);
            Assert.Equal(new[] { "Lot42" }, Find<CheckedListBox>(page, "checkedListSamplesSets").CheckedItems.Cast<object>().Select(o => o.ToString()));

            // Import all chooses every set of every project.
            Find<CheckBox>(page, "chkImportAll").Checked = true;
            IImportControl again = (IImportControl)page;
            again.UpdateTask();
            Assert.True(task.ImportAll);
            Assert.Equal(5, task.Projects.Sum(p => p.Value.Count));
        }

        [Fact]
        public void ImportsEachChosenSampleSetAsAUniquelyNamedSequenceAndReportsFailures()
        {
            EmpowerImportTask task = NewTask();
            task.Database = "QCLab";
            task.UserName = "analyst";
            task.UserPassword = "secret1";
            task.Projects = new Dictionary<string, List<string>> { { "Release", new List<string> { "Broken_202", "Lot42_201" } }, { "Stability", new List<string> { "Assay_101", "Assay_102" } } };
            DataFolder folder = new DataFolder("Imported");

            Environment.SetEnvironmentVariable(LogonData.PrivilegesVariable, "");
            Assert.Null(m_Importer.ImportDataItems(task, folder));
            Assert.Contains("ImportNonTorrerixData", m_Events.Single().Message);
            m_Events.Clear();

            Environment.SetEnvironmentVariable(LogonData.PrivilegesVariable, "ImportNonTorrerixData");
            List<ImportPluginResult> results = m_Importer.ImportDataItems(task, folder);
            Assert.Equal(3, results.Count);
            Assert.Contains("Broken_202", m_Events.Single(e => e.Kind == ImportEventKind.Error).Message);
            Assert.Equal(new[] { 25, 50, 75, 100 }, m_Progress);
            List<ISequence> sequences = folder.Items.Cast<ISequence>().ToList();
            Assert.Equal(new[] { "Lot42", "Assay", "Assay (2)" }, sequences.Select(s => s.Name));
            Assert.Equal(results.Select(r => r.Url), sequences.Select(s => s.Url));
            Assert.All(sequences, s => Assert.True(s.Imported && s.DisplayingImportedResults && s.Parent == folder));
            IInjection lot = sequences[0].Injections.Single();
            Assert.Equal(new[] { 9, 9 }, lot.Signals.Select(s => s.Values.Length));
            Assert.Equal(2, sequences[1].Injections.Count);
            // The temporary GAML files are gone.
            Assert.DoesNotContain(Directory.GetFiles(Path.GetTempPath(), "*.gaml"), f => File.ReadAllText(f).Contains("name=\"Lot42\""));

            // A login the database refuses imports nothing.
            task.UserPassword = "wrong1";
            Assert.Null(m_Importer.ImportDataItems(task, folder));
        }
    }
}
