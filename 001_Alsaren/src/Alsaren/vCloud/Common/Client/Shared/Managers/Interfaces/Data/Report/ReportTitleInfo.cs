/*
 * Serializable list of report titles used as a file-storage record. Id has no setter, the
 * constructor leaves it unset, and it is kept out of the data contract.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using Alsaren.IUS.Common.ConfigModel.Serializable.Interface;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report
{
    [DataContract]
    public class ReportTitleInfo : IFileStorage
    {
        [DataMember]
        public IList<string> Titles { get; set; }

        [IgnoreDataMember]
        public string Id { get; }

        public ReportTitleInfo(IList<string> titles)
        {
            Titles = titles;
        }
    }
}
