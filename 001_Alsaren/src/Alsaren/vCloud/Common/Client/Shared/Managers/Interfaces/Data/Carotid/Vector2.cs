namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid
{
    /// <summary>
    /// A point or direction of the carotid model and its slices (components: X Y).
    /// </summary>
    public struct Vector2
    {
        public double X;
        public double Y;

        public Vector2(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
