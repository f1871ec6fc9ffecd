using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Mivotor.CouloChemIII.Properties;

[DebuggerNonUserCode]
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
internal class Resources
{
    private static ResourceManager resourceMan;

    private static CultureInfo resourceCulture;

    internal Resources()
    {
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static ResourceManager ResourceManager
    {
        get
        {
            if (resourceMan == null)
            {
                ResourceManager resourceManager = new ResourceManager("Mivotor.CouloChemIII.Properties.Resources", typeof(Resources).Assembly);
                resourceMan = resourceManager;
            }
            return resourceMan;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static CultureInfo Culture
    {
        get
        {
            return resourceCulture;
        }
        set
        {
            resourceCulture = value;
        }
    }

    internal static string Acq_while_Autozero
    {
        get
        {
            return ResourceManager.GetString("Acq_while_Autozero", resourceCulture);
        }
    }

    internal static string ae_internalError_expressionHasUndefinedValue
    {
        get
        {
            return ResourceManager.GetString("ae_internalError_expressionHasUndefinedValue", resourceCulture);
        }
    }

    internal static string ae_internalError_requiredParameterMissing
    {
        get
        {
            return ResourceManager.GetString("ae_internalError_requiredParameterMissing", resourceCulture);
        }
    }

    internal static string ae_taskRelSwitch_improperRelayId
    {
        get
        {
            return ResourceManager.GetString("ae_taskRelSwitch_improperRelayId", resourceCulture);
        }
    }

    internal static string ae_taskSetProperty_improperChannelId
    {
        get
        {
            return ResourceManager.GetString("ae_taskSetProperty_improperChannelId", resourceCulture);
        }
    }

    internal static string Cannot_perform_ready_check
    {
        get
        {
            return ResourceManager.GetString("Cannot_perform_ready_check", resourceCulture);
        }
    }

    internal static string Cant_connect
    {
        get
        {
            return ResourceManager.GetString("Cant_connect", resourceCulture);
        }
    }

    internal static string CouloChem_III
    {
        get
        {
            return ResourceManager.GetString("CouloChem_III", resourceCulture);
        }
    }

    internal static string DC_configured
    {
        get
        {
            return ResourceManager.GetString("DC_configured", resourceCulture);
        }
    }

    internal static string demo_file_name
    {
        get
        {
            return ResourceManager.GetString("demo_file_name", resourceCulture);
        }
    }

    internal static string ending_pcc
    {
        get
        {
            return ResourceManager.GetString("ending_pcc", resourceCulture);
        }
    }

    internal static string eos_send_couldNotWriteAllBytes
    {
        get
        {
            return ResourceManager.GetString("eos_send_couldNotWriteAllBytes", resourceCulture);
        }
    }

    internal static string err_ad_smaller_e1pw
    {
        get
        {
            return ResourceManager.GetString("err_ad_smaller_e1pw", resourceCulture);
        }
    }

    internal static string err_cells_off_batch_start
    {
        get
        {
            return ResourceManager.GetString("err_cells_off_batch_start", resourceCulture);
        }
    }

    internal static string err_data_timeout
    {
        get
        {
            return ResourceManager.GetString("err_data_timeout", resourceCulture);
        }
    }

    internal static string err_fail_close_USB
    {
        get
        {
            return ResourceManager.GetString("err_fail_close_USB", resourceCulture);
        }
    }

    internal static string err_fail_open_USB
    {
        get
        {
            return ResourceManager.GetString("err_fail_open_USB", resourceCulture);
        }
    }

    internal static string err_fail_rw_USB
    {
        get
        {
            return ResourceManager.GetString("err_fail_rw_USB", resourceCulture);
        }
    }

    internal static string err_fail_to_USB
    {
        get
        {
            return ResourceManager.GetString("err_fail_to_USB", resourceCulture);
        }
    }

    internal static string err_LocalEdit
    {
        get
        {
            return ResourceManager.GetString("err_LocalEdit", resourceCulture);
        }
    }

    internal static string err_LocalRun
    {
        get
        {
            return ResourceManager.GetString("err_LocalRun", resourceCulture);
        }
    }

    internal static string err_SelftestFailed
    {
        get
        {
            return ResourceManager.GetString("err_SelftestFailed", resourceCulture);
        }
    }

    internal static string err_SelftestRunning
    {
        get
        {
            return ResourceManager.GetString("err_SelftestRunning", resourceCulture);
        }
    }

    internal static string err_ZeroCalibration
    {
        get
        {
            return ResourceManager.GetString("err_ZeroCalibration", resourceCulture);
        }
    }

    internal static string errCode1
    {
        get
        {
            return ResourceManager.GetString("errCode1", resourceCulture);
        }
    }

    internal static string errCode2
    {
        get
        {
            return ResourceManager.GetString("errCode2", resourceCulture);
        }
    }

    internal static string errCodeUnknown
    {
        get
        {
            return ResourceManager.GetString("errCodeUnknown", resourceCulture);
        }
    }

    internal static string Exception_ProcessFrame
    {
        get
        {
            return ResourceManager.GetString("Exception_ProcessFrame", resourceCulture);
        }
    }

    internal static string Exception_reader_thread
    {
        get
        {
            return ResourceManager.GetString("Exception_reader_thread", resourceCulture);
        }
    }

    internal static string Exception_writer_thread
    {
        get
        {
            return ResourceManager.GetString("Exception_writer_thread", resourceCulture);
        }
    }

    internal static string fe_newValue_null
    {
        get
        {
            return ResourceManager.GetString("fe_newValue_null", resourceCulture);
        }
    }

    internal static string hidAcqState
    {
        get
        {
            return ResourceManager.GetString("hidAcqState", resourceCulture);
        }
    }

    internal static string hidAcquisitionDelay
    {
        get
        {
            return ResourceManager.GetString("hidAcquisitionDelay", resourceCulture);
        }
    }

    internal static string hidAutozero
    {
        get
        {
            return ResourceManager.GetString("hidAutozero", resourceCulture);
        }
    }

    internal static string hidCellClean
    {
        get
        {
            return ResourceManager.GetString("hidCellClean", resourceCulture);
        }
    }

    internal static string hidCellCleanDuration
    {
        get
        {
            return ResourceManager.GetString("hidCellCleanDuration", resourceCulture);
        }
    }

    internal static string hidCellCleanPotential
    {
        get
        {
            return ResourceManager.GetString("hidCellCleanPotential", resourceCulture);
        }
    }

    internal static string hidCellPotential
    {
        get
        {
            return ResourceManager.GetString("hidCellPotential", resourceCulture);
        }
    }

    internal static string hidCellState
    {
        get
        {
            return ResourceManager.GetString("hidCellState", resourceCulture);
        }
    }

    internal static string hidCmdString
    {
        get
        {
            return ResourceManager.GetString("hidCmdString", resourceCulture);
        }
    }

    internal static string hidData_Collection_Rate
    {
        get
        {
            return ResourceManager.GetString("hidData_Collection_Rate", resourceCulture);
        }
    }

    internal static string hidDuration
    {
        get
        {
            return ResourceManager.GetString("hidDuration", resourceCulture);
        }
    }

    internal static string hidECD
    {
        get
        {
            return ResourceManager.GetString("hidECD", resourceCulture);
        }
    }

    internal static string hidECDchannel
    {
        get
        {
            return ResourceManager.GetString("hidECDchannel", resourceCulture);
        }
    }

    internal static string hidFilterConstant
    {
        get
        {
            return ResourceManager.GetString("hidFilterConstant", resourceCulture);
        }
    }

    internal static string hidFirmwareVersion
    {
        get
        {
            return ResourceManager.GetString("hidFirmwareVersion", resourceCulture);
        }
    }

    internal static string hidGainRange
    {
        get
        {
            return ResourceManager.GetString("hidGainRange", resourceCulture);
        }
    }

    internal static string hidGuardCell
    {
        get
        {
            return ResourceManager.GetString("hidGuardCell", resourceCulture);
        }
    }

    internal static string hidGuardCellClean
    {
        get
        {
            return ResourceManager.GetString("hidGuardCellClean", resourceCulture);
        }
    }

    internal static string hidGuardCellCleanDuration
    {
        get
        {
            return ResourceManager.GetString("hidGuardCellCleanDuration", resourceCulture);
        }
    }

    internal static string hidGuardCellCleanPotential
    {
        get
        {
            return ResourceManager.GetString("hidGuardCellCleanPotential", resourceCulture);
        }
    }

    internal static string hidGuardCellCurrent
    {
        get
        {
            return ResourceManager.GetString("hidGuardCellCurrent", resourceCulture);
        }
    }

    internal static string hidGuardCellPotential
    {
        get
        {
            return ResourceManager.GetString("hidGuardCellPotential", resourceCulture);
        }
    }

    internal static string hidInput
    {
        get
        {
            return ResourceManager.GetString("hidInput", resourceCulture);
        }
    }

    internal static string hidLastErrorCode
    {
        get
        {
            return ResourceManager.GetString("hidLastErrorCode", resourceCulture);
        }
    }

    internal static string hidLastErrorText
    {
        get
        {
            return ResourceManager.GetString("hidLastErrorText", resourceCulture);
        }
    }

    internal static string hidMode
    {
        get
        {
            return ResourceManager.GetString("hidMode", resourceCulture);
        }
    }

    internal static string hidNotReadyCauses
    {
        get
        {
            return ResourceManager.GetString("hidNotReadyCauses", resourceCulture);
        }
    }

    internal static string hidOff
    {
        get
        {
            return ResourceManager.GetString("hidOff", resourceCulture);
        }
    }

    internal static string hidOffset
    {
        get
        {
            return ResourceManager.GetString("hidOffset", resourceCulture);
        }
    }

    internal static string hidOn
    {
        get
        {
            return ResourceManager.GetString("hidOn", resourceCulture);
        }
    }

    internal static string hidOutputVoltage
    {
        get
        {
            return ResourceManager.GetString("hidOutputVoltage", resourceCulture);
        }
    }

    internal static string hidPostCellCleanDuration
    {
        get
        {
            return ResourceManager.GetString("hidPostCellCleanDuration", resourceCulture);
        }
    }

    internal static string hidPulseWidth
    {
        get
        {
            return ResourceManager.GetString("hidPulseWidth", resourceCulture);
        }
    }

    internal static string hidRelay
    {
        get
        {
            return ResourceManager.GetString("hidRelay", resourceCulture);
        }
    }

    internal static string hidSecondCell
    {
        get
        {
            return ResourceManager.GetString("hidSecondCell", resourceCulture);
        }
    }

    internal static string hidStateI
    {
        get
        {
            return ResourceManager.GetString("hidStateI", resourceCulture);
        }
    }

    internal static string hidStateR
    {
        get
        {
            return ResourceManager.GetString("hidStateR", resourceCulture);
        }
    }

    internal static string hidString
    {
        get
        {
            return ResourceManager.GetString("hidString", resourceCulture);
        }
    }

    internal static string hidTempCtrl
    {
        get
        {
            return ResourceManager.GetString("hidTempCtrl", resourceCulture);
        }
    }

    internal static string hidTemperature
    {
        get
        {
            return ResourceManager.GetString("hidTemperature", resourceCulture);
        }
    }

    internal static string hidTemperature_Nominal
    {
        get
        {
            return ResourceManager.GetString("hidTemperature_Nominal", resourceCulture);
        }
    }

    internal static string hidWaitForTempReady
    {
        get
        {
            return ResourceManager.GetString("hidWaitForTempReady", resourceCulture);
        }
    }

    internal static string legal_FilterConstantDCs
    {
        get
        {
            return ResourceManager.GetString("legal_FilterConstantDCs", resourceCulture);
        }
    }

    internal static string msg_SelftestCompleted
    {
        get
        {
            return ResourceManager.GetString("msg_SelftestCompleted", resourceCulture);
        }
    }

    internal static string msg_SelftestSkipped
    {
        get
        {
            return ResourceManager.GetString("msg_SelftestSkipped", resourceCulture);
        }
    }

    internal static string nrc4
    {
        get
        {
            return ResourceManager.GetString("nrc4", resourceCulture);
        }
    }

    internal static string nrc5
    {
        get
        {
            return ResourceManager.GetString("nrc5", resourceCulture);
        }
    }

    internal static string nrc6
    {
        get
        {
            return ResourceManager.GetString("nrc6", resourceCulture);
        }
    }

    internal static string overwriting_demo_file
    {
        get
        {
            return ResourceManager.GetString("overwriting_demo_file", resourceCulture);
        }
    }

    internal static string Pulse_configured
    {
        get
        {
            return ResourceManager.GetString("Pulse_configured", resourceCulture);
        }
    }

    internal static string Reading_from_demo_file
    {
        get
        {
            return ResourceManager.GetString("Reading_from_demo_file", resourceCulture);
        }
    }

    internal static string recommended_DCRs
    {
        get
        {
            return ResourceManager.GetString("recommended_DCRs", resourceCulture);
        }
    }

    internal static string recommended_Step
    {
        get
        {
            return ResourceManager.GetString("recommended_Step", resourceCulture);
        }
    }

    internal static string SEHException_ProcessFrame
    {
        get
        {
            return ResourceManager.GetString("SEHException_ProcessFrame", resourceCulture);
        }
    }

    internal static string SEHException_reader_thread
    {
        get
        {
            return ResourceManager.GetString("SEHException_reader_thread", resourceCulture);
        }
    }

    internal static string SEHException_writer_thread
    {
        get
        {
            return ResourceManager.GetString("SEHException_writer_thread", resourceCulture);
        }
    }

    internal static string SN_unexpected
    {
        get
        {
            return ResourceManager.GetString("SN_unexpected", resourceCulture);
        }
    }

    internal static string starting_cell_clean
    {
        get
        {
            return ResourceManager.GetString("starting_cell_clean", resourceCulture);
        }
    }

    internal static string Starting_firmware_download
    {
        get
        {
            return ResourceManager.GetString("Starting_firmware_download", resourceCulture);
        }
    }

    internal static string starting_gcc
    {
        get
        {
            return ResourceManager.GetString("starting_gcc", resourceCulture);
        }
    }

    internal static string starting_pcc
    {
        get
        {
            return ResourceManager.GetString("starting_pcc", resourceCulture);
        }
    }

    internal static string stopped_cell_clean
    {
        get
        {
            return ResourceManager.GetString("stopped_cell_clean", resourceCulture);
        }
    }

    internal static string stopped_gcc
    {
        get
        {
            return ResourceManager.GetString("stopped_gcc", resourceCulture);
        }
    }

    internal static string TO_configured
    {
        get
        {
            return ResourceManager.GetString("TO_configured", resourceCulture);
        }
    }

    internal static string TO_not_configured
    {
        get
        {
            return ResourceManager.GetString("TO_not_configured", resourceCulture);
        }
    }

    internal static string undefined_value
    {
        get
        {
            return ResourceManager.GetString("undefined_value", resourceCulture);
        }
    }

    internal static string unknown_error_code
    {
        get
        {
            return ResourceManager.GetString("unknown_error_code", resourceCulture);
        }
    }

    internal static string unknown_response
    {
        get
        {
            return ResourceManager.GetString("unknown_response", resourceCulture);
        }
    }

    internal static string warn_CannotChangeDCR
    {
        get
        {
            return ResourceManager.GetString("warn_CannotChangeDCR", resourceCulture);
        }
    }

    internal static string warn_minutewrap
    {
        get
        {
            return ResourceManager.GetString("warn_minutewrap", resourceCulture);
        }
    }

    internal static string warn_timestamp
    {
        get
        {
            return ResourceManager.GetString("warn_timestamp", resourceCulture);
        }
    }

    internal static string writing_demo_file
    {
        get
        {
            return ResourceManager.GetString("writing_demo_file", resourceCulture);
        }
    }
}
