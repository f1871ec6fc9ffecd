using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.AtlasDataReader;
using Brimerel.Informatics.CDS.Processing.AtlasDataReaders;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.CDSAtlasChromImportInterfaces;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using Brimerel.Informatics.CDS.Processing.DataSetMgr;
using Brimerel.Informatics.CDS.Processing.ReadAtlasData;

namespace Brimerel.Informatics.CDS.Processing.ReadAtlasData
{
    /// <summary>The names of the workbook's tables (the middle part of their file names).</summary>
    public static class TableNames
    {
        public const string Method = "method", Std = "std", Gidm = "gidm", Vtic = "vtic", Vtie = "vtie", MethodChannel = "channel",
            Calc = "calc", Cals = "cals", Pidp = "pidp", Calm = "calm";

        public const string Sample = "vsam", Injection = "inj", Istd = "istd", InjectionState = "injst", Field = "field",
            Channel = "channel", Exdd = "exdd", ExddMethod = "exddmth", Exdi = "exdi", Anast = "anast", Audevt = "audevt",
            Vhist = "vhist", InstrumentMethod = "instrmth", Iif = "iif", Pk = "pk", Pkg = "pkg", Ppa3 = "ppa3", Sippa = "sippa",
            Gidg = "gidg", LibSrchRes = "libsrchres", SqCalc = "sqcalc", Sqcst = "sqcst", SqCalv = "sqcalv", SqCalm = "sqcalm";
    }
}

namespace Brimerel.Informatics.CDS.Processing.CDSAtlasChromImportInterfaces
{
    /// <summary>Reads the results and raw entries of one channel of one injection on demand.</summary>
    public interface IChannelReader
    {
        void ReadAllData();

        void Cleanup();
    }
}

namespace Brimerel.Informatics.CDS.Processing.CDSSignalAndChannelDataAccess
{
    /// <summary>Places a row of a per-channel table: sample, injection and channel numbers.</summary>
    public struct ChannelKey
    {
        public ChannelKey(int sample, int injection, int channel)
        {
            Sample = sample;
            Injection = injection;
            Channel = channel;
        }

        public int Sample { get; }

        public int Injection { get; }

        public int Channel { get; }

        public KeyValuePair<string, int>[] Columns => new[]
        {
            new KeyValuePair<string, int>("sam_no", Sample),
            new KeyValuePair<string, int>("sam_inj_no", Injection),
            new KeyValuePair<string, int>("channel_no", Channel),
        };
    }
}

namespace Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData
{
    using Brimerel.Informatics.CDS.Processing.CDSSignalAndChannelDataAccess;

    /// <summary>
    /// Reports how the reading goes. Progress, warnings and errors are always reported; the detail
    /// kinds (Trace, Detail) only when their flag is set in Options.
    /// </summary>
    public static class ProgressUpdater
    {
        public enum UpdateType
        {
            Progress,
            Warning,
            Error,
        }

        [Flags]
        public enum UpdateFlags : uint
        {
            None = 0,
            Progress = 0x01,
            Warning = 0x02,
            Error = 0x04,
            Trace = 0x10,
            Detail = 0x20,
        }

        private const UpdateFlags AlwaysReported = UpdateFlags.Progress | UpdateFlags.Warning | UpdateFlags.Error;

        public class ProgressUpdatedEventArgs : EventArgs
        {
            public ProgressUpdatedEventArgs(UpdateType updateType, UpdateFlags flags, string message)
            {
                UpdateType = updateType;
                Flags = flags;
                Message = message;
            }

            public UpdateType UpdateType { get; }

            public UpdateFlags Flags { get; }

            public string Message { get; }
        }

        /// <summary>The option flags of the running import.</summary>
        public static uint Options { get; set; }

        public static event EventHandler<ProgressUpdatedEventArgs> ProgressUpdated;

        /// <summary>True when the update is one the options ask to report.</summary>
        public static bool UpdateNeeded(ProgressUpdatedEventArgs args)
        {
            return (args.Flags & AlwaysReported) != 0 || ((uint)args.Flags & Options) != 0;
        }

        /// <summary>Reports a trace line (shown as progress when the Trace option is set).</summary>
        public static void Trace(string message)
        {
            Raise(UpdateType.Progress, UpdateFlags.Trace, message);
        }

        public static void ShowMessage(string message, UpdateFlags flags)
        {
            UpdateType type = (flags & UpdateFlags.Error) != 0 ? UpdateType.Error : (flags & UpdateFlags.Warning) != 0 ? UpdateType.Warning : UpdateType.Progress;
            Raise(type, flags, message);
        }

        private static void Raise(UpdateType type, UpdateFlags flags, string message)
        {
            ProgressUpdated?.Invoke(null, new ProgressUpdatedEventArgs(type, flags, message));
        }
    }

    /// <summary>
    /// Reads a workbook (see WorkbookFiles for its form). ReadData reads the method and analysis
    /// tables; the results and raw entries of each channel are read later by its ReadChannelData.
    /// </summary>
    public sealed class ReadWorkbookData : IDisposable
    {
        private readonly DataId m_DataId;
        private readonly Dictionary<string, CfsTable> m_Tables = new Dictionary<string, CfsTable>();

        public ReadWorkbookData(DataId dataId)
        {
            m_DataId = dataId;
        }

        public WorkbookData WbData { get; private set; }

        /// <summary>False (with an error reported) when there is no such workbook.</summary>
        public bool ReadData()
        {
            string file = WorkbookFiles.WorkbookFile(m_DataId.WorkbookFolder, m_DataId.FileName);
            if (!File.Exists(file))
            {
                ProgressUpdater.ShowMessage("The workbook '" + file + "' does not exist.", ProgressUpdater.UpdateFlags.Error);
                return false;
            }
            ProgressUpdater.ShowMessage("Reading workbook '" + m_DataId.FileName + "'.", ProgressUpdater.UpdateFlags.Progress);
            WorkbookData data = new WorkbookData();
            data.ExtendedDictionary.AddRange(CfsTableReader.Read<cfs_exdd_data>(Analysis(TableNames.Exdd)));
            data.ExtendedDictionaryMth.AddRange(CfsTableReader.Read<cfs_exdd_data>(Analysis(TableNames.ExddMethod)));
            data.ExtendedDictionaryDisplayInformation.AddRange(CfsTableReader.Read<cfs_exdi_data>(Analysis(TableNames.Exdi)));
            data.MethodDataEntries = ReadMethods();
            data.FieldEntries = CfsTableReader.Read<cfs_field_data>(Analysis(TableNames.Field));
            data.InjstEntries = CfsTableReader.Read<cfs_injst_data>(Analysis(TableNames.InjectionState));
            data.SampleDataEntries = ReadSamples(data.FieldEntries);
            data.AnastEntries.AddRange(CfsTableReader.Read<cfs_anast_data>(Analysis(TableNames.Anast)));
            data.AudevtEntries.AddRange(CfsTableReader.Read<cfs_audevt_data>(Analysis(TableNames.Audevt)));
            data.VhistEntries.AddRange(CfsTableReader.Read<cfs_vhist_data>(Analysis(TableNames.Vhist)));
            ReadInstrumentMethods(data);
            ProgressUpdater.Trace(string.Format(CultureInfo.InvariantCulture, "ReadWorkbookData: {0} methods, {1} samples, {2} tables.",
                data.MethodDataEntries?.Length ?? 0, data.SampleDataEntries.Length, m_Tables.Values.Count(t => t != null)));
            WbData = data;
            return true;
        }

        public void Dispose()
        {
            m_Tables.Clear();
        }

        internal CfsTable Analysis(string table)
        {
            return Table(WorkbookFiles.AnalysisTable(m_DataId.WorkbookFolder, m_DataId.FileName, table));
        }

        private CfsTable Method(string table)
        {
            return Table(WorkbookFiles.MethodTable(m_DataId.WorkbookFolder, m_DataId.FileName, table));
        }

        private CfsTable Table(string path)
        {
            if (!m_Tables.TryGetValue(path, out CfsTable table))
            {
                table = CfsTable.Load(path);
                m_Tables[path] = table;
                ProgressUpdater.Trace("ReadWorkbookData: " + Path.GetFileName(path) + (table == null ? " missing" : " " + table.Rows.Count + " rows"));
            }
            return table;
        }

        /// <summary>One entry per row of the method table; null when the workbook has no method rows.</summary>
        private MethodData[] ReadMethods()
        {
            CfsTable methods = Method(TableNames.Method);
            if (methods == null || methods.Rows.Count == 0)
            {
                return null;
            }
            List<MethodData> entries = new List<MethodData>();
            foreach (string[] row in methods.Rows)
            {
                string name = methods.Get(row, "method");
                Func<CfsTable, Func<string[], bool>> of = t => r => t.Get(r, "method") == name;
                CfsTable calm = Method(TableNames.Calm);
                entries.Add(new MethodData
                {
                    MethodName = methods.Get(row, "method_name") ?? name,
                    StdEntries = Read<cfs_std_data>(Method(TableNames.Std), of),
                    GidmEntries = Read<cfs_gidm_data>(Method(TableNames.Gidm), of),
                    VticEntries = Read<cfs_vtic_data>(Method(TableNames.Vtic), of),
                    VtieEntries = Read<cfs_vtie_data>(Method(TableNames.Vtie), of),
                    ChannelEntries = Read<cfs_channel_data>(Method(TableNames.MethodChannel), of),
                    CalcEntries = Read<cfs_calc_data>(Method(TableNames.Calc), of),
                    CalsEntries = Read<cfs_cals_data>(Method(TableNames.Cals), of),
                    PidpEntries = Read<cfs_pidp_data>(Method(TableNames.Pidp), of),
                    CalmEntries = Read<cfs_calm_data>(calm, of).FirstOrDefault() ?? new cfs_calm_data(),
                });
            }
            return entries.ToArray();
        }

        private static T[] Read<T>(CfsTable table, Func<CfsTable, Func<string[], bool>> filter) where T : new()
        {
            return table == null ? new T[0] : CfsTableReader.Read<T>(table, filter(table));
        }

        private SampleData[] ReadSamples(cfs_field_data[] fields)
        {
            CfsTable samples = Analysis(TableNames.Sample);
            CfsTable injections = Analysis(TableNames.Injection);
            CfsTable istds = Analysis(TableNames.Istd);
            cfs_channel_data[] channels = CfsTableReader.Read<cfs_channel_data>(Analysis(TableNames.Channel));
            List<SampleData> entries = new List<SampleData>();
            foreach (cfs_vsam_data vsam in CfsTableReader.Read<cfs_vsam_data>(samples, null, (v, column, text) => v.UserFields[column] = UserValue(fields, column, text)))
            {
                int sample = vsam.sam_no;
                cfs_inj_data[] injs = injections == null ? new cfs_inj_data[0] : CfsTableReader.Read<cfs_inj_data>(injections, CfsTableReader.Where(injections, new KeyValuePair<string, int>("sam_no", sample)));
                entries.Add(new SampleData
                {
                    VsamEntries = vsam,
                    IstdEntries = istds == null ? new cfs_istd_data[0] : CfsTableReader.Read<cfs_istd_data>(istds, CfsTableReader.Where(istds, new KeyValuePair<string, int>("sam_no", sample))),
                    InjectionDataEntries = injs.OrderBy(i => i.sam_inj_no).Select(inj => new InjectionData
                    {
                        InjEntries = inj,
                        ChannelDataEntries = channels.Select(c => NewChannel(c, inj)).ToArray(),
                    }).ToArray(),
                });
            }
            return entries.ToArray();
        }

        /// <summary>A user field's value as its field entry types it (Float, Integer, else text).</summary>
        private static object UserValue(cfs_field_data[] fields, string column, string text)
        {
            string type = fields.FirstOrDefault(f => string.Equals(f.column_id, column, StringComparison.OrdinalIgnoreCase))?.field_type;
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            return type == "Float" ? (object)float.Parse(text, CultureInfo.InvariantCulture) : type == "Integer" ? (object)int.Parse(text, CultureInfo.InvariantCulture) : text;
        }

        private ChannelData NewChannel(cfs_channel_data channel, cfs_inj_data injection)
        {
            // Each injection gets its own copy: the converter corrects the provider of virtual channels per injection.
            ChannelData data = new ChannelData { ChannelEntries = channel.Copy() };
            data.ReaderHelper = new ReadChannelData(this, data, new ChannelKey(injection.sam_no, injection.sam_inj_no, channel.channel_no));
            return data;
        }

        private void ReadInstrumentMethods(WorkbookData data)
        {
            CfsTable methods = Analysis(TableNames.InstrumentMethod);
            if (methods == null)
            {
                return;
            }
            foreach (string[] row in methods.Rows)
            {
                string file = methods.Get(row, "cfsml_file");
                WorkbookData.InstrMethodInfo info = new WorkbookData.InstrMethodInfo
                {
                    MethodId = methods.Get(row, "method_id"),
                    SnapshotType = uint.Parse(methods.Get(row, "snapshot_type") ?? "0", CultureInfo.InvariantCulture),
                    SampleNumber = int.Parse(methods.Get(row, "sam_no") ?? "0", CultureInfo.InvariantCulture),
                    InjectionNumber = int.Parse(methods.Get(row, "sam_inj_no") ?? "0", CultureInfo.InvariantCulture),
                };
                string path = string.IsNullOrWhiteSpace(file) ? null : Path.Combine(m_DataId.WorkbookFolder, file);
                if (path != null && File.Exists(path))
                {
                    info.MethodCfsml = File.ReadAllText(path);
                }
                else
                {
                    // A method whose CFSML is missing is kept as a warning in its place.
                    info.Message = methods.Get(row, "message") ?? "The instrument method '" + info.MethodId + "' is not in the workbook.";
                    info.MessageIsWarning = path != null || methods.Get(row, "message_is_warning") == "1";
                }
                data.InstrMethods.Add(info);
            }
        }
    }

    /// <summary>Reads the peak results and raw entries of one channel of one injection.</summary>
    public sealed class ReadChannelData : IChannelReader
    {
        private readonly ReadWorkbookData m_Workbook;
        private readonly ChannelKey m_Key;

        internal ReadChannelData(ReadWorkbookData workbook, ChannelData channel, ChannelKey key)
        {
            m_Workbook = workbook;
            CD = channel;
            m_Key = key;
        }

        /// <summary>The channel the reader fills.</summary>
        public ChannelData CD { get; }

        /// <summary>Reads the channel's tables; a value that does not parse throws FormatException.</summary>
        public void ReadAllData()
        {
            cfs_iif_data[] iif = Rows<cfs_iif_data>(TableNames.Iif);
            CD.RawDataEntries = iif.Length == 0 ? new WorkbookRawData[0] : new[] { new WorkbookRawData { IifEntries = iif } };
            cfs_pk_data[] peaks = Rows<cfs_pk_data>(TableNames.Pk);
            CD.PeakResultsDataEntries = peaks.Length == 0 ? new PeakResultsData[0] : new[]
            {
                new PeakResultsData
                {
                    PkEntries = peaks,
                    PkgEntries = Rows<cfs_pkg_data>(TableNames.Pkg),
                    GidgEntries = Rows<cfs_gidg_data>(TableNames.Gidg),
                    SUPpa3Entries = Rows<cfs_ppa3_data>(TableNames.Ppa3),
                    SIPpaEntries = Rows<cfs_sippa_data>(TableNames.Sippa),
                    LibSrchResEntries = Rows<cfs_libsrchres_data>(TableNames.LibSrchRes),
                    SQCalcEntries = Rows<cfs_calc_data>(TableNames.SqCalc),
                    SqcstEntries = Rows<cfs_sqcst_data>(TableNames.Sqcst),
                    SQCalvEntries = Rows<cfs_calv_data>(TableNames.SqCalv),
                    SQCalmEntries = Rows<cfs_calm_data>(TableNames.SqCalm),
                },
            };
        }

        public void Cleanup()
        {
            CD.PeakResultsDataEntries = null;
            CD.RawDataEntries = null;
        }

        private T[] Rows<T>(string table) where T : new()
        {
            CfsTable rows = m_Workbook.Analysis(table);
            return rows == null ? new T[0] : CfsTableReader.Read<T>(rows, CfsTableReader.Where(rows, m_Key.Columns));
        }
    }
}
