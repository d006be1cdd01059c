/*
 * Abstract view model for a panel of export buttons. Each button pairs a storage medium (USB, DVD,
 * shared file server, DICOM server, RD server or FTP server) with an export usage. The constructor
 * builds nine such commands and restores their saved order from an ini file; the first two in that
 * order become the quick commands. While the panel is active, device-manager events and the Check
 * methods keep per-medium ready flags and status text current. Each button can run only when its
 * flag is set and the subclass reports a selection. Drag-and-drop reorders the buttons, OnCancel
 * writes the order back to the file, and every button action ends in the subclass's
 * OpenStoreWindow.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;

using Alsaren.Modules.ExamInfoModule;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.CustomEventArgs;
using Alsaren.Services.StorageVolumeService.Enums;
using Alsaren.Services.SystemServices;

namespace Alsaren.Presentation.ViewModels.Archive.Archive
{
    /// <summary>
    /// 存储卷
    /// </summary>
    public abstract class StorageEnhancedPanelViewModel : ModalUiViewModel
    {
        /// <summary>
        /// Stores the saved button order. SortCommands reads it and OnCancel rewrites it. It holds
        /// one section [MediasSetting] with a key Medias whose value is the commands' Description
        /// strings joined by semicolons.
        /// </summary>
        private readonly string _userExportMediasFile = System.IO.Path.Combine(ServiceManager.UserDefinedPath, "ExportMedias.ini");

        /// <summary>
        /// 所有的命令列表 ,即界面上所有按键((可拖动后配置可保存,不再是只读列表,保存至ExportMedias.ini文件中。
        /// </summary>
        private readonly ObservableCollection<ExportButtonCommand> _commands;

        /// <summary>
        /// 快捷命令列表((可拖动后配置可保存,不再是只读列表,保存至ExportMedias.ini文件中。
        /// </summary>
        private ObservableCollection<ExportButtonCommand> _quickCommands;

        /// <summary>
        /// 存储管理器
        /// </summary>
        private readonly IDeviceManager _deviceManager;
 

        /// <summary>
        /// Source of the DICOM, FTP and RD settings read by the Check methods.
        /// </summary>
        private readonly ISystemSettingManager _systemSettingManager;
        /// <summary>
        /// The ready flags below are written only by the Check methods and read by the OnVerify
        /// delegates. They stay false until OnActive first runs the checks, so every medium button
        /// is disabled before activation.
        /// </summary>
        private bool _isDvdReady;
        private bool _isUsbReady;
        private bool _isFileServerReady;
        private bool _isDicomServerReady;
        private bool _isRdServerReady;
        private bool _isFtpServerReady;
        /// <summary>
        /// 当前面板标题
        /// </summary>

        public string Title
        {
            get;
            private set;
        }

        /// <summary>
        /// 更多命令
        /// </summary>
        public ExportButtonCommand MoreCommand
        {
            get;
            private set;
        }
        
        /// <summary>
        /// 所有命令只读列表
        /// 仅提供读，不可写
        /// </summary>
        public ReadOnlyCollection<ExportButtonCommand> Commands
        {
            // A read-only wrapper over _commands, so reorders done on _commands show through it.
            // The view learns of them from RaisePropertyChanged on this property.
            get;
            private set;
        }

        /// <summary>
        /// 快捷命令只读列表（即界面上排位靠前的命令列表，前两个按键是backuptouse和backuptofile
        /// 仅提供读，不可写
        /// </summary>
        public ReadOnlyCollection<ExportButtonCommand> QuickCommands
        {
            // Replaced with a fresh snapshot on each ProvideQuickCommands call. A drag reorder
            // does not change it until ProvideQuickCommands runs again, as it does in OnCancel.
            get;
            private set;
        }

        #region 出图带存储

        /// <summary>
        /// 存储到USB
        /// </summary>
        public ExportButtonCommand StoreToUsb
        {
            get;
            private set;
        }

        /// <summary>
        /// 存储到文件服务器
        /// </summary>
        public ExportButtonCommand StoreToFileServer
        {
            get;
            private set;
        }
        /// <summary>
        /// 存储到DICOM服务器
        /// </summary>
        public ExportButtonCommand StoreToDicomServer
        {
            get;
            private set;
        }

        /// <summary>
        /// 存储到报告存储服务器
        /// </summary>
        public ExportButtonCommand StoreToRdServer
        {
            get;
            private set;
        }

        /// <summary>
        /// 存储到DVD
        /// </summary>
        public ExportButtonCommand StoreToDvd
        {
            get;
            private set;
        }

        /// <summary>
        /// 保存图像至USD
        /// </summary>
        public ExportButtonCommand SaveImagesToUsb
        {
            get;
            private set;
        }

        /// <summary>
        /// 保存图像至文件服务器
        /// </summary>
        public ExportButtonCommand SaveImagesToFileServer
        {
            get;
            private set;
        }

        /// <summary>
        /// 保存图像至DVD
        /// </summary>
        public ExportButtonCommand SaveImagesToDvd
        {
            get;
            private set;
        }

        /// <summary>
        /// 保存图像至FTP服务器
        /// </summary>
        public ExportButtonCommand SaveImagesToFtpServer
        {
            get;
            private set;
        }

        /// <summary>
        /// Bound to the view's drop handling. It receives an ItemDroppedEventArgs carrying the old
        /// and new positions.
        /// </summary>
        public Command ItemDroppedCommand { get; private set; }

        #endregion
 

        protected StorageEnhancedPanelViewModel()
        {
            // Both services are resolved once here, so they must already be registered when a
            // subclass is constructed.
            _deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            _systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();

            Title = "MoreStorageVolumnsOptions";

            // Cancel comes from ModalUiViewModel. This class's OnCancel override also persists the
            // button order.
            Cancel.Description = "Back";

            // Each command's name is its ExportMedia name, and each Store/SaveImages pair shares a
            // medium and a verify delegate. The Description values double as the tokens saved in
            // the ini file and matched in SortCommands, so renaming one needs the matching switch
            // case changed too.
            StoreToUsb = new ExportButtonCommand(
                ExportMedia.Usb.ToString(), OnStoreToUsb, OnVerifyStoreToUsb) { Description = "BackupToUsb", Icon = IconEnum.Usb };

            StoreToFileServer = new ExportButtonCommand(
                ExportMedia.SharedFileServer.ToString(), OnStoreToFileServer, OnVerifyStoreToFileServer) { Description = "BackupToFileServer", Icon = IconEnum.Refresh };

            StoreToDicomServer = new ExportButtonCommand(
                ExportMedia.DcmServer.ToString(), OnStoreToDicomServer, OnVerifyStoreToDicomServer) { Description = "UploadToDicomServer", Icon = IconEnum.Refresh };

            StoreToRdServer = new ExportButtonCommand(
                ExportMedia.vCloud.ToString(), OnStoreToRdServer, OnVerifyStoreToRdServer) { Description = "UploadToRdServer", Icon = IconEnum.Refresh };

            StoreToDvd = new ExportButtonCommand(
                ExportMedia.Dvd.ToString(), OnStoreToDvd, OnVerifyStoreToDvd) { Description = "BackupToDvd", Icon = IconEnum.Dvd };

            SaveImagesToUsb = new ExportButtonCommand(
                ExportMedia.Usb.ToString(), OnSaveImagesToUsb, OnVerifyStoreToUsb) { Description = "OnlySaveImagesToUsb", Icon = IconEnum.Usb };

            SaveImagesToFileServer = new ExportButtonCommand(
                ExportMedia.SharedFileServer.ToString(), OnSaveImagesToFileServer, OnVerifyStoreToFileServer) { Description = "OnlySaveImagesToFileServer", Icon = IconEnum.Refresh };

            SaveImagesToDvd = new ExportButtonCommand(
                ExportMedia.Dvd.ToString(), OnSaveImagesToDvd, OnVerifyStoreToDvd) { Description = "OnlySaveImagesToDvd", Icon = IconEnum.Dvd };

            SaveImagesToFtpServer = new ExportButtonCommand(
                ExportMedia.FtpServer.ToString(), OnSaveImagesToFtpServer, OnVerifyStoreToFtpServer) { Description = "OnlySaveImagesToFtpServer", Icon = IconEnum.Refresh };

            // Left out of _commands, so it is never reordered, saved or shown among the quick
            // commands. Its can-execute delegate is null, and its action is the virtual
            // OpenMoreOptionsWindow hook.
            MoreCommand = new ExportButtonCommand("MoreChoices", OpenMoreOptionsWindow, null) { Description = "MoreChoices", Icon = IconEnum.More };

            // Default order, used as-is when no ini file exists. In this order USB and file-server
            // backup take the two quick positions.
            _commands = new ObservableCollection<ExportButtonCommand>
                            {
                                StoreToUsb,
                                StoreToFileServer,
                                StoreToDvd,
                                StoreToDicomServer,
                                StoreToRdServer,
                                SaveImagesToUsb,
                                SaveImagesToFileServer,
                                SaveImagesToDvd,
                                SaveImagesToFtpServer
                            };
            Commands = _commands.AsReadOnly();

            ItemDroppedCommand = new Command("ItemDropped", OnItemDroppedCommandExecuted);
            // SortCommands must run first: ProvideQuickCommands picks commands by the
            // ShowPreference flag that SortCommands sets from the final order.
            Initialize();
        }

        /// <summary>
        /// Public, so it can be called again to reload the saved order and rebuild the quick
        /// commands.
        /// </summary>
        public void Initialize()
        {
            SortCommands();
            ProvideQuickCommands();
        }

        private void OnItemDroppedCommandExecuted(object obj)
        {
            var ide = obj as ItemDroppedEventArgs;
            // A move happens only when both positions are non-negative and differ. The renumbering
            // below still runs in every case.
            if (ide != null && ide.CurrentIndex >= 0 && ide.PreviousIndex >= 0 && ide.CurrentIndex != ide.PreviousIndex)
            {
                var previousIndex = ide.PreviousIndex;
                var currentIndex = ide.CurrentIndex;

                var txt = ide.Source as FrameworkElement;

                // The move is applied only when the dropped element's DataContext is an
                // ExportDataPanelViewModel.
                var viewmodle = txt.DataContext as ExportDataPanelViewModel;
                if (viewmodle != null)
                {
                    // Remove-then-Insert leaves the item at currentIndex in the final list. For
                    // A,B,C,D with previous 0 and current 2, removing A gives B,C,D, and inserting
                    // at 2 gives B,C,A,D.
                    var command = this._commands[previousIndex];
                    this._commands.Remove(command);
                    this._commands.Insert(currentIndex, command);
                }
            }

            // Renumbers from 1. Positions 1 and 2 get ShowPreference, which later marks them as
            // quick commands, and IndexFlag becomes "1", "2" and so on. This matches the loop in
            // SortCommands.
            var orderIndex = 1;
            foreach (var command in _commands)
            {
                command.ShowPreference = orderIndex < 3;
                command.IndexFlag = orderIndex.ToString();
                orderIndex++;
            }
            // Only Commands is refreshed here; QuickCommands keeps its old contents until
            // ProvideQuickCommands runs.
            base.RaisePropertyChanged(() => Commands);
        }

        private void SortCommands()
        {
            // Without the file the default order from the constructor stays, and only the
            // numbering below is applied.
            if (System.IO.File.Exists(_userExportMediasFile))
            {
                string medias = string.Empty;
                var loader = new ParameterMetaLoader();
                using (var stream = new System.IO.FileStream(_userExportMediasFile, System.IO.FileMode.Open))
                {
                    var defaultValueSections = loader.LoadDefaultValues(stream);
                    // The section name is matched with ordinal, case-sensitive string.Equals.
                    ParamDefaultValueSection section = defaultValueSections.FirstOrDefault(x => x != null && string.Equals(x.Name, "MediasSetting"));
                    if (section != null)
                    {
                        medias = section.Parameters.FirstOrDefault(x => string.Equals(x.Key, "Medias")).Value;
                    }
                }

                // If no MediasSetting section was found, medias stays empty. Split then yields one
                // empty token that matches no case, so the order is unchanged. Here index is the
                // target position for the current token.
                var tmpMedias = medias.Split(';');
                var index = 0;
                var tmpIndex = 0;
                ExportButtonCommand tmpCommand = null;
                foreach (var tmpMedia in tmpMedias)
                {
                    // tmpCommand and tmpIndex are cleared for each token, so a name that matches
                    // no case moves no command.
                    tmpIndex = -1;
                    tmpCommand = null;
                    switch (tmpMedia)
                    {
                        case "BackupToUsb":
                            tmpIndex = this._commands.IndexOf(this.StoreToUsb);
                            tmpCommand = this.StoreToUsb;
                            break;
                        case "BackupToFileServer":
                            tmpIndex = this._commands.IndexOf(this.StoreToFileServer);
                            tmpCommand = this.StoreToFileServer;
                            break;
                        case "BackupToDvd":
                            tmpIndex = this._commands.IndexOf(this.StoreToDvd);
                            tmpCommand = this.StoreToDvd;
                            break;
                        case "UploadToDicomServer":
                            tmpIndex = this._commands.IndexOf(this.StoreToDicomServer);
                            tmpCommand = this.StoreToDicomServer;
                            break;
                        case "UploadToRdServer":
                            tmpIndex = this._commands.IndexOf(this.StoreToRdServer);
                            tmpCommand = this.StoreToRdServer;
                            break;
                        case "OnlySaveImagesToUsb":
                            tmpIndex = this._commands.IndexOf(this.SaveImagesToUsb);
                            tmpCommand = this.SaveImagesToUsb;
                            break;
                        case "OnlySaveImagesToFileServer":
                            tmpIndex = this._commands.IndexOf(this.SaveImagesToFileServer);
                            tmpCommand = this.SaveImagesToFileServer;
                            break;
                        case "OnlySaveImagesToDvd":
                            tmpIndex = this._commands.IndexOf(this.SaveImagesToDvd);
                            tmpCommand = this.SaveImagesToDvd;
                            break;
                        case "OnlySaveImagesToFtpServer":
                            tmpIndex = this._commands.IndexOf(this.SaveImagesToFtpServer);
                            tmpCommand = this.SaveImagesToFtpServer;
                            break;
                    }

                    // The command already sits at this position, so it is left in place. With no
                    // match at all, IndexOf's -1 never equals index, and tmpCommand is null for
                    // unknown names.
                    if (index == tmpIndex)
                    {
                        index++;
                        continue;
                    }

                    if (tmpCommand != null)
                    {
                        // Swaps the named command into position index and moves the old occupant
                        // to the named command's former slot. For U,F,D and the token BackupToDvd
                        // at index 0: tmpIndex is 2; removing U gives F,D; inserting D at 0 gives
                        // D,F,D; writing U at 2 gives D,F,U. A repeated name is swapped again and
                        // ends at its later position. An unknown name still consumes a position,
                        // since index grows for it too.
                        if (index < this._commands.Count)
                        {
                            var command = this._commands[index];
                            this._commands.Remove(command);
                            this._commands.Insert(index, tmpCommand);
                            this._commands[tmpIndex] = command;
                        }
                    }
                    index++;
                }
            }
            // Same 1-based numbering as the drop handler; the first two positions become quick
            // commands. Keep both loops in step.
            var orderIndex = 1;
            foreach (var command in _commands)
            {
                command.ShowPreference = orderIndex < 3;
                command.IndexFlag = orderIndex.ToString();
                orderIndex++;
            }

            base.RaisePropertyChanged(() => Commands);
        }


        /// <summary>
        /// 校验USB数据是否正确可用
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool OnVerifyStoreToUsb(object arg)
        {
            // Each verify delegate combines the medium's ready flag with the subclass's selection
            // check. Both must be true for the button to run.
            return _isUsbReady && IsExportItemsSelected();
        }

        /// <summary>
        /// 校验文件服务器数据是否正确可用
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool OnVerifyStoreToFileServer(object arg)
        {
            return _isFileServerReady && IsExportItemsSelected();
        }

        /// <summary>
        /// 校验DICOM服务器数据是否正确可用
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool OnVerifyStoreToDicomServer(object arg)
        {
            return _isDicomServerReady && IsExportItemsSelected();
        }

        /// <summary>
        /// 校验报告存储服务器数据是否正确可用
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool OnVerifyStoreToRdServer(object arg)
        {
            return _isRdServerReady && IsExportItemsSelected();
        }

        /// <summary>
        /// 校验DVD数据是否正确可用
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool OnVerifyStoreToDvd(object arg)
        {
            return _isDvdReady && IsExportItemsSelected();
        }

        /// <summary>
        /// 校验FTP服务器数据是否正确可用
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool OnVerifyStoreToFtpServer(object arg)
        {
            return _isFtpServerReady && IsExportItemsSelected();
        }
        #region New Code

        /// <summary>
        /// 获取当前选择是否有可选项
        /// </summary>
        /// <returns></returns>
        protected abstract bool IsExportItemsSelected();

        /// <summary>
        /// 打开导出窗口父类
        /// </summary>
        /// <param name="media">存储媒介</param>
        /// <param name="usage">是否含转存图像</param>
        /// <param name="windowDescription"> </param>
        protected abstract void OpenStoreWindow(ExportMedia media, ExportMediaUsage usage, string windowDescription);

        /// <summary>
        /// 检查USB
        /// </summary>
        private void CheckUsb()
        {
            // Builds a status text listing each USB volume's free space, then sets the USB ready
            // flag. It does not raise CanExecuteChanged itself; OnActive (through UpdateStatus)
            // and the volume-change handler do that afterwards.
            var drivers = _deviceManager.RetrieveStorageVolumes(StorageVolumeType.USB);

            var remove = string.Empty;
            foreach (System.IO.DriveInfo volume in drivers.ToList())
            {
                try
                {
                    // Free bytes are divided by 1024 three times and formatted with two decimals
                    // in the current culture. For example, drive "E:\" with 16106127360 bytes free
                    // becomes "E: 15.00GB, ". A volume that throws is logged and left out of the
                    // text.
                    remove += string.Format("{0} {1}GB, ", volume.Name.TrimEnd('\\'), (volume.AvailableFreeSpace / 1024.0 / 1024.0 / 1024.0).ToString("f2", System.Globalization.CultureInfo.CurrentCulture));
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("CheckUsb exception:{0}", ex);
                }
            }
            // Ready when at least one returned volume reports IsReady, even if others are not.
            _isUsbReady = drivers.Count > 0 && drivers.Any(x => x.IsReady);

            // Both USB buttons share one status. The trailing ", " is stripped from the list, for
            // example "E: 15.00GB, F: 3.20GB".
            StoreToUsb.MediaStatus = SaveImagesToUsb.MediaStatus = _isUsbReady ? remove.TrimEnd().TrimEnd(',') : "NoUsbDiskStatusText";

        }
        /// <summary>
        /// 检查DVD
        /// </summary>
        private void CheckDvd()
        {
            // Unlike CheckUsb, this raises CanExecuteChanged on both DVD buttons itself, since it
            // also runs alone from the dispatcher.
            _isDvdReady = _deviceManager.IsDvdRecorderReady;
            StoreToDvd.MediaStatus = SaveImagesToDvd.MediaStatus =
            _isDvdReady ? "DvdDiskFound" : "NoDvdDiskStatusText";
            StoreToDvd.RaiseCanExecuteChanged();
            SaveImagesToDvd.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// 检查文件服务器
        /// </summary>
        private void CheckFileServer()
        {
            string remove;
            // With no network available, the flag is cleared and both file-server buttons show the
            // network status; the server path is not examined.
            if (!NetworkInterface.GetIsNetworkAvailable()) 
            {
                _isFileServerReady = false;
                    StoreToFileServer.MediaStatus = SaveImagesToFileServer.MediaStatus = remove = "NetworkNotConnect";
                return;
            }
            _isFileServerReady = !string.IsNullOrEmpty(_deviceManager.ServerPath);
            if (_isFileServerReady)
            {
                // Leading backslashes are trimmed and the path is split at its last backslash. For
                // "\\host\share" this gives "host" and "share", so the status reads "host, share".
                // A path with no backslash left falls through to the not-working status while
                // _isFileServerReady stays true.
                string path = _deviceManager.ServerPath.TrimStart('\\');
                var index = path.LastIndexOf('\\');
                if (index != -1)
                {
                    var ip = path.Substring(0, index);
                    var foldName = path.Substring(index + 1);
                    StoreToFileServer.MediaStatus = SaveImagesToFileServer.MediaStatus = remove = string.Format("{0}, {1}", ip, foldName);
                    return;
                }
            }
            StoreToFileServer.MediaStatus = SaveImagesToFileServer.MediaStatus = remove = "SharedFileServerNotWork";
        }

        /// <summary>
        /// 检查DICOM服务器
        /// </summary>
        private void CheckDicomServer()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                _isDicomServerReady = false;
                StoreToDicomServer.MediaStatus = "NetworkNotConnect";
                return;
            }
            var enable =
                _systemSettingManager.Parameters.TryGetItem("DICOMEnableStorage") as BoolParameter;
            // Requires both the DICOMEnableStorage setting to be true and the optional-feature
            // value to be exactly 1. A missing feature value defaults to 0.
            _isDicomServerReady = enable != null && enable.Value && (1 == ResourceManager.GetValue<int>("Product-OptionalFeatures", "DICOM export and storage, printer, worklist", 0));
            if (!_isDicomServerReady)
                StoreToDicomServer.MediaStatus = "Disabled";
            else
            {
                var title =
                    _systemSettingManager.Parameters.TryGetItem("DICOMStorageSCPTitle") as StringParameter;
                var ipAddress =
                    _systemSettingManager.Parameters.TryGetItem("DICOMStorageSCPAddress") as StringParameter;
                // If either setting is missing, MediaStatus keeps whatever text it had before.
                if (title != null && ipAddress != null)
                {
                    StoreToDicomServer.MediaStatus = String.Format("{0}, {1}", ipAddress.Value, title.Value);
                }
            }
        }

        /// <summary>
        /// 检查FTP服务器
        /// </summary>
        private void CheckFtpServer()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                _isFtpServerReady = false;
                SaveImagesToFtpServer.MediaStatus = "NetworkNotConnect";
                return;
            }
            var enable = _systemSettingManager.Parameters.TryGetItem("FTPEnable") as BoolParameter;
            // Same two conditions as DICOM, using the FTP enable setting and the FTP feature
            // value.
            _isFtpServerReady = enable != null && enable.Value && (1 == ResourceManager.GetValue<int>("Product-OptionalFeatures", "Transfer image to FTP server", 0));
            if (!_isFtpServerReady)
                SaveImagesToFtpServer.MediaStatus = "Disabled";
            else
            {
                var host = _systemSettingManager.Parameters.TryGetItem("FTPHost") as StringParameter;
                var folder = _systemSettingManager.Parameters.TryGetItem("FTPFolder") as StringParameter;
                if (host != null && folder != null)
                {
                    SaveImagesToFtpServer.MediaStatus = string.Format("{0}, {1}", host.Value, folder.Value);
                }
            }
        }

        /// <summary>
        /// 检查报告存储服务器
        /// </summary>
        private void CheckRdServer()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                _isRdServerReady = false;
                StoreToRdServer.MediaStatus = "NetworkNotConnect";
                return;
            }
            var enable = _systemSettingManager.Parameters.TryGetItem("RdEnable") as BoolParameter;
            // Unlike DICOM and FTP, the RD server depends only on its enable setting, with no
            // optional-feature check.
            _isRdServerReady = enable != null && enable.Value;
            if (!_isRdServerReady)
            {
                StoreToRdServer.MediaStatus = "Disabled"; return;
            }

            var tipSend = true;
            var rdServers = _systemSettingManager.Parameters.TryGetItem("RdServers") as StringParameter;
            if (rdServers != null)
            {
                // RdServers holds semicolon-separated records of seven comma-separated fields;
                // records with any other count are skipped. The first record whose seventh field
                // parses as true supplies the status, showing its second field, then its first.
                // For example, "A,B,c,d,e,f,true" gives "B, A".
                var servers = rdServers.Value.Split(';');
                foreach (var server in servers)
                {
                    var fields = server.Split(',');
                    if (fields.Length != 7) continue;
                    var isDefault = bool.Parse(fields[6]);
                    if (!isDefault) continue;

                    tipSend = false;
                    StoreToRdServer.MediaStatus = String.Format("{0}, {1}", fields[1], fields[0]);
                    break;
                }
            }

            if (!tipSend) return;
            // Fallback when no default record was found. The second, then the first comma field of
            // RdDefaultServer is shown in the same order.
            var defaultRdServer = _systemSettingManager.Parameters.TryGetItem("RdDefaultServer") as StringParameter;
            if (defaultRdServer != null)
            {
                var result = defaultRdServer.Value.Split(',');
                StoreToRdServer.MediaStatus = String.Format("{0}, {1}", result[1], result[0]);
            }
        }

        /// <summary>
        /// Makes every command re-query its can-execute. Subclasses can call it when the result of
        /// IsExportItemsSelected changes.
        /// </summary>
        protected void UpdateStatus()
        {
            foreach (var command in _commands)
            {
                command.RaiseCanExecuteChanged();
            }
        }

        #endregion

        /// <summary>
        /// 构造属于自己的命令列表
        /// </summary>
        private void ProvideQuickCommands()
        {
            // Builds a new collection rather than clearing the old one. The view rebinds through
            // the property change raised below.
            this._quickCommands = new ObservableCollection<ExportButtonCommand>();
            QuickCommands = _quickCommands.AsReadOnly();
            // 选择Reorder所至的项目
            _quickCommands.AddRange(_commands.Where(x => x.ShowPreference));
            base.RaisePropertyChanged(() => QuickCommands);
        }

        #region 出图带存储

        /// <summary>
        /// 存储到USB
        /// </summary>
        /// <param name="obj"></param>
        private void OnStoreToUsb(object obj)
        {
            // Each action passes its medium, a usage and its own Description as the window
            // description. Store to USB, DVD or file server uses ExportDataOnly; DICOM and RD use
            // ExportDataAndImage; every SaveImages action uses ExportImageOnly.
            OpenStoreWindow(ExportMedia.Usb, ExportMediaUsage.ExportDataOnly, this.StoreToUsb.Description);
        }
        /// <summary>
        /// 存储到DVD
        /// </summary>
        /// <param name="obj"></param>
        private void OnStoreToDvd(object obj)
        {
            OpenStoreWindow(ExportMedia.Dvd, ExportMediaUsage.ExportDataOnly, this.StoreToDvd.Description);
        }

        /// <summary>
        /// 存储到文件服务器
        /// </summary>
        /// <param name="obj"></param>
        private void OnStoreToFileServer(object obj)
        {
            OpenStoreWindow(ExportMedia.SharedFileServer, ExportMediaUsage.ExportDataOnly, this.StoreToFileServer.Description);
        }

        /// <summary>
        /// 存储到DICOM服务器
        /// </summary>
        /// <param name="obj"></param>
        private void OnStoreToDicomServer(object obj)
        {
            OpenStoreWindow(ExportMedia.DcmServer, ExportMediaUsage.ExportDataAndImage, this.StoreToDicomServer.Description);
        }

        /// <summary>
        /// 存储到报告存储服务器
        /// </summary>
        /// <param name="obj"></param>
        private void OnStoreToRdServer(object obj)
        {
            OpenStoreWindow(ExportMedia.vCloud, ExportMediaUsage.ExportDataAndImage, this.StoreToRdServer.Description);
        }
        /// <summary>
        /// 保存图像至USB
        /// </summary>
        /// <param name="obj"></param>
        private void OnSaveImagesToUsb(object obj)
        {
            OpenStoreWindow(ExportMedia.Usb, ExportMediaUsage.ExportImageOnly, this.SaveImagesToUsb.Description);
        }
        /// <summary>
        /// 保存图像至文件服务器
        /// </summary>
        /// <param name="obj"></param>
        private void OnSaveImagesToFileServer(object obj)
        {
            OpenStoreWindow(ExportMedia.SharedFileServer, ExportMediaUsage.ExportImageOnly, this.SaveImagesToFileServer.Description);
        }
        /// <summary>
        /// 保存图像至DVD
        /// </summary>
        /// <param name="obj"></param>
        private void OnSaveImagesToDvd(object obj)
        {
            OpenStoreWindow(ExportMedia.Dvd, ExportMediaUsage.ExportImageOnly, this.SaveImagesToDvd.Description);
        }

        /// <summary>
        /// 保存图像至FTP服务器
        /// </summary>
        /// <param name="obj"></param>
        private void OnSaveImagesToFtpServer(object obj)
        {
            OpenStoreWindow(ExportMedia.FtpServer, ExportMediaUsage.ExportImageOnly, this.SaveImagesToFtpServer.Description);
        }

        #endregion

        /// <summary>
        /// OnCancel
        /// </summary>
        /// <param name="obj"></param>
        protected override void OnCancel(object obj)
        {
            // Leaving the panel rebuilds the quick commands from the current order, then replaces
            // the ini file with that order.
            base.OnCancel(obj);
            this.ProvideQuickCommands();

            if (System.IO.File.Exists(_userExportMediasFile))
            {
                System.IO.File.Delete(_userExportMediasFile);
            }

            // With the default order this yields "BackupToUsb;BackupToFileServer;BackupToDvd;…".
            // The final semicolon is trimmed before writing, and the tokens are the ones
            // SortCommands matches.
            var medias = this._commands.Aggregate(string.Empty, (current, commnad) => current + string.Format("{0};", commnad.Description));


            // WriteThrough asks the OS to push writes through to the disk. The single section and
            // key written below are the layout SortCommands reads back.
            using (var fileStream = new System.IO.FileStream(_userExportMediasFile, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite, 65536, System.IO.FileOptions.WriteThrough))
            {
                using (var writer = new System.IO.StreamWriter(fileStream))
                {
                    writer.WriteLine("[{0}]", "MediasSetting");
                    writer.WriteLine("{0} = {1}", "Medias", medias.TrimEnd(';'));
                    writer.Flush();
                }

            }
           
        }
   

        /// <summary>
        /// Subscribes to device changes, then runs every medium check. UpdateStatus comes last so
        /// all buttons re-query their can-execute with the fresh flags.
        /// </summary>
        public override void OnActive()
        {
            base.OnActive();
            _deviceManager.StorageVolumeChanged += OnStorageVolumeManagerVolumeStateChanged;
            _deviceManager.DvdRecorderReadyChanged += DeviceManagerOnDvdRecorderReadyChanged;

            CheckUsb();
            CheckDvd();
            CheckFileServer();
            CheckDicomServer();
            CheckFtpServer();
            CheckRdServer();
            UpdateStatus();
            
        }

        /// <summary>
        /// Must mirror OnActive. Activating twice without this would attach each handler twice and
        /// run every check twice per event.
        /// </summary>
        public override void OnDeActive()
        {
            _deviceManager.StorageVolumeChanged -= OnStorageVolumeManagerVolumeStateChanged;
            _deviceManager.DvdRecorderReadyChanged -= DeviceManagerOnDvdRecorderReadyChanged;
            base.OnDeActive();
        }

        /// <summary>
        /// DVD状态修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void DeviceManagerOnDvdRecorderReadyChanged(object sender, EventArgs eventArgs)
        {
            // The DVD check is queued on the main dispatcher at background priority, so it runs
            // later on that thread rather than on the raising thread.
            ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background, (Action)CheckDvd);
        }

        /// <summary>
        /// 卷状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnStorageVolumeManagerVolumeStateChanged(object sender, StorageVolumeEventArgs e)
        {
            // A USB change refreshes both USB buttons. A network change rechecks and refreshes the
            // file, DICOM, RD and FTP servers. A CD-ROM change calls CheckDvd, which raises
            // CanExecuteChanged itself.
            if (e.StorageVolumeType == StorageVolumeType.USB)
            {
                CheckUsb();
                StoreToUsb.RaiseCanExecuteChanged();
                SaveImagesToUsb.RaiseCanExecuteChanged();
            }
            else if (e.StorageVolumeType == StorageVolumeType.Network)
            {
                CheckFileServer();
                StoreToFileServer.RaiseCanExecuteChanged();
                SaveImagesToFileServer.RaiseCanExecuteChanged();

                CheckDicomServer();
                StoreToDicomServer.RaiseCanExecuteChanged();

                CheckRdServer();
                StoreToRdServer.RaiseCanExecuteChanged();

                CheckFtpServer();
                SaveImagesToFtpServer.RaiseCanExecuteChanged();
            }
            else if (e.StorageVolumeType == StorageVolumeType.CDRom)
            {
                CheckDvd();
            }
        }

        /// <summary>
        /// MoreCommand's action. It does nothing here; subclasses override it to open their own
        /// window.
        /// </summary>
        protected virtual  void OpenMoreOptionsWindow(object obj)
        {

        }
    }
}
