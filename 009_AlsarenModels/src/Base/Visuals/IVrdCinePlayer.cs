using System;
using Alsaren.DataManager.Data;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// 用于访问的玩家.
    /// </summary>
    public interface IVrdCinePlayer : ICinePlayer
    {

        /// <summary>  
        /// Gets or sets a value indicating whether the cine update frame index.  
        /// </summary>  
        /// <remarks>  
        /// 是否更新帧索引, 当帧是显示当前 post-processing cine, 而不是可以从 post-processing cine读取.  
        /// </remarks>  
        bool IsUpdateFrameIndex { get; set; }

        /// <summary>
        /// 获取和起始时间和结束时间的帧间隔.
        /// </summary>
        /// <param name="startTime">开始时间.</param>
        /// <param name="endTime">结束时间.</param>
        /// <returns>一种帧间隔.</returns>
        int GetFrameInterval(double startTime, double endTime);

        /// <summary>
        /// 创建一个访问者读取帧从 cine.
        /// </summary>
        /// <param name="startTime">起始时间.</param>
        /// <param name="endTime">结束时间.</param>
        /// <param name="frameRate">帧率,赫兹.</param>
        /// <param name="baseState">读取设置的帧.</param>
        /// <param name="cineCycles">总上映 周期.</param>
        /// <param name="allFrames">意味着所有框架, <paramref name="frameRate"/> 然后忽略.</param>
        /// <returns>一个访客.</returns>
        ICineVisitor CreateCineVisitor(double startTime, double endTime, double frameRate, BaseState baseState, int cineCycles, bool allFrames = false);

        /// <summary>
        /// 指定的时间.
        /// </summary>
        /// <param name="time">指定时间.</param>
        void JumpTo(double time);

        /// <summary>
        /// Holds back customised frame updates while a single frame is shown; dispose the result to
        /// release the lock.
        /// </summary>
        IDisposable LockOnUpdateCustomizeFrameWhileSingleFrame();
    }
}
