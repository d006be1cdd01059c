/*
 * Copies, moves, deletes and enumerates the files that make up a stored clip image, and writes its
 * preview plus auxiliary data such as serialized adorners. Auxiliary files come from a table of
 * serializer actions keyed by file suffix, so GetAllImageFiles, StorePreviewAndAuxiliariesToFiles
 * and the copy path all see the same extra files. Copy outcomes are gathered in a per-thread
 * validation object: callers open a transaction, run one or more CopyFiles calls, and disposing
 * the outermost transaction throws FileOperationValidateException if errors were recorded. When a
 * replay controller reports that an image is still being stored, the copy is handed off as a
 * deferred task instead of being run at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Media.Imaging;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.ClipboardModule.Models;

namespace Alsaren.Modules.ClipboardModule
{
    /// <summary>
    /// Raised by the validation state; carries the missing source paths and the copy exceptions
    /// gathered during a transaction.
    /// </summary>
    public class FileOperationValidateException : Exception
    {
        public IReadableList<string> MissingSourceFilePaths { get; private set; }

        public IReadableList<Exception> Exceptions { get; private set; }

        public FileOperationValidateException(string message, IEnumerable<string> missingFiles, IEnumerable<Exception> exceptions)
            : base(message)
        {
            MissingSourceFilePaths = new NotificationList<string>(missingFiles, null);
            Exceptions = new NotificationList<Exception>(exceptions, null);
        }

        /// <summary>
        /// Produces the message followed by lists numbered from 1, first of exception messages and
        /// then of missing paths; an empty list is left out entirely.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.AppendLine(Message + " Details:");
            if (Exceptions.Count > 0)
            {
                builder.AppendLine("Some unknow errors occur:");
                for (int i = 0; i < Exceptions.Count; i++)
                {
                    builder.AppendLine(string.Format("{0}. {1}", i + 1, Exceptions[i].Message));
                }
            }
            if (MissingSourceFilePaths.Count > 0)
            {
                builder.AppendLine("Some source files are missing:");
                for (int i = 0; i < MissingSourceFilePaths.Count; i++)
                {
                    builder.AppendLine(string.Format("{0}. {1}", i + 1, MissingSourceFilePaths[i]));
                }
            }

            return builder.ToString();
        }
    }

    public class ClipImageFileOperator
    {
        /// <summary>
        /// Tracks nested transactions with a depth counter. StartTransaction returns the object
        /// itself, so a using block over it increments the depth on entry and decrements it on
        /// Dispose. Errors and qualified files are recorded only while the depth is above zero.
        /// </summary>
        private class FileOperationValidation : IDisposable
        {
            /// <summary>
            /// Depth can reach at most 99, because StartTransaction throws when the incremented
            /// counter reaches the length of the limit array.
            /// </summary>
            private const int MaxTransactionLevel = 100;
            private bool _hasError;
            private int _count;

            /// <summary>
            /// Exceptions are grouped by the depth at which they were recorded, so each level's
            /// limit counts only its own list.
            /// </summary>
            private readonly Dictionary<int, List<Exception>> _exceptions;
            private readonly List<string> _missingSourceFilePaths;
            private readonly int[] _exceptionLimitation;

            public NotificationList<string> QualifiedFiles { get; private set; }
            public NotificationList<AutoResetEvent> DelayedCopyEvents { get; private set; }


            public FileOperationValidation()
            {
                QualifiedFiles = new NotificationList<string>(null, 4);
                _exceptions = new Dictionary<int, List<Exception>>();
                _missingSourceFilePaths = new List<string>();
                _exceptionLimitation = new int[MaxTransactionLevel];
                DelayedCopyEvents = new NotificationList<AutoResetEvent>(null, 4);
            }

            /// <summary>
            /// Clears the recorded results and the error flag but leaves the depth counter
            /// unchanged; calling it inside an open transaction only logs an error and still
            /// discards the data.
            /// </summary>
            public void Reset()
            {
                if (_count > 0)
                {
                    Logger.WriteLineError("FileOperationValidation resets before transaction is done, validation info is missing.");
                }
                _hasError = false;
                DelayedCopyEvents.Clear();
                QualifiedFiles.Clear();
                _exceptions.Clear();
                _missingSourceFilePaths.Clear();
            }

            /// <summary>
            /// Only the outermost level clears the qualified-file and delayed-event lists, so
            /// nested levels add to what the outer level has collected. Each level stores its own
            /// exception limit.
            /// </summary>
            public IDisposable StartTransaction(int allowedMaxExceptionCount)
            {
                _count++;
                if (_count == 1)
                {
                    DelayedCopyEvents.Clear();
                    QualifiedFiles.Clear();
                }
                if (_count >= _exceptionLimitation.Length)
                {
                    throw new InvalidOperationException("Too many transaction level.");
                }
                _exceptionLimitation[_count] = allowedMaxExceptionCount;
                return this;
            }

            /// <summary>
            /// Outside a transaction the path is dropped.
            /// </summary>
            public void AddQualifiedFile(string filePath)
            {
                if (_count > 0)
                {
                    QualifiedFiles.Add(filePath);
                }
            }

            /// <summary>
            /// With the default limit of 1, the first exception at a level throws immediately; with
            /// a limit of 3, the third one does. Outside a transaction nothing is recorded.
            /// </summary>
            public void AddException(Exception exception)
            {
                if (_count > 0)
                {
                    _hasError = true;
                    List<Exception> list;
                    if (!_exceptions.TryGetValue(_count, out list))
                    {
                        list = new List<Exception>();
                        _exceptions.Add(_count, list);
                    }
                    list.Add(exception);
                    if (list.Count >= _exceptionLimitation[_count])
                    {
                        ThrowException();
                    }
                }
            }

            public void AddMissingSourceFile(string path)
            {
                if (_count > 0)
                {
                    _hasError = true;
                    _missingSourceFilePaths.Add(path);
                }
            }

            /// <summary>
            /// _exceptions.Count is the number of levels that recorded exceptions, so any recorded
            /// exception selects a copy-failure message. Recorded state is cleared before throwing,
            /// so a later outermost Dispose does not report the same errors again.
            /// </summary>
            private void ThrowException()
            {
                string message;
                if (_exceptions.Count > 0 && _missingSourceFilePaths.Count > 0)
                {
                    message = "BothSourceFileMissingAndCopyImageFileFailed";
                }
                else if (_exceptions.Count > 0)
                {
                    message = "CopyImageFileFailed";
                }
                else
                {
                    message = "SourceFileMissing";
                }
                var exception = new FileOperationValidateException(message, _missingSourceFilePaths, _exceptions.SelectMany(x => x.Value));
                _exceptions.Clear();
                _missingSourceFilePaths.Clear();
                _hasError = false;
                throw exception;
            }
            /// <summary>
            /// Only the outermost Dispose reports errors; inner levels just decrement. A missing
            /// thumbnail on its own reaches the caller only this way, because it never counts
            /// toward a per-level limit.
            /// </summary>
            public void Dispose()
            {
                _count--;
                if (_count == 0)
                {
                    if (_hasError)
                    {
                        ThrowException();
                    }
                }
            }
        }

        /// <summary>
        /// Captures the arguments of a copy that has to wait until the source image finishes
        /// storing; AppendCopy and CopyFiles are passed to the replay controller as callbacks.
        /// </summary>
        private class CopyFileTask
        {
            private readonly ClipImageFileOperator _fileOperator;
            private readonly string _sourceRepository;
            private readonly ClipImageSource _target;
            private readonly string _targetRepository;
            private readonly bool _copyFile;

            private AutoResetEvent _actionDone;

            public CopyFileTask(ClipImageFileOperator fileOperator, string sourceRepository, ClipImageSource target, string targetRepository, bool copyFile)
            {
                _fileOperator = fileOperator;
                _sourceRepository = sourceRepository;
                _target = target;
                _targetRepository = targetRepository;
                _copyFile = copyFile;
            }

            /// <summary>
            /// The event is added to the DelayedCopyEvents of the thread running this call, because
            /// the validation state is thread-static, which lets that thread wait for the deferred
            /// copy.
            /// </summary>
            public void AppendCopy()
            {
                _actionDone = new AutoResetEvent(false);
                Validation.DelayedCopyEvents.Add(_actionDone);
            }

            /// <summary>
            /// The image argument becomes the copy source. The event is set in finally, so a waiter
            /// is released even if the copy throws; if AppendCopy never ran, there is no event to
            /// set.
            /// </summary>
            public void CopyFiles(ClipImageSource image)
            {
                try
                {
                    _fileOperator.CopyFiles(image, _sourceRepository, _target, _targetRepository, _copyFile);
                }
                finally
                {
                    if (_actionDone != null)
                    {
                        _actionDone.Set();
                    }
                }
            }
        }

        /// <summary>
        /// Suffix appended to the image file pattern to form the adorner file path; LoadAdorners
        /// uses it as well.
        /// </summary>
        private const string AdornerFileIdentity = ".adorner.xml";
        /// <summary>
        /// Each thread gets its own validation state, created lazily by the Validation property, so
        /// transactions on different threads share no depth, limits or results.
        /// </summary>
        [ThreadStatic]
        private static FileOperationValidation _validation;
        private readonly List<Func<IAdorner, bool?>> _adornerSerializationFilters;
        /// <summary>
        /// Maps a file suffix to an action that writes that auxiliary file, given its full path.
        /// The keys also decide which extra files are copied, deleted and listed.
        /// </summary>
        private readonly Dictionary<string, Action<string>> _seiralizers;
        private static FileOperationValidation Validation
        {
            get { return _validation ?? (_validation = new FileOperationValidation()); }
        }

        /// <summary>
        /// Targets written successfully during the current thread's transaction, cleared when an
        /// outermost transaction starts.
        /// </summary>
        public IReadableList<string> QualifiedFiles
        {
            get { return Validation.QualifiedFiles; }
        }

        public static IAsyncReplayController ReplayController { get; set; }

        public IReadableList<AutoResetEvent> DelayedCopyEvents
        {
            get
            {
                return Validation.DelayedCopyEvents;
            }
        }

        /// <summary>
        /// Adorner data is registered as an auxiliary serializer in the constructor, so every
        /// operator instance handles the adorner file.
        /// </summary>
        public ClipImageFileOperator()
        {
            _seiralizers = new Dictionary<string, Action<string>>();
            _adornerSerializationFilters = new List<Func<IAdorner, bool?>>();
            RegisterAuxiliaryDataSerializer(AdornerFileIdentity, SaveAdornerData);
        }

        public void RegisterAdornerSerializationFilter(Func<IAdorner, bool?> filter)
        {
            _adornerSerializationFilters.Add(filter);
        }

        /// <summary>
        /// Delegates compare by target and method, so an equal delegate removes the first matching
        /// registration.
        /// </summary>
        public void UnRegisterAdornerSerializationFilter(Func<IAdorner, bool?> filter)
        {
            if (_adornerSerializationFilters.Contains(filter))
                _adornerSerializationFilters.Remove(filter);
        }

        /// <summary>
        /// Registering an existing suffix replaces its action instead of adding a second one.
        /// </summary>
        public void RegisterAuxiliaryDataSerializer(string fileIdentity, Action<string> serializeAction)
        {
            Validator.CheckArgumentStringNotNullOrEmpty(fileIdentity, "fileIdentity");
            Validator.CheckArgumentNotNull(serializeAction, "serializeAction");
            _seiralizers[fileIdentity] = serializeAction;
        }

        /// <summary>
        /// Auxiliary paths here are built with no repository argument, so they follow the
        /// container's default path pattern.
        /// </summary>
        public void StorePreviewAndAuxiliariesToFiles(ClipImageSource clipImageContainer, BitmapSource snapshot, bool saveThumbnail = true)
        {
            clipImageContainer.SavePreviewImages(snapshot, saveThumbnail);
            foreach (var serializer in _seiralizers)
            {
                string path = GetAuxiliaryFilePath(clipImageContainer, serializer.Key);
                serializer.Value(path);
            }
        }

        /// <summary>
        /// Walks every current visual of the scan image. A body pattern is always added, with no
        /// area id; area adorners are added only for areas marked NeedSerialize, and only if they
        /// pass the filters.
        /// </summary>
        private void SaveAdornerData(string filePath)
        {
            var adornerTree = new AdornerSerializer();
            adornerTree.Start();
            var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            foreach (var key in scanImage.CurrentVisuals.Keys)
            {
                IVisual visual = scanImage.CurrentVisuals[key];
                string owner = "Visual_" + key;
                if (visual.BodyPattern != null)
                {
                    adornerTree.Add(owner, null, (IAdorner)visual.BodyPattern);
                }
                foreach (var visualArea in visual.VisualAreas.Where(area => area.NeedSerialize))
                {
                    foreach (var adorner in visualArea.Adorners)
                    {
                        bool serialize = true;
                        // The first filter that returns a non-null value decides; if all filters
                        // return null, or none are registered, the adorner is saved.
                        foreach (var filter in _adornerSerializationFilters)
                        {
                            var result = filter(adorner);
                            if (result != null)
                            {
                                serialize = result.Value;
                                break;
                            }
                        }
                        if (serialize)
                        {
                            adornerTree.Add(owner, visualArea.Id, adorner);
                        }
                    }
                }
            }
            // The file is written only when End reports success; otherwise nothing is saved at
            // this path.
            bool ret = adornerTree.End();
            if (ret)
            {
                adornerTree.Save(filePath);
            }
        }

        /// <summary>
        /// Builds the adorner path from the image file name up to its first dot: img7.snap.png in
        /// folder D gives D/img7.adorner.xml. A name with no dot makes Substring throw, and that is
        /// logged like any other load failure. A load failure or a missing file both yield null.
        /// </summary>
        internal static AdornerTree LoadAdorners(string imageFilePath)
        {
            string path = imageFilePath;
            try
            {
                string filename = Path.GetFileName(imageFilePath);
                string file = filename.Substring(0, filename.IndexOf('.'));
                path = Path.Combine(Path.GetDirectoryName(imageFilePath), file + AdornerFileIdentity);
                if (File.Exists(path))
                {
                    var adornerTree = new AdornerSerializer();
                    adornerTree.Load(path);
                    return adornerTree.AdornerTree;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed load adorners from file:{0},ex:{1}", path, ex);
            }
            return null;
        }


        public static string GetAuxiliaryFilePath(ClipImageSource clipImageContainer, string fileIdentity)
        {
            return GetAuxiliaryFilePath(clipImageContainer, fileIdentity, null);
        }

        /// <summary>
        /// The suffix is appended directly to the image path pattern, so auxiliary files sit next
        /// to the image's other files and share its name stem.
        /// </summary>
        private static string GetAuxiliaryFilePath(ClipImageSource clipImageContainer, string fileIdentity, string imageRepository)
        {
            string filePath = clipImageContainer.GetImageFilePathPattern(imageRepository);
            return filePath + fileIdentity;
        }

        /// <summary>
        /// Deletes every file that GetAllImageFiles names, then removes the folder only if it is
        /// left empty. Any failure is logged and swallowed, so files deleted before the failure
        /// stay deleted.
        /// </summary>
        public void DeleteImageFiles(ClipImageSource clipImageContainer, string imageRepository = null)
        {
            try
            {
                var directory = Path.GetDirectoryName(clipImageContainer.GetImageFilePathPattern(imageRepository));
                if (Directory.Exists(directory))
                {
                    var files = GetAllImageFiles(clipImageContainer, imageRepository);
                    foreach (var file in files)
                    {
                        File.Delete(file);
                    }
                    if (Directory.GetFiles(directory).Length == 0)
                    {
                        Directory.Delete(directory);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed to delete clip image files, details:{0}.", ex);
            }
        }

        public void CopyFiles(ClipImageSource sourceImageContainer, string sourceRepository, ClipImageSource targetImageContainer, string targetRepository, bool copyFile = true)
        {
            try
            {
                // With a replay controller set, the controller is asked whether the source is
                // fully stored; if it is not, the copy is left to the task callbacks and this call
                // returns without copying.
                if (ReplayController != null)
                {
                    var task = new CopyFileTask(this, sourceRepository, targetImageContainer, targetRepository, copyFile);
                    bool isDone = ReplayController.IsStoreComplete(sourceImageContainer, task.AppendCopy, task.CopyFiles);
                    if (!isDone)
                    {
                        Logger.WriteLineInfo("ClipImageFileOperator.CopyFiles, image is still in store, do not copy/move.");
                        return;
                    }
                }

                // Source and target lists both come from GetAllImageFiles in the same order, so
                // index i pairs the same kind of file in both.
                var sourceFiles = GetAllImageFiles(sourceImageContainer, sourceRepository);
                string sourceThumbnailPath = sourceImageContainer.GetThumbnailFilePath(sourceRepository);

                var targetFiles = GetAllImageFiles(targetImageContainer, targetRepository);
                for (int i = 0; i < sourceFiles.Count; i++)
                {
                    string targetFile = targetFiles[i];
                    if (File.Exists(sourceFiles[i]))
                    {
                        // An existing target is left as it is and is not counted as qualified.
                        if (!File.Exists(targetFile))
                        {
                            string targetDirectory = Path.GetDirectoryName(targetFile);
                            if (!Directory.Exists(targetDirectory))
                            {
                                Directory.CreateDirectory(targetDirectory);
                            }

                            if (copyFile)
                            {
                                AlsarenIO.CopyFile(sourceFiles[i], targetFile, 32 * 1024 * 1024);
                            }
                            else
                            {
                                AlsarenIO.MoveFile(sourceFiles[i], targetFile, 32 * 1024 * 1024);
                            }

                            // here need to unset readonly attribute
                            File.SetAttributes(targetFile, FileAttributes.Normal);
                            // The target takes the source's creation time, so both files carry the
                            // same timestamp.
                            File.SetCreationTimeUtc(targetFile, File.GetCreationTimeUtc(sourceFiles[i]));
                            Validation.AddQualifiedFile(targetFile);
                        }
                    }
                    else
                    {
                        Logger.WriteLineWarning("Source file: {0} not found.", sourceFiles[i]);
                        // Only a missing thumbnail is recorded as a validation error; other
                        // missing sources are just logged.
                        if (sourceFiles[i] == sourceThumbnailPath)
                        {
                            Validation.AddMissingSourceFile(sourceThumbnailPath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed to copy clip image files, details:{0}.", ex);
                // Inside a transaction this can throw FileOperationValidateException out of
                // CopyFiles once the level's limit is reached; files already copied in the loop
                // stay in place.
                Validation.AddException(ex);
            }
        }


        /// <summary>
        /// The order is fixed: visual data files, snapshot, thumbnail, then one file per registered
        /// serializer. Paths are listed whether or not the files exist.
        /// </summary>
        public IReadableList<string> GetAllImageFiles(ClipImageSource clipImageContainer, string imageRepository = null)
        {
            var imageType = ImageTypes.GetType(clipImageContainer.ImageType);
            var files = new NotificationList<string>(null, 4);
            foreach (var visualDataFilePath in clipImageContainer.GetAllVisualDataFilePaths(imageType.FileExtension, imageRepository))
            {
                files.Add(visualDataFilePath.Value);
            }
            string imagePath = clipImageContainer.GetSnapshotFilePath(imageRepository);
            files.Add(imagePath);
            imagePath = clipImageContainer.GetThumbnailFilePath(imageRepository);
            files.Add(imagePath);

            foreach (var serializer in _seiralizers)
            {
                imagePath = GetAuxiliaryFilePath(clipImageContainer, serializer.Key, imageRepository);
                files.Add(imagePath);
            }
            return files;
        }

        /// <summary>
        /// Returns the names, without extension, of the '*.small' files at the top level of the
        /// image's folder; for example, clip03.small yields clip03. A missing folder gives an empty
        /// list.
        /// </summary>
        public IReadableList<string> GetAllUsedNamePatterns(ClipImageSource clipImageContainer, string imageRepository)
        {
            var allPatches = new NotificationList<string>(null, 4);
            var directory = Path.GetDirectoryName(clipImageContainer.GetImageFilePathPattern(imageRepository));
            if (Directory.Exists(directory))
            {
                foreach (string file in Directory.GetFiles(directory, "*.small", SearchOption.TopDirectoryOnly))
                {
                    allPatches.Add(Path.GetFileNameWithoutExtension(file));
                }
            }
            return allPatches;
        }

        /// <summary>
        /// Use the result in a using block. Each level throws as soon as its own exception count
        /// reaches the limit, and disposing the outermost level throws if any error is still
        /// recorded.
        /// </summary>
        public IDisposable StartTransaction(int allowedMaxExceptionCount = 1)
        {
            return Validation.StartTransaction(allowedMaxExceptionCount);
        }

        public void ResetValidation()
        {
            Validation.Reset();
        }


    }
}
