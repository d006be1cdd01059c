/*
 * On-screen keyboard window. Its handlers switch between a digit page and a symbol page, and
 * between lowercase and uppercase letter panels. Each pressed key is reported to subscribers as a
 * string through OnSelectKeyboardKeyValue. ShowVirtualKeyboard shows the window and places it
 * centred along the bottom of its owner's screen. Close only hides it and raises
 * OnCloseKeyboardHandler, so the same instance can be shown again. Physical key presses are
 * swallowed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using vCloud.Windows.Helpers;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// VirtualKeyboard.xaml 的交互逻辑
    /// </summary>

    public partial class VirtualKeyboard : ModalWindow
    {
        /// <summary>
        /// 0 while the digit page (Grid1) is shown, 1 while the symbol page (Grid2) is shown.
        /// Button_Click toggles it.
        /// </summary>
        private int index = 0;
        /// <summary>
        /// 0 while the lowercase panel is shown, 1 while the uppercase panel is shown.
        /// </summary>
        private int index2 = 0;
        private string Password;

        private ILoginManager _loginManager;
        private IAccountManager _accountManager;

        public VirtualKeyboard()
            : base()
        {
            InitializeComponent();

            _loginManager = AppManager.Instance.GetManager<ILoginManager>();
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();

            //默认主页面是数字显示,二级页面隐藏
            Grid2.Visibility = Visibility.Collapsed;
            Grid1.Visibility = Visibility.Visible;

            //默认字母使用小写
            Lowercase.Visibility = Visibility.Visible;
            Uppercase.Visibility = Visibility.Collapsed;
        }



        /// <summary>
        /// 数字 主页面 <-> #+= 二级页面
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //等于0匹配#+=页面,不等于0匹配数字页面
            if (index == 0)
            {
                Grid1.Visibility = Visibility.Collapsed;
                Grid2.Visibility = Visibility.Visible;

                index++;
                // The toggle key is relabelled to name the page it will switch back to.
                special.Content = "abc";
            }
            else
            {
                Grid2.Visibility = Visibility.Collapsed;
                Grid1.Visibility = Visibility.Visible;

                index = 0;
                special.Content = "?#+";

            }

        }




        /// <summary>
        /// 字母 大写 <==> 小写
        /// index2 等于0匹配大写 ,不等于0匹配小写
        /// </summary>
        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            if (index2 == 0)
            {
                Uppercase.Visibility = Visibility.Visible;
                Lowercase.Visibility = Visibility.Collapsed;

                // Both branches of the case switch also collapse the symbol page.
                Grid2.Visibility = Visibility.Collapsed;

                index2++;
            }
            else
            {
                Lowercase.Visibility = Visibility.Visible;
                Uppercase.Visibility = Visibility.Collapsed;

                Grid2.Visibility = Visibility.Collapsed;
                index2 = 0;
            }
        }

        /// <summary>
        /// 数字 +
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Button btn = (sender as Button);

            // A button with null Content is reported as "delete". Any other button sends its
            // Content as text, for example "7".
            OnSelectKeyboardKeyValue?.Invoke(this, btn.Content != null ? btn.Content.ToString() : "delete");
        }




        /// <summary>
        /// 空格
        /// </summary>
        private void Button_Click_Space(object sender, RoutedEventArgs e)
        {
            OnSelectKeyboardKeyValue?.Invoke(this, " ");

        }


        public event EventHandler OnCloseKeyboardHandler;
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            // The sender passed to handlers is the boxed value true, not this window, and the
            // arguments are null.
            OnCloseKeyboardHandler?.Invoke(true, null);
        }

        public void ShowVirtualKeyboard()
        {
            // Show comes first. The owner's handle then picks the screen, so Owner must be set
            // before this call.
            Show();

            var primaryScreen = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(this.Owner).Handle);
            var scale = ScreenHelper.GetScalingRatio();
            // WorkingArea values are divided by the scaling ratio to turn them into window units.
            // Example: a working area at 0,0 of 1920x1040 with scale 1.5 gives 1280x693.3. An
            // 800x300 window then gets Left = 640 - 400 = 240 and Top = 693.3 - 300 = 393.3.
            Left = primaryScreen.WorkingArea.Left / scale + primaryScreen.WorkingArea.Width / scale / 2 - this.Width / 2;
            Top = primaryScreen.WorkingArea.Top / scale + primaryScreen.WorkingArea.Height / scale - this.Height;
        }

        public event EventHandler<string> OnSelectKeyboardKeyValue;

        /// <summary>
        /// Set only in OnClosed. Hiding never sets it, so callers can tell a hidden keyboard, which
        /// can be shown again, from a closed one, which cannot.
        /// </summary>
        public bool IsClosed { get; private set; }
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            IsClosed = true;
        }

        private void ModalWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking every key event handled during the preview stops physical keys from reaching
            // any control in this window.
            e.Handled = true;
        }
    }

}
