/*
 * Reads versioned binary method records for the BonanzaTD instrument into BonanzaVolatileData,
 * upgrading version 1 mode names, parameter names and parameter values along the way, and supplies
 * the static menu, icon and status-page hooks the host queries for this instrument. The three
 * LoadMethod overloads all call the four-argument one. Passing null makes it build a new data
 * object from the archive through the maps from VariableMigration and VariableMigrationValues.
 * Passing an existing object only copies name, file, parameters and configuration into it. Either
 * way the trailing fields are then read in a fixed order gated by the stored version, so the
 * archive must be positioned at the two-byte version. DPAMenu rebuilds a menu on each access and
 * ticks entries whose forms are open, and StatusPage lazily creates the shared method engine under
 * s_lock before returning a status control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.SpectralData;
using Norrato.TOFDS.Instrument.BonanzaTD.Properties;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Interop;
using System.Threading;
using Norrato.TOFDS.UserInterface.UserControls;
using Norrato.TOFDS.Instrument.BonanzaTD;

namespace Norrato.TOFDS.Instrument
{
    public partial class BonanzaTDInstrument : SpectralData.SpectralData
    {
        /// <summary>
        /// Method to read BonanzaTD method data up to version 5
        /// </summary>
        /// <param name="objNewVData">new method data object</param>
        /// <param name="objOldVData">old method data object</param>
        /// <param name="archive">package containing received method data</param>
        /// <param name="description">method description</param>
        public static VolatileData LoadMethod(VolatileData objNewVData,
                                              VolatileData objOldVData,
                                              BinaryReader archive,
                                              string description)
        {
            VolatileData pDV = null;

            // The cast yields null when objNewVData is null, which selects the build-from-archive
            // branch below; a non-null argument of another VolatileData type throws
            // InvalidCastException here, outside the try.
            BonanzaVolatileData objBonnieVData = (BonanzaVolatileData)objNewVData;
            // Any exception raised inside this block is caught below, so the method then returns
            // whatever objBonnieVData holds at that moment: null, or a partly filled object.
            try
            {
                // The first two bytes of the record are the format version, which BitConverter
                // interprets in the machine's byte order; any value up to 5, including zero or
                // negative, takes this branch, and such low values read only the base and common
                // fields.
                short iVersion = BitConverter.ToInt16(archive.ReadBytes(2), 0);
                if (iVersion <= 5)
                {
                    string sSampleName = null;
                    string sFile = null;
                    int iArgs = 0;
                    Dictionary<string, string> tpv = null;
                    string sDeviceAddress = null, sCustomConfig = null;
                    string sOriginal = null;
                    Dictionary<string, string> migration = null;
                    Dictionary<string, Dictionary<string, string>> migrateValue = null;
                    Dictionary<string, string> translation = null;
                    string sVariable = null, sVariableTranslated = null;

                    if (objBonnieVData == null)
                    {
                        // Layout for this branch: sample name, file, parameter count, that many
                        // name/value string pairs, device address, then the mode string; the other
                        // branch reads the same number of items, so both leave the stream at the
                        // common trailer.
                        sSampleName = archive.ReadString();
                        sFile = archive.ReadString();
                        iArgs = archive.ReadInt32();
                        tpv = new Dictionary<string, string>(iArgs);
                        for (int i = 0; i < iArgs; ++i)
                            tpv.Add(archive.ReadString(), archive.ReadString());

                        sDeviceAddress = archive.ReadString();
                        sCustomConfig = archive.ReadString();

                        // Keeps the stored mode so that a rename by VariableMigration can be
                        // logged.
                        sOriginal = sCustomConfig;
                        // Must run before VariableMigrationValues, because sCustomConfig is passed
                        // by ref and may be renamed and the value table is chosen by the new name;
                        // for example 'TD100 Internal Std.2-3 Stage Desorb' becomes 'TD100-S2.2-3
                        // Stage Desorb', and only that name unlocks its StdInjectType value
                        // translation.
                        migration = VariableMigration(iVersion, ref sCustomConfig);
                        migrateValue = VariableMigrationValues(iVersion, sCustomConfig);

                        // Case-insensitive, so a difference in letter case alone is not logged as
                        // a rename.
                        if (string.Compare(sOriginal, sCustomConfig, true) != 0)
                            Tracer.InfoFormat("Mode Changed from '{0}' to '{1}'", sOriginal, sCustomConfig);

                        // Builds the upgraded parameter map: each stored name is renamed through
                        // migration, and its value through migrateValue. Version 1 example:
                        // SeqVar_RecollectionType = '1' under 'TD100-S2.2-3 Stage Desorb' is added
                        // as RecollectionType = 'Same'.
                        translation = new Dictionary<string, string>(tpv.Count);
                        foreach (string sVariableName in tpv.Keys)
                        {
                            // Names without a migration entry keep their stored name.
                            sVariable = sVariableName;
                            if (migration.ContainsKey(sVariableName))
                                sVariable = migration[sVariableName];

                            sVariableTranslated = tpv[sVariableName];
                            // The value table is keyed by the old name, not the renamed one, and
                            // then by the old value; values without an entry pass through
                            // unchanged.
                            if (migrateValue.ContainsKey(sVariableName) &&
                                migrateValue[sVariableName].ContainsKey(sVariableTranslated))
                                sVariableTranslated = migrateValue[sVariableName][sVariableTranslated];

                            // Case-sensitive, unlike the mode comparison, so every altered value
                            // is logged.
                            if (string.Compare(sVariableTranslated, tpv[sVariableName]) != 0)
                                Tracer.InfoFormat("Variable value changed from '{0}' to '{1}'", tpv[sVariableName],
                                                  sVariableTranslated);

                            // Dictionary.Add throws if two stored names end up under the same new
                            // name; the outer handler then catches it and the method returns null.
                            translation.Add(sVariable, sVariableTranslated);
                        }

                        // The object is created only after every name and value has been
                        // translated, so its constructor receives the upgraded mode and parameter
                        // map together with OPT_BASE.
                        objBonnieVData = new BonanzaVolatileData(OPT_BASE, sCustomConfig, sDeviceAddress, translation);

                        objBonnieVData.Name = sSampleName;
                        objBonnieVData.sFile = sFile;

                        // sMethodMode holds the migrated mode, not the one stored in the archive.
                        objBonnieVData.sMethodMode = sCustomConfig;

                        // Both maps stay on the object; the version 4 and 5 sections below append
                        // stored entries to them.
                        objBonnieVData.m_migrateFields = migration;
                        objBonnieVData.m_migrateFieldValues = migrateValue;
                    }
                    else // Clear tube method, so only copy a few properties from the archive
                    {
                        // Existing-object path: the stored parameters replace mapParameters
                        // without any name or value migration, and the two trailing strings are
                        // taken as local configuration and method mode.
                        objBonnieVData.Name = archive.ReadString();
                        objBonnieVData.sFile = archive.ReadString();
                        int iArg = archive.ReadInt32();
                        objBonnieVData.mapParameters = new Dictionary<string, string>(iArg);
                        for (int i = 0; i < iArg; ++i)
                            objBonnieVData.mapParameters.Add(archive.ReadString(), archive.ReadString());

                        objBonnieVData.SetLocalConfig(archive.ReadString());
                        objBonnieVData.sMethodMode = archive.ReadString();

                        // Called after sMethodMode is assigned because it loads defaults for that
                        // mode.
                        objBonnieVData.LoadDefaults(objBonnieVData.sMethodMode, true);
                    }

                    // Common trailer read by both branches in this fixed order: tube, recollect
                    // and injection as Int32, gas as a string, channel as Int32.
                    objBonnieVData.m_iTube = archive.ReadInt32();
                    objBonnieVData.m_iRecollect = archive.ReadInt32();
                    objBonnieVData.m_iInjection = archive.ReadInt32();
                    objBonnieVData.m_sGas = archive.ReadString();
                    objBonnieVData.m_iChannel = archive.ReadInt32();
                    // Records of version 2 and above carry the recollection type as a 16-bit value
                    // cast to the enum; for lower versions the field keeps the value the object
                    // already had.
                    if (iVersion > 1)
                        objBonnieVData.m_RecollectionType = (BonanzaVolatileData.RecollectionType)archive.ReadInt16();

                    if (iVersion > 2)
                    {
                        // Version 3 and above: a count followed by that many dependency names,
                        // each name found in m_VariableDependencies being marked Allow.
                        int count = archive.ReadInt32();
                        for (int i = 0; i < count; ++i)
                        {
                            BonanzaVolatileData.VariableDependency vd = null;

                            // The name is read as the TryGetValue argument, so it is consumed even
                            // when no dependency matches, which keeps the stream aligned for the
                            // next section.
                            if (objBonnieVData.m_VariableDependencies.TryGetValue(archive.ReadString(), out vd))
                                vd.Allow = true;
                        }
                    }

                    if (iVersion > 3)
                    {
                        // Version 4 and above: stored field renames are appended to
                        // m_migrateFields, which in the build branch already holds the
                        // VariableMigration entries, and Add throws on a key present in both;
                        // lower versions still get an empty map so the field is not left null.
                        int count = archive.ReadInt32();
                        if (objBonnieVData.m_migrateFields == null)
                            objBonnieVData.m_migrateFields = new Dictionary<string, string>(count);

                        for (int i = 0; i < count; ++i)
                            objBonnieVData.m_migrateFields.Add(archive.ReadString(), archive.ReadString());
                    }
                    else if (objBonnieVData.m_migrateFields == null)
                        objBonnieVData.m_migrateFields = new Dictionary<string, string>();

                    if (iVersion > 4)
                    {
                        // Version 5: a count of variables, each followed by its own count of
                        // old/new value pairs. Trace: count 1, key 'A', count2 2 reads four more
                        // strings as two pairs stored under 'A'.
                        int count = archive.ReadInt32();
                        string origKey = string.Empty;
                        int count2 = 0;
                        if (objBonnieVData.m_migrateFieldValues == null)
                            objBonnieVData.m_migrateFieldValues = new Dictionary<string, Dictionary<string, string>>(count);

                        for (int i = 0; i < count; ++i)
                        {
                            origKey = archive.ReadString();
                            count2 = archive.ReadInt32();
                            // Add throws if the key is already present, such as one placed by
                            // VariableMigrationValues in the build branch.
                            objBonnieVData.m_migrateFieldValues.Add(origKey, new Dictionary<string, string>(count2));
                            for (int x = 0; x < count2; ++x)
                                objBonnieVData.m_migrateFieldValues[origKey].Add(archive.ReadString(), archive.ReadString());
                        }
                    }
                    else if (objBonnieVData.m_migrateFieldValues == null)
                        objBonnieVData.m_migrateFieldValues = new Dictionary<string, Dictionary<string, string>>();

                    // Runs only after the whole record has been read: changes from the previous
                    // method object are carried over by CopyMethodChanged, and listeners are
                    // notified with a null argument.
                    if (objOldVData != null)
                    {
                        objBonnieVData.CopyMethodChanged((BonanzaVolatileData)objOldVData);
                        objBonnieVData.FireChangedEvent(null);
                    }
                }
                else
                {
                    // Versions above 5 end here; because the surrounding catch absorbs this
                    // exception, the caller gets objNewVData back unchanged, or null when none was
                    // given.
                    throw new Exception("Version 5 BonanzaTD method decoder cannot decode data for version " +
                                        iVersion.ToString());
                }
            }
            catch (Exception)
            {
            }

            pDV = objBonnieVData;
            return pDV;
        }

        /// <summary>
        /// Method to read method data without an existing method data object
        /// </summary>
        public static VolatileData LoadMethod(VolatileData objOldVData,
                                              BinaryReader archive,
                                              string description)
        {
            // Passing null selects the build-from-archive path, so the record's mode and
            // parameters go through version migration.
            VolatileData pDV = null;
            pDV = LoadMethod((VolatileData)null, objOldVData, archive, description);
            return pDV;
        }

        /// <summary>
        /// Method to provide loading and upgrading of method files from older versions
        /// </summary>
        /// <param name="sXmlConfig">filename of current local configuration</param>
        /// <param name="objOldVData">method data before load</param>
        /// <param name="archive">method data being read</param>
        /// <param name="description">method description</param>
        /// <returns>upgraded method data</returns>
        public static VolatileData LoadMethod(string sXmlConfig,
                                              VolatileData objOldVData,
                                              BinaryReader archive,
                                              string description)
        {
            VolatileData pDV = null;
            // Creates an object from the given local configuration and fills it through the
            // existing-object path, so parameters are taken as stored and defaults come from
            // LoadDefaults.
            pDV = LoadMethod(new BonanzaVolatileData(sXmlConfig), objOldVData, archive, description);
            return pDV;
        }

        /// <summary>
        /// Builds the value translation table: the outer key is the old parameter name, and the
        /// inner map turns an old value into its new one. Only version 1 has entries; any other
        /// version yields an empty table, so LoadMethod leaves values unchanged. _mode must already
        /// be the renamed mode from VariableMigration.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> VariableMigrationValues(int _version, string _mode)
        {
            Dictionary<string, Dictionary<string, string>> translate = null;

            translate = new Dictionary<string, Dictionary<string, string>>();
            if (_version == 1)
            {
                // Compared case-insensitively against the renamed mode name only.
                if (string.Compare(_mode, "TD100-S2.2-3 Stage Desorb", true) == 0)
                    AddTranslation(translate, "StdInjectType", "Prepurge time (min)", "Prepurge");

                // Applies to every version 1 mode: the numeric recollection types 0, 1 and 2
                // become named values.
                AddTranslation(translate, "SeqVar_RecollectionType", "0", "None");
                AddTranslation(translate, "SeqVar_RecollectionType", "1", "Same");
                AddTranslation(translate, "SeqVar_RecollectionType", "2", "Tube");
            }

            return translate;
        }

        /// <summary>
        /// Adds one old-to-new value pair, creating the inner map the first time a variable name is
        /// used; adding the same original value twice for one variable throws ArgumentException
        /// from Dictionary.Add.
        /// </summary>
        public static void AddTranslation(Dictionary<string, Dictionary<string, string>> _translate, string _varName, string _originalValue,
                                          string _translatedValue)
        {
            if (!_translate.ContainsKey(_varName))
                _translate.Add(_varName, new Dictionary<string, string>());

            _translate[_varName].Add(_originalValue, _translatedValue);
        }

        /// <summary>
        /// Method to migrate parameter names and method modes from older versions of the software
        /// </summary>
        /// <param name="iVer">method data version</param>
        /// <param name="mode">method mode, updated when renamed</param>
        /// <returns>map of old parameter names to new parameter names</returns>
        public static Dictionary<string, string> VariableMigration(int iVer, ref string mode)
        {
            // Maps stored parameter names to current ones and, through the ref parameter, renames
            // the mode itself; only version 1 produces changes, and for any other version the mode
            // is untouched and the map is empty.
            Dictionary<string, string> migration = null;

            migration = new Dictionary<string, string>();
            // The first chain renames the mode, and the second chain then tests the renamed value,
            // so a renamed mode gets the parameter renames listed under its new name; each chain
            // stops at its first match and all comparisons ignore case.
            if (iVer == 1)
            {
                if (string.Compare(mode, "TD100 Internal Std.2-3 Stage Desorb", true) == 0)
                    mode = "TD100-S2.2-3 Stage Desorb";
                else if (string.Compare(mode, "TD100 Internal Std.Tube Condition", true) == 0)
                    mode = "TD100-S2.Tube Condition";
                else if (string.Compare(mode, "TD100 Internal Std.Trap Heat", true) == 0)
                    mode = "TD100-S2.Trap Heat";
                else if (string.Compare(mode, "TD100 Internal Std.VDA 278 VOC", true) == 0)
                    mode = "TD100-S2.VDA 278 VOC";
                else if (string.Compare(mode, "TD100 Internal Std.VDA 278 FOG", true) == 0)
                    mode = "TD100-S2.VDA 278 FOG";
                else if (string.Compare(mode, "ultraisdp.Ultra 2-3 Stage Desorption", true) == 0)
                    mode = "ultra.Ultra 2-3 Stage Desorption";
                else if (string.Compare(mode, "ultraisdp.Ultra Tube Conditioning", true) == 0)
                    mode = "ultra.Ultra Tube Conditioning";
                else if (string.Compare(mode, "CIA Advantage-HL.Trap Heat", true) == 0)
                    mode = "CIA Adcantage-HL.Unity Trap Heat";
                else if (string.Compare(mode, "CIA Advantage-T.Trap Heat", true) == 0)
                    mode = "CIA Adcantage-T.Unity Trap Heat";
                else if (string.Compare(mode, "CIA Advantage SatelliteT.Trap Heat", true) == 0)
                    mode = "CIA Advantage SatelliteT.Unity Trap Heat";
                else if (string.Compare(mode, "CIA Advantage SatelliteHL.Trap Heat", true) == 0)
                    mode = "CIA Advantage SatelliteHL.Unit Trap Heat";

                // Only the first matching branch of this chain runs, so a mode gets exactly the
                // renames in that branch; for example 'TD100-S2.VDA 278 FOG' maps TrapDesorbFlow
                // to VDATrapFireDesorbFlow and TrapDesorbSplit to VDATrapFireDesorbSplit.
                if (string.Compare(mode, "airserver 3.On-line Sampling", true) == 0)
                    migration.Add("SeqVar_Channel", "Channel");
                else if (string.Compare(mode, "airserver 8.On-line Sampling", true) == 0)
                    migration.Add("SeqVar_Channel", "Channel");
                else if (string.Compare(mode, "airserver kori 3.On-line Sampling", true) == 0)
                    migration.Add("SeqVar_Channel", "Channel");
                else if (string.Compare(mode, "airserver kori 8.On-line Sampling", true) == 0)
                    migration.Add("SeqVar_Channel", "Channel");
                else if (string.Compare(mode, "airserver 3.On-line Sampling", true) == 0)
                    migration.Add("SeqVar_SampleGas", "SampleGas");
                else if (string.Compare(mode, "airserver 8.On-line Sampling", true) == 0)
                    migration.Add("SeqVar_SampleGas", "SampleGas");
                else if (string.Compare(mode, "airserver kori 3.On-line Sampling", true) == 0)
                    migration.Add("SeqVar_SampleGas", "SampleGas");
                else if (string.Compare(mode, "airserver kori 8.On-line Sampling", true) == 0)
                    migration.Add("SeqVar_SampleGas", "SampleGas");
                else if (string.Compare(mode, "airserver xr 3.On-line Sampling", true) == 0)
                {
                    migration.Add("SeqVar_RecollectionTube", "RecollectionTube");
                    migration.Add("SeqVar_Channel", "Channel");
                    migration.Add("SeqVar_RecollectionType", "RecollectionType");
                    migration.Add("SeqVar_SampleGas", "SampleGas");
                }
                else if (string.Compare(mode, "airserver xr 8.On-line Sampling", true) == 0)
                {
                    migration.Add("SeqVar_RecollectionTube", "RecollectionTube");
                    migration.Add("SeqVar_Channel", "Channel");
                    migration.Add("SeqVar_RecollectionType", "RecollectionType");
                    migration.Add("SeqVar_SampleGas", "SampleGas");
                }
                else if (string.Compare(mode, "CIA Advantage-HL.MFC Sampling", true) == 0)
                {
                    migration.Add("SeqVar_Channel", "Channel");
                    migration.Add("SeqVar_RecollectionTube", "RecollectionTube");
                    migration.Add("SeqVar_RecollectionType", "RecollectionType");
                    migration.Add("SeqVar_SampleGas", "SampleGas");
                }
                else if (string.Compare(mode, "CIA Advantage-HL3.MFC Sampling", true) == 0)
                {
                    migration.Add("SeqVar_Channel", "Channel");
                    migration.Add("SeqVar_RecollectionTube", "RecollectionTube");
                    migration.Add("SeqVar_RecollectionType", "RecollectionType");
                    migration.Add("SeqVar_SampleGas", "SampleGas");
                }
                else if (string.Compare(mode, "CIA Advantage SatelliteHL.MFC Sampling", true) == 0)
                {
                    migration.Add("SeqVar_Channel", "Channel");
                    migration.Add("SeqVar_RecollectionTube", "RecollectionTube");
                    migration.Add("SeqVar_RecollectionType", "RecollectionType");
                    migration.Add("SeqVar_SampleGas", "SampleGas");
                }
                else if (string.Compare(mode, "CIA Advantage SatelliteT.MFC Sampling", true) == 0)
                {
                    migration.Add("SeqVar_Channel", "Channel");
                    migration.Add("SeqVar_RecollectionTube", "RecollectionTube");
                    migration.Add("SeqVar_RecollectionType", "RecollectionType");
                    migration.Add("SeqVar_SampleGas", "SampleGas");
                }
                else if (string.Compare(mode, "CIA Advantage-T.MFC Sampling", true) == 0)
                {
                    migration.Add("SeqVar_Channel", "Channel");
                    migration.Add("SeqVar_RecollectionTube", "RecollectionTube");
                    migration.Add("SeqVar_RecollectionType", "RecollectionType");
                    migration.Add("SeqVar_SampleGas", "SampleGas");
                }
                else if (string.Compare(mode, "TD100-6Ch.2-3 Stage Desorb", true) == 0)
                {
                    migration.Add("SeqVar_RecollectionTube", "RecollectionTube");
                    migration.Add("SeqVar_RecollectionType", "RecollectionType");
                    migration.Add("SeqVar_Tube", "Tube");
                }
                else if (string.Compare(mode, "TD100-S2.2-3 Stage Desorb", true) == 0)
                {
                    migration.Add("SeqVar_RecollectionTube", "RecollectionTube");
                    migration.Add("SeqVar_RecollectionType", "RecollectionType");
                    migration.Add("SeqVar_Tube", "Tube");
                }
                else if (string.Compare(mode, "ultraisdp.Ultra 2-3 Stage Desorption", true) == 0)
                {
                    migration.Add("SeqVar_RecollectionTube", "RecollectionTube");
                    migration.Add("SeqVar_RecollectionType", "RecollectionType");
                    migration.Add("SeqVar_Tube", "Tube");
                }
                else if (string.Compare(mode, "ultra.Ultra 2-3 Stage Desorption", true) == 0)
                {
                    migration.Add("SeqVar_RecollectionTube", "RecollectionTube");
                    migration.Add("SeqVar_RecollectionType", "RecollectionType");
                    migration.Add("SeqVar_Tube", "Tube");
                }
                else if (string.Compare(mode, "TD100 Internal Std.Add IS Only", true) == 0)
                {
                    migration.Add("SeqVar_Tube", "Tube");
                }
                else if (string.Compare(mode, "ultra.Ultra Add IS Only", true) == 0)
                {
                    migration.Add("SeqVar_Tube", "Tube");
                }
                else if (string.Compare(mode, "ultraisdp.Ultra Add IS Only", true) == 0)
                {
                    migration.Add("SeqVar_Tube", "Tube");
                }
                else if (string.Compare(mode, "TD100-S2.Tube Condition", true) == 0)
                {
                    migration.Add("SeqVar_Tube", "Tube");
                }
                else if (string.Compare(mode, "TD100-S2.VDA 278 FOG", true) == 0)
                {
                    // These modes rename flow and split settings instead of sequence variables.
                    migration.Add("TrapDesorbFlow", "VDATrapFireDesorbFlow");
                    migration.Add("TrapDesorbSplit", "VDATrapFireDesorbSplit");
                }
                else if (string.Compare(mode, "TD100-S2.VDA 278 VOC", true) == 0)
                {
                    migration.Add("TrapDesorbFlow", "VDATrapFireDesorbFlow");
                    migration.Add("TrapDesorbSplit", "VDATrapFireDesorbSplit");
                }
                else if (string.Compare(mode, "CIA Advantage-HL.Leak Test", true) == 0)
                {
                    migration.Add("SeqVar_Channel", "Channel");
                }
                else if (string.Compare(mode, "CIA Advantage-HL3.Leak Test", true) == 0)
                {
                    migration.Add("SeqVar_Channel", "Channel");
                }
                else if (string.Compare(mode, "CIA Advantage SatelliteHL.Leak Test", true) == 0)
                {
                    migration.Add("SeqVar_Channel", "Channel");
                }
                else if (string.Compare(mode, "CIA Advantage SatelliteT.Leak Test", true) == 0)
                {
                    migration.Add("SeqVar_Channel", "Channel");
                }
                else if (string.Compare(mode, "CIA Advantage-T.Leak Test", true) == 0)
                {
                    migration.Add("SeqVar_Channel", "Channel");
                }
                else if (string.Compare(mode, "CIA Advantage-HL.Loop Sampling", true) == 0)
                {
                    migration.Add("SeqVar_Channel", "Channel");
                    migration.Add("SeqVar_RecollectionTube", "RecollectionTube");
                    migration.Add("SeqVar_RecollectionType", "RecollectionType");
                    migration.Add("SeqVar_SampleGas", "SampleGas");
                }
                else if (string.Compare(mode, "CIA Advantage-HL3.Loop Sampling", true) == 0)
                {
                    migration.Add("SeqVar_Channel", "Channel");
                    migration.Add("SeqVar_RecollectionTube", "RecollectionTube");
                    migration.Add("SeqVar_RecollectionType", "RecollectionType");
                    migration.Add("SeqVar_SampleGas", "SampleGas");
                }
                else if (string.Compare(mode, "CIA Advantage SatelliteHL.Loop Sampling", true) == 0)
                {
                    migration.Add("SeqVar_Channel", "Channel");
                    migration.Add("SeqVar_RecollectionTube", "RecollectionTube");
                    migration.Add("SeqVar_RecollectionType", "RecollectionType");
                    migration.Add("SeqVar_SampleGas", "SampleGas");
                }
                else if (string.Compare(mode, "CIA Advantage-HL.Line Flush", true) == 0)
                {
                    migration.Add("SeqVar_Channel", "Channel");
                }
                else if (string.Compare(mode, "CIA Advantage-HL3.Line Flush", true) == 0)
                {
                    migration.Add("SeqVar_Channel", "Channel");
                }
                else if (string.Compare(mode, "CIA Advantage SatelliteHL.Line Flush", true) == 0)
                {
                    migration.Add("SeqVar_Channel", "Channel");
                }
                else if (string.Compare(mode, "TT24-7.Continuous Sampling", true) == 0)
                {
                    // Here the old name has no SeqVar_ prefix, but it maps to the same SampleGas
                    // name used by other modes.
                    migration.Add("SampleGasType", "SampleGas");
                }
                else if (string.Compare(mode, "ultraisdp.Ultra Tube Conditioning", true) == 0)
                {
                    migration.Add("SeqVar_Tube", "Tube");
                }
                else if (string.Compare(mode, "ultra.Ultra Tube Conditioning", true) == 0)
                {
                    migration.Add("SeqVar_Tube", "Tube");
                }
                else if (string.Compare(mode, "ultra.Ultra VDA 278 FOG", true) == 0)
                {
                    migration.Add("TrapDesorbFlow", "VDATrapFireDesorbFlow");
                    migration.Add("TrapDesorbSplit", "VDATrapFireDesorbSplit");
                }
                else if (string.Compare(mode, "ultra.Ultra VDA 278 VOC", true) == 0)
                {
                    migration.Add("TrapDesorbFlow", "VDATrapFireDesorbFlow");
                    migration.Add("TrapDesorbSplit", "VDATrapFireDesorbSplit");
                }
                else if (string.Compare(mode, "airserver xr 3.On-line Sampling", true) == 0)
                {
                    migration.Add("SeqVar_RecollectionTube", "RecollectionTube");
                    migration.Add("SeqVar_Channel", "Channel");
                    migration.Add("SeqVar_SampleGas", "SampleGas");
                    migration.Add("SeqVar_RecollectionType", "RecollectionType");

                }
                else if (string.Compare(mode, "airserver xr 8.On-line Sampling", true) == 0)
                {
                    migration.Add("SeqVar_RecollectionTube", "RecollectionTube");
                    migration.Add("SeqVar_Channel", "Channel");
                    migration.Add("SeqVar_RecollectionType", "RecollectionType");
                    migration.Add("SeqVar_SampleGas", "SampleGas");
                }
            }

            // A mode matching no branch returns an empty map, so LoadMethod keeps every stored
            // name.
            return migration;
        }

        /// <summary>
        /// Property to obtain instrument specific functionality of form icons
        /// </summary>
        public static Bitmap DPAIcon
        {
            // Returns the toolbar bitmap from the assembly resources.
            get { return Resources.BonanzaTDToolbarIcon; }
        }

        /// <summary>
        /// toolbar to display on the main form
        /// </summary>
        public static MenuStrip DPAMenu
        {
            get
            {
                // A new MenuStrip is built on every access, so each caller gets items that reflect
                // the current files, configuration and open forms.
                MenuStrip menu = new MenuStrip();
                BonanzaConfiguration objBConfig = null;
                Dictionary<string, object> tp = null;

                try
                {
                    // Each index records the position at which an item is added and is later used
                    // to tick the item whose form is open; iOffset stays 0 because the status bar
                    // item is added first.
                    int iOffset = 0;
                    int iCM = 0;
                    int iDiags = 0;
                    int iTag = 0;
                    int iInfo = 0;
                    int iControl = 0;
                    int iMode = 0;

                    string sOptBase = OPT_BASE;
                    // The configuration is created only to query its Tools count and is disposed
                    // in the finally block.
                    objBConfig = new BonanzaConfiguration(sOptBase,
                                                          Options.GetOptions(sOptBase)
                                                                 .CreateLocalConfig("", ref tp));

                    menu.Items.Add(Localization.LocalizeString(MsgIds.MenuViewStatusBar),
                                   null, OnViewStatusBar);
                    // The trap conditioning item and its separator appear only when both the
                    // method file under the application base path and the trap type list in the
                    // application data path exist.
                    if (File.Exists(Path.Combine(Preferences.AppBasePath[0], "Methods\\Trap conditioning.xml")) && File.Exists(Preferences.AppDataPath("TrapTypes.xml")))
                    {
                        menu.Items.Add(
                            Localization.LocalizeString(MsgIds.MenuTrapCondition),
                            null, OnConditionTrap);
                        menu.Items.Add(new ToolStripSeparator());
                    }
                    // Read before adding, so it equals the schematic item's index; a present trap
                    // item and separator shift it from 1 to 3.
                    iCM = menu.Items.Count;
                    menu.Items.Add(Localization.LocalizeString(MsgIds.MenuViewSchematic),
                                   null, OnViewSchematic);
                    menu.Items.Add(new ToolStripSeparator());
                    // Direct control is offered only when the configuration defines at least one
                    // tool.
                    if (objBConfig.Tools.Count > 0)
                    {
                        iControl = menu.Items.Count;
                        menu.Items.Add(Localization.LocalizeString(MsgIds.MenuViewDirectControl),
                                       null, OnDirectControl);
                    }
                    iDiags = menu.Items.Count;
                    menu.Items.Add(Localization.LocalizeString(MsgIds.MenuViewDiagnostics),
                                   null, OnViewDiagnostics);


                    menu.Items.Add(Localization.LocalizeString(MsgIds.MenuFlashFirmware),
                                   null, OnFlashFirmware);


                    menu.Items.Add(Localization.LocalizeString(MsgIds.MenuLogExtractor),
                                    null, OnLogExtractor);

                    Options objOpt = Options.GetOptions(OPT_BASE);
                    bool bHasTag = false;
                    // Scans each controlled device's installed-board string for 'TagPCB' and stops
                    // at the first flagged one. The flag is the character seven positions from the
                    // start of the match, one past the character after the six-letter name, and
                    // must be '1'; in 'TagPCB=1', iBPos+6 is '=' and iBPos+7 is '1'.
                    for (int iIndx = 0; iIndx < objOpt.ControlledDevices.Count; ++iIndx)
                    {
                        string sDevice = objOpt.ControlledDevices[iIndx];
                        string sBoards = objOpt.GetInstalledBoards(sDevice);
                        int iBPos = sBoards.IndexOf("TagPCB");
                        if (0 <= iBPos && sBoards[iBPos + 7] == '1')
                        {
                            bHasTag = true;
                            break;
                        }
                    }

                    if (bHasTag)
                    {
                        // Add tag scribe menu items
                        iTag = menu.Items.Count;
                        menu.Items.Add(Localization.LocalizeString(MsgIds.MenuTagScribe),
                                       null, OnTagScribe);
                    }
                    
                    iInfo = menu.Items.Count;
                    menu.Items.Add(Localization.LocalizeString(MsgIds.MenuSystemInfo),
                                   null, OnSystemInfo);

                    iMode = menu.Items.Count;
                    menu.Items.Add(Localization.LocalizeString(MsgIds.MenuModeEditor),
                                   null, OnShowMethodEditor);
                    
                    // Ticks the entry of each open form whose type matches; a form is handled by
                    // the first type test in the chain that matches.
                    foreach (Form objF in Application.OpenForms)
                    {
                        if (objF is StatusBarForm)
                            ((ToolStripMenuItem)menu.Items[iOffset]).Checked = true;
                        else if (objF is SchematicForm)
                            ((ToolStripMenuItem)menu.Items[iCM]).Checked = true;
                        else if (objF is DiagnosticsForm)
                            ((ToolStripMenuItem)menu.Items[iDiags]).Checked = true;
                        else if (objF is SystemInfo)
                            ((ToolStripMenuItem)menu.Items[iInfo]).Checked = true;
                        else if (objF is DirectControl)
                            ((ToolStripMenuItem)menu.Items[iControl]).Checked = true;
                        else if (objF is TagScribeForm)
                            ((ToolStripMenuItem)menu.Items[iTag]).Checked = true;
                        else if (objF is ModeEditorForm)
                            ((ToolStripMenuItem)menu.Items[iMode]).Checked = true;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is logged, and the menu built so far is still returned.
                    Tracer.Exception(ex);
                }
                finally
                {
                    if (objBConfig != null)
                        objBConfig.Dispose();
                }

                return menu;
            }
        } // DPAMenu

        /// <summary>
        /// Number of instrument specific status pages
        /// </summary>
        public static int StatusPages
        {
            get
            {
                // Always one page, matching StatusPage, which returns a control only for index 0.
                int iPages = 1;
                return iPages;
            }
        }

        /// <summary>
        /// Method to obtain an instrument specific status page and its caption
        /// </summary>
        public static Control StatusPage(int iPage, ref string sCaption)
        {
            // Pages other than 0 return null with an empty caption.
            Control objStatus = null;
            string[] sHosts = null;

            objStatus = null;
            sCaption = "";

            if (iPage == 0)
            {
                sCaption = Localization.LocalizeString(MsgIds.StatusCaption);

                try
                {
                    // The shared method engine is created once, lazily, under s_lock so concurrent
                    // callers do not both create it; it receives a single host, the shared object
                    // IP from Preferences, and null as its third argument.
                    Monitor.Enter(s_lock);
                    if (s_methodEngine == null)
                    {
                        sHosts = new string[] { Preferences.SharedObjectIP };
                        s_methodEngine = new MethodEngineWrapper(OPT_BASE, new List<string>(sHosts), null);
                    }
                }
                finally
                {
                    Monitor.Exit(s_lock);
                }
                // Each call returns a new status control set to fill its grid and to show all
                // entries.
                objStatus = new StatusDigest();
                ((StatusDigest)objStatus).GridFill = true;
                ((StatusDigest)objStatus).ShowAll = true;
                ((StatusDigest)objStatus).AddDigest(StatusDigest);

            }

            return objStatus;
        }

        /// <summary>
        /// Number of instrument specific configuration pages
        /// </summary>
        public static int ConfigPages
        {
            get
            {
                // Always one configuration page.
                int iPages = 1;
                return iPages;
            }
        }
    }
}
