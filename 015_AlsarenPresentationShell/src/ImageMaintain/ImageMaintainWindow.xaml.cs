/*
 * Code-behind for a function window. When its data context is a ClipImage, it wraps the image in
 * an ImageMaintainWindowViewModel and binds to that view model instead.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ClipboardModule.View;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.ImageMaintain
{
    /// <summary>
    /// ImageMaintainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImageMaintainWindow : FunctionWindow
    {
        public ImageMaintainWindow()
        {
            InitializeComponent();
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);
            // Any other data context leaves DataContext as the base GenerateViewModel call set it.
            if (dataContext is ClipImage)
            {
                DataContext = new ImageMaintainWindowViewModel
                {
                    Image = dataContext as ClipImage,
                };
            }
        }
    }
}
