/*
 * Carries what a subscriber needs to set up a bitmap: its owner, its region, its render origin,
 * and whether it is a slave or zoom-reference view. Every value is fixed at construction.
 */
using Alsaren.DataManager.Data;
using Alsaren.DataManager.Processing;
using Alsaren.DataTypes;
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.DataManager.Render
{
	public class BitmapInitializeEventArgs : System.EventArgs
	{
		public DPoint RenderOrigo { get; private set; }

		public IntRect Region { get; private set; }

		public IVisualizer OwnerId { get; private set; }

		public bool IsSlave { get; private set; }

		public bool IsZoomReference { get; }

		public BitmapInitializeEventArgs(IVisualizer ownerId, IntRect rect, DPoint origo, bool isSlave = false, bool isZoomReference = false)
		{
			Region = rect;
			OwnerId = ownerId;
			RenderOrigo = origo;
			IsSlave = isSlave;
			IsZoomReference = isZoomReference;
		}
	}
}
