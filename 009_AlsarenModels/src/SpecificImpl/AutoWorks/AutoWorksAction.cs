/*
 * XML-serialisable steps of an automated workflow. The base class writes the replay flag as an
 * attribute but ignores the trigger type, so after deserialisation the trigger type comes only
 * from each subclass's parameterless constructor, which XmlSerializer calls. XmlInclude lists each
 * subclass so a base-typed reference can round-trip as its concrete type.
 */
using System;
using System.Xml.Serialization;

namespace Alsaren.Models.SpecificImpl.AutoWorks
{
    [Serializable()]
    [XmlInclude(typeof(LoadMode))]
    [XmlInclude(typeof(LoadModule))]
    [XmlInclude(typeof(SelectProbe))]
    [XmlInclude(typeof(AddComment))]
    [XmlInclude(typeof(AddBodyPattern))]
    [XmlInclude(typeof(NewPatient))]
    [XmlInclude(typeof(Store))]
    [XmlInclude(typeof(EndExam))]
    [XmlInclude(typeof(Scan))]
    public class AutoWorksAction
    {
        /// <summary>
        /// An absent attribute leaves whatever value the constructor set.
        /// </summary>
        [XmlAttribute("IsNeedReplay")]
        public bool IsNeedReplay { get; set; }

        /// <summary>
        /// Not serialised; SelectProbe and Scan never set it, so they keep the enum's default
        /// value.
        /// </summary>
        [XmlIgnore]
        public AutoTriggerType AutoTriggerType { get; set; }
    }

    [Serializable()]
    public class LoadMode : AutoWorksAction
    {
        [XmlAttribute("Mode")]
        public string Mode { get; set; }

        /// <summary>
        /// Sets only Mode and IsNeedReplay. A call with no argument binds to the parameterless
        /// constructor below, because overload resolution prefers it to one with an omitted
        /// optional argument, so that path sets AutoTriggerType but leaves IsNeedReplay false.
        /// </summary>
        public LoadMode(string mode = null)
        {
            Mode = mode;
            IsNeedReplay = true;
        }

        public LoadMode()
        {
            AutoTriggerType = AutoTriggerType.LoadMode;
        }
    }

    [Serializable()]
    public class LoadModule : AutoWorksAction
    {
        [XmlAttribute("Module")]
        public string Module { get; set; }

        public LoadModule()
        {
            AutoTriggerType = AutoTriggerType.LoadModule;
        }
    }

    [Serializable()]
    public class SelectProbe : AutoWorksAction
    {
        [XmlAttribute("Probe")]
        public string Probe { get; set; }

        [XmlAttribute("App")]
        public string App { get; set; }
    }

    [Serializable()]
    public class AddComment : AutoWorksAction
    {
        [XmlAttribute("Title")]
        public string Title { get; set; }

        [XmlAttribute("ArrowOrientation")]
        public string ArrowOrientation { get; set; }

        public AddComment()
        {
            AutoTriggerType = AutoTriggerType.AddComment;
        }
    }

    [Serializable()]
    public class AddBodyPattern : AutoWorksAction
    {
        [XmlAttribute("ApplicationId")]
        public string ApplicationId { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Category")]
        public string Category { get; set; }

        /// <summary>
        /// Bool and double attributes must hold XML Schema literals such as true or 1.5; other text
        /// makes deserialisation fail.
        /// </summary>
        [XmlAttribute("IsAutoPlacement")]
        public bool IsAutoPlacement { get; set; }

        [XmlAttribute("RotateAngle")]
        public double RotateAngle { get; set; }

        [XmlAttribute("MarkX")]
        public double MarkX { get; set; }

        [XmlAttribute("MarkY")]
        public double MarkY { get; set; }

        public AddBodyPattern()
        {
            AutoTriggerType = AutoTriggerType.AddBodyPattern;
        }
    }

    [Serializable()]
    public class NewPatient : AutoWorksAction
    {
        public NewPatient()
        {
            AutoTriggerType = AutoTriggerType.NewPatient;
        }
    }

    [Serializable()]
    public class Store : AutoWorksAction
    {
        [XmlAttribute("Para")]
        public string Para { get; set; }

        public Store()
        {
            AutoTriggerType = AutoTriggerType.Store;
        }
    }

    [Serializable()]
    public class EndExam : AutoWorksAction
    {
        public EndExam()
        {
            AutoTriggerType = AutoTriggerType.EndExam;
        }
    }

    [Serializable()]
    public class Scan : AutoWorksAction
    {
    }
}
