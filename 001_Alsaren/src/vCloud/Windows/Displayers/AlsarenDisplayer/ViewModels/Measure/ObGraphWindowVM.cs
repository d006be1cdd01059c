/*
 * Extends the OB graph view model with window commands: Cancel, relabelled Exit, also serves as
 * CloseCommand, and the default result is Cancel. Both the inherited save command and SaveAs store
 * the graph image through ImageStorager under the ObGraph category. They differ only in the path
 * argument, and both log any exception instead of letting it escape.
 */
using System;
using System.Windows.Input;
using vCloud.Windows.Displayers.AlsarenDisplayer.Utilities;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using static Alsaren.Infrastructure.ViewModels.ModalUiViewModel;
using Alsaren.Modules.MeasureModule.View.OBGraphs;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure
{
    public class ObGraphWindowVm : ObGraphViewModel
    {
        public ButtonCommand SaveAsCommand { get; private set; }

        public ICommand CloseCommand { get; private set; } //true command

        public ObGraphWindowVm()
        {
            Result = ModalUiResult.Cancel;
            Cancel.Description = "Exit";
            CloseCommand = Cancel;

            SaveAsCommand = new ButtonCommand("SaveAs", OnExecuteSaveAsCommand)
            {
                Description = "SaveAs",
                Icon = IconEnum.Save
            };
        }

        protected override void OnExecuteSaveCommand(object e)
        {
            try
            {
                ImageStorager.Instance.Store(ImageCategories.ObGraph, "", "");
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("{0}", ex);
            }
        }

        private void OnExecuteSaveAsCommand(object param)
        {
            try
            {
                var fbd = new System.Windows.Forms.FolderBrowserDialog();

                // The image is stored only when the dialog returns OK; cancelling the folder
                // dialog stores nothing.
                if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ImageStorager.Instance.Store(ImageCategories.ObGraph, fbd.SelectedPath, "");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("{0}", ex);
            }
        }

    }
}
