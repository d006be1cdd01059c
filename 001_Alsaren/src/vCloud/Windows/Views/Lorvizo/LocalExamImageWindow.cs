/*
 * Shows a window whose Header is registered as its caption element, which is flagged for the
 * secondary screen and can be opened from any thread.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Views.Lorvizo
{
    /// <summary>
    /// LocalExamImageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LocalExamImageWindow : BaseWindow, IPage
    {
        public LocalExamImageWindow()
        {
            InitializeComponent();

            CaptionElements = new FrameworkElement[]
            {                
                Header,
            };
            NeedShowOnSecondaryScreen = true;
        }

        public void ShowPage()
        {
            // Show must run on the window's own dispatcher thread, so Invoke moves the call there
            // and waits for it to finish.
            Dispatcher.Invoke(Show);
        }        
    }
}
