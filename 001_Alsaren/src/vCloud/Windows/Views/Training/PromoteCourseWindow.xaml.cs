/*
 * Modal window for promoting a course. It copies the view model's link to the clipboard and saves
 * its poster bytes to a file the user picks, reporting each outcome with a translated hint
 * message.
 */
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// PromoteCourseWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PromoteCourseWindow : ModalWindow
    {
        public PromoteCourseWindow()
            : base(true)
        {
            InitializeComponent();
            this.CaptionElements = new FrameworkElement[] { this.Header };
        }

        private void CopyLinkButtonClick(object sender, RoutedEventArgs e)
        {
            // Fetched outside the try, so the catch can still show a hint.
            var uiManger = AppManager.Instance.GetManager<IUIManager>();
            try
            {
                // Without a PromoteCoursePageViewModel as DataContext, nothing is copied and no
                // hint appears. Clipboard errors go to the catch, which logs them and shows
                // CopyFailed.
                if (this.DataContext is PromoteCoursePageViewModel promoteCoursePageViewModel)
                {
                    Clipboard.SetDataObject(promoteCoursePageViewModel.Link);
                    uiManger.ShowHintMessage(TranslateHelper.Translate("CopySuccess"));
                }
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"Copy course link failed:{exception}");
                uiManger.ShowHintMessage(TranslateHelper.Translate("CopyFailed"));
            }
        }
        private void SavePosterButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is PromoteCoursePageViewModel promoteCoursePageViewModel)
            {
                var uiManger = AppManager.Instance.GetManager<IUIManager>();
                try
                {
                    // Suggests the course Name as the file name and offers only *.jpg; cancelling
                    // the dialog does nothing.
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "Image|*.jpg";
                    saveFileDialog.FileName = promoteCoursePageViewModel.Name;
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        // FileMode.Create overwrites an existing file, and the Poster bytes are
                        // written unchanged, without re-encoding. Any failure here, including a
                        // null Poster, is logged and reported as SaveFailed.
                        using (FileStream fs = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            fs.Write(promoteCoursePageViewModel.Poster, 0, promoteCoursePageViewModel.Poster.Length);
                            fs.Close();
                        }
                        uiManger.ShowHintMessage(TranslateHelper.Translate("SaveSucceed"));
                    }
                }
                catch (Exception exception)
                {
                    Logger.WriteLineError($"Save Poster failed:{exception}");
                    uiManger.ShowHintMessage(TranslateHelper.Translate("SaveFailed"));
                }
            }
        }
    }
}
