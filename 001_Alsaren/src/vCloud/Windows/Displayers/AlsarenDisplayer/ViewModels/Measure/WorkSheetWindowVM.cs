/*
 * Adds image capture to the worksheet window. On activation it registers a WorkSheetMirrorControl,
 * bound to itself, with ImageStorager under the WorkSheet category; submit stores that category's
 * image, and closing unregisters it. Submit therefore relies on activation having run before
 * close.
 */
using System.Windows.Input;
using vCloud.Windows.Displayers.AlsarenDisplayer.Utilities;
using vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.WorkSheets;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure
{
    public class WorkSheetWindowVm : WorkSheetWindowVM
    {
        public ICommand CloseCommand { get; private set; } //true command

        public WorkSheetWindowVm()
        {
            CloseCommand = Cancel;
        }

        protected override void OnSubmit(object obj)
        {
            ImageStorager.Instance.Store(ImageCategories.WorkSheet, "", "");
        }

        public override void OnActive()
        {
            base.OnActive();

            ImageStorager.Instance.Register(ImageCategories.WorkSheet, new WorkSheetMirrorControl
            {
                DataContext = this
            });
        }

        protected override void OnClosed()
        {
            ImageStorager.Instance.Unregister(ImageCategories.WorkSheet);
            base.OnClosed();
        }
    }
}
