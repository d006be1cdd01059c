/*
 * Keeps a per-organization list of report storage paths as a configuration parameter and tracks
 * whether it differs from the value it was loaded with. ChangeParameterValue copies another
 * instance's list and records its count as the baseline. IsChanged is then true when any entry's
 * Path or IsDefault setter saw a new value, when the count has moved off that baseline, or once
 * ChangeParameterValue has run. ChangeInitialValue does nothing, so that last flag is not cleared.
 * SychronizeReportPathInfoes reshapes the list to match a set of organizations: it keeps matching
 * entries, drops unknown ones and appends blank entries for new organizations.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Parameter;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Parameter
{
    [DataContract]
    public class EnumReportStorageParameter : IParameter
    {
        /// <summary>
        /// Baseline entry count set by ChangeParameterValue. It starts at zero, so a fresh instance
        /// with one added entry already reports IsChanged, because 1 differs from 0.
        /// </summary>
        private int _initializeCount;

        private bool _isChanged;

        public string Name { get; set; }

        public string Section { get; set; }

        [DataMember]
        public List<ReportPathInfo> ReportsPathInfoes { get; private set; }

        public bool IsChanged =>
            ReportsPathInfoes.Any(m => m.IsChanged) ||
            ReportsPathInfoes.Count != _initializeCount ||
            _isChanged;

        public EnumReportStorageParameter()
        {
            ReportsPathInfoes = new List<ReportPathInfo>();
        }

        public void ChangeInitialValue() { }

        public void ChangeParameterValue(object value)
        {
            var parameter = value as EnumReportStorageParameter;
            if (parameter == null)
                return;

            // Copies the list but not its entries, so both parameters share the same
            // ReportPathInfo objects and an edit to one entry shows in both.
            ReportsPathInfoes = new List<ReportPathInfo>(parameter.ReportsPathInfoes);
            _initializeCount = ReportsPathInfoes.Count;

            _isChanged = true;
        }

        public void AddReportParameter(ReportPathInfo parameter)
        {
            ReportsPathInfoes.Add(parameter);
        }

        public void RemoveReportParameter(ReportPathInfo parameter)
        {
            ReportsPathInfoes.Remove(parameter);
        }

        /// <summary>
        /// Example: with entries for A and C and organizations A and B, A is kept, C is removed,
        /// and a new entry for B is appended. Duplicate entries for one organization shrink to the
        /// first, because a match is removed from the pending list after its first use.
        /// </summary>
        public void SychronizeReportPathInfoes(IReadOnlyList<OrganizationInfo> organizations)
        {
            var organizationList = organizations.ToList();
            // Loops over a snapshot because entries are removed from ReportsPathInfoes inside the
            // loop.
            foreach (var pathInfo in ReportsPathInfoes.ToList())
            {
                var existOrganization = organizationList.FirstOrDefault(x => x.Id == pathInfo.Organization);
                if (existOrganization != null)
                {
                    organizationList.Remove(existOrganization);
                    continue;
                }

                ReportsPathInfoes.Remove(pathInfo);
            }

            if (organizationList.Any())
            {
                foreach (var organization in organizationList)
                {
                    // New entries get a null Path and IsDefault false, and their own IsChanged
                    // stays false. Only the organization fields are set.
                    ReportsPathInfoes.Add(new ReportPathInfo()
                    {
                        Organization = organization.Id,
                        OrganizationName = organization.DisplayName,
                    });
                }
            }
        }
    }


    /// <summary>
    /// One organization's storage entry. Path and IsDefault set IsChanged only when they are
    /// assigned a value different from the current one, and nothing in this type clears it again.
    /// </summary>
    [DataContract]
    public class ReportPathInfo
    {
        [IgnoreDataMember]
        public bool IsChanged { get; private set; }

        [DataMember]
        public string Organization { get; set; }

        [DataMember]
        public string OrganizationName { get; set; }

        private string _path;
        [DataMember]
        public string Path { get => _path; set { if (value != _path) { _path = value; IsChanged = true; } } }

        private bool _isDefault;
        [DataMember]
        public bool IsDefault { get => _isDefault; set { if (value != _isDefault) { _isDefault = value; IsChanged = true; } } }
    }
}
