/*
 * Holds a window whose DataContext is the object passed to GenerateViewModel. After the window is
 * shown, it hands the message box service's DoModalAction a delegate. When the DataContext is an
 * AutoAdjusModalUitViewModel, that delegate waits on the view model's finished event.
 */
using Alsaren.Infrastructure;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.Specials;
using Alsaren.Services.MessageService;

namespace Alsaren.Presentation.Shell.SystemSettingModule
{
    /// <summary>
    /// Interaction logic for BlankWindow.xaml
    /// </summary>
    public partial class BlankWindow : AlsarenWindow
    {
        public BlankWindow()
        {
            InitializeComponent();
        }

        protected override void OnAfterWindowShow()
        {
            base.OnAfterWindowShow();
            // The service comes from the global ServiceManager at each show, not once per window.
            var messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
            messageBoxService.DoModalAction(() =>
                                            {
                                                if (DataContext is AutoAdjusModalUitViewModel)
                                                {
                                                    var vm = ((AutoAdjusModalUitViewModel) DataContext);
                                                    // Blocks the thread running the delegate until the
                                                    // event is signalled or 4000 ms pass. The bool
                                                    // result is dropped, so a timeout ends the delegate
                                                    // the same way a signal does.
                                                    vm.FinishedManualResetEvent.WaitOne(4000);
												}
                                            });

        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);
            // The object is used as is, without wrapping, so OnAfterWindowShow's type test sees
            // exactly what the caller passed.
            DataContext = dataContext;
        }
    }
}
