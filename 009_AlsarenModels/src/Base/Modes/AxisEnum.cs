namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    ///     Allowed ennumeration on axis.
    /// </summary>
    public enum AxisEnum
    {
        /// <summary>
        /// The three axes, ordered X, Y, Z.
        /// </summary>
        X,
        Y,
        Z,
        // Written for the build: the axis the 4D touch rotation's guide ring turns the volume about (the C
        // plane's normal)
        C = Z
    }
}
