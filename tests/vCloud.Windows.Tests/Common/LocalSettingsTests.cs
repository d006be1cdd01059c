using System;
using System.IO;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using vCloud.Server;
using Xunit;

namespace vCloud.Windows.Tests.Common
{
    /// <summary>
    /// The log-on profile, as the client runs it (Common/CloudClientRun) on the cloud server stand-in: doctor logs on
    /// through the log-on page with his password remembered, and the next start's local store (a new LocalDataManager
    /// on the same data folder, as AppManager makes it) reads the profile back from LoginProfile.prof, as the next
    /// log-on page fills itself from it.
    /// </summary>
    public class LocalSettingsTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(new[] { new Account { Id = "acc-1", Name = "doctor", Password = "pa55:word" } });

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void LoginProfileIsStoredAndReadBackByTheNextStart()
        {
            using (new CloudClientRun(_server, "doctor", "pa55:word", onLogOnPage: login =>
            {
                login.IsRememberPassword = true;
                return Task.CompletedTask;
            }))
            {
                var profile = new LocalDataManager().ProfileOfLastLogin;
                Assert.Equal("acc-1", profile.AccountId);
                Assert.Equal("doctor", profile.AccountName);
                Assert.Equal("pa55:word", profile.AccountPassord);
                Assert.True(profile.IsRememberPassword);
                Assert.False(profile.AutoLogin);
            }
        }

        // On the next log-on doctor no longer wants it remembered: the stored profile drops the password.
        [Fact]
        public void APasswordNoLongerRememberedLeavesTheProfile()
        {
            var folder = Path.Combine(Path.GetTempPath(), "vcloud-profile-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (new CloudClientRun(_server, "doctor", "pa55:word", folder, onLogOnPage: login =>
                {
                    login.IsRememberPassword = true;
                    return Task.CompletedTask;
                }))
                {
                }

                using (new CloudClientRun(_server, "doctor", "pa55:word", folder, onLogOnPage: login =>
                {
                    login.IsRememberPassword = false;
                    return Task.CompletedTask;
                }))
                {
                    var profile = new LocalDataManager().ProfileOfLastLogin;
                    Assert.False(profile.IsRememberPassword);
                    Assert.Equal(string.Empty, profile.AccountPassord);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
