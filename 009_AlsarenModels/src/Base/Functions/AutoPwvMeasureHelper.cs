/*
 * Decides whether an application supports automatic PWV measurement by matching it against
 * application IDs read once from configuration. The static constructor loads a comma-separated
 * list from the "Functions" resource section into a fixed list. IsSupportAutoPwvApplication then
 * compares each entry with the application's Id and, for user-defined applications, also with its
 * OriginalId.
 */
using System;
using System.Collections.Generic;
using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Models.Base.Functions
{
    public static class AutoPwvMeasureHelper
    {
        private static readonly List<string> _supportAutoPwvAppIds;

        static AutoPwvMeasureHelper()
        {
            _supportAutoPwvAppIds = new List<string>(ParseSupportAutoPwvApplications());
        }

        private static IEnumerable<string> ParseSupportAutoPwvApplications()
        {
            List<string> supportAutoPwvAppIds = new List<string>();

            try
            {
                // Any exception while reading or splitting is swallowed, which leaves the list
                // empty and makes every application unsupported.
                string supportAutoPwvAppIdsStr = Infrastructure.ResourceManager.GetValue<string>("Functions", "SupportAutoPWVApplications", string.Empty);
                if (!string.IsNullOrEmpty(supportAutoPwvAppIdsStr))
                {
                    // Entries are not trimmed, so "A1, B2" yields " B2", which matches no ID.
                    // Empty pieces such as those from ",," are dropped.
                    supportAutoPwvAppIds.AddRange(supportAutoPwvAppIdsStr.Split(new[] { ','}, StringSplitOptions.RemoveEmptyEntries));
                }
            }
            catch (Exception)
            {
            }

            return supportAutoPwvAppIds;
        }

        /// <summary>
        /// 切换应用模式时执行判断
        /// </summary>
        public static bool IsSupportAutoPwvApplication(ApplicationInfo application)
        {
            if (application != null)
            {
                // 判断前先通过xml配置文件支持机型，以适配UserDefined和预制名相关功能
                foreach (string supportAutoPwvAppId in _supportAutoPwvAppIds)
                {
                    // && binds tighter than ||, so OriginalId counts only for user-defined
                    // applications. With entries "A1,B2", a user-defined application whose
                    // OriginalId is "B2" matches, but a built-in one with that OriginalId does
                    // not. Comparisons are ordinal and case-sensitive.
                    if (string.Equals(supportAutoPwvAppId, application.Id)
                        || application.IsUserDefined
                        && string.Equals(supportAutoPwvAppId, application.OriginalId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
