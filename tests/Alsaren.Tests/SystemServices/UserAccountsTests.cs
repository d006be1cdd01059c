using System;
using System.IO;
using System.Security;
using Alsaren.Infrastructure;
using Alsaren.Services.SystemServices.UserManage;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.SystemServices
{
    /// <summary>
    /// The program runs in bin\; its factory user file is ..\etc\systemsetting\user.ini, the
    /// user's own is Userdefined\user.ini.
    /// </summary>
    [Collection("Foundation statics")]
    public class UserAccountsTests : IDisposable
    {
        private readonly ModelSettings _settings = new ModelSettings().Set("PathManager", "UserdefinedFolder", "Userdefined");

        public UserAccountsTests()
        {
            ServiceManager.AssignRootPath(Path.Combine(_settings.Root, "bin"));
            Directory.CreateDirectory(ServiceManager.UserDefinedPath);
            _settings.Write(Path.Combine("etc", "systemsetting", "user.ini"),
                "[UserRecord_admin]\n  UserName = admin\n  Password = secret\n  Authority = admin\n  IsAutoLogin = False\n");
        }

        public void Dispose()
        {
            _settings.Dispose();
        }

        [Fact]
        public void AnAddedUserLogsOnAndAWrongPasswordIsRefused()
        {
            var repository = new UserRepository();
            Assert.True(repository.IsUserNameValid("admin"));

            repository.Add(new User { UserName = "doctor", Password = "pw1", Authority = "user" });
            repository.SaveUsersInformation();

            var reloaded = new UserRepository();
            Assert.True(reloaded.IsUserNameValid("doctor"));
            Assert.False(reloaded.Logon("doctor", Secure("pw2")));
            Assert.True(reloaded.Logon("doctor", Secure("pw1")));
            Assert.Equal("doctor", reloaded.LastLoginUser.UserName);
            Assert.Equal("doctor", new UserRepository().LastLoginUser.UserName);
        }

        [Fact]
        public void AutoLogonTakesOnlyAKnownUser()
        {
            var repository = new UserRepository();

            Assert.False(repository.AutoLogon("nobody"));
            Assert.False(repository.AutoLogon(string.Empty));
            Assert.True(repository.AutoLogon("admin"));
            Assert.Equal("admin", new UserRepository().LastLoginUser.UserName);
        }

        [Fact]
        public void WithoutAFactoryFileTheAdministratorIsMade()
        {
            File.Delete(Path.Combine(_settings.Root, "etc", "systemsetting", "user.ini"));

            var repository = new UserRepository();

            Assert.True(repository.IsUserNameValid("admin"));
            Assert.True(repository.Logon("admin", Secure("admin")));
            Assert.True(File.Exists(Path.Combine(_settings.Root, "etc", "systemsetting", "user.ini")));
        }

        private static SecureString Secure(string text)
        {
            var secure = new SecureString();
            foreach (var c in text)
            {
                secure.AppendChar(c);
            }
            return secure;
        }
    }
}
