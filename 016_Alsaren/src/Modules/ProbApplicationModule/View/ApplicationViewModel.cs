/*
 * Wraps one ApplicationInfo for display and editing inside an ApplicationCategoryViewModel,
 * deriving its text, visibility and icon at construction and tracking preferred and renaming
 * state. Edits made in the UI stay on the view model until SyncUIToApplication writes them into
 * the model, deciding along the way whether the application counts as user defined or renamed.
 * SyncApplicationToUI goes the other way after the model is replaced. Renaming runs through
 * IsRenaming and the ConfirmRename command, which strips characters not allowed in file names.
 * Icons are PNG files located from the service root path and cached in a static dictionary shared
 * by all instances.
 */
namespace Alsaren.Modules.ProbApplicationModule.View
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq.Expressions;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Commands;
    using Alsaren.Infrastructure.ViewModels;

    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Models.Base.ProbeAndApplications;

    public class ApplicationViewModel : ActivableViewModel
    {
        #region Fields

        /// <summary>
        /// Backing field of IsRenaming.
        /// </summary>
        private bool _isEditing;
        private bool _isPreferred;
        private ImageSource _icon;

        /// <summary>
        ///     Dictionary to store known image icons
        /// </summary>
        private static readonly Dictionary<string, ImageSource> ApplicationIcons = new Dictionary<string, ImageSource>();

        /// <summary>
        /// Relative folder combined with ServiceManager.RootPath; each icon file inside it is named
        /// after its key plus ".png".
        /// </summary>
        private const string ApplicationIconsPath = @"..\etc\probe&apps\ApplicationIcons";
        #endregion

        #region Construction

        public ApplicationViewModel(ApplicationCategoryViewModel category, ApplicationInfo applicationInfo)
        {
            this.Category = category;
            this.CategoryDescription = this.Category.Description;
            this.ApplicationInfo = applicationInfo;

            // When the application's CategoryName differs from the owning category's Id, that name
            // replaces the category description.
            if (applicationInfo.CategoryName != this.Category.CategoryInfo.Id)
            {
                this.CategoryDescription = applicationInfo.CategoryName;
            }

            // The category text is kept only when the ApplicableSceneMode setting equals 1; any
            // other value clears it.
            var applicableSceneMode = ResourceManager.GetValue<int>("Product-GeneralSpecification", "ApplicableSceneMode", 0);
            if (applicableSceneMode != 1)
            {
                this.CategoryDescription = string.Empty;
            }

            this.Description = this.ApplicationInfo.Name;

            // The translation key is built with invariant culture; for example, an application
            // named "Abdomen" looks up "AdditionalDescription_Abdomen".
            this.AdditionalDescription = TranslateHelper.Translate(string.Format(CultureInfo.InvariantCulture, "AdditionalDescription_{0}", this.ApplicationInfo.Name), false, false);

            // Visible unless the model is ApplicationInfo.Unknown or is reserved without being
            // user defined. The renaming term is always true here because IsRenaming starts false.
            this.IsVisible = this.ApplicationInfo != ApplicationInfo.Unknown
                             && (!this.ApplicationInfo.IsReserved || this.ApplicationInfo.IsUserDefined)
                             && !this.IsRenaming;

            this.IsPreferred = applicationInfo.IsPreferred;
            this.ConfirmRename = new Command("ConfirmRename", this.OnConfirmRenameExecuted);

            // May be null when neither the application name nor the category name has an icon
            // file, or when ServiceManager.Instance is null.
            this.Icon = GetApplicationIcon(applicationInfo);
        }

        #endregion

        #region Sync Application and UI

        /// <summary>
        /// Writes the UI state into the model. The comparisons of Name with Description must run
        /// before Name is overwritten at the end, since afterwards they would always match.
        /// </summary>
        public void SyncUIToApplication()
        {
            this.ApplicationInfo.IsPreferred = this.IsPreferred;
            // Read because being the slot's selected application is one of the reasons a reserved
            // entry becomes user defined.
            var selectedApplication = this.Category.ProbeSlot.SelectedApplication;

            if (this.ApplicationInfo.IsReserved)
            {
                //// A preferred, renamed or selected reserved application becomes user defined.
                if ((this.ApplicationInfo.IsPreferred || this.ApplicationInfo.Name != this.Description)
                    || this == selectedApplication)
                {
                    this.ApplicationInfo.IsUserDefined = true;
                }
            }
            else
            {
                // If Application is renamed then it is modified.
                if (this.ApplicationInfo.Name != this.Description)
                {
                    this.ApplicationInfo.IsRenamed = true;
                }
            }

            this.ApplicationInfo.Name = this.Description;
        }

        /// <summary>
        /// Replaces the wrapped model and reloads text and preferred state from it. Visibility
        /// follows a different rule than in the constructor: non-reserved entries are visible, and
        /// reserved ones only when user defined and carrying a non-empty OriginalId.
        /// </summary>
        public void SyncApplicationToUI(ApplicationInfo applicationInfo)
        {
            this.ApplicationInfo = applicationInfo;
            this.Description = applicationInfo.Name;
            this.IsPreferred = applicationInfo.IsPreferred;
            this.IsVisible = (!applicationInfo.IsReserved) || (applicationInfo.IsReserved && applicationInfo.IsUserDefined && !string.IsNullOrEmpty(applicationInfo.OriginalId));
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Raises a change notification for IsActive without changing its value, so bindings reread
        /// it.
        /// </summary>
        internal void ForceUpdateIsActiveState()
        {
            this.RaisePropertyChanged(() => this.IsActive);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Called when [confirm rename executed].
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnConfirmRenameExecuted(object obj)
        {
            Logger.WriteLineVerbose("ProbApp:Application:{0} OnConfirmRenameExecuting", this.Description);
            // Any non-string argument, including null, skips the rename and only ends renaming
            // mode.
            var newApplicationName = obj as string;

            if (newApplicationName != null)
            {
                if (!string.IsNullOrEmpty(newApplicationName))
                {
                    // Each character not allowed in a file name is removed; for example,
                    // "Cardiac/Fetal" becomes "CardiacFetal".
                    var invalidPathChars = Path.GetInvalidFileNameChars();
                    foreach (var invalidPathChar in invalidPathChars)
                    {
                        if (newApplicationName.Contains(invalidPathChar.ToString(CultureInfo.InvariantCulture)))
                            newApplicationName = newApplicationName.Replace(invalidPathChar.ToString(CultureInfo.InvariantCulture), "");
                    }

                    // Compares the trimmed input with the translated form of the current model
                    // name, and leaves the description unchanged when they match. The description
                    // stored is the untrimmed text.
                    if (TranslateHelper.Translate(this.ApplicationInfo.Name, true, false) != newApplicationName.Trim())
                    {
                        Logger.WriteLineVerbose("ProbApp:Application name changed from {0} to {1}", this.Description, newApplicationName);
                        this.Description = newApplicationName;
                    }
                }
            }

            // When renaming was on, the IsRenaming setter also makes the item visible again.
            this.IsRenaming = false;

            Logger.WriteLineVerbose("ProbApp:Application:{0} OnConfirmRenameExecuted", this.Description);
        }

        /// <summary>
        /// IsShow is derived from IsVisible, so its bindings are told to reread it whenever
        /// visibility changes.
        /// </summary>
        protected override void OnIsVisibleChanged()
        {
            base.OnIsVisibleChanged();
            this.RaisePropertyChanged(() => this.IsShow);
        }

        /// <summary>
        ///     Gets Application icons and cache it
        /// </summary>
        /// <returns></returns>
        private static ImageSource GetApplicationIcon(ApplicationInfo app)
        {
            ImageSource icon = null;

            // Without a service manager instance, no icon is looked up and null is returned.
            if (ServiceManager.Instance == null) return null;

            if (app != null)
            {
                string currentFolder = ServiceManager.RootPath;
                // The application name is tried first, and the category name only when the name
                // gives no icon.
                icon = ParseApplicationIcon(app.Name, currentFolder);

                if (icon == null)
                {
                    icon = ParseApplicationIcon(app.CategoryName, currentFolder);
                }
            }
            return icon;
        }

        private static ImageSource ParseApplicationIcon(string iconKey, string rootPath)
        {
            ImageSource icon = null;
            try
            {
                if (!string.IsNullOrEmpty(iconKey))
                {
                    // Slashes are removed so the key can serve as a file name; for example,
                    // "OB/GYN" becomes "OBGYN".
                    iconKey = iconKey.Replace("/", "");
                }

                // A cache hit returns at once. Only files that exist are loaded and cached, so a
                // missing icon is looked up on disk again at every call.
                if (!string.IsNullOrEmpty(iconKey) && !ApplicationIcons.TryGetValue(iconKey, out icon))
                {
                    var iconPath = Path.Combine(rootPath, ApplicationIconsPath, iconKey + ".png");
                    if (File.Exists(iconPath))
                    {
                        // Any exception while loading lands in the catch below, which logs the key
                        // and returns the icon as it stood, normally null.
                        icon = new BitmapImage(new Uri(iconPath, UriKind.Absolute));
                        ApplicationIcons[iconKey] = icon;
                    }
                }
            }
            catch (Exception)
            {
                Logger.WriteLineError("Failed ParseApplicationIcon :{0}", iconKey);
            }
            return icon;
        }

        #endregion

        #region Public properties

        public ApplicationInfo ApplicationInfo { get; private set; }

        public ApplicationCategoryViewModel Category { get; private set; }

        public Command ConfirmRename { get; private set; }

        public bool IsPreferred
        {
            get { return this._isPreferred; }
            set
            {
                if (this._isPreferred != value)
                {
                    this._isPreferred = value;
                    this.RaisePropertyChanged(() => this.IsPreferred);
                }
            }
        }

        /// <summary>
        /// Turning renaming on hides the item and turning it off shows it, so IsShow stays true
        /// during editing through its IsRenaming term.
        /// </summary>
        public bool IsRenaming
        {
            get { return this._isEditing; }
            set
            {
                if (this._isEditing != value)
                {
                    this._isEditing = value;

                    // need to change visivility to show edit UI.
                    this.IsVisible = !this._isEditing;

                    this.RaisePropertyChanged(() => this.IsRenaming);
                    this.RaisePropertyChanged(() => this.IsShow);
                }
            }
        }

        /// <summary>
        /// True while the item is visible or being renamed; the IsRenaming setter and
        /// OnIsVisibleChanged both notify it.
        /// </summary>
        public bool IsShow
        {
            get { return this.IsVisible || this.IsRenaming; }
        }

        /// <summary>
        ///     Gets or sets the icon.
        /// </summary>
        /// <value>
        ///     The icon.
        /// </value>
        public ImageSource Icon
        {
            get
            {
                return this._icon;
            }

            private set
            {
                if (!Equals(this._icon, value))
                {
                    this._icon = value;
                    this.RaisePropertyChanged(() => this.Icon);
                }
            }
        }

        /// <summary>
        /// Gets or sets the category description.
        /// </summary>
        /// <value>
        /// The category description.
        /// </value>
        public string CategoryDescription { get; private set; }

        /// <summary>
        /// Gets or sets the additional description.
        /// </summary>
        /// <value>
        /// The additional description.
        /// </value>
        public string AdditionalDescription { get; private set; }

        #endregion

        /// <summary>
        /// Sets no properties, so Category, ApplicationInfo and ConfirmRename stay null.
        /// </summary>
        public ApplicationViewModel()
        {

        }
    }
}
