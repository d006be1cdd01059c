/*
 * Provides static helpers that control the caliper lines of the render service's auxiliary line
 * layer. Each helper looks up IRenderService from the service manager every time it is called and
 * does nothing if the service or its layer is null. LockCaliper sets the two movement flags as
 * given, and UnlockCaliper sets both flags to true. HideCaliper and ShowCaliper switch only the
 * layer's visibility. ResetCaliper does both: it allows movement in both directions and shows the
 * layer. The class keeps no state, so the helpers can be called in any order.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Modules.RenderModule;
namespace Alsaren.Modules.MeasureModule
{
    static class CaliperExtension
    {
        /// <summary>
        /// 设置游标是否可以垂直移动、是否可以水平移动
        /// </summary>
        /// <param name="verticalMoveable"></param>
        /// <param name="horizontalMoveable"></param>
        internal static void LockCaliper(Boolean verticalMoveable, Boolean horizontalMoveable)
        {
            // The service is looked up on every call and never cached.
            var renderService = ServiceManager.Instance.GetService<IRenderService>();
            if (renderService!= null)
            {
                AuxiliaryLineLayer auxiliLayer = renderService.AuxiliaryLineLayer;
                if (auxiliLayer!= null)
                {
                    // The flags say whether movement is allowed, so LockCaliper(false, true)
                    // blocks vertical movement and still allows horizontal movement.
                    auxiliLayer.AuxiliaryLineVerticalMoveable = verticalMoveable;
                    auxiliLayer.AuxiliaryLineHorizontalMoveable = horizontalMoveable;
                }
            }
        }

        /// <summary>
        /// Changes only visibility; the movement flags keep their previous values.
        /// </summary>
        internal static void HideCaliper()
        {
            var renderService = ServiceManager.Instance.GetService<IRenderService>();
            if (renderService != null)
            {
                AuxiliaryLineLayer auxiliLayer = renderService.AuxiliaryLineLayer;
                if (auxiliLayer != null)
                    auxiliLayer.IsVisible = false;
            }
        }

        internal static void ShowCaliper()
        {
            var renderService = ServiceManager.Instance.GetService<IRenderService>();
            if (renderService != null)
            {
                AuxiliaryLineLayer auxiliLayer = renderService.AuxiliaryLineLayer;
                if (auxiliLayer != null)
                    auxiliLayer.IsVisible = true;
            }
        }

        /// <summary>
        /// 游标解锁
        /// </summary>
        internal  static void UnlockCaliper()
        {
            var renderService = ServiceManager.Instance.GetService<IRenderService>();
            if (renderService!= null)
            {
                AuxiliaryLineLayer auxiliLayer = renderService.AuxiliaryLineLayer;
                if (auxiliLayer!= null)
                {
                    // Gives the same result as LockCaliper(true, true).
                    auxiliLayer.AuxiliaryLineVerticalMoveable = true;
                    auxiliLayer.AuxiliaryLineHorizontalMoveable = true;
                }
            }
        }

        internal static void ResetCaliper()
        {
             var renderService = ServiceManager.Instance.GetService<IRenderService>();
            if (renderService!= null)
            {
                AuxiliaryLineLayer auxiliLayer = renderService.AuxiliaryLineLayer;
                if (auxiliLayer!= null)
                {
                    // Combines UnlockCaliper and ShowCaliper using a single service lookup.
                    auxiliLayer.AuxiliaryLineVerticalMoveable = true;
                    auxiliLayer.AuxiliaryLineHorizontalMoveable = true;
                    auxiliLayer.IsVisible = true;
                }
            }
        }
    }
}
