using System;
using System.Linq;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// Changing one's password (the account page, AccountDetailView over MyPageViewModel, its ChangePassword opening
    /// ChangePasswordWindow over AlterPasswordViewModel) on the cloud server stand-in: a wrong original password is
    /// refused as such, the right one changes it, and the next log-on takes the new password.
    /// </summary>
    public class AccountPasswordTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(new[] { new Account { Id = "acc-1", Name = "doctor", Password = "secret" } });

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void AWrongOriginalIsRefusedAndTheRightOneChangesThePasswordForTheNextLogOn()
        {
            using (var doctor = new CloudClientRun(_server, "doctor", "secret"))
            {
                // The account page's view model as the My plugin makes it (the plugin is made once a process, with the first client's managers).
                doctor.Ui(() => new MyPageViewModel().ChangePasswordCommand.Execute(null));
                var change = doctor.WaitShown<IAlterPasswordPageViewModel, AlterPasswordViewModel>();
                doctor.Ui(() =>
                {
                    change.OriginalPassword = "wrong1";
                    change.NewPassword = change.ConfirmNewPassword = "secret2";
                    change.ConfirmCommand.Execute(null);
                });
                Assert.True(doctor.Until(() => change.ErrorText == TranslateHelper.Translate("OriginalPasswordError")));
                doctor.Ui(() =>
                {
                    change.OriginalPassword = "secret";
                    change.ConfirmCommand.Execute(null);
                });
                Assert.True(doctor.Until(() => doctor.Hints.Contains("AlterPasswordSuccess")));
            }
            // The client logs on as the account given, or throws.
            new CloudClientRun(_server, "doctor", "secret2").Dispose();
        }
    }
}
