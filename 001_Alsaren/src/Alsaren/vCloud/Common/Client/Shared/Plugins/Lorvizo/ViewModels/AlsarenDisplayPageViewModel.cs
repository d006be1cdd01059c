/*
 * The view model behind the display page. Its constructor takes the platform, UI and
 * display-channel managers from AppManager, and it acts on whatever channel the channel manager
 * reports as current: it opens the report editor or the grade page for that channel. It forwards
 * image-quality choices to the channel manager and mirrors the manager's loading state into IsBusy
 * on the main dispatcher. The display panel pushes AI findings and a length-per-pixel scale in
 * through UpdateVaidDescription. The loading-state handler added in the constructor is removed
 * when the page closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    public class AlsarenDisplayPageViewModel : BasePageViewModel, IAlsarenDisplayPageViewModel
    {
        private readonly IUIManager _uiManager;
        /// <summary>
        /// Only used to reach MainDispatcher when the loading state changes.
        /// </summary>
        private Common.Interfaces.IPlatformManager _platformManager;

        #region members
        /// <summary>
        /// Source of the current display channel, of the loading-state event and of image-quality
        /// changes; protected so derived pages share the same manager.
        /// </summary>
        protected readonly IDisplayChannelManager ChannelManager;

        #endregion
        /// <summary>
        /// The constructor writes this field directly, so the startup choice does not trigger a
        /// quality change on the channel manager.
        /// </summary>
        private ImageQuality _selectedImageQuality;
        /// <summary>
        /// Every value of the ImageQuality enum in declaration order, built once in the
        /// constructor.
        /// </summary>
        public IReadOnlyList<ImageQuality> AvailableImageQualities { get; }

        #region properties

        /// <summary>
        /// The setter acts only on a real change: it raises the property change and then starts the
        /// push to the channel manager without waiting for it.
        /// </summary>
        public ImageQuality SelectedImageQuality
        {
            get => _selectedImageQuality;
            set
            {
                if (_selectedImageQuality != value)
                {
                    _selectedImageQuality = value;
                    OnPropertyChanged(() => SelectedImageQuality);
                    OnSelectedImageQualityChanged();
                }
            }
        }

        public ButtonCommand ImageGradeCommand { get; }

       public ICommand ReportCommand { get; }

        public AbstractExamDatasViewModel ExamDatasViewModel { get; }

        /// <summary>
        /// The AI findings the display panel shows or points at, keyed by their number on the image; null for none.
        /// </summary>
        public Dictionary<int, Protocol.Infrastructures.AIDiagnosis.DetectedObjectInfo> VaidDescriptions { get; private set; }

        /// <summary>
        /// Only VaidDescriptions raises a change notification; this value is set just before it, so
        /// a handler of that notification reads the matching scale.
        /// </summary>
        public double VaidLengthPerPixel { get; private set; }

        /// <summary>
        /// Written for the display panel (AlsarenDisplayPanel), which hands over the findings to describe.
        /// </summary>
        public void UpdateVaidDescription(Dictionary<int, Protocol.Infrastructures.AIDiagnosis.DetectedObjectInfo> descriptions, double lengthPerPixel)
        {
            VaidLengthPerPixel = lengthPerPixel;
            VaidDescriptions = descriptions;
            OnPropertyChanged(() => VaidDescriptions);
        }

        /// <summary>
        /// A null argument leaves ExamDatasViewModel null. All three managers must already be
        /// registered with AppManager.
        /// </summary>
        public AlsarenDisplayPageViewModel(AbstractExamDatasViewModel examDatasViewModel = null)
        {
            ExamDatasViewModel = examDatasViewModel;
            _platformManager = AppManager.Instance.GetManager<Common.Interfaces.IPlatformManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();

            ImageGradeCommand = new ButtonCommand(OnExecuteGrade, "Grade", null);
            ReportCommand = new ButtonCommand(OnShowReportEditor, "Report", null);
            ChannelManager = AppManager.Instance.GetManager<IDisplayChannelManager>();
            // Removed again in OnExecuteClose.
            ChannelManager.IsLoagingStateChanged += OnIsLoagingStateChanged;
            var list = new List<ImageQuality>();
            // The loop unboxes each enum value as int, which works only while ImageQuality's
            // underlying type is int.
            foreach (int quality in Enum.GetValues(typeof(ImageQuality)))
            {
                list.Add((ImageQuality)quality);
            }
            AvailableImageQualities = list;

            // The setting is read with a null default. "Speed" in any casing selects Low; any
            // other value, or a missing setting, selects High. For example, "speed" gives Low, and
            // "Quality" or null gives High.
            var type = AppManager.Instance.GetManager<ISystemManager>().GetValue<string>("ImageProcessingPriorType", null);
            _selectedImageQuality = string.Compare(type, "Speed", StringComparison.OrdinalIgnoreCase) == 0 ? ImageQuality.Low : ImageQuality.High;
        }

        #endregion

        #region Destructor
        ~AlsarenDisplayPageViewModel()
        {
            // Closing the page removes the handler; until then the manager's subscription keeps
            // this object reachable, so the finalizer can run only after a close.
            ChannelManager.IsLoagingStateChanged -= OnIsLoagingStateChanged;
        }
        #endregion

        #region private methods
        
        /// <summary>
        /// The event may be raised off the UI thread. Invoke runs the assignment synchronously on
        /// the main dispatcher, so the bound IsBusy changes there and the raising thread waits
        /// until it is done.
        /// </summary>
        private void OnIsLoagingStateChanged(object sender, bool b)
        {
            _platformManager.MainDispatcher.Invoke(() =>
            {
                IsBusy = b;
            });
        }

        /// <summary>
        /// Does nothing when no channel is current. Otherwise it looks the exam record up by the
        /// channel's ExamRecordId and opens the editor in the display window. Because the method is
        /// async void, failures are caught and logged here.
        /// </summary>
        private async void OnShowReportEditor(object obj)
        {
            try
            {
                var channel = ChannelManager.CurrentDisplayChannel;
                if (channel!= null)
                {
                    var examRecordManager = AppManager.Instance.GetManager<IExamRecordManager>();
                    var examRecord = examRecordManager.GetExamRecordById(channel.ExamData.ExamRecordId);
                    var reportMg = new ReportEditorPageViewModel(examRecord,null,true);
                    reportMg.OpenInDisplayWindow = true;
                    await _uiManager.ShowPageAsync<IReportEditorPageViewModel>(reportMg, true);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"OnShowReportEditor ex :{ex}");
            }
        }

        /// <summary>
        /// Builds the grade page from the current channel's ExamData and does nothing without a
        /// channel; errors are logged rather than thrown.
        /// </summary>
        private async void OnExecuteGrade(object o)
        {
            try
            {
                var channel = ChannelManager.CurrentDisplayChannel;
                if (channel!= null)
                {
                    var vmImageGrdeVM = new ImageGradePageViewModel(channel.ExamData);

                    await _uiManager.ShowPageAsync<IImageGradePageViewModel>(vmImageGrdeVM, false, true);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"OnExecuteGrade ex :{ex}");
            }
        }

        /// <summary>
        /// Runs from the SelectedImageQuality setter and awaits the channel manager; an exception
        /// from it is logged and the selection stays changed.
        /// </summary>
        private async void OnSelectedImageQualityChanged()
        {
            try
            {
                await ChannelManager.ChangeImageQulityAsync(SelectedImageQuality);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"OnSelectedImageQualityChanged ex:{ex}");
            }
        }

        /// <summary>
        /// The handler is removed before the base close, so later loading-state changes no longer
        /// touch this page's IsBusy.
        /// </summary>
        protected override void OnExecuteClose(object o)
        {

            Logger.WriteLineInfo("OnExecuteClose DispalyWindow");
            ChannelManager.IsLoagingStateChanged -= OnIsLoagingStateChanged;
            base.OnExecuteClose(o);

        }
        #endregion
    }
}
