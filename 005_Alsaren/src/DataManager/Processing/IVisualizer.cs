namespace Alsaren.DataManager.Processing;

/// <summary>
/// A display target that the render manager tracks; KeepLastImage keeps the previous frame on
/// screen.
/// </summary>
public interface IVisualizer
{
    bool KeepLastImage { get; }

    /// <summary>
    /// Is the visualizer a live visualizer or a review visualizer?
    /// Live visualizer corresponds to a pre- or post acquire process unit,
    /// and the display updates while acquiring or previewing (live mode);
    /// review visualizer corresponds to a review process unit, and the display
    /// updates while displaying a recorded scan (review mode).
    /// CAUTION: this is a temporary property that should be removed when the visualization drawing
    /// has been reworked.
    /// </summary>
    /// <returns></returns>
    bool IsLiveVisual();

    /// <summary>
    /// 强制重绘当前数据.
    /// </summary>
    void RedrawCurrent();
}
