namespace Alsaren.Enums
{
    /// <summary>
    /// The probe's base scan type, as the acquisition inputs number it.
    /// </summary>
    public enum BaseScanTypeEnum
    {
        sector = 1,
        sectorST = 2,
        linearST = 3,
        sector1LSI = 21,
        sectorST1LSI = 22,
        linearST1LSI = 23,
    }
}
