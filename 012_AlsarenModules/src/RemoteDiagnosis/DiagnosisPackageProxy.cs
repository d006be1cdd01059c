using System.Collections.Generic;

namespace Alsaren.Modules.RemoteDiagnosis
{
    /// <summary>
    /// A diagnosis package of the vCloud server as the remote diagnosis lists show it: its id, name
    /// and the names of its diagnosis items.
    /// </summary>
    public class DiagnosisPackageProxy
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public List<string> DiagnosisItems { get; set; }
    }
}
