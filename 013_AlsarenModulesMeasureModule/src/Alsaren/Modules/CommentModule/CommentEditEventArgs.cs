/*
 * Carries the annotation being edited to handlers of a comment edit event.
 */
namespace Alsaren.Modules.CommentModule
{
    using System;

    public class CommentEditEventArgs : EventArgs
    {
        public Annotation Annotation { get; set; }
        public CommentEditEventArgs(Annotation annotation)
        {
            Annotation = annotation;
        }
    }
}
