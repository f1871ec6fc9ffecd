using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Brimerel.Informatics.CDS.Processing.AtlasDataReader;
using Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>The system whose raw files hold a channel's data.</summary>
    public enum RawDataProvider
    {
        [EnumDisplayName("Unknown")] RAW_PROV_NONE = 0,
        [EnumDisplayName("Atlas")] RAW_PROV_ATLAS = 1,
        [EnumDisplayName("Xcalibur")] RAW_PROV_XCALIBRE = 2,
        [EnumDisplayName("DS2000")] RAW_PROV_DSN = 3,
        [EnumDisplayName("Other")] RAW_PROV_OTHER = 4,
    }

    public enum AcquisitionState
    {
        Not_Acqu = 0,
        Wrong_Presence = 1,
        Error = 2,
        End = 3,
        Completed = End,
        Cancelled = Error,
    }

    public enum GlobalSampleType
    {
        Sample = 0,
        Standard = 1,
        Blank = 2,
        Qc_Samp = 3,
        Istd_Samp = 4,
    }

    public enum IntegrationEventType
    {
        None = 0,
        EVENT_PEAK_WIDTH,
        EVENT_THRSH,
        EVENT_MIN_AREA,
        EVENT_MIN_HT,
        EVENT_MIN_WIDTH,
        EVENT_SETT_RA,
        EVENT_SPIKE_REMOVAL,
        EVENT_NEW_BL_ADJ,
        EVENT_SET_BL_PERIOD,
        EVENT_INT_BL,
        EVENT_INHIBIT_INTEGRATION,
        EVENT_INTEGRATION,
        EVENT_MANUAL_ZERO,
        Threshholdstart,
        Threshholdend,
        StartTrend,
        EndTrend,
        BunchSize,
        Suppress,
        Negative,
        ForceBaseline,
        SkimTimeslope,
        ShoulderTimeslope,
        RejectArea,
        RejectHeight,
        RejectWidth,
        FitMaxima,
        FitValleys,
    }

    public enum IntegrationEventState
    {
        EVENT_OFF = 0,
        EVENT_ON = 1,
        EVENT_BASELINE = 2,
        EVENT_DROP_LINE = 3,
        off = EVENT_OFF,
        on = EVENT_ON,
    }

    public enum IntegrationSuppress
    {
        none = 0,
        all = 1,
        negative = 2,
    }

    public enum FitMode
    {
        off = 0,
        on = 1,
    }

    public enum GroupIdentType
    {
        Time = 0,
        MultiTime = 1,
        Named = 2,
        baseline = 3,
    }

    public enum GroupQuantType
    {
        Average = 0,
        Total = 1,
        QG_COMP_PK = 2,
    }

    public enum ResponseFactorMode
    {
        Own_Family = 0,
        Calibrated = 1,
        Fixed = 2,
        Named = 3,
        Last = 4,
        Rt_Related_to_Next_Pr = 5,
        Rt_Related_to_Previ_Pr = 6,
    }

    public enum CalibrationTypeEnum
    {
        cfs_calt_unknown = 0,
        External_Std = 1,
        Internal_Std_Area = 2,
        Internal_Std_Height = 3,
        Std_Addition = 4,
        External = External_Std,
        External_n = 5,
        Internal = Internal_Std_Area,
    }

    public enum CalibrationBaseEnum
    {
        Peak_Area = 0,
        Peak_Height = 1,
        Peak_Value = 2,
        Absolute_Area = 3,
    }

    public enum IdentificationPeakIdMode
    {
        Auto = 0,
        By_Name = 1,
        Closest = 2,
        Nearest = 3,
    }

    public enum ManualEditAction
    {
        none = 0,
        start = 1,
        end = 2,
        drop = 3,
    }

    public enum SnapToData
    {
        onData = 0,
        offData = 1,
    }

    /// <summary>The pharmacopoeia whose formulas a peak's plate counts follow.</summary>
    public enum PharmacopoeiaBody
    {
        USP = 0,
        EP = 1,
        JP = 2,
    }

    [Flags]
    public enum PeakFeaturesValues : uint
    {
        [EnumDisplayName("")] PFlag_None = 0,
        [EnumDisplayName("B")] PFlag_Baselined = 1,
        [EnumDisplayName("BB")] PFlag_BaselineImmediate = 2,
        [EnumDisplayName("C")] PFlag_ConstrainBaseline = 4,
        [EnumDisplayName("D")] PFlag_DropLine = 8,
        [EnumDisplayName("S")] PFlag_Shoulder = 16,
        [EnumDisplayName("N")] PFlag_Negative = 32,
        [EnumDisplayName("M")] PFlag_Manual = 64,
        [EnumDisplayName("F")] PFlag_FrontRider = 128,
        [EnumDisplayName("G")] PFlag_Group = 256,
        [EnumDisplayName("T")] PFlag_TailRider = 512,
        [EnumDisplayName("X")] PFlag_Faulty = 1024,
    }

    [Flags]
    public enum QuantWarningValues : uint
    {
        [EnumDisplayName("")] Warning_None = 0,
        [EnumDisplayName("Out of calibration range")] Warning_OutOfRange = 1,
        [EnumDisplayName("Extrapolated")] Warning_Extrapolated = 2,
        [EnumDisplayName("No calibration")] Warning_NoCalibration = 4,
        [EnumDisplayName("User equations invalid")] Warning_UserEquationsInvalid = 128,
    }

    [Flags]
    public enum PeakCorrectionsValues : uint
    {
        [EnumDisplayName("")] None = 0,
        [EnumDisplayName("Dilution")] Dilution = 1,
        [EnumDisplayName("Purity")] Purity = 2,
        [EnumDisplayName("Response")] Response = 4,
    }

    [Flags]
    public enum StatsWarningFlags : uint
    {
        [EnumDisplayName("")] None = 0,
        [EnumDisplayName("Too few points")] TooFewPoints = 1,
        [EnumDisplayName("Not resolved")] NotResolved = 2,
        [EnumDisplayName("Stats not calculated")] NotCalculated = 2048,
    }

    [Flags]
    public enum StatsToCalculateFlags : uint
    {
        [EnumDisplayName("")] None = 0,
        [EnumDisplayName("Resolution")] Resolution = 1,
        [EnumDisplayName("Plates")] Plates = 2,
        [EnumDisplayName("Asymmetry")] Asymmetry = 4,
    }

    /// <summary>The text the workbook shows for a value of an enumeration.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EnumDisplayNameAttribute : Attribute
    {
        public EnumDisplayNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// The display name of the value; for a flags value, the names of its set flags joined by the
        /// separator. A value or flag without a display name shows its own name.
        /// </summary>
        public static string GetDisplayName(Enum value, char separator)
        {
            Type type = value.GetType();
            if (Enum.IsDefined(type, value) || type.GetCustomAttribute<FlagsAttribute>() == null)
            {
                return NameOf(type, value);
            }
            ulong bits = Convert.ToUInt64(value);
            List<string> names = new List<string>();
            foreach (Enum flag in Enum.GetValues(type))
            {
                ulong flagBits = Convert.ToUInt64(flag);
                if (flagBits != 0 && (bits & flagBits) == flagBits)
                {
                    names.Add(NameOf(type, flag));
                    bits &= ~flagBits;
                }
            }
            return bits == 0 ? string.Join(separator.ToString(), names.Where(n => n.Length > 0)) : string.Empty;
        }

        private static string NameOf(Type type, Enum value)
        {
            string name = Enum.GetName(type, value);
            if (name == null)
            {
                return value.ToString();
            }
            EnumDisplayNameAttribute attribute = type.GetField(name).GetCustomAttribute<EnumDisplayNameAttribute>();
            return attribute != null ? attribute.Name : name;
        }
    }

    public static class EnumDisplayNameExtensions
    {
        public static string GetDisplayName(this Enum value, char separator)
        {
            return EnumDisplayNameAttribute.GetDisplayName(value, separator);
        }
    }

    /// <summary>A time of the workbook: seconds since 1970-01-01 UTC.</summary>
    public struct UnixDateTime
    {
        private static readonly DateTime s_Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public UnixDateTime(long seconds)
        {
            Seconds = seconds;
        }

        public long Seconds { get; }

        public DateTime DateTime => s_Epoch.AddSeconds(Seconds);

        public static explicit operator UnixDateTime(long seconds) => new UnixDateTime(seconds);
    }

    /// <summary>An entry of a history table that can write itself as one CSV line.</summary>
    public interface IHistory
    {
        /// <summary>Writes the entry; the column names go first as header when writeHeader is set.</summary>
        void WriteHistory(TextWriter writer, bool writeHeader, List<string> columns);
    }

    /// <summary>The entries of a history table (kept as an ArrayList), read by index as their type.</summary>
    public class HistoryEntryList<T> : ArrayList where T : IHistory
    {
        public new T this[int index] => (T)base[index];
    }

    public abstract class cfs_history_data : IHistory
    {
        /// <summary>The entry's values in the order of the table's columns.</summary>
        protected abstract IEnumerable<object> Values { get; }

        public void WriteHistory(TextWriter writer, bool writeHeader, List<string> columns)
        {
            if (writeHeader)
            {
                writer.WriteLine(string.Join(",", columns.Select(Csv)));
            }
            writer.WriteLine(string.Join(",", Values.Select(v => Csv(v is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)))));
        }

        private static string Csv(string text)
        {
            text = text ?? string.Empty;
            return text.IndexOfAny(new[] { ',', '"', '\n' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
        }
    }

    /// <summary>A change of the workbook (change history).</summary>
    public class cfs_vhist_data : cfs_history_data
    {
        public DateTime date { get; set; }
        public string who { get; set; }
        public string from { get; set; }
        public string change { get; set; }
        public string table_id { get; set; }
        public int row { get; set; }
        public int to_row { get; set; }
        public string field { get; set; }
        public string new_value { get; set; }
        public string old_value { get; set; }
        public string trans_data_id { get; set; }
        public string trans_user_name { get; set; }
        public string description { get; set; }
        public string method_id { get; set; }

        protected override IEnumerable<object> Values => new object[] { date, who, from, change, table_id, row, to_row, this.field, new_value, old_value, trans_data_id, trans_user_name, description, method_id };
    }

    /// <summary>An audit event of the workbook.</summary>
    public class cfs_audevt_data : cfs_history_data
    {
        public DateTime evt_date { get; set; }
        public string user_id { get; set; }
        public string user_name { get; set; }
        public string computer { get; set; }
        public string event_id { get; set; }
        public string app_id { get; set; }
        public string response { get; set; }
        public string error { get; set; }
        public string context { get; set; }

        protected override IEnumerable<object> Values => new object[] { evt_date, user_id, user_name, computer, event_id, app_id, response, error, context };
    }

    /// <summary>An authorisation of the analysis (authorisation history).</summary>
    public class cfs_anast_data : cfs_history_data
    {
        public string auth_reason { get; set; }
        public DateTime auth_date { get; set; }
        public string user_name { get; set; }
        public string user_id { get; set; }
        public bool auth_status { get; set; }

        public bool AuthStatus => auth_status;

        protected override IEnumerable<object> Values => new object[] { auth_reason, auth_date, user_name, user_id };
    }

    /// <summary>A column of the extended dictionary: its id and name in a table.</summary>
    public class cfs_exdd_data
    {
        public uint table_id { get; set; }
        public string column_id { get; set; }
        public string column_name { get; set; }

        public uint TableId { get => table_id; set => table_id = value; }
        public string ColumnId { get => column_id; set => column_id = value; }
        public string ColumnName { get => column_name; set => column_name = value; }
    }

    /// <summary>How a column of the extended dictionary is shown.</summary>
    public class cfs_exdi_data
    {
        public string column_id { get; set; }
        public string disp_format { get; set; }

        public string ColumnId => column_id;
        public string DispFormat => disp_format ?? string.Empty;
    }

    /// <summary>A user field of the sample table.</summary>
    public class cfs_field_data
    {
        public string column_id { get; set; }
        public string field_type { get; set; }
    }

    /// <summary>A sample row of the workbook (sample list) with its custom and user fields.</summary>
    public class cfs_vsam_data
    {
        public int sam_no { get; set; }
        public int sam_inj_no { get; private set; }
        public string sup1 { get; set; }
        public string sup2 { get; set; }
        public string sup3 { get; set; }
        public string sup4 { get; set; }
        public string sup5 { get; set; }
        public string sut1 { get; set; }
        public string sut2 { get; set; }
        public string sut3 { get; set; }
        public int bad_inj_mask { get; set; }
        public double sam_conc { get; set; }
        public string blank_di { get; set; }
        public int rt_update_mode { get; set; }
        public int rf_update_mode { get; set; }
        public string sam_id { get; set; }
        public string instr_mth_id { get; set; }
        public double istd_conc1 { get; set; }
        public double istd_conc2 { get; set; }
        public double istd_conc3 { get; set; }
        public double istd_conc4 { get; set; }
        public double istd_conc5 { get; set; }
        public double istd_conc6 { get; set; }
        public double istd_conc7 { get; set; }
        public double istd_conc8 { get; set; }
        public double istd_conc9 { get; set; }
        public double istd_conc10 { get; set; }

        /// <summary>The values of the workbook's user fields, by column id.</summary>
        public Dictionary<string, object> UserFields { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Selects the injection the row's per-injection values are read for.</summary>
        public void SetSamInjNo(int samInjNo)
        {
            sam_inj_no = samInjNo;
        }
    }

    /// <summary>An internal standard of a sample.</summary>
    public class cfs_istd_data
    {
        public int sam_no { get; set; }
        public string pk_name { get; set; }
        public double conc { get; set; }
    }

    /// <summary>An injection row of the workbook.</summary>
    public class cfs_inj_data
    {
        public int sam_no { get; set; }
        public int sam_inj_no { get; set; }
        public string sam_name { get; set; }
        public string sam_id { get; set; }
        public GlobalSampleType sam_type { get; set; }
        public string std_id { get; set; }
        public string bot_id { get; set; }
        /// <summary>Injection volume in millilitres.</summary>
        public double inj_vol { get; set; }
        public AcquisitionState acq_status { get; set; }
        public double dilution_factor { get; set; }
        public string mth_id { get; set; }
        public string calib_mth_id { get; set; }
        public string integ_mth_id { get; set; }
    }

    /// <summary>The acquisition state of an injection as the instrument logged it.</summary>
    public class cfs_injst_data
    {
        public int sam_no { get; set; }
        public int sam_inj_no { get; set; }
        /// <summary>One digit per channel: 1 where the channel's acquisition was cancelled.</summary>
        public string chan_acq_status { get; set; }
        public AcquisitionState acq_status { get; set; }
    }

    /// <summary>A detector channel.</summary>
    public class cfs_channel_data
    {
        public int channel_no { get; set; }
        public int base_channel { get; set; }
        public RawDataProvider provider_no { get; set; }
        public string channel_name { get; set; }
        public string channel_descr { get; set; }
        public string detector_descr { get; set; }
        public int device_id { get; set; }
        public bool threed_flag { get; set; }
        public bool aux_flag { get; set; }

        public bool IsAuxiliary => aux_flag;

        public cfs_channel_data Copy() => (cfs_channel_data)MemberwiseClone();
    }

    /// <summary>The acquisition information of a raw file.</summary>
    public class cfs_iif_data
    {
        public long acq_time { get; set; }
        public long run_time { get; set; }
        public string data_descriptor { get; set; }
        public string y_axis_label { get; set; }
        public double fsd { get; set; }

        /// <summary>Acquisition time, seconds since 1970 (UTC); 0 when unknown.</summary>
        public long AcquisitionTime => acq_time;
        /// <summary>Run time in seconds.</summary>
        public long RunTime => run_time;
        public string DataDescriptor => data_descriptor ?? string.Empty;
        public string YAxisLabel => y_axis_label ?? string.Empty;
        /// <summary>Full-scale deflection in volts.</summary>
        public double FSD => fsd;
    }

    /// <summary>A peak found in a channel (times in seconds).</summary>
    public class cfs_pk_data
    {
        public int pk_no { get; set; }
        public string pk_name { get; set; }
        public int gp_no { get; set; }
        public double area { get; set; }
        public double fit_hght { get; set; }
        public double raw_hght { get; set; }
        public double raw_max_y { get; set; }
        public double fit_max_x { get; set; }
        public double pk_left_x { get; set; }
        public double pk_right_x { get; set; }
        public double base_left_y { get; set; }
        public double base_right_y { get; set; }
        public double left_x_half_max { get; set; }
        public double right_x_half_max { get; set; }
        public double left_fit_gradient { get; set; }
        public double right_fit_gradient { get; set; }
        public double width_half { get; set; }
        public double width_10pc { get; set; }
        public double width_base { get; set; }
        public PeakFeaturesValues features { get; set; }
        public double amt_abs_area { get; set; }
        public double amt_abs_hght { get; set; }
        public double amt_norm_area { get; set; }
        public double amt_norm_hght { get; set; }
        public double amt_pc_area { get; set; }
        public double amt_pc_hght { get; set; }
        public double amt_mod_area { get; set; }
        public double amt_mod_hght { get; set; }
        public double amt_mod_user3 { get; set; }
        public double amt_mod_user4 { get; set; }
        public double amt_mod_user5 { get; set; }
        public double asymm_ratio { get; set; }
        public double col_cap { get; set; }
        public double col_eff_half { get; set; }
        public double col_eff_base { get; set; }
        public double tail_factor { get; set; }
        public double purity { get; set; }
        public double spectral_max { get; set; }
        public double res_ratio { get; set; }
        public double uncorr_area { get; set; }
        public double ret_value { get; set; }
        public double rel_ret_time { get; set; }
        public double scaled_pk_x { get; set; }
        public double id_mth_pk_x { get; set; }
        public double pgf { get; set; }
        public double m1 { get; set; }
        public double m2 { get; set; }
        public double m3 { get; set; }
        public double m4 { get; set; }
        public uint user_eq_warn { get; set; }
        public uint corrections { get; set; }
        public QuantWarningValues quant_warn_area { get; set; }
        public QuantWarningValues quant_warn_hght { get; set; }
        public uint stats_warn { get; set; }
        public uint stats_avail { get; set; }

        public double LeftXHalfMax => left_x_half_max;
        public double RightXHalfMax => right_x_half_max;
        public double LeftFitGradient => left_fit_gradient;
        public double RightFitGradient => right_fit_gradient;
    }

    /// <summary>A peak group (baseline segment) of a channel's results.</summary>
    public class cfs_pkg_data
    {
        public double gp_left_x { get; set; }
        public double gp_left_y { get; set; }
        public double gp_right_x { get; set; }
        public double gp_right_y { get; set; }
    }

    /// <summary>A manual integration action.</summary>
    public class cfs_ppa3_data
    {
        public double start_x { get; set; }
        public double end_x { get; set; }
        public ManualEditAction act { get; set; }
        public SnapToData snap_to_data { get; set; }
    }

    /// <summary>The system suitability settings of a channel's results.</summary>
    public class cfs_sippa_data
    {
        public PharmacopoeiaBody body_id { get; set; }
    }

    /// <summary>A named group found in a channel's results.</summary>
    public class cfs_gidg_data
    {
        public string gp_name { get; set; }

        public string GpName => gp_name;
    }

    /// <summary>A library search hit of a peak.</summary>
    public class cfs_libsrchres_data
    {
        public int peak_no { get; set; }
        public double hit_quality_index { get; set; }
        public string library_name { get; set; }
        public string library_path { get; set; }
        public int library_entry_no { get; set; }
        public string hit_text_info { get; set; }
    }

    /// <summary>A calibration curve's statistics (coefficients from lowest order).</summary>
    public class cfs_sqcst_data
    {
        public string pk_name { get; set; }
        public CalibrationBaseEnum cal_base { get; set; }
        public CurveFitType curve_type { get; set; }
        public bool force_thro_origin { get; set; }
        public int num_coeffs { get; set; }
        public double coeff0 { get; set; }
        public double coeff1 { get; set; }
        public double coeff2 { get; set; }
        public double coeff3 { get; set; }
        public double coeff4 { get; set; }
        public double coeff5 { get; set; }
        public double coeff6 { get; set; }
        public double coeff_of_det { get; set; }
        public double std_error { get; set; }
        public string coeff_eq { get; set; }

        public bool UseAreaCalibration() => cal_base != CalibrationBaseEnum.Peak_Height;

        public bool UseHeightCalibration() => cal_base == CalibrationBaseEnum.Peak_Height;
    }

    /// <summary>A calibration point (one standard injection of a peak).</summary>
    public class cfs_calv_data
    {
        public string pk_name { get; set; }
        public int channel_number { get; set; }
        public int sample_number { get; set; }
        public int injection_number { get; set; }
        public int inj_stat { get; set; }
        public string std_id { get; set; }
        public double std_amt { get; set; }
        public double std_area { get; set; }
        public double std_hght { get; set; }
        public double std_conc { get; set; }
        public double std_purity { get; set; }
        public double std_volume { get; set; }
        public double std_dil_factor { get; set; }
        public double istd_ratio_area { get; set; }
        public double istd_ratio_hght { get; set; }
        public double rf_area { get; set; }
        public double rf_hght { get; set; }
        public double rrf_area { get; set; }
        public double rrf_hght { get; set; }

        public double DilutionFactor => std_dil_factor;
    }

    /// <summary>The calibration settings of a method.</summary>
    public class cfs_calm_data
    {
        public CalibrationTypeEnum cal_type { get; set; }
        public CalibrationBaseEnum cal_base { get; set; }
        public WeightFormula weighting { get; set; }
        public TransformationType x_trans { get; set; }
        public TransformationType y_trans { get; set; }
    }

    /// <summary>A calibrated peak or group of a method (calc table).</summary>
    public class cfs_calc_data
    {
        public string pk_name { get; set; }
        public string pal_name { get; set; }
        public string cal_pal_name { get; set; }
        public string istd_pk_name { get; set; }
        public string named_pk_id { get; set; }
        public string gp_name { get; set; }
        public ComponentType comp_type { get; set; }
        public bool is_istd { get; set; }
        public bool is_calibration_group { get; set; }
        public CurveFitType curve_type { get; set; }
        public ResponseFactorMode rf_mode { get; set; }
        public double rf { get; set; }
        public double rf_hght { get; set; }
        public double relat_factor { get; set; }
        public bool use_def { get; set; }
        public WeightFormula weighting { get; set; }
        public TransformationType x_trans { get; set; }
        public TransformationType y_trans { get; set; }
        public bool force_thro_origin { get; set; }
        public string cup1 { get; set; }
        public string cup2 { get; set; }
        public string cup3 { get; set; }
        public string cup4 { get; set; }
        public string cup5 { get; set; }
        public string cut1 { get; set; }
        public string cut2 { get; set; }
        public string cut3 { get; set; }
        public double purity { get; set; }
        public int extrap_hi_type { get; set; }
        public int extrap_lo_type { get; set; }
        public double extrap_hi_pc { get; set; }
        public double extrap_lo_pc { get; set; }
    }

    /// <summary>A calibration level of a peak: the concentration of a standard.</summary>
    public class cfs_cals_data
    {
        public string pk_name { get; set; }
        public string std_id { get; set; }
        public double conc { get; set; }
    }

    /// <summary>A standard of a method.</summary>
    public class cfs_std_data
    {
        public string std_id { get; set; }
    }

    /// <summary>The identification of a peak (times in seconds).</summary>
    public class cfs_pidp_data
    {
        public string pk_name { get; set; }
        public int channel_no { get; set; }
        public double pk_max_x { get; set; }
        public double loc_win_minus { get; set; }
        public double loc_win_plus { get; set; }
        public IdentificationPeakIdMode pk_id_mode { get; set; }
        public bool ref_pk { get; set; }
    }

    /// <summary>A group identification of a method (times in seconds).</summary>
    public class cfs_gidm_data
    {
        public string gp_name { get; set; }
        public string pk_name { get; set; }
        public int channel_no { get; set; }
        public GroupIdentType gp_type { get; set; }
        public GroupQuantType quant_type { get; set; }
        public double start { get; set; }
        public double end { get; set; }
    }

    /// <summary>The initial integration settings of a channel.</summary>
    public class cfs_vtic_data
    {
        public int channel_no { get; set; }
        public double start_thresh { get; set; }
        public double end_thresh { get; set; }
        public double start_trend { get; set; }
        public double end_trend { get; set; }
        public double bunch_size { get; set; }
        public IntegrationSuppress suppress { get; set; }
        public bool negative { get; set; }
        public bool force_base { get; set; }
        public double skim_sens { get; set; }
        public double shld_sens { get; set; }
        public double reject_area { get; set; }
        public double reject_hght { get; set; }
        public double reject_width { get; set; }
        public FitMode fit_maxima { get; set; }
        public FitMode fit_valleys { get; set; }
    }

    /// <summary>A timed integration event of a channel (time in seconds).</summary>
    public class cfs_vtie_data
    {
        public int channel_no { get; set; }
        public double tie_time { get; set; }
        public IntegrationEventType tie_event { get; set; }
        public IntegrationEventState tie_state { get; set; }
        public double tie_value { get; set; }
    }
}

namespace Brimerel.Informatics.CDS.Processing
{
    using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

    /// <summary>
    /// Names the workbook column a property stands for when it differs from the property's name.
    /// With UseInformationOnly the column only describes the property (its display entry), and the
    /// property keeps its own name as mapping name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ColumnIDAttribute : Attribute
    {
        public ColumnIDAttribute(string columnID, bool useInformationOnly = false)
        {
            ColumnID = columnID;
            InformationOnly = useInformationOnly;
        }

        public string ColumnID { get; }

        public bool InformationOnly { get; }

        public static string GetColumnID(PropertyInfo property)
        {
            return property.GetCustomAttribute<ColumnIDAttribute>()?.ColumnID;
        }

        public static bool UseInformationOnly(PropertyInfo property)
        {
            return property.GetCustomAttribute<ColumnIDAttribute>()?.InformationOnly ?? false;
        }
    }

    public static class ExtendedDictionaryExtensions
    {
        public static ReadOnlyCollection<cfs_exdd_data> FilterByTableId(this IEnumerable<cfs_exdd_data> columns, uint tableId)
        {
            return new ReadOnlyCollection<cfs_exdd_data>((columns ?? Enumerable.Empty<cfs_exdd_data>()).Where(c => c.TableId == tableId).ToList());
        }
    }

}

namespace Brimerel.Informatics.CDS.Processing.AtlasDataReader
{
    /// <summary>What an entry of a method's calc table stands for.</summary>
    public enum ComponentType
    {
        CM_CALIBRATION_PEAK = 0,
        CM_GROUP = 1,
        CM_MATRIX_PEAK = 2,
    }

}
