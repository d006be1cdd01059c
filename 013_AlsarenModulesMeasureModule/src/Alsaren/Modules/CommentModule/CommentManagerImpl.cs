/*
 * Runs comment editing over the scan image: it opens the comment window (freezing a live image or
 * pausing cine playback), keeps annotation adorners on the visual areas in step with the sequence
 * manager's entries, rotates the icon held in ItemInRotation, moves the system cursor, and serves
 * per-application frequent-comment lists. Those lists live in a static dictionary that is reloaded
 * from a per-language XML file whenever the language setting changes and written back whole on
 * every update. PostInitialize must run before the other members, since it fetches the scan image
 * and sequence manager they use.
 */
namespace Alsaren.Modules.CommentModule
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows;

    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Infrastructure.CustomEventArgs;
    using Alsaren.Infrastructure.Interfaces;
    using Alsaren.Infrastructure.Models;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Modules.ClipboardModule;
    using Alsaren.Modules.SequenceModule;
    using Alsaren.Models.Base;
    using Alsaren.Models.Base.Parameters;
    using Alsaren.Models.Base.ProbeAndApplications;
    using Alsaren.Models.Base.Persistence;
    using Alsaren.Models.Base.Visuals;
    using Alsaren.Models.Base.VisualAreas;
    using Alsaren.Infrastructure.ViewModels;
    using Alsaren.Services.SystemServices;

    public class CommentManagerImpl : ICommentManager, IPostInitialize
    {
        #region constants

        /// <summary>
        /// Every stored list is its comments each followed by this marker, e.g. "Hi" and "Note" are
        /// saved as "Hi*Note*"; GetComments splits on it and drops the empty tail.
        /// </summary>
        private const string Seprator = "*";

        #endregion

        #region Static Fields

        /// <summary>
        /// Written into the saved file; on load, a file carrying any other version is ignored and
        /// leaves no lists.
        /// </summary>
        private static readonly Version CurrentVersion = new Version(1, 0);
        /// <summary>
        /// Static, so every instance shares one set of lists, keyed by the strings from
        /// GetCommentKey and cleared on each language reload.
        /// </summary>
        private static readonly Dictionary<string, string> UserDefinedFrequentComments = new Dictionary<string, string>();

        #endregion

        #region Fields

        protected IScanImage _scanImage;

        private ISequenceManager _sequenceManager;

        #endregion

        #region Public Events

        public event EventHandler CommentsUpdated;

        public event EventHandler CommentWindowOpenedChanged;

        public event EventHandler CurrntCommentFinished;

        public event EventHandler<CursorMovedEventArgs> CursorMoved;

        public event EventHandler CommentRemoved;

        #endregion

        #region Public Properties

        public bool IsCommentWindowOpened { get; protected set; }

        public bool IsCursorShow { get; set; }

        /// <summary>
        /// The icon Rotate acts on; opening and closing the comment window both reset it to null.
        /// </summary>
        public IconAnnotation ItemInRotation { get; set; }

        #endregion

        #region Properties

        protected virtual void OnCurrntCommentFinished()
        {
            EventHandler handler = CurrntCommentFinished;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnCommentWindowOpenedChanged()
        {
            EventHandler handler = CommentWindowOpenedChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Public Methods and Operators

        void IPostInitialize.PostInitialize()
        {
            ISystemSettingManager systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();

            // Called once directly so the lists for the current language are loaded before any
            // language change arrives; the handler ignores its arguments.
            OnSystemSettingLanguageChanged(null, null);
            systemSettingManager.Parameters["Language"].ValueChanged += OnSystemSettingLanguageChanged;

            _scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            // A scan image without a live visual gets no unfreeze handler, so its comments are
            // never cleared by unfreezing.
            if (_scanImage.LiveVisual != null)
            {
                _scanImage.LiveVisual.FreezedChanged += OnFreezedChanged;
            }

            _sequenceManager = ServiceManager.Instance.GetService<ISequenceManager>();
            // These two handlers take annotation adorners off the image when the sequence manager
            // deletes its last entry or clears all entries.
            _sequenceManager.DeleteLastEntryRequest += SequenceManagerOnDeleteLastEntryRequest;
            _sequenceManager.ClearEntries += SequenceManagerOnClearEntries;

            // The cursor over the image (the trackball's, its Cursor key): while it is shown, touches on the comment
            // window's image place and move comments.
            var cursorService = ServiceManager.Instance.GetService<Alsaren.Services.InputServices.ICursorService>();
            if (cursorService != null)
            {
                IsCursorShow = cursorService.ShowCursor;
                // Keeps IsCursorShow in step with the service; with no service registered it keeps
                // its default.
                cursorService.CursorStateChanged += (sender, e) => IsCursorShow = cursorService.ShowCursor;
            }
        }

        /// <summary>
        /// Adds value to the icon's orientation, except that 0 resets it to 0: from 30, Rotate(15)
        /// gives 45 and Rotate(0) gives 0. A non-replayed icon is passed to EditEntry, which moves
        /// it to the end of the sequence so it is the next one DelelteLastEntry removes. Returns
        /// false when no icon is selected.
        /// </summary>
        public bool Rotate(int value)
        {
            if (ItemInRotation != null)
            {
                double angle = ItemInRotation.Orientation + value;
                ItemInRotation.Orientation = value == 0 ? 0 : angle;
                if (!ItemInRotation.IsReplayed)
                {
                    _sequenceManager.EditEntry(ItemInRotation);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs from SequenceManagerImpl.Clear before the entries are emptied, so Entries still
        /// lists the annotations to take off the image; that call also pauses the sequence
        /// manager's breaker, so these adorner removals are not handled again as deletions.
        /// </summary>
        private void SequenceManagerOnClearEntries(object sender, EventArgs e)
        {
            var removeEntries = _sequenceManager.Entries.OfType<Annotation>().ToList();
            if (removeEntries.Count == 0)
            {
                return;
            }

            // Flattens the areas of every current visual, hidden ones included.
            IEnumerable<IVisualArea> visualAreas = from value in _scanImage.CurrentVisuals.Values select value.VisualAreas into visualArea from area in visualArea select area;
            foreach (IVisualArea area in visualAreas)
            {
                // Walks backward so RemoveAt does not shift adorners not yet visited.
                for (int i = area.Adorners.Count - 1; i >= 0; i--)
                {
                    var annotation = area.Adorners[i] as Annotation;
                    if (annotation != null)
                    {
                        int findIndex = removeEntries.FindIndex(x => x == annotation);
                        if (findIndex != -1)
                        {
                            area.Adorners.RemoveAt(i);
                            // Each match is crossed off the snapshot; CommentRemoved is raised and
                            // the search stops once all are found, and it is not raised if any
                            // annotation sat on no area.
                            removeEntries.RemoveAt(findIndex);
                            if (removeEntries.Count == 0)
                            {
                                OnCommentRemoved(null, null);
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the annotation about to leave the sequence off the image; within each visual it
        /// stops after the first area that held it. Cancel is never set, so the sequence manager
        /// goes on to remove the entry, and CommentRemoved is raised even when the entry is not an
        /// annotation.
        /// </summary>
        private void SequenceManagerOnDeleteLastEntryRequest(object sender, CancelNotifyEventArgs<IAdornerEntry> e)
        {
            Logger.WriteLineInfo("Delete last comment start");
            var removeItem = e.Instance as Annotation;
            if (removeItem != null)
            {
                foreach (IVisual value in _scanImage.CurrentVisuals.Values)
                {
                    foreach (IVisualArea area in value.VisualAreas)
                    {
                        bool endRemove = area.Adorners.Remove(removeItem);
                        if (endRemove)
                        {
                            break;
                        }
                    }
                }
            }

            OnCommentRemoved(null, null);
            Logger.WriteLineInfo("Delete last comment end");
        }

        protected virtual void OnCursorMoved(CursorMovedEventArgs e)
        {
            EventHandler<CursorMovedEventArgs> handler = CursorMoved;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Acts only on unfreezing, so the freeze done by DoComment leaves comments alone. Comments
        /// stay while a clip image is being taken or when the CommentsRetainAfterUnfreeze setting
        /// is true; a missing setting manager or parameter means they are cleared.
        /// </summary>
        private void OnFreezedChanged(object sender, EventArgs e)
        {
            var clipboardService = ServiceManager.Instance.GetService<IClipboardService>();
            if (!_scanImage.LiveVisual.Freezed && !clipboardService.IsTakingClipImage)
            {
                ISystemSettingManager systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
                if (systemSettingManager != null)
                {
                    var commentFreezedParamter = systemSettingManager.Parameters.TryGetItem("CommentsRetainAfterUnfreeze") as BoolParameter;
                    if (commentFreezedParamter != null && commentFreezedParamter.Value)
                    {
                        return;
                    }
                }

                ClearComments();
            }
        }

        /// <summary>
        /// Removes every annotation on visible areas from both the image and the sequence, then
        /// raises CommentRemoved once even if nothing was removed; annotations on hidden areas
        /// stay.
        /// </summary>
        public void ClearComments()
        {
            foreach (IVisual visual in _scanImage.CurrentVisuals.Values)
            {
                IEnumerable<IVisualArea> allVisulAreas = visual.VisualAreas.Where(x => x.IsVisible);
                foreach (IVisualArea area in allVisulAreas)
                {
                    for (int i = area.Adorners.Count - 1; i >= 0; i--)
                    {
                        var cAnnotation = area.Adorners[i] as Annotation;
                        if (cAnnotation != null)
                        {
                            area.Adorners.RemoveAt(i);
                            _sequenceManager.RemoveEntry(cAnnotation);
                        }
                    }
                }
            }

            OnCommentRemoved(null, null);
        }

        private void OnCommentRemoved(object sender, EventArgs e)
        {
            EventHandler handler = CommentRemoved;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Freezes the active visual if it is live, or otherwise pauses its cine player if it has
        /// one, before showing the window; that freeze reaches OnFreezedChanged, which ignores
        /// freezing.
        /// </summary>
        public virtual void DoComment()
        {
            Logger.WriteLineInfo("Enter comment window on touch panel.");
            ItemInRotation = null;
            IUiService service = ServiceManager.Instance.GetService<IUiService>();
            IWindow commentWindow = service.CreateWindow("CommentWindow", null);

            IVisual visual = _scanImage.ActiveVisual;
            var liveVisual = visual as ILiveVisual;
            if (liveVisual != null)
            {
                liveVisual.Freezed = true;
            }
            else
            {
                ICinePlayer cinePlayer = visual.CinePlayer;
                if (cinePlayer != null)
                {
                    cinePlayer.Pause();
                }
            }

            service.ShowUi(commentWindow);
            commentWindow.ViewModel.CloseViewResponded += CommentWindowCloseViewResponded;
            IsCommentWindowOpened = true;
            OnCommentWindowOpenedChanged();
        }

        public void FinishCurrentComment()
        {
            OnCurrntCommentFinished();
        }

        private void CommentWindowCloseViewResponded(object sender, EventArgs e)
        {
            Logger.WriteLineInfo("Exit comment window on touch panel.");
            ItemInRotation = null;
            // The cast throws unless the sender is a ModalUiViewModel; the handler detaches itself
            // so the manager keeps no subscription to a closed window.
            var modalUiViewModel = (ModalUiViewModel)sender;
            modalUiViewModel.CloseViewResponded -= CommentWindowCloseViewResponded;
            IsCommentWindowOpened = false;
            OnCommentWindowOpenedChanged();
        }

        /// <summary>
        /// Replaces the list under the user-specific key, then serializes the whole dictionary to
        /// the language file, so every other application's list is rewritten too. A failure is
        /// logged, not thrown, and the in-memory change stays even when saving fails.
        /// </summary>
        public void UpdateComments(ApplicationInfo application, IEnumerable<string> comments)
        {
            try
            {
                string key = GetCommentKey(application, true);
                string combinedComments = comments.Aggregate(string.Empty, (sum, next) => sum + next + Seprator);
                UserDefinedFrequentComments[key] = combinedComments;

                string userFilePath = GetUserDefineFilePath();
                List<LocaleItem> comments2Save = UserDefinedFrequentComments.Select(pair => new LocaleItem { Key = pair.Key, Value = pair.Value }).ToList();
                SerializeHelper.XmlSerialize(comments2Save, userFilePath, CurrentVersion);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(
                    "Failed to save frequent comment list, category:{0}, application:{1}, error:{2}.",
                    application.CategoryName,
                    application.Id,
                    ex);
            }
        }

        /// <summary>
        /// Looks up, in order, the user-specific key, the standard key (only when it differs), and
        /// a translation of the standard key; a translation equal to the key itself counts as not
        /// found. A miss or any failure yields an empty sequence.
        /// </summary>
        public IEnumerable<string> GetComments(ApplicationInfo application)
        {
            try
            {
                string value;
                string key = GetCommentKey(application, true), standardKey = GetCommentKey(application, false);

                bool found = UserDefinedFrequentComments.TryGetValue(key, out value);
                if (!found && standardKey != key)
                {
                    found = UserDefinedFrequentComments.TryGetValue(standardKey, out value);
                }

                if (!found)
                {
                    value = TranslateHelper.Translate(standardKey, true, false);
                    found = standardKey != value;
                }

                if (found)
                {
                    // RemoveEmptyEntries drops the empty piece after the trailing marker, e.g.
                    // "Hi*Note*" gives Hi and Note.
                    return value.Split(new[] { Seprator }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(
                    "Failed to get frequent comment list, category:{0}, application:{1}, error:{2}.",
                    application.CategoryName,
                    application.Id,
                    ex);
            }

            return Enumerable.Empty<string>();
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Reloads only when the language setting is non-empty, and raises CommentsUpdated after
        /// the reload.
        /// </summary>
        private void OnSystemSettingLanguageChanged(object sender, EventArgs e)
        {
            ISystemSettingManager systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            string language = systemSettingManager.Parameters["Language"].GetAsString();

            if (!string.IsNullOrEmpty(language))
            {
                LoadUserDefinedFrequentComments();

                EventHandler handler = CommentsUpdated;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        [DllImport("user32.dll", EntryPoint = "SetCursorPos")]
        internal static extern int SetCursorPos(int x, int y);

        /// <summary>
        /// SetCursorPos takes whole screen coordinates, so the point is truncated, e.g. (12.7, 5.2)
        /// becomes (12, 5), while CursorMoved still carries the unrounded point.
        /// </summary>
        public void MoveCursor(Point position)
        {
            SetCursorPos((int)position.X, (int)position.Y);
            OnCursorMoved(new CursorMovedEventArgs(position));
        }

        /// <summary>
        /// The file sits in the user's Comments folder and is named after the language with no
        /// extension, falling back to English when the setting is missing or empty, so each
        /// language has its own lists.
        /// </summary>
        private static string GetUserDefineFilePath()
        {
            ISystemSettingManager manager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            string commentRootPath = manager.ParseUserFolderPath("Comments");
            string strLanguage = "English";
            var languageParameter = manager.Parameters.TryGetItem("Language") as StringParameter;
            if (languageParameter != null && !string.IsNullOrEmpty(languageParameter.Value))
            {
                strLanguage = languageParameter.Value;
            }

            string userFile = Path.Combine(commentRootPath, strLanguage);
            return userFile;
        }

        /// <summary>
        /// Builds Comments_{category}_{id}; with an OriginalId the user-sensitive form appends
        /// :OriginalId and the standard form uses OriginalId in place of Id. Category Cat, Id App
        /// and OriginalId Orig give Comments_Cat_App:Orig and Comments_Cat_Orig; without OriginalId
        /// both forms are Comments_Cat_App.
        /// </summary>
        private string GetCommentKey(ApplicationInfo application, bool userdefineSensitive)
        {
            string key = application.CategoryName;
            string commentApplicationKey = string.Format("Comments_{0}_{1}", key, application.Id);
            if (!string.IsNullOrEmpty(application.OriginalId))
            {
                if (userdefineSensitive)
                {
                    commentApplicationKey = string.Format("Comments_{0}_{1}:{2}", application.CategoryName, application.Id, application.OriginalId);
                }
                else
                {
                    commentApplicationKey = string.Format("Comments_{0}_{1}", application.CategoryName, application.OriginalId);
                }
            }

            return commentApplicationKey;
        }

        /// <summary>
        /// Clears the lists first, so a missing file, a failed or empty read, or a version other
        /// than CurrentVersion leaves none; a key appearing twice keeps its last value. Parse
        /// errors are logged with the exception message only.
        /// </summary>
        private static void LoadUserDefinedFrequentComments()
        {
            UserDefinedFrequentComments.Clear();
            string userFilePath = GetUserDefineFilePath();
            if (File.Exists(userFilePath))
            {
                try
                {
                    List<LocaleItem> results;
                    Version version;
                    if (SerializeHelper.XmlDeserialize(userFilePath, out results, out version))
                    {
                        if (results != null && results.Count > 0 && version == CurrentVersion)
                        {
                            foreach (LocaleItem item in results)
                            {
                                UserDefinedFrequentComments[item.Key] = item.Value;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLineError("Failed to parse user defined frequent comment list file: {0}, exception:{1}", userFilePath, e.Message);
                }
            }
        }

        #endregion
    }
}
