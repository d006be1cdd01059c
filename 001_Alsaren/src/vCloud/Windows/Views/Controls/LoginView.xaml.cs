/*
 * Code-behind for the log-on control. It shows or hides buttons to suit the build, runs the log-on
 * command when Enter is pressed, and drives an on-screen keyboard when
 * AppManager.IsVelrilorService is set. Loaded subscribes to the login manager's Login event and
 * creates the keyboard window, and Unloaded undoes both, so the two must stay paired. PasswordType
 * is the shared state that tells the keyboard handlers which field receives input, and an empty
 * value lets the delayed hide close the keyboard. After a successful or offline log-on in a
 * Carotid or all-in-one build, it can open a change-password page and then a secret-question page.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Windows.CartSystem.Network;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels;
using vCloud.Windows.Helpers;
// (no vCloud.Windows.Views.Dialogs namespace: nothing here uses a dialog of its)
using System.IO;
using vCloud.Windows.Displayers.CarotidDisplayer.LicenseRegist;
using System.Windows.Media;
using System.Reflection;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// LoginView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginView
    {
        /// <summary>
        /// Page navigator used by every button handler and by the post-log-on flow; it is assigned
        /// partway through the constructor, and nothing earlier in the constructor uses it.
        /// </summary>
        private readonly IUIManager _uiManager;
        /// <summary>
        /// Supplies MainDispatcher, which returns keyboard callbacks and work from the pool thread
        /// to the UI thread.
        /// </summary>
        private readonly IPlatformManager platformManager;
        /// <summary>
        /// Read once in the constructor. Together with OemHelper.IsCarotid it decides whether
        /// OnLogin continues and whether the question-based recovery buttons show.
        /// </summary>
        private bool _isAllInOneVersion;
        private int IndexLogin = 0;
        public bool IfFocusPasswd = false;
        private VirtualKeyboard virtualKeyboardView;
        /// <summary>
        /// Raised for each KeyDown on any Window, because onKeyDown is registered as a class
        /// handler for Window. Being static, it is not tied to one LoginView.
        /// </summary>
        public static event Action<KeyEventArgs> OnKeyDown;
        /// <summary>
        /// Last key seen by the class handler, from whichever window raised it.
        /// </summary>
        public Key key = new Key();
        private int i = 0;
        /// <summary>
        /// Host window found on Loaded; it is reused as Owner whenever the keyboard window is
        /// rebuilt.
        /// </summary>
        private Window parent;
        /// <summary>
        /// Holds nameof the field acting as keyboard target, or empty, and is set only in
        /// IsVelrilorService mode. Before any focus it is null, which the Enter handler and the
        /// delayed hide treat the same as empty.
        /// </summary>
        private string PasswordType;
        /// <summary>
        /// The placeholder is this space followed by the translated "Account", and both focus
        /// handlers compare text against exactly that string.
        /// </summary>
        private string stringnull = " ";
        /// <summary>
        /// Runs when the on-screen keyboard closes. It is queued on the main dispatcher with
        /// BeginInvoke rather than run inline. If the password box was the target, the caret moves
        /// to the end; otherwise keyboard focus is cleared.
        /// </summary>
        private void VirtualKeyboardViewModel_OnCloseKeyboardHandler(object sender, EventArgs e)
        {
            platformManager.MainDispatcher.BeginInvoke(new Action(() =>
            {
                if (PasswordType == nameof(LoginPasswordBox))
                {
                    var meth = LoginPasswordBox.GetType().GetMethod("Select", BindingFlags.NonPublic | BindingFlags.Instance); // 获取指定名称的自定义非公共方法
                    // The arguments are the start (the password length) and a length of 0, so a
                    // 6-character password gives Select(6, 0): the caret sits after the last
                    // character with nothing selected. If the lookup found nothing, ?. skips the
                    // call.
                    meth?.Invoke(LoginPasswordBox, new object[] { (int)LoginPasswordBox.Password.Length, 0 }); // 调用方法的参数设置
                }
                else
                {
                    // The verification code field, or no target, just loses focus here.
                    Keyboard.ClearFocus();
                }
            }));
        }
        /// <summary>
        /// Class handler for every Window's KeyDown. It re-raises the args through the static
        /// OnKeyDown event and stores the key.
        /// </summary>
        private void onKeyDown(object sender, KeyEventArgs e)
        {
            if (OnKeyDown != null)
                OnKeyDown(e);
            key = e.Key;
        }

        public LoginView()
        {
            InitializeComponent();
            platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            // The handler is registered for the Window class, so it sees key presses in every
            // window, not just the one hosting this view.
            EventManager.RegisterClassHandler(typeof(Window), UIElement.KeyDownEvent, new KeyEventHandler(onKeyDown));
            // In Chinese the recover-password column gets star width and shares the leftover
            // space; other languages keep the XAML width.
            if (TranslateHelper.CurrentLanguage == "Chinese")
            {
                var width = new GridLength(1, GridUnitType.Star);
                this.RecoverPwdColumnDefinition.Width = width;
            }

            _isAllInOneVersion = AppManager.Instance.GetManager<Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.IClientConfigurationManager>().IsAllInOneVersion;
            // Most controls exist twice (with and without a 2 suffix), so both copies are set
            // together. Question-based recovery shows when either the Carotid or the all-in-one
            // condition holds.
            if (OemHelper.IsCarotid)
            {
                this.serverSettingBtn.Visibility = Visibility.Hidden;
                this.serverSettingBtn2.Visibility = Visibility.Hidden;
                this.RecoverPasswordByQuestionButton.Visibility = Visibility.Visible;
                this.RecoverPasswordByQuestionButton2.Visibility = Visibility.Visible;
            }

            if (_isAllInOneVersion)
            {
                this.RecoverPasswordByQuestionButton.Visibility = Visibility.Visible;
                this.RecoverPasswordByQuestionButton2.Visibility = Visibility.Visible;
            }

            // Queued at Background priority, so the focus request runs only after higher-priority
            // dispatcher work such as layout has finished.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Keyboard.Focus(CmbAccountName2); }));

            _uiManager = AppManager.Instance.GetManager<IUIManager>();

            // Cart-system builds show the network and auto-start buttons and use SettingName2 in
            // place of SettingName.
            if (AppManager.Instance.GetManager<IClientConfigurationManager>().IsCartSystemVersion)
            {
                this.NetworkSettingBtn.Visibility = Visibility.Visible;
                this.AutoStartUpBtn.Visibility = Visibility.Visible;
                this.NetworkSettingBtn2.Visibility = Visibility.Visible;
                this.AutoStartUpBtn2.Visibility = Visibility.Visible;
                this.SettingName.Visibility = Visibility.Collapsed;
                this.SettingName2.Visibility = Visibility.Visible;
            }
            else
            {
                this.SettingName.Visibility = Visibility.Visible;
                this.SettingName2.Visibility = Visibility.Collapsed;
            }
            // Inlines are cleared first, so the translated title replaces the XAML content instead
            // of being added after it.
            this.DocTitleOfUsageProtocol.Inlines.Clear();
            this.DocTitleOfPrivacyPolicy.Inlines.Clear();
            this.DocTitleOfUsageProtocol.Inlines.Add(TranslateHelper.Translate("DocTitleOfUsageProtocol"));
            this.DocTitleOfPrivacyPolicy.Inlines.Add(TranslateHelper.Translate("DocTitleOfPrivacyPolicy"));
        }

        /// <summary>
        /// Each call adds one subscription, so every call must be paired with UnRegisterLoginEvent.
        /// </summary>
        public void RegisterLoginEvent()
        {
            var loginManager = AppManager.Instance.GetManager<ILoginManager>();
            loginManager.Login += this.OnLogin;
        }

        public void UnRegisterLoginEvent()
        {
            var loginManager = AppManager.Instance.GetManager<ILoginManager>();
            loginManager.Login -= this.OnLogin;
        }

        /// <summary>
        /// Handles every log-on result. It first re-enables the view with a synchronous Invoke
        /// whatever the outcome, and continues only in Carotid or all-in-one builds. On a first
        /// log-on it opens the change-password page with ShowSecretQuestionPage as its callback, so
        /// the question page follows once the password is changed. The returned page tasks are not
        /// awaited.
        /// </summary>
        private void OnLogin(object sender, LoginArgs loginArgs)
        {
            this.platformManager.MainDispatcher.Invoke(new Action(() =>
            {
                this.IsEnabled = true;
            }));

            //只有颈动脉系统和一体机要显示该界面
            if (!OemHelper.IsCarotid && !_isAllInOneVersion)
            {
                return;
            }


            // A failed online log-on has neither flag set and stops here.
            if (loginArgs.IsOffLine || loginArgs.LoginStatus == LoginStatus.Success)
            {
                if (AppManager.Instance.GetManager<IClientConfigurationManager>().IsFirstLogin)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        _uiManager.ShowPageAsync<IAlterPasswordPageViewModel>(new AlterPasswordViewModel(ShowSecretQuestionPage, true), false, false);
                    }));
                    return;
                }
                else
                {
                    ShowSecretQuestionPage();
                }
            }
        }

        /// <summary>
        /// Opens the secret-question page only if no answer file exists for the typed account.
        /// Dispatcher.Invoke lets this be called as the password page's callback from any thread.
        /// </summary>
        private void ShowSecretQuestionPage()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (!IsSecretQuestionExit())
                {
                    _uiManager.ShowPageAsync<ISecretQuestionPageViewModel>(new SecretQuestionPageViewModel());
                }
            }));
        }

        /// <summary>
        /// Enter runs LoginCommand only when the DataContext is a LoginPageViewModel. In
        /// IsVelrilorService mode, while a keyboard target is set, any other key is marked handled
        /// for the rest of its route.
        /// </summary>
        private void LoginView_OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Logger.WriteLineInfo("Key.Enter on Login window");
                if (this.DataContext is LoginPageViewModel viewModel)
                {
                    viewModel.LoginCommand.Execute(null);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(PasswordType) && AppManager.IsVelrilorService)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Copy, cut and paste are marked handled at the preview stage, before the password box
        /// runs them.
        /// </summary>
        private void LoginPasswordBox_OnPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Copy ||
                e.Command == ApplicationCommands.Cut ||
                e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The register and recover-password windows make their own view models; the log-on page stays as it is
        /// under them.
        /// </summary>
        private async void BtnRegister_OnClick(object sender, RoutedEventArgs e)
        {
            await _uiManager.ShowPageAsync<IRegisterAccountViewModel>(null, false, false);
        }

        private async void RecoverPassword_OnClick(object sender, RoutedEventArgs e)
        {
            await _uiManager.ShowPageAsync<IRecoverPasswordPageViewModel>(null, false, false);
        }

        /// <summary>
        /// Unlike the register and recover buttons, this one passes a new view model and leaves the
        /// other ShowPageAsync arguments at their defaults.
        /// </summary>
        private async void OnRecoverPasswordByQuestionClick(object sender, RoutedEventArgs e)
        {
            await _uiManager.ShowPageAsync<IRecoverPasswordByQuestionPageViewModel>(new RecoverPasswordByQuestionPageViewModel());
        }

        /// <summary>
        /// Looks for a per-account file in SecretQuestionConstant.Folder, named by the MD5 hash of
        /// the lower-cased text in CmbAccountName. So "Admin" and "admin" map to the same file.
        /// </summary>
        private bool IsSecretQuestionExit()
        {
            var hashedAccount = MD5EncryptionHelper.Md5Encrypt(CmbAccountName.Text.ToLower());
            var configPath = Path.Combine(SecretQuestionConstant.Folder, hashedAccount);
            return File.Exists(configPath);
        }

        /// <summary>
        /// Errors are logged and swallowed. In an async void method they would otherwise be raised
        /// on the dispatcher.
        /// </summary>
        private async void NetworkSettingBtn_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                await _uiManager.ShowPageAsync<INetworkSettingPageViewModel>(new NetworkSettingPageViewModel());
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"Show network setting page failed:{exception}");
            }
        }

        /// <summary>
        /// Subscribes to log-on results, then moves focus through account, password and log-on
        /// button in turn. In IsVelrilorService mode it creates the keyboard window once, owned by
        /// the host window; the window stays hidden until a field is pressed.
        /// </summary>
        private void LoginView_OnLoaded(object sender, RoutedEventArgs e)
        {
            RegisterLoginEvent();
            CmbAccountName.Focus();
            LoginPasswordBox.Focus();
            btnLogin.Focus();
            if (AppManager.IsVelrilorService)
            {
                virtualKeyboardView = new VirtualKeyboard();
                parent = UIHelper.FindVisualParent<Window>(this);
                virtualKeyboardView.Owner = parent;
                virtualKeyboardView.OnCloseKeyboardHandler += VirtualKeyboardViewModel_OnCloseKeyboardHandler;
                virtualKeyboardView.OnSelectKeyboardKeyValue += VirtualKeyboardView_OnSelectKeyboardKeyValue; ;
            }
        }

        /// <summary>
        /// Appends the key value to the field that PasswordType names. Any other value, including
        /// empty, edits VerificationCode. The value "delete" removes the last character instead, so
        /// "ab" becomes "a", and it does nothing on an empty field.
        /// </summary>
        private void VirtualKeyboardView_OnSelectKeyboardKeyValue(object sender, string e)
        {
            if (PasswordType == nameof(LoginPasswordBox))
            {
                if (e != "delete")
                {
                    LoginPasswordBox.Password += e;
                }
                else if (LoginPasswordBox.Password.Length > 0)
                {
                    LoginPasswordBox.Password = LoginPasswordBox.Password.Substring(0, (LoginPasswordBox.Password.Length - 1));
                }
            }
            else
            {
                if (e != "delete")
                {
                    VerificationCode.Text += e;
                }
                else if (VerificationCode.Text.Length > 0)
                {
                    VerificationCode.Text = VerificationCode.Text.Substring(0, (VerificationCode.Text.Length - 1));
                }
            }
        }

        /// <summary>
        /// Uses the same log-and-swallow handling as the network button.
        /// </summary>
        private async void AutoStartUpBtn_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                await _uiManager.ShowPageAsync<IAutoStartUpPageViewModel>(new AutoStartUpPageViewModel());
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"Show AutoStartUp setting page failed:{exception}");
            }
        }

        //得到焦点的时候，判断Text内容是否原始内容，如果是则清空
        private void CmbAccountName_GotFocus(object sender, RoutedEventArgs e)
        {
            // The handler is shared by the ComboBox and a TextBox. Each as-cast matches at most
            // one of them, so at most one branch runs.
            var sentText = sender as ComboBox;
            if (sentText != null)
            {
                // Only the exact placeholder is cleared, so a real name the user typed is kept.
                // Black marks real input.
                if (sentText.Text.Equals(stringnull + TranslateHelper.Translate("Account")))
                {
                    sentText.Text = "";
                    sentText.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
                }
            }

            var sentText2 = sender as TextBox;
            if (sentText2 != null)
            {
                if (sentText2.Text.Equals(stringnull + TranslateHelper.Translate("Account")))
                {
                    sentText2.Text = "";
                    sentText2.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
                }
            }
        }

        //失去焦点的时候，如果Text内容为空，就用原始内容替换
        private void CmbAccountName_LostFocus(object sender, RoutedEventArgs e)
        {
            var sentText = sender as ComboBox;
            if (sentText != null)
            {
                // Null or empty text gets the placeholder back in light grey (211, 211, 211).
                if (string.IsNullOrEmpty(sentText.Text))
                {
                    sentText.Text = stringnull + TranslateHelper.Translate("Account");
                    sentText.Foreground = new SolidColorBrush(Color.FromRgb(211, 211, 211));
                }
            }

            var sentText2 = sender as TextBox;
            if (sentText2 != null)
            {
                if (string.IsNullOrEmpty(sentText2.Text))
                {
                    sentText2.Text = stringnull + TranslateHelper.Translate("Account");
                    sentText2.Foreground = new SolidColorBrush(Color.FromRgb(211, 211, 211));
                }
            }
        }

        /// <summary>
        /// Marks the password box as the keyboard target. It passes the focus flag as false here
        /// and true on LostFocus, along with the current length each time.
        /// </summary>
        private void LoginPasswordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                PasswordType = nameof(LoginPasswordBox);
            }
            PasswordBoxHelper.SetPasswordFocus(LoginPasswordBox, false);
            PasswordBoxHelper.SetPasswordLength(LoginPasswordBox, this.LoginPasswordBox.Password.Length);
        }
        /// <summary>
        /// PasswordType is cleared before the delayed hide, so the keyboard closes unless another
        /// keyboard field takes focus within the delay.
        /// </summary>
        private void LoginPasswordBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                PasswordType = string.Empty;
                HideVirtualKeyboardView();
            }
            PasswordBoxHelper.SetPasswordFocus(LoginPasswordBox, true);
            PasswordBoxHelper.SetPasswordLength(LoginPasswordBox, this.LoginPasswordBox.Password.Length);
        }


        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            // Opens the pupMore popup holding the extra setting buttons.
            this.pupMore.IsOpen = true;
        }

        private void TextBlock_KeyUp(object sender, KeyEventArgs e)
        {
            
        }

        /// <summary>
        /// A mouse press shows the keyboard. The target itself is set by the GotFocus handler, not
        /// here.
        /// </summary>
        private void LoginPasswordBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                ShowVirtualboardView();
            }
        }

        /// <summary>
        /// Undoes Loaded: it drops the Login subscription, then detaches and closes the keyboard
        /// window. The keyboard branch depends on Loaded having created virtualKeyboardView under
        /// the same IsVelrilorService setting.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            UnRegisterLoginEvent();
            if (AppManager.IsVelrilorService)
            {
                virtualKeyboardView.OnCloseKeyboardHandler -= VirtualKeyboardViewModel_OnCloseKeyboardHandler;
                virtualKeyboardView.OnSelectKeyboardKeyValue -= VirtualKeyboardView_OnSelectKeyboardKeyValue;
                virtualKeyboardView.Close();
            }
        }
        /// <summary>
        /// Does nothing if no keyboard was created. A closed WPF window cannot be shown again, so a
        /// closed one is replaced by a new instance with the same owner and handlers, and the old
        /// handlers are detached first.
        /// </summary>
        private void ShowVirtualboardView()
        {
            if (virtualKeyboardView != null)
            {
                if (virtualKeyboardView.IsClosed)
                {
                    virtualKeyboardView.OnCloseKeyboardHandler -= VirtualKeyboardViewModel_OnCloseKeyboardHandler;
                    virtualKeyboardView.OnSelectKeyboardKeyValue -= VirtualKeyboardView_OnSelectKeyboardKeyValue;
                    virtualKeyboardView = new VirtualKeyboard();
                    virtualKeyboardView.Owner = parent;
                    virtualKeyboardView.OnCloseKeyboardHandler += VirtualKeyboardViewModel_OnCloseKeyboardHandler;
                    virtualKeyboardView.OnSelectKeyboardKeyValue += VirtualKeyboardView_OnSelectKeyboardKeyValue;
                }
                // Skipped when the keyboard is already visible, so repeated presses do not show it
                // again.
                if (virtualKeyboardView.Visibility != Visibility.Visible)
                    virtualKeyboardView?.ShowVirtualKeyboard();
            }
        }
        private void VerificationCode_LostFocus(object sender, RoutedEventArgs e)
        {
            // Mirrors the password box LostFocus: it clears the target and starts the delayed
            // hide.
            if (AppManager.IsVelrilorService)
            {
                PasswordType = string.Empty;

                HideVirtualKeyboardView();
            }
        }

        private void VerificationCode_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                ShowVirtualboardView();
            }
        }

        /// <summary>
        /// Waits 200 ms on a pool thread, then checks on the UI thread. When focus moves from
        /// password to code, LostFocus clears PasswordType and GotFocus sets it to VerificationCode
        /// before the check runs, so the keyboard stays open.
        /// </summary>
        private void HideVirtualKeyboardView()
        {
            Task.Run(() =>
            {
                Thread.Sleep(200);
                platformManager.MainDispatcher.Invoke(new Action(() =>
                {
                    if (string.IsNullOrEmpty(PasswordType) && virtualKeyboardView.Visibility == Visibility.Visible)
                    {
                        virtualKeyboardView?.Hide();
                    }
                }));
            });
        }

        /// <summary>
        /// Marks the code field as the keyboard target, so the key-value handler edits
        /// VerificationCode.
        /// </summary>
        private void VerificationCode_GotFocus(object sender, RoutedEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                PasswordType = nameof(VerificationCode);
            }
        }
    }
}
