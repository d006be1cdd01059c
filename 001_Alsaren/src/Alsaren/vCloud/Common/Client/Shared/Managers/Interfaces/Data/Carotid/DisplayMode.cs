namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid
{
    /// <summary>
    /// What the carotid display shows: the 3D model in the browser view, or the measure image cut from it.
    /// The display's parts name the two modes in several ways; each other name stands for one of the two.
    /// </summary>
    public enum DisplayMode
    {
        Image3D,
        Measure,
        ModifyMode = Image3D,
        WebMinePrince = Image3D,
        MeasureMode = Measure,
        Minear = Measure,
        Immerse = Measure
    }
}
