/*
 * Tests the user repository on a workstation started from the shipped settings: auto-logon of a
 * known user, the admin created when the factory user file is gone, a saved password not written
 * as plain text, and the factory users kept when the user's own file can't be read. Each test
 * starts its own workstation in the constructor and disposes it afterwards.
 */
using System;
using System.IO;
using System.Security;
using Alsaren.Services.SystemServices.UserManage;
using Alsaren.Tests.Foundation;
using Xunit;

namespace Alsaren.Tests.SystemServices
{
    /// <summary>
    /// The program runs in bin\ after the workstation's start with the shipped settings; its factory user file is
    /// ..\etc\systemsetting\user.ini (admin), the user's own is Userdefined\user.ini.
    /// </summary>
    [Collection("Foundation statics")]
    public class UserAccountsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own started copy of the
        /// shipped files.
        /// </summary>
        private readonly ShippedStart _shipped = new ShippedStart();

        public UserAccountsTests()
        {
            _shipped.Start();
        }

        public void Dispose() => _shipped.Dispose();

        [Fact]
        public void AutoLogonTakesOnlyAKnownUser()
        {
            var repository = new UserRepository();

            Assert.False(repository.AutoLogon("nobody"));
            Assert.False(repository.AutoLogon(string.Empty));
            Assert.True(repository.AutoLogon("admin"));
            // A second repository still reports admin, so the last login outlives the repository
            // that recorded it.
            Assert.Equal("admin", new UserRepository().LastLoginUser.UserName);
        }

        [Fact]
        public void WithoutAFactoryFileTheAdministratorIsMade()
        {
            // With the factory file deleted, the repository must create admin with password
            // "admin" and write the file again, as the asserts below check.
            File.Delete(_shipped.Etc(Path.Combine("systemsetting", "user.ini")));

            var repository = new UserRepository();

            Assert.True(repository.IsUserNameValid("admin"));
            Assert.True(repository.Logon("admin", Secure("admin")));
            Assert.True(File.Exists(_shipped.Etc(Path.Combine("systemsetting", "user.ini"))));
        }

        [Fact]
        public void APasswordIsSavedHashedAndStillLogsOn()
        {
            Assert.True(new UserRepository().Logon("admin", Secure("admin")));

            Assert.DoesNotContain("Password = admin", File.ReadAllText(Path.Combine(_shipped.Root, "Userdefined", "user.ini")));
            var repository = new UserRepository();
            Assert.False(repository.Logon("admin", Secure("wrong")));
            Assert.True(repository.Logon("admin", Secure("admin")));
        }

        [Fact]
        public void TheFactoryUsersStayWhenTheUsersOwnFileCannotBeRead()
        {
            // This logon creates the user's own file, so the FileStream below has a file to open.
            Assert.True(new UserRepository().Logon("admin", Secure("admin")));

            // Another program holds the user's own file open, sharing it with no one.
            using (new FileStream(Path.Combine(_shipped.Root, "Userdefined", "user.ini"), FileMode.Open, FileAccess.Read, FileShare.None))
            {
                var repository = new UserRepository();

                Assert.True(repository.IsUserNameValid("admin"));
            }
        }

        [Fact]
        public void LogonRefusesAnUnknownUser()
        {
            Assert.False(new UserRepository().Logon("nobody", Secure("admin")));
        }

        /// <summary>
        /// Logon takes a SecureString, so the text is appended to one character by character.
        /// </summary>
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
