// Written from its callers (the template report editor and its views): the tag a report template's
// element carries; the report keeps each element's value under its tag. Tags are one and the same
// when their ids are, so a value stored under a tag is found again by the fixed tags below.
namespace Alsaren.vCloud.Report.Interfaces
{
    public class ElementTag
    {
        public static readonly ElementTag PatientName = new ElementTag("PatientName", "Patient Name");
        public static readonly ElementTag PatientGender = new ElementTag("PatientGender", "Patient Gender");
        public static readonly ElementTag PatientPresentation = new ElementTag("PatientPresentation", "Patient Presentation");
        public static readonly ElementTag ReportDescription = new ElementTag("ReportDescription", "Report Description");
        public static readonly ElementTag ReportSummary = new ElementTag("ReportSummary", "Report Summary");

        public ElementTag(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }

        public string Name { get; }

        public override bool Equals(object obj)
        {
            return obj is ElementTag other && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id?.GetHashCode() ?? 0;
        }
    }
}
