/*
 * Holds four print-area adjustments: height and width scale factors, defaulting to 1, and left and
 * top offsets, defaulting to 0. It can read them from child elements of an XML element and sets a
 * flag when they cannot all be read.
 */
using System.Xml;

namespace Alsaren.Services.StorageVolumeService
{
    public class PrintAreaAdjustFactor
    {
        #region Members

        private double _heightFactor;
        private double _widthFactor;
        private double _leftOffset;
        private double _topOffset;

        #endregion

        #region Properties

        public double HeightFactor
        {
            get { return _heightFactor; }
            private set { _heightFactor = value; }
        }
        public double WidthFactor
        {
            get { return _widthFactor; }
            private set { _widthFactor = value; }
        }
        public double LeftOffset
        {
            get { return _leftOffset; }
            private set { _leftOffset = value; }
        }
        public double TopOffset
        {
            get { return _topOffset; }
            private set { _topOffset = value; }
        }

        public bool IsParsedFailed { get; private set; }

        #endregion

        #region Functions

        /// <summary>
        /// A null element keeps the defaults with IsParsedFailed false. Otherwise all four children
        /// must exist and parse, or IsParsedFailed is true. Values are parsed straight into the
        /// fields, in the current culture's number format, and parsing stops at the first failure,
        /// so partial values stay. Example: HeightFactor 1.2 and WidthFactor abc leave height 1.2,
        /// width 0 and both offsets 0.
        /// </summary>
        public PrintAreaAdjustFactor(XmlElement xmlElement)
            : this() // 初始化假如不成功时，保留默认的调整比例，即1
        {
            if (xmlElement == null)
                return;
            var heightFactorNode = xmlElement["HeightFactor"];
            var widthFactorNode = xmlElement["WidthFactor"];
            var leftOffsetNode = xmlElement["LeftOffset"];
            var topOffsetNode = xmlElement["TopOffset"];

            if (heightFactorNode != null &&
                widthFactorNode != null &&
                leftOffsetNode != null &&
                topOffsetNode != null)
            {
                if (double.TryParse(heightFactorNode.InnerText, out _heightFactor) &&
                    double.TryParse(widthFactorNode.InnerText, out _widthFactor) &&
                    double.TryParse(leftOffsetNode.InnerText, out _leftOffset) &&
                    double.TryParse(topOffsetNode.InnerText, out _topOffset))
                {
                    IsParsedFailed = false;
                }
                else
                {
                    IsParsedFailed = true;
                }
            }
            else
            {
                IsParsedFailed = true;
            }
        }

        /// <summary>
        /// Identity adjustment: scale 1 and no offset, so the print area is used unchanged.
        /// </summary>
        public PrintAreaAdjustFactor()
        {
            HeightFactor = 1;
            WidthFactor = 1;
            LeftOffset = 0;
            TopOffset = 0;
        }

        public override string ToString()
        {
            return string.Format("HeightFactor:{0} WidthFactor:{1} TopOffset:{2} LeftOffset:{3}", HeightFactor,
                WidthFactor, TopOffset, LeftOffset);
        }
        #endregion
    }
}
