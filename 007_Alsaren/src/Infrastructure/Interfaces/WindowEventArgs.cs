/*
 * Event data that carries one IWindow, set only by the constructor.
 */
using System;

namespace Alsaren.Infrastructure.Interfaces
{
    public class WindowEventArgs : EventArgs
    {
        public IWindow Window { get; private set; }

        public WindowEventArgs(IWindow window)
        {
            Window = window;
        }
    }
}
