/*
 * Lays out one text label at an anchor point. It builds a WPF FormattedText in en-US culture, left
 * to right, then shifts the anchor by an offset chosen from nine alignments, so the text sits
 * left, center or right of the point and top, center or bottom of it. Every Update overload
 * recomputes Position right after FormattedText, because the offset comes from the measured text.
 * When sign-less mode is on and the text parses as a negative number, a second text without the
 * minus is measured, and only its width is used to nudge the position sideways.
 */
#region Using Directive

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Alsaren.Infrastructure.Enums;

#endregion

namespace Alsaren.Modules.RenderModule.View.Adorners
{
    public class FormattedAnnotation
    {
        private string _annotation;
        private Typeface _typeface;
        private double _fontSize;
        private Brush _foreground;
        private AlignmentEnum _alignment;
        /// <summary>
        /// Measured copy of a negative numeric annotation with its sign removed. CalculatePosition
        /// reads only its width. It stays null when sign-less mode is off or the current text is
        /// not a negative number.
        /// </summary>
        private FormattedText _formattedTextWithOutSign;

        /// <summary>
        /// The anchor passed to Update, shifted by the alignment offset and, in sign-less mode, by
        /// the sign correction.
        /// </summary>
        public Point Position { get; private set; }

        public FormattedText FormattedText { get; private set; }

        /// <summary>
        /// True for null or empty text; such text is still formatted and positioned like any other.
        /// </summary>
        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(_annotation); }
        }


        // display strings without sign.
        private bool _isLocationWithoutSign = false;
        #region Constructor and destroctor.

        /// <summary>
        /// Alignment and sign-less mode are fixed here. The later Update overloads change only the
        /// text, font, size, brush and placement.
        /// </summary>
        public FormattedAnnotation(Point position, AlignmentEnum alignment, bool locationWithoutSign, string annotation, Typeface font, double fontSize, Brush foreground)
        {
            _alignment = alignment;
            _isLocationWithoutSign = locationWithoutSign;
            this.Update(position, annotation, font, fontSize, foreground);
        }

        /// <summary>
        /// Starts with empty text at (0,0), with sign-less mode off and the font size and brush
        /// from DefaultValues.
        /// </summary>
        public FormattedAnnotation(AlignmentEnum alignment, Typeface font)
            : this(new Point(), alignment, false, string.Empty, font, DefaultValues.DefaultFontSize, DefaultValues.DefaultFontBrush)
        {

        }
        #endregion
        /// <summary>
        /// Keeps the current font, size and brush. The position argument is the anchor, and the
        /// stored Position is that anchor plus the alignment offset.
        /// </summary>
        public void Update(Point position, string annotation)
        {
            _annotation = annotation;
            FormattedText = GenerateFormattedText(_annotation, _typeface, _fontSize, _foreground);
            Position = CalculatePosition(position);
        }

        public void Update(Point position, string annotation, Typeface font, double fontSize, Brush foreground)
        {
            _annotation = annotation;
            _typeface = font;
            _fontSize = fontSize;
            _foreground = foreground;
            FormattedText = GenerateFormattedText(_annotation, _typeface, _fontSize, _foreground);
            Position = CalculatePosition(position);
        }

        /// <summary>
        /// Recovers the anchor by subtracting the old offset before the font changes. For example,
        /// CenterCenter text 40 wide and 20 tall anchored at (100,50) is stored at (80,40).
        /// CalculatePosition of (0,0) gives (-20,-10), so the anchor comes back as (100,50) and the
        /// new text is placed around it.
        /// </summary>
        public void Update(Typeface font, double fontSize, Brush foreground)
        {
            Point shift = CalculatePosition(new Point());
            Point anchor = new Point(Position.X - shift.X, Position.Y - shift.Y);
            _typeface = font;
            _fontSize = fontSize;
            _foreground = foreground;
            FormattedText = GenerateFormattedText(_annotation, _typeface, _fontSize, _foreground);
            // Re-anchors from the original anchor point, so the alignment offset is applied once.
            Position = CalculatePosition(anchor);
        }

        /// <summary>
        /// As a side effect it refreshes _formattedTextWithOutSign, so it must run before
        /// CalculatePosition, which reads that field.
        /// </summary>
        private FormattedText GenerateFormattedText(string annotation, Typeface font, double fontSize, Brush foreground)
        {
            // when the location is displayed without sign, update the fromattedTextWithOutSign
            if (_isLocationWithoutSign)
            {
                double tempValue;
                // TryParse without a culture argument uses the current culture. For example,
                // "-12.5" yields the sign-less text "12.5", while "7" or "abc" set the field to
                // null.
                if (double.TryParse(annotation, out tempValue) && tempValue < 0)
                {
                    _formattedTextWithOutSign = new FormattedText(Math.Abs(tempValue).ToString(CultureInfo.InvariantCulture), CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, font, fontSize, foreground);
                }
                else
                {
                    _formattedTextWithOutSign = null;
                }
            }

            return new FormattedText(annotation, CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, font, fontSize, foreground);
        }

        private Point CalculatePosition(Point position)
        {
            double width = FormattedText.Width;
            double height = FormattedText.Height;
            // Except ascender and descender, actual character height from baseline
            double actualHalfHeight = (FormattedText.Height - FormattedText.Baseline + FormattedText.Extent) / 2;

            double x = 0;
            double y = 0;
            // The offsets are zero or negative because they move the anchor to the text's drawing
            // origin. For example, RightCenter text 60 wide and 20 tall anchored at (100,100) is
            // placed at (40,90).
            switch (_alignment)
            {
                case AlignmentEnum.LeftTop:
                    break;
                case AlignmentEnum.CenterTop:
                    x = -width / 2;
                    break;
                case AlignmentEnum.RightTop:
                    x = -width;
                    break;
                case AlignmentEnum.LeftCenter:
                    y = -height / 2;
                    break;
                case AlignmentEnum.CenterCenter:
                    x = -width / 2;
                    y = -height / 2;
                    break;
                case AlignmentEnum.RightCenter:
                    x = -width;
                    y = -height / 2;
                    break;
                case AlignmentEnum.LeftBottom:
                    y = -actualHalfHeight;
                    break;
                case AlignmentEnum.CenterBottom:
                    x = -width / 2;
                    y = -height;
                    break;
                case AlignmentEnum.RightBottom:
                    x = -width;
                    y = -actualHalfHeight;
                    break;
                default:
                    // Any alignment value outside the nine listed cases throws.
                    throw new ArgumentOutOfRangeException();
            }

            position.Offset(x, y);
            //each of to justify it horizontally.
            if (_isLocationWithoutSign && _formattedTextWithOutSign != null)
            {
                // Shifts x by half the width difference between the sign-less and the signed text.
                // For example, widths of 24 and 30 move x by (24 - 30) / 2 = -3.
                position.Offset((_formattedTextWithOutSign.Width - width) / 2, 0);
            }
            return position;
        }
    }
}
