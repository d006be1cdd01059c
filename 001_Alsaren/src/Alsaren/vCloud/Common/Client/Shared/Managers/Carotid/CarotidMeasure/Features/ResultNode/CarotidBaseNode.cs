namespace Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features.ResultNode
{
    // Written for the build (declared nowhere; the carotid results window lists them): the rows of the results.

    /// <summary>
    /// A measure's row in the results.
    /// </summary>
    public class CarotidBaseNode
    {
        public CarotidBaseNode(string briefName, CarotidMeasureFeature measureFeature)
        {
            BriefName = briefName;
            MeasureFeature = measureFeature;
        }

        public string BriefName { get; }

        public CarotidMeasureFeature MeasureFeature { get; }
    }

    /// <summary>
    /// The row of an automatic measure, which lists its inner results under it.
    /// </summary>
    public class CarotidIMTNode : CarotidBaseNode
    {
        public CarotidIMTNode(string briefName, AutoMeasureFeature measureFeature) : base(briefName, measureFeature)
        {
        }
    }

    /// <summary>
    /// One inner result: a value already worked out (max, min, average, SD, an area), or a measure of its own.
    /// </summary>
    public class CarotidInnerNode : CarotidBaseNode
    {
        public CarotidInnerNode(string briefName, string displayValue, string measureUnit = null) : base(briefName, null)
        {
            DisplayValue = displayValue;
            MeasureUnit = measureUnit;
        }

        public CarotidInnerNode(string briefName, CarotidMeasureFeature measureFeature) : base(briefName, measureFeature)
        {
        }

        public string DisplayValue { get; }

        public string MeasureUnit { get; }
    }
}
