/*
 * Event data carrying a new zoom size as width and height, set once in the constructor.
 */
namespace Alsaren.Mode.Interfaces.Tutorials
{
    using System;

    public class ZoomChangedEventArgs : EventArgs
    {
        public double Width { get; private set; }
        public double Height { get; private set; }
        public ZoomChangedEventArgs(double width, double height)
        {
            Width = width;
            Height = height;
        }
    }
}
