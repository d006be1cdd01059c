namespace Alsaren.Models.Base
{
    /// <summary>
    /// Undefined is 0, so a default value means no probe shape.
    /// </summary>
    public enum ProbePhysicalEnum
    {
        Undefined = 0,
        Linear = 1,
        Convex = 2,
        Sector = 3,
        // names the general settings page uses
        LINEAR = Linear, CONVEX = Convex, SECTOR = Sector,
    }
}
