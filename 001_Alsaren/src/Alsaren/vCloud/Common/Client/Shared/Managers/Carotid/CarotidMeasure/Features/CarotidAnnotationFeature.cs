using Alsaren.DataTypes;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features
{
    // Written for the build (declared nowhere; the carotid display's comment layer uses them): the notes put
    // on the measure image, placed where they were dropped or clicked.

    public abstract class CarotidAnnotationFeature : ICarotidFeature
    {
        protected CarotidAnnotationFeature(DRect annotationRect)
        {
            AnnotationRect = annotationRect;
        }

        public DRect AnnotationRect { get; }

        public string Text { get; set; }
    }

    /// <summary>
    /// A note typed in where the image was clicked.
    /// </summary>
    public class AnnotationInputFeature : CarotidAnnotationFeature
    {
        public AnnotationInputFeature(DRect annotationRect) : base(annotationRect)
        {
        }
    }

    /// <summary>
    /// A preset comment dropped on the image; AnnotationData is its text annotation.
    /// </summary>
    public class AnnotationTextFeature : CarotidAnnotationFeature
    {
        public AnnotationTextFeature(DRect annotationRect, object annotationData) : base(annotationRect)
        {
            AnnotationData = annotationData;
        }

        public object AnnotationData { get; }
    }

    /// <summary>
    /// An arrow dropped on the image; AnnotationIconData is the arrow.
    /// </summary>
    public class AnnotationIconFeature : CarotidAnnotationFeature
    {
        public AnnotationIconFeature(DRect annotationRect, object annotationIconData) : base(annotationRect)
        {
            AnnotationIconData = annotationIconData;
        }

        public object AnnotationIconData { get; }
    }
}
