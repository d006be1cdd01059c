/*
 * Escapes a display string for storage in system settings and reverses it, swapping "#" with "&35"
 * and "=" with "&61".
 */
using System;
using Alsaren.Infrastructure.Interfaces;

namespace Alsaren.Modules.PrintModule.KeyAction
{
    class SysSettingStringConverter
    {
        private const string HashkeySpacer = "&35";
        private const string EqualkeySpacer = "&61";

        /// <summary>
        /// 把界面的显示字符串转换成系统设置保存的字符串
        /// </summary>
        /// <param name="displayString"></param>
        /// <returns></returns>
        public string ToSysSettingString(string displayString)
        {
            // Null or empty input yields an empty string rather than null.
            if (string.IsNullOrEmpty(displayString))
            {
                return string.Empty;
            }
            var sysSettingString = displayString;
            // Example: "a#b=c" becomes "a&35b&61c", and FromSysSettingString turns it back into
            // "a#b=c".
            sysSettingString = sysSettingString.Replace("#", HashkeySpacer);
            return sysSettingString.Replace("=", EqualkeySpacer);
        }

        /// <summary>
        /// 把系统设置保存的字符串转换成界面的显示字符串
        /// </summary>
        /// <param name="sysSettingString"></param>
        /// <returns></returns>
        public string FromSysSettingString(string sysSettingString)
        {
            if (string.IsNullOrEmpty(sysSettingString))
            {
                return string.Empty;
            }
            var dispString = sysSettingString;
            dispString = dispString.Replace(HashkeySpacer, "#");
            return dispString.Replace(EqualkeySpacer, "=");
        }
    }
}
