/*
 * Shows only OB graph images, titled "ReproGraph" when the product scene-mode resource equals 1
 * and "OBGraph" otherwise (the resource defaults to 0). Activating the section selects every
 * listed graph.
 */
namespace Alsaren.Modules.ArchiveModule.View.Reports.Sections
{
    using Alsaren.Infrastructure;
    using Alsaren.Modules.ExamInfoModule;
    using Alsaren.Modules.MeasureModule.OBGraphs;

    public class OBGraphsSection : ClipImagesSection
    {
        public OBGraphsSection() : base(ResourceManager.GetValue<int>("Product-GeneralSpecification", "ApplicableSceneMode", 0) == 1 ? "ReproGraph" : "OBGraph", image => image.ImageType == ObGraphImageType.Instance.Id)
        {
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            if (IsActive)
            {
                foreach (var clipImage in ClipImages)
                {
                    clipImage.IsSelected = true;
                }
            }
        }
    }
}
