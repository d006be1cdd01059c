/*
 * Builds one tutorial entry from the top-level files of a folder. Text files become language-keyed
 * descriptions, read as UTF-16. Image, video and mp3 files become materials when their base names
 * match known names. The media type comes from the extension, and the material type comes from the
 * file name. The display language is read once, at construction, from the system "Language"
 * setting. It chooses the Usage text and also which voice file is picked up.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Mode.Interfaces.Tutorials;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.SystemServices;

namespace Alsaren.Presentation.ViewModels.TouchPanel.Tutorials
{
    public class SubItemViewModel : ViewModel
    {
        public const string DissectText = @"Dissect";
        public const string ScanMethodFileName = "ScanMethod";
        public const string StandardImageFileName = "StandardImage";
        public const string ScanMotionVoiceFileName = "ScanMotionVoice";

        /// <summary>
        /// Setting the same value again raises no change notification.
        /// </summary>
        private bool _isActive;
        private readonly string _language;
        private ISystemSettingManager _systemSettingManager;
        private readonly ApplicationTutorialMaterial _applicationTutorialMaterial;

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    RaisePropertyChanged(() => IsActive);
                }
            }
        }
        /// <summary>
        /// Falls back in order: the configured language, then English, then the first description.
        /// If the material has no descriptions it returns "N/A". Language matching ignores case.
        /// </summary>
        public string Usage
        {
            get
            {
                if (_applicationTutorialMaterial != null)
                {
                    var description = _applicationTutorialMaterial.Details.FirstOrDefault(x => x.Lang.Equals(_language, StringComparison.InvariantCultureIgnoreCase));

                    if (description != null)
                    {
                        return description.Detail;
                    }
                    description = _applicationTutorialMaterial.Details.FirstOrDefault(x => x.Lang.Equals("English", StringComparison.InvariantCultureIgnoreCase));
                    if (description != null)
                    {
                        return description.Detail;
                    }

                    description = _applicationTutorialMaterial.Details.FirstOrDefault();
                    if (description != null)
                    {
                        return description.Detail;
                    }
                }
                return "N/A";
            }
        }

        public ApplicationTutorialMaterial ApplicationTutorialMaterial
        {
            get { return _applicationTutorialMaterial; }
        }

        public SubItemViewModel(string organName, string name, string folderPath)
        {
            Description = name;

            var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            var parameter = systemSettingManager.Parameters["Language"] as StringParameter;

            if (parameter != null)
            {
                // _language stays null if the setting is missing or not a StringParameter; then no
                // description matches it and no voice file is picked up.
                _language = parameter.Value;
            }

            _applicationTutorialMaterial = new ApplicationTutorialMaterial()
            {
                Id = organName
            };

            // ParseFiles runs last, after the material's Id is set; the material is then filled
            // only once, here.
            ParseFiles(new DirectoryInfo(folderPath), _applicationTutorialMaterial);
        }

        private void ParseFiles(DirectoryInfo directoryInfo, ApplicationTutorialMaterial material)
        {
            // GetFiles reads only the top level, so files in subfolders are ignored.
            var fileInfos = directoryInfo.GetFiles();

            foreach (var fileInfo in fileInfos)
            {
                // The extension sets are disjoint, so each file matches at most one of these four
                // checks.
                if (IsMatchDescriptionFile(fileInfo.FullName))
                {
                    string detailsText = @"N/A";

                    // Files are decoded as UTF-16, so text saved in another encoding shows up
                    // garbled.
                    using (var strema = new StreamReader(fileInfo.FullName, Encoding.Unicode))
                    {
                        detailsText = strema.ReadToEnd();
                    }

                    // The language key is the base file name; "French.txt" gives Lang "French".
                    // Two files with the same name but different case each add an entry, and Usage
                    // takes the first.
                    material.Details.Add(new Description()
                    {
                        Lang = Path.GetFileNameWithoutExtension(fileInfo.FullName),
                        Detail = detailsText
                    });
                }
                if (IsMatchImageFile(fileInfo.FullName))
                {
                    AddMaterial(TutorialMeterialMediaEnum.Image, fileInfo.FullName, material);
                }
                if (IsMatchVideoFile(fileInfo.FullName))
                {
                    AddMaterial(TutorialMeterialMediaEnum.Video, fileInfo.FullName, material);
                }
                if (IsMatchVoiceFile(fileInfo.FullName))
                {
                    AddMaterial(TutorialMeterialMediaEnum.Audio, fileInfo.FullName, material);
                }
            }
        }

        /// <summary>
        /// Media files with any other base name are silently skipped. A name like "ScanMethod.png"
        /// still counts, as Image media with the Video material type.
        /// </summary>
        private void AddMaterial(TutorialMeterialMediaEnum mediaType, string sourceFile, ApplicationTutorialMaterial material)
        {
            var fileName = Path.GetFileNameWithoutExtension(sourceFile);
            if (string.Equals(fileName, StandardImageFileName, StringComparison.InvariantCultureIgnoreCase))
            {
                AddMaterial(mediaType, TutorialMeterialTypeEnum.StandardImage, sourceFile, material);
            }
            if (string.Equals(fileName, ScanMethodFileName, StringComparison.InvariantCultureIgnoreCase))
            {
                AddMaterial(mediaType, TutorialMeterialTypeEnum.Video, sourceFile, material);
            }
            // Only the current language's voice file counts; with language "French",
            // "french_ScanMotionVoice.mp3" matches, since case is ignored.
            if (string.Equals(fileName, string.Format("{0}_{1}", _language, ScanMotionVoiceFileName), StringComparison.InvariantCultureIgnoreCase))
            {
                AddMaterial(mediaType, TutorialMeterialTypeEnum.Voice, sourceFile, material);
            }
        }

        private bool IsMatchVideoFile(string fullNme)
        {
            if (string.Equals(Path.GetExtension(fullNme), ".avi", StringComparison.InvariantCultureIgnoreCase)
                || string.Equals(Path.GetExtension(fullNme), ".mp4", StringComparison.InvariantCultureIgnoreCase)
                || string.Equals(Path.GetExtension(fullNme), ".wmv", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }
        private bool IsMatchImageFile(string fullNme)
        {
            if (string.Equals(Path.GetExtension(fullNme), ".bmp", StringComparison.InvariantCultureIgnoreCase)
                || string.Equals(Path.GetExtension(fullNme), ".jpg", StringComparison.InvariantCultureIgnoreCase)
                || string.Equals(Path.GetExtension(fullNme), ".png", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }
        private bool IsMatchVoiceFile(string fullNme)
        {
            if (string.Equals(Path.GetExtension(fullNme), ".mp3", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }
        private bool IsMatchDescriptionFile(string fullNme)
        {
            if (string.Equals(Path.GetExtension(fullNme), ".txt", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Records the file by its full path, which TutorialOrganViewModel later checks and plays.
        /// </summary>
        private void AddMaterial(TutorialMeterialMediaEnum mediaType, TutorialMeterialTypeEnum meterialType, string sourceFile, ApplicationTutorialMaterial material)
        {
            material.Materials.Add(new TutorialMaterialInfo(mediaType, meterialType, sourceFile));
        }
    }
}
