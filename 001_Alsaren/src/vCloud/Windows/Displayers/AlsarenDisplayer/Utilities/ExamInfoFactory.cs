/*
 * Provides two shared single instances for the displayer. ExamInfoFactory copies the selected
 * ExamData's patient details into an ExamInfo and keeps that result until a different exam is
 * passed in. ImageStorager keeps one hidden, off-screen window per image category. Callers
 * Register a visual into a category and call SetCurrentExamDataId so stored images carry the exam
 * ids. Store then renders that category's window to PNG and either writes it into a folder or
 * passes it to the local exam image manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
// using Alsaren.vCloud.Common.Client.Infrastructure.DataSource.Manager; // no version holds this namespace; nothing used from it
using Alsaren.vCloud.Common.Client.Shared.Managers;
// using Alsaren.vCloud.Common.Client.Utilities; // no version holds this namespace; nothing used from it
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;
using Alsaren.Infrastructure.Utilities;
using System.IO;

using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Newtonsoft.Json;
using Alsaren.Modules.ExamInfoModule;
using Newtonsoft.Json.Linq;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Utilities
{
    public class ExamInfoFactory
    {

        /// <summary>
        /// _examData is the exam that _currentExamInfo was built from. Both start null and change
        /// together only inside GetCurrentExamInfo.
        /// </summary>
        private ExamData _examData;
        private ExamInfo _currentExamInfo;

        /// <summary>
        /// Returns the instance built by the static field initializer; the ?? assignment creates
        /// one only if that field is still null.
        /// </summary>
        public static ExamInfoFactory Instance
        {
            get => _instance ?? (_instance = new ExamInfoFactory());
        }
        public ExamInfo GetCurrentExamInfo(ExamData examData)
        {
            // The ExamInfo is rebuilt only when the argument differs from the last one under !=.
            // Repeated calls with the same exam return the same object, so edits made to it carry
            // over between calls. Because _examData starts null, a first call with null skips this
            // block and returns null.
            if (_examData != examData)
            {
                // A null exam yields an ExamInfo with an empty patient rather than null, while
                // _examData becomes null.
                if (examData != null)
                {
                    _currentExamInfo = CreateVirtualExam(examData);
                }
                else
                {
                    _currentExamInfo = CreateVirtualExam(null);
                }
                // This is recorded only after the build returns, so an exception in
                // CreateVirtualExam leaves the previous exam and ExamInfo pair in place.
                _examData = examData;
            }
            return _currentExamInfo;
        }

        /// <summary>
        /// Builds a fresh ExamInfo and copies patient, general, OB, GYN and urology fields from the
        /// exam's PatientInfo. With a null exam or a null PatientInfo, the result keeps only what
        /// the constructor set.
        /// </summary>
        private ExamInfo CreateVirtualExam(ExamData examData)
        {
            // The assignments below write straight into GeneralInfo, OBInfo, GYNInfo and URInfo,
            // so they depend on this constructor having created those objects.
            ExamInfo examInfo = new ExamInfo(new Alsaren.Modules.ExamInfoModule.PatientInfo(default(Guid)), null);
            if (examData != null)
            {
                var pat = examData.PatientInfo;
                if (pat == null)
                    return examInfo;
                examInfo.Patient.PatientId = pat.PatientId;
                examInfo.Patient.FirstName = pat.FirstName;
                examInfo.Patient.FamilyName = pat.LastName;
                // Dates are converted to UTC. ToUniversalTime treats an Unspecified kind as local
                // time and leaves Utc values unchanged. The GYN LMP below is the one date that is
                // copied without conversion.
                examInfo.Patient.BirthDay = pat.Birthday?.ToUniversalTime();
                examInfo.Patient.IsMale = pat.IsMale;
                examInfo.GeneralInfo.Height = pat.Height;
                examInfo.GeneralInfo.Weight = pat.Weight;
                // Each OB field falls back to null when PatientObInfo is null, so a patient
                // without OB data clears every one of them rather than throwing.
                examInfo.OBInfo.AB = pat.PatientObInfo?.AB;
                examInfo.OBInfo.Ectopic = pat.PatientObInfo?.Ectopic;
                examInfo.OBInfo.Gravida = pat.PatientObInfo?.Gravida;
                examInfo.OBInfo.LMP = pat.PatientObInfo?.LMP?.ToUniversalTime();
                examInfo.OBInfo.Para = pat.PatientObInfo?.Para;
                examInfo.OBInfo.FetusNumber = pat.PatientObInfo?.FetusNumber;
                examInfo.OBInfo.BBT = pat.PatientObInfo?.BBT?.ToUniversalTime();
                examInfo.OBInfo.EstimateDueDate = pat.PatientObInfo?.EstimateDueDate?.ToUniversalTime();
                examInfo.OBInfo.GestationalAge = pat.PatientObInfo?.GestationalAge;
                // With no OB info, the origin is taken as numeric 0 and cast, which gives
                // GestationalAgeOrigin's zero value instead of null.
                examInfo.OBInfo.GestationalAgeOrigin = (GestationalAgeOrigin)(pat.PatientObInfo?.GestationalAgeOrigin ?? 0);
                examInfo.GYNInfo.AB = pat.PatientGynInfo?.AB;
                examInfo.GYNInfo.Ectopic = pat.PatientGynInfo?.Ectopic;
                examInfo.GYNInfo.Gravida = pat.PatientGynInfo?.Gravida;
                examInfo.GYNInfo.LMP = pat.PatientGynInfo?.LMP;
                examInfo.GYNInfo.Para = pat.PatientGynInfo?.Para;
                examInfo.URInfo.PPSACoefficient = pat.PatientUrInfo?.PPSACoefficient;
                examInfo.URInfo.PSA = pat.PatientUrInfo?.PSA;
                return examInfo;
            }

            return examInfo; 
        }

        private static ExamInfoFactory _instance = new ExamInfoFactory();
    }

    /// <summary>
    /// The static field initializer builds the single instance, so the template windows are created
    /// when the type is initialized. WPF windows need an STA thread with a dispatcher, so first use
    /// belongs on the UI thread.
    /// </summary>
    public class ImageStorager
    {
        /// <summary>
        /// The two ids are stamped on every image that Store hands to the manager. They stay null
        /// until SetCurrentExamDataId is called.
        /// </summary>
        private string _currentExamDataId;
        string _currentExamDataExamRecordId;
        private int _index;
        /// <summary>
        /// Holds one host window per category. Register, Unregister and Store act only on the three
        /// keys filled in the constructor.
        /// </summary>
        Dictionary<ImageCategories, Window> _templates;
        public static ImageStorager Instance
        {
            get => _instance ?? (_instance = new ImageStorager());
        }


        private ImageStorager()
        {
            _templates = new Dictionary<ImageCategories, Window>();
            // ScanImage sizes itself to its content on a black background, so its snapshot is
            // exactly the size of the content.
            _templates[ImageCategories.ScanImage] = new Window()
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.None,
                ShowInTaskbar = false,
                Left = -5000,  //避免影响主窗口
                Top = -2000,
                Title = "TakeSnapShot.TempWindow1",
                Visibility = Visibility.Hidden,
                Background = Brushes.Black
            };

            // ObGraph has a fixed 1035 by 690 size, so its snapshot has that size whatever the
            // content.
            _templates[ImageCategories.ObGraph] = new Window()
            {
                WindowStyle = WindowStyle.None,
                ShowInTaskbar = false,
                Width = 1035,
                Height = 690,
                Left = -5000,  //避免影响主窗口
                Top = -2000,
                Title = "TakeSnapShot.TempWindow2",
                Visibility = Visibility.Hidden
            };

            // WorkSheet grows with its content but is never narrower than 1035.
            _templates[ImageCategories.WorkSheet] = new Window()
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.None,
                ShowInTaskbar = false,
                MinWidth = 1035,
                Left = -5000,  //避免影响主窗口
                Top = -2000,
                Title = "TakeSnapShot.WorkSheet.TempWindow",
                Visibility = Visibility.Hidden
            };

            // Show makes each window visible at its off-screen position, where it is laid out and
            // rendered. Without this step ActualWidth and ActualHeight stay 0, and Store cannot
            // create a bitmap.
            foreach (var value in _templates.Values)
            {
                value.Show();
            }
        }

        /// <summary>
        /// Store reads whatever ids were set last, so call this before storing images for a new
        /// exam.
        /// </summary>
        public void SetCurrentExamDataId(string id, string examRecordId, ExamData examData)
        {
            _currentExamDataId = id;
            _currentExamDataExamRecordId = examRecordId;
            this._examdata = examData;
        }

        private static ImageStorager _instance = new ImageStorager();
        private ExamData _examdata;

        public void SetIndex(int index)
        {
            _index = index;
        }

        /// <summary>
        /// Puts content into the category's window and replaces any previous content. Unknown
        /// categories are only logged.
        /// </summary>
        public void Register(ImageCategories imageCategory, FrameworkElement content)
        {
            if (_templates.ContainsKey(imageCategory))
            {
                _templates[imageCategory].Content = content;
            }
            else
            {
                Logger.WriteLineError("Invalid image category");
            }
        }

        /// <summary>
        /// Clears the category's content so its window no longer holds the element. Unknown
        /// categories are ignored without logging.
        /// </summary>
        public void Unregister(ImageCategories imageCategory)
        {
            if (_templates.ContainsKey(imageCategory))
            {
                _templates[imageCategory].Content = null;
            }
        }
        /// <summary>
        /// An unknown category makes the dictionary lookup throw KeyNotFoundException. The catch
        /// turns that, like any failure in rendering, encoding or storing, into the SaveFailed
        /// hint.
        /// </summary>
        public void Store(ImageCategories imageCategory,string speicalFolder="",string carotidType = "")
        {
            var uiManager = AppManager.Instance.GetManager<IUIManager>();
            try
            {
                var image = GenerateBmpFromSnapshotWindow(_templates[imageCategory]);
                if (image != null)
                {
                    // A non-blank folder takes priority, and this path shows no SaveOk hint.
                    if (!string.IsNullOrWhiteSpace(speicalFolder))
                    {
                        SaveAs(image, speicalFolder);
                    }
                    else
                {
                    var manager = AppManager.Instance.GetManager<ILocalExamImageManager>();
                    var examRecordId = _currentExamDataExamRecordId;
                    var examId = _currentExamDataId;
                    var examData = this._examdata;
                    // All three template categories have a case here; carotidType is passed only
                    // with ScanImage.
                    switch (imageCategory)
                    {
                        case ImageCategories.ObGraph:
                            manager.Store(new ObGraphImage(GetImageBytes(image), examRecordId, examId));
                            break;
                        case ImageCategories.WorkSheet:
                            manager.Store(new WorkSheetImage(GetImageBytes(image), examRecordId, examId));
                            break;
                        case ImageCategories.ScanImage:
                            manager.Store(new LocalExamImage(this.GetImageBytes(image), examRecordId, examId, carotidType));
                            break;

                    }

                    uiManager.ShowHintMessage(TranslateHelper.Translate("SaveOk"));
                }
                }
            }
            catch (Exception exception)
            {
                uiManager.ShowHintMessage(TranslateHelper.Translate("SaveFailed"));
            }

        }

        /// <summary>
        /// 存储到指定的目录
        /// </summary>
        private void SaveAs(BitmapSource image, string speicalFolder)
        {
            // CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(speicalFolder))
            {
                Directory.CreateDirectory(speicalFolder);
            }
            // The "N" format gives 32 hex digits without hyphens, here upper-cased, so each call
            // writes a new OB_ file, whatever the category.
            string filePath = Path.Combine(speicalFolder, $"OB_{Guid.NewGuid().ToString("N").ToUpper()}.png");
            PngBitmapEncoder pbe = new PngBitmapEncoder();
            var bitmapFrame = BitmapFrame.Create(image);
            pbe.Frames.Add(bitmapFrame);
            using (MemoryStream stream = new MemoryStream())
            {
                pbe.Save(stream);
                File.WriteAllBytes(filePath, stream.ToArray());
            }
        }

        /// <summary>
        /// 获取图片字节数据
        /// </summary>
        private byte[] GetImageBytes(BitmapSource image)
        {
            // Encodes the bitmap as a single-frame PNG in memory; ToArray copies the bytes out
            // before the stream is disposed.
            PngBitmapEncoder pbe = new PngBitmapEncoder();
            var bitmapFrame = BitmapFrame.Create(image);
            pbe.Frames.Add(bitmapFrame);
            using (MemoryStream stream = new MemoryStream())
            {
                pbe.Save(stream);
                return stream.ToArray();
            }
        }

        private BitmapSource GenerateBmpFromSnapshotWindow(Window window)
        {
            // At 96 DPI one pixel equals one device-independent unit. For example, a 1035.6 by 690
            // window gives a 1035 by 690 bitmap once the int casts truncate. A window with size 0
            // makes this constructor throw.
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)window.ActualWidth, (int)window.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bmp.Render(window);
            // Freezing makes the bitmap immutable, so it can be encoded or passed to other
            // threads.
            bmp.Freeze();
            return bmp;
        }

    }
}
