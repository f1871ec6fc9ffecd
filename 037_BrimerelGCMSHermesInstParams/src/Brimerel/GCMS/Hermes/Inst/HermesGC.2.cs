/*
 * Builds a status snapshot of the GC for this partial HermesGC class. GetStatus creates one
 * parameter object for each value it needs: main state, oven, then each inlet, detector, auxiliary
 * heater and auxiliary carrier slot that Configuration says is fitted. It collects them into one
 * list and passes the whole list to GetParams in a single call. The same objects, kept in parallel
 * arrays indexed by slot, are then wrapped into the temperature, flow and pressure status objects
 * of a HermesStatus. Slots with no device are never requested and stay null or unset in the
 * result, so the request half and the assembly half of the method must agree on which slots exist.
 */
using System.Collections.Generic;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;
using Brimerel.GCMS.Hermes.Inst.Params;

namespace Brimerel.GCMS.Hermes.Inst
{
    public partial class HermesGC : GCBase
    {
        #region -- Public Stuff -----------------------------------------------

        /// <summary>
        /// This method is used to retreive the status of the helios gc.
        /// </summary>
        /// <param name="status">A reference to the status structure.</param>
        /// <returns>True if not connected or the status is retrieved, false otherwise.</returns>
        public bool GetStatus(out HermesStatus status)
        {
            // The status object is created before the connection check, so the connection and
            // config-mismatch flags are reported even when nothing is read from the instrument.
            status = new HermesStatus();
            status.IsConnected = IsConnected;
            status.IsConfigMismatch = IsConfigMismatch;

            // When disconnected the method succeeds without any communication. It returns true
            // with MainStatus set to NoMethod, and every inlet, detector and auxiliary entry is
            // left as HermesStatus constructs it.
            if (!IsConnected)
            {
                status.MainStatus = GCMainStatus.NoMethod;
                return true;
            }

            // Lets figue out what params we need.
            List<Param> paramList = new List<Param>();
            // These eight parameters are requested on every connected call, whatever the
            // configuration. Later slots add to this base: one SSL inlet plus one FID detector,
            // for example, gives 8 + 13 + 13 = 34 entries in the list.
            Main_GCState Main_GCState_param = new Main_GCState();
            paramList.Add(Main_GCState_param);
            // The status-byte parameter is built knowing whether extended info is supported. Its
            // result feeds CreateWaitStatusList further down.
            Main_StatusBytes Main_StatusBytes_param = new Main_StatusBytes(SupportsExtendedInfo);
            paramList.Add(Main_StatusBytes_param);
            Main_ElapsedTime Main_ElapsedTime_param = new Main_ElapsedTime();
            paramList.Add(Main_ElapsedTime_param);
            Main_RemainingTime Main_RemainingTime_param = new Main_RemainingTime();
            paramList.Add(Main_RemainingTime_param);
            Main_DetectorStatus Main_DetectorStatus_param = new Main_DetectorStatus();
            paramList.Add(Main_DetectorStatus_param);

            // The oven On, Set and Act triple is combined into a single TemperatureStatus after
            // the read.
            Oven_TemperatureOn Oven_TemperatureOn_param = new Oven_TemperatureOn();
            paramList.Add(Oven_TemperatureOn_param);
            Oven_TemperatureSet Oven_TemperatureSet_param = new Oven_TemperatureSet();
            paramList.Add(Oven_TemperatureSet_param);
            Oven_TemperatureAct Oven_TemperatureAct_param = new Oven_TemperatureAct();
            paramList.Add(Oven_TemperatureAct_param);

            // Two inlet positions are handled, and each array is indexed by inlet position. The
            // arrays are typed by the common base classes (BooleanParam, TemperatureParam and so
            // on), so an entry can hold either the SSL or the PTV variant. The SSL prefix in the
            // array names applies to both.
            bool[] HasInlet = new bool[2];
            BooleanParam[] SSL_TemperatureOn_param = new BooleanParam[2];
            TemperatureParam[] SSL_TemperatureSet_param = new TemperatureParam[2];
            TemperatureParam[] SSL_TemperatureAct_param = new TemperatureParam[2];
            CarrierModeStatusParam[] SSL_CarrierModeStatus_param = new CarrierModeStatusParam[2];
            BooleanParam[] SSL_ColumnFlowOn_param = new BooleanParam[2];
            FlowParam[] SSL_ColumnFlowSet_param = new FlowParam[2];
            FlowParam[] SSL_ColumnFlowAct_param = new FlowParam[2];
            BooleanParam[] SSL_SplitFlowOn_param = new BooleanParam[2];
            FlowParam[] SSL_SplitFlowSet_param = new FlowParam[2];
            FlowParam[] SSL_SplitFlowAct_param = new FlowParam[2];
            BooleanParam[] SSL_PressureOn_param = new BooleanParam[2];
            PressureParam[] SSL_PressureSet_param = new PressureParam[2];
            PressureParam[] SSL_PressureAct_param = new PressureParam[2];

            // Each inlet's type is taken from Configuration.Inlet[i]. The index is also cast to
            // Location, so inlet 0 and inlet 1 map to the first two Location values.
            for (int i = 0; i < 2; ++i)
            {
                InletType inType = Configuration.Inlet[i].InletType;
                Location loc = (Location)i;
                switch (inType)
                {
                    case InletType.SSL:
                        HasInlet[i] = true;
                        SSL_TemperatureOn_param[i] = new SSL_TemperatureOn(loc);
                        SSL_TemperatureSet_param[i] = new SSL_TemperatureSet(loc);
                        SSL_TemperatureAct_param[i] = new SSL_TemperatureAct(loc);
                        SSL_CarrierModeStatus_param[i] = new SSL_CarrierModeStatus(loc);
                        SSL_ColumnFlowOn_param[i] = new SSL_ColumnFlowOn(loc);
                        SSL_ColumnFlowSet_param[i] = new SSL_ColumnFlowSet(loc);
                        SSL_ColumnFlowAct_param[i] = new SSL_ColumnFlowAct(loc);
                        SSL_SplitFlowOn_param[i] = new SSL_SplitFlowOn(loc);
                        SSL_SplitFlowSet_param[i] = new SSL_SplitFlowSet(loc);
                        SSL_SplitFlowAct_param[i] = new SSL_SplitFlowAct(loc);
                        SSL_PressureOn_param[i] = new SSL_PressureOn(loc);
                        SSL_PressureSet_param[i] = new SSL_PressureSet(loc);
                        SSL_PressureAct_param[i] = new SSL_PressureAct(loc);
                        break;
                    // A PTV inlet fills exactly the same thirteen slots as an SSL inlet, only with
                    // PTV parameter classes. Code after the read therefore treats the two inlet
                    // types identically.
                    case InletType.PTV:
                        HasInlet[i] = true;
                        SSL_TemperatureOn_param[i] = new PTV_TemperatureOn(loc);
                        SSL_TemperatureSet_param[i] = new PTV_TemperatureSet(loc);
                        SSL_TemperatureAct_param[i] = new PTV_TemperatureAct(loc);
                        SSL_CarrierModeStatus_param[i] = new PTV_CarrierModeStatus(loc);
                        SSL_ColumnFlowOn_param[i] = new PTV_ColumnFlowOn(loc);
                        SSL_ColumnFlowSet_param[i] = new PTV_ColumnFlowSet(loc);
                        SSL_ColumnFlowAct_param[i] = new PTV_ColumnFlowAct(loc);
                        SSL_SplitFlowOn_param[i] = new PTV_SplitFlowOn(loc);
                        SSL_SplitFlowSet_param[i] = new PTV_SplitFlowSet(loc);
                        SSL_SplitFlowAct_param[i] = new PTV_SplitFlowAct(loc);
                        SSL_PressureOn_param[i] = new PTV_PressureOn(loc);
                        SSL_PressureSet_param[i] = new PTV_PressureSet(loc);
                        SSL_PressureAct_param[i] = new PTV_PressureAct(loc);
                        break;
                    // Any other inlet type marks the position as absent. Its array entries remain
                    // null, it adds nothing to the request, and it is reported as a null inlet
                    // later.
                    default:
                        HasInlet[i] = false;
                        break;
                }

                // All thirteen parameters of a fitted inlet are added together. This is the same
                // set the status assembly below reads back for that position.
                if (HasInlet[i])
                {
                    paramList.Add(SSL_TemperatureOn_param[i]);
                    paramList.Add(SSL_TemperatureSet_param[i]);
                    paramList.Add(SSL_TemperatureAct_param[i]);
                    paramList.Add(SSL_CarrierModeStatus_param[i]);
                    paramList.Add(SSL_ColumnFlowOn_param[i]);
                    paramList.Add(SSL_ColumnFlowSet_param[i]);
                    paramList.Add(SSL_ColumnFlowAct_param[i]);
                    paramList.Add(SSL_SplitFlowOn_param[i]);
                    paramList.Add(SSL_SplitFlowSet_param[i]);
                    paramList.Add(SSL_SplitFlowAct_param[i]);
                    paramList.Add(SSL_PressureOn_param[i]);
                    paramList.Add(SSL_PressureSet_param[i]);
                    paramList.Add(SSL_PressureAct_param[i]);
                }
            }

            // Four detector positions are handled, and every array is indexed by detector
            // position. Each detector type fills only the groups it has. Entries a type does not
            // use stay null because the arrays are newly created on each call, and those null
            // entries are what later tell a missing group apart.
            bool[] HasDetector = new bool[4];
            FloatParam[] SignalLevel_param = new FloatParam[4];
            BooleanParam[] Temp_On_param = new BooleanParam[4];
            TemperatureParam[] Temp_Set_param = new TemperatureParam[4];
            TemperatureParam[] Temp_Act_param = new TemperatureParam[4];
            BooleanParam[] CellTemp_On_param = new BooleanParam[4];
            TemperatureParam[] CellTemp_Set_param = new TemperatureParam[4];
            TemperatureParam[] CellTemp_Act_param = new TemperatureParam[4];
            BooleanParam[] HydrogenFlowOn_param = new BooleanParam[4];
            FlowParam[] HydrogenFlowSet_param = new FlowParam[4];
            FlowParam[] HydrogenFlowAct_param = new FlowParam[4];
            BooleanParam[] AirFlowOn_param = new BooleanParam[4];
            FlowParam[] AirFlowSet_param = new FlowParam[4];
            FlowParam[] AirFlowAct_param = new FlowParam[4];
            BooleanParam[] MakeupFlow_On_param = new BooleanParam[4];
            FlowParam[] MakeupFlow_Set_param = new FlowParam[4];
            FlowParam[] MakeupFlow_Act_param = new FlowParam[4];

            // The detector type comes from Configuration.Detector[i], and the loop index is cast
            // to Location in the same way as for inlets.
            for (int i = 0; i < 4; ++i)
            {
                DetectorType detType = Configuration.Detector[i].DetectorType;
                Location loc = (Location)i;
                switch (detType)
                {
                    case DetectorType.FID:
                        HasDetector[i] = true;
                        SignalLevel_param[i] = new FID_SignalLevel(loc);
                        Temp_On_param[i] = new FID_TemperatureOn(loc);
                        Temp_Set_param[i] = new FID_TemperatureSet(loc);
                        Temp_Act_param[i] = new FID_TemperatureAct(loc);
                        HydrogenFlowOn_param[i] = new FID_HydrogenFlowOn(loc);
                        HydrogenFlowSet_param[i] = new FID_HydrogenFlowSet(loc);
                        HydrogenFlowAct_param[i] = new FID_HydrogenFlowAct(loc);
                        AirFlowOn_param[i] = new FID_AirFlowOn(loc);
                        AirFlowSet_param[i] = new FID_AirFlowSet(loc);
                        AirFlowAct_param[i] = new FID_AirFlowAct(loc);
                        MakeupFlow_On_param[i] = new FID_MakeupFlowOn(loc);
                        MakeupFlow_Set_param[i] = new FID_MakeupFlowSet(loc);
                        MakeupFlow_Act_param[i] = new FID_MakeupFlowAct(loc);
                        break;
                    // ECD and TCD fill only signal, main temperature and the makeup slots, so they
                    // each add 7 parameters. Their hydrogen and air entries stay null.
                    case DetectorType.ECD:
                        HasDetector[i] = true;
                        SignalLevel_param[i] = new ECD_SignalLevel(loc);
                        Temp_On_param[i] = new ECD_TemperatureOn(loc);
                        Temp_Set_param[i] = new ECD_TemperatureSet(loc);
                        Temp_Act_param[i] = new ECD_TemperatureAct(loc);
                        MakeupFlow_On_param[i] = new ECD_MakeupFlowOn(loc);
                        MakeupFlow_Set_param[i] = new ECD_MakeupFlowSet(loc);
                        MakeupFlow_Act_param[i] = new ECD_MakeupFlowAct(loc);
                        break;
                    // A TCD's reference-flow parameters go into the makeup-flow slots, so after
                    // the read they appear as MakeupGasFlow in the detector status.
                    case DetectorType.TCD:
                        HasDetector[i] = true;
                        SignalLevel_param[i] = new TCD_SignalLevel(loc);
                        Temp_On_param[i] = new TCD_TemperatureOn(loc);
                        Temp_Set_param[i] = new TCD_TemperatureSet(loc);
                        Temp_Act_param[i] = new TCD_TemperatureAct(loc);
                        MakeupFlow_On_param[i] = new TCD_ReferenceFlowOn(loc);
                        MakeupFlow_Set_param[i] = new TCD_ReferenceFlowSet(loc);
                        MakeupFlow_Act_param[i] = new TCD_ReferenceFlowAct(loc);
                        break;
                    case DetectorType.NPD:
                        HasDetector[i] = true;
                        SignalLevel_param[i] = new NPD_SignalLevel(loc);
                        Temp_On_param[i] = new NPD_TemperatureOn(loc);
                        Temp_Set_param[i] = new NPD_TemperatureSet(loc);
                        Temp_Act_param[i] = new NPD_TemperatureAct(loc);
                        HydrogenFlowOn_param[i] = new NPD_HydrogenFlowOn(loc);
                        HydrogenFlowSet_param[i] = new NPD_HydrogenFlowSet(loc);
                        HydrogenFlowAct_param[i] = new NPD_HydrogenFlowAct(loc);
                        AirFlowOn_param[i] = new NPD_AirFlowOn(loc);
                        AirFlowSet_param[i] = new NPD_AirFlowSet(loc);
                        AirFlowAct_param[i] = new NPD_AirFlowAct(loc);
                        MakeupFlow_On_param[i] = new NPD_MakeupFlowOn(loc);
                        MakeupFlow_Set_param[i] = new NPD_MakeupFlowSet(loc);
                        MakeupFlow_Act_param[i] = new NPD_MakeupFlowAct(loc);
                        break;
                    // An FPD fills base temperature into the main temperature slots and is the
                    // only type that fills the cell-temperature slots. It leaves the makeup slots
                    // null, so it adds 13 parameters in total.
                    case DetectorType.FPD:
                        HasDetector[i] = true;
                        SignalLevel_param[i] = new FPD_SignalLevel(loc);
                        Temp_On_param[i] = new FPD_BaseTemperatureOn(loc);
                        Temp_Set_param[i] = new FPD_BaseTemperatureSet(loc);
                        Temp_Act_param[i] = new FPD_BaseTemperatureAct(loc);
                        CellTemp_On_param[i] = new FPD_CellTemperatureOn(loc);
                        CellTemp_Set_param[i] = new FPD_CellTemperatureSet(loc);
                        CellTemp_Act_param[i] = new FPD_CellTemperatureAct(loc);
                        HydrogenFlowOn_param[i] = new FPD_HydrogenFlowOn(loc);
                        HydrogenFlowSet_param[i] = new FPD_HydrogenFlowSet(loc);
                        HydrogenFlowAct_param[i] = new FPD_HydrogenFlowAct(loc);
                        AirFlowOn_param[i] = new FPD_AirFlowOn(loc);
                        AirFlowSet_param[i] = new FPD_AirFlowSet(loc);
                        AirFlowAct_param[i] = new FPD_AirFlowAct(loc);
                        break;
                    default:
                        HasDetector[i] = false;
                        break;
                }

                // Signal level and main temperature are present for every fitted detector type.
                // Each optional group is tested only by its On entry, which relies on a case
                // always setting the On, Set and Act entries of a group together. A new detector
                // case must keep that rule, or a null Set or Act would be added to the request.
                if (HasDetector[i])
                {
                    paramList.Add(SignalLevel_param[i]);
                    paramList.Add(Temp_On_param[i]);
                    paramList.Add(Temp_Set_param[i]);
                    paramList.Add(Temp_Act_param[i]);
                    // The same null tests are repeated when the status is assembled, so the
                    // request side and the result side stay in step.
                    if (CellTemp_On_param[i] != null)
                    {
                        paramList.Add(CellTemp_On_param[i]);
                        paramList.Add(CellTemp_Set_param[i]);
                        paramList.Add(CellTemp_Act_param[i]);
                    }
                    if (HydrogenFlowOn_param[i] != null)
                    {
                        paramList.Add(HydrogenFlowOn_param[i]);
                        paramList.Add(HydrogenFlowSet_param[i]);
                        paramList.Add(HydrogenFlowAct_param[i]);
                    }
                    if (AirFlowOn_param[i] != null)
                    {
                        paramList.Add(AirFlowOn_param[i]);
                        paramList.Add(AirFlowSet_param[i]);
                        paramList.Add(AirFlowAct_param[i]);
                    }
                    if (MakeupFlow_On_param[i] != null)
                    {
                        paramList.Add(MakeupFlow_On_param[i]);
                        paramList.Add(MakeupFlow_Set_param[i]);
                        paramList.Add(MakeupFlow_Act_param[i]);
                    }
                }
            }

            // Auxiliary heaters form a 2 by 2 grid. Row 0 holds the two aux heaters and row 1
            // holds the two valve-oven heaters. The parameter arrays flatten this grid to four
            // entries.
            bool[,] HasAuxiliary = new bool[2, 2];
            // Just temperature at this time.
            BooleanParam[] Temp_On_param_at = new BooleanParam[4];
            TemperatureParam[] Temp_Set_param_at = new TemperatureParam[4];
            TemperatureParam[] Temp_Act_param_at = new TemperatureParam[4];

            for (int i = 0; i < 2; ++i)
            {
                for (int j = 0; j < 2; ++j)
                {
                    // Flat index is row times 2 plus column. For example, valve-oven heater 2 is
                    // at row 1, column 1, giving 1 * 2 + 1 = 3.
                    int index = (i * 2) + j;
                    // The presence flag for each heater comes straight from a Configuration
                    // boolean chosen by row and column. The parameter objects themselves are
                    // addressed by row and column, not by the flat index.
                    if (i == 0)
                        HasAuxiliary[i, j] = (j == 0) ? Configuration.HasAuxHeater1 : Configuration.HasAuxHeater2;
                    else
                        HasAuxiliary[i, j] = (j == 0) ? Configuration.HasValveOvenHeater1 : Configuration.HasValveOvenHeater2;

                    if (HasAuxiliary[i, j])
                    {
                        Temp_On_param_at[index] = new AuxTemperature_TemperatureOn(i, j);
                        paramList.Add(Temp_On_param_at[index]);
                        Temp_Set_param_at[index] = new AuxTemperature_TemperatureSet(i, j);
                        paramList.Add(Temp_Set_param_at[index]);
                        Temp_Act_param_at[index] = new AuxTemperature_TemperatureAct(i, j);
                        paramList.Add(Temp_Act_param_at[index]);
                    }
                }
            }

            // Auxiliary carriers form two modules of three channels each, flattened to six entries
            // at index module times 3 plus channel. For example, module 1, channel 2 is at index
            // 5.
            bool[] HasAuxCarrier = new bool[6];
            CarrierModeStatusParam[] AuxCarrier_Mode_param = new CarrierModeStatusParam[6];
            BooleanParam[] AuxCarrier_PressureOn_param = new BooleanParam[6];
            PressureParam[] AuxCarrier_PressureSet_param = new PressureParam[6];
            PressureParam[] AuxCarrier_PressureAct_param = new PressureParam[6];
            BooleanParam[] AuxCarrier_FlowOn_param = new BooleanParam[6];
            FlowParam[] AuxCarrier_FlowSet_param = new FlowParam[6];
            FlowParam[] AuxCarrier_FlowAct_param = new FlowParam[6];

            // Without enhanced aux-carrier support, no carrier parameters are requested and
            // HasAuxCarrier stays all false, so the assembly loop below skips all six entries.
            if (SupportsEnhancedAuxCarriers)
            {
                for (int i = 0; i < 2; ++i)
                {
                    for (int j = 0; j < 3; ++j)
                    {
                        int index = (i * 3) + j;
                        // Presence is decided per module, not per channel. All three channels of a
                        // module are flagged from the same Configuration value, so a fitted module
                        // adds 21 parameters and an unfitted one adds none.
                        HasAuxCarrier[index] = (i == 0) ? Configuration.HasAuxCarrierModule1 : Configuration.HasAuxCarrierModule2;

                        if (HasAuxCarrier[index])
                        {
                            AuxCarrier_Mode_param[index] = new AuxCarrier_CarrierModeStatus(i, j);
                            paramList.Add(AuxCarrier_Mode_param[index]);
                            AuxCarrier_PressureOn_param[index] = new AuxCarrier_PressureOn(i, j);
                            paramList.Add(AuxCarrier_PressureOn_param[index]);
                            AuxCarrier_PressureSet_param[index] = new AuxCarrier_PressureSet(i, j);
                            paramList.Add(AuxCarrier_PressureSet_param[index]);
                            AuxCarrier_PressureAct_param[index] = new AuxCarrier_PressureAct(i, j);
                            paramList.Add(AuxCarrier_PressureAct_param[index]);
                            AuxCarrier_FlowOn_param[index] = new AuxCarrier_FlowOn(i, j);
                            paramList.Add(AuxCarrier_FlowOn_param[index]);
                            AuxCarrier_FlowSet_param[index] = new AuxCarrier_FlowSet(i, j);
                            paramList.Add(AuxCarrier_FlowSet_param[index]);
                            AuxCarrier_FlowAct_param[index] = new AuxCarrier_FlowAct(i, j);
                            paramList.Add(AuxCarrier_FlowAct_param[index]);
                        }
                    }
                }
            }

            // Every parameter built above goes out in this single call. If it fails, the partly
            // filled status is discarded: the out value becomes null and the method returns false.
            if (!GetParams(paramList))
            {
                status = null;
                return false;
            }

            // Past this point the parameter objects passed to GetParams are read directly into the
            // status; no separate copy of the values is made.
            status.IsConnected = true;
            // The raw GC state and the status bytes are converted into the main status and the
            // wait-status list by helper methods on this class.
            status.MainStatus = ConvertToMainStatus(Main_GCState_param);
            status.WaitStatus = CreateWaitStatusList(Main_StatusBytes_param);
            status.ElapsedTime = Main_ElapsedTime_param;
            status.RemainingTime = Main_RemainingTime_param;
            status.OvenTemperature = new TemperatureStatus(Oven_TemperatureOn_param, Oven_TemperatureSet_param,
                Oven_TemperatureAct_param);

            // An inlet that was not requested is set explicitly to null. Callers can therefore
            // tell an empty position by testing the entry for null.
            for (int i = 0; i < 2; ++i)
            {
                if (!HasInlet[i])
                {
                    status.Inlets[i] = null;
                    continue;
                }

                InletStatus inStatus = new InletStatus();
                inStatus.CarrierMode = SSL_CarrierModeStatus_param[i];
                inStatus.Temperature = new TemperatureStatus(SSL_TemperatureOn_param[i], SSL_TemperatureSet_param[i],
                    SSL_TemperatureAct_param[i]);
                inStatus.CarrierFlow = new FlowStatus(SSL_ColumnFlowOn_param[i], SSL_ColumnFlowSet_param[i], SSL_ColumnFlowAct_param[i]);
                inStatus.SplitFlow = new FlowStatus(SSL_SplitFlowOn_param[i], SSL_SplitFlowSet_param[i], SSL_SplitFlowAct_param[i]);
                inStatus.CarrierPressure = new PressureStatus(SSL_PressureOn_param[i], SSL_PressureSet_param[i],
                    SSL_PressureAct_param[i]);
                status.Inlets[i] = inStatus;
            }

            // Detector positions without a device are likewise set to null. Fitted ones get only
            // the groups whose On entry was filled, so CellTemperature, HydrogenFlow, AirFlow and
            // MakeupGasFlow can each be left unset depending on the type.
            for (int i = 0; i < 4; ++i)
            {
                if (!HasDetector[i])
                {
                    status.Detectors[i] = null;
                    continue;
                }

                DetectorStatus detStatus = new DetectorStatus();
                detStatus.SignalLevel = SignalLevel_param[i];
                detStatus.Temperature = new TemperatureStatus(Temp_On_param[i], Temp_Set_param[i], Temp_Act_param[i]);
                // This check matches the one used when building the request, so a group is wrapped
                // here only if it was part of the read.
                if (CellTemp_On_param[i] != null)
                    detStatus.CellTemperature = new TemperatureStatus(CellTemp_On_param[i], CellTemp_Set_param[i], CellTemp_Act_param[i]);
                if (HydrogenFlowOn_param[i] != null)
                    detStatus.HydrogenFlow = new FlowStatus(HydrogenFlowOn_param[i], HydrogenFlowSet_param[i],
                        HydrogenFlowAct_param[i]);
                if (AirFlowOn_param[i] != null)
                    detStatus.AirFlow = new FlowStatus(AirFlowOn_param[i], AirFlowSet_param[i], AirFlowAct_param[i]);
                if (MakeupFlow_On_param[i] != null)
                    detStatus.MakeupGasFlow = new FlowStatus(MakeupFlow_On_param[i], MakeupFlow_Set_param[i],
                        MakeupFlow_Act_param[i]);
                // The detector state is not read from a per-detector parameter. It is looked up by
                // location in the single shared Main_DetectorStatus parameter.
                detStatus.State = Main_DetectorStatus_param.GetDetectorState((Location)i);
                status.Detectors[i] = detStatus;
            }

            // The flat heater index is split back into row and column to test presence. For
            // example, index 2 gives 2 / 2 = 1 and 2 % 2 = 0, which is the first valve-oven
            // heater. Missing heaters are skipped rather than set to null.
            for (int i = 0; i < 4; ++i)
            {
                if (!HasAuxiliary[i / 2, i % 2])
                    continue;

                status.AuxTemperatures[i] = new TemperatureStatus(Temp_On_param_at[i], Temp_Set_param_at[i],
                    Temp_Act_param_at[i]);
            }

            // Only carriers flagged during the request are filled. Unfitted carriers, and all six
            // when enhanced carriers are not supported, keep whatever HermesStatus holds for them.
            for (int i = 0; i < 6; ++i)
            {
                if (!HasAuxCarrier[i])
                    continue;

                AuxCarrierStatus carStatus = new AuxCarrierStatus();
                carStatus.CarrierMode = AuxCarrier_Mode_param[i];
                carStatus.Flow = new FlowStatus(AuxCarrier_FlowOn_param[i], AuxCarrier_FlowSet_param[i],
                    AuxCarrier_FlowAct_param[i]);
                carStatus.Pressure = new PressureStatus(AuxCarrier_PressureOn_param[i], AuxCarrier_PressureSet_param[i],
                    AuxCarrier_PressureAct_param[i]);
                status.AuxCarriers[i] = carStatus;
            }

            // Reaching this line means the read succeeded and every fitted slot has been filled.
            return true;
        }
        #endregion
    }
}
