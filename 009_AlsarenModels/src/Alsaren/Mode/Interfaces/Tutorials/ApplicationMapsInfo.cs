/*
 * Tree node for XML serialization linking an application id to a tutorial material id, with nested
 * child nodes in SubApplicationInfo.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Alsaren.Mode.Interfaces.Tutorials
{
    public class ApplicationMapsInfo
    {
        public List<ApplicationMapsInfo> SubApplicationInfo { set; get; }
        [XmlAttribute("MaterialId")]
        public string TutorialMaterialId { get; set; }
        [XmlAttribute("ID")]
        public string Id { get; set; }
        public ApplicationMapsInfo(string tutorialMaterialId)
        {
            TutorialMaterialId = tutorialMaterialId;
            SubApplicationInfo = new List<ApplicationMapsInfo>();
        }

        /// <summary>
        /// Parameterless constructor for XmlSerializer; like the other one, it starts
        /// SubApplicationInfo empty rather than null.
        /// </summary>
        public ApplicationMapsInfo()
        {
            SubApplicationInfo = new List<ApplicationMapsInfo>();
        }
    }
}
