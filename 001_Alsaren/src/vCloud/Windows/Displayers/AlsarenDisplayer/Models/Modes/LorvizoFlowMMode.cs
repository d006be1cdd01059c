/*
 * Adds IFlowM to LorvizoFlowMode and otherwise inherits its flow-area setup and teardown
 * unchanged.
 */
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Modes
{
    /// <summary>
    /// 灰阶融合
    /// </summary>
    public class LorvizoFlowMMode : LorvizoFlowMode, IFlowM
    {
        public LorvizoFlowMMode(string name, IVisual visual, IModeMeta meta) : base(name, visual, meta)
        {
        }
    }
}
