/*
 * Holds only a template name as a settable string.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report
{
    public class TemplateInfo
    {
        public string Name { get; set; }
    }
}
