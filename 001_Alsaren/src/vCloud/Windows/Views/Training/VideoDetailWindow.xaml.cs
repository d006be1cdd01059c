/*
 * Code-behind for a modal video detail window that uses its header as the caption element and is
 * owned by the main window.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Training
{
    public partial class VideoDetailWindow : ModalWindow
    {
        public VideoDetailWindow()
            : base()
        {
            InitializeComponent();
            this.CaptionElements = new FrameworkElement[]
                                {
                                    Header,
                                

        };
            this.Owner = MainWindow.Instance;
        }
    }
}
