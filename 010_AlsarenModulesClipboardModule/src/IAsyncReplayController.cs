using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Models.Base;
using Alsaren.Modules.ClipboardModule.CustomEventArgs;
using Alsaren.Modules.ClipboardModule.Models;
using System.Windows.Media.Effects;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Imaging;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.ClipboardModule
{
    /// <summary>
    /// Two threads run through it: capture tasks turn the on-screen image into raw image data,
    /// storage tasks turn that data into the final files. Start and Stop control both.
    /// </summary>
    public interface IAsyncReplayController : IDisposable
    {
        /// <summary>
        /// Visual を載せる Canvas の取得。
        /// </summary>
        IScanImageContainer RelayoutConent { get; }

        /// <summary>
        /// Image Component 本体の UI の取得。
        /// </summary>
        FrameworkElement RawScanImage { get; }

        /// <summary>
        /// RawScanImage から取得した Bitmap。
        /// </summary>
        RenderTargetBitmap RawScanImageBitmap { get; }

        /// <summary>
        /// IProbeManager　の取得。交渉先（イベントハンドラ）のスタックを調整。
        /// </summary>
        IProbeManager ProbeManager { get; }

        /// <summary>
        /// Async store の開始を取得。
        /// </summary>
        event EventHandler<NotifyEventArgs<ClipImageSource>> AsyncStoreStart;

        /// <summary>
        /// Image Component の画像から、Raw Image Model の画像生成せしめる処理を加える。
        /// </summary>
        /// <param name="imageInfo">保存する画像の情報。</param>
        /// <param name="method">画像生成せしめる処理。</param>
        /// <param name="context">画像。</param>
        void PushAsyncCaptureTask(ImageConverterFileInfo imageInfo, Action<object> method, object context);

        /// <summary>
        /// Raw Image Model の画像を、最終的な保存用画像に変える処理を加える。
        /// </summary>
        /// <param name="imageInfo">保存する情報。</param>
        void PushAsyncStorageTask(ImageConverterFileInfo imageInfo);

        /// <summary>
        /// Async scan thread, Async store thread の開始
        /// </summary>
        /// <param name="showPatientPrivacy">プライバシー情報(患者名前等)を表示するか。</param>
        void Start(bool showPatientPrivacy);

        /// <summary>
        /// Async scan thread, Async store thread を中止する。IProbeManager を Cancel する。
        /// </summary>
        void Stop();

        /// <summary>
        /// 画像が再生されたことを知らせる。
        /// </summary>
        void OnImageReplayed(ClipImageSource image);

        /// <summary>
        /// ファイルパスから、必要な情報を読み出す。
        /// </summary>
        ImageConverterFileInfo GetImageFileInfo(string filePath);

        /// <summary>
        /// 指定した　cine 画像がすでに store したかを調べる。　
        /// </summary>
        /// <param name="image">チェックしたいIClip画像。</param>
        /// <param name="actonIfNotComplete">store が　complete していない場合の処理。</param>
        /// <param name="actionOnComplete">すでに complete していた場合の処理。</param>
        bool IsStoreComplete(ClipImageSource image, Action actonIfNotComplete=null, Action<ClipImageSource> actionOnComplete = null);
    }
}
