using System.Collections.Generic;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid
{
    /// <summary>
    /// A cut the 3D browser view hands over (JSON): the cut's corner points in model coordinates, whether the
    /// image is flipped, the kind of cut and the clip image it was saved as.
    /// </summary>
    public class CefInputData
    {
        public List<Vector3D> PointsList { get; set; } = new List<Vector3D>();

        public bool Flip { get; set; }

        public ClipCategory ClipCategory { get; set; }

        public string ClipImageName { get; set; }
    }
}
