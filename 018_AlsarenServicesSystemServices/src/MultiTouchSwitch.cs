/*
 * Writes the MultiTouchEnabled value under every user profile listed in the Users registry hive,
 * as 1 or 0. A profile is written only when the value already exists there and its current setting
 * differs from the requested one. The method returns true if at least one profile was changed. An
 * error in one profile is logged and the loop moves on to the next profile.
 */
using Microsoft.Win32;
using System;
using System.IO;
using Alsaren.Infrastructure;

namespace Alsaren.Services.SystemServices
{
    public class MultiTouchSwitch
    {
        private const string MultiTouchRegisterPath = @"Software\Microsoft\Wisp\MultiTouch";
        private const string MultiTouchKeyName = "MultiTouchEnabled";

        public static bool SwitchMultiTouch(bool isEnable)
        {
            var isSet = false;
            try
            {
                var value = isEnable ? 1 : 0;
                
                var register = Registry.Users;
                var sids = register.GetSubKeyNames();

                foreach (var sidRoot in sids)
                {
                    try
                    {
                        var path = Path.Combine(sidRoot, MultiTouchRegisterPath);
                        // CreateSubKey creates the path when it is missing, so the key can appear
                        // in a profile even when no value is written to it.
                        var key = register.CreateSubKey(path);
                        var text = GetRegisterValue(Registry.Users, path, MultiTouchKeyName);
                        if (text != null)
                        {
                            // Only a stored value of 1 counts as enabled, and any other number
                            // counts as disabled. A non-numeric value throws here and is caught by
                            // the per-profile handler.
                            bool currConf = Convert.ToInt32(text) == 1;
                            if (key != null && isEnable != currConf)
                            {
                                key.SetValue(MultiTouchKeyName, value);
                                key.Close();
                                isSet = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("Switch MultiTouchEnable RegisterKey Error:{0}", ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Switch MultiTouchEnable RegisterKey Error:{0}", ex.Message);
            }
            return isSet;
        }

        /// <summary>
        /// The value is read through its own CreateSubKey handle, so this also creates the path if
        /// it is absent. The result is null when the name has no value.
        /// </summary>
        private static object GetRegisterValue(RegistryKey registryKey, string registerPath, string registerKey)
        {
            var key = registryKey.CreateSubKey(registerPath);
            return key != null ? key.GetValue(registerKey) : null;
        }
    }
}
