/*
 * Runs a list of text commands against one Thermotor instance, line by line, to read, write, save
 * and restore settings, reset modules, save configuration, pause, or resynchronise the transport.
 * Each command that names an address first points the shared module at that address. Values read
 * by Save are kept in a dictionary on the executor and read back by Restore, so a Restore needs an
 * earlier Save on the same executor. Any error stops the list and turns into a false result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using Brimerel.Automation.Motion.Devices.ThermotorClient;

namespace Brimerel.Automation.Motion.Devices.UpgradeLogic
{
    /// <summary>
    /// One executor can run several lists, and saved values persist between Execute calls, so a
    /// later list can restore values saved by an earlier one.
    /// </summary>
    internal class ActionExecutor
    {
        private Thermotor module;
        /// <summary>
        /// Keyed by the parsed address in invariant digits, a colon and the setting name, e.g.
        /// "5:limit" for address 5 and setting "limit".
        /// </summary>
        Dictionary<string, float> savedSettings;

        public ActionExecutor(Thermotor module)
        {
            if (module == null)
            {
                throw new ArgumentNullException("module");
            }

            this.module = module;
            this.savedSettings = new Dictionary<string, float>();
        }

        /// <summary>
        /// Returns true only when every line ran. The first failure of any kind returns false, and
        /// the commands before it stay applied. That includes a null line, a bad number, a wrong
        /// argument count or an unknown command.
        /// </summary>
        public bool Execute(Collection<string> actions)
        {
            if (actions == null)
            {
                throw new ArgumentNullException("actions");
            }

            try
            {
                foreach (string action in actions)
                {
                    string strippedAction = action;
                    // Everything from the first '#' onward is dropped, so "Delay 100 # wait"
                    // becomes "Delay 100", and a line starting with '#' is skipped as empty.
                    int commentStart = strippedAction.IndexOf('#');

                    if (commentStart >= 0)
                    {
                        strippedAction = strippedAction.Substring(0, commentStart);
                    }

                    strippedAction = strippedAction.Trim();

                    if (!string.IsNullOrEmpty(strippedAction))
                    {
                        // Splitting on single spaces yields empty tokens for doubled spaces, so
                        // "Delay  100" gives three parts and fails the length check.
                        string[] currentAction = strippedAction.Split(' ');

                        if (currentAction.Length >= 1)
                        {
                            switch (currentAction[0])
                            {
                                case "Delay":
                                    if (currentAction.Length != 2)
                                    {
                                        throw new ArgumentException("Invalid action arguments to Delay");
                                    }
                                    
                                    // Thread.Sleep takes milliseconds: -1 blocks indefinitely, and
                                    // other negative values throw, which makes Execute return
                                    // false.
                                    int milliseconds = Int32.Parse(currentAction[1], CultureInfo.InvariantCulture);
                                    Thread.Sleep(milliseconds);
                                    break;
                                case "Save":
                                    if (currentAction.Length != 3)
                                    {
                                        throw new ArgumentException("Invalid action arguments to Save");
                                    }

                                    ulong saveAddress = UInt64.Parse(currentAction[1], CultureInfo.InvariantCulture);
                                    // The module targets one address at a time and keeps it after
                                    // the command, so each addressed command sets it first.
                                    module.Address = saveAddress;

                                    float saveValue;
                                    module.SettingGet(currentAction[2], out saveValue);

                                    // Dictionary.Add throws on a repeated key, so saving the same
                                    // address and setting twice on one executor makes Execute
                                    // return false. The address is re-formatted after parsing, so
                                    // "05" and "5" give the same key.
                                    savedSettings.Add(saveAddress.ToString(CultureInfo.InvariantCulture) + ":" + currentAction[2], saveValue);
                                    break;
                                case "Set":
                                    if (currentAction.Length != 4)
                                    {
                                        throw new ArgumentException("Invalid action arguments to Set");
                                    }

                                    ulong setAddress = UInt64.Parse(currentAction[1], CultureInfo.InvariantCulture);
                                    // The value must parse as a whole number: "Set 5 limit 1.5"
                                    // fails and returns false, while "Set 5 limit 15" writes 15.0.
                                    float setValue = (float)Int32.Parse(currentAction[3], CultureInfo.InvariantCulture);

                                    module.Address = setAddress;
                                    module.SettingSet(currentAction[2], setValue);
                                    break;
                                case "Restore":
                                    if (currentAction.Length != 3)
                                    {
                                        throw new ArgumentException("Invalid action arguments to Restore");
                                    }

                                    ulong restoreAddress = UInt64.Parse(currentAction[1], CultureInfo.InvariantCulture);
                                    module.Address = restoreAddress;

                                    // An address and name pair never saved throws
                                    // KeyNotFoundException here, which ends the list with false.
                                    float restoreValue = savedSettings[restoreAddress.ToString(CultureInfo.InvariantCulture) + ":" + currentAction[2]];
                                    module.SettingSet(currentAction[2], restoreValue);
                                    break;
                                case "Reset":
                                    if (currentAction.Length != 2)
                                    {
                                        throw new ArgumentException("Invalid action arguments to Reset");
                                    }

                                    ulong resetAddress = UInt64.Parse(currentAction[1], CultureInfo.InvariantCulture);
                                    module.Address = resetAddress;
                                    module.Reset();
                                    break;
                                case "ConfigSave":
                                    if (currentAction.Length != 2)
                                    {
                                        throw new ArgumentException("Invalid action arguments to ConfigSave");
                                    }
                                    
                                    ulong configSaveAddress = UInt64.Parse(currentAction[1], CultureInfo.InvariantCulture);
                                    module.Address = configSaveAddress;
                                    module.ConfigSave();
                                    break;
                                case "Sync":
                                    if (currentAction.Length != 1)
                                    {
                                        throw new ArgumentException("Invalid action arguments to Sync");
                                    }

                                    // Sync acts on the shared transport and takes no address.
                                    module.MessageTransport.Resynchronize();
                                    break;
                                default:
                                    throw new ArgumentException("Unrecognised action '" + currentAction[0] + "'");
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Every exception type becomes false here, so the caller learns nothing about
                // which line failed or why.
                return false;
            }

            return true;
        }
    }
}
