using System;
using System.IO;
using System.Text.RegularExpressions;
using PushApp;
using Xunit;

namespace PushApp.Tests.PushApp
{
    public class PushAppTests
    {
        // "/p:vr=" carries the camera resolution as the host formats it: frame rate;height;width.
        [Fact]
        public void ResolutionArgumentGivesFrameRateHeightAndWidth()
        {
            var resolution = DeviceResolution.Parse("30;720;1280");

            Assert.Equal(30, resolution.AverageFrameRate);
            Assert.Equal(720, resolution.FrameHeight);
            Assert.Equal(1280, resolution.FrameWidth);
            Assert.Null(DeviceResolution.Parse("720;1280"));
        }

        [Fact]
        public void LogAppendsTimedLineToTodaysFile()
        {
            string marker = Guid.NewGuid().ToString("N");
            PushLogger.Initialize();
            PushLogger.Log(marker);

            string path = Path.Combine(AppContext.BaseDirectory, "Logs", $"Log_{DateTime.Now:yyyyMMdd}.log");
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Assert.Matches(new Regex(@"^\[\d{14},\d{3}\]-" + marker + "$", RegexOptions.Multiline), reader.ReadToEnd());
            }
        }
    }
}
