/*
 * XML-serializable workflow model: a Workflow root holds Units, each Unit holds Steps, and each
 * Step carries one AutoWorksAction. The base class gives every level a title, mask image and
 * status. GetSteps and GetAction return null unless a level overrides them, so callers can walk
 * the tree through the base type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Alsaren.Models.SpecificImpl.AutoWorks;

namespace Alsaren.Models.Base.AutoWorks
{
    public abstract class AutoWorksInfoBase
    {
        [XmlAttribute]
        public string Title { get; set; }

        [XmlAttribute]
        public string MaskImage { get; set; }

        [XmlAttribute]
        public WorkflowStatus Status { get; set; }

        /// <summary>
        /// Only WorkflowUnit overrides this, so the other levels yield null.
        /// </summary>
        public virtual List<WorkflowStep> GetSteps()
        {
            return null;
        }

        public virtual AutoWorksAction GetAction()
        {
            return null;
        }
    }

    public class WorkflowUnit : AutoWorksInfoBase
    {
        public WorkflowUnit()
        {
        }

        [XmlAttribute]
        public string Id { get; set; }

        [XmlArray]
        public List<WorkflowStep> Steps { get; set; }

        public override List<WorkflowStep> GetSteps()
        {
            return Steps;
        }

        [XmlAttribute]
        public string UnitDescription { get; set; }

        /// <summary>
        /// Counts finished steps over all steps: three steps with one Finished gives "1/3". A null
        /// Steps list gives an empty string, and an empty list gives "0/0".
        /// </summary>
        [XmlIgnore]
        public string RunningProgressDescription
        {
            get
            {
                var steps = GetSteps();
                if (steps == null)
                {
                    return string.Empty;
                }

                var progress = string.Format("{0}/{1}",
                                             steps.Count(t => t.Status == WorkflowStatus.Finished),
                                             steps.Count);
                return progress;
            }
        }
    }

    public class WorkflowStep : AutoWorksInfoBase
    {
        [XmlElement(typeof(AutoWorksAction))]
        public AutoWorksAction Action { get; set; }


        [XmlAttribute]
        public int AutoRunDuration { get; set; }

        /// <summary>
        /// Reads through Action, so Action must be set before this is used.
        /// </summary>
        [XmlIgnore]
        public AutoTriggerType AutoTriggerType => Action.AutoTriggerType;

        public override AutoWorksAction GetAction()
        {
            return Action;
        }
    }

    [XmlRoot("Workflow")]
    public class Workflow : AutoWorksInfoBase
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string TemplateId { get; set; }

        [XmlAttribute]
        public string MarkInfo { get; set; }

        [XmlAttribute]
        public string PatientId { get; set; }

        [XmlAttribute]
        public int Index { get; set; }

        [XmlAttribute]
        public bool IsAutoToNextUnitWhenFinished { get; set; }

        [XmlAttribute]
        public bool IsReserved { get; set; }

        [XmlAttribute]
        public bool IsFactoryWorkflowVisible { get; set; }

        [XmlAttribute]
        public bool IsDefault { get; set; }

        /// <summary>
        /// Not serialized, so every deserialized workflow starts enabled.
        /// </summary>
        [XmlIgnore]
        public bool IsEnable { get; set; } = true;

        /// <summary>
        /// Each unit is written as a Unit element inside the Units array element.
        /// </summary>
        [XmlArray]
        [XmlArrayItem(ElementName = "Unit", Type = typeof(WorkflowUnit))]
        public List<WorkflowUnit> Units { get; set; }

        [XmlIgnore]
        public bool HasSteps
        {
            get
            {
                if (Units == null)
                {
                    return false;
                }

                foreach (var unit in Units)
                {
                    // A unit with null Steps yields a null count, and null > 0 is false, so such
                    // units are skipped rather than throwing. The result is true as soon as one
                    // unit has a step.
                    var count = unit.GetSteps()?.Count;
                    if (count > 0)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }
}
