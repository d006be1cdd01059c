/*
 * Plain data holder for a text label, a float accuracy and a visibility flag.
 */
namespace Alsaren.Models.Base.ScanGuide
{
	public class ImageFlag
	{
		public string Text { get; set; }

		public float Accuracy { get; set; }

		public bool IsVisible { get; set; }
	}
}
