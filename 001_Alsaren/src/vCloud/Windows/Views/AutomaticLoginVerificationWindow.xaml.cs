/*
 * Backs a modal window where a verification code is typed into the VerificationCode text box. When
 * AppManager.IsVelrilorService is set, the code is entered through an on-screen VirtualKeyboard
 * instead of the physical keyboard. The keyboard window is created on Loaded, shown on a mouse
 * press in the box, hidden shortly after the box loses focus, and closed on Unloaded. Keyboard
 * callbacks and the hide task marshal through the platform manager's MainDispatcher before
 * touching controls.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using vCloud.Windows.Views.Controls;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Keyboard = System.Windows.Input.Keyboard;
using TextBox = System.Windows.Controls.TextBox;

namespace vCloud.Windows.Views
{
    public partial class AutomaticLoginVerificationWindow : ModalWindow
    {
        /// <summary>
        /// Supplies MainDispatcher, used to reach the UI thread from keyboard callbacks and from
        /// the background hide task.
        /// </summary>
        private readonly IPlatformManager _platformManager;
        /// <summary>
        /// Null until Loaded runs, and replaced by a new instance once the previous one reports
        /// IsClosed, because a closed WPF window cannot be shown again.
        /// </summary>
        private VirtualKeyboard virtualKeyboardView;

        public AutomaticLoginVerificationWindow() : base(true)
        {
            InitializeComponent();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
        }

        #region private method

        private void HideVirtualKeyboardView()
        {
            // The 200 ms wait runs on a pool thread so the UI thread is not blocked. The hide is
            // marshalled back because a WPF window may only be touched from its own thread.
            Task.Run(() =>
            {
                Thread.Sleep(200);
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    if (virtualKeyboardView.Visibility == Visibility.Visible)
                    {
                        virtualKeyboardView?.Hide();
                    }
                });
            });
        }

        private void ShowVirtualboardView()
        {
            if (virtualKeyboardView != null)
            {
                // A closed keyboard is swapped for a fresh one. Handlers are removed from the old
                // instance first so it no longer calls back into this window.
                if (virtualKeyboardView.IsClosed)
                {
                    virtualKeyboardView.OnSelectKeyboardKeyValue -= VirtualKeyboardView_OnSelectKeyboardKeyValue;
                    virtualKeyboardView.OnCloseKeyboardHandler -= VirtualKeyboardView_OnCloseKeyboardHandler;
                    virtualKeyboardView = new VirtualKeyboard
                    {
                        Owner = this
                    };
                    virtualKeyboardView.OnSelectKeyboardKeyValue += VirtualKeyboardView_OnSelectKeyboardKeyValue;
                    virtualKeyboardView.OnCloseKeyboardHandler += VirtualKeyboardView_OnCloseKeyboardHandler;
                }

                if (virtualKeyboardView.Visibility != Visibility.Visible)
                {
                    virtualKeyboardView?.ShowVirtualKeyboard();
                }
            }
        }

        #endregion

        #region event
        private void VirtualKeyboardView_OnSelectKeyboardKeyValue(object sender, string e)
        {
            // 主线程接收子线程返回的内容
           _platformManager.MainDispatcher.Invoke(() =>
            {
                // The key value "delete" removes the last character, so "123" becomes "12", and it
                // is ignored on an empty box. Any other value is appended as typed.
                if (e == "delete")
                {
                    if (VerificationCode.Text.Length < 1)
                    {
                        return;
                    }
                    VerificationCode.Text = VerificationCode.Text.Substring(0, VerificationCode.Text.Length - 1);
                    return;
                }
                VerificationCode.Text += e;
            });
        }
        private void VerificationCode_LostFocus(object sender, RoutedEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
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

        private void ModalWindow_Loaded(object sender, RoutedEventArgs e)
        {
            virtualKeyboardView = new VirtualKeyboard
            {
                Owner = this
            };
            virtualKeyboardView.OnSelectKeyboardKeyValue += VirtualKeyboardView_OnSelectKeyboardKeyValue;
            virtualKeyboardView.OnCloseKeyboardHandler += VirtualKeyboardView_OnCloseKeyboardHandler;
        }

        private void VirtualKeyboardView_OnCloseKeyboardHandler(object sender, EventArgs e)
        {
            _platformManager.MainDispatcher.Invoke(() =>
            {
                // Drops keyboard focus when the on-screen keyboard reports that it closed.
                Keyboard.ClearFocus();
            });
        }

        private void ModalWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Handlers are removed and the owned keyboard is closed, so it neither stays open nor
            // calls into this window after unload.
            if (virtualKeyboardView != null)
            {
                virtualKeyboardView.OnSelectKeyboardKeyValue -= VirtualKeyboardView_OnSelectKeyboardKeyValue;
                virtualKeyboardView.OnCloseKeyboardHandler -= VirtualKeyboardView_OnCloseKeyboardHandler;
                virtualKeyboardView.Close();
            }
        }

        private void ModalWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                // 不允许使用键盘触发事件
                e.Handled = true;
            }
        }

        /// <summary>
        /// PreviewKeyDown tunnels down before the text box sees the key, so handling it here stops
        /// physical typing. The KeyDown handler covers keys that bubble up.
        /// </summary>
        private void ModalWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (AppManager.IsVelrilorService)
            {
                // 不允许使用键盘触发事件
                e.Handled = true;
            }
        }
        #endregion
    }
}
