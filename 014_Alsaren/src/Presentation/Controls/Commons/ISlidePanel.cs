namespace Alsaren.Presentation.Controls.Commons
{
    /// <summary>
    /// None is first, so it is the default value.
    /// </summary>
    public enum SlideInPosition
    {
        None, Top, Left, Right, Bottom,
        // The touch keys panel's name for no edge (a slide it makes itself).
        Undefined = None
    }

    public enum SlideOrientation
    {
        In, Out
    }

    public enum SlideAction
    {
        Starting, Start, Move, Completed, Cancel,
        // The universal command panel's names: the veto query before any movement, the start, each move;
        // the touch keys panel shows it at once with a start and a completion.
        QueryCanSlide = Starting, SlideStart = Start, Slide = Move, StandardIn = Start, Pinned = Completed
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
