using Alsaren.DataManager.Processing;

namespace Alsaren.DataManager.Render;

/// <summary>
/// Interface for the VisualRenderPause class.
/// </summary>
public interface IVisualRenderPause
{
    /// <summary>
    /// 当接收到重置帧，一定时间不渲染，<see cref="VisualRenderPause"/>
    /// 但是时钟一直前进.
    /// </summary>
    /// <param name="time">制定暂停时间的时钟.</param>
    void Trigger(double time);

    /// <summary>
    /// Determine the current status allows the next render.
    /// </summary>
    /// <param name="visualizer">current Visualizer.</param>
    /// <param name="time">the current time of the visualizer.</param>
    bool CanRender(IVisualizer visualizer, double time);
}
