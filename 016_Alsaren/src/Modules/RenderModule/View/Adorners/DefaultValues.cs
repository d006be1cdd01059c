/*
 * Holds shared static defaults for adorner drawing: a yellow pen of width 1.0, yellow brushes for
 * text and fills, a font size of 18.0, and one shared DopplerTraceGeometry instance.
 */
#region Using Directive

using System.Windows.Media;
using Alsaren.Models.Base.Functions;

#endregion

namespace Alsaren.Modules.RenderModule.View.Adorners
{
    public static class DefaultValues
    {
        #region Pen & brush

        public static readonly Pen DefaultPen = new Pen(Brushes.Yellow, 1.0);

        #endregion //Pen & brush

        #region Font

        /// <summary>
        /// FormattedAnnotation's short constructor takes its size and brush from DefaultFontSize
        /// and DefaultFontBrush.
        /// </summary>
        public static readonly double DefaultFontSize = 18.0;
        public static readonly Brush DefaultFontBrush = Brushes.Yellow;

        #endregion

        #region Common brush

        public static readonly Brush DefaultBrush = Brushes.Yellow;

        #endregion

        #region Extra shapes.

        public static readonly DopplerTraceGeometry DopplerTraceGeometry = new DopplerTraceGeometry();

        #endregion
    }
}
