namespace Alsaren.Presentation.Controls.Commons
{
    /// <summary>
    /// None is first, so it is the default value.
    /// </summary>
    public enum SlideInPosition
    {
        None, Top, Left, Right, Bottom
    }

    public enum SlideOrientation
    {
        In, Out
    }

    public enum SlideAction
    {
        Starting, Start, Move, Completed, Cancel
    }

    /// <summary>
    /// Implemented by panels that slide in from the edge given by Position.
    /// </summary>
    public interface ISlidePanel
    {
        SlideInPosition Position { get; }
        bool IsShowCompleted { get; }
        void OnSlideIn(SlideEventArgs e);
        void OnSlideOut(SlideEventArgs e);
    }
}
