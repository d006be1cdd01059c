/*
 * Unlocks the reset screen. When the ReleaseLock command runs and LockPassword equals
 * Password_Now, the UI service creates and shows the ResetWindow. Otherwise a translated
 * wrong-password message is shown.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Services.MessageService;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class ResetGroupViewModel : PasswordCheckerGroupViewModel
    {
        private const string Password_V15 = "<RESET_PASSWORD_V15>";
        private const string Password_V160 = "<RESET_PASSWORD>";
        private const string Password_Now = "<RESET_PASSWORD>";

        public ResetGroupViewModel(string name) : base(name)
        {
        }

        protected override void OnReleaseLock(object args)
        {
            var messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
            // Only Password_Now is compared, with a case-sensitive match; a null entry gets the
            // error box.
            if (LockPassword != Password_Now)
            {
                messageBoxService.ShowMessageBox("Error", TranslateHelper.Translate("WrongPassword"),
                    MessageBoxButtonEnum.Ok);
            }
            else
            {
                var uiService = ServiceManager.Instance.GetService<IUiService>();
                // The window gets no data context from here.
                var window = uiService.CreateWindow("ResetWindow", null);
                uiService.ShowUi(window);
            }
        }
    }
}
