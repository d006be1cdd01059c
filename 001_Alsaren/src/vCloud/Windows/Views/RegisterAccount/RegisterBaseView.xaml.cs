/*
 * Drives a password-entry area that can use an on-screen keyboard. When AppManager.IsHtykService
 * is true, focusing SetPassword or ConfirmPassword records that box in PasswordType, and a mouse
 * press on either box shows the VirtualKeyboard. Key values from the keyboard are then appended
 * to, or trimmed from, the recorded box. Losing focus clears PasswordType and hides the keyboard
 * after a short delay, which lets focus move between the two boxes without hiding it. The
 * constructor fills the two document-title elements with translated text, and copy, cut and paste
 * are suppressed on the password box.
 */
namespace vCloud.Windows.Views.RegisterAccount
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using vCloud.Windows.Views.Controls;
    using Alsaren.IUS.Common.Utilities;
    using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
    using Alsaren.vCloud.Common.Client.Shared.Managers;

    /// <summary>
    /// Interaction logic for RegisterBaseView.xaml.
    /// </summary>
    public partial class RegisterBaseView : UserControl
    {
        /// <summary>
        /// Created on every Loaded and rebuilt by ShowVirtualboardView once it is closed. The key,
        /// close and hide paths dereference it without a null check, so it must exist, which holds
        /// only after Loaded.
        /// </summary>
        private VirtualKeyboard virtualKeyboardView;

        private readonly IPlatformManager platformManager;

        /// <summary>
        /// Holds "SetPassword", "ConfirmPassword" or empty. It picks which box receives virtual
        /// keys and, when non-empty, blocks physical key presses.
        /// </summary>
        private string PasswordType;

        /// <summary>
        /// RegisterBaseView.
        /// </summary>
        public RegisterBaseView()
        {
            this.InitializeComponent();

            // Resolved once here; its MainDispatcher is the only route the keyboard callbacks use
            // to reach the text boxes.
            this.platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            // Clearing first makes the translated title replace the inline text declared in markup
            // instead of being appended after it.
            this.DocTitleOfUsageProtocol.Inlines.Clear();
            this.DocTitleOfPrivacyPolicy.Inlines.Clear();
            this.DocTitleOfUsageProtocol.Inlines.Add(TranslateHelper.Translate("DocTitleOfUsageProtocol"));
            this.DocTitleOfPrivacyPolicy.Inlines.Add(TranslateHelper.Translate("DocTitleOfPrivacyPolicy"));
        }

        /// <summary>
        /// PasswordTextBox_OnPreviewExecuted.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void PasswordTextBox_OnPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Handling copy, cut and paste in the preview phase stops each command before the text
            // box executes it.
            if (e.Command == ApplicationCommands.Copy ||
                e.Command == ApplicationCommands.Cut ||
                e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.virtualKeyboardView = new VirtualKeyboard();
            // The owner is the enclosing RegisterAccountWindow, found by walking up the visual
            // tree, which is only in place once the control has loaded.
            var window = Helpers.UIHelper.FindVisualParent<RegisterAccountWindow>(this);
            this.virtualKeyboardView.Owner = window;
            this.virtualKeyboardView.OnSelectKeyboardKeyValue += this.VirtualKeyboardView_OnSelectKeyboardKeyValue;
            this.virtualKeyboardView.OnCloseKeyboardHandler += this.VirtualKeyboardView_OnCloseKeyboardHandler;
        }

        private void VirtualKeyboardView_OnCloseKeyboardHandler(object sender, EventArgs e)
        {
            // Closing the keyboard drops focus only when the targeted box already holds text; an
            // empty box keeps focus.
            this.platformManager.MainDispatcher.Invoke(() =>
            {
                if (this.PasswordType == "SetPassword")
                {
                    if (this.SetPassword.Text.Length > 0)
                    {
                        Keyboard.ClearFocus();
                        return;
                    }
                }
                else if (this.PasswordType == "ConfirmPassword")
                {
                    if (this.ConfirmPassword.Text.Length > 0)
                    {
                        Keyboard.ClearFocus();
                    }
                }
            });
        }

        private void VirtualKeyboardView_OnSelectKeyboardKeyValue(object sender, string e)
        {
            this.platformManager.MainDispatcher.Invoke(() =>
            {
                if (this.PasswordType == "SetPassword")
                {
                    // Any value other than "delete" is appended as is, so a key value of "ab" adds
                    // both characters.
                    if (e != "delete")
                    {
                        this.SetPassword.Text += e;
                    }
                    else
                    {
                        // Deleting from an empty box does nothing; otherwise one trailing
                        // character is removed, so "abc" becomes "ab".
                        if (this.SetPassword.Text.Length < 1)
                        {
                            return;
                        }

                        this.SetPassword.Text = this.SetPassword.Text.Substring(0, this.SetPassword.Text.Length - 1);
                    }
                }
                else if (this.PasswordType == "ConfirmPassword")
                {
                    if (e != "delete")
                    {
                        this.ConfirmPassword.Text += e;
                    }
                    else
                    {
                        if (this.ConfirmPassword.Text.Length < 1)
                        {
                            return;
                        }

                        this.ConfirmPassword.Text = this.ConfirmPassword.Text.Substring(0, this.ConfirmPassword.Text.Length - 1);
                    }
                }
            });
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Handlers are detached before Close so the closed keyboard no longer calls back into
            // this view.
            if (AppManager.IsHtykService)
            {
                this.virtualKeyboardView.OnSelectKeyboardKeyValue -= this.VirtualKeyboardView_OnSelectKeyboardKeyValue;
                this.virtualKeyboardView.OnCloseKeyboardHandler -= this.VirtualKeyboardView_OnCloseKeyboardHandler;
                this.virtualKeyboardView.Close();
            }
        }

        private void SetPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            if (AppManager.IsHtykService)
            {
                // Clearing the target lets the delayed hide see that no box is active, and the
                // placeholder that GotFocus removed is restored.
                this.PasswordType = string.Empty;
                this.SetPassword.PlaceHolderText = TranslateHelper.Translate("SetPassword");
                this.HideVirtualKeyboardView();
            }
        }

        private void ConfirmPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            if (AppManager.IsHtykService)
            {
                this.PasswordType = string.Empty;
                this.ConfirmPassword.PlaceHolderText = TranslateHelper.Translate("ConfirmPassword");
                this.HideVirtualKeyboardView();
            }
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            // While a box is targeted in service mode, physical keys are swallowed, so input comes
            // only from the virtual keyboard.
            if (!string.IsNullOrEmpty(this.PasswordType) && AppManager.IsHtykService)
            {
                e.Handled = true;
            }
        }

        private void SetPassword_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (AppManager.IsHtykService)
            {
                // Runs on mouse press, before GotFocus sets PasswordType; virtual keys reach the
                // box only after focus arrives.
                this.ShowVirtualboardView();
            }
        }

        private void ConfirmPassword_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (AppManager.IsHtykService)
            {
                this.ShowVirtualboardView();
            }
        }

        private void SetPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            if (AppManager.IsHtykService)
            {
                // Records the target for virtual keys and removes the placeholder so it does not
                // sit behind typed characters.
                this.PasswordType = "SetPassword";
                this.SetPassword.PlaceHolderText = string.Empty;
            }
        }

        private void ConfirmPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            if (AppManager.IsHtykService)
            {
                this.PasswordType = "ConfirmPassword";
                this.ConfirmPassword.PlaceHolderText = string.Empty;
            }
        }

        private void HideVirtualKeyboardView()
        {
            // Waits 200 ms on a worker thread, then re-checks on the UI thread. If focus reached
            // the other password box in that time, its GotFocus has set PasswordType again and the
            // keyboard stays visible.
            System.Threading.Tasks.Task.Run(() =>
            {
                System.Threading.Thread.Sleep(200);
                this.platformManager.MainDispatcher.Invoke(() =>
                {
                    if (string.IsNullOrEmpty(this.PasswordType) && this.virtualKeyboardView.Visibility == Visibility.Visible)
                    {
                        this.virtualKeyboardView?.Hide();
                    }
                });
            });
        }

        private void ShowVirtualboardView()
        {
            if (this.virtualKeyboardView != null)
            {
                // A closed window cannot be shown again, so a new keyboard is built with the same
                // owner. Only the key-value handler is moved to the new instance here.
                if (this.virtualKeyboardView.IsClosed)
                {
                    this.virtualKeyboardView.OnSelectKeyboardKeyValue -= this.VirtualKeyboardView_OnSelectKeyboardKeyValue;
                    this.virtualKeyboardView = new VirtualKeyboard();
                    var window = Helpers.UIHelper.FindVisualParent<RegisterAccountWindow>(this);
                    this.virtualKeyboardView.Owner = window;
                    this.virtualKeyboardView.OnSelectKeyboardKeyValue += this.VirtualKeyboardView_OnSelectKeyboardKeyValue;
                }

                // Already-visible keyboards are left alone, so repeated presses do not show it
                // again.
                if (this.virtualKeyboardView.Visibility != Visibility.Visible)
                {
                    this.virtualKeyboardView?.ShowVirtualKeyboard();
                }
            }
        }
    }
}
