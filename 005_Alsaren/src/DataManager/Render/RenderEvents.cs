/*
 * Event argument types for render notifications: one names a bitmap owner being unregistered, and
 * the other carries a bitmap to render.
 */
using System;
using Alsaren.DataManager.Processing;
using Alsaren.DataTypes;

namespace Alsaren.DataManager.Render
{
    public class BitmapOwnerUnregisterEventArgs : System.EventArgs
    {
        public IVisualizer OwnerId { get; private set; }

        public BitmapOwnerUnregisterEventArgs(IVisualizer ownerId)
        {
            OwnerId = ownerId;
        }
    }

    public class RenderRequestEventArgs : System.EventArgs
    {
        public BitmapInfo Bitmap { get; private set; }

        public RenderRequestEventArgs(BitmapInfo bitmap)
        {
            // A render request must name a bitmap, so null is rejected at construction.
            if (bitmap == null)
            {
                throw new ArgumentNullException(nameof(bitmap));
            }

            Bitmap = bitmap;
        }
    }


}
