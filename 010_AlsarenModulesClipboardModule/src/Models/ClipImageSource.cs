/*
 * Base model for one captured clip image. It holds the image's id, type, layout format, size, time
 * stamp and replay and storage state, and raises an event for each of four state properties. It
 * also derives every file path the image uses: all paths start from
 * <repository>/ImageBuffer/<ImageId>, with .png added for the snapshot, .small for the thumbnail
 * and .<area><extension> for visual data. SavePreviewImages writes the snapshot and thumbnail
 * files, and StorePrimaryImageData has the scan image's visuals store their data under the same
 * paths. Subclasses supply only the scan info and the instance number.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using System.Globalization;
using System.Collections.Generic;
using System.Diagnostics;
using Alsaren.Models.Base.ImageStorage;
using System.Linq;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;
using System.IO;


namespace Alsaren.Modules.ClipboardModule.Models
{
    /// <summary>
    /// The class never sets State itself, so a new instance starts at Processing, the first member.
    /// </summary>
    public enum ClipImageState
    {
        Processing,
        Success,
        Fail,
        Uploaded,
    }

    /// <summary>
    /// ClipImageSource implements ScanInfo and InstanceNumber explicitly, so callers reach those
    /// two members only through this interface.
    /// </summary>
    public interface IClipImageSource
    {
        IScanInfo ScanInfo
        {
            get;
        }

        int InstanceNumber
        {
            get;
        }

        string ImageId
        {
            get;
        }

        bool IsCine
        {
            get;
        }
    }

    /// <summary>
    /// Optional in-memory bitmaps; the bitmap converter uses them in place of reading the thumbnail
    /// or snapshot file when they are set.
    /// </summary>
    public interface IInstantPreview
    {
        BitmapSource ThumbnailCache
        {
            get;
            set;
        }

        BitmapSource PreviewCache
        {
            get;
            set;
        }
    }

    public interface IScanInfo
    {
        string ScanId
        {
            get;
        }

        string ProbeName
        {
            get;
        }

        ApplicationInfo ApplicationInfo
        {
            get;
        }

        IExamInfo Exam
        {
            get;
        }

        int ScanNumber
        {
            get;
        }
    }

    public abstract class ClipImageSource : IClipImageSource
    {
        #region Fields, Propties, Events
        // File extensions
        internal const string ThumbnailFileExtension = ".small";

        /// <summary>
        /// Built once in the constructor from the ImageRepository setting and the ImageId of that
        /// moment. Assigning ImageId later does not change it, though paths built with an explicit
        /// repository use the new id.
        /// </summary>
        private readonly string _defaultImagePathPattern;
        private bool _stored;
        private bool _canReplay;
        private string _stateDescription;
        private ClipImageState _state;
        /// <summary>
        /// Subfolder under any repository that holds all of an image's files.
        /// </summary>
        private const string ImageBufferFolderName = "ImageBuffer";

        /// <summary>
        /// 画像を取得した時点で関連付けられたイメージングの情報。
        /// </summary>
        protected abstract IScanInfo ScanInfo
        {
            get;
        }

        /// <summary>
        /// このクリップ画像が、　discrete のリプレイ時刻から見て何番目のイメージング画像か
        /// </summary>
        protected abstract int InstanceNumber
        {
            get;
        }

        /// <summary>
        /// Stored プロパティの値が基盤データと異なった時に発生する。
        /// </summary>
        public event EventHandler StoredChanged;
        /// <summary>
        /// CanReplay　プロパティの値が基盤データと異なった時に発生する。
        /// </summary>
        public event EventHandler CanReplayChanged;
        /// <summary>
        /// State プロパティが変化した時に発生する。
        /// </summary>
        public event EventHandler StateChanged;
        /// <summary>
        /// StateDescription プロパティが変化した時に発生する。
        /// </summary>
        public event EventHandler StateDescriptionChanged;

        /// <summary>
        /// ワークステーションのローカルマシンにイメーングの基盤ファイルが保管されているかを取得、設定する。
        /// 
        /// Stored 代入  >>  StoredChanged 発生　有り。
        /// </summary>
        public bool Stored
        {
            get
            {
                return _stored;
            }
            set
            {
                // Raises StoredChanged on every assignment, even when the value is the same.
                _stored = value;
                this.OnStoredChanged();
            }
        }

        /// <summary>
        /// この画像が、cineStart, cineFreeze, EndExam　となっても
        ///  AcqBw の　End を迎えること無く、Replay として使われ続けるかを取得、設定する。
        ///  つまり、他の画像と一緒に discrete timeline に乗るか、
        ///  あるいは、最後の画像として (AcqBw の　end) スタックするかを示す。
        ///  
        /// CanReplay 代入  >>  CanReplayChanged 発生　有り。
        /// </summary>
        public bool CanReplay
        {
            get
            {
                return _canReplay;
            }
            set
            {
                // Unlike Stored, this raises its event only when the value really changes.
                if (_canReplay != value)
                {
                    _canReplay = value;
                    this.OnCanReplayChanged();
                }
            }
        }

        /// <summary>
        /// この画像が、どの動作状態かを取得、設定する。
        /// 
        /// State 代入  >>  StateChanged 発生　有り。
        /// </summary>
        public ClipImageState State
        {
            get
            {
                return _state;
            }
            set
            {
                if (_state != value)
                {
                    _state = value;
                    this.OnStateChanged();
                }
            }
        }

        /// <summary>
        /// この画像について、UIに通知したい、状態を文字表現で取得、設定する。
        /// 
        /// StateDescription 代入  >>  StateDescriptionChanged　発生　有り。
        /// </summary>
        public string StateDescription
        {
            get
            {
                return _stateDescription;
            }
            set
            {
                // Like Stored, this raises its event on every assignment, including a repeat of
                // the same text.
                _stateDescription = value;
                this.OnStateDescriptionChanged();
            }
        }

        /// <summary>
        /// この画像の拡大率を取得、設定する。
        /// この値によって、表示する Thumbnail, Preview, Snapshot を切り替える。
        /// </summary>
        public int ActiveArea
        {
            get;
            set;
        }

        /// <summary>
        /// この画像の固有 id
        /// </summary>
        public string ImageId
        {
            get;
            set;
        }

        /// <summary>
        /// この画像のファイルフォーマットを取得、設定する。
        /// </summary>
        public string ImageType
        {
            get;
            set;
        }

        /// <summary>
        /// cine画像であるかを取得する設定する。
        /// </summary>
        public bool IsCine
        {
            get;
            set;
        }

        /// <summary>
        ///　Multi graphic の形式を取得、設定する。
        /// </summary>
        public int MultiDisplayFormat
        {
            get;
            set;
        }

        /// <summary>
        /// 画像ファイルの容量（バイト）を取得、設定する。
        /// </summary>
        public long ImageSize
        {
            get;
            set;
        }

        /// <summary>
        /// この画像が最後に更新された UTC 時刻を取得、設定する。
        /// </summary>
        public DateTime TimeStamp
        {
            get;
            set;
        }
        #endregion

        IScanInfo IClipImageSource.ScanInfo
        {
            get
            {
                return this.ScanInfo;
            }
        }

        int IClipImageSource.InstanceNumber
        {
            get
            {
                return this.InstanceNumber;
            }
        }

        /// <summary>
        /// サムネイル画像の幅(pixel)
        /// </summary>
        public static readonly int ThumbnailWidth;
        /// <summary>
        /// プレビュー画像の幅(pixel)
        /// </summary>
        public static readonly int PreviewWidth;
        /// <summary>
        /// クラスの静的初期化。<see cref="ClipImageSource.ThumbnailWidth"/>, <see cref="ClipImageSource.PreviewWidth"/> を 設定。
        /// </summary>
        static ClipImageSource()
        {
            try
            {
                // The setting holds the thumbnail and preview widths separated by ';'. For
                // example, "200;500" gives ThumbnailWidth 200 and PreviewWidth 500.
                var szStr = ResourceManager.GetValue<string>("Image", "ClipImageThumbnailSize", "232;610");
                var splitted = szStr.Split(';');
                ThumbnailWidth = int.Parse(splitted[0], NumberStyles.Integer);
                PreviewWidth = int.Parse(splitted[1], NumberStyles.Integer);
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing second part or a non-number, resets both widths
                // to 232 and 610, even when the first width had already been parsed.
                Logger.WriteLineError("Image.ClipImageThumbnailSize setting error:{0}.", ex);
                ThumbnailWidth = 232;
                PreviewWidth = 610;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        protected ClipImageSource()
        {
            // CanReplay moves from false to true here, so CanReplayChanged fires, and Stored fires
            // StoredChanged on every assignment. Both On methods are virtual, so a subclass
            // override runs before the subclass constructor body.
            this.CanReplay = true;
            this.Stored = true;
            this.StateDescription = string.Empty;
            // Each new instance gets a fresh Guid id, which names all of its files.
            this.ImageId = Guid.NewGuid().ToString();
            this.TimeStamp = DateTime.UtcNow;
            var imageRepository = ResourceManager.AppSettings("PathManager", "ImageRepository", string.Empty);
            _defaultImagePathPattern = Path.Combine(imageRepository, ImageBufferFolderName, this.ImageId);
        }

        /// <summary>
        /// 当前图像源发生尺寸变化后，执行的操作
        /// </summary>
        public virtual void ImageSizeChanged()
        {

        }

        /// <summary>
        /// <see cref="ClipImageSource.State"/> プロパティが変化した時に発生する。
        /// </summary>
        public void OnStateChanged()
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            EventHandler handler = this.StateChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// <see cref="ClipImageSource.StateDescription"/>  プロパティが変化した時に発生する。
        /// </summary>
        public void OnStateDescriptionChanged()
        {
            EventHandler handler = this.StateDescriptionChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// <see cref="ClipImageSource.CanReplay"/>  プロパティが変化した時に発生する。
        /// </summary>
        protected virtual void OnCanReplayChanged()
        {
            EventHandler handler = this.CanReplayChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        /// <summary>
        /// <see cref="ClipImageSource.Stored"/>  プロパティが変化した時に発生する。
        /// </summary>
        protected virtual void OnStoredChanged()
        {
            EventHandler handler = this.StoredChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// 画像のファイルパスのパターン（file name）を取得する。
        /// </summary>
        /// <param name="imageRepository">イメージファイルを格納するディレクトリ。</param>
        /// <returns>格納されている場合返す。</returns>
        public virtual string GetImageFilePathPattern(string imageRepository = null)
        {
            // Null selects the pattern built at construction; any other value builds the path from
            // that repository and the current ImageId.
            if (imageRepository == null)
                return _defaultImagePathPattern;

            return Path.Combine(imageRepository, ImageBufferFolderName, this.ImageId);
        }

        // file extension
        /// <summary>
        /// スナップショット画像ファイルのファイルパスを取得する。
        /// </summary>
        /// <param name="imageRepository">イメージファイル保存場所のディレクトリ。</param>
        public string GetSnapshotFilePath(string imageRepository = null)
        {
            // The snapshot is always .png, which matches the PNG encoder used by
            // SavePreviewImages.
            return this.GetImageFilePathPattern(imageRepository) + ".png";
        }

        /// <summary>
        /// このイメージングのサムネイルファイルのファイルパスを取得する。
        /// </summary>
        /// <param name="imageRepository">イメージファイル保存場所のディレクトリ。</param>
        public string GetThumbnailFilePath(string imageRepository = null)
        {
            // The thumbnail holds PNG data even though its extension is .small.
            return this.GetImageFilePathPattern(imageRepository) + ThumbnailFileExtension;
        }

        /// <summary>
        /// このイメージングのデータの画像ファイルのパスを取得する。
        /// </summary>
        /// <param name="imageType">イメージファイルの形式。</param>
        /// <param name="area">クリップ画像の領域パターン。</param>
        /// <param name="fileExtension">ファイルの拡張子。</param>
        /// <param name="imageRepository">保存場所。</param>
        internal string GetVisualDataFilePath(string imageType, ReferenceAreaEnum area, string fileExtension, string imageRepository)
        {
            var format = (MultiDisplayFormatEnum)this.MultiDisplayFormat;
            // Rejects areas the layout cannot have: Single allows only A, and Dual rejects C and
            // D. Any other format accepts every area.
            if ((format == MultiDisplayFormatEnum.Single && area != ReferenceAreaEnum.A) ||
                (format == MultiDisplayFormatEnum.Dual && (area == ReferenceAreaEnum.C || area == ReferenceAreaEnum.D)))
            {
                throw new ArgumentException(string.Format("Invalid ReferenceAreaEnum value, MultiDisplayFormat:{0}, area:{1}", format, area));
            }

            int areaValue = (int)area;
            // Except for VRD data, a multi-area layout is kept in one file numbered -1. For
            // example, a Dual non-VRD image with extension ".x" maps every area to <pattern>.-1.x.
            if (imageType != VrdImageType.Instance.Id && format != MultiDisplayFormatEnum.Single)
            {
                areaValue = -1;
            }
            return this.GetImageFilePathPattern(imageRepository)
                + string.Format(".{0}{1}", areaValue, fileExtension);
        }

        /// <summary>
        /// このイメージングのデータの画像ファイルのパスを取得する。
        /// </summary>
        /// <param name="area">クリップ画像の領域パターン。</param>
        /// <param name="fileExtension">ファイルの拡張子。</param>
        /// <param name="imageRepository">保存場所。</param>
        public string GetVisualDataFilePath(ReferenceAreaEnum area, string fileExtension, string imageRepository = null)
        {
            return this.GetVisualDataFilePath(this.ImageType, area, fileExtension, imageRepository);
        }

        /// <summary>
        /// Lists the areas that get their own data file. VRD gives A for Single, A and B for Dual,
        /// and A to D for Quad. Other types give A for Single and only the pseudo-area -1 for Dual
        /// or Quad, matching the -1 file name used by GetVisualDataFilePath.
        /// </summary>
        internal static List<ReferenceAreaEnum> GetVisualAreas(string imageType, MultiDisplayFormatEnum format)
        {
            var areas = new List<ReferenceAreaEnum> { ReferenceAreaEnum.A };
            if (imageType != VrdImageType.Instance.Id && format != MultiDisplayFormatEnum.Single)
            {
                areas[0] = (ReferenceAreaEnum)(-1);
                return areas;
            }

            if (format != MultiDisplayFormatEnum.Single)
            {
                areas.Add(ReferenceAreaEnum.B);
            }
            if (format == MultiDisplayFormatEnum.Quad)
            {
                areas.Add(ReferenceAreaEnum.C);
                areas.Add(ReferenceAreaEnum.D);
            }

            return areas;
        }

        public IReadOnlyNotificationDictionary<ReferenceAreaEnum, string> GetAllVisualDataFilePaths(string fileExtension, string imageRepository = null)
        {
            var result = new NotificationDictionary<ReferenceAreaEnum, string>(null);

            // Each area goes through the validating GetVisualDataFilePath. The -1 pseudo-area
            // appears only for Dual or Quad, and it passes those checks because it is neither C
            // nor D.
            foreach (var area in GetVisualAreas(this.ImageType, (MultiDisplayFormatEnum)this.MultiDisplayFormat))
            {
                var path = this.GetVisualDataFilePath(area, fileExtension, imageRepository);
                result[area] = path;
            }

            return result;
        }

        /// <summary>
        /// スナプショットファイルとスナプショットサムネイルファイルを作成し、画像を格納する。
        /// </summary>
        /// <param name="image">格納する画像。</param>
        /// <param name="saveThumbnail">サムネイル画像を作成するかを設定。</param>
        public void SavePreviewImages(BitmapSource image, bool saveThumbnail = true)
        {
            // Both files go under the default repository pattern. FileMode.Create overwrites an
            // existing file but does not create the ImageBuffer folder, which must already exist.
            // WriteThrough makes each write go past the OS cache.
            string snapshotPath = this.GetSnapshotFilePath();
            using (
                var fileStream = new FileStream(snapshotPath, FileMode.Create, FileAccess.ReadWrite,
                                                FileShare.ReadWrite, 32 * 1024 * 1024, FileOptions.WriteThrough))
            {
                var pngEncoder = new PngBitmapEncoder();
                pngEncoder.Frames.Add(BitmapFrame.Create(image));

                pngEncoder.Save(fileStream);
            }

            if (saveThumbnail)
            {
                string thumbnailPath = this.GetThumbnailFilePath();
                // The scale makes the thumbnail ThumbnailWidth pixels wide while keeping the
                // aspect ratio. With the default 232 and a 1160-pixel-wide image, scaleRate is 0.2
                // on both axes.
                double scaleRate = (double)ThumbnailWidth / (double)image.PixelWidth;
                var transformedImage =
                  new TransformedBitmap(image,
                                        new ScaleTransform(scaleRate, scaleRate));

                using (
                    var fileStream = new FileStream(thumbnailPath, FileMode.Create, FileAccess.ReadWrite,
                                                    FileShare.ReadWrite, 64 * 1024, FileOptions.WriteThrough))
                {
                    var pngEncoder = new PngBitmapEncoder();
                    pngEncoder.Frames.Add(BitmapFrame.Create(transformedImage));
                    pngEncoder.Save(fileStream);
                }
            }
        }

        /// <summary>
        /// 基盤ファイルを保存する。
        /// </summary>
        public void StorePrimaryImageData(IScanImage scanImage, IDictionary<ReferenceAreaEnum, BaseState> visualStates, ExtraCommand extraCommand, string coerciveImageType = null)
        {
            // Data is stored per area when either the forced type or the image's own type is VRD.
            if (coerciveImageType == VrdImageType.Instance.Id || this.ImageType == VrdImageType.Instance.Id)
            {
                // Visuals are stored in ascending area order, and any area with no entry in
                // visualStates is skipped. Each stored area gets its own VRD file in the default
                // repository.
                foreach (var pair in from x in scanImage.CurrentVisuals orderby x.Key ascending select x)
                {
                    var visual = pair.Value;
                    if (!visualStates.ContainsKey(pair.Key))
                        continue;

                    var path = this.GetVisualDataFilePath(VrdImageType.Instance.Id, pair.Key, VrdImageType.Instance.FileExtension, null);
                    visual.StoreImage(path, visualStates[pair.Key], extraCommand, VrdImageType.Instance.Id);
                }
            }
            else
            {
                // A forced type that differs from the image's own non-VRD type is logged and calls
                // Debugger.Break, after which storing continues.
                if (!string.IsNullOrEmpty(coerciveImageType) && this.ImageType != coerciveImageType)
                {
                    Logger.WriteLineWarning("StorePrimaryImageData DebugBreak.");
                    Debugger.Break();
                }
                // The file extension comes from the image's own type, while the forced type is
                // passed on to the visual. Only the active visual is stored, and its area is read
                // from visualStates without the ContainsKey check used above.
                var imageType = ImageTypes.GetType(this.ImageType);
                var snapshotPath = this.GetVisualDataFilePath(scanImage.ActiveVisual.AreaIndicator, imageType.FileExtension);
                scanImage.ActiveVisual.StoreImage(snapshotPath, visualStates[scanImage.ActiveVisual.AreaIndicator], extraCommand, coerciveImageType);
            }
        }

        public override string ToString()
        {
            // Shows the image as its ImageId wherever it is turned into text.
            return this.ImageId;
        }
    }
}
