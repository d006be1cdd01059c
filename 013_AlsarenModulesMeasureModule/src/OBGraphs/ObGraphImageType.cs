using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    /// <summary>
    /// Written from its callers (016 OB graph window, archive, report and export lists): the image
    /// type of the OB growth graph an exam stores (id "OBGRAPH", a single still picture). It
    /// matches no live visual; reports show it, exports leave it out.
    /// </summary>
    public class ObGraphImageType : IImageType
    {
        private static readonly IImageType _instance = new ObGraphImageType();

        private ObGraphImageType()
        {
            Id = "OBGRAPH";
            FileExtension = ".png";
            AllowedMaxDisplayFormat = MultiDisplayFormatEnum.Single;
        }

        public static IImageType Instance
        {
            get { return _instance; }
        }

        public string Id { get; private set; }

        public string FileExtension { get; private set; }

        public MultiDisplayFormatEnum AllowedMaxDisplayFormat { get; private set; }

        public bool AllowStoreCine
        {
            get { return false; }
        }

        public string ReplayFile { get; set; }

        public bool MatchVisual(IVisual visual)
        {
            return false;
        }
    }
}
