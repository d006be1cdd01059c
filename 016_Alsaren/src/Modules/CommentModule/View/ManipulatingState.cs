namespace Alsaren.Modules.CommentModule.View
{
    /// <summary>
    /// Interaction states for comment editing; Idle (0) means no manipulation is in progress.
    /// </summary>
    public enum ManipulatingState
    {
        Idle = 0,
        DragDroping = 1,
        Selettinng = 2,
        Activating = 3,
        Moving = 4,
        Editing = 5,
        // The names the comment views (015) use for the same states; Rotating is set by nothing here.
        None = Idle,
        Null = Idle,
        Updatting = Selettinng,
        Selected = Selettinng,
        ReadyToTransform = Activating,
        EditingAnnotation = Editing,
        Rotating = 6,
        // the client's comment view model (001): a palette item dragged, the pointer over an annotation ready to move it, and moving it
        Dragging = DragDroping, MoveHover = ReadyToTransform, MoveDown = Moving,
        // the client's preset-comment panel and text annotation (001): a palette item pressed / chosen, an annotation pressed; Render and Measure are read there, set by nothing
        ItemPressed = 7, ItemSelected = 8, AdornerPressed = 9, Render = 10, Measure = 11,
    }
}
