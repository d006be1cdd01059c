// Written for the build: declared nowhere in the sources. The needle enhancement's guide line: the steered beam's
// line through the image (two points in the view port's units) and on which side of the image it enters.
using System.Windows;
using Alsaren.Models.Base.Adorners;

namespace Alsaren.Models.AdditionalFeatures.NeedleEnhance
{
    public class NeedleEnhance : SychroAdorner
    {
        public NeedleEnhance() : base("NeedleEnhance")
        {
        }

        public Point StartPoint { get; set; }

        public Point EndPoint { get; set; }

        /// <summary>
        /// True: the needle enters from the left border, false: from the right.
        /// </summary>
        public bool BorderSide { get; set; }
    }
}
