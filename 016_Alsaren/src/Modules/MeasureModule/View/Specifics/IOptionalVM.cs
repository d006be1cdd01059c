/*
 * Contract for a selector that receives a chosen OptionalValueVM through UpdateSelecteValue; it
 * declares no other members.
 */
using Alsaren.Modules.MeasureModule.View.Specifics;
using Alsaren.Modules.Common.ViewModels;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Modules.MeasureModule.View.Specifics
{
    /// <summary>
    /// 能选择器 接口
    /// </summary>
    public interface IOptionalVM
    {
        void UpdateSelecteValue(OptionalValueVM optionalVM);
    }
}
