using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.LogonModule.Logon;
using Alsaren.Presentation.Shell.Startup;
using Alsaren.Services.SystemServices;
using Alsaren.Tests.Foundation;
using Xunit;

namespace Alsaren.Tests.ViewModels
{
    /// <summary>
    /// The log-on window's submit over the start's services and the data it ships
    /// (etc\systemsetting\user.ini: admin, password admin). The licence window's apply goes to the
    /// message box service, whose signatures hold WPF types Mono can't load, so it has no test here.
    /// </summary>
    [Collection("Foundation statics")]
    public class LogonWindowTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "alsaren-logon-" + Guid.NewGuid().ToString("N"));
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
        private readonly CultureInfo _uiCulture = Thread.CurrentThread.CurrentUICulture;

        public LogonWindowTests()
        {
            FoundationSetup.Run();
            // The workstation runs in a named culture (the system settings set its date format).
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "etc"), Path.Combine(_root, "etc"));
            var bin = Path.Combine(_root, "bin");
            Directory.CreateDirectory(bin);
            new Bootstrapper(bin).Start(Enumerable.Empty<ServiceRegistration>());
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
            Directory.Delete(_root, true);
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (var directory in Directory.GetDirectories(from))
            {
                Copy(directory, Path.Combine(to, Path.GetFileName(directory)));
            }
        }

        private static SecureString Typed(string text)
        {
            var password = new SecureString();
            foreach (var c in text)
            {
                password.AppendChar(c);
            }
            return password;
        }

        [Fact]
        public void SubmitLogsOnTheUserWithItsPasswordOnlyAndTypedNamesAreSuggestedOrRefused()
        {
            // After an earlier logon the window opens with that user's name; the password is typed.
            ServiceManager.Instance.GetService<ISystemSettingManager>().UserRepository.AutoLogon("admin");
            var login = new LoginWindowViewModel();
            Assert.Equal("admin", login.UserName);

            login.Password = Typed("wrong");
            login.Submit.Execute(null);
            Assert.False(login.IsPasswordCorrect);
            Assert.False(login.CloseRequesting);

            login.Password = Typed("admin");
            login.Submit.Execute(null);
            Assert.True(login.IsPasswordCorrect);
            Assert.True(login.CloseRequesting);
            Assert.Equal(ModalUiViewModel.ModalUiResult.Submit, login.Result);

            var other = new LoginWindowViewModel();
            other.UserName = "ad";
            Assert.Equal(new[] { "admin" }, other.PartiallyMatchedNames);
            other.UserName = "nobody";
            Assert.Empty(other.PartiallyMatchedNames);
            other.Password = Typed("admin");
            other.Submit.Execute(null);
            Assert.False(other.IsUserNameValid);
            Assert.False(other.CloseRequesting);
        }

        [Fact]
        public void TypingAPasswordStopsAutoLogonSoSubmitChecksIt()
        {
            var users = ServiceManager.Instance.GetService<ISystemSettingManager>().UserRepository;
            users.AutoLogon("admin");
            users.LastLoginUser.IsAutoLogin = true;
            try
            {
                var login = new LoginWindowViewModel();

                login.Password = Typed("wrong");
                login.Submit.Execute(null);
                Assert.False(login.IsPasswordCorrect);
                Assert.False(login.CloseRequesting);
            }
            finally
            {
                // The user list is saved outside the test's folder, so auto logon is switched off again.
                users.LastLoginUser.IsAutoLogin = false;
                users.AutoLogon("admin");
            }
        }
    }
}
