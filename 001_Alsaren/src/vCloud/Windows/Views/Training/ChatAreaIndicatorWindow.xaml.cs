/*
 * Small indicator window that raises Clicked from its preview mouse-down handler. Its position is
 * fixed before the layout loads: Top is 50, and Left is 500 units in from the primary screen's
 * right edge, clamped at 0. For example, on a 1920-wide screen Left is 1420, and on a 400-wide
 * screen it is 0.
 */
using System;
using System.Windows;
using System.Windows.Input;


namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// ChatAreaIndicatorWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChatAreaIndicatorWindow : BaseWindow
    {
        private double _chatAreaHeight;

        public event EventHandler Clicked;

        public ChatAreaIndicatorWindow()
        {
            this.Top = 50;
            double left = SystemParameters.PrimaryScreenWidth - 500d;
            this.Left = left > 0 ? left : 0;
            this.WindowStartupLocation = WindowStartupLocation.Manual;

            this.InitializeComponent();
            this.CaptionElements = new[] { this.ImageChatIndicator };
        }

        private void UIElement_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
