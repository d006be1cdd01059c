using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Modules.ClipboardModule.CustomEventArgs;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.ClipboardModule
{
    /// <summary>
    /// Central contract for the clip image list, storing, display and the USB and server export
    /// queues.
    /// </summary>
    public interface IClipboardService
    {
        /// <summary>
        /// クリップ画像リストを取得する。
        /// </summary>
        IReadableList<ClipImageSource> ClipImages
        {
            get;
        }

        /// <summary>
        /// usb にエクスポートしようとしているイメージングのリストを取得する。
        /// </summary>
        IList<SingleImage> ImagesInUsbQueue
        {
            get;
        }

        /// <summary>
        /// server にエクスポートしようとしているイメージングのリストを取得する。
        /// </summary>
        IList<SingleImage> ImagesInServerQueue
        {
            get;
        }

        /// <summary>
        /// 格納した画像ファイルの取得、設定、検索、画像が格納されているディレクトリを特定するオブジェクト。
        /// </summary>
        ClipImageFileOperator ImageFileOperator
        {
            get;
        }

        /// <summary>
        /// クリップ画像を保存中であるかを取得する。
        /// </summary>
        bool IsTakingClipImage
        {
            get;
        }

        /// <summary>
        /// クリップ画像を表示中であるかを取得する。
        /// </summary>
        bool IsDisplayingClipImage
        {
            get;
        }

        /// <summary>
        /// クリップ画像リストが変化した時に発生する。
        /// </summary>
        event EventHandler<CollectionChangedArgs<ClipImageSource>> ClipImagesCollectionChanged;

        /// <summary>
        /// 画像を表示した時に発生する。
        /// </summary>
        event EventHandler<ClipImageStartDisplayEventArgs> ClipImageStartDisplay;

        /// <summary>
        /// 画像を表示した時に発生する。
        /// </summary>
        event EventHandler<ClipImageDisplayedEventArgs> ClipImageDisplayed;

        /// <summary>
        /// 画像を保存した時に発生する。
        /// </summary>
        event EventHandler<ClipImgEventArgs> ClipImageCaptured;

        /// <summary>
        /// rgb画像を保存した後，ファイルパスを通知するイベント
        /// 保存時にcineloopを制御する
        /// </summary>
        event EventHandler<ImageFilesCreatedEventArgs> ImageFilesCreated;

        /// <summary>
        /// cine画像を取り出し、cine画面を構築する前に発生する。
        /// </summary>
        event EventHandler StartManipulateCineloopImage;

        /// <summary>
        /// 画像保存直前に発生する。
        /// </summary>
        event CancelEventHandler StoringClipImage;

        /// <summary>
        /// 保存先のキューが変化した時に発生する。
        /// </summary>
        event EventHandler ImagesInUsbQueueChanged;

        /// <summary>
        /// 保存先のキューが変化した時に発生する。
        /// </summary>
        event EventHandler ImagesInServerQueueChanged;

        /// <summary>
        /// クリップ画像の変換前に検査する
        /// </summary>
        event CancelEventHandler PreStoreClipImage;

        /// <summary>
        /// 当前的图像显示无效时
        /// </summary>
        event EventHandler<ClipImgEventArgs> ClipImgCheckInvalid;

        /// <summary>
        /// 表示しているイメージを、保存する。
        /// </summary>
        /// <param name="destination">保存先。</param>
        void StoreImage(StoreDestinationEnum destination, ExtraCommand extraCommand);

        /// <summary>
        /// 表示しているイメージを、vrdファイルに保存する。
        /// </summary>
        /// <param name="destination">保存先。</param>
        void StoreVrd(StoreDestinationEnum destination, ExtraCommand extraCommand);

        /// <summary>
        /// 表示しているイメージを、dicomファイルに保存する。
        /// </summary>
        /// <param name="destination">保存先。</param>
        void StoreDicom(StoreDestinationEnum destination, ExtraCommand extraCommand);

        /// <summary>
        /// 指定されたイメージングを表示する。
        /// </summary>
        /// <param name="needDisplayImage">表示したいイメージング。</param>
        void DisplayClipImage(ClipImageSource needDisplayImage);

        /// <summary>
        /// Scan, Image それぞれに対する IClipImage を取得する。
        /// </summary>
        ClipImageSource GetClipImage(IVisual visual);

        /// <summary>
        /// コレクションの中身をクリアする。
        /// </summary>
        void Clear();

        /// <summary>
        /// コレクションの中身をリセットする。
        /// </summary>
        void ResetClipImageCollection();

        /// <summary>
        /// イメージング画像リストを追加する。
        /// </summary>
        void AddClipImages(IEnumerable<ClipImageSource> images);

        /// <summary>
        /// キャプチャ可能なイメージ描画オブジェクトを登録する。
        /// </summary>
        void RegisterImageProviderElement(IScanImageContainer printTemplate, IScanImageContainer imgTemplate, FrameworkElement imageCanvas, IWorkSheetOBMirrorContainer workSheetOBGraphMirrorElement);

        /// <summary>
        /// 指定イメージング群を削除する。
        /// </summary>
        void RemoveImages(IEnumerable<ClipImageSource> images);

        /// <summary>
        /// 保存したイメージング群を発生させ、リプレイ画面を組み立て直す。
        /// </summary>
        void ManipulateCineloopImage();

        /// <summary>
        /// ClipImageSource 生成法を指定する。
        /// </summary>
        void RegisterClipImageContainerCreator(Func<bool, ClipImageSource, ClipImageSource> clipImageContainerCreator);

        /// <summary>
        /// usb 送りのパスのパターンを取得せしめる処理を、登録する。
        /// </summary>
        void RegisterUsbFilePathGenerator(Func<string, string, string> usbFilePathGenerator);

        /// <summary>
        /// server 送りのパスのパターンを取得せしめる処理を、登録する。
        /// </summary>
        void RegisterServerFilePathGenerator(Func<string, string, string> serverFilePathGenerator);

        /// <summary>
        /// スナップショットを作成する。
        /// </summary>
        NativeImage TakeSnapShot(SnapshotType snapshotType, bool keepPatientInfo, bool freeze);

        /// <summary>
        /// 表示中のクリップイメージにAdornerを被せる
        /// （クリップイメージを再生している際にfreezeが実施され新たにイメージがキャプチャされた）
        /// </summary>
        /// <param name="replayVisual">被せ対象画像</param>
        /// <returns>API実施結果</returns>
        List<IAdorner> GetDisplayedImageAdorner(IReplayVisual replayVisual);

        /// <summary>
        /// Registers the test used by IsClickOnClipboard to decide whether an element is inside the
        /// clipboard area.
        /// </summary>
        void RegistClickOnClipboardActionFunc(Func<DependencyObject, bool> clickOnClipboard);

        bool IsClickOnClipboard(DependencyObject child);

        /// <summary>
        /// 传输保存完成信息中记录的图像文件
        /// </summary>
        /// <param name="args">保存的信息</param>
        void TransferVisualDataFile(ImageFilesCreatedEventArgs args);
    }
}
