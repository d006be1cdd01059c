namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid
{
    /// <summary>
    /// The vessel cut the AI found in the surface file, as the 3D browser view asks for it (JSON): its three
    /// points and the result code (1000 when there are points, 0 when none were found).
    /// </summary>
    public class ClipPlanePoints
    {
        public ClipPlanePoints(Vector3D[] points, int code)
        {
            Points = points;
            Code = code;
        }

        public Vector3D[] Points { get; }

        public int Code { get; }
    }
}
