/*
 * Describes one tutorial media file for XML serialization: its material type, media type and
 * source file path, each written as an XML attribute.
 */
using System.Xml.Serialization;

namespace Alsaren.Mode.Interfaces.Tutorials
{
    public class TutorialMaterialInfo : ITutorialMaterialInfo
    {
        private TutorialMeterialTypeEnum _meterialType;
        [XmlAttribute("MeterialType")]
        public TutorialMeterialTypeEnum MeterialType
        {
            get { return _meterialType; }
            set { _meterialType = value; }
        }

        [XmlAttribute("MediaType")]
        public TutorialMeterialMediaEnum MediaType { get; set; }

        private string _sourceFile;
        [XmlAttribute("SourceFile")]
        public string SourceFile
        {
            get { return _sourceFile; }
            set { _sourceFile = value; }
        }

        public TutorialMaterialInfo(TutorialMeterialTypeEnum meterialType, string sourceFile)
        {
            MeterialType = meterialType;
            SourceFile = sourceFile;
        }

        /// <summary>
        /// Chains to the two-argument constructor, then sets MediaType; the shorter constructor
        /// leaves MediaType at the enum's default value.
        /// </summary>
        public TutorialMaterialInfo(TutorialMeterialMediaEnum mediaType, TutorialMeterialTypeEnum meterialType, string sourceFile)
            : this(meterialType, sourceFile)
        {
            MediaType = mediaType;
        }

        /// <summary>
        /// Needed by XmlSerializer, which fills the attributes after construction.
        /// </summary>
        public TutorialMaterialInfo()
        {
            
        }
    }
}
