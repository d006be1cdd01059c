// Written: one row of the quality review page's list (declared by no version), filled from a QualityControlMessage2.
namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels
{
    public class QCRecord
    {
        public QCRecord(string id)
        {
            Id = id;
        }

        /// <summary>
        /// The reviewing account's id.
        /// </summary>
        public string Id { get; }

        public string SelectedImgId { get; set; }

        public string QCOpinions { get; set; }

        public double QCScore { get; set; }

        public string QCPersonnel { get; set; }

        public string QCTime { get; set; }

        public double ComprehensiveScore { get; set; }

        public double ImageSharpnessScore { get; set; }

        public double ImageMarkerScore { get; set; }

        public double ImageBodyMarkScore { get; set; }

        public double CenterImageScore { get; set; }

        public double PositiveLesionMeasurementScore { get; set; }
    }
}
