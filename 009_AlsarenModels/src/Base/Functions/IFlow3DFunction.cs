/*
 * Named function that toggles trackball operation, returns the active pre-3D ROI function and
 * shows or hides the 3D flow view.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.FourDMode;

namespace Alsaren.Models.Base.Functions
{
    public interface IFlow3DFunction : IFunction, INamedObject<string>
    {
        bool EnableTrackballOperation { get; set; }

        /// <summary>
        ///     获取当前激活的翻转截面
        /// </summary>
        IPre3DRoiFunction GetActivePre3DRoiFunction();

        /// <summary>
        /// 是否需要显示Flow3D,如果都不显示则返回false
        /// </summary>
        bool NeedShowFlow3D();

        void ShowFlow3D();

        void HideFlow3D();
    }
}
