/*
 * Collects the original, new and confirmation passwords and blocks copy, cut and paste in the
 * password boxes. When AppManager.IsVelrilorService is set, all typing goes through an owned
 * on-screen VirtualKeyboard. Loaded creates the keyboard and subscribes to its key and close
 * events. Clicking a box records its name in PasswordType and shows the keyboard, replacing it
 * first if it was closed. Key events edit the active box on the main dispatcher, physical keys are
 * swallowed, focus events clear and restore translated placeholders, and Unloaded unsubscribes and
 * closes the keyboard. Outside that mode none of the keyboard code runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using vCloud.Windows.Views.Controls;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Views.Account
{
    /// <summary>
    /// ChangePasswordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChangePasswordWindow : ModalWindow
    {
        /// <summary>
        /// On-screen keyboard owned by this window. It stays null unless Loaded ran in
        /// IsVelrilorService mode, and ShowVirtualboardView replaces it after it has closed.
        /// </summary>
        private VirtualKeyboard virtualKeyboardView;
        private IUIManager _uiManager;
        private IAccountManager _accountManager;
        private IPlatformManager platformManager;
        /// <summary>
        /// 登陆
        /// </summary>
        private ILoginManager _loginManager;
        /// <summary>
        /// Names the box that gets virtual keys: "OriginalPassword", "NewPassword" or
        /// "ConfirmNewPassword". It is null before any click, and then key and close events change
        /// nothing.
        /// </summary>
        string PasswordType;
        public ChangePasswordWindow() : base(true, null)
        {
            InitializeComponent();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            CaptionElements = new[] { Header };

            // MainWindow becomes the owner only outside the all-in-one version; in that version no
            // owner is set here.
            if (!AppManager.Instance.GetManager<IClientConfigurationManager>().IsAllInOneVersion)
            {
                Owner = MainWindow.Instance;
            }
        }

        ///密码输入框键盘事件
        private void PasswordTextBox_OnPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Marking these commands handled stops them from running on the password box; every
            // other command passes through.
            if (e.Command == ApplicationCommands.Copy ||
                    e.Command == ApplicationCommands.Cut ||
                    e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The three mouse-down handlers differ only in the box name they store before showing the
        /// keyboard.
        /// </summary>
        private void PlaceHolderTextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                PasswordType = "OriginalPassword";

                ShowVirtualboardView();
            }
        }

        private void PlaceHolderTextBox_PreviewMouseDown_1(object sender, MouseButtonEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                PasswordType = "NewPassword";

                ShowVirtualboardView();
            }
        }

        private void PlaceHolderTextBox_PreviewMouseDown_2(object sender, MouseButtonEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                PasswordType = "ConfirmNewPassword";

                ShowVirtualboardView();
            }
        }

        private void ModalWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The keyboard exists only when IsVelrilorService is set; Unloaded and
            // ShowVirtualboardView depend on this same flag.
            if (AppManager.IsVelrilorService)
            {
                // Handlers are attached to this instance only; ShowVirtualboardView moves them to
                // any replacement.
                virtualKeyboardView = new VirtualKeyboard();
                virtualKeyboardView.Owner = this;
                virtualKeyboardView.OnSelectKeyboardKeyValue += VirtualKeyboardView_OnSelectKeyboardKeyValue;
                virtualKeyboardView.OnCloseKeyboardHandler += VirtualKeyboardView_OnCloseKeyboardHandler;
            }
        }

        private void VirtualKeyboardView_OnCloseKeyboardHandler(object sender, EventArgs e)
        {
            // Invoke runs the lambda on the main dispatcher so the text boxes are touched only
            // there, and the caller waits until it finishes.
            platformManager.MainDispatcher.Invoke(() =>
            {
                if (PasswordType == "OriginalPassword")
                {
                    if (OriginalPassword.Text.Length > 0)
                    {
                        // Focus is cleared only when the active box has text. Clearing focus fires
                        // LostFocus, which restores the placeholder, so an empty box keeps focus
                        // and its placeholder stays blank.
                        Keyboard.ClearFocus();
                    }
                }
                else if (PasswordType == "NewPassword")
                {
                    if (NewPassword.Text.Length > 0)
                    {
                        Keyboard.ClearFocus();
                    }
                }
                else if (PasswordType == "ConfirmNewPassword")
                {
                    if (ConfirmNewPassword.Text.Length > 0)
                    {
                        Keyboard.ClearFocus();
                    }
                }
            });
        }

        private void VirtualKeyboardView_OnSelectKeyboardKeyValue(object sender, string e)
        {
            platformManager.MainDispatcher.Invoke(() =>
            {
                // The key value "delete" removes the last character; any other string is appended
                // whole. Example: "ab" with "c" becomes "abc", and then "delete" turns it back
                // into "ab".
                if (PasswordType == "OriginalPassword")
                {
                    if (e != "delete")
                    {
                        OriginalPassword.Text += e;
                    }
                    else
                    {
                        // An empty box returns unchanged, so Substring is never called with a
                        // length of -1.
                        if (OriginalPassword.Text.Length < 1)
                        {
                            return;
                        }
                        OriginalPassword.Text = OriginalPassword.Text.Substring(0, OriginalPassword.Text.Length - 1);
                    }
                }
                else if (PasswordType == "NewPassword")
                {
                    if (e != "delete")
                    {
                        NewPassword.Text += e;
                    }
                    else
                    {
                        if (NewPassword.Text.Length < 1)
                        {
                            return;
                        }
                        NewPassword.Text = NewPassword.Text.Substring(0, NewPassword.Text.Length - 1);
                    }
                }
                else if (PasswordType == "ConfirmNewPassword")
                {
                    if (e != "delete")
                    {
                        ConfirmNewPassword.Text += e;
                    }
                    else
                    {
                        if (ConfirmNewPassword.Text.Length < 1)
                        {
                            return;
                        }
                        ConfirmNewPassword.Text = ConfirmNewPassword.Text.Substring(0, ConfirmNewPassword.Text.Length - 1);
                    }
                }
            });
        }

        private void ModalWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // This relies on Loaded having created the keyboard under the same flag; the handlers
            // are detached before Close.
            if (AppManager.IsVelrilorService)
            {
                virtualKeyboardView.OnSelectKeyboardKeyValue -= VirtualKeyboardView_OnSelectKeyboardKeyValue;
                virtualKeyboardView.OnCloseKeyboardHandler -= VirtualKeyboardView_OnCloseKeyboardHandler;
                virtualKeyboardView.Close();
            }
        }

        /// <summary>
        /// Swallowing KeyDown on the window blocks physical keys before they reach the boxes.
        /// </summary>
        private void ModalWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                // In IsVelrilorService mode, typing goes only through the virtual keyboard.
                e.Handled = true;//禁用系统输入
            }
        }

        /// <summary>
        /// The placeholder is cleared on focus and restored on lost focus. The original box uses
        /// the "OriginalPassword" key, and the other two use the format keys.
        /// </summary>
        private void OriginalPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                OriginalPassword.PlaceHolderText = string.Empty;
            }
        }

        private void OriginalPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                OriginalPassword.PlaceHolderText = TranslateHelper.Translate("OriginalPassword");
            }
        }

        private void NewPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                NewPassword.PlaceHolderText = string.Empty;
            }
        }

        private void NewPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                NewPassword.PlaceHolderText = TranslateHelper.Translate("NewPasswordFormat");
            }
        }

        private void ConfirmNewPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                ConfirmNewPassword.PlaceHolderText = string.Empty;
            }
        }

        private void ConfirmNewPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                ConfirmNewPassword.PlaceHolderText = TranslateHelper.Translate("ConfirmPasswordFormat");
            }
        }

        private void ShowVirtualboardView()
        {
            // Does nothing when Loaded never created the keyboard, which happens when
            // IsVelrilorService is not set.
            if (virtualKeyboardView != null)
            {
                // A closed WPF window cannot be shown again, so a new one is built. The handlers
                // move from the old instance to the new one, so each key is still handled once.
                if (virtualKeyboardView.IsClosed)
                {
                    virtualKeyboardView.OnSelectKeyboardKeyValue -= VirtualKeyboardView_OnSelectKeyboardKeyValue;
                    virtualKeyboardView.OnCloseKeyboardHandler -= VirtualKeyboardView_OnCloseKeyboardHandler;
                    virtualKeyboardView = new VirtualKeyboard();
                    virtualKeyboardView.Owner = this;
                    virtualKeyboardView.OnSelectKeyboardKeyValue += VirtualKeyboardView_OnSelectKeyboardKeyValue;
                    virtualKeyboardView.OnCloseKeyboardHandler += VirtualKeyboardView_OnCloseKeyboardHandler;
                }
                // The keyboard is shown only when it is not already visible, so repeated clicks do
                // not show it again.
                if (virtualKeyboardView.Visibility != Visibility.Visible)
                {
                    virtualKeyboardView?.ShowVirtualKeyboard();
                }
            }
          
           
        }
    }
}
