using System.Collections.Generic;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

namespace Brimerel.Informatics.CDS.Processing.AtlasDataId
{
    /// <summary>Names a workbook: the folder that holds it and its name (the file name without extension).</summary>
    public class DataId
    {
        public string WorkbookFolder { get; set; }

        public string FileName { get; set; }

        public override string ToString() => System.IO.Path.Combine(WorkbookFolder ?? string.Empty, FileName ?? string.Empty);
    }
}

namespace Brimerel.Informatics.CDS.Processing.AtlasWorkbookData
{
    /// <summary>Everything a workbook holds, as read by ReadWorkbookData.</summary>
    public class WorkbookData
    {
        /// <summary>The methods; null when the workbook has no method table (a corrupt workbook).</summary>
        public MethodData[] MethodDataEntries { get; set; }

        public SampleData[] SampleDataEntries { get; set; } = new SampleData[0];

        public HistoryEntryList<cfs_anast_data> AnastEntries { get; } = new HistoryEntryList<cfs_anast_data>();

        public HistoryEntryList<cfs_audevt_data> AudevtEntries { get; } = new HistoryEntryList<cfs_audevt_data>();

        public HistoryEntryList<cfs_vhist_data> VhistEntries { get; } = new HistoryEntryList<cfs_vhist_data>();

        public cfs_injst_data[] InjstEntries { get; set; } = new cfs_injst_data[0];

        public cfs_field_data[] FieldEntries { get; set; } = new cfs_field_data[0];

        public List<InstrMethodInfo> InstrMethods { get; } = new List<InstrMethodInfo>();

        /// <summary>The column names of the analysis tables.</summary>
        public List<cfs_exdd_data> ExtendedDictionary { get; } = new List<cfs_exdd_data>();

        /// <summary>The column names of the method tables.</summary>
        public List<cfs_exdd_data> ExtendedDictionaryMth { get; } = new List<cfs_exdd_data>();

        public List<cfs_exdi_data> ExtendedDictionaryDisplayInformation { get; } = new List<cfs_exdi_data>();

        /// <summary>An instrument method (or a snapshot of it taken at an injection), or a message in its place.</summary>
        public class InstrMethodInfo
        {
            public string MethodId { get; set; }

            /// <summary>0 for the method itself, otherwise a snapshot.</summary>
            public uint SnapshotType { get; set; }

            public int SampleNumber { get; set; }

            public int InjectionNumber { get; set; }

            public string MethodCfsml { get; set; }

            public string Message { get; set; }

            public bool MessageIsWarning { get; set; }

            /// <summary>True when the entry carries only a message and no method.</summary>
            public bool IsMessagePlaceHolder => MethodCfsml == null;
        }
    }

    /// <summary>A processing method of the workbook with its tables.</summary>
    public class MethodData
    {
        /// <summary>"Alias::&lt;integration&gt;:&lt;calibration&gt;|||&lt;file&gt;".</summary>
        public string MethodName { get; set; }

        public cfs_std_data[] StdEntries { get; set; } = new cfs_std_data[0];
        public cfs_gidm_data[] GidmEntries { get; set; } = new cfs_gidm_data[0];
        public cfs_vtic_data[] VticEntries { get; set; } = new cfs_vtic_data[0];
        public cfs_vtie_data[] VtieEntries { get; set; } = new cfs_vtie_data[0];
        public cfs_channel_data[] ChannelEntries { get; set; } = new cfs_channel_data[0];
        public cfs_calc_data[] CalcEntries { get; set; } = new cfs_calc_data[0];
        public cfs_cals_data[] CalsEntries { get; set; } = new cfs_cals_data[0];
        public cfs_pidp_data[] PidpEntries { get; set; } = new cfs_pidp_data[0];
        public cfs_calm_data CalmEntries { get; set; } = new cfs_calm_data();
    }

    /// <summary>A sample with its row, internal standards and injections.</summary>
    public class SampleData
    {
        public cfs_vsam_data VsamEntries { get; set; }
        public cfs_istd_data[] IstdEntries { get; set; } = new cfs_istd_data[0];
        public InjectionData[] InjectionDataEntries { get; set; } = new InjectionData[0];
    }

    public class InjectionData
    {
        public cfs_inj_data InjEntries { get; set; }
        public ChannelData[] ChannelDataEntries { get; set; } = new ChannelData[0];
    }

    /// <summary>A channel of an injection. Its results and raw entries are read by its ReaderHelper.</summary>
    public class ChannelData
    {
        public cfs_channel_data ChannelEntries { get; set; }

        /// <summary>The reader of the channel's results (a ReadChannelData).</summary>
        public object ReaderHelper { get; set; }

        public PeakResultsData[] PeakResultsDataEntries { get; set; }

        public WorkbookRawData[] RawDataEntries { get; set; }
    }

    /// <summary>The peak results of a channel of an injection.</summary>
    public class PeakResultsData
    {
        public cfs_pk_data[] PkEntries { get; set; } = new cfs_pk_data[0];
        public cfs_pkg_data[] PkgEntries { get; set; } = new cfs_pkg_data[0];
        public cfs_gidg_data[] GidgEntries { get; set; } = new cfs_gidg_data[0];
        public cfs_ppa3_data[] SUPpa3Entries { get; set; } = new cfs_ppa3_data[0];
        public cfs_sippa_data[] SIPpaEntries { get; set; } = new cfs_sippa_data[0];
        public cfs_libsrchres_data[] LibSrchResEntries { get; set; } = new cfs_libsrchres_data[0];
        public cfs_calc_data[] SQCalcEntries { get; set; } = new cfs_calc_data[0];
        public cfs_sqcst_data[] SqcstEntries { get; set; } = new cfs_sqcst_data[0];
        public cfs_calv_data[] SQCalvEntries { get; set; } = new cfs_calv_data[0];
        public cfs_calm_data[] SQCalmEntries { get; set; } = new cfs_calm_data[0];
    }

    /// <summary>A raw file of a channel of an injection, described by its acquisition entries.</summary>
    public class WorkbookRawData
    {
        public cfs_iif_data[] IifEntries { get; set; } = new cfs_iif_data[0];
    }
}
