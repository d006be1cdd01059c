using System.Collections.Generic;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid
{
    /// <summary>
    /// What the carotid display answers the 3D browser view for a cut (as JSON): the cut's corners in model
    /// coordinates and in polar image coordinates, the folder its image was written to, and the result code
    /// (1000 when the cut was made, 0 when not).
    /// </summary>
    public class ClipPlaneData
    {
        public ClipPlaneData(List<Vector3D> endPoints3D, List<Vector2> endPointsPolar2D, string imageFolder, int code)
        {
            EndPoints3D = endPoints3D;
            EndPointsPolar2D = endPointsPolar2D;
            ImageFolder = imageFolder;
            Code = code;
        }

        public List<Vector3D> EndPoints3D { get; }

        public List<Vector2> EndPointsPolar2D { get; }

        public string ImageFolder { get; }

        public int Code { get; }
    }
}
