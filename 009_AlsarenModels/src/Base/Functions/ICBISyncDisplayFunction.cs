using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// CBI反显功能（组织/B）
    /// </summary>
    public interface ICBISyncDisplayFunction
    {
        /// <summary>
        /// get cbi visual
        /// </summary>
        IReplayVisual CBISyncVisual { get; }
        
        /// <summary>
        /// 是否在CBI反显过程中
        /// </summary>
        bool Running { get; }

        /// <summary>
        ///  判断是否能开启CBI反显
        /// </summary>
        bool IsCBISyncActive { get; }
        
        /// <summary>
        /// tissue mode
        /// </summary>
        IMode Tissue { get; }
    }
}
