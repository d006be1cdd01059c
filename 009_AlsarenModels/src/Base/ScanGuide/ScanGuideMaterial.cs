/*
 * Plain data holder for image, video and audio source strings plus visibility.
 */
namespace Alsaren.Models.Base.ScanGuide
{
	public class ScanGuideMaterial
	{
		public string ImageSource { get; set; }

		public string VideoSource { get; set; }

		public string AudioPath { get; set; }

		public bool IsVisible { get; set; }
	}
}
