/*
 * A BitmapInfo that also keeps the list of 3D points passed at construction, exposed read-only
 * through InnerPoints. All bitmap behaviour is inherited unchanged.
 */
using Alsaren.DataManager.Data;
using Alsaren.DataManager.Processing;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.DataManager.Render
{
    public class CroppedBitmapInfo : BitmapInfo
    {   
        public IReadableList<IVector3D> InnerPoints { get; private set; }
           
            
        public CroppedBitmapInfo(IVisualizer ownerId, IReadableList< IVector3D> innerPoints, int bytesPerPixel = 4) : base(ownerId, bytesPerPixel)
        {
            InnerPoints = innerPoints;
        }
        
    }
}
