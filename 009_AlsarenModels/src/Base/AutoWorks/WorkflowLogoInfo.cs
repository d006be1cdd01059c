/*
 * Immutable record of a workflow logo: its name, image file path and reserved flag, with Name
 * exposed through INamedObject<string>.
 */
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.AutoWorks
{
    public class WorkflowLogoInfo : INamedObject<string>
    {
        public string Name { get; }
        public string FilePath { get;  }
        public bool IsReserved { get;  }

        public WorkflowLogoInfo(string name, string filePath, bool isReserved)
        {
            Name = name;
            FilePath = filePath;
            IsReserved = isReserved;
        }
    }
}
