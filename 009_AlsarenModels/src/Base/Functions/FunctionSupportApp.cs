/*
 * Decides whether an application supports a feature by matching it against a comma-separated list
 * read from configuration; the application can be given as ApplicationInfo or as raw ids.
 * FunctionSupportAppChecker holds one shared ApplicationChecker per feature, each built once from
 * a key in the "Functions" section. Each checker parses its list at construction and picks its
 * matching rules from the allowUserDefinedAppId flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Models.Base.Functions
{
    public static class FunctionSupportAppChecker
    {
        /// <summary>
        /// Every checker here uses the default flag. Application matches therefore accept Id or
        /// OriginalId, and category matches need only the category name.
        /// </summary>
        static FunctionSupportAppChecker()
        {
            VAidBreast = new ApplicationChecker("Functions", "SupportVAidApplications");
            VAidAbd = new ApplicationChecker("Functions", "SupportAbdVAidApplications");
            VAidThyroid = new ApplicationChecker("Functions", "SupportThyroidVAidApplications");
            BreastImageLocation = new ApplicationChecker("Functions", "SupportBreastImageLocationApplications");
            CarotidImageLocation = new ApplicationChecker("Functions", "SupportCarotidImageLocationApplications");
            SMPImageLocation = new ApplicationChecker("Functions", "SupportSMPImageLocationApplications");
            VFetus = new ApplicationChecker("Functions", "SupportVFetusApps");
            Strain = new ApplicationChecker("Functions", "SupportStrainAppCategories");
            MouseStrain = new ApplicationChecker("Functions", "SupportMouseStrainApplications");
            IsCardiacLabApplication = new ApplicationChecker("Functions", "SupportMouseStrainApplications");
        }

        public static ApplicationChecker VAidBreast { get; }

        public static ApplicationChecker VAidAbd { get; }

        public static ApplicationChecker VAidThyroid { get; }

        public static ApplicationChecker BreastImageLocation { get; }

        public static ApplicationChecker CarotidImageLocation { get; }

        public static ApplicationChecker SMPImageLocation { get; }

        public static ApplicationChecker VFetus { get; }

        public static ApplicationChecker Strain { get; }

        public static ApplicationChecker MouseStrain { get; }

        public static ApplicationChecker IsCardiacLabApplication { get; }
    }

    public class ApplicationChecker
    {
        /// <summary>
        /// Chosen once in the constructor; compares one configured entry with an application's Id
        /// and OriginalId.
        /// </summary>
        private readonly Func<string, ApplicationInfo, bool> _appChecker;

        /// <summary>
        /// Chosen once in the constructor; compares one configured entry with the application's
        /// category name.
        /// </summary>
        private readonly Func<string, ApplicationInfo, bool> _categoryChecker;

        /// <summary>
        /// The same entries are read as category names by IsSupportApplicationCategory, so one list
        /// can serve either check.
        /// </summary>
        public IReadableList<string> SupportedAppIds { get; }

        public ApplicationChecker(string section, string key, string defaultValue = "",
            bool allowUserDefinedAppId = true)
        {
            SupportedAppIds =
                new NotificationList<string>(ParseSupportApplications(section, key, defaultValue));
            if (allowUserDefinedAppId)
            {
                _appChecker = CheckAny;
                _categoryChecker = CheckCategory;
            }
            else
            {
                _appChecker = CheckUserDefined;
                _categoryChecker = CheckFactoryCategory;
            }
        }

        public bool IsSupportApplicationCategory(ApplicationInfo application)
        {
            // A null application, or one without a category name, is never supported.
            if (application != null && !string.IsNullOrEmpty(application.CategoryName))
            {
                foreach (var id in SupportedAppIds)
                {
                    if (_categoryChecker(id, application))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True on the first configured entry the selected rule accepts. A null application or an
        /// empty list gives false.
        /// </summary>
        public bool IsSupportApplication(ApplicationInfo application)
        {
            if (application != null)
            {
                foreach (var id in SupportedAppIds)
                {
                    if (_appChecker(id, application))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Plain membership test on the configured entries, without the Id/OriginalId rules; null
        /// or empty input gives false.
        /// </summary>
        public bool IsSupportApplication(params string[] applicationIds)
        {
            if (applicationIds is not {Length: > 0}) return false;
            foreach (var id in applicationIds)
            {
                if (SupportedAppIds.Contains(id)) return true;
            }
            return false;
        }

        /// <summary>
        /// Any exception while reading or splitting leaves the list empty, and the checker then
        /// rejects everything.
        /// </summary>
        private IEnumerable<string> ParseSupportApplications(string section, string key, string defaultValue)
        {
            var ret = new List<string>();
            try
            {
                var appSettings = Infrastructure.ResourceManager.GetValue(section, key, defaultValue);

                if (!string.IsNullOrEmpty(appSettings))
                {
                    // Example: "A, B,,C " gives A, B and C; empty pieces are dropped and the rest
                    // are trimmed.
                    var apps = appSettings.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim());
                    ret.AddRange(apps);
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return ret;
        }

        /// <summary>
        /// Strict mode: OriginalId counts only when the application is marked user-defined.
        /// </summary>
        private bool CheckUserDefined(string supportAppId, ApplicationInfo application)
        {
            return string.Equals(supportAppId, application.Id) ||
                   (application.IsUserDefined && string.Equals(supportAppId, application.OriginalId));
        }

        /// <summary>
        /// Matches an application by its own Id, and also one derived from a listed application
        /// through its OriginalId.
        /// </summary>
        private bool CheckAny(string supportAppId, ApplicationInfo application)
        {
            return string.Equals(supportAppId, application.Id) ||
                   string.Equals(supportAppId, application.OriginalId);
        }

        private bool CheckCategory(string supportCategoryName, ApplicationInfo application)
        {
            return string.Equals(supportCategoryName, application.CategoryName);
        }

        /// <summary>
        /// Strict mode: only applications with no OriginalId match by category.
        /// </summary>
        private bool CheckFactoryCategory(string supportCategoryName, ApplicationInfo application)
        {
            return string.Equals(supportCategoryName, application.CategoryName) && string.IsNullOrEmpty(application.OriginalId);
        }
    }
}
