using System.IO;
using Alsaren.Infrastructure.Interfaces;
using vCloud.Windows.Displayers.AlsarenDisplayer.Services;
using Xunit;

namespace vCloud.Windows.Tests.Display
{
    /// <summary>
    /// The ultrasound display's system settings, as the multi-display panel registers them with the
    /// language it read: the factory values come from the workstation's settings shipped beside the
    /// client (Displayers\AlsarenDisplay\SystemSetting), the language from the argument.
    /// </summary>
    public class DisplaySettingsTests
    {
        [Fact]
        public void TheShippedFactoryValuesAndTheGivenLanguageAreRead()
        {
            // The manager looks beside its caller's assembly; the runner runs a shadow copy of it,
            // so what the build shipped beside it is put there too.
            const string folder = "Displayers/AlsarenDisplay/SystemSetting";
            var shipped = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, folder);
            var beside = Path.Combine(Path.GetDirectoryName(typeof(DisplaySettingsTests).Assembly.Location), folder);
            Directory.CreateDirectory(beside);
            foreach (var file in Directory.GetFiles(shipped))
            {
                File.Copy(file, Path.Combine(beside, Path.GetFileName(file)), true);
            }

            ISystemSettingValues settings = new LorvizoSystemSettingManager("Chinese");

            Assert.Equal("Hadlock", settings.GetParameterValue("EFW_Table"));
            Assert.True(settings.GetParameterValue("ShowGaAfterMeasure", false));
            Assert.Equal("Chinese", settings.GetParameterValue("Language"));
        }
    }
}
