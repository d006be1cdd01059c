/*
 * Two small records read from XML for printer settings: a paper type with an id and a name, and an
 * orientation rule for one page size with an automatic orientation and a reverse flag. Each reads
 * its values from named child elements. A null element yields an empty object whose setters
 * DeepCopy then fills.
 */
using System.Xml;

namespace Alsaren.Services.StorageVolumeService
{
    public class SupportPaperType
    {
        #region Members
        private string _paperTypeId;
        private string _paperTypeName;

        #endregion

        #region Properties
        public string PaperTypeId
        {
            get { return _paperTypeId; }
            set { _paperTypeId = value; }
        }

        public string PaperTypeName
        {
            get { return _paperTypeName; }
            set { _paperTypeName = value; }
        }

        #endregion

        #region Functions
        /// <summary>
        /// Both children must exist, or neither value is set; there is no failure flag, so a
        /// partial element leaves both null.
        /// </summary>
        public SupportPaperType(XmlElement xmlElement)
        {
            if (xmlElement == null)
                return;
            var paperTypeIdNode = xmlElement["PaperTypeId"];
            var paperTypeNameNode = xmlElement["PaperTypeName"];
            if (paperTypeIdNode != null && paperTypeNameNode != null)
            {
                PaperTypeName = paperTypeNameNode.InnerText;
                _paperTypeId = paperTypeIdNode.InnerText;
            }
        }

        public override string ToString()
        {
            return string.Format("PaperTypeId:{0} PaperTypeName:{1}", PaperTypeId, PaperTypeName);
        }
        #endregion
    }

    public class PrinterOrientationAdjustFactor
    {
        #region Properties
        private string _pageSizeKey;
        private System.Printing.PageOrientation _autoOrientation;
        private bool _needReverseOrientation;

        public string PageSizeKey
        {
            get { return _pageSizeKey; }
            set { _pageSizeKey = value; }
        }

        public System.Printing.PageOrientation AutoOrientation
        {
            get { return _autoOrientation; }
            set { _autoOrientation = value; }
        }

        public bool NeedReverseOrientation
        {
            get { return _needReverseOrientation; }
            set { _needReverseOrientation = value; }
        }

        public bool IsParsedFailed { get; private set; }

        #endregion 

        #region Functions

        /// <summary>
        /// A null element returns before any flag is set, so IsParsedFailed stays false, which lets
        /// DeepCopy build copies from null. PageSizeKey is stored before parsing and survives a
        /// failed parse.
        /// </summary>
        public PrinterOrientationAdjustFactor(XmlElement xmlElement)
        {
            if (xmlElement == null)
                return;
            var pageSizeKeyNode = xmlElement["PageSizeKey"];
            var autoRotationNode = xmlElement["AutoOrientation"];
            var needReversedNode = xmlElement["NeedReverseOrientation"];

            if (pageSizeKeyNode != null &&
                autoRotationNode != null &&
                needReversedNode != null)
            {
                PageSizeKey = pageSizeKeyNode.InnerText;

                // Enum.TryParse matches names case-sensitively and also accepts numeric strings
                // such as "1"; bool.TryParse accepts true or false in any letter case. Either
                // failure falls through to IsParsedFailed = true.
                if (System.Enum.TryParse(autoRotationNode.InnerText, out _autoOrientation) &&
                    bool.TryParse(needReversedNode.InnerText, out _needReverseOrientation))
                {
                    IsParsedFailed = false;
                    return;
                }
            }

            IsParsedFailed = true;
        }

        public override string ToString()
        {
            return string.Format("PageSizeKey:{0} HeightAdjustBoundary:{1} InnerHeightOrientation:{2}",
                PageSizeKey, AutoOrientation, NeedReverseOrientation);
        }
        #endregion 
    }
}
