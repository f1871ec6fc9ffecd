/*
 * Reads instrument status, the run log and detector data from a connected HermesGC, and writes
 * sample rates, channel definitions and autozero back to it. GetDiagnostics builds a list of Param
 * objects shaped by the current Configuration, fetches them all with one GetParams call, then
 * copies the filled-in values into a Diagnostics object. The other readers send a command through
 * Execute and decode its big-endian byte reply by fixed offsets. The integer variants wrap the
 * float readers and convert each value with ScaleDataToLegacy or ScaleDataToInteger. Detectors 1
 * and 2 use command sub-id 0, and detectors 3 and 4 use sub-id 1 only when the auxiliary checks
 * pass.
 */
using System;
using System.Collections.Generic;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;
using Brimerel.GCMS.Hermes.Inst.Params;
using Brimerel.GCMS.Properties;

namespace Brimerel.GCMS.Hermes.Inst
{
  public partial class HermesGC : GCBase
  {
    /// <summary>
    /// Returns false with a null result when disconnected or when the batched parameter read fails;
    /// otherwise returns true with every configured module filled in.
    /// </summary>
    public bool GetDiagnostics(out Diagnostics diagnostics)
    {
      if (!IsConnected)
      {
        diagnostics = null;
        return false;
      }
      diagnostics = new Diagnostics();
      // The slot counts are fixed at 2 inlets and 4 detectors, so Configuration.Inlet and
      // Configuration.Detector must hold at least that many entries.
      for (int i = 0; i < 2; i++)
      {
        diagnostics.InletType[i] = Configuration.Inlet[i].InletType;
        diagnostics.InletSubtype[i] = Configuration.Inlet[i].InletSubtype;
      }
      for (int i = 0; i < 4; i++)
        diagnostics.DetectorType[i] = Configuration.Detector[i].DetectorType;

      diagnostics.HasAuxControl = Configuration.HasAuxControlModule;
      diagnostics.HasValveOven = Configuration.HasValveOvenModule;
      diagnostics.HasAuxCarrier1 = Configuration.HasAuxCarrierModule1;
      diagnostics.HasAuxCarrier2 = Configuration.HasAuxCarrierModule2;

      // Every parameter goes into one list so a single GetParams call fetches them all. Each
      // object is also kept in its own local so its value can be read back once the call has
      // filled it.
      List<Param> paramList = new List<Param>();
      Main_FirmwareVersion mfv = new Main_FirmwareVersion();
      paramList.Add(mfv);
      Main_BootloaderVersion mbv = new Main_BootloaderVersion();
      paramList.Add(mbv);
      Main_HMIFirmwareVersion mhfv = new Main_HMIFirmwareVersion();
      paramList.Add(mhfv);
      Config_MainUnitSerialNumber msn = new Config_MainUnitSerialNumber();
      paramList.Add(msn);
      Config_HMISerialNumber hsn = new Config_HMISerialNumber();
      paramList.Add(hsn);
      Config_ElectronicsSerialNumber esn = new Config_ElectronicsSerialNumber();
      paramList.Add(esn);
      Main_TotalRuns ttlRun = new Main_TotalRuns();
      paramList.Add(ttlRun);
      Config_ManufactureDate cmfd = new Config_ManufactureDate();
      paramList.Add(cmfd);
      Main_MACAddress mmac = new Main_MACAddress();
      paramList.Add(mmac);
      Main_IPAddress mipa = new Main_IPAddress();
      paramList.Add(mipa);
      Main_SubnetMask msnm = new Main_SubnetMask();
      paramList.Add(msnm);
      Main_GatewayAddress mgi = new Main_GatewayAddress();
      paramList.Add(mgi);
      Main_DataSystemPort mdsp = new Main_DataSystemPort();
      paramList.Add(mdsp);
      Main_TelnetPort mtp = new Main_TelnetPort();
      paramList.Add(mtp);
      Main_BootloaderPort mbp = new Main_BootloaderPort();
      paramList.Add(mbp);
      Main_DigIOStatus mds = new Main_DigIOStatus();
      paramList.Add(mds);
      Main_ACMainVoltage mv = new Main_ACMainVoltage();
      paramList.Add(mv);
      Oven_PowerLevelActual oopla = new Oven_PowerLevelActual();
      paramList.Add(oopla);
      Oven_FlapPosition ofp = new Oven_FlapPosition();
      paramList.Add(ofp);
      Main_ElectronicsTemperature met = new Main_ElectronicsTemperature();
      paramList.Add(met);
      Main_AmbientPressure map = new Main_AmbientPressure();
      paramList.Add(map);
      Oven_FirmwareVersion mfv2 = new Oven_FirmwareVersion();
      paramList.Add(mfv2);
      Main_AlarmCode mac = new Main_AlarmCode();
      paramList.Add(mac);
      // The arrays are indexed by inlet slot. Only Split and PTV inlets get objects, so a slot of
      // any other type stays null and adds nothing to the request.
      FirmwareVersionParam[] ifv = new FirmwareVersionParam[2];
      SerialNumberParam[] ism = new SerialNumberParam[2];
      TemperatureParam[] itmt = new TemperatureParam[2];
      for (int i = 0; i < 2; i++)
      {
        // The slot number doubles as the Location, so slot 0 maps to the Location whose underlying
        // value is 0.
        Location loc = (Location)i;
        switch (Configuration.Inlet[i].InletType)
        {
          case InletType.Split: ifv[i] = new SSL_FirmwareVersion(loc); ism[i] = new SSL_SerialNumber(loc); itmt[i] = new SSL_ManifoldTemperatureAct(loc); break;
          case InletType.PTV: ifv[i] = new PTV_FirmwareVersion(loc); ism[i] = new PTV_SerialNumber(loc); itmt[i] = new PTV_ManifoldTemperatureAct(loc); break;
        }
        // Checking only the firmware entry is enough, because each switch case sets all three
        // arrays together.
        if (ifv[i] != null)
        {
          paramList.Add(ifv[i]);
          paramList.Add(ism[i]);
          paramList.Add(itmt[i]);
        }
      }

      // Same pattern as the inlets, for the four detector slots. A detector type with no case here
      // leaves its three entries null.
      FirmwareVersionParam[] dfv = new FirmwareVersionParam[4];
      SerialNumberParam[] dsm = new SerialNumberParam[4];
      TemperatureParam[] dmt = new TemperatureParam[4];
      for (int i = 0; i < 4; i++)
      {
        Location loc = (Location)i;
        switch (Configuration.Detector[i].DetectorType)
        {
          case DetectorType.FID: dfv[i] = new FID_FirmwareVersion(loc); dsm[i] = new FID_SerialNumber(loc); dmt[i] = new FID_ManifoldTemperatureAct(loc); break;
          case DetectorType.ECD: dfv[i] = new ECD_FirmwareVersion(loc); dsm[i] = new ECD_SerialNumber(loc); dmt[i] = new ECD_ManifoldTemperatureAct(loc); break;
          case DetectorType.TCD: dfv[i] = new TCD_FirmwareVersion(loc); dsm[i] = new TCD_SerialNumber(loc); dmt[i] = new TCD_ManifoldTemperatureAct(loc); break;
          case DetectorType.NPD: dfv[i] = new NPD_FirmwareVersion(loc); dsm[i] = new NPD_SerialNumber(loc); dmt[i] = new NPD_ManifoldTemperatureAct(loc); break;
          case DetectorType.FPD: dfv[i] = new FPD_FirmwareVersion(loc); dsm[i] = new FPD_SerialNumber(loc); dmt[i] = new FPD_ManifoldTemperatureAct(loc); break;
        }
        if (dfv[i] != null)
        {
          paramList.Add(dfv[i]);
          paramList.Add(dsm[i]);
          paramList.Add(dmt[i]);
        }
      }

      // The aux temperature parameters take index 0 for the aux control module and index 1 for the
      // valve oven. The locals stay null when the module is absent.
      AuxTemperature_FirmwareVersion acfv = null;
      AuxTemperature_SerialNumber acsn = null;
      if (Configuration.HasAuxControlModule)
      {
        acfv = new AuxTemperature_FirmwareVersion(0);
        paramList.Add(acfv);
        acsn = new AuxTemperature_SerialNumber(0);
        paramList.Add(acsn);
      }

      AuxTemperature_FirmwareVersion vofv = null;
      AuxTemperature_SerialNumber vosn = null;
      if (Configuration.HasValveOvenModule)
      {
        vofv = new AuxTemperature_FirmwareVersion(1);
        paramList.Add(vofv);
        vosn = new AuxTemperature_SerialNumber(1);
        paramList.Add(vosn);
      }

      // Aux carrier modules 1 and 2 map to carrier indexes 0 and 1.
      AuxCarrier_FirmwareVersion aucfv = null;
      AuxCarrier_SerialNumber aucsn = null;
      if (Configuration.HasAuxCarrierModule1)
      {
        aucfv = new AuxCarrier_FirmwareVersion(0);
        paramList.Add(aucfv);
        aucsn = new AuxCarrier_SerialNumber(0);
        paramList.Add(aucsn);
      }

      AuxCarrier_FirmwareVersion acrfv = null;
      AuxCarrier_SerialNumber acrsn = null;
      if (Configuration.HasAuxCarrierModule2)
      {
        acrfv = new AuxCarrier_FirmwareVersion(1);
        paramList.Add(acrfv);
        acrsn = new AuxCarrier_SerialNumber(1);
        paramList.Add(acrsn);
      }

      // If any parameter in the batch fails, the partly built Diagnostics is dropped rather than
      // returned half filled.
      if (!GetParams(paramList))
      {
        diagnostics = null;
        return false;
      }

      diagnostics.MainUnitVersion = mfv;
      diagnostics.BootloaderVersion = mbv;
      // The HMI firmware version and serial number are read through HasValue and fall back to null
      // when the instrument supplied no value. The other fields take the Param objects directly.
      diagnostics.HMIVersion = mhfv.HasValue ? mhfv.Value : null;
      diagnostics.MainUnitSerialNum = msn;
      diagnostics.HMISerialNum = hsn.HasValue ? hsn.Value : null;
      diagnostics.ElectronicsSerialNum = esn;
      diagnostics.TotalRuns = ttlRun;
      diagnostics.ManufactureDate = cmfd;
      diagnostics.MACAddress = mmac;
      diagnostics.IPAddress = mipa;
      diagnostics.IPSubnetMask = msnm;
      diagnostics.GatewayIPAddress = mgi;
      diagnostics.DataSystemTCPPort = mdsp;
      diagnostics.TelnetTCPPort = mtp;
      diagnostics.BootloaderTCPPort = mbp;
      // One digital I/O status parameter feeds two fields: the design AC voltage and the oven door
      // state.
      diagnostics.MainVoltageDesign = mds.DesignACVoltage;
      diagnostics.MainVoltageActual = mv;
      diagnostics.AmbientPressure = map;
      diagnostics.OvenDoorOpen = mds.OvenDoorOpen;
      diagnostics.OvenPowerLevel = oopla;
      diagnostics.ExhaustOpenLevel = ofp;
      diagnostics.ElectronicsTemperature = met;
      diagnostics.AmbientPressure = map;
      diagnostics.AlarmCode = mac;
      diagnostics.OvenVersion = mfv2;

      for (int i = 0; i < 2; i++)
      {
        // An inlet whose type is neither None nor handled by the switch above still enters this
        // branch, and its entries are copied as null.
        if (Configuration.Inlet[i].InletType != InletType.None)
        {
          diagnostics.InletVersion[i] = ifv[i];
          diagnostics.InletSerialNum[i] = ism[i];
          diagnostics.InletManifoldTemperature[i] = itmt[i];
        }
      }

      for (int i = 0; i < 4; i++)
      {
        if (Configuration.Detector[i].DetectorType != DetectorType.None)
        {
          diagnostics.DetectorVersion[i] = dfv[i];
          diagnostics.DetectorSerialNum[i] = dsm[i];
          diagnostics.DetectorManifoldTemperature[i] = dmt[i];
        }
      }

      // This guard repeats the one used when the request was built, so the locals read here are
      // non-null.
      if (Configuration.HasAuxControlModule)
      {
        diagnostics.AuxControlVersion = acfv;
        diagnostics.AuxControlSerialNum = acsn;
      }

      if (Configuration.HasValveOvenModule)
      {
        diagnostics.ValveOvenVersion = vofv;
        diagnostics.ValveOvenSerialNum = vosn;
      }

      if (Configuration.HasAuxCarrierModule1)
      {
        diagnostics.AuxCarrier1Version = aucfv;
        diagnostics.AuxCarrier1SerialNum = aucsn;
      }

      if (Configuration.HasAuxCarrierModule2)
      {
        diagnostics.AuxCarrier2Version = acrfv;
        diagnostics.AuxCarrier2SerialNum = acrsn;
      }

      return true;
    }

    /// <summary>
    /// The reply is a run of 13-byte records: a 3-byte timestamp, a 2-byte code, then two 4-byte
    /// parameters. Returns false with null when disconnected or when the command fails.
    /// </summary>
    public bool GetRunLog(out RunLogEntry[] runLog)
    {
      if (!IsConnected)
      {
        runLog = null;
        return false;
      }
      byte[] data;
      if (!Execute(CommandID.GetRunLog, 0, null, out data))
      {
        runLog = null;
        return false;
      }
      List<RunLogEntry> rll = new List<RunLogEntry>();
      // Integer division drops any trailing partial record. For example, a 40-byte reply gives 3
      // entries and ignores the last byte.
      int numEntries = data.Length / 13;
      for (int i = 0; i < numEntries; i++)
      {
        int index = i * 13;
        uint timeStamp = BigEndianBitConverter.ToUInt24(data, index);
        index += 3;
        RunLogCode runCode = (RunLogCode)BigEndianBitConverter.ToUInt16(data, index);
        index += 2;
        uint param1 = BigEndianBitConverter.ToUInt32(data, index);
        index += 4;
        uint param2 = BigEndianBitConverter.ToUInt32(data, index);
        index += 4;
        // Records for which CreateRunLogEntry returns null are skipped, so the array can be
        // shorter than numEntries.
        RunLogEntry rle = CreateRunLogEntry(runCode, timeStamp, param1, param2);
        if (rle != null)
          rll.Add(rle);
      }
      runLog = rll.ToArray();
      return true;
    }

    /// <summary>
    /// Channel 0 to 3 is sent as sub-id 0x41 to 0x44. An empty reply still returns true, leaving
    /// data null and index at -1.
    /// </summary>
    public bool GetData(int channel, out float[] data, out int index)
    {
      if (channel < 0 || channel >= 4)
        throw new ArgumentException(Properties.Resources.Error_InvalidChannelNumber);

      data = null;
      index = -1;

      byte chan = (byte)(channel + 0x41);
      byte[] buffer;
      if (!Execute(CommandID.GetData, chan, null, out buffer))
        return false;

      if (buffer == null || buffer.Length == 0)
        return true;

      // The reply starts with a 4-byte signed index followed by 4-byte floats. For example, a
      // 12-byte reply gives one index and two samples. Leftover bytes that do not fill a float are
      // ignored.
      index = BigEndianBitConverter.ToInt32(buffer, 0);
      int len = (buffer.Length - 4) / 4;
      data = new float[len];
      for (int i = 0; i < len; i++)
      {
        int offset = (i * 4) + 4;
        data[i] = BigEndianBitConverter.ToSingle(buffer, offset);
      }
      return true;
    }

    /// <summary>
    /// Converts the float samples to the legacy integer scale. The out index is overwritten by the
    /// float reader, so an empty reply yields -1 here, not the 0 set above.
    /// </summary>
    public override bool GetData(int channel, out int[] data, out int index)
    {
      data = null;
      index = 0;
      float[] floatData;
      if (!GetData(channel, out floatData, out index))
        return false;

      if (floatData == null || floatData.Length == 0)
        return true;

      data = ScaleDataToLegacy(channel, floatData);

      return true;
    }

    /// <summary>
    /// Same flow as the legacy override but uses ScaleDataToInteger. An empty reply returns true
    /// with data null.
    /// </summary>
    public bool GetDataInteger(int channel, out int[] data, out int index)
    {
      data = null;
      index = 0;
      float[] floatData;
      if (!GetData(channel, out floatData, out index))
      {
        data = null;
        return false;
      }

      if (floatData == null || floatData.Length == 0)
        return true;

      data = ScaleDataToInteger(channel, floatData);

      return true;
    }

    /// <summary>
    /// CheckData with sub-id 0x40 covers detectors 1 and 2, and 0x41 covers 3 and 4. Each reply
    /// must be exactly 12 bytes, and only its first two floats are read.
    /// </summary>
    public bool GetDataLevels(out float level1, out float level2, out float level3, out float level4)
    {
      level1 = 0;
      level2 = 0;
      level3 = 0;
      level4 = 0;
      byte[] data;
      if (!Execute(CommandID.CheckData, (byte)0x40, null, out data) || data == null || data.Length != 12)
        return false;
      level1 = BigEndianBitConverter.ToSingle(data, 0);
      level2 = BigEndianBitConverter.ToSingle(data, 4);
      // Without aux detector support and a valve oven module, levels 3 and 4 stay 0. If the second
      // command fails, levels 1 and 2 are already set even though false is returned.
      if (SupportsAuxDetectors && Configuration.HasValveOvenModule)
      {
        if (!Execute(CommandID.CheckData, (byte)0x41, null, out data) || data == null || data.Length != 12)
          return false;
        level3 = BigEndianBitConverter.ToSingle(data, 0);
        level4 = BigEndianBitConverter.ToSingle(data, 4);
      }
      return true;
    }

    /// <summary>
    /// Each level is scaled on its own as a one-element array, using its channel number 0 to 3.
    /// Levels 3 and 4 are scaled even when they kept their default of 0.
    /// </summary>
    public bool GetDataLevels(out int level1, out int level2, out int level3, out int level4)
    {
      level1 = 0;
      level2 = 0;
      level3 = 0;
      level4 = 0;

      float fl1, fl2, fl3, fl4;
      if (!GetDataLevels(out fl1, out fl2, out fl3, out fl4))
        return false;

      int[] scaledLevels = ScaleDataToLegacy(0, new float[] { fl1 });
      level1 = scaledLevels[0];
      scaledLevels = ScaleDataToLegacy(1, new float[] { fl2 });
      level2 = scaledLevels[0];
      scaledLevels = ScaleDataToLegacy(2, new float[] { fl3 });
      level3 = scaledLevels[0];
      scaledLevels = ScaleDataToLegacy(3, new float[] { fl4 });
      level4 = scaledLevels[0];

      return true;
    }

    /// <summary>
    /// Same as the legacy level reader but converts with ScaleDataToInteger.
    /// </summary>
    public bool GetDataLevelsInteger(out int level1, out int level2, out int level3, out int level4)
    {
      level1 = 0;
      level2 = 0;
      level3 = 0;
      level4 = 0;

      float fl1, fl2, fl3, fl4;
      if (!GetDataLevels(out fl1, out fl2, out fl3, out fl4))
        return false;

      int[] scaledLevels = ScaleDataToInteger(0, new float[] { fl1 });
      level1 = scaledLevels[0];
      scaledLevels = ScaleDataToInteger(1, new float[] { fl2 });
      level2 = scaledLevels[0];
      scaledLevels = ScaleDataToInteger(2, new float[] { fl3 });
      level3 = scaledLevels[0];
      scaledLevels = ScaleDataToInteger(3, new float[] { fl4 });
      level4 = scaledLevels[0];

      return true;
    }

    /// <summary>
    /// Each GetControls reply must be 6 bytes, and its first two 16-bit words are the two
    /// detectors' rates. The second request depends only on SupportsAuxDetectors.
    /// </summary>
    public bool GetSampleRates(out int rate1, out int rate2, out int rate3, out int rate4)
    {
      rate1 = rate2 = rate3 = rate4 = 0;
      byte[] data;

      // Detector 1 and 2
      if (!Execute(CommandID.GetControls, 0, null, out data) || data == null || data.Length != 6)
        return false;

      rate1 = BigEndianBitConverter.ToInt16(data, 0);
      rate2 = BigEndianBitConverter.ToInt16(data, 2);

      if (SupportsAuxDetectors)
      {
        // Detector 3 and 4
        if (!Execute(CommandID.GetControls, 1, null, out data) || data == null || data.Length != 6)
          return false;

        rate3 = BigEndianBitConverter.ToInt16(data, 0);
        rate4 = BigEndianBitConverter.ToInt16(data, 2);
      }

      // A rate of 0 or below becomes 1, so callers never see a zero rate.
      rate1 = Math.Max(rate1, 1);
      rate2 = Math.Max(rate2, 1);
      rate3 = Math.Max(rate3, 1);
      rate4 = Math.Max(rate4, 1);

      // Rates 3 and 4 get a floor of 10. Without aux detectors they start at 0, go to 1 above, and
      // end at 10.
      rate3 = Math.Max(rate3, 10);
      rate4 = Math.Max(rate4, 10);

      // The rates read back are cached in the configuration's detector entries, in slot order.
      if (Configuration != null)
      {
        int[] rates = new[] { rate1, rate2, rate3, rate4 };
        for (int i = 0; i < 4; i++)
          Configuration.Detector[i].SampleRate = rates[i];
      }

      return true;
    }

    /// <summary>
    /// Rates are truncated to 16 bits, and the third word is always written as zero. The same
    /// 6-byte buffer is refilled for detectors 3 and 4.
    /// </summary>
    public bool SetSampleRates(int rate1, int rate2, int rate3, int rate4)
    {
      byte[] data = new byte[6];
      BigEndianBitConverter.PutInt16((short)rate1, data, 0);
      BigEndianBitConverter.PutInt16((short)rate2, data, 2);
      BigEndianBitConverter.PutInt16(0, data, 4);
      if (!Execute(CommandID.SetControls, 0, data))
        return false;

      if (SupportsAuxDetectors && Configuration.HasValveOvenModule)
      {
        BigEndianBitConverter.PutInt16((short)rate3, data, 0);
        BigEndianBitConverter.PutInt16((short)rate4, data, 2);
        BigEndianBitConverter.PutInt16(0, data, 4);
        if (!Execute(CommandID.SetControls, 1, data))
          return false;
      }

      // Reading the rates back after writing refreshes Configuration.Detector[].SampleRate with
      // the clamped values the instrument reports. The values written into the parameters are not
      // returned to the caller.
      if (!GetSampleRates(out rate1, out rate2, out rate3, out rate4))
        return false;

      return true;
    }

    /// <summary>
    /// Outputs default to None. Each reply must be exactly 3 bytes, and only the first two bytes,
    /// one per channel, are used.
    /// </summary>
    public bool GetDataChannelDefinitions(out DataChannelDefinition chan1, out DataChannelDefinition chan2,
                                          out DataChannelDefinition chan3, out DataChannelDefinition chan4)
    {
      chan1 = DataChannelDefinition.None;
      chan2 = DataChannelDefinition.None;
      chan3 = DataChannelDefinition.None;
      chan4 = DataChannelDefinition.None;

      byte[] data;
      if (!Execute(CommandID.GetDataChannelDefinition, 0, null, out data) || data == null || data.Length != 3)
        return false;
      chan1 = (DataChannelDefinition)data[0];
      chan2 = (DataChannelDefinition)data[1];

      if (SupportsAuxDetectors && Configuration.HasValveOvenModule)
      {
        if (!Execute(CommandID.GetDataChannelDefinition, 1, null, out data) || data == null || data.Length != 3)
          return false;
        chan3 = (DataChannelDefinition)data[0];
        chan4 = (DataChannelDefinition)data[1];
      }
      return true;
    }

    /// <summary>
    /// The third byte of each payload is always zero.
    /// </summary>
    public bool SetDataChannelDefinitions(DataChannelDefinition chan1, DataChannelDefinition chan2, DataChannelDefinition chan3, DataChannelDefinition chan4)
    {
      if (!Execute(CommandID.SetDataChannelDefinition, 0, new byte[] { (byte)chan1, (byte)chan2, 0 }))
        return false;

      // Because of the short-circuit, the second command is sent only with aux detector support
      // and a valve oven module. Otherwise channels 3 and 4 are silently skipped and true is
      // returned.
      if (SupportsAuxDetectors && Configuration.HasValveOvenModule && 
          !Execute(CommandID.SetDataChannelDefinition, 1, new byte[] { (byte)chan3, (byte)chan4, 0 }))
        return false;

      return true;
    }

    /// <summary>
    /// Sends a single autozero-on parameter for the given detector location and returns whether
    /// SendParams succeeded.
    /// </summary>
    public bool SetDetectorAutozero(Location location)
    {
      DetMethod_AutoZeroOn p = new DetMethod_AutoZeroOn(location, true);
      return SendParams(new Param[] { p });
    }
  }
}
