using System;
using System.Reflection;
using System.Threading.Tasks;
using Alsaren.Modules.CBI.View;
using Xunit;

namespace Alsaren.Tests.Measure
{
    /// <summary>
    /// The CBI analysis chart's axis setting (private to CBIAnalysisViewModel, whose chart needs WPF): the tick
    /// step it picks for an axis range.
    /// </summary>
    public class CbiAxisTests
    {
        [Fact]
        public void AnEmptyAxisRangeGetsATickStepOfOne()
        {
            var axisSetting = Activator.CreateInstance(typeof(CBIAnalysisViewModel).GetNestedType("AxisSetting", BindingFlags.NonPublic), true);
            var getInterval = axisSetting.GetType().GetMethod("GetIntervalFromSpan");
            // A curve whose points share one X (or Y) value gives a range of width 0; 0 to 370 gives 40.
            var empty = Task.Run(() => (double)getInterval.Invoke(axisSetting, new object[] { 12d, 12d }));

            Assert.True(empty.Wait(TimeSpan.FromSeconds(5)));
            Assert.Equal(1d, empty.Result);
            Assert.Equal(40d, (double)getInterval.Invoke(axisSetting, new object[] { 0d, 370d }));
        }
    }
}
