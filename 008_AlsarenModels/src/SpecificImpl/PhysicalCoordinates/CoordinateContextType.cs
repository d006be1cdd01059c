namespace Alsaren.Models.SpecificImpl.PhysicalCoordinates
{
    /// <summary>
    /// Starts at 0 with consecutive values, so each value can serve as a direct index.
    /// </summary>
    public enum CoordinateContextType
    {//Make sure enum starts at 0 and has consecutive values
        LinearTissue = 0,
        ConvexTissue = 1,
        TissueTimeMotion = 2,
        Doppler = 3,
        LinearTvTissue = 4
    }
}
