/*
 * Converts between device-independent units and pixels using the platform scale, which is read
 * once from the platform manager when the class is first used.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Utilities
{
    /// <summary>
    /// 屏幕显示相关工具类
    /// </summary>
    internal class DisplayHelper
    {
        static DisplayHelper()
        {
            Scale = AppManager.Instance.GetManager<IPlatformManager>().Scale;
        }
        private static readonly float Scale;
        /// <summary>
        /// 与设备无关的单位转换成设备相关的单位(像素)
        /// </summary>
        public static float DipToPixels(float dipValue)
        {
            // With Scale 2, a value of 10 gives 20.5; the added 0.5 makes a later truncation round
            // to the nearest pixel.
            return dipValue * Scale + 0.5f;
        }
        /// <summary>
        /// 设备相关的单位(像素)转换成与设备无关的单位
        /// </summary>
        public static float PixelsToDip(float pxValue)
        {
            return pxValue / Scale + 0.5f;
        }
    }
}
