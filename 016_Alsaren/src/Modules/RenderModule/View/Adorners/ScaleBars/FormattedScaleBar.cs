namespace Alsaren.Modules.RenderModule.View.Adorners.ScaleBars
{
    using System.Collections.Generic;
    using System.Windows.Media;

    /// <summary>
    /// An initial drawing of the geometry used to draw the ScaleBarAdorner.
    /// Since the ScaleBar is intended to draw all its ticks and texts in a constant size despite the Zoom(Scale) factor of the ScanImage,
    /// It is necessary to perform such post drawing of the Adorner locally.
    /// </summary>
    internal class FormattedScaleBar
    {

        #region Method

        public FormattedScaleBar()
        {
            SplitAnnotations = new List<FormattedAnnotation>();
        }

        /// <summary>
        /// Reapplies the font to every annotation, which is needed after a font or zoom change.
        /// </summary>
        public void UpdateFontStyle(Typeface font, double fontSize, Brush foreground)
        {
            foreach (FormattedAnnotation annotation in SplitAnnotations)
            {
                annotation.Update(font, fontSize, foreground);
            }
        }

        #endregion

        #region Property

        /// <summary>
        /// Geometry with long splits.
        /// </summary>
        public Geometry LongSplits
        {
            get;
            set;
        }

        /// <summary>
        /// Geometry with short splits.
        /// </summary>
        public Geometry ShortSplits
        {
            get;
            set;
        }

        public Geometry WallFilterGeometry { get; set; }

        public List<FormattedAnnotation> SplitAnnotations { get; private set; }

        #endregion
    }
}
