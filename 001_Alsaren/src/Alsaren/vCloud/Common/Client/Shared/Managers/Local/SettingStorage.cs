/*
 * Routes section-parameter settings by their Id to one of three places. User settings are written
 * to and parsed from a file in the account folder. Application and user-common settings are handed
 * to helpers of the platform manager. Only SectionParameters models and requests are acted on;
 * everything else is ignored or yields null. Initialize must run before user settings are stored,
 * read or deleted, since OnInitialize sets that file's path.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Local
{
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using System.Text;
    using Common.Interfaces;
    using IUS.Common.Utilities.ConfigHelper;
    using Managers.Interfaces.Data.Parameter;
    using Common.Utilities;

    class SettingStorage : StorageBase
    {
        /// <summary>
        /// These names are the Ids that select the target store, and UserSetting is also the name
        /// of the user setting file.
        /// </summary>
        private const string Setting = "Setting.conf";
        private const string UserSetting = "UserSetting.conf";
        private const string UserCommonSetting = "UserCommonSetting.conf";
        private string _userSettingFilePath;
        private IPlatformManager _platformManager;

        public SettingStorage()
        {
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
        }

        protected override void OnInitialize()
        {
            _userSettingFilePath = Path.Combine(_platformManager.AccountIdFolder, UserSetting);
        }

        public override void Store<T>(T model)
        {
            if (!(model is SectionParameters sectionParameters))
            {
                return;
            }

            switch (sectionParameters.Id)
            {
                // Application settings are read-only through this class, so storing with this Id
                // does nothing.
                case Setting:
                    break;
                case UserSetting:
                    var formatSerializableParameter = new FormatSerializableParameter();
                    string serializableString = formatSerializableParameter.WriteSectionsFormat(sectionParameters.Sections);
                    var bytes = new UTF8Encoding().GetBytes(serializableString);
                    // FileMode.Create truncates an existing file, so each store rewrites the whole
                    // user setting file from the given sections.
                    using (var stream = new FileStream(_userSettingFilePath, FileMode.Create, FileAccess.Write))
                    {
                        stream.Write(bytes, 0, bytes.Length);
                    }
                    break;
                case UserCommonSetting:
                    _platformManager.UserCommonSettingHelper.Write(sectionParameters);
                    break;
            }
        }

        /// <summary>
        /// Deleting by id does nothing here; only the model overload acts, which also makes
        /// DeleteMany a no-op for this storage.
        /// </summary>
        public override void Delete<TModel>(string id)
        {
        }

        public override void Delete<T>(T model)
        {
            if (!(model is SectionParameters sectionParameters))
            {
                return;
            }

            // The application setting Id is not handled, so it is never deleted here.
            switch (sectionParameters.Id)
            {
                case UserSetting:
                    if (File.Exists(_userSettingFilePath))
                    {
                        File.Delete(_userSettingFilePath);
                    }
                    break;
                case UserCommonSetting:
                    _platformManager.UserCommonSettingHelper.Delete();
                    break;
            }
        }

        public override T Get<T>(string key)
        {
            if (typeof(T) != typeof(SectionParameters))
            {
                return null;
            }

            switch (key)
            {
                case Setting:
                    return _platformManager.SettingHelper.Read() as T;
                case UserSetting:
                    // If the user setting file is missing, control breaks out and the method
                    // returns null.
                    if (File.Exists(_userSettingFilePath))
                    {
                        using (var reader = new StreamReader(_userSettingFilePath))
                        {
                            var sections = SerializableParameterStruct.AnalysisUserSettingInfo(reader.ReadToEnd()).ToList();
                            return new SectionParameters { Id = UserSetting, Sections = sections } as T;
                        }
                    }
                    break;
                case UserCommonSetting:
                    // User-common settings are returned only for a PersonalComputer login source;
                    // any other source gets null.
                    if (_platformManager.LoginSource == Protocol.Infrastructures.LoginSource.PersonalComputer)
                        return _platformManager.UserCommonSettingHelper.Read() as T;
                    break;
            }

            return null;
        }

        public override IEnumerable<T> GetAll<T>()
        {
            // An empty key matches none of the three Ids, so the returned list holds a single null
            // entry.
            var instance = Get<T>(string.Empty);
            return new List<T> { instance };
        }
    }
}
