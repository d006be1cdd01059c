/*
 * Code-behind for the account detail view that handles logging off and managing the current
 * account's signature image. Logging off asks for confirmation, turns off auto-login on the
 * last-login profile, calls the login manager and, on cart-system builds, restarts the app.
 * Uploading and modifying share one path: a file dialog feeds UploadOrModifySignature, which
 * checks that the file loads as an image, checks size limits, stores its bytes on the current
 * account detail and hands the path to the account manager. Deletion goes through a confirmation
 * and the account manager, and SetButtonVisible keeps the three signature buttons in step with
 * whether a signature token exists.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;
using FileHelper = Alsaren.vCloud.Common.Client.Shared.Common.Utilities.FileHelper;

namespace vCloud.Windows.Views.Account
{
    /// <summary>
    /// AccountDetailView.xaml  
    /// </summary>
    public partial class AccountDetailView
    {
        /// <summary>
        /// The size limits are passed to FileHelper's max and min file size checks and shown in the
        /// hint text; the pixel limits bound the scaled copy made by TransformImageSize.
        /// </summary>
        private const int ImageMaxSize = 4;
        private const int ImageMinSize = 0;
        private const int ImageMaxWidth = 160;
        private const int ImageMaxHeight = 60;

        /// <summary>
        /// Both managers are fetched once in the constructor and read by the handlers below.
        /// </summary>
        private IAccountManager accountManager;
        private IUIManager uIManager;
        public AccountDetailView()
        {
            InitializeComponent();
            // Upload starts visible; SetButtonVisible adjusts it once a data context arrives.
            SignatureUploadButton.Visibility = Visibility.Visible;
            DataContextChanged += OnDataConextChanged;

            accountManager = AppManager.Instance.GetManager<IAccountManager>();
            uIManager = AppManager.Instance.GetManager<IUIManager>();
        }

        private void OnDataConextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetButtonVisible();
        }

        /// <summary>
        /// sign out
        /// </summary>
        private async void OnClickLoffOff(object sender, RoutedEventArgs e)
        {
            try
            {
                // Anything other than Ok on the confirmation ends the handler before any setting
                // is changed.
                if (uIManager.ShowMessageBox("Warning", "LogOffConfirm", MessageBoxButtonEnum.OkCancel) != Alsaren.vCloud.Common.Client.Shared.Common.Enums.MessageBoxResult.Ok)
                {
                    return;
                }
                var config = AppManager.Instance.GetManager<ILocalDataManager>();
                var accountProfileConfig = config.AccountProfileConfig;
                // The null-conditional chain makes a missing config or profile skip the auto-login
                // reset instead of throwing; the reset is stored before logging off so the next
                // start does not sign in automatically.
                var profileOfLastLogin = accountProfileConfig?.AccountProfileItem?.ProfileOfLastLogin;
                if (profileOfLastLogin != null)
                {
                    profileOfLastLogin.AutoLogin = false;
                    config.Store(accountProfileConfig);
                }
                var logoffStatus = await AppManager.Instance.GetManager<ILoginManager>().LogOffAsync();
                // A failed logoff only shows a hint; the restart check below still runs.
                if (logoffStatus != LogoffStatus.Success)
                {
                    uIManager.ShowHintMessage("LogoffFailed");
                }

                //商业化系统中注销需要自动重启
                if (AppManager.Instance.GetManager<IClientConfigurationManager>().IsCartSystemVersion)
                {
                    Helpers.AppRestartHelper.Restart();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed because an async void handler has no caller
                // to rethrow to.
                Logger.WriteLineError($"Logoff ex:{ex}");
            }
        }

        private void SignatureUploadButton_Click(object sender, RoutedEventArgs e)
        {
            // Multiselect is enabled, but only FileName, the first selected file, is passed on.
            var openFileChoose = new OpenFileDialog
            {
                Filter = TranslateHelper.Translate("ImageMessage") + "|*.png;*.jpg;*.jpeg;*.bmp",
                Multiselect = true
            };

            var result = openFileChoose.ShowDialog();
            if (result == true)
            {
                string fileName = openFileChoose.FileName;
                UploadOrModifySignature(fileName);
            }
        }

        private void ModifySignatureButton_Click(object sender, RoutedEventArgs e)
        {
            // Same dialog and flow as SignatureUploadButton_Click; modify and upload end in the
            // same UploadOrModifySignature call.
            var openFileChoose = new OpenFileDialog
            {
                Filter = TranslateHelper.Translate("ImageMessage") + "|*.png;*.jpg;*.jpeg;*.bmp",
                Multiselect = true
            };

            var result = openFileChoose.ShowDialog();
            if (result == true)
            {
                string fileName = openFileChoose.FileName;
                UploadOrModifySignature(fileName);
            }
        }

        private async void DeleteSignatureButton_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxWindow messageBoxWindow = new MessageBoxWindow(TranslateHelper.Translate("Prompt"), TranslateHelper.Translate("IfDeleteSignature"), MessageBoxButtonEnum.OkCancel);
            var result = messageBoxWindow.Show();
            // Only Ok deletes; the buttons are refreshed after the awaited delete so they reflect
            // the token left on the current account detail.
            if (result == Alsaren.vCloud.Common.Client.Shared.Common.Enums.MessageBoxResult.Ok)
            {
                await DeleteSignatureFromLocaldbAndClouddbAndLocalfile(accountManager.CurrentAccountDetail.SignatureImageToken);
                SetButtonVisible();
            }
        }

        private async void SaveSignatureImageToLocalAndServerAndDb(string _filePath)
        {
            try
            {
                // An empty path skips the upload and the button refresh alike.
                if (!string.IsNullOrEmpty(_filePath))
                {
                    try
                    {
                        var result = await accountManager.ChangeAccountSignatureAsync(_filePath);
                        if (result)
                        {
                            _filePath = string.Empty;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Upload failures are logged here so that SetButtonVisible below still
                        // runs and shows whatever token the account detail now holds.
                        Logger.WriteLineError($"Upload signature failed,ex：{ex}");
                    }

                    //update button visibility
                    SetButtonVisible();
                }
            }
            catch (Exception exp)
            {
                Logger.WriteLineError($"OnClickUpload error :{exp}");
            }
        }

        private void SetButtonVisible()
        {
            try
            {
                // Any non-empty signature token counts as an existing signature, so upload is
                // hidden and delete and modify are shown; a null manager, detail or token, or an
                // empty token, gives the reverse.
                if (accountManager?.CurrentAccountDetail?.SignatureImageToken != null && accountManager?.CurrentAccountDetail?.SignatureImageToken?.Length > 0)
                {
                    SignatureUploadButton.Visibility = Visibility.Collapsed;
                    DeleteSignatureButton.Visibility = Visibility.Visible;
                    ModifySignatureButton.Visibility = Visibility.Visible;
                }
                else
                {
                    SignatureUploadButton.Visibility = Visibility.Visible;
                    DeleteSignatureButton.Visibility = Visibility.Collapsed;
                    ModifySignatureButton.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                // Logs whether the account detail was null and the token value alongside the
                // exception.
                Logger.WriteLineError($"AccountDetailView SetButtonVisible accountManager.CurrentAccountDetail is null:{accountManager.CurrentAccountDetail == null} accountManager.CurrentAccountDetail.SignatureImageToken:{accountManager?.CurrentAccountDetail?.SignatureImageToken}, ex:{ex}");
            }
        }

        private bool ImageSize(string fileName)
        {
            // The size checks run first and return false with a hint, stopping the upload; an
            // image over 160 by 60 pixels still returns true, with a scaled copy kept in newByte.
            if (FileHelper.HasExceededMaxFileSize(fileName, ImageMaxSize))
            {
                uIManager.ShowHintMessage(string.Format(TranslateHelper.Translate("ExceededMaxImageSize"), ImageMaxSize));
                return false;
            }
            if (FileHelper.HasExceededMinFileSize(fileName, ImageMinSize))
            {
                uIManager.ShowHintMessage(string.Format(TranslateHelper.Translate("ExceededMinImageSize"), ImageMinSize));
                return false;
            }
            var bitmap = new System.Drawing.Bitmap(fileName);
            int width = bitmap.Size.Width;
            int height = bitmap.Size.Height;
            if (width > ImageMaxWidth || height > ImageMaxHeight)
            {
                newByte = TransformImageSize(width, height);
            }

            return true;
        }

        private void UploadOrModifySignature(string fileName)
        {
            // The file must load as an image before the size checks open it as a Bitmap, and
            // SmallSignature is set from the original file bytes before the save starts.
            if (IsRealImage(fileName))
            {
                if (ImageSize(fileName))
                {
                    accountManager.CurrentAccountDetail.SmallSignature = System.IO.File.ReadAllBytes(fileName);
                    // Not awaited: SaveSignatureImageToLocalAndServerAndDb is async void, so this
                    // method returns before the upload finishes.
                    SaveSignatureImageToLocalAndServerAndDb(fileName);
                }
            }
            else
            {
                uIManager.ShowHintMessage(string.Format(TranslateHelper.Translate("NotImage")));
            }
        }

        private async Task DeleteSignatureFromLocaldbAndClouddbAndLocalfile(string imagePath)
        {
            try
            {
                // An empty token skips the manager call; failures are logged, not reported to the
                // user.
                if (!string.IsNullOrEmpty(imagePath))
                {
                    try
                    {
                        var result = await accountManager.DeleteSignatureFromLocaldbAndClouddbAndLocalfile(imagePath);
                        if (result)
                        {
                            imagePath = string.Empty;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError($"Delete signature failed,ex：{ex}");
                    }
                }

            }
            catch (Exception exp)
            {
                Logger.WriteLineError($"OnClickDelete error :{exp}");
            }
        }

        /// <summary>
        /// Holds the output of the last TransformImageSize call made by ImageSize; starts as a
        /// one-byte array.
        /// </summary>
        public byte[] newByte = new byte[1];

        public byte[] TransformImageSize(float width, float height)
        {
            var newSize = new System.Drawing.Size
            {
                Width = ImageMaxWidth,
                Height = ImageMaxHeight
            };

            float smaller = 0f;
            float widthPicture = 0f;
            float heightPicture = 0f;

            // Takes the smaller of the two scale ratios so both sides fit the 160 by 60 box with
            // the aspect kept; for example, 400 by 100 gives ratios 0.4 and 0.6, so 0.4 and a 160
            // by 40 bitmap.
            widthPicture = newSize.Width / width;
            heightPicture = newSize.Height / height;

            if (heightPicture < widthPicture)
            {
                smaller = heightPicture;
            }
            else
            {
                smaller = widthPicture;
            }
            //create a new bitmap
            int w = (int)(width * smaller);
            int h = (int)(height * smaller);
            var bmp = new System.Drawing.Bitmap(w, h);
            //create memory stream which store bitmap byte
            var ms = new System.IO.MemoryStream();
            //save bitmap data to memorystream.
            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            //return bitmap data in byte
            var bmpArr = ms.GetBuffer();
            ms.Close();
            return bmpArr;
        }


        // 判断文件是否是真实的图片格式
        public static bool IsRealImage(string path)
        {
            try
            {
                // Any exception from loading, such as an unsupported format or a missing file,
                // makes the method return false.
                System.Drawing.Image.FromFile(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }
    }
}
