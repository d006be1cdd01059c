/*
 * Code-behind for a meeting live room control: it sets which member or terminal tile is selected
 * in the member list, sizes the main grid to its host, and drives local recording of the
 * consultation. Clicks on list items are caught in the preview phase, so selection and
 * camera-position changes on the terminal view models are set here instead of by the ListBox.
 * Monitor-state events from the remote-diagnosis manager and load-end events from the view model
 * re-run one terminal visibility check. Recording runs from the Record and EndRecord buttons.
 * StartRecord creates the recorder on first use and records into a per-account cache folder, the
 * Record button's label tracks the recording state, and SaveRecordVideo stops recording, copies
 * the cached files to a chosen folder and deletes the cache.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.RemoteDiagnosis;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.ConsultationViewModel;
// using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Models; (declared by no version; nothing used from it)
using vCloud.Windows.Helpers;
using Alsaren.vCloud.Push.Configuration;
using MessageBoxResult = Alsaren.vCloud.Common.Client.Shared.Common.Enums.MessageBoxResult;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// MeetingLiveTalkingView.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingLiveTalkingView : UserControl
    {
        /// <summary>
        /// Managers come from the AppManager singleton. The cache folder is fixed per account under
        /// the platform manager's account folder, so every recording of this account writes into
        /// the same ConsultationRecorder folder until a save deletes it.
        /// </summary>
        public MeetingLiveTalkingView()
        {
            _configManager = (IClientConfigurationManager)AppManager
                    .Instance.GetManager<IClientConfigurationManager>();

            InitializeComponent();
            _remoteDiagnosisManager = (IRemoteDiagnosisManager)AppManager.Instance.GetManager<IRemoteDiagnosisManager>();
            _platformManager = (IPlatformManager)AppManager.Instance.GetManager<IPlatformManager>();
            SystemManager = (ISystemManager)AppManager.Instance.GetManager<ISystemManager>();
            _uiManager = (IUIManager)AppManager.Instance.GetManager<IUIManager>();
            _recordFolderCachePath = Path.Combine(_platformManager.AccountIdFolder, "ConsultationRecorder");
            // Passed unchanged as the size argument of SetRecordParameter in StartRecord.
            _maxSize = 819200;
           
        }
        private object _lastSelectedItem;
        /// <summary>
        /// Handles the tunnelling mouse-down of a list item so that selection is done here rather
        /// than by the ListBox. A member item showing an add, add-failure or calling state returns
        /// early without setting Handled, so the press goes on to normal handling.
        /// </summary>
        private void ItemOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (sender is ListBoxItem border)
                {
                    if (border.DataContext is ConsultationExpertMemberViewModel model)
                    {
                        if (model.IsCanAddMeetingMember|| model.IsVisibleAddChatMembersFail || model.IsVisibleCalling)
                        {
                            return;
                        }
                    }
                    else if (border.DataContext is AdminMemberViewModel adminMember)
                    {
                        if (adminMember.IsCanAddMeetingMember || adminMember.IsVisibleAddChatMembersFail || adminMember.IsVisibleCalling)
                        {
                            return;
                        }
                    }
                    else if (border.DataContext is RecipientMemberViewModel recipientMember)
                    {
                        if (recipientMember.IsCanAddMeetingMember || recipientMember.IsVisibleAddChatMembersFail || recipientMember.IsVisibleCalling)
                        {
                            return;
                        }
                    }
                    // The branches compare SelectedLvie with the clicked item: the first two cover
                    // a clicked terminal, the last two a clicked non-terminal member. A null
                    // SelectedLvie counts as not a terminal.
                    if (this.DataContext is MeetingRoomViewModel vm)
                    {
                        var list = UIHelper.FindVisualParent<ListBox>(border);

                        if (vm.SelectedLvie != null && vm.SelectedLvie is MeetingTerminalViewModel meetingTerminalView && border.DataContext is MeetingTerminalViewModel)
                        {
                            // The shown terminal is clicked again: the current terminal view model
                            // gets position true and the item is selected.
                            meetingTerminalView.OnCameraPositionChanged(true);

                            border.IsSelected = true;
                        }
                        else if (!(vm.SelectedLvie is MeetingTerminalViewModel) && border.DataContext is MeetingTerminalViewModel clickedTerminal)
                        {
                            border.IsSelected = true;
                            // Switching from a member to the terminal: it gets position false, and
                            // if it has no info or lacks terminal or camera live, the selected
                            // live view is hidden.
                            clickedTerminal.OnCameraPositionChanged(false);
                            if (clickedTerminal.TerminalInfo == null || !(clickedTerminal.TerminalInfo.TerminalLiveEnabled && clickedTerminal.TerminalInfo.CameraLiveEnabled))
                                vm.SetSelectedLiveVisibleStatus(false);
                        }
                        else if (vm.SelectedLvie is MeetingTerminalViewModel)
                        {
                            border.IsSelected = true;
                            var terminalViewModel = vm.SelectedLvie as MeetingTerminalViewModel;
                            // A terminal is shown and a member is clicked: the terminal gets
                            // position true, the same call as in the first branch.
                            terminalViewModel?.OnCameraPositionChanged(true);
                        }
                        else if (!(vm.SelectedLvie is MeetingTerminalViewModel))
                        {
                            // Only a non-terminal item reaches this branch, so the cast gives
                            // null, the item is selected, and each of the four member kinds hides
                            // the selected live view.
                            var terminalViewModel = border.DataContext as MeetingTerminalViewModel;
                            if (terminalViewModel == null)
                            {
                                border.IsSelected = true;
                                if (border.DataContext is InitiatorMemberViewModel)
                                    vm.SetSelectedLiveVisibleStatus(false);
                                else if (border.DataContext is RecipientMemberViewModel)
                                    vm.SetSelectedLiveVisibleStatus(false);
                                else if (border.DataContext is ConsultationExpertMemberViewModel)
                                    vm.SetSelectedLiveVisibleStatus(false);
                                else if (border.DataContext is AdminMemberViewModel)
                                    vm.SetSelectedLiveVisibleStatus(false); 
                            }
                        }
                    }
                }
                // Marking the preview event handled stops the ListBox from running its own
                // selection for this press. The early returns above and any exception skip this
                // line.
                e.Handled = true;              //不冒泡
            }
            catch (Exception exception)
            {
                Logger.WriteLineInfo(string.Format("Error happened when switch live view {0} ", exception));
            }
        }
        private DateTime _lastSelectionChangedTime = DateTime.Now;
        /// <summary>
        /// Runs on every DataContext change. The SizeChanged handler is removed before it is added,
        /// so repeated changes leave a single subscription on the host view. The two event
        /// subscriptions below are removed in the window Closing handler.
        /// </summary>
        private void chatLiveRoomView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var chatTableView = UIHelper.FindVisualParent<ChatTableAppointmentView>(this);
            if (chatTableView!=null)
            {
                chatTableView.SizeChanged -= OnParentSizeChanged;
                chatTableView.SizeChanged += OnParentSizeChanged;
            }
            _viewModel = this.DataContext as MeetingRoomViewModel;
            if (_viewModel != null)
            {
                if (chatTableView != null)
                {
                    // The cast applies to ActualHeight alone: a host 1000.7 high gives 1000 * 0.96
                    // = 960. Without a host, the primary screen height minus 50 is used.
                    g.Height =(int)chatTableView.ActualHeight*0.96;
                }
                else
                {
                    g.Height = (int)SystemParameters.PrimaryScreenHeight-50;
                }
                _remoteDiagnosisManager.TerminalLiveScreenStateChanged += OnTerminalLiveScreenStateChanged;
                _viewModel.LoadEndChanged += OnLoadEndChanged;
            }
        }
        /// <summary>
        /// Repeats the height rule of the DataContext handler whenever the host view resizes.
        /// Nothing changes while the DataContext is not a MeetingRoomViewModel.
        /// </summary>
        private void OnParentSizeChanged(object sender, SizeChangedEventArgs e)
        {    
            var chatTableView = UIHelper.FindVisualParent<ChatTableAppointmentView>(this);
            _viewModel = this.DataContext as MeetingRoomViewModel;
            if (_viewModel != null)
            {            
                if (chatTableView != null)
                {
                    g.Height = (int)chatTableView.ActualHeight * 0.96;
                    return;
                }
                else
                {
                    g.Height = (int)SystemParameters.PrimaryScreenHeight - 50;
                }
            }
        }
        /// <summary>
        /// The flag from the view model becomes IsAllScreens' parameter, which matters only when
        /// the first terminal is not in IsFenPing mode.
        /// </summary>
        private void OnLoadEndChanged(object sender, bool e)
        {
            IsAllScreens(e);
        }

        private void OnTerminalLiveScreenStateChanged(object sender, TerminalScreenState e)
        {
            // Every screen state except combine re-runs the check with the default true.
            if (e != TerminalScreenState.combine)
            {
                IsAllScreens();
            }
        }
        /// <summary>
        /// 通过显示器状态来判断是否需要更新视频
        /// </summary>
        private void IsAllScreens(bool e = true)
        {
            try
            {
                // Acts only when there is more than one monitor and the first list item is a
                // terminal whose info is missing or lacks terminal or camera live. In IsFenPing
                // mode the second item is selected and the terminal gets position false.
                // Otherwise, and only when e is true, the first item is selected with position
                // true. Both cases hide the terminal.
                var num = System.Windows.Forms.Screen.AllScreens.Count();
                if (num > 1 && ChatMemberList.Items.Count > 0)
                {

                    var vm = ChatMemberList.Items[0];
                    var atvm = vm as MeetingTerminalViewModel;
                    if (atvm != null)
                    {
                        if (atvm.IsFenPing)
                        {
                            var teminfo = atvm.TerminalInfo;
                            if (teminfo == null || !(teminfo.TerminalLiveEnabled && teminfo.CameraLiveEnabled))
                            {
                                ChatMemberList.SelectedValue = ChatMemberList.Items[1];
                                atvm.OnCameraPositionChanged(false);
                                atvm.IsVisible = false;
                            }

                        }
                        else
                        {
                            var teminfo = atvm.TerminalInfo;
                            if (teminfo == null || !(teminfo.TerminalLiveEnabled && teminfo.CameraLiveEnabled))
                            {
                                if (e)
                                {
                                    ChatMemberList.SelectedValue = ChatMemberList.Items[0];
                                    atvm.OnCameraPositionChanged(true);
                                    atvm.IsVisible = false;
                                }                         
                            }
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                Logger.WriteLineError($"IsAllScreens Error:{e1}");
            }
        }
        private void ChatMemberList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// Refreshed from the DataContext in the DataContext and host-size handlers, and read by
        /// the recording, hangup and closing code.
        /// </summary>
        private MeetingRoomViewModel _viewModel;
        private readonly IClientConfigurationManager _configManager;
        
        private IRemoteDiagnosisManager _remoteDiagnosisManager;

        private readonly IPlatformManager _platformManager;


        private readonly ISystemManager SystemManager;
        private readonly IUIManager _uiManager;
        /// <summary>
        /// Per-account cache folder the recorder writes into, deleted after a successful save.
        /// </summary>
        private string _recordFolderCachePath;
        /// <summary>
        /// Folder last chosen in the save dialog. It is also stored as the manager's
        /// ExportFilePath, so the next dialog opens there.
        /// </summary>
        private string _recordFolderSavePath;
        /// <summary>
        /// Created by the first StartRecord and reused by later recordings until the window closes
        /// and disposes it.
        /// </summary>
        private ILivePusher _liveRecorde;
        private int _maxSize;
        /// <summary>
        /// Local start time of the current recording as fourteen digits, used in saved file names
        /// and passed on at close.
        /// </summary>
        private string _startRecordTime;
        /// <summary>
        /// Fetched after recording starts and used only on close. Saving looks the name up again
        /// from the consultation record.
        /// </summary>
        private string _patientName;
        private void chatLiveRoomView_Loaded(object sender, RoutedEventArgs e)
        {      
            // Hooks the owning window's Closing event each time the control is loaded.
            Window.GetWindow(this).Closing += ChatRTCLiveTalkingView_Closing;
            
        }
        private async void ChatRTCLiveTalkingView_Closing(object sender, CancelEventArgs e)
        {

            // Removes the subscriptions made in the DataContext handler. A running recording is
            // stopped, and the manager's end-of-consultation recording step runs on the thread
            // pool with the cache folder, patient name and start time, without being awaited. An
            // existing recorder is disposed whether or not it was recording.
            _remoteDiagnosisManager.TerminalLiveScreenStateChanged -= OnTerminalLiveScreenStateChanged;
            _viewModel.LoadEndChanged -= OnLoadEndChanged;
            if (_liveRecorde != null)
            {
                if (this._viewModel.IsRecording)
                {
                    this._viewModel.IsRecording = false;
                    StopRecord();
                    System.Threading.Tasks.Task.Run(() => { this._remoteDiagnosisManager.EndRecordingAtTheEndOfConsultation(this._recordFolderCachePath, this._patientName, this._startRecordTime); });
                }

                _liveRecorde.Dispose();
                _liveRecorde = null;
            }           
        }

        private void HangupButton_MouseEnter(object sender, MouseEventArgs e)
        {
            Logger.WriteLineInfo("Hangup button mouse is mouse enter");
        }

        private void HangupButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Logger.WriteLineInfo("Hangup button mouse is mouse up");
        }

        private void HangupButton_Click(object sender, RoutedEventArgs e)
        {
            if(this._viewModel==null)
                Logger.WriteLineInfo("Hangup button mouse is mouse up");
            Logger.WriteLineInfo("Hangup button  is clicked");
            // Runs the view model's close command with false.
            this._viewModel.CloseCommand.Execute(false);
        }

        private void Record_Click(object sender, RoutedEventArgs e)
        {
            // The button's label serves as the recording state. The ConsultationRecording label
            // means nothing is recording, so the click starts a recording. Any other label goes to
            // PauseRecord, which toggles between Pause and Continue.
            if (this.Record.Content == TranslateHelper.Translate("ConsultationRecording"))
            {
                StartRecord();
            }
            else
            {
                PauseRecord();
            }
        }

        private async void StartRecord()
        {
            // IsRecording is set before the IsFenPing prompt and reset if the user declines.
            // Accepting closes the ultrasound table window before recording starts.
            this._viewModel.IsRecording = true;

            if (this._viewModel.ChatTeminalLiveViewModel.IsFenPing)
            {
                var chatTable = UIHelper.FindVisualParent<ChatTableWindow>(this);

                if (this._uiManager.ShowMessageBox("Warning", "AreYouSplittingTheScreen", MessageBoxButtonEnum.YesNo, chatTable) != MessageBoxResult.Yes)
                {
                    this._viewModel.IsRecording = false;
                    return;
                }
                else
                {
                    this._viewModel.ChatTableUltrasound.Close();
                }
            }
            if (this._liveRecorde == null)
            {
                // An empty SystemMIC setting takes the first microphone, otherwise the one whose
                // Id equals the setting. Its list index, or -1 without a device manager, goes to
                // the recorder together with the conference window handle.
                var mgr = _platformManager?.LivePlayManager;
                var audioDeviceSetting = this.SystemManager.GetParameter<EnumStringParameter>("SystemMIC");
                var select = string.IsNullOrEmpty(audioDeviceSetting?.Value)
                    ? _platformManager.DeviceManager?.MicDevices.FirstOrDefault()
                    : _platformManager.DeviceManager?.MicDevices.FirstOrDefault(c => c.Id == audioDeviceSetting?.Value);


                int selectIndex = _platformManager.DeviceManager?.MicDevices.IndexOf(select) ?? -1;
                _liveRecorde = mgr.CreateRecorderPusher(string.Empty, selectIndex, _remoteDiagnosisManager.CurrentConferenceWindowHandle);

            }
            // A successful save deletes the cache folder, so it is created again here.
            if (!Directory.Exists(_recordFolderCachePath))
            {
                Directory.CreateDirectory(_recordFolderCachePath);
            }

            _liveRecorde.SetRecordParameter(_recordFolderCachePath, _maxSize, "ConsultationRecord", false);
            _liveRecorde.Record();
            this._startRecordTime = DateTime.Now.ToString("yyyyMMddHHmmss");
            // EndRecord is enabled and the label becomes Pause only after the patient name has
            // been awaited.
            var patientName = await this._viewModel.ParentViewModel.GetPatientName();
            _patientName = patientName;
            this.EndRecord.IsEnabled = true;
            Record.Content = TranslateHelper.Translate("Pause");
        }

        private void PauseRecord()
        {
            // Pause and Continue alternate, and both the recorder and the remote-diagnosis manager
            // are told the paused state. Any other label leaves everything unchanged.
            if (this.Record.Content == TranslateHelper.Translate("Pause"))
            {
                _liveRecorde?.PauseRecord(true);
                _remoteDiagnosisManager.SetIsPause(true);
                Record.Content = TranslateHelper.Translate("Continue");
            }
            else if (Record.Content == TranslateHelper.Translate("Continue"))
            {
                _liveRecorde?.PauseRecord(false);
                _remoteDiagnosisManager.SetIsPause(false);
                Record.Content = TranslateHelper.Translate("Pause");
            }
        }

        /// <summary>
        /// Asks for a target folder, checks free space, stops recording and copies the cached files
        /// there. The two flags decide, after the try block, whether the cache folder may be
        /// deleted.
        /// </summary>
        private async void SaveRecordVideo()
        {
            bool retried = false;
            bool failed = false;
            try
            {
                System.Windows.Forms.FolderBrowserDialog saveFileDlg = new System.Windows.Forms.FolderBrowserDialog();
                saveFileDlg.SelectedPath = string.IsNullOrEmpty(_remoteDiagnosisManager.ExportFilePath)
                    ? Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                    : _remoteDiagnosisManager.ExportFilePath;
                var dlg = saveFileDlg.ShowDialog();
                if (dlg == System.Windows.Forms.DialogResult.OK)
                {
                    // With less than 1 GiB free, pressing Ok on the prompt restarts the whole save
                    // from the dialog: the inner call saves and cleans up, and this call returns.
                    // Any other answer falls through and saves to the chosen folder anyway.
                    if (!this.CheckHardDisk(saveFileDlg.SelectedPath))
                    {
                        var chatTable = UIHelper.FindVisualParent<ChatTableWindow>(this);

                        if (this._uiManager.ShowMessageBox("Prompt", "InsufficientHardDiskSpace", MessageBoxButtonEnum.Ok, chatTable) == MessageBoxResult.Ok) 
                        { 
                            retried = true;
                            SaveRecordVideo();
                            return;
                        }
                     
                    }

                    _recordFolderSavePath = saveFileDlg.SelectedPath;
                    _remoteDiagnosisManager.ExportFilePath = _recordFolderSavePath;
                }
                else
                {
                    return;
                }
                // Recording stops only after a folder has been chosen.
                StopRecord();
                // Copying is skipped when the chosen folder is the cache folder itself.
                if (!string.IsNullOrEmpty(_recordFolderSavePath)&&_recordFolderSavePath!= _recordFolderCachePath)
                {
                    string consultationId = await this._remoteDiagnosisManager.GetConsulationInfoByRoomIdRequest(this._viewModel.ParentViewModel.RoomId);
                    // Without a consultation id the files are named with record.
                    var patientName = string.IsNullOrEmpty(consultationId) ? "record" : this._remoteDiagnosisManager.GetConsultationRecord(consultationId).PatientName;
                    string[] names = GetFileNames(_recordFolderCachePath);

                    // One cached file becomes name + start + .mp4. With several, files in
                    // FileComparer order get _1, _2 and so on, so three files give name + start +
                    // _1.mp4 through _3.mp4. Files of the same name are overwritten.
                    int filenameend = 1;
                    foreach (string name in names)
                    {
                        var videoname = patientName + _startRecordTime + ".mp4";
                        if (names.Length > 1)
                        {
                            videoname = patientName + _startRecordTime + "_" + filenameend + ".mp4";
                            filenameend++;
                        }
                        var recordpath = Path.Combine(_recordFolderSavePath, videoname);
                        File.Copy(name, recordpath, true);
                    }
                }
                
            }
            catch (Exception ex)
            {        
                Logger.WriteLineError($"MeetingLiveTalkingView StopRecord ex:{ex}");
                failed = true;
            }

            // A cancelled dialog returns before this, leaving the recording running. The cache
            // folder is not removed when saving threw: it then keeps the only copy of the
            // recording. The outer call of a retry leaves it in place.
            if (!retried && !failed)
            {
                try
                {
                    Directory.Delete(_recordFolderCachePath, true);
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"MeetingLiveTalkingView delete cache ex:{ex}");
                }
            }
        }

        private string[] GetFileNames(string recordFolderCachePath)
        {
            // Returns the full paths of the folder's files, sorted by FileComparer.
            DirectoryInfo info = new DirectoryInfo(recordFolderCachePath);
            FileComparer fileComparer = new FileComparer();
            FileInfo[] files = info.GetFiles();
            Array.Sort(files, fileComparer);
            string[] names = files.Select(f => f.FullName).ToArray();
            return names;
        }

        private async void StopRecord()
        {
            // Stops the recorder and puts the label, the EndRecord button and IsRecording back to
            // the not-recording state.
            _liveRecorde.StopRecord();
            this.Record.Content = TranslateHelper.Translate("ConsultationRecording");
            this.EndRecord.IsEnabled = false;
            this._viewModel.IsRecording =false;
        }

        private void EndRecord_Click(object sender, RoutedEventArgs e)
        {
            var chatTable = UIHelper.FindVisualParent<ChatTableWindow>(this);

            // Saving starts only after the user confirms ending the recording.
            if (this._uiManager.ShowMessageBox("Warning", "AreYouSureToEndRecording", MessageBoxButtonEnum.YesNo, chatTable) == MessageBoxResult.Yes)
            {
                SaveRecordVideo();
            }
        }
        /// <summary>
        /// Builds the drive root from the first character of the path, so C:\Videos gives C:\, and
        /// a path without a drive letter matches no drive and returns false. Free space is cut to
        /// whole GiB by integer division: 1.5 GiB gives 1 and passes, while 900 MiB gives 0 and
        /// fails.
        /// </summary>
        public bool CheckHardDisk(string selectPath)
        {
            var drive = selectPath.Substring(0, 1) + ":" + @"\";
            long TBit = 0;
            foreach (System.IO.DriveInfo Drive in System.IO.DriveInfo.GetDrives())
            {
                if (Drive.Name == drive)
                {
                    TBit = Drive.TotalFreeSpace / 1024 / 1024 / 1024;
                }
            }
            if (TBit >= 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
   
}
