/*
 * Part of the diagnostics form: a timer handler that lengthens its own interval, disposal that
 * releases the form's resources before the base disposal, and nested helper types. The helpers are
 * a settings-name string, enums that give names to fixed integer values, a three-string holder
 * class and delegate types.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class DiagnosticsForm : Form
    {
        void ProgressTimer_Tick(object sender, EventArgs e)
        {
            // Only an interval of exactly 10 ms is changed. After a 10 ms start, the first tick
            // moves polling to every 5000 ms, and every other interval is left as it is.
            if (ProgressTimer.Interval == 10)
                ProgressTimer.Interval = 5000;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block makes sure base.Dispose still runs if ReleaseResources throws.
                // The exception still propagates after that.
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }
        /// <summary>
        /// The list has eleven comma-separated names and ends with a comma. Splitting it on ','
        /// yields twelve entries, and the last one is empty.
        /// </summary>
        const string CalibrationSettings = "CurrentTemp,PowerTemp,HeaterOn,FlowRate,PressureReading,Offset,Scale,Units,Full,ErrorMotor,LoaderBusy,";

        public class DiagnosticsAddOn : UserControl
        {
            /// <summary>
            /// This field is null until someone assigns it, and invoking it while null throws
            /// NullReferenceException.
            /// </summary>
            public UserVerifyDelegate UserVerify;
        }

        class DataHolder
        {
            public String sDev;
            public String sComponent;
            public String sSetting;
            /// <summary>
            /// Stores the three arguments in the same order they are passed.
            /// </summary>
            public DataHolder(String dev, String comp, String sett)
            {
                sDev = dev;
                sComponent = comp;
                sSetting = sett;
            }
        }
        delegate void ActionDelegate();

        /// <summary>
        /// The members are declared in reverse order. Casts and comparisons use the numeric values,
        /// 0 through 4, not the declaration order.
        /// </summary>
        enum CalibrationControlType
        {
            Tag = 4,
            Mechanical = 3,
            Pressure = 2,
            Flow = 1,
            Temperature = 0
        }

        enum GlobalConfigurableItems
        {
            MaintenanceIntervalDismissed = 0
        }

        delegate void InvokedUpdateStatusInvoker(List<string> sData);

        enum MotorBoards
        {
            MotorStack = 14,
            MotorElev = 12,
            MotorTray = 4,
            MotorSeal = 1,
            MotorAgitator = 6,
            MotorLid = 5
        }

        /// <summary>
        /// The values come in Min/Max pairs. Some values repeat: TrayEngageMax and Tray1PositionMax
        /// are both 19000, and TubeLoadMax and Tube1Max are both 75000. Those names compare equal,
        /// and ToString on such a value may return either name.
        /// </summary>
        enum MotorLimits
        {
            UnsealMax = 170000,
            UnsealMin = 140000,
            SealMax = 55000,
            SealMin = 30000,
            TubeLoadMax = 75000,
            TubeLoadMin = 55000,
            TubePresentMax = 60000,
            TubePresentMin = 35000,
            Tube10Max = 178000,
            Tube10Min = 167000,
            Tube1Max = 75000,
            Tube1Min = 59000,
            TrayEngageMax = 19000,
            TrayEngageMin = 5000,
            Tray10PositionMax = 280000,
            Tray10PositionMin = 240000,
            Tray1PositionMax = 19000,
            Tray1PositionMin = 13000

        }

        /// <summary>
        /// The ids run from 0 to 37, and 35 to 37 are placed out of sequence. Only the assigned
        /// numbers matter.
        /// </summary>
        enum MsgIds
        {
            EnableHydrogenSampleGas = 36,
            EnableHydrogenCarrierGas = 35,
            IncorrectCredentials = 0,
            WarnClearMFCCalib = 1,
            TagTabCaption = 2,
            TempTabCaption = 3,
            TempTabHeaterOn = 4,
            FlowTabCaption = 5,
            MechTabCaption = 6,
            PressureTabCaption = 7,
            PressureTabTDucer = 8,
            CalibCheckBoxHeaterOn = 9,
            CalibLabelZonePower = 10,
            CalibButtonSetMFCFullScale = 11,
            CalibLabelMFCMax = 12,
            CalibLabelMFCMaxCurrent = 13,
            CalibButtonCorrectScale = 14,
            CalibButtonCorrectOffset = 15,
            CalibButtonMode = 16,
            CalibButtonClearCalibration = 17,
            CalibLabelScaleFactor = 18,
            CalibLabelZoneOffset = 19,
            CalibLabelCorrectActual = 20,
            CalibLabelMeasuredActual = 21,
            CalibLabelAmbient = 22,
            CalibLabelThermistor = 23,
            SysInfoInstSerialNo = 24,
            SysInfoInstSerialNoCntl = 25,
            SysInfoInstSerialNoConn = 26,
            SysInfoFWRev = 27,
            SysInfoSWRev = 28,
            CalibButtonSetZero = 29,
            FormClosed = 30,
            OutOfRangeCaption = 31,
            OutOfRangeMessage = 32,
            MaintenanceResetCaption = 33,
            MaintenanceResetBody = 34,
            UsingMFCScale = 37
        }

        public delegate bool UserVerifyDelegate();
    }
}
