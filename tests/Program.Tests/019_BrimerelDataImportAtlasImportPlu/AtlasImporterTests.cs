using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimerel.DataImport.Utilities;
using Mivotor.Torrerix.Common.UserManagement.Logon;
using Mivotor.Torrerix.Data;
using Xunit;

namespace Program.Tests.F019
{
    // The workbooks under Data/019_… (this project's own workbook form): "plain" (two injections of the
    // method ASSAY with peaks, a calibration and history tables), "authorised" (the same, authorised and
    // with 150 mL injections) and "raw3d" (plus a PDA channel with spectra).
    public class AtlasImporterTests : IDisposable
    {
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "atlas-" + Guid.NewGuid().ToString("N"));

        private readonly List<ImportEventArgs> m_Events = new List<ImportEventArgs>();

        private readonly ImportPluginBase m_Importer;

        public AtlasImporterTests()
        {
            Environment.SetEnvironmentVariable(LogonData.PrivilegesVariable, "ImportNonTorrerixData");
            Environment.SetEnvironmentVariable("CM_AT_IMPORT", null);
            ImportHelper.ImportEvent += OnImportEvent;
            // The framework creates the internal plug-in class by reflection.
            Type type = System.Reflection.Assembly.Load("Brimerel.DataImport.AtlasImportPlugin").GetType("Brimerel.DataImport.AtlasImportPlugin.AtlasImporter", true);
            m_Importer = (ImportPluginBase)Activator.CreateInstance(type, true);
        }

        public void Dispose()
        {
            // Deletes the history files of the last import.
            m_Importer.PostImport(null);
            ImportHelper.ImportEvent -= OnImportEvent;
            Environment.SetEnvironmentVariable("CM_AT_IMPORT", null);
            if (Directory.Exists(m_Dir))
            {
                Directory.Delete(m_Dir, true);
            }
        }

        private void OnImportEvent(object sender, ImportEventArgs e) => m_Events.Add(e);

        private static string Workbook(string folder) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "019_BrimerelDataImportAtlasImportPlu", folder, "assay.wbk");

        private ISequence Import(string workbook, out bool requiresLock)
        {
            return (ISequence)m_Importer.ImportFiles(new[] { workbook }, new DataFolder("Imported"), out requiresLock);
        }

        /// <summary>The "plain" workbook copied with each file's text edited (null leaves the file out).</summary>
        private string CopyOfPlain(Func<string, string, string> edit)
        {
            Directory.CreateDirectory(m_Dir);
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(Workbook("plain"))))
            {
                string text = edit(Path.GetFileName(file), File.ReadAllText(file));
                if (text != null)
                {
                    File.WriteAllText(Path.Combine(m_Dir, Path.GetFileName(file)), text);
                }
            }
            return Path.Combine(m_Dir, "assay.wbk");
        }

        [Fact]
        public void ImportsWorkbookAsOneSequence()
        {
            ISequence sequence = Import(Workbook("plain"), out bool requiresLock);

            Assert.Equal(new[] { "Std 1 - Injection:1", "Sample A - Injection:1" }, sequence.Injections.Select(i => i.Name));
            IInjection sample = sequence.Injections[1];
            Assert.Equal("A2", sample.Position.Value);
            Assert.Equal((double)SampleType.Sample, sample.Type.Value);
            Assert.Equal(new DateTimeOffset(2024, 3, 5, 10, 10, 0, TimeSpan.Zero), sample.InjectTime.Value);
            Assert.Equal(10, sample.InjectVolume.Value.Value, 6);
            Assert.Equal(2, sample.DilutionFactor.Value);
            Assert.Equal("bob", sample.CustomFieldValues.GetByMappingName("operator").Value);
            Assert.Equal("first standard", sequence.Injections[0].CustomFieldValues.GetByMappingName("sup1").Value);

            IProcessingMethod method = Assert.Single(sequence.ProcessingMethods);
            Assert.Same(method, sample.ProcessingMethod);
            IComponent caffeine = Assert.Single(method.Components);
            Assert.Equal("Caffeine", caffeine.Name.Value);
            Assert.Equal(2.5, caffeine.Retention.Time.Value);
            Assert.Equal(0.2, caffeine.Window.Width.Value.Value, 6);
            Assert.Equal(CalibrationComputeMode.Simple, caffeine.CalibrationType.Mode);
            Assert.Equal("Lot 7", caffeine.CustomFieldValues.GetByMappingName("cup1").Value);
            Assert.Equal("Unidentified", Assert.Single(method.PeakGroups).Name.Value);
            Assert.Contains(method.SmartDetection.SmartDetectionSettings, s => s.ParameterName == SmartDetectionParameterName.InhibitIntegrationTime && s.RetentionTime.Value == 0.5 && s.ParameterValue.Value == 1);
            Assert.Contains(method.AtlasDetection.AtlasDetectionSettings, s => s.ParameterName == AtlasDetectionParameterName.Threshholdstart && s.ParameterValue.Value == 0.2);

            ISignal signal = Assert.Single(sample.Signals);
            Assert.Equal(31, signal.Values.Length);
            ImportedPeak peak = Assert.Single(sample.Peaks);
            Assert.Equal(new object[] { "Caffeine", "UV 254", 2.5, 96.1 }, new object[] { peak.Name, peak.Channel, peak.RetentionTime, peak.Area });
            Assert.Equal(new[] { "assay.wbk", "notes.txt", "AtlasChangeHistory.csv", "AtlasAuditHistory.csv" }, sequence.AssociatedFiles.Select(f => f.Name));
            Assert.StartsWith("Attached a file with the Change History from the workbook folder '" + Path.GetDirectoryName(Workbook("plain")) + "'.", sequence.AssociatedFiles.Single(f => f.Name == "AtlasChangeHistory.csv").Comment);
            Assert.False(requiresLock);
        }

        [Fact]
        public void SampleWithoutNameIsNamedByItsNumberAndAnIstdGroupWarns()
        {
            // Sample 2 loses its name and id; a peak group is marked as internal standard.
            string workbook = CopyOfPlain((name, text) => name == "assay.inj.ana" ? text.Replace("Sample A,S-A", ",")
                : name == "assay.calc.mth" ? text + "ASSAY,Impurities,,CM_GROUP,1,None,Own_Family,0,\n" : text);

            ISequence sequence = Import(workbook, out _);

            Assert.Equal("Sample 2 - Injection:1", sequence.Injections[1].Name);
            Assert.Contains(m_Events, e => e.Kind == Brimerel.DataImporter.ImportEventKind.Warning && e.Message.StartsWith("The peak group 'Impurities' is marked as internal standard", StringComparison.Ordinal));
        }

        [Fact]
        public void GroupKeepsItsCurveFitAndMinimumHeightIsNotScaled()
        {
            // A calibrated group with a quadratic fit, and a minimum height of 600 from 60 s on.
            string workbook = CopyOfPlain((name, text) => name == "assay.calc.mth" ? text + "ASSAY,Impurities,,CM_GROUP,0,Quadratic,Calibrated,0,\n"
                : name == "assay.vtie.mth" ? text + "ASSAY,1,60,EVENT_MIN_HT,EVENT_ON,600\n" : text);

            IProcessingMethod method = Assert.Single(Import(workbook, out _).ProcessingMethods);

            Assert.Equal(CurveFitType.Quadratic, ((IPeakIdentification)method.PeakGroups.Single(g => g.Name.Value == "Impurities")).CalibrationType.CurveFitType);
            Assert.Contains(method.SmartDetection.SmartDetectionSettings, s => s.ParameterName == SmartDetectionParameterName.MinHeight && s.RetentionTime.Value == 1 && s.ParameterValue.Value == 600);
        }

        [Fact]
        public void SnapshotsOfOneMethodAreAttachedUnderTheirSampleAndInjection()
        {
            string workbook = CopyOfPlain((name, text) => text);
            File.WriteAllText(Path.Combine(m_Dir, "ASSAY.cfsml"), "<cfsml>method ASSAY</cfsml>");
            File.WriteAllText(Path.Combine(m_Dir, "assay.instrmth.ana"), "method_id,snapshot_type,sam_no,sam_inj_no,cfsml_file\nASSAY,1,1,1,ASSAY.cfsml\nASSAY,1,2,1,ASSAY.cfsml\n");

            ISequence sequence = Import(workbook, out _);

            Assert.Equal(new[] { "ASSAY_Snapshot_Sample1_Injection1", "ASSAY_Snapshot_Sample2_Injection1" }, sequence.AssociatedFiles.Select(f => f.Name).Where(n => n.StartsWith("ASSAY_", StringComparison.Ordinal)));
            Assert.Equal("Instrument method from the workbook folder '" + m_Dir + "'.", sequence.AssociatedFiles.Single(f => f.Name == "ASSAY_Snapshot_Sample1_Injection1").Comment);
        }

        [Fact]
        public void ImportsSpectraOfThe3DChannel()
        {
            Injection injection = (Injection)Import(Workbook("raw3d"), out _).Injections[0];

            Assert.Equal("UV 254", Assert.Single(injection.Signals).Name);
            SpectralField field = Assert.Single(injection.SpectralFields);
            Assert.Equal("PDA", field.Metadata.Name);
            Assert.Equal(new[] { 140 / 60.0, 2.5, 160 / 60.0 }, field.Spectra.Select(sp => sp.Key.RetentionTime));
            Assert.Equal(new[] { 200.0, 225, 250, 275, 300 }, field.Spectra[1].Value.Select(p => p.X));
        }

        [Fact]
        public void RequestsLockWhenFirstAuthorisationIsGiven()
        {
            ISequence sequence = Import(Workbook("authorised"), out bool requiresLock);

            Assert.True(requiresLock);
            Assert.Contains("AtlasAuthorizationHistory.csv", sequence.AssociatedFiles.Select(f => f.Name));
            // 150 mL is more than the injection volume takes: every injection's volume goes to the custom field.
            IInjection injection = sequence.Injections[0];
            Assert.Null(injection.InjectVolume.Value);
            Assert.Equal(150000.0, ((Mivotor.Torrerix.Common.DataTypes.INumericValue)injection.CustomFieldValues.GetByMappingName("InjVolAtlas").Value).Value);
        }

        [Fact]
        public void HistoryFilesAreDeletedInPostImport()
        {
            ISequence sequence = Import(Workbook("authorised"), out _);
            string[] history = sequence.AssociatedFiles.Where(f => f.Name.EndsWith(".csv")).Select(f => f.Path).ToArray();

            Assert.Equal(3, history.Length);
            Assert.All(history, path => Assert.True(File.Exists(path)));
            Assert.StartsWith("Date,User Name,Computer,Change", File.ReadAllLines(history[0])[0]);
            // The changed field of the workbook's change history (sam_id) is written too.
            Assert.Contains("sam_id", File.ReadAllLines(history[0])[1]);
            m_Importer.PostImport(sequence.Url);
            Assert.All(history, path => Assert.False(File.Exists(path)));
        }

        [Fact]
        public void TraceEventsOnlyWithTheirOptionInCmAtImport()
        {
            foreach (string option in new[] { null, "16", "0x10" })
            {
                Environment.SetEnvironmentVariable("CM_AT_IMPORT", option);
                m_Events.Clear();
                Import(Workbook("plain"), out _);
                m_Importer.PostImport(null);
                Assert.Equal(option == "16", m_Events.Any(e => e.Message == "AtlasImporter.InitializeProgressUpdates"));
                Assert.Contains(m_Events, e => e.Message == "Reading workbook 'assay'.");
            }
        }

        [Fact]
        public void WorkbookWithoutMethodEntriesIsCorrupt()
        {
            string workbook = CopyOfPlain((name, text) => name.EndsWith(".method.mth") ? null : text);

            Assert.Null(m_Importer.ImportFiles(new[] { workbook }, new DataFolder("Imported"), out bool requiresLock));
            ImportEventArgs error = Assert.Single(m_Events, e => e.Kind == Brimerel.DataImporter.ImportEventKind.Error);
            Assert.Equal("Update failed. Unexpected error reading data from workbook. The workbook maybe corrupt.", error.Message);
            Assert.False(requiresLock);
        }

        [Fact]
        public void ImportNeedsThePrivilege()
        {
            Environment.SetEnvironmentVariable(LogonData.PrivilegesVariable, "");

            Assert.Null(m_Importer.ImportFiles(new[] { Workbook("plain") }, new DataFolder("Imported"), out _));
            Assert.Equal(Brimerel.DataImport.Utilities.Properties.Resources.NoPrivilege_NonCMBX, m_Events.Last().Message);
        }
    }
}
