/*
 * Groups string constants that name four system actions: password change, cache clearing, updating
 * to a new version and quitting.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels
{
    class SystemSettingConstant
    {
        public const string AlterPassword = "AlterPassword";
        public const string ClearCache = "ClearCache";
        public const string UpdateNewVersion = "UpdateNewVersion";
        public const string Quit = "Quit";
    }
}
