/*
 * Constant names for the login profile and settings files, plus the Client and Settings names used
 * in storage.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    internal class StorageConst
    {
        public const string LoginProfileName = "LoginProfile.prof";
        public const string UserSettingName = "UserSetting.conf";
        public const string SettingName = "Setting.conf";
        public const string UserCommonSettingName = "UserCommonSetting.conf";
        public const string Client = "Client";
        public const string SettingsFolder = "Settings";
    }
}
