/*
 * Drives a pop-up VirtualKeyboard for the password and confirm-password fields inside a
 * RecoverPasswordWindow, and blocks copy, cut and paste in the handler wired to password input.
 * Most behaviour runs only when AppManager.IsVelrilorService is set. In that case, focusing a
 * field records its name in PasswordType, pressing the mouse on a field shows the keyboard, and
 * losing focus clears PasswordType and schedules a delayed hide. Keys picked on the keyboard are
 * routed by PasswordType to the matching field's Text. When the keyboard window has been closed,
 * showing it again builds a fresh one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using vCloud.Windows.Views.Controls;
using vCloud.Windows.Helpers;
using System.Threading.Tasks;
using System.Threading;
using Alsaren.IUS.Common.Utilities;

namespace vCloud.Windows.Views.RecoverPassword
{
    /// <summary>
    /// 修改密码-基础设置页面
    /// </summary>
    public partial class RecoverPasswordBaseView : UserControl
    {
        #region Private Field
        /// <summary>
        /// The pop-up keyboard window, created in UserControl_Loaded and replaced in
        /// ShowVirtualboardView once it reports IsClosed, so each new instance needs its handlers
        /// hooked again.
        /// </summary>
        private VirtualKeyboard virtualKeyboardView;
        private readonly IPlatformManager platformManager;
        /// <summary>
        /// Name of the field taking keyboard input: "PasswordBox", "ConfirmPasswordBox", or
        /// null/empty when neither has focus; key routing and the delayed hide both read it.
        /// </summary>
        private string PasswordType;
        #endregion

        #region Constructor
        /// <summary>
        /// 修改密码-基础设置页面
        /// </summary>
        public RecoverPasswordBaseView()
        {
            this.InitializeComponent();
            // Supplies MainDispatcher, through which every keyboard callback and the delayed hide
            // touch the controls.
            platformManager = AppManager.Instance.GetManager<IPlatformManager>();
        }
        #endregion
        #region Private Method
        /// <summary>
        /// 忽略粘贴快捷键，限制密码输入框不支持复制，但可以撤销
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasswordTextBox_OnPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Only these three commands are swallowed, so others such as Undo still run.
            if (e.Command == ApplicationCommands.Copy || e.Command == ApplicationCommands.Cut || e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }

        

        private void PasswordBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                // Clearing PasswordType lets HideVirtualKeyboardView see that no field is active;
                // if the other box gains focus within its 200 ms wait, PasswordType is set again
                // and the keyboard stays shown.
                PasswordType = String.Empty;
                // Restores the translated placeholder that PasswordBox_GotFocus cleared.
                PasswordBox.PlaceHolderText = Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("SetPassword");
                HideVirtualKeyboardView();
            }
        }

        private void ConfirmPasswordBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                PasswordType = String.Empty;
                // Restores the translated placeholder that ConfirmPasswordBox_GotFocus cleared.
                ConfirmPasswordBox.PlaceHolderText = Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("ConfirmPassword");
                HideVirtualKeyboardView();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The keyboard is created on every load, but events are unhooked and the window closed
            // on unload only in Velrilor mode.
            virtualKeyboardView = new VirtualKeyboard();
            RecoverPasswordWindow parent = UIHelper.FindVisualParent<RecoverPasswordWindow>(this);
            virtualKeyboardView.Owner = parent;
            virtualKeyboardView.OnSelectKeyboardKeyValue += VirtualKeyboardView_OnSelectKeyboardKeyValue;
            virtualKeyboardView.OnCloseKeyboardHandler += VirtualKeyboardView_OnCloseKeyboardHandler;
        }

        private void VirtualKeyboardView_OnCloseKeyboardHandler(object sender, EventArgs e)
        {
            // Drops focus only when the field being edited has text, so closing the keyboard over
            // an empty field leaves focus where it is.
            platformManager.MainDispatcher.Invoke(() =>
            {
                if (PasswordType == "PasswordBox")
                {
                    if (PasswordBox.Text.Length > 0)
                    {
                        Keyboard.ClearFocus();
                    }
                }
                else if (PasswordType == "ConfirmPasswordBox")
                {
                    if (ConfirmPasswordBox.Text.Length > 0)
                    {
                        Keyboard.ClearFocus();
                    }
                }
            });

        }

        /// <summary>
        /// Applies a key picked on the virtual keyboard to the field named by PasswordType; with no
        /// field recorded, the key is ignored.
        /// </summary>
        private void VirtualKeyboardView_OnSelectKeyboardKeyValue(object sender, string e)
        {
            platformManager.MainDispatcher.Invoke(() =>
            {
                if (PasswordType == "PasswordBox")
                {
                    // "delete" removes the last character, so "abc" becomes "ab"; on an empty
                    // field it returns early, keeping Substring from getting a length of -1.
                    if (e == "delete")
                    {
                        if (PasswordBox.Text.Length < 1)
                        {
                            return;
                        }
                        PasswordBox.Text = PasswordBox.Text.Substring(0, PasswordBox.Text.Length - 1);
                        return;
                    }
                    // Any other value is appended as given, so a multi-character value adds all of
                    // its characters.
                    PasswordBox.Text += e;
                }
                else if (PasswordType == "ConfirmPasswordBox")
                {
                    // Same delete and append rules as for PasswordBox, applied to the confirm
                    // field.
                    if (e == "delete")
                    {
                        if (ConfirmPasswordBox.Text.Length < 1)
                        {
                            return;
                        }
                        ConfirmPasswordBox.Text = ConfirmPasswordBox.Text.Substring(0, ConfirmPasswordBox.Text.Length - 1);
                        return;
                    }
                    ConfirmPasswordBox.Text += e;
                }
            });
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                // Unhooking before Close stops the closed keyboard from calling back into this
                // control.
                virtualKeyboardView.OnSelectKeyboardKeyValue -= VirtualKeyboardView_OnSelectKeyboardKeyValue;
                virtualKeyboardView.OnCloseKeyboardHandler -= VirtualKeyboardView_OnCloseKeyboardHandler;
                virtualKeyboardView.Close();
            }
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            // While a field is taking virtual-keyboard input, marking the event handled stops
            // KeyDown from bubbling on to this control's ancestors.
            if (!string.IsNullOrEmpty(PasswordType) && AppManager.IsVelrilorService)
            {
                e.Handled = true;
            }
        }

        private void PasswordBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                // Runs on every press; ShowVirtualboardView skips the show when the keyboard is
                // already visible.
                this.ShowVirtualboardView();
            }
        }
        private void ConfirmPasswordBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                this.ShowVirtualboardView();
            }
        }

        private void PasswordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                // Recorded so key routing, the close handler and the delayed hide know which field
                // is active.
                PasswordType = "PasswordBox";
                PasswordBox.PlaceHolderText = String.Empty;
            }
        }

        private void ConfirmPasswordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                PasswordType = "ConfirmPasswordBox";
                ConfirmPasswordBox.PlaceHolderText = String.Empty;
            }
        }



        /// <summary>
        /// Waits 200 ms on a pool thread, then hides the keyboard on the main dispatcher only if
        /// PasswordType is still empty; Hide rather than Close keeps the same window for the next
        /// show.
        /// </summary>
        private void HideVirtualKeyboardView()
        {
            Task.Run(delegate
            {
                Thread.Sleep(200);
                platformManager.MainDispatcher.Invoke(delegate
                {
                    if (string.IsNullOrEmpty(PasswordType))
                    {
                        if (virtualKeyboardView.Visibility == Visibility.Visible)
                        {
                            virtualKeyboardView?.Hide();
                        }
                    }
                });
            });
        }
        private void ShowVirtualboardView()
        {
            if (virtualKeyboardView != null)
            {
                // A closed WPF Window cannot be shown again, so a new one is built, owned by the
                // enclosing RecoverPasswordWindow, and given the key handler.
                if (virtualKeyboardView.IsClosed)
                {
                    // Unhooking from the closed instance before replacing it drops that instance's
                    // reference to this control.
                    virtualKeyboardView.OnSelectKeyboardKeyValue -= VirtualKeyboardView_OnSelectKeyboardKeyValue;
                    virtualKeyboardView = new VirtualKeyboard();
                    RecoverPasswordWindow parent = UIHelper.FindVisualParent<RecoverPasswordWindow>(this);
                    virtualKeyboardView.Owner = parent;

                    virtualKeyboardView.OnSelectKeyboardKeyValue += VirtualKeyboardView_OnSelectKeyboardKeyValue;
                }
                // Skips the show call when the keyboard is already up, e.g. on a second click in
                // the same field.
                if (virtualKeyboardView.Visibility != Visibility.Visible)
                {
                    virtualKeyboardView?.ShowVirtualKeyboard();
                }
            }
        }





        #endregion
    }
}
