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
        Z
    }
}
