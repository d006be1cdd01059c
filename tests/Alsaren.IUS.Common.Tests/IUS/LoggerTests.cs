using System.IO;
using System.Linq;
using Alsaren.IUS.Common.Log;
using Xunit;

namespace Alsaren.IUS.Common.Tests.IUS
{
    public class LoggerTests
    {
        [Fact]
        public void InitializedLoggerWritesLinesToTheDataFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            CommonInitializer.Initialize(folder);

            Logger.WriteLineInfo("hello log");
            Logger.WriteLineError("bad thing");

            var file = Directory.GetFiles(Path.Combine(folder, "Logs"), "Log_*.log").Single();
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                var text = reader.ReadToEnd();
                Assert.Contains("]-I ; hello log", text);
                Assert.Contains("]-E ; bad thing", text);
            }
        }
    }
}
