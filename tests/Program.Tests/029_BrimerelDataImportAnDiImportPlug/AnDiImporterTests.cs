using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimerel.DataImport.Utilities;
using Mivotor.Torrerix.Common.UserManagement.Logon;
using Mivotor.Torrerix.Data;
using Xunit;

namespace Program.Tests.F029
{
    // The ANDI files under Data/029_… are netCDF classic chromatograms: b_blank (unnamed, 09:40),
    // c_std1_uv and d_std1_fld (one injection "Standard 1" on two detectors, 10:00), a_sample1 (10:20),
    // e_sample2 (no inject time) and f_broken (cut short).
    public class AnDiImporterTests : IDisposable
    {
        private static readonly DateTime FileTime = new DateTime(2024, 3, 5, 8, 0, 0, DateTimeKind.Utc);

        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "andi-" + Guid.NewGuid().ToString("N"));

        private readonly List<ImportEventArgs> m_Events = new List<ImportEventArgs>();

        private readonly ImportPluginBase m_Importer;

        public AnDiImporterTests()
        {
            Directory.CreateDirectory(m_Dir);
            Environment.SetEnvironmentVariable(LogonData.PrivilegesVariable, "ImportNonTorrerixData");
            ImportHelper.ImportEvent += OnImportEvent;
            // The framework creates the internal plug-in class by reflection.
            Type type = System.Reflection.Assembly.Load("Brimerel.DataImport.AnDiImportPlugin").GetType("Brimerel.DataImport.AnDiImportPlugin.AnDiImporter", true);
            m_Importer = (ImportPluginBase)Activator.CreateInstance(type, true);
        }

        public void Dispose()
        {
            ImportHelper.ImportEvent -= OnImportEvent;
            Directory.Delete(m_Dir, true);
        }

        private void OnImportEvent(object sender, ImportEventArgs e) => m_Events.Add(e);

        private FileInfo Copy(string name, string folder = "run", string as_ = null)
        {
            string dir = Path.Combine(m_Dir, folder);
            Directory.CreateDirectory(dir);
            FileInfo file = new FileInfo(Path.Combine(dir, as_ ?? name));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "029_BrimerelDataImportAnDiImportPlug", name), file.FullName);
            file.LastWriteTimeUtc = FileTime;
            return file;
        }

        private ISequence Import(params FileInfo[] files)
        {
            return (ISequence)m_Importer.ImportFiles(files.Select(f => f.FullName).ToList(), new DataFolder("Imported"), out _);
        }

        [Fact]
        public void PreImportGroupsByFolderAndSortsByTimeThenPath()
        {
            FileInfo[] files = { Copy("a_sample1.cdf"), Copy("d_std1_fld.cdf", as_: "0_std1_fld.cdf"), Copy("c_std1_uv.cdf"),
                Copy("b_blank.cdf"), Copy("e_sample2.cdf"), Copy("a_sample1.cdf", "other") };

            var groups = m_Importer.PreImport(files).ToList();

            Assert.Equal(new[] { Path.Combine(m_Dir, "run"), Path.Combine(m_Dir, "other") }, groups.Select(g => g.Key));
            // e_sample2 has no inject time and sorts by its file time (08:00 UTC), before 08:40 UTC.
            Assert.Equal(new[] { "e_sample2.cdf", "b_blank.cdf", "0_std1_fld.cdf", "c_std1_uv.cdf", "a_sample1.cdf" }, groups[0].Value.Select(f => f.Name));
        }

        [Fact]
        public void FileDateAndSampleInfoComeFromTheAnDiFile()
        {
            Assert.Equal(new DateTime(2024, 3, 5, 9, 0, 0, DateTimeKind.Utc), m_Importer.GetDateTime(Copy("c_std1_uv.cdf")));
            Assert.Equal(FileTime, m_Importer.GetDateTime(Copy("e_sample2.cdf")));
            m_Importer.GetAdditionalInfo(Copy("c_std1_uv.cdf", as_: "x.cdf"), out string name, out string position, out string type);
            Assert.Equal(new[] { "Standard 1", "RA1", "Standard" }, new[] { name, position, type });
        }

        [Fact]
        public void GroupIsImportedAsOneSequence()
        {
            FileInfo noTime = Copy("e_sample2.cdf");
            noTime.LastWriteTimeUtc = FileTime.AddDays(1);
            ISequence sequence = Import(Copy("b_blank.cdf"), Copy("c_std1_uv.cdf"), Copy("d_std1_fld.cdf"), Copy("a_sample1.cdf"), noTime);

            Assert.True(sequence.Imported);
            Assert.Equal(new[] { "Injection 1", "Standard 1", "Sample 1", "Sample 2" }, sequence.Injections.Select(i => i.Name));
            IInjection standard = sequence.Injections[1];
            Assert.Equal((double)InjectionType.Standard, standard.Type.Value);
            Assert.Equal(new DateTimeOffset(2024, 3, 5, 10, 0, 0, TimeSpan.FromHours(1)), standard.InjectTime.Value);
            Assert.Equal(new[] { "UV 254 nm", "FLD Ex280 Em310" }, standard.Signals.Select(s => s.Name));
            ISignal uv = standard.Signals[0];
            Assert.Equal(600, uv.Values.Length);
            Assert.Equal(3.0, uv.Times[Array.IndexOf(uv.Values, uv.Values.Max())], 6);
            Assert.Equal(new[] { "UV 254 nm", "UV 254 nm", "FLD Ex280 Em310" }, standard.Peaks.Select(p => p.Channel));
            // The missing inject time is taken from its own file, with a warning naming the 4th injection.
            Assert.Equal(new DateTimeOffset(FileTime.AddDays(1)), sequence.Injections[3].InjectTime.Value);
            Assert.Contains(m_Events, e => e.Kind == Brimerel.DataImporter.ImportEventKind.Warning && e.Message.StartsWith("Injection 4 "));
            IProcessingMethod method = Assert.Single(sequence.ProcessingMethods);
            Assert.All(sequence.Injections, i => Assert.Same(method, i.ProcessingMethod));
            Assert.Equal(new[] { "Theophylline", "Caffeine", "Paracetamol" }, method.Components.Select(c => ((IPeakIdentification)c).Name.Value));

            // A second file with results for a channel the injection already has stays a separate injection.
            Assert.Equal(2, Import(Copy("c_std1_uv.cdf", "twice"), Copy("c_std1_uv.cdf", "twice", "copy.cdf")).Injections.Count);
        }

        [Fact]
        public void UnreadableFileIsReportedAndTheRestImported()
        {
            ISequence sequence = Import(Copy("f_broken.cdf"), Copy("a_sample1.cdf"));

            Assert.Equal("Sample 1", Assert.Single(sequence.Injections).Name);
            ImportEventArgs error = Assert.Single(m_Events);
            Assert.False(error.IsFatal);
            Assert.Contains("f_broken.cdf' could not be converted", error.Message);
        }

        [Fact]
        public void ImportStopsWithoutThePrivilege()
        {
            Environment.SetEnvironmentVariable(LogonData.PrivilegesVariable, "ViewData");

            Assert.Null(Import(Copy("a_sample1.cdf")));
            Assert.Equal(Brimerel.DataImport.Utilities.Properties.Resources.NoPrivilege_NonCMBX, Assert.Single(m_Events).Message);
        }
    }
}
