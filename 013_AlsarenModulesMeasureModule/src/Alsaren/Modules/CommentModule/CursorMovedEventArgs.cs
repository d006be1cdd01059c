namespace Alsaren.Modules.CommentModule
{
    using System;
    using System.Windows;

    public class CursorMovedEventArgs : EventArgs
    {
        /// <summary>
        /// Screen position the cursor was moved to.
        /// </summary>
        public CursorMovedEventArgs(Point position)
        {
            Position = position;
        }

        public Point Position { get; private set; }
    }
}
