/*
 * Manages annotation comments for the display. It keeps a static map of user-defined frequent
 * comments and saves it as a versioned XML file for each language. It removes Annotation adorners
 * from the scan image's visual areas when the sequence manager clears entries or deletes its last
 * entry, or when ClearComments is called. PostInitialize must run first, because it loads the
 * stored comments and fetches the sequence manager that Rotate, ClearComments and the handlers
 * use. It also tracks whether the comment window is open and moves the system cursor through
 * user32's SetCursorPos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Models;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ProbeAndApplications;
// using Alsaren.Models.Base.UserInterface; // no version holds this namespace; nothing used from it
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.CommentModule;
using Alsaren.Modules.SequenceModule;
using Alsaren.Services.SystemServices;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Services
{
    public class LorvizoCommentManager : ICommentManager, IPostInitialize
    {

        #region fields

        /// <summary>
        /// Joins the comments of one stored value: UpdateComments appends it after every comment,
        /// so ["A","B"] becomes "A*B*". GetComments splits on it and drops empty entries, so a
        /// comment that contains this character comes back as two comments.
        /// </summary>
        private const string Seprator = "*";

        /// <summary>
        /// Written as the leading XML comment of the saved file; stored entries are loaded only
        /// when the file's version equals this one.
        /// </summary>
        private static readonly Version CurrentVersion = new Version(1, 0);

        /// <summary>
        /// Static, so every instance shares one map from comment key (see GetCommentKey) to the
        /// joined comment text, and UpdateComments writes the whole map back to disk.
        /// </summary>
        private static readonly Dictionary<string, string> UserDefinedFrequentComments = new Dictionary<string, string>();

        #endregion

        #region properties and events

        public event EventHandler CommentsUpdated;

        public event EventHandler CommentWindowOpenedChanged;

        public event EventHandler CurrntCommentFinished;

        public event EventHandler<CursorMovedEventArgs> CursorMoved;

        public event EventHandler CommentRemoved;

        public bool IsCommentWindowOpened { get; protected set; }

        public bool IsCursorShow { get; set; }

        public IconAnnotation ItemInRotation { get; set; }

        private ISequenceManager _sequenceManager;

        #endregion

        protected virtual void OnCurrntCommentFinished()
        {
            var handler = this.CurrntCommentFinished;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnCommentWindowOpenedChanged()
        {
            var handler = this.CommentWindowOpenedChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #region interface IPostInitialize methods

        /// <summary>
        /// The comments are loaded before CommentsUpdated is raised, so handlers read a filled map.
        /// An exception from loading, such as an unsupported file version, leaves this method
        /// before the sequence manager is fetched and its handlers are attached.
        /// </summary>
        void IPostInitialize.PostInitialize()
        {
            LoadUserDefinedFrequentComments();
            if (this.CommentsUpdated != null)
            {
                this.CommentsUpdated(this, EventArgs.Empty);
            }
            _sequenceManager = ServiceManager.Instance.GetService<ISequenceManager>();
            _sequenceManager.DeleteLastEntryRequest += SequenceManagerOnDeleteLastEntryRequest;
            _sequenceManager.ClearEntries += SequenceManagerOnClearEntries;
        }

        /// <summary>
        /// Adds value to the orientation, but a value of 0 resets it to 0 instead of leaving it
        /// unchanged: orientation 90 with value 45 gives 135, and with value 0 gives 0. Only items
        /// that are not replayed go to EditEntry. Returns false only when nothing is in rotation.
        /// </summary>
        public bool Rotate(int value)
        {
            if (ItemInRotation != null)
            {
                var orientation = ItemInRotation.Orientation + value;
                ItemInRotation.Orientation = (value == 0) ? 0 : orientation;
                if (!ItemInRotation.IsReplayed)
                {
                    _sequenceManager.EditEntry(ItemInRotation);
                }
                return true;
            }
            return false;
        }

        private void SequenceManagerOnClearEntries(object sender, EventArgs e)
        {
            // A copy of the sequence's annotations; each one found on screen is crossed off, so
            // the scan can stop once the list is empty.
            var annotations = _sequenceManager.Entries.OfType<Annotation>().ToList();
            if (annotations.Count == 0) return;
            foreach (var visualArea in ServiceManager.Instance.GetService<IProbeManager>().ScanImage.CurrentVisuals.Values.SelectMany(x=>x.VisualAreas))
            {
                // Walks backward so that RemoveAt does not shift adorners still to be visited.
                for (var index = visualArea.Adorners.Count - 1; index >= 0; index--)
                {
                    var annotation = visualArea.Adorners[index] as Annotation;
                    if (annotation != null)
                    {
                        var annotationIndex = annotations.FindIndex(x => x == annotation);
                        if (annotationIndex != -1)
                        {
                            visualArea.Adorners.RemoveAt(index);
                            annotations.RemoveAt(annotationIndex);
                            if (annotations.Count == 0)
                            {
                                // Raised only after every listed annotation has been found and
                                // removed; if some sit on no visual area, the loops end without
                                // raising it.
                                OnCommentRemoved(null, null);
                                return;
                            }
                        }
                    }
                }
            }
        }

        private void SequenceManagerOnDeleteLastEntryRequest(object sender, CancelNotifyEventArgs<IAdornerEntry> e)
        {
            // An entry that is not an Annotation skips the removal, but CommentRemoved is still
            // raised below.
            var annotation = e.Instance as Annotation;
            if (annotation != null)
            {
                foreach (var visual in ServiceManager.Instance.GetService<IProbeManager>().ScanImage.CurrentVisuals.Values)
                {
                    foreach (var visualArea in visual.VisualAreas)
                    {
                        // The break leaves only this visual's area loop, so the remaining visuals
                        // are still searched.
                        if (visualArea.Adorners.Remove(annotation))
                        {
                            break;
                        }
                    }
                }
            }
            OnCommentRemoved(null, null);
        }

        #endregion

        protected virtual void OnCursorMoved(CursorMovedEventArgs e)
        {
            var handler = this.CursorMoved;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #region public methods

        /// <summary>
        /// Removes every Annotation from visible areas only and deletes each one from the sequence
        /// manager; hidden areas keep theirs. CommentRemoved is raised even when nothing was
        /// removed.
        /// </summary>
        public void ClearComments()
        {
            foreach (var visual in ServiceManager.Instance.GetService<IProbeManager>().ScanImage.CurrentVisuals.Values)
            {
                foreach (var visualArea in visual.VisualAreas.Where(x => x.IsVisible))
                {
                    for (var index = visualArea.Adorners.Count - 1; index >= 0; index--)
                    {
                        var annotation = visualArea.Adorners[index] as Annotation;
                        if (annotation != null)
                        {
                            visualArea.Adorners.RemoveAt(index);
                            _sequenceManager.RemoveEntry(annotation);
                        }
                    }
                }
            }
            OnCommentRemoved(null, null);
        }

        private void OnCommentRemoved(object sender, EventArgs e)
        {
            var handler = CommentRemoved;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// The state is set before the event is raised, so handlers of CommentWindowOpenedChanged
        /// read the new value; EndComment mirrors this.
        /// </summary>
        public void DoComment()
        {
            ItemInRotation = null;
            IsCommentWindowOpened = true;
            OnCommentWindowOpenedChanged();
        }

        public void EndComment()
        {
            ItemInRotation = null;
            IsCommentWindowOpened = false;
            OnCommentWindowOpenedChanged();
        }

        public void FinishCurrentComment()
        {
            OnCurrntCommentFinished();
        }

        /// <summary>
        /// Stores the list under the user-defined key, so ["Left","Right"] becomes "Left*Right*",
        /// then rewrites the current language's file from the whole map. Errors are logged and
        /// swallowed, so the map can hold the new value even when the write failed.
        /// </summary>
        public void UpdateComments(ApplicationInfo application, IEnumerable<string> comments)
        {
            try
            {
                var key = GetCommentKey(application, true);
                var final = comments.Aggregate(string.Empty, (sum, next) => sum + next + Seprator);
                UserDefinedFrequentComments[key] = final;
                var path = GetUserDefineFilePath();
                SaveComments(UserDefinedFrequentComments.Select(pair => new LocaleItem { Key = pair.Key, Value = pair.Value }).ToList(), path, CurrentVersion);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed to save frequent comment list, category:{0}, application:{1}, error:{2}.",
                    application.CategoryName, application.Id, ex);
            }
        }

        /// <summary>
        /// Tries three sources in turn: the user-defined key, then the plain key if it differs,
        /// then TranslateHelper for the plain key. For category X, Id 5 and OriginalId 3, these are
        /// Comments_X_5:3, then Comments_X_3, then its translation. A translation equal to the key
        /// counts as not found, and that gives an empty sequence, as do errors.
        /// </summary>
        public IEnumerable<string> GetComments(ApplicationInfo application)
        {
            try
            {
                string value;
                var preferedKey = GetCommentKey(application, true);
                var key = GetCommentKey(application, false);
                var localeChanged = UserDefinedFrequentComments.TryGetValue(preferedKey, out value);
                if (!localeChanged && key != preferedKey)
                {
                    localeChanged = UserDefinedFrequentComments.TryGetValue(key, out value);
                }
                if (!localeChanged)
                {
                    value = TranslateHelper.Translate(key);
                    localeChanged = key != value;
                }

                if (localeChanged)
                {
                    return value.Split(new[] { Seprator }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed to get frequent comment list, category:{0}, application:{1}, error:{2}.",
                    application.CategoryName, application.Id, ex);
            }
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// The coordinates are truncated to integers for the OS call, so (10.7, 3.2) becomes (10,
        /// 3), but CursorMoved carries the unrounded point.
        /// </summary>
        public void MoveCursor(Point position)
        {
            SetCursorPos((int)position.X, (int)position.Y);
            OnCursorMoved(new CursorMovedEventArgs(position));
        }

        #endregion

        [DllImport("user32.dll")]
        internal static extern int SetCursorPos(int x, int y);

        /// <summary>
        /// Serializes the runtime type into a UTF-16 file, overwriting it. The optional version is
        /// written first as an XML comment such as "Version:1.0", which LoadComments reads back.
        /// Errors are logged and rethrown.
        /// </summary>
        private static void SaveComments(object data, string filePath, Version version = null)
        {
            var serializer = new XmlSerializer(data.GetType());
            using (var writer = new XmlTextWriter(filePath, Encoding.Unicode))
            {
                try
                {
                    writer.Formatting = Formatting.Indented;
                    if (version != null)
                    {
                        writer.WriteComment(string.Format("Version:{0}", version));
                    }
                    serializer.Serialize(writer, data);
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Failed to serialize object {0}", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns null when the file is missing. If the first node is a comment starting with
        /// "Version:", the rest is parsed into the version, which stays null when absent or
        /// unparsable. Deserialization continues from that reader position. Errors are logged and
        /// rethrown.
        /// </summary>
        private static Tuple<TObjectType, Version> LoadComments<TObjectType>(string filePath) where TObjectType : class
        {
            if (!System.IO.File.Exists(filePath))
            {
                return null;
            }
            TObjectType result;
            Version version = null;
            try
            {
                using (var reader = new XmlTextReader(filePath))
                {
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Comment && reader.Value.StartsWith("Version:", StringComparison.Ordinal))
                    {
                        Version.TryParse(reader.Value.Substring("Version:".Length), out version);
                    }
                    var serializer = new XmlSerializer(typeof(TObjectType));
                    result = (TObjectType)serializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed to deserialize object {0}", ex);
                throw;
            }
            return new Tuple<TObjectType, Version>(result, version);
        }

        /// <summary>
        /// Creates the Comments folder if needed and names the file after the Language setting, so
        /// a language value L gives ...\Comments\L.xml and each language keeps its own list.
        /// </summary>
        private static string GetUserDefineFilePath()
        {
            var commentRootPath = ServiceManager.Instance.GetService<ISystemSettingManager>().ParseUserFolderPath("Comments");
            if (!System.IO.Directory.Exists(commentRootPath))
            {
                System.IO.Directory.CreateDirectory(commentRootPath);
            }
            var locale = AppManager.Instance.GetManager<ISystemManager>().GetValue<string>("Language");
            return System.IO.Path.Combine(commentRootPath, locale) + ".xml";
        }

        /// <summary>
        /// Without OriginalId both keys are "Comments_{category}_{Id}". With it, the user-defined
        /// key appends ":OriginalId" to the Id, while the other key replaces the Id with the
        /// OriginalId.
        /// </summary>
        private string GetCommentKey(ApplicationInfo application, bool userdefineSensitive)
        {
            var categoryName = application.CategoryName;
            var key = string.Format("Comments_{0}_{1}", categoryName, application.Id);
            if (!string.IsNullOrEmpty(application.OriginalId))
            {
                if (userdefineSensitive)
                {
                    key = string.Format("Comments_{0}_{1}:{2}", application.CategoryName, application.Id, application.OriginalId);
                }
                else
                {
                    key = string.Format("Comments_{0}_{1}", application.CategoryName, application.OriginalId);
                }
            }
           return key;

        }

        /// <summary>
        /// Load the custom frequent comment list defined by user.
        /// </summary>
        private static void LoadUserDefinedFrequentComments()
        {
            // The map is emptied first, so a missing or unreadable file leaves no earlier entries.
            // A file stamped with CurrentVersion fills the map. A file with no version comment is
            // rewritten from the map, which is empty here, so its entries are not kept. Any other
            // version throws InvalidOperationException to the caller.
            UserDefinedFrequentComments.Clear();
            var path = GetUserDefineFilePath();
            if (System.IO.File.Exists(path))
            {
                Tuple<List<LocaleItem>, Version> locales = null;
                try
                {
                    // Parse errors are logged here and leave locales null, so that file is
                    // ignored.
                    locales = LoadComments<List<LocaleItem>>(path);
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Failed to parse user defined frequent comment list file: {0}, exception:{1}", path, ex);
                }
                if (locales != null)
                {
                    if (locales.Item2 == CurrentVersion)
                    {
                        foreach (var locale in locales.Item1)
                        {
                            UserDefinedFrequentComments[locale.Key] = locale.Value;
                        }
                    }
                    else if (locales.Item2 == null)
                    {
                        SaveComments(UserDefinedFrequentComments.Select(pair => new LocaleItem { Key = pair.Key, Value = pair.Value }).ToList(), path, CurrentVersion);
                    }
                    else
                    {
                        throw new InvalidOperationException("Not supported comment file version.");
                    }
                }
            }
        }
    }
}
