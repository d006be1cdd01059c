using Alsaren.DataTypes;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure
{
    // Written for the build (declared nowhere; the carotid comment menu and its view choose them): what a
    // release on the image notes there.

    public abstract class CarotidAnnotationItem
    {
        internal abstract CarotidAnnotationFeature CreateFeature(MeasureCarotidPoint point);

        /// <summary>
        /// A dropped preset is placed once; the next clicks type notes again.
        /// </summary>
        internal virtual bool PlacesOnce => true;

        protected static DRect At(MeasureCarotidPoint point) => new DRect(point.X, point.Y, 0, 0);
    }

    /// <summary>
    /// A note typed in where the image is clicked.
    /// </summary>
    public class InputAnnotationItem : CarotidAnnotationItem
    {
        internal override bool PlacesOnce => false;

        internal override CarotidAnnotationFeature CreateFeature(MeasureCarotidPoint point) => new AnnotationInputFeature(At(point));
    }

    /// <summary>
    /// A preset comment (its text annotation) being dragged onto the image.
    /// </summary>
    public class TextAnnotationItem : CarotidAnnotationItem
    {
        private readonly object _model;

        public TextAnnotationItem(object model)
        {
            _model = model;
        }

        internal override CarotidAnnotationFeature CreateFeature(MeasureCarotidPoint point) => new AnnotationTextFeature(At(point), _model);
    }

    /// <summary>
    /// An arrow being dragged onto the image.
    /// </summary>
    public class IconAnnotationItem : CarotidAnnotationItem
    {
        private readonly object _model;

        public IconAnnotationItem(object model)
        {
            _model = model;
        }

        internal override CarotidAnnotationFeature CreateFeature(MeasureCarotidPoint point) => new AnnotationIconFeature(At(point), _model);
    }
}
