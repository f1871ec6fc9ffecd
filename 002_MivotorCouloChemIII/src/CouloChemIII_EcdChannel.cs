/*
 * Wraps one electrochemical detector signal channel for the host data system and holds the
 * settings for both the DC and pulse modes. Create builds the channel, its signal type and every
 * property, and hooks the handlers. After that, the Driver calls Connect, the cell-cleaning
 * methods, StorePoint and the value setters. A DC-mode property change is sent to the hardware at
 * once as a "DC:..." command for channel 1 or 2. A pulse-mode change is only buffered in an
 * m_new_* field, and On_Sync sends all pulse settings together as one "PULSE:DOWNLOAD" command.
 * Create must run first, because every handler and accessor goes through the channel and DDK it
 * stores.
 */
using System;
using System.Diagnostics;
using System.Globalization;

using Mivotor.Common;
using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.DDK;

using Mivotor.CouloChemIII.Properties;

namespace Mivotor.CouloChemIII
{
    // CouloChemIII ECD signal channel
    // (= CubeDevice signal channel with "CouloChem III" specific additions to it)
    internal class CouloChemIII_EcdChannel
    {
        #region members

        // The reference to the device is encapsulated in a Device object
        // for convenience.
        private IChannel m_dev;

        // We can also store a reference to our Driver object for easier
        // access.
        private readonly Driver m_driver;

        // Channel number (1 indexed)
        private uint m_channel_id;

        //
        // DDK instance, used for creating the data types of the
        // pulse mode properties
        //
        private IDDK m_ddk;
        
        // constant factor: signal = signalFactor * data.
        private double m_signalFactor;

        // signal value limits in V
        // if the minimum and maximum values are changed
        // then the signal value limits must also be changed
        private readonly double m_signalMinimum = -2147.4; // = (Int32.MinValue + 1) / 10^6
        /// <summary>
        /// These bounds, with three decimals, define m_signalType in Create. StorePoint separately
        /// clamps its scaled value to the full Int32 range before handing it to the channel.
        /// </summary>
        private readonly double m_signalMaximum = +2147.4; // = (Int32.MaxValue + 0) / 10^6

        // helper to remove timestamp jitter from hardware
        private readonly TimeStampFixer m_timeStampFixer;

        // (signal property data type)
        // used to create the signal symbol and the signal data type property
        private ITypeDouble m_signalType;

        //
        // cell potential (specified in mV)
        //
        private IDoubleProperty m_prop_Potential;
        /// <summary>
        /// StartCellCleaning fills this with the cell potential before switching to the cleaning
        /// potential. StopCellCleaning sends it back only when it is non-null.
        /// </summary>
        private double? m_previous_Potential = null;

        // cell cleaning
        private IIntProperty m_prop_CellClean;
        /// <summary>
        /// The cleaning potential (mV) and duration (s) are read only by StartCellCleaning. Their
        /// set handlers just store the new value and send nothing to the hardware.
        /// </summary>
        private IDoubleProperty m_prop_CellCleanPotential;
        private IDoubleProperty m_prop_CellCleanDuration;

        // DC mode
        private IDoubleProperty m_prop_FilterConstantDC;
        /// <summary>
        /// The DC gain range holds an index into the named values built in Create, not a current in
        /// amperes. On_SetGainRangeDC sends the index unchanged.
        /// </summary>
        private IIntProperty m_prop_GainRangeDC;
        private IDoubleProperty m_prop_OffsetDC;
        private IDoubleProperty m_prop_OutputVoltageDC;

        // pulse mode
        private IDoubleProperty m_prop_OffsetPulse;
        private IDoubleProperty m_prop_OutputVoltagePulse;
        /// <summary>
        /// The pulse potentials are in mV and the pulse widths in ms. Their handlers round to whole
        /// numbers, and On_Sync sends them in a fixed order: widths first, then potentials.
        /// </summary>
        private IDoubleProperty m_prop_E1Potential;
        private IDoubleProperty m_prop_E1PulseWidth;
        private IDoubleProperty m_prop_E2Potential;
        private IDoubleProperty m_prop_E2PulseWidth;
        private IDoubleProperty m_prop_E3Potential;
        private IDoubleProperty m_prop_E3PulseWidth;
        private IDoubleProperty m_prop_E4Potential;
        private IDoubleProperty m_prop_E4PulseWidth;
        private IDoubleProperty m_prop_AcquisitionDelay;
        /// <summary>
        /// The pulse filter and pulse gain are int indexes. Unlike the DC filter constant, they are
        /// not converted but go into the download string as they are.
        /// </summary>
        private IIntProperty m_prop_FilterConstantPulse;
        private IIntProperty m_prop_GainRangePulse;

        #endregion members

        #region Package-private (Driver Internal) Methods

        // construct the device
        public CouloChemIII_EcdChannel(Driver driver)
        {
            // copy driver
            m_driver = driver;
            // The fixer is created once per channel and keeps its state across acquisitions.
            // SetDesiredIntervalMs passes the update interval to it, and StorePoint runs every
            // point through it.
            m_timeStampFixer = new TimeStampFixer();
        }

        // DDK Callback: create the device
        // called during load system
        public void Create(
            IDDK ddk,
            string     deviceName,
            string     signalUnit,
            double     signalFactor,
            uint       channel_id )
        {
            // signal data type
            m_signalType = ddk.CreateDouble(m_signalMinimum, m_signalMaximum, 3);
            // The unit comes from the caller. This same type object is then handed to
            // CreateChannel, so the channel signal uses the range and unit set here.
            m_signalType.Unit = signalUnit;

            // Transformation constant Coulochem DACs to Torrerix
            double dacConstant = 1.0e6;

            // calc constant factor (as editable member)
            m_signalFactor = 1.0 / dacConstant * signalFactor;

            // create channel
            m_dev = ddk.CreateChannel( deviceName, Resources.hidECDchannel,
                m_signalType );

            // we need the integrator
            m_dev.NeedsIntegration = true;

            // These physical quantities are used for determining the automatic
            // update interval, which is the minimum of
            // 1. how often the bottleneck for data acquisition (electrometer/ADC)
            //    can actually provide measurements.
            //    Rates are provided for pulse quantity and current.
            // 2. 1 / (10*peak width)
            if (Driver.Cfg.IsDcMode())
            {
                // If both mode checks return true, the pulse branch runs last and "Charge" wins.
                // If neither does, PhysicalQuantity is not set by this method at all.
                m_dev.PhysicalQuantity = "Current";
            }
            if (Driver.Cfg.IsPulseMode())
            {
                m_dev.PhysicalQuantity = "Charge";
            }

            ((IDevice)m_dev).SetOwner(Driver.Main.Device);

            // create drift and noise calculators with default parameter values
            m_dev.CreateNoiseDriftCalculator(
                    0.1, // noise: temporal distance (Minutes)
                    3.0, // drift: temporal distance (Minutes)
                    0.03, // scaling factor
                    2.0, // scaling min peak width
                    2,   // number of buckets (deprecated)
                    0.8, // low percentile
                    20.0, // max percentile (deprecated)
                    1);    // percentile bucket interval (deprecated)

            // save channel number, and ddk for member methods
            m_channel_id = channel_id;
            // CreateSignalItems reads m_ddk and runs at the end of this method, so this assignment
            // has to stay ahead of that call.
            m_ddk = ddk;

            // adjust TimeStepFactor and ~Divisor properties (Read-Only, no name, hides from GUI)
            Device.TimeStepFactorProperty.DataType.Minimum = 1;
            Device.TimeStepFactorProperty.DataType.Maximum = 1;
            Device.TimeStepFactorProperty.Writeable = false; // GUI only
            // Equal minimum and maximum pin each value: the factor range allows only 1 and the
            // divisor range only 10. With Writeable false, the GUI cannot change either one.
            Device.TimeStepDivisorProperty.DataType.Minimum = 10;
            Device.TimeStepDivisorProperty.DataType.Maximum = 10;
            Device.TimeStepDivisorProperty.Writeable = false; // GUI only

            //
            // create cell cleaning properties
            //
            ITypeDouble cellpot_tp = ddk.CreateDouble(-2000, 2000, 0);
            // The cell potential range is -2000..2000 mV with no decimals. On_SetPotential also
            // rounds to a whole number before sending, so 12.5 becomes 13.
            cellpot_tp.Unit = PhysicalUnits.
                GetNonLocalizedName(Mivotor.Common.PhysicalUnits.Unit.Millivolts);
            m_prop_Potential = Device.CreateProperty("Potential",
                Resources.hidCellPotential,
                cellpot_tp);
            m_prop_Potential.Update(50);
            m_prop_Potential.OnSetProperty
                += new SetPropertyEventHandler(On_SetPotential);
            // In pulse mode every DC-mode property here is hidden from the symbol table, and
            // CreateSignalItems hides every pulse-mode property in DC mode. The table therefore
            // shows only the settings of the configured mode.
            m_prop_Potential.ExcludeFromSymbolTable = Driver.Cfg.IsPulseMode(); // cubedevices
            if (Driver.Cfg.IsDcMode())
            {
                // The cell potential is shown in the channel info only in DC mode. In pulse mode
                // the E1..E4 potentials take its place.
                Device.AddPropertyToChannelInfo(m_prop_Potential);
            }

            // CellClean is a two-value switch. StartCellCleaning starts a cleaning only when it
            // reads exactly 1.
            ITypeInt cellclean_tp = ddk.CreateInt(0,1);
            cellclean_tp.AddNamedValue("Off",0);
            cellclean_tp.AddNamedValue("On",1);
            m_prop_CellClean = Device.CreateProperty("CellClean",
                Resources.hidCellClean,
                cellclean_tp);
            m_prop_CellClean.Update(0);
            // Changes to the cleaning switch are audited at Operational level, like both filter
            // constants. The gain, offset and output voltage properties use Analytical.
            m_prop_CellClean.AuditLevel = AuditLevel.Operational;
            m_prop_CellClean.OnSetProperty
                += new SetPropertyEventHandler(On_SetCellClean);
            m_prop_CellClean.ExcludeFromSymbolTable = Driver.Cfg.IsPulseMode(); // cubedevices

            // The cleaning potential shares the cell potential range. StartCellCleaning sends it
            // truncated to int, with the same DC:POTL command the normal potential uses.
            ITypeDouble cellclpot_tp = ddk.CreateDouble(-2000, 2000, 0);
            cellclpot_tp.Unit = PhysicalUnits.
                GetNonLocalizedName(Mivotor.Common.PhysicalUnits.Unit.Millivolts);
            m_prop_CellCleanPotential = Device.CreateProperty("CellCleanPotential",
                Resources.hidCellCleanPotential,
                cellclpot_tp);
            m_prop_CellCleanPotential.Update(0.0);
            m_prop_CellCleanPotential.OnSetProperty
                += new SetPropertyEventHandler(On_SetCellCleanPotential);
            m_prop_CellCleanPotential.ExcludeFromSymbolTable = Driver.Cfg.IsPulseMode(); // cubedevices

            // The duration is limited to 1..120 s with one decimal. StartCellCleaning returns it
            // to the caller as the cleaning time, and its own check for a value above 0 always
            // holds inside this range.
            ITypeDouble cellcldur_tp = ddk.CreateDouble(1,120,1);
            cellcldur_tp.Unit = PhysicalUnits.
                GetNonLocalizedName(Mivotor.Common.PhysicalUnits.Unit.Seconds);
            m_prop_CellCleanDuration = Device.CreateProperty("CellCleanDuration",
                Resources.hidCellCleanDuration,
                cellcldur_tp);
            m_prop_CellCleanDuration.Update(1.0);
            m_prop_CellCleanDuration.OnSetProperty
                += new SetPropertyEventHandler(On_SetCellCleanDuration);
            m_prop_CellCleanDuration.ExcludeFromSymbolTable = Driver.Cfg.IsPulseMode(); // cubedevices

            //
            // Filter constants are measured in seconds.
            ITypeDouble fc_tp = ddk.CreateDouble(0.2, 10.0, 1);
            // These are the legal filter constants in seconds. CheckFilterConstantDC compares
            // against the same six numbers, and On_SetFilterConstantDC maps them to codes, so all
            // three places must change together.
            double[] scrValues = { 0.2, 0.5, 1, 2, 5, 10 };
            fc_tp.LegalValues = scrValues;
            for (int chartIndex = 0; chartIndex < scrValues.GetLength(0); chartIndex++)
            {
                // Each legal value is added as a named value with an empty name.
                fc_tp.AddNamedValue("", (double)(scrValues.GetValue(chartIndex)));
            }
            fc_tp.Unit = PhysicalUnits.
                GetNonLocalizedName(Mivotor.Common.PhysicalUnits.Unit.Seconds);
            m_prop_FilterConstantDC = Device.CreateProperty("FilterConstant",
                Resources.hidFilterConstant,
                fc_tp);
            m_prop_FilterConstantDC.AuditLevel = AuditLevel.Operational;
            // The default is 5 s, which On_SetFilterConstantDC would send as code 5 (5 × 10 = 50 →
            // 5).
            m_prop_FilterConstantDC.Update(5.0);
            m_prop_FilterConstantDC.OnSetProperty
                += new SetPropertyEventHandler(On_SetFilterConstantDC);
            // The preflight handler only reports an illegal value through an audit message. At run
            // time the set handler checks again and sends nothing when the check fails.
            m_prop_FilterConstantDC.OnPreflightSetProperty
                += new SetPropertyEventHandler(
                On_PreflightSetFilterConstantDC);
            m_prop_FilterConstantDC.ExcludeFromSymbolTable = Driver.Cfg.IsPulseMode(); // cubedevices

            // The int value is the position in the named list below, from "10pA" at 0 up to "1mA"
            // at 24.
            ITypeInt gr_tp = ddk.CreateInt(0, 24);
            // Gain ranges are measured in Amperes.
            gr_tp.AddNamedValue("10pA", 0);
            gr_tp.AddNamedValue("20pA", 1);
            gr_tp.AddNamedValue("50pA", 2);
            gr_tp.AddNamedValue("100pA", 3);
            gr_tp.AddNamedValue("200pA", 4);
            gr_tp.AddNamedValue("500pA", 5);
            gr_tp.AddNamedValue("1nA", 6);
            gr_tp.AddNamedValue("2nA", 7);
            gr_tp.AddNamedValue("5nA", 8);
            gr_tp.AddNamedValue("10nA", 9);
            gr_tp.AddNamedValue("20nA", 10);
            gr_tp.AddNamedValue("50nA", 11);
            gr_tp.AddNamedValue("100nA", 12);
            gr_tp.AddNamedValue("200nA", 13);
            gr_tp.AddNamedValue("500nA", 14);
            gr_tp.AddNamedValue("1uA", 15);
            gr_tp.AddNamedValue("2uA", 16);
            gr_tp.AddNamedValue("5uA", 17);
            gr_tp.AddNamedValue("10uA", 18);
            gr_tp.AddNamedValue("20uA", 19);
            gr_tp.AddNamedValue("50uA", 20);
            gr_tp.AddNamedValue("100uA", 21);
            gr_tp.AddNamedValue("200uA", 22);
            gr_tp.AddNamedValue("500uA", 23);
            gr_tp.AddNamedValue("1mA", 24);
            m_prop_GainRangeDC = Device.CreateProperty("GainRange",
                Resources.hidGainRange,
                gr_tp);
            m_prop_GainRangeDC.AuditLevel = AuditLevel.Analytical;
            // The default index is 21, which is named "100uA".
            m_prop_GainRangeDC.Update(21);
            m_prop_GainRangeDC.OnSetProperty
                += new SetPropertyEventHandler(On_SetGainRangeDC);
            m_prop_GainRangeDC.ExcludeFromSymbolTable = Driver.Cfg.IsPulseMode(); // cubedevices

            // The offset is a percentage from -50 to 50. On_SetOffsetDC rounds it to a whole
            // number, for example -12.5 → -13.
            ITypeDouble offset_tp = ddk.CreateDouble(-50, 50, 0);
            offset_tp.Unit = PhysicalUnits.
                GetNonLocalizedName(Mivotor.Common.PhysicalUnits.Unit.Percent);
            m_prop_OffsetDC = Device.CreateProperty("Offset",
                Resources.hidOffset,
                offset_tp);
            m_prop_OffsetDC.AuditLevel = AuditLevel.Analytical;
            m_prop_OffsetDC.Update(0.0);
            m_prop_OffsetDC.OnSetProperty
                += new SetPropertyEventHandler(On_SetOffsetDC);
            m_prop_OffsetDC.ExcludeFromSymbolTable = Driver.Cfg.IsPulseMode(); // cubedevices

            ITypeDouble ov_tp = ddk.CreateDouble(-1, 1, 1);
            // These are the four legal output voltages. On_SetOutputVoltageDC multiplies by ten
            // and maps -10, -1, 1 and 10 to hardware codes 0..3.
            double[] validOutputVoltages = { -1, -0.1, 0.1, 1 };
            ov_tp.LegalValues = validOutputVoltages;
            for (int chartIndex = 0; chartIndex < validOutputVoltages.GetLength(0); chartIndex++)
            {
                ov_tp.AddNamedValue("", (double)(validOutputVoltages.GetValue(chartIndex)));
            }
            ov_tp.Unit = PhysicalUnits.
                GetNonLocalizedName(Mivotor.Common.PhysicalUnits.Unit.Volts);
            m_prop_OutputVoltageDC = Device.CreateProperty("OutputVoltage",
                Resources.hidOutputVoltage ,
                ov_tp);
            m_prop_OutputVoltageDC.AuditLevel = AuditLevel.Analytical;
            m_prop_OutputVoltageDC.Update(1.0); // 1V
            m_prop_OutputVoltageDC.OnSetProperty
                += new SetPropertyEventHandler(On_SetOutputVoltageDC);
            m_prop_OutputVoltageDC.ExcludeFromSymbolTable = Driver.Cfg.IsPulseMode(); // cubedevices

            //
            // General System Events
            //
            Device.OnPreflightSync += new PreflightEventHandler(On_PreflightSync);
            Device.OnTransferPreflightToRun += new PreflightEventHandler(On_PreflightToRun);

            //
            // create the statecommands
            //
            Device.AcquisitionOnCommand.OnCommand += new CommandEventHandler(On_AcquisitionOn);
            // Acquisition on starts the channel in the communication layer and records the start
            // retention time. Its preflight compares the assigned step with 1/DCR.
            Device.AcquisitionOnCommand.OnPreflightCommand += new CommandEventHandler(OnPreflight_AcquisitionOn);
            Device.AcquisitionOffCommand.OnCommand += new CommandEventHandler(On_AcquisitionOff);
            Device.AcquisitionOffCommand.OnPreflightCommand += new CommandEventHandler(OnPreflight_AcquisitionOff);

            //
            // create event handles to be called when acquisition is on/off
            //
            Device.OnDataFinished +=
                new DataFinishedEventHandler(On_DataFinished);
            // On_DataFinished stops the channel. On_Sync is where the buffered pulse-mode settings
            // are finally sent to the hardware.
            Device.OnSync +=
                new RuntimeEventHandler(On_Sync);

            //
            // Audit Levels
            //

            // audit changes as structural changes for
            // - signal factor
            // - time step factor
            // - ...
            // Structural changes during a sequence could break compatibility
            // with the sample log file.
            Device.SignalFactorProperty    .AuditLevel = AuditLevel.Structural;
            Device.TimeStepFactorProperty  .AuditLevel = AuditLevel.Structural;
            Device.TimeStepDivisorProperty .AuditLevel = AuditLevel.Structural;
            Device.AcquisitionStateProperty.AuditLevel = AuditLevel.Structural;

            //
            // define default step size of channel
            //
            Device.StepProperty.Update(0.4); // 2.5 Hz
            Device.AverageProperty.Update(0); // none

            //
            // the signal item properties must
            // already be created before the connect function is called
            //
            CreateSignalItems();
        }


        // create the pulse mode properties
        private void CreateSignalItems()
        {
            // data types for the properties
            ITypeDouble cellpot_tp = m_ddk.CreateDouble(-2000, 2000, 0);
            // The pulse-mode properties are built from the m_ddk saved by Create. All four
            // potentials share one type with the same -2000..2000 mV range as the DC cell
            // potential.
            cellpot_tp.Unit = PhysicalUnits.
                GetNonLocalizedName(PhysicalUnits.Unit.Millivolts);

            // Pulse width limits are 5..1000 ms for E1, 4..1000 ms for E2 and 0..1000 ms for E3
            // and E4, because E4 reuses the E3 type (pw3_tp).
            ITypeDouble pw1_tp = m_ddk.CreateDouble(5, 1000, 0);
            pw1_tp.Unit = PhysicalUnits.
                GetNonLocalizedName(PhysicalUnits.Unit.Milliseconds);
            ITypeDouble pw2_tp = m_ddk.CreateDouble(4, 1000, 0);
            pw2_tp.Unit = PhysicalUnits.
                GetNonLocalizedName(PhysicalUnits.Unit.Milliseconds);
            ITypeDouble pw3_tp = m_ddk.CreateDouble(0, 1000, 0);
            pw3_tp.Unit = PhysicalUnits.
                GetNonLocalizedName(PhysicalUnits.Unit.Milliseconds);

            // Each pulse-mode set handler only records the new value in an m_new_* field. The
            // value reaches the hardware at the next On_Sync, inside one combined download.
            m_prop_E1Potential = Device.CreateProperty("E1_Potential",
                Resources.hidCellPotential,
                cellpot_tp);
            // Defaults for E1..E4 are 200, -1000, 600 and -100 mV, with widths of 500, 10, 1 and
            // 10 ms.
            m_prop_E1Potential.Update(200);
            m_prop_E1Potential.OnSetProperty
                += new SetPropertyEventHandler(On_SetE1Potential);
            m_prop_E1Potential.ExcludeFromSymbolTable = Driver.Cfg.IsDcMode(); // cubedevices

            m_prop_E1PulseWidth = Device.CreateProperty("E1_PulseWidth",
                Resources.hidPulseWidth,
                pw1_tp);
            m_prop_E1PulseWidth.Update(500);
            m_prop_E1PulseWidth.OnSetProperty
                += new SetPropertyEventHandler(On_SetE1PulseWidth);
            m_prop_E1PulseWidth.ExcludeFromSymbolTable = Driver.Cfg.IsDcMode(); // cubedevices

            //
            m_prop_E2Potential = Device.CreateProperty("E2_Potential",
                Resources.hidCellPotential,
                cellpot_tp);
            m_prop_E2Potential.Update(-1000);
            m_prop_E2Potential.OnSetProperty
                += new SetPropertyEventHandler(On_SetE2Potential);
            m_prop_E2Potential.ExcludeFromSymbolTable = Driver.Cfg.IsDcMode(); // cubedevices

            m_prop_E2PulseWidth = Device.CreateProperty("E2_PulseWidth",
                Resources.hidPulseWidth,
                pw2_tp);
            m_prop_E2PulseWidth.Update(10);
            m_prop_E2PulseWidth.OnSetProperty
                += new SetPropertyEventHandler(On_SetE2PulseWidth);
            m_prop_E2PulseWidth.ExcludeFromSymbolTable = Driver.Cfg.IsDcMode(); // cubedevices

            //
            m_prop_E3Potential = Device.CreateProperty("E3_Potential",
                Resources.hidCellPotential,
                cellpot_tp);
            m_prop_E3Potential.Update(600);
            m_prop_E3Potential.OnSetProperty
                += new SetPropertyEventHandler(On_SetE3Potential);
            m_prop_E3Potential.ExcludeFromSymbolTable = Driver.Cfg.IsDcMode(); // cubedevices

            m_prop_E3PulseWidth = Device.CreateProperty("E3_PulseWidth",
                Resources.hidPulseWidth,
                pw3_tp);
            m_prop_E3PulseWidth.Update(1);
            m_prop_E3PulseWidth.OnSetProperty
                += new SetPropertyEventHandler(On_SetE3PulseWidth);
            m_prop_E3PulseWidth.ExcludeFromSymbolTable = Driver.Cfg.IsDcMode(); // cubedevices

            //
            m_prop_E4Potential = Device.CreateProperty("E4_Potential",
                Resources.hidCellPotential,
                cellpot_tp);
            m_prop_E4Potential.Update(-100);
            m_prop_E4Potential.OnSetProperty
                += new SetPropertyEventHandler(On_SetE4Potential);
            m_prop_E4Potential.ExcludeFromSymbolTable = Driver.Cfg.IsDcMode(); // cubedevices

            m_prop_E4PulseWidth = Device.CreateProperty("E4_PulseWidth",
                Resources.hidPulseWidth,
                pw3_tp);
            m_prop_E4PulseWidth.Update(10);
            m_prop_E4PulseWidth.OnSetProperty
                += new SetPropertyEventHandler(On_SetE4PulseWidth);
            m_prop_E4PulseWidth.ExcludeFromSymbolTable = Driver.Cfg.IsDcMode(); // cubedevices

            //
            // acquisition delay
            //
            ITypeDouble ad_tp = m_ddk.CreateDouble(0, 995, 0);
            // The acquisition delay runs from 0 to 995 ms. On_PreflightSync warns when the E1
            // width is below delay + 5, and 995 + 5 is exactly the 1000 ms width maximum.
            ad_tp.Unit = PhysicalUnits.
                GetNonLocalizedName(PhysicalUnits.Unit.Milliseconds);
            m_prop_AcquisitionDelay = Device.CreateProperty("AcquisitionDelay",
                Resources.hidAcquisitionDelay,
                ad_tp);
            // The 300 ms default passes that check against the 500 ms E1 default, since 500 is not
            // below 305.
            m_prop_AcquisitionDelay.Update(300);
            m_prop_AcquisitionDelay.OnSetProperty
                += new SetPropertyEventHandler(On_AcquisitionDelay);
            m_prop_AcquisitionDelay.ExcludeFromSymbolTable = Driver.Cfg.IsDcMode(); // cubedevices

            //
            ITypeInt fc_tp = m_ddk.CreateInt(0, 3);
            // The pulse filter is a level from 0 (None) to 3 (High). The index goes into the
            // download string; no seconds are involved, unlike the DC filter.
            fc_tp.AddNamedValue("None", 0);
            fc_tp.AddNamedValue("Low", 1);
            fc_tp.AddNamedValue("Medium", 2);
            fc_tp.AddNamedValue("High", 3);
            m_prop_FilterConstantPulse = Device.CreateProperty("FilterConstantPulse",
                Resources.hidFilterConstant,
                fc_tp);
            m_prop_FilterConstantPulse.AuditLevel = AuditLevel.Operational;
            m_prop_FilterConstantPulse.Update(0); // none
            m_prop_FilterConstantPulse.OnSetProperty
                += new SetPropertyEventHandler(On_SetFilterConstantPulse);
            m_prop_FilterConstantPulse.ExcludeFromSymbolTable = Driver.Cfg.IsDcMode(); // cubedevices

            // The charge ranges follow the current ranges index for index up to 24 and add three
            // more steps up to "10mC" at 27.
            ITypeInt gr2_tp = m_ddk.CreateInt(0, 27);
            gr2_tp.AddNamedValue("10pC", 0);
            gr2_tp.AddNamedValue("20pC", 1);
            gr2_tp.AddNamedValue("50pC", 2);
            gr2_tp.AddNamedValue("100pC", 3);
            gr2_tp.AddNamedValue("200pC", 4);
            gr2_tp.AddNamedValue("500pC", 5);
            gr2_tp.AddNamedValue("1nC", 6);
            gr2_tp.AddNamedValue("2nC", 7);
            gr2_tp.AddNamedValue("5nC", 8);
            gr2_tp.AddNamedValue("10nC", 9);
            gr2_tp.AddNamedValue("20nC", 10);
            gr2_tp.AddNamedValue("50nC", 11);
            gr2_tp.AddNamedValue("100nC", 12);
            gr2_tp.AddNamedValue("200nC", 13);
            gr2_tp.AddNamedValue("500nC", 14);
            gr2_tp.AddNamedValue("1uC", 15);
            gr2_tp.AddNamedValue("2uC", 16);
            gr2_tp.AddNamedValue("5uC", 17);
            gr2_tp.AddNamedValue("10uC", 18);
            gr2_tp.AddNamedValue("20uC", 19);
            gr2_tp.AddNamedValue("50uC", 20);
            gr2_tp.AddNamedValue("100uC", 21);
            gr2_tp.AddNamedValue("200uC", 22);
            gr2_tp.AddNamedValue("500uC", 23);
            gr2_tp.AddNamedValue("1mC", 24);
            gr2_tp.AddNamedValue("2mC", 25);
            gr2_tp.AddNamedValue("5mC", 26);
            gr2_tp.AddNamedValue("10mC", 27);
            m_prop_GainRangePulse = Device.CreateProperty("GainRangePulse",
                Resources.hidGainRange,
                gr2_tp);
            m_prop_GainRangePulse.AuditLevel = AuditLevel.Analytical;
            // The default index is 15, which is named "1uC".
            m_prop_GainRangePulse.Update(15);
            m_prop_GainRangePulse.OnSetProperty
                += new SetPropertyEventHandler(On_SetGainRangePulse);
            m_prop_GainRangePulse.ExcludeFromSymbolTable = Driver.Cfg.IsDcMode(); // cubedevices

            ITypeDouble offset2_tp = m_ddk.CreateDouble(-50, 50, 0);
            offset2_tp.Unit = PhysicalUnits.
                GetNonLocalizedName(PhysicalUnits.Unit.Percent);
            m_prop_OffsetPulse = Device.CreateProperty("OffsetPulse",
                Resources.hidOffset,
                offset2_tp);
            m_prop_OffsetPulse.AuditLevel = AuditLevel.Analytical;
            m_prop_OffsetPulse.Update(0.0);
            m_prop_OffsetPulse.OnSetProperty
                += new SetPropertyEventHandler(On_SetOffsetPulse);
            m_prop_OffsetPulse.ExcludeFromSymbolTable = Driver.Cfg.IsDcMode(); // cubedevices

            ITypeDouble ov2_tp = m_ddk.CreateDouble(-1, 1, 1);
            // These are the same four legal voltages as in DC mode. On_Sync turns them into codes
            // 0..3 with the same times-ten mapping.
            double[] validOutputVoltages2 = { -1, -0.1, 0.1, 1 };
            ov2_tp.LegalValues = validOutputVoltages2;
            for (int chartIndex=0;chartIndex < validOutputVoltages2.GetLength(0); chartIndex++)
            {
                ov2_tp.AddNamedValue("", (double)(validOutputVoltages2.GetValue(chartIndex)));
            }
            ov2_tp.Unit = PhysicalUnits.
                GetNonLocalizedName(PhysicalUnits.Unit.Volts);
            m_prop_OutputVoltagePulse = Device.CreateProperty("OutputVoltagePulse",
                Resources.hidOutputVoltage,
                ov2_tp);
            m_prop_OutputVoltagePulse.AuditLevel = AuditLevel.Analytical;
            m_prop_OutputVoltagePulse.Update(1.0);
            m_prop_OutputVoltagePulse.OnSetProperty
                += new SetPropertyEventHandler(On_SetOutputVoltagePulse);
            m_prop_OutputVoltagePulse.ExcludeFromSymbolTable = Driver.Cfg.IsDcMode(); // cubedevices

        }

        // called by the driver as a result of a connect command
        internal void Connect()
        {
            // Connect pushes the factor computed in Create (signalFactor / 1e6, for example 1 →
            // 1e-6) and resets the acquisition state to Off. isAcqRunning then reports false until
            // acquisition is switched on.
            Device.SignalFactorProperty   .Update(m_signalFactor);
            Device.AcquisitionStateProperty.Update((int)AcqState.Off);
        }

        // called by the driver as a result of a disconnect command
        internal void Disconnect()
        {
        }

        #region handle properties
        // called whenever the value of a property is changed by the GUI or a command
        void On_SetPotential(SetPropertyEventArgs e)
        {
            // Rounds the new millivolt value away from zero to a whole number and sends it as
            // DC:POTL1 or DC:POTL2. Any channel id other than 1 or 2 throws ArgumentException.
            switch (m_channel_id)
            {
                case 1: Driver.Main.TaskSend("DC:POTL1", Int32FromDoubleEventArgs(e, 0)); break;
                case 2: Driver.Main.TaskSend("DC:POTL2", Int32FromDoubleEventArgs(e, 0)); break;
                default:
                    throw new ArgumentException(Resources.ae_taskSetProperty_improperChannelId);
            }
        }
        void On_SetCellClean(SetPropertyEventArgs e)
        {
            // The three cell-clean handlers only update their own property. The values are used
            // later, when the Driver calls StartCellCleaning.
            m_prop_CellClean.Update(Int32FromIntEventArgs(e));
        }
        void On_SetCellCleanPotential(SetPropertyEventArgs e)
        {
            m_prop_CellCleanPotential.Update(DoubleFromDoubleEventArgs(e));
        }
        void On_SetCellCleanDuration(SetPropertyEventArgs e)
        {
            m_prop_CellCleanDuration.Update(DoubleFromDoubleEventArgs(e));
        }
        void On_PreflightSetFilterConstantDC(SetPropertyEventArgs e)
        {
            // The result is reported only through the audit messages that CheckFilterConstantDC
            // writes, and the returned bool is not used here.
            double? testFilterConstantDC = DoubleFromDoubleEventArgs(e);
            CheckFilterConstantDC( testFilterConstantDC );
        }
        void On_SetFilterConstantDC(SetPropertyEventArgs e)
        {
            double? testFilterConstantDC = DoubleFromDoubleEventArgs(e);
            // A failed check returns before anything is sent, so the hardware keeps its last
            // filter setting.
            if (!CheckFilterConstantDC(testFilterConstantDC))
            {
                return;
            }

            // all tests passed
            int cs = 0;
            // The seconds value is rounded to one decimal and scaled by ten: 0.2→2→1, 0.5→5→2,
            // 1→10→3, 2→20→4, 5→50→5, 10→100→6. Any value not listed leaves cs at 0.
            switch (Int32FromDoubleEventArgs(e, 1))
            {
                case 0: cs = 0; break;
                case 2: cs = 1; break;
                case 5: cs = 2; break;
                case 10: cs = 3; break;
                case 20: cs = 4; break;
                case 50: cs = 5; break;
                case 100: cs = 6; break;
                default: break; //never reached
            }
            switch (m_channel_id)
            {
                case 1: Driver.Main.TaskSend("DC:FILTER1", cs); break;
                case 2: Driver.Main.TaskSend("DC:FILTER2", cs); break;
                default:
                    throw new ArgumentException(Resources.ae_taskSetProperty_improperChannelId);
            }
         }
         void On_SetGainRangeDC(SetPropertyEventArgs e)
         {
             // The gain index is sent unchanged, for example 21 for "100uA".
             switch (m_channel_id)
             {
                 case 1: Driver.Main.TaskSend("DC:RANGE1", Int32FromIntEventArgs(e)); break;
                 case 2: Driver.Main.TaskSend("DC:RANGE2", Int32FromIntEventArgs(e)); break;
                 default:
                     throw new ArgumentException(Resources.ae_taskSetProperty_improperChannelId);
             }
         }
         void On_SetOffsetDC(SetPropertyEventArgs e)
         {
             // The offset percent is rounded to a whole number before sending, for example 7.5 →
             // 8.
             switch (m_channel_id)
             {
                 case 1: Driver.Main.TaskSend("DC:OFFSET1", Int32FromDoubleEventArgs(e, 0)); break;
                 case 2: Driver.Main.TaskSend("DC:OFFSET2", Int32FromDoubleEventArgs(e, 0)); break;
                 default:
                     throw new ArgumentException(Resources.ae_taskSetProperty_improperChannelId);
             }
         }
         void On_SetOutputVoltageDC(SetPropertyEventArgs e)
         {
             int cs = 0;
             // One decimal scaled by ten: 1.0→10→3, 0.1→1→2, -0.1→-1→1, -1.0→-10→0. Any other
             // value leaves the code at 0.
             switch (Int32FromDoubleEventArgs(e, 1))
             {
                 case  10: cs = 3; break;
                 case   1: cs = 2; break;
                 case  -1: cs = 1; break;
                 case -10: cs = 0; break;
             }
             switch (m_channel_id)
             {
                 case 1: Driver.Main.TaskSend("DC:OUTPUT1", cs); break;
                 case 2: Driver.Main.TaskSend("DC:OUTPUT2", cs); break;
                 default:
                     throw new ArgumentException(Resources.ae_taskSetProperty_improperChannelId);
             }
         }


         //
         // pulse mode
         //
         private double? m_new_E1Potential = null; // E1 potential value test
         /// <summary>
         /// Potential and width handlers store whole numbers, rounded away from zero. A non-null
         /// m_new_* field tells On_Sync that a download is due.
         /// </summary>
         void On_SetE1Potential(SetPropertyEventArgs e)
         {
             m_new_E1Potential = (int)Int32FromDoubleEventArgs(e,0);
         }
         private double? m_new_E1PulseWidth = null; // E1 pulse width test
         void On_SetE1PulseWidth(SetPropertyEventArgs e)
         {
             m_new_E1PulseWidth = Int32FromDoubleEventArgs(e,0);
         }
         private double? m_new_E2Potential = null; // E2 potential value test
         void On_SetE2Potential(SetPropertyEventArgs e)
         {
             m_new_E2Potential = (int)Int32FromDoubleEventArgs(e,0);
         }
         private double? m_new_E2PulseWidth = null; // E2 pulse width test
         void On_SetE2PulseWidth(SetPropertyEventArgs e)
         {
             m_new_E2PulseWidth = Int32FromDoubleEventArgs(e,0);
         }
         private double? m_new_E3Potential = null; // E3 potential value test
         void On_SetE3Potential(SetPropertyEventArgs e)
         {
             m_new_E3Potential = (int)Int32FromDoubleEventArgs(e,0);
         }
         private double? m_new_E3PulseWidth = null; // E3 pulse width test
         void On_SetE3PulseWidth(SetPropertyEventArgs e)
         {
             m_new_E3PulseWidth = Int32FromDoubleEventArgs(e,0);
         }
         private double? m_new_E4Potential = null; // E4 potential value test
         void On_SetE4Potential(SetPropertyEventArgs e)
         {
             m_new_E4Potential = (int)Int32FromDoubleEventArgs(e,0);
         }
         private double? m_new_E4PulseWidth = null; // E4 pulse width test
         void On_SetE4PulseWidth(SetPropertyEventArgs e)
         {
             m_new_E4PulseWidth = Int32FromDoubleEventArgs(e,0);
         }
         private double? m_new_AcquisitionDelay = null; // Acq delay test
         void On_AcquisitionDelay(SetPropertyEventArgs e)
         {
             m_new_AcquisitionDelay = Int32FromDoubleEventArgs(e,0);
         }
         private double? m_new_GainRangePulse = null; // gain range pulse
         /// <summary>
         /// Gain and filter indexes arrive as int and are kept in a double?. On_Sync formats them
         /// with the invariant culture, so index 15 appears as "15".
         /// </summary>
         void On_SetGainRangePulse(SetPropertyEventArgs e)
         {
             m_new_GainRangePulse = Int32FromIntEventArgs(e);
         }
         private double? m_new_OutputVoltagePulse = null; // output voltage
         void On_SetOutputVoltagePulse(SetPropertyEventArgs e)
         {
             // Output voltage and offset keep their decimal values, because On_Sync maps the
             // voltage to a code itself and formats the offset directly.
             m_new_OutputVoltagePulse = DoubleFromDoubleEventArgs(e);
         }
         private double? m_new_OffsetPulse = null; // offset
         void On_SetOffsetPulse(SetPropertyEventArgs e)
         {
             m_new_OffsetPulse = DoubleFromDoubleEventArgs(e);
         }
         private double? m_new_FilterConstantPulse = null; // filter constant
         void On_SetFilterConstantPulse(SetPropertyEventArgs e)
         {
             m_new_FilterConstantPulse = Int32FromIntEventArgs(e);
         }
        #endregion handle properties

        // helpers to read the new value from the event arguments
        private static int Int32FromIntEventArgs(SetPropertyEventArgs e)
        {
            // The arguments must be int-property arguments, because they are cast with as. A
            // missing NewValue throws ArgumentException.
            SetIntPropertyEventArgs intEventArgs = e as SetIntPropertyEventArgs;
            // In our case, we know that the value will always be defined,
            // so we can assert that.
            if (!intEventArgs.NewValue.HasValue)
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            return (int)(intEventArgs.NewValue);
        }
        private static int Int32FromDoubleEventArgs(SetPropertyEventArgs e, int decimals)
        {
            // Rounds away from zero to the given number of decimals, then shifts the decimal point
            // and truncates. For example, 0.5 with 1 decimal gives 5, 123.5 with 0 decimals gives
            // 124, and -0.1 with 1 decimal gives -1.
            SetDoublePropertyEventArgs doubleEventArgs = e as SetDoublePropertyEventArgs;
            // In our case, we know that the value will always be defined,
            // so we can assert that.
            if (!doubleEventArgs.NewValue.HasValue)
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            return (int)(Math.Round((double)doubleEventArgs.NewValue,
                decimals, MidpointRounding.AwayFromZero) * Math.Pow(10, decimals));
        }
        private static double DoubleFromDoubleEventArgs(SetPropertyEventArgs e) // V,m,...
        {
            // Returns the new value unchanged. A missing value throws ArgumentException, just as
            // in the two int helpers.
            SetDoublePropertyEventArgs doubleEventArgs = e as SetDoublePropertyEventArgs;
            // In our case, we know that the value will always be defined,
            // so we can assert that.
            if (!doubleEventArgs.NewValue.HasValue)
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            return (double)doubleEventArgs.NewValue;
        }

        /// <summary>
        /// Each m_new_* field still null from the handlers is filled from its property's current
        /// value, so a download always carries a full set. need_pulse becomes true only when at
        /// least one handler stored a value since the last sync.
        /// </summary>
        void On_Sync(RuntimeEventArgs args)
        {
            // sync the pulse mode properties
            bool need_pulse = false;
            // we don't want to update often
            // so, if needed, update or take existing value
            if (m_new_E1Potential != null)
            {
                need_pulse = true;
            }
            else
            {
                m_new_E1Potential = m_prop_E1Potential.Value;
            }
            if (m_new_E1PulseWidth != null)
            {
                need_pulse = true;
            }
            else
            {
                m_new_E1PulseWidth = m_prop_E1PulseWidth.Value;
            }
            if (m_new_E2Potential != null)
            {
                need_pulse = true;
            }
            else
            {
                m_new_E2Potential = m_prop_E2Potential.Value;
            }
            if (m_new_E2PulseWidth != null)
            {
                need_pulse = true;
            }
            else
            {
                m_new_E2PulseWidth = m_prop_E2PulseWidth.Value;
            }
            if (m_new_E3Potential != null)
            {
                need_pulse = true;
            }
            else
            {
                m_new_E3Potential = m_prop_E3Potential.Value;
            }
            if (m_new_E3PulseWidth != null)
            {
                need_pulse = true;
            }
            else
            {
                m_new_E3PulseWidth = m_prop_E3PulseWidth.Value;
            }
            if (m_new_E4Potential != null)
            {
                need_pulse = true;
            }
            else
            {
                m_new_E4Potential = m_prop_E4Potential.Value;
            }
            if (m_new_E4PulseWidth != null)
            {
                need_pulse = true;
            }
            else
            {
                m_new_E4PulseWidth = m_prop_E4PulseWidth.Value;
            }
            if (m_new_AcquisitionDelay != null)
            {
                need_pulse = true;
            }
            else
            {
                m_new_AcquisitionDelay = m_prop_AcquisitionDelay.Value;
            }
            if (m_new_GainRangePulse != null)
            {
                need_pulse = true;
            }
            else
            {
                m_new_GainRangePulse = m_prop_GainRangePulse.Value;
            }
            if (m_new_OutputVoltagePulse != null)
            {
                need_pulse = true;
            }
            else
            {
                m_new_OutputVoltagePulse = m_prop_OutputVoltagePulse.Value;
            }
            if (m_new_OffsetPulse != null)
            {
                need_pulse = true;
            }
            else
            {
                m_new_OffsetPulse = m_prop_OffsetPulse.Value;
            }
            if (m_new_FilterConstantPulse != null)
            {
                need_pulse = true;
            }
            else
            {
                m_new_FilterConstantPulse = m_prop_FilterConstantPulse.Value;
            }
            if (need_pulse)
            {
                int output = 0;
                // This uses the same mapping as DC mode: 1.0 → 10 → 3, 0.1 → 1 → 2, -0.1 → -1 → 1,
                // -1.0 → -10 → 0. Any other value leaves output at 0.
                switch ((int)(10 * (double)m_new_OutputVoltagePulse)) // tenth factor
                {
                    case  10: output = 3; break;
                    case   1: output = 2; break;
                    case  -1: output = 1; break;
                    case -10: output = 0; break;
                }

                // do this pulse mode stuff only in pulse mode
                if (Driver.Cfg.IsPulseMode())
                {
                    // The comma list holds four fixed leading fields, then the four widths, four
                    // potentials, delay, gain index, output code, offset and filter index. The
                    // invariant culture keeps the decimal point a dot. With every default and one
                    // change, it reads "3,0,0,0,500,10,1,10,200,-1000,600,-100,300,15,3,0,0".
                    Driver.Main.TaskSend("PULSE:DOWNLOAD",
                        "3," +
                        "0," +
                        "0," +
                        "0," +
                        ((double)m_new_E1PulseWidth).ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                        ((double)m_new_E2PulseWidth).ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                        ((double)m_new_E3PulseWidth).ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                        ((double)m_new_E4PulseWidth).ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                        ((double)m_new_E1Potential).ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                        ((double)m_new_E2Potential).ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                        ((double)m_new_E3Potential).ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                        ((double)m_new_E4Potential).ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                        ((double)m_new_AcquisitionDelay).ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                        ((double)m_new_GainRangePulse).ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                        ((int)output).ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                        ((double)m_new_OffsetPulse).ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                        ((double)m_new_FilterConstantPulse).ToString(System.Globalization.CultureInfo.InvariantCulture));
                 }

            }
            // reset the property test variables
            m_new_E1Potential = null;
            // Every field is cleared after each sync, whether or not a download was sent,
            // including in DC mode. The next sync sends only if a handler runs again in between.
            m_new_E1PulseWidth = null;
            m_new_E2Potential = null;
            m_new_E2PulseWidth = null;
            m_new_E3Potential = null;
            m_new_E3PulseWidth = null;
            m_new_E4Potential = null;
            m_new_E4PulseWidth = null;
            m_new_AcquisitionDelay = null;
            m_new_GainRangePulse = null;
            m_new_OutputVoltagePulse = null;
            m_new_OffsetPulse = null;
            m_new_FilterConstantPulse = null;

        }

        // set effective decimation ratio in torrerix gui
        internal void SetEffectiveDCR(double newDCR)
        {
            // Sets the factor to 100 and the divisor to newDCR truncated to int, for example 2.9 →
            // 2.
            Device.TimeStepFactorProperty.Update(100);
            Device.TimeStepDivisorProperty.Update((int)newDCR);
        }

        // acqusition on command
        int m_firstDataTimeStampRtMs;
        /// <summary>
        /// Retention time in hundredths of a second times ten gives milliseconds, for example 150 →
        /// 1500 ms. StorePoint adds this offset to every later time stamp.
        /// </summary>
        private void On_AcquisitionOn(CommandEventArgs e)
        {
            // start acquisition
            Driver.Comm.StartChannel(this);
            // get the time of the first data from the command
            m_firstDataTimeStampRtMs = e.RetentionTime.HundredthSeconds * 10;
        }
        private void On_AcquisitionOff(CommandEventArgs e)
        {
        }

        // this method is called when all data is acquired (after stop time)
        // and the timeout for arrival of additional data is over
        private void On_DataFinished(DataFinishedEventArgs e)
        {
            // Runs after the stop time and the data timeout. It tells the communication layer to
            // stop sending data for this channel.
            Driver.Comm.StopChannel(this);
        }

        // Preflight Events for Sync with Hardware
        private void On_PreflightSync(PreflightEventArgs e)
        {
            // The check runs only when the acquisition delay or the E1 pulse width changed in this
            // preflight and both current values are known. An E1 width below delay + 5 ms gives a
            // logical audit message: delay 300 with width 304 warns, width 305 does not.
            PreflightTracker preflightTracker = new PreflightTracker(e.RunContext);
            double? adTemp = preflightTracker.CurrentValue(m_prop_AcquisitionDelay);
            double? previousPw3 = preflightTracker.CurrentValue(m_prop_E1PulseWidth);
            if ((preflightTracker.PreconditionValue(m_prop_AcquisitionDelay) !=
                    preflightTracker.CurrentValue(m_prop_AcquisitionDelay)) ||
                (preflightTracker.PreconditionValue(m_prop_E1PulseWidth) !=
                   preflightTracker.CurrentValue(m_prop_E1PulseWidth)))
            {
                if ((adTemp != null) && (previousPw3 != null))
                {
                    if (previousPw3 < adTemp + 5)
                    {
                        Device.AuditMessage(AuditLevel.Logical,
                            Resources.err_ad_smaller_e1pw);
                    }
                }
            }
        }
		
        // If an acquisition command is present
	    // then set the average value to 1.
	    private void On_PreflightToRun(PreflightEventArgs e)
        {
            // Scans every program step for the acquisition-on command. If one is found and
            // averaging is 0, averaging is set to 1 and logged. A null or non-zero average is left
            // as it is.
            bool acquisitionOnCommandPresent = false;
            foreach (IProgramStep step in e.RunContext.ProgramSteps)
            {
                // Look for the AcquisitionOn command.
                ICommandStep cmdStep = step as ICommandStep;
                if (cmdStep != null && cmdStep.Command == Device.AcquisitionOnCommand)
                {
                    acquisitionOnCommandPresent = true;
                }
            }
            if (acquisitionOnCommandPresent)
            {
                int? average = Device.AverageProperty.Value;
                if (average == 0)
                {
                    Device.AverageProperty.Update(1);
                    Device.AverageProperty.LogValue();
                }
            }
        }


        //
        // cell cleaning (called by driver)
        internal double StartCellCleaning()
        {
            // Starts only when CellClean is 1, the duration is above 0 and a cleaning potential is
            // set. It then saves the cell potential, logs, sends the cleaning potential truncated
            // to int and returns the duration. In every other case it sends nothing and returns
            // 0.0.
            if (m_prop_CellClean.Value.HasValue) {
                if (m_prop_CellClean.Value.Value == 1) {
                    if (m_prop_CellCleanDuration.Value.HasValue) {
                        if (m_prop_CellCleanDuration.Value.Value > 0.0) {
                            // if all required properties are valid
                            if (m_prop_CellCleanPotential.Value.HasValue) {
                                // Saving the current potential before sending the new one lets
                                // StopCellCleaning send the same value back afterwards.
                                m_previous_Potential = m_prop_Potential.Value.Value;
                                Device.AuditMessage(AuditLevel.Maintenance,
                                    Resources.starting_cell_clean);
                                switch (m_channel_id) {
                                    case 1: 
                                        Driver.Main.TaskSend(
                                            "DC:POTL1", (int)m_prop_CellCleanPotential.Value.Value);
                                        break;
                                    case 2: 
                                        Driver.Main.TaskSend(
                                            "DC:POTL2", (int)m_prop_CellCleanPotential.Value.Value);
                                        break;
                                    default:
                                        throw new ArgumentException(Resources.ae_taskSetProperty_improperChannelId);
                                }
                                // The returned duration is in seconds, for example 30.0 for a 30 s
                                // cleaning. The caller uses it to time the cleaning.
                                return m_prop_CellCleanDuration.Value.Value;
                            }
                        }
                    }
                }
            }
            // This is reached when any condition above fails. The caller gets 0.0, and no
            // potential has been sent or saved by this call.
            return 0.0;
        }
        internal void StopCellCleaning()
        {
            // set back if cleaned
            if (m_previous_Potential!=null) {
                // Sends the saved potential, truncated to int, with the same DC:POTL command for
                // this channel, then writes a maintenance audit message.
                switch (m_channel_id) {
                    case 1: Driver.Main.TaskSend(
                        "DC:POTL1", (int)m_previous_Potential); break;
                    case 2: Driver.Main.TaskSend(
                        "DC:POTL2", (int)m_previous_Potential); break;
                    default:
                        throw new ArgumentException(Resources.ae_taskSetProperty_improperChannelId);
                }
                Device.AuditMessage(AuditLevel.Maintenance,
                Resources.stopped_cell_clean);
            }
        }
        
        // Preflight for state commands
        private void OnPreflight_AcquisitionOn(CommandEventArgs e)
        {
            // check recommended step size
            // Step=1/DCR
            double? currentDcr = Driver.Main.Preflight_DCR(e.RunContext);
            // This is nullable arithmetic, so a null DCR gives a null recommendation and skips the
            // check. A DCR of 0 gives positive infinity, which no step exceeds. For example, DCR
            // 2.5 gives 0.4 s, so an assigned step of 0.5 s warns and 0.4 s does not.
            double? recommendedStep = 1 / currentDcr;
            PreflightTracker preflightTracker=new PreflightTracker(e.RunContext);
            // Only a step assigned in this run context is checked. Without one, assignedStep is
            // null and no message is written.
            double? assignedStep = preflightTracker.AssignedValue(Device.StepProperty);
            if (assignedStep != null && recommendedStep != null && assignedStep > recommendedStep)
            {
                Device.AuditMessage(AuditLevel.Logical, 
                    Resources.recommended_Step);
            }
        }
        private void OnPreflight_AcquisitionOff(CommandEventArgs e)
        {
        }

        // check for valid coulochem filter constants
        private bool CheckFilterConstantDC(double? testFilterConstantDC)
        {
            // With no value there is nothing to check, so a convenience-level message is written
            // and false is returned.
            if (testFilterConstantDC == null) {
                Device.AuditMessage(AuditLevel.Convenience,
                    Resources.Cannot_perform_ready_check);
                return false;
            }
            // The value must equal one of the six legal values exactly. Anything else gets a
            // logical audit message and false, and the value itself is not corrected here.
            if ((testFilterConstantDC == 0.2) ||
                (testFilterConstantDC == 0.5) ||
                (testFilterConstantDC == 1.0) ||
                (testFilterConstantDC == 2.0) ||
                (testFilterConstantDC == 5.0) ||
                (testFilterConstantDC == 10) ) {
                return true;
            }
            // nothing fits
            Device.AuditMessage(AuditLevel.Logical, // cant fix this here
                    Resources.legal_FilterConstantDCs);
            return false;
        }

        #endregion Package-private (Driver Internal) Methods

        #region Public (Within The Device) Methods
        // add a datapoint to the device
        // timeStampMs = retention time of the datapoint,
        // in milliseconds after the start of the sequence
        //
        // dataMicroX
        //  signal converted to current (in uA)
        //  or
        //  signal converted to charge (in uC).
        //
        internal void StorePoint(int timeStampMs, double dataMicroX)
        {
            // output for tracing / monitor debugging
            double dataPicoX = 0;
            // The trace value is the input unchanged in low sensitivity, multiplied by 1000 in
            // high sensitivity, and 0 if neither is configured.
            if (this.Driver.Cfg.LowSens())  // uA (and nC for PulseMode)
            {
                dataPicoX = dataMicroX;
            }
            if (this.Driver.Cfg.HighSens()) // nA (and pC for PulseMode)
            {
                dataPicoX = dataMicroX * 1000.0;
            }
            string msg = string.Format(CultureInfo.CurrentCulture,
                "StorePoint(timeStampMs, signal)\t{0}\t{1}",
                timeStampMs, dataPicoX);
            Trace.WriteLine(msg);

            // scale the value according to the sensitivity
            double hs_fac = 0; // none
            // Scales to an integer count: times 1e6 in low sensitivity, times 1e9 in high
            // sensitivity, and 0 when neither is set. For example, low sensitivity 0.5 gives
            // 500000.
            if ( Driver.Cfg.LowSens() ) hs_fac = 1e+6; // lowsens
            if ( Driver.Cfg.HighSens() ) hs_fac = 1e+9; // highsens
            double dataPicoXd = hs_fac * dataMicroX;
            // Clamping keeps the int cast below within range. For example, high sensitivity 3.0
            // gives 3e9, which is clamped to Int32.MaxValue.
            if (dataPicoXd < Int32.MinValue)
            {
                dataPicoXd = Int32.MinValue;
            }
            if (dataPicoXd > Int32.MaxValue)
            {
                dataPicoXd = Int32.MaxValue;
            }
            int dataInt32Max2MinPlus1 = (int) dataPicoXd;

            // The time stamp is shifted by the start offset recorded in On_AcquisitionOn, for
            // example 200 ms + 1500 ms → 1700 ms.
            DataPoint[] dataPoints = new DataPoint[] {
                new DataPoint(timeStampMs + m_firstDataTimeStampRtMs, dataInt32Max2MinPlus1) };

            // The fixer may return a different array. Only each returned point's Data is passed to
            // the channel; its time stamp is not used here.
            dataPoints = m_timeStampFixer.Fix(dataPoints);

            foreach (DataPoint dp in dataPoints)
            {
                int[] values = new int[] {
                    dp.Data
                };
                // Each call hands one value to the channel at index 0.
                Device.UpdateData(0, values);
            }
        }

        // query whether or not acquisition is running
        internal bool isAcqRunning()
        {
            // The comparison uses an int?, so a state with no value is not equal to Off and counts
            // as running.
            return Device.AcquisitionStateProperty.Value != (int)AcqState.Off;
        }
        #endregion Public (Within The Device) Methods

        #region Public (Within the Device) Properties

        // access to the encapsulated device
        internal IChannel Device
        {
            get { return m_dev; }
        }

        // access to the encapsulated driver
        internal Driver Driver
        {
            get { return m_driver; }
        }

        // set update rate
        internal void SetDesiredIntervalMs(int desiredIntervalMs)
        {
            // Converts milliseconds to seconds (400 → 0.4 s) and logs the step. The same interval
            // in milliseconds then goes to the time-stamp fixer.
            Device.StepProperty .Update(desiredIntervalMs/1000.0);
            Device.StepProperty.LogValue();

            m_timeStampFixer.SetDesiredIntervalMs(desiredIntervalMs);
        }
        //
        // Filter constant in seconds
        internal double? FilterConstantDC {
            set
            {
                // These setters let the Driver write values into the properties with Update. This
                // class sends no hardware command from them.
                m_prop_FilterConstantDC.Update(value);
            }
        }

        //
        // Cell potential in millivolts
        //
        internal double? Potential
        {
            set
            {
                m_prop_Potential.Update(value);
            }
        }
        /// <summary>
        /// Logs the current potential value, separately from the Potential setter, which only
        /// updates it.
        /// </summary>
        internal void LogPotential()
        {
            m_prop_Potential.LogValue();
        }

        // DCA
        internal int? GainRangeDC
        {
            set
            {
                m_prop_GainRangeDC.Update(value);
            }
        }

        internal double? OffsetDC
        {
            set
            {
                m_prop_OffsetDC.Update(value);
            }
        }

        internal double? OutputVoltageDC
        {
            get
            {
                // Returns null when the property holds no value.
                return m_prop_OutputVoltageDC.Value;
            }
            set
            {
                m_prop_OutputVoltageDC.Update(value);
            }
        }

        // pulse section

        // delay
        internal double? AcquisitionDelay
        {
            set
            {
                // Writes the delay into the property. On_Sync picks it up from there when another
                // pulse value triggers a download.
                m_prop_AcquisitionDelay.Update(value);
            }
        }

        // DCA
        internal int? GainRangePulse
        {
            set
            {
                m_prop_GainRangePulse.Update(value);
            }
        }
        internal int? FilterConstantPulse
        {
            set
            {
                m_prop_FilterConstantPulse.Update(value);
            }
        }

        internal double? OffsetPulse
        {
            set
            {
                m_prop_OffsetPulse.Update(value);
            }
        }

        internal double? OutputVoltagePulse
        {
            get
            {
                // Returns null when the property holds no value. Otherwise the result is one of
                // the four legal voltages.
                return m_prop_OutputVoltagePulse.Value;
            }
            set
            {
                m_prop_OutputVoltagePulse.Update(value);
            }
        }

        // pulsewidth 1
        internal double? E1PulseWidth
        {
            set
            {
                // As with the other pulse setters, this writes only the property. Nothing marks a
                // download as due unless a set handler runs.
                m_prop_E1PulseWidth.Update(value);
            }
        }
        internal double? E2PulseWidth
        {
            set
            {
                m_prop_E2PulseWidth.Update(value);
            }
        }
        internal double? E3PulseWidth
        {
            set
            {
                m_prop_E3PulseWidth.Update(value);
            }
        }
        internal double? E4PulseWidth
        {
            set
            {
                m_prop_E4PulseWidth.Update(value);
            }
        }
        // pulse potential 1
        internal double? E1Potential
        {
            set
            {
                m_prop_E1Potential.Update(value);
            }
        }
        internal double? E2Potential
        {
            set
            {
                m_prop_E2Potential.Update(value);
            }
        }
        internal double? E3Potential
        {
            set
            {
                m_prop_E3Potential.Update(value);
            }
        }
        internal double? E4Potential
        {
            set
            {
                m_prop_E4Potential.Update(value);
            }
        }
        #endregion Public (Within The Device) Properties
    }
}
