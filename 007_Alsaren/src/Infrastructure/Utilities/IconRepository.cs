/*
 * Maps IconEnum values to two kinds of icon data: a file path to a raster image, found by
 * searching theme folders on disk, and a vector Geometry taken from the WPF application's
 * resources. The image table is built lazily. The first GetIconImage call, or Initialize(null),
 * fills a default file-name table and turns each name into a full path by searching the product
 * and base theme folders, first for the selected theme and then for Theme.Blue. Initialize can
 * instead install a caller-supplied table unchanged, and it also builds the Geometry table from
 * Application.Current if that table is still null. GetIconPath never builds anything, so it
 * returns null for every icon until Initialize has run. Absent entries are logged as warnings and
 * yield an empty string or null.
 */
namespace Alsaren.Infrastructure.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.Interfaces;

    /// <summary>
    /// The repository of Icon. Retrieve the Icon images according to <seealso cref="IconEnum"/>.
    /// </summary>
    /// <remarks>
    /// The repository can be initialized with a given mapping by <see cref="Initialize"/>.
    /// If there is no initialize, the repository will initialize by using the default setting.
    /// A log information will be written out.
    /// </remarks>
    public static class IconRepository
    {
        /// <summary>
        /// Icon-to-image-path table shared by all callers. It is null until VerifyInitialized
        /// builds the defaults or Initialize installs a caller's table. Once it is set,
        /// VerifyInitialized leaves it alone, but Initialize with a non-null argument replaces it.
        /// </summary>
        private static Dictionary<IconEnum, string> _images;
        /// <summary>
        /// Icon-to-geometry table, assigned only by InitializePaths and only while it is null. Its
        /// values may be null where a resource key is missing or names something other than a
        /// StreamGeometry.
        /// </summary>
        private static Dictionary<IconEnum, Geometry> _paths;

        /// <summary>
        /// Get the icon image. 
        /// This method will initialize the repository, if it is not initialized.
        /// The image format is jpg or png.
        /// Please refer to <seealso cref="IconEnum"/> to find the file path to be initialized.
        /// </summary>
        /// <param name="icon">Specify which icon</param>
        /// <returns>Return the icon image path.</returns>
        /// <remarks>
        /// This method will initialize the repository if it is not initialized.
        /// </remarks>
        public static string GetIconImage(IconEnum icon)
        {
            // Builds the default table on first use, so lookups work even if Initialize was never
            // called. After that, this call only takes the lock, sees a table and returns.
            VerifyInitialized();
            if (_images.ContainsKey(icon))
            {
                // Logged on every hit, including default entries whose file was not found on disk,
                // because every default key is given a path (see InitialIconsFilePath).
                Logger.WriteLineVerbose("Icon is found, resource  " + _images[icon]);
                return _images[icon];
            }
            // An enum value with no entry is not treated as an error: the caller gets an empty
            // string and a warning in the log.
            Logger.WriteLineWarning("No icon is created for enum " + icon.ToString());
            return string.Empty;
        }

        /// <summary>
        /// Get the path of the icon
        /// The path format is Geometry. It will make the icon clear.
        /// </summary>
        /// <param name="icon">Specify which icon.</param>
        /// <returns>Return the icon path, or null if the paths are not initialized or the icon has no path.</returns>
        public static Geometry GetIconPath(IconEnum icon)
        {
            // No lazy build happens here. Until Initialize has run, every icon yields null without
            // any warning.
            if (_paths != null)
            {
                // A key that is present can still hold null, when the resource was missing or of
                // another type. That null is returned as is and not logged; only absent keys
                // produce the warning.
                if (_paths.ContainsKey(icon))
                {
                    return _paths[icon];
                }
                Logger.WriteLineWarning("No icon path is created for enum " + icon.ToString());
            }

            return null;
        }

        /// <summary>
        /// It is used to initialized the repository.
        /// </summary>
        /// <param name="dictionary">The mapping from <seealso cref="IconEnum"/> to Path-String.</param>
        /// <remarks>
        /// If <paramref name="dictionary"/> is null, the default setting is used.
        /// The Geometry paths are initialized too.
        /// </remarks>
        public static void Initialize(Dictionary<IconEnum, string> dictionary)
        {
            // The Performance scope wraps only the image-table setup; InitializePaths runs after
            // it and opens its own scope.
            using (new Performance("Initialize Icons"))
            {
                if (dictionary != null)
                {
                    // The supplied table is stored by reference and used as given. Its values skip
                    // InitialIconsFilePath and are returned by GetIconImage unchanged, and later
                    // edits the caller makes to it show through. It replaces any earlier table,
                    // default or supplied.
                    _images = dictionary;
                }
                else
                {
                    // With null, the defaults are built only if no table exists yet; a table set
                    // earlier, supplied or default, is kept.
                    VerifyInitialized();
                }
            }

            // Runs on both branches, so any Initialize call also fills the Geometry table if it is
            // still null.
            InitializePaths();
        }

        /// <summary>
        /// Verify whether the IconRepository has been initialized. If not, it will initialize the information with the default icon file names.
        /// </summary>
        private static void VerifyInitialized()
        {
            // Serializes the check-and-build, so threads that reach first use at the same time
            // don't both build the defaults.
            lock (typeof(IconRepository))
            {
                // Checked inside the lock, so a thread that waited while another thread built the
                // table returns without rebuilding it.
                if (_images != null) return;
                Logger.WriteLineVerbose("Icons are to initialized");
                // Values here are bare file names, which InitialIconsFilePath turns into full
                // paths. The indexer is used, so a repeated key would overwrite the earlier entry
                // rather than throw.
                Dictionary<IconEnum, string> dictionary = new Dictionary<IconEnum, string>();
                dictionary[IconEnum.ArchiveIcon] = "ArchiveIcon.png";
                dictionary[IconEnum.AutoCineIcon] = "AutoCineIcon.png";
                dictionary[IconEnum.BodyPatternIcon] = "BodyPatternIcon.png";
                dictionary[IconEnum.BlueToothIcon] = "BlueToothIcon.png";
                dictionary[IconEnum.CancelIcon] = "CancelIcon.png";
                dictionary[IconEnum.CenterLineIcon] = "CenterLineIcon.png";
                dictionary[IconEnum.CommentsIcon] = "CommentsIcon.png";
                dictionary[IconEnum.ContinueIcon] = "ContinueIcon.png";
                dictionary[IconEnum.CursorType1Icon] = "CursorType1Icon.png";
                dictionary[IconEnum.CursorType2Icon] = "CursorType2Icon.png";
                dictionary[IconEnum.CursorType3Icon] = "CursorType3Icon.png";
                dictionary[IconEnum.CursorType4Icon] = "CursorType4Icon.png";
                dictionary[IconEnum.CursorType5Icon] = "CursorType5Icon.png";
                dictionary[IconEnum.DeleteAll] = "DeleteAll.png";
                dictionary[IconEnum.DeleteEmail] = "DeleteEmail.png";
                dictionary[IconEnum.DeletePatientIcon] = "DeletePatientIcon.png";
                dictionary[IconEnum.DeletExamIcon] = "DeletExamIcon.png";
                dictionary[IconEnum.DualImageIcon] = "DualImageIcon.png";
                dictionary[IconEnum.DuplexIcon] = "DuplexIcon.png";
                dictionary[IconEnum.ECGIcon] = "ECGIcon.png";
                dictionary[IconEnum.EditIcon] = "EditIcon.png";
                dictionary[IconEnum.EmailIcon] = "EmailIcon.png";
                dictionary[IconEnum.EndExamIcon] = "EndExamIcon.png";
                dictionary[IconEnum.ExitToScanIcon] = "ExitToScanIcon.png";
                dictionary[IconEnum.ExitLcdTestIcon] = "ExitLcdTestIcon.png";
                dictionary[IconEnum.FixROI] = "FixROI.png";
                dictionary[IconEnum.FullScreenZoomIcon] = "FullScreenZoomIcon.png";
                dictionary[IconEnum.ImportIcon] = "ImportIcon.png";
                dictionary[IconEnum.InverseSelectIcon] = "InverseSelectIcon.png";
                dictionary[IconEnum.InvertIcon] = "InvertIcon.png";
                dictionary[IconEnum.LeftCommentArrow] = "LeftCommentArrow.png";
                dictionary[IconEnum.LeftRightIcon] = "LeftRightIcon.png";
                dictionary[IconEnum.LockROI] = "LockROI.png";
                dictionary[IconEnum.Mcut] = "mcut.png";
                dictionary[IconEnum.MeasureIcon] = "MeasureIcon.png";
                dictionary[IconEnum.MultipleAngleIcon] = "MultipleAngleIcon.png";
                dictionary[IconEnum.NewExamIcon] = "NewExamIcon.png";
                dictionary[IconEnum.NewPatientIcon] = "NewPatientIcon.png";
                dictionary[IconEnum.PrintIcon] = "PrintIcon.png";
                dictionary[IconEnum.ProbApplicationIcon] = "ProbApplicationIcon.png";
                dictionary[IconEnum.QuadImageIcon] = "QuadImageIcon.png";
                dictionary[IconEnum.Recycle] = "Recycle.png";
                dictionary[IconEnum.RenameIcon] = "RenameIcon.png";
                dictionary[IconEnum.ReportIcon] = "ReportIcon.png";
                dictionary[IconEnum.ResetIcon] = "ResetIcon.png";
                dictionary[IconEnum.RightCommentArrow] = "RightCommentArrow.png";
                dictionary[IconEnum.ROI4CurveIcon] = "ROI4CurveIcon.png";
                dictionary[IconEnum.ROIRectangleIcon] = "ROIRectangleIcon.png";
                dictionary[IconEnum.ROITopCurveIcon] = "ROITopCurveIcon.png";
                dictionary[IconEnum.SaveExitIcon] = "Save&ExitIcon.png";
                dictionary[IconEnum.SaveIcon] = "SaveIcon.png";
                dictionary[IconEnum.SearchIcon] = "SearchIcon.png";
                dictionary[IconEnum.SelectAllIcon] = "SelectAllIcon.png";
                dictionary[IconEnum.SelectAllPatientIcon] = "SelectAllPatientIcon.png";
                dictionary[IconEnum.SelectCurrentPatientIcon] = "SelectCurrentPatientIcon.png";
                dictionary[IconEnum.SendIcon] = "SendIcon.png";
                dictionary[IconEnum.SingleCineIcon] = "SingleCineIcon.png";
                dictionary[IconEnum.SingleImageIcon] = "SingleImageIcon.png";
                dictionary[IconEnum.StartEnd3DIcon] = "StartEnd3DIcon.png";
                dictionary[IconEnum.StartEnd4DIcon] = "StartEnd4DIcon.png";
                dictionary[IconEnum.SystemSettingIcon] = "SystemSettingIcon.png";
                dictionary[IconEnum.ToDVDIcon] = "ToDVDIcon.png";
                dictionary[IconEnum.ToServerIcon] = "ToServerIcon.png";
                dictionary[IconEnum.ToUsbIcon] = "ToUsbIcon.png";
                dictionary[IconEnum.ToMoreIcon] = "ToMoreIcon.png";
                dictionary[IconEnum.TriplexIcon] = "TriplexIcon.png";
                dictionary[IconEnum.TViewIcon] = "TViewIcon.png";
                dictionary[IconEnum.UnSelectPatient] = "UnSelectPatient.png";
                dictionary[IconEnum.UpDownIcon] = "UpDownIcon.png";
                dictionary[IconEnum.ViewIcon] = "ViewIcon.png";
                dictionary[IconEnum.VTissueIcon] = "VTissueIcon.png";
                dictionary[IconEnum.WholePageIcon] = "WholePageIcon.png";
                // Several enum values share one file: UserManul reuses the whole-page image, and
                // Single, Dual, Quad, Ellipse and Rectangle below reuse the existing layout and
                // ROI images.
                dictionary[IconEnum.UserManul] = "WholePageIcon.png";
                dictionary[IconEnum.WideViewIcon] = "WideViewIcon.png";
                dictionary[IconEnum.Single] = "SingleImageIcon.png";
                dictionary[IconEnum.Dual] = "DualImageIcon.png";
                dictionary[IconEnum.MPR] = "TriplexImageIcon.png";
                dictionary[IconEnum.Quad] = "QuadImageIcon.png";
                dictionary[IconEnum.Ellipse] = "ROITopCurveIcon.png";
                dictionary[IconEnum.Rectangle] = "ROIRectangleIcon.png";
                dictionary[IconEnum.ExportAsVRD] = "ExportAsVRD.png";
                dictionary[IconEnum.ExportAsDICOM] = "ExportAsDICOM.png";
                dictionary[IconEnum.ExportAsImage] = "ExportAsImage.png";
                dictionary[IconEnum.ContrastIcon] = "ContrastIcon.png";
                dictionary[IconEnum.ElastrographyIcon] = "ElastrographyIcon.png";
                dictionary[IconEnum.D3AdvancedIcon] = "D3Advanced.png";
                dictionary[IconEnum.D3SrvIcon] = "D3Srv.png";
                dictionary[IconEnum.LeftRight] = "LeftRight.png";
                dictionary[IconEnum.RightLeft] = "RightLeft.png";
                dictionary[IconEnum.UpDown] = "UpDown.png";
                dictionary[IconEnum.DownUp] = "DownUp.png";
                dictionary[IconEnum.Line] = "Line.png";
                dictionary[IconEnum.Polyline] = "Polyline.png";
                dictionary[IconEnum.Curve] = "Curve.png";
                dictionary[IconEnum.Pathway] = "Pathway.png";
                dictionary[IconEnum.SimultaneousTFIcon] = "SimultaneousTFIcon.png";
                dictionary[IconEnum.FreeView] = "FreeView.png";

                //造影快捷键
                dictionary[IconEnum.ContrastAutosave] = "ContrastAutosave.png";
                dictionary[IconEnum.ContrastBurst] = "ContrastBurst.png";
                dictionary[IconEnum.ContrastQuit] = "ContrastQuit.png";
                dictionary[IconEnum.ContrastSaveSettings] = "ContrastSaveSettings.png";
                dictionary[IconEnum.ContrastScan2D] = "ContrastScan2D.png";
                dictionary[IconEnum.ContrastStart] = "ContrastStart.png";
                dictionary[IconEnum.ContrastStop] = "ContrastStop.png";
                dictionary[IconEnum.ContrastAnalysis] = "ContrastAnalysis.png";

                //删除、复制菱形
                dictionary[IconEnum.Delete] = "delete.png";
                dictionary[IconEnum.Copy] = "Copy.png";

                dictionary[IconEnum.NeedleEnhanceIcon] = "NeedleEnhance.png";
                dictionary[IconEnum.MagicCut] = "MagicCut.png";

                dictionary[IconEnum.DoctorMale] = "DoctorMale.png";
                dictionary[IconEnum.PatientMale] = "PatientMale.png";
                dictionary[IconEnum.NetworkConnection] = "NetworkConnection.png";
                dictionary[IconEnum.Network] = "Network.png";
                dictionary[IconEnum.USB] = "USB.png";

                dictionary[IconEnum.Clock] = "clock.png";
                dictionary[IconEnum.UserEdit] = "UserEdit.png";
                dictionary[IconEnum.Diagnostic] = "Diagnostic.png";
                dictionary[IconEnum.Warning] = "Warning.png";

                dictionary[IconEnum.PPI] = "PPI.png";
                dictionary[IconEnum.PulseWaveVelocity] = "PWV.png";
                dictionary[IconEnum.QuestionMark] = "QuestionMarkIcon.png";
                dictionary[IconEnum.MsgTips] = "MsgIcon.png";
                dictionary[IconEnum.Worklist] = "Worklist.png";
                dictionary[IconEnum.AutoFrequency] = "AutoFrequency.png";
                dictionary[IconEnum.DepthMapping] = "DepthMapping.png";

                dictionary[IconEnum.UnDo] = "UnDo.png";
                dictionary[IconEnum.ReDo] = "ReDo.png";
                dictionary[IconEnum.ReEdit] = "ReEdit.png";
                dictionary[IconEnum.Reset] = "Reset.png";
                dictionary[IconEnum.RotateReset] = "RotateReset.png";
                dictionary[IconEnum.TPI] = "TPI.png";

                dictionary[IconEnum.VFlash] = "VFlash.png";
                dictionary[IconEnum.Vocal] = "Vocal.png";
                dictionary[IconEnum.VocalDone] = "VocalDone.png";

                // Path resolution runs inside the lock, so _images is only assigned once every
                // name has been given a path.
                _images = InitialIconsFilePath(dictionary);
            }
        }

        /// <summary>
        /// Initial the file path of icons.
        /// </summary>
        /// <param name="enumToIconUrls">Mapping from Icon enum to the file names.</param>
        /// <returns>Mapping from <seealso cref="IconEnum"/> to specific file paths for UI theme</returns>
        private static Dictionary<IconEnum, string> InitialIconsFilePath(Dictionary<IconEnum, string> enumToIconUrls)
        {
            // Base themes root: the PathManager/UIThemesFolder setting, falling back to
            // ..\etc\themes, combined with ServiceManager.RootPath. A rooted setting replaces
            // RootPath, as Path.Combine does when its second part is rooted.
            string defaultRoot = Path.Combine(ServiceManager.RootPath, ResourceManager.AppSettings("PathManager", "UIThemesFolder", @"..\etc\themes"));
            // Optional product themes root from the PathManager_Product section, with an empty
            // string as the setting's default.
            string userUi = Path.Combine(ServiceManager.RootPath, ResourceManager.AppSettings("PathManager_Product", "UIThemesFolder", string.Empty));

            List<string> uiRoots = new List<string>();
            // When non-empty, the product root is searched first, so its files take precedence
            // over the base root's files.
            if (!string.IsNullOrEmpty(userUi))
            {
                uiRoots.Add(userUi);
            }
            uiRoots.Add(defaultRoot);

            // The settings service may be absent (null); in that case the default theme is used.
            var systemSettingValues = ServiceManager.Instance.GetService<ISystemSettingValues>();
            const string defaultTheme = "Theme.Blue";
            string theme = defaultTheme;
            if (systemSettingValues != null)
            {
                // Set the theme of system
                string str_theme = systemSettingValues.GetParameterValue("Theme");
                // A null or empty Theme setting also falls back to Theme.Blue.
                if (!string.IsNullOrEmpty(str_theme))
                {
                    theme = str_theme;
                }
            }
            // Themes to search: the selected theme first, then Theme.Blue as the fallback.
            List<string> themes = new List<string>() { theme };
            // An ordinal, case-sensitive compare. The default theme is appended only when it
            // differs from the selected one, so no folder is searched twice.
            if (!string.Equals(theme, defaultTheme))
            {
                themes.Add(defaultTheme);
            }

            // Search order is root-major. For example, with a product root and a theme of
            // Theme.Dark the order is product/Theme.Dark/Icons, product/Theme.Blue/Icons,
            // base/Theme.Dark/Icons, base/Theme.Blue/Icons. As a result, the product root's
            // default theme wins over the base root's selected theme.
            List<string> iconsFolders = new List<string>();
            foreach (string root in uiRoots)
            {
                foreach (string themeFolder in themes)
                {
                    // Each candidate folder is <root>\<theme>\Icons; for the base root and default
                    // theme that is RootPath combined with ..\etc\themes\Theme.Blue\Icons.
                    string iconFolder = Path.Combine(root, themeFolder, "Icons");
                    // Folders that don't exist are dropped here, so the per-file loop below only
                    // probes folders that exist.
                    if (Directory.Exists(iconFolder))
                    {
                        iconsFolders.Add(iconFolder);
                    }
                }
            }

            // A new dictionary is built, which leaves the caller's name table untouched.
            Dictionary<IconEnum, string> enumToIconPath = new Dictionary<IconEnum, string>();
            foreach (KeyValuePair<IconEnum, string> item in enumToIconUrls)
            {
                // This value stays empty only when no icon folder exists at all.
                string currentPath = string.Empty;
                foreach (string iconsFolder in iconsFolders)
                {
                    currentPath = Path.Combine(iconsFolder, item.Value);
                    // The first folder that holds the file wins. If none holds it, the loop ends
                    // with currentPath set to the candidate in the last folder, a path that
                    // doesn't exist on disk.
                    if (File.Exists(currentPath))
                    {
                        break;
                    }
                }

                // Every input key gets an entry, whether or not its file was found.
                enumToIconPath[item.Key] = currentPath;
            }

            return enumToIconPath;
        }

        private static void InitializePaths()
        {
            using (new Performance("Initialize Icons Path"))
            {
                // Built once; later Initialize calls leave the existing Geometry table in place.
                if (_paths == null)
                {
                    // Application.Current is dereferenced for every lookup, so this must run while
                    // a WPF Application exists.
                    Application app = Application.Current;
                    Dictionary<IconEnum, Geometry> dictionary = new Dictionary<IconEnum, Geometry>();
                    // TryFindResource returns null for a missing key instead of throwing, and the
                    // as-cast gives null for a resource that isn't a StreamGeometry. In either
                    // case the key is still added with a null value. Enum values not listed here
                    // get no key at all, so GetIconPath logs a warning for them.
                    dictionary[IconEnum.NewPatientIcon] = app.TryFindResource("Icon.NewPatient") as StreamGeometry;
                    dictionary[IconEnum.BodyPatternIcon] = app.TryFindResource("Icon.BodyPattern") as StreamGeometry;
                    dictionary[IconEnum.ArchiveIcon] = app.TryFindResource("Icon.Archive") as StreamGeometry;
                    dictionary[IconEnum.CommentsIcon] = app.TryFindResource("Icon.Comment") as StreamGeometry;
                    dictionary[IconEnum.EndExamIcon] = app.TryFindResource("Icon.EndExam") as StreamGeometry;
                    dictionary[IconEnum.MeasureIcon] = app.TryFindResource("Icon.Measure") as StreamGeometry;
                    dictionary[IconEnum.SystemSettingIcon] = app.TryFindResource("Icon.SystemSetting") as StreamGeometry;
                    dictionary[IconEnum.ProbApplicationIcon] = app.TryFindResource("Icon.ProbeApp") as StreamGeometry;
                    dictionary[IconEnum.FullScreenZoomIcon] = app.TryFindResource("Icon.FullScreen") as StreamGeometry;
                    dictionary[IconEnum.WideViewIcon] = app.TryFindResource("Icon.PView") as StreamGeometry;
                    dictionary[IconEnum.LeftRightIcon] = app.TryFindResource("Icon.LeftRight") as StreamGeometry;
                    dictionary[IconEnum.UpDownIcon] = app.TryFindResource("Icon.UpDown") as StreamGeometry;
                    dictionary[IconEnum.TViewIcon] = app.TryFindResource("Icon.TView") as StreamGeometry;
                    dictionary[IconEnum.ECGIcon] = app.TryFindResource("Icon.ECG") as StreamGeometry;
                    dictionary[IconEnum.CenterLineIcon] = app.TryFindResource("Icon.CenterLine") as StreamGeometry;
                    dictionary[IconEnum.Single] = app.TryFindResource("Icon.SingleImage") as StreamGeometry;
                    dictionary[IconEnum.Dual] = app.TryFindResource("Icon.DualImage") as StreamGeometry;
                    dictionary[IconEnum.MPR] = app.TryFindResource("Icon.TriplexImage") as StreamGeometry;
                    dictionary[IconEnum.Quad] = app.TryFindResource("Icon.QuadImage") as StreamGeometry;
                    dictionary[IconEnum.ElastrographyIcon] = app.TryFindResource("Icon.EI") as StreamGeometry;
                    dictionary[IconEnum.ContrastIcon] = app.TryFindResource("Icon.CBI") as StreamGeometry;
                    dictionary[IconEnum.FreeView] = app.TryFindResource("Icon.FreeView") as StreamGeometry;
                    dictionary[IconEnum.MagicCut] = app.TryFindResource("Icon.MagicCut") as StreamGeometry;

                    dictionary[IconEnum.CancelIcon] = app.TryFindResource("Icon.Cancel") as StreamGeometry;
                    dictionary[IconEnum.EditIcon] = app.TryFindResource("Icon.Edit") as StreamGeometry;
                    dictionary[IconEnum.RenameIcon] = app.TryFindResource("Icon.Rename") as StreamGeometry;
                    dictionary[IconEnum.SaveIcon] = app.TryFindResource("Icon.Save") as StreamGeometry;
                    dictionary[IconEnum.SaveExitIcon] = app.TryFindResource("Icon.SaveExit") as StreamGeometry;
                    dictionary[IconEnum.ExitToScanIcon] = app.TryFindResource("Icon.Exit") as StreamGeometry;
                    dictionary[IconEnum.ExitLcdTestIcon] = app.TryFindResource("Icon.ExitLcdTest") as StreamGeometry;
                    dictionary[IconEnum.ResetIcon] = app.TryFindResource("Icon.Reset") as StreamGeometry;

                    dictionary[IconEnum.AutoCineIcon] = app.TryFindResource("Icon.AutoCine") as StreamGeometry;
                    dictionary[IconEnum.SingleCineIcon] = app.TryFindResource("Icon.CineSingle") as StreamGeometry;
                    dictionary[IconEnum.ContinueIcon] = app.TryFindResource("Icon.Continue") as StreamGeometry;
                    dictionary[IconEnum.MultipleAngleIcon] = app.TryFindResource("Icon.MultipleAngle") as StreamGeometry;
                    dictionary[IconEnum.StartEnd3DIcon] = app.TryFindResource("Icon.Start3D") as StreamGeometry;
                    dictionary[IconEnum.StartEnd4DIcon] = app.TryFindResource("Icon.Start4D") as StreamGeometry;
                    dictionary[IconEnum.Mcut] = app.TryFindResource("Icon.MCut") as StreamGeometry;

                    dictionary[IconEnum.SelectCurrentPatientIcon] = app.TryFindResource("Icon.SelectPatient") as StreamGeometry;
                    dictionary[IconEnum.UnSelectPatient] = app.TryFindResource("Icon.UnSelectPatient") as StreamGeometry;
                    dictionary[IconEnum.SelectAllPatientIcon] = app.TryFindResource("Icon.SelectAllPatient") as StreamGeometry;
                    dictionary[IconEnum.DuplexIcon] = app.TryFindResource("Icon.Duplex") as StreamGeometry;
                    dictionary[IconEnum.TriplexIcon] = app.TryFindResource("Icon.Triplex") as StreamGeometry;
                    dictionary[IconEnum.InvertIcon] = app.TryFindResource("Icon.Invert") as StreamGeometry;
                    dictionary[IconEnum.SelectAllIcon] = app.TryFindResource("Icon.SelectAll") as StreamGeometry;
                    dictionary[IconEnum.DeletePatientIcon] = app.TryFindResource("Icon.DeletePatient") as StreamGeometry;
                    dictionary[IconEnum.DeletExamIcon] = app.TryFindResource("Icon.DeleteExam") as StreamGeometry;
                    dictionary[IconEnum.ReportIcon] = app.TryFindResource("Icon.Report") as StreamGeometry;
                    dictionary[IconEnum.PrintIcon] = app.TryFindResource("Icon.Print") as StreamGeometry;
                    dictionary[IconEnum.ViewIcon] = app.TryFindResource("Icon.View") as StreamGeometry;
                    dictionary[IconEnum.ImportIcon] = app.TryFindResource("Icon.Import") as StreamGeometry;
                    dictionary[IconEnum.NewExamIcon] = app.TryFindResource("Icon.NewExam") as StreamGeometry;
                    dictionary[IconEnum.SearchIcon] = app.TryFindResource("Icon.Search") as StreamGeometry;
                    dictionary[IconEnum.ToDVDIcon] = app.TryFindResource("Icon.ToDvd") as StreamGeometry;
                    dictionary[IconEnum.ToServerIcon] = app.TryFindResource("Icon.ToServer") as StreamGeometry;
                    dictionary[IconEnum.ToUsbIcon] = app.TryFindResource("Icon.ToUsb") as StreamGeometry;
                    dictionary[IconEnum.ExportAsDICOM] = app.TryFindResource("Icon.ExportAsDICOM") as StreamGeometry;
                    dictionary[IconEnum.ExportAsImage] = app.TryFindResource("Icon.ExportAsImage") as StreamGeometry;
                    dictionary[IconEnum.ExportAsVRD] = app.TryFindResource("Icon.ExportAsVRD") as StreamGeometry;
                    dictionary[IconEnum.Recycle] = app.TryFindResource("Icon.Recycle") as StreamGeometry;
                    dictionary[IconEnum.DeleteAll] = app.TryFindResource("Icon.DeleteAll") as StreamGeometry;
                    dictionary[IconEnum.SimultaneousTFIcon] = app.TryFindResource("Icon.SimultaneousTF") as StreamGeometry;
                    dictionary[IconEnum.D3SrvIcon] = app.TryFindResource("Icon.Srv") as StreamGeometry;
                    dictionary[IconEnum.InverseSelectIcon] = app.TryFindResource("Icon.InverseSelect") as StreamGeometry;
                    dictionary[IconEnum.VTissueIcon] = app.TryFindResource("Icon.VTissue") as StreamGeometry;
                    dictionary[IconEnum.CursorType1Icon] = app.TryFindResource("Icon.CursorType1") as StreamGeometry;
                    dictionary[IconEnum.CursorType2Icon] = app.TryFindResource("Icon.CursorType2") as StreamGeometry;
                    dictionary[IconEnum.CursorType3Icon] = app.TryFindResource("Icon.CursorType3") as StreamGeometry;
                    dictionary[IconEnum.CursorType4Icon] = app.TryFindResource("Icon.CursorType4") as StreamGeometry;
                    dictionary[IconEnum.CursorType5Icon] = app.TryFindResource("Icon.CursorType5") as StreamGeometry;
                    dictionary[IconEnum.UserManul] = app.TryFindResource("Icon.UserManul") as StreamGeometry;

                    dictionary[IconEnum.ContrastAutosave] = app.TryFindResource("Icon.ContrastAutosave") as StreamGeometry;
                    dictionary[IconEnum.ContrastBurst] = app.TryFindResource("Icon.ContrastBurst") as StreamGeometry;
                    dictionary[IconEnum.ContrastQuit] = app.TryFindResource("Icon.ContrastQuit") as StreamGeometry;
                    dictionary[IconEnum.ContrastSaveSettings] = app.TryFindResource("Icon.ContrastSaveSettings") as StreamGeometry;
                    dictionary[IconEnum.ContrastScan2D] = app.TryFindResource("Icon.ContrastScan2D") as StreamGeometry;
                    dictionary[IconEnum.ContrastStart] = app.TryFindResource("Icon.ContrastStart") as StreamGeometry;
                    dictionary[IconEnum.ContrastStop] = app.TryFindResource("Icon.ContrastStop") as StreamGeometry;
                    dictionary[IconEnum.ContrastAnalysis] = app.TryFindResource("Icon.ContrastAnalysis") as StreamGeometry;

                    dictionary[IconEnum.Delete] = app.TryFindResource("Icon.Delete") as StreamGeometry;
                    dictionary[IconEnum.Copy] = app.TryFindResource("Icon.Copy") as StreamGeometry;
                    dictionary[IconEnum.NeedleEnhanceIcon] = app.TryFindResource("Icon.NeedleEnhance") as StreamGeometry;

                    // These directions are covered twice. LeftRightIcon and UpDownIcon above use
                    // Icon.LeftRight and Icon.UpDown, while these enum values use the
                    // Icon.FreeView-prefixed keys.
                    dictionary[IconEnum.LeftRight] = app.TryFindResource("Icon.FreeView.LeftRight") as StreamGeometry;
                    dictionary[IconEnum.RightLeft] = app.TryFindResource("Icon.FreeView.RightLeft") as StreamGeometry;
                    dictionary[IconEnum.UpDown] = app.TryFindResource("Icon.FreeView.UpDown") as StreamGeometry;
                    dictionary[IconEnum.DownUp] = app.TryFindResource("Icon.FreeView.DownUp") as StreamGeometry;
                    dictionary[IconEnum.Line] = app.TryFindResource("Icon.FreeView.Line") as StreamGeometry;
                    dictionary[IconEnum.Polyline] = app.TryFindResource("Icon.FreeView.Polyline") as StreamGeometry;
                    dictionary[IconEnum.Curve] = app.TryFindResource("Icon.FreeView.Curve") as StreamGeometry;

                    // Assigned only after the whole table is filled, so GetIconPath sees either
                    // null or the complete table.
                    _paths = dictionary;
                }
            }
        }
    }
}
