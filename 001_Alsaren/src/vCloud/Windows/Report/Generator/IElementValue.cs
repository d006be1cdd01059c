// Written from its callers (the template report editor windows): a value a report holds for one element of its template.
namespace Alsaren.vCloud.Report.Interfaces
{
    public interface IElementValue
    {
        object GetValue();
    }
}
