using System.IO;
using System.Linq;
using Alsaren.Modules.SystemSettingModule.ViewModels.Specials;
using Alsaren.Tests.Foundation;
using Xunit;

namespace Alsaren.Tests.ViewModels
{
    /// <summary>
    /// The LCD test page's patterns, from the workstation's start with the shipped etc\: the file the settings window
    /// loads into the test window (SelecteValue of the chosen pattern) is there and is a PNG.
    /// </summary>
    [Collection("Foundation statics")]
    public class LcdTestTests
    {
        [Fact]
        public void EachPatternTheTestWindowLoadsIsShippedWhereLcdTestUtilityLooks()
        {
            using (var shipped = new ShippedStart())
            {
                shipped.Start();
                var lcdTest = new LcdTestUtility();
                // "Sub Pixel Font" shows the window's SubPixelTestControl and loads no file.
                var names = lcdTest.LcdTestItems.Select(x => x.Key).Where(x => x != "Sub Pixel Font").ToList();
                Assert.Equal(8, names.Count);
                try
                {
                    Assert.All(names, name =>
                    {
                        lcdTest.SelectedItem = name;
                        var file = lcdTest.SelecteValue;
                        Assert.True(File.Exists(file), file);
                        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(file).Take(4));
                    });
                }
                finally
                {
                    lcdTest.SelectedItem = null;
                }
            }
        }
    }
}
